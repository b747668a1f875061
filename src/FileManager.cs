/*
 * Collects the strings of UI Text components under a GameObject and appends each new, non-numeric
 * one to a fixed language config file. addht is a static set shared by all calls, so each string
 * is handled at most once per run. WriteFile writes only while LanguageManager._instance exists
 * with printTextArrr set, and addRootText deletes the file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class FileManager :MonoBehaviour
{

    public static Dictionary<string, string> addht = new Dictionary<string, string>();

    public static void addRootText(GameObject gopart)
    {
        string filePath = "E:/languageconfig.txt";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    public static void partText(GameObject gopart)
    {
       
        var tarr = gopart.transform.GetComponentsInChildren<Transform>(true);
        foreach (var item in tarr)
        {
          
            var txt = item.GetComponent<Text>();
            if (txt)
            {
                
                string tstr = txt.text;

                // The key is recorded even when WriteFile then returns without writing, so that
                // string is never written later in the run.
                if (!addht.ContainsKey(tstr) && !IsNumeric(tstr))
                {
                    addht.Add(tstr,"");
                    // For a text Start, the line written is {"1.0","","Start"}, including the
                    // trailing comma.
                    string tsttl = "{\"1.0\",\"\",\"" + tstr + "\"}," ;
                    WriteFile("E:/languageconfig.txt", tsttl);
                }
            }
          
        }
    }

    public static void WriteFile(string Path, string Strings)
    {
        if (!LanguageManager._instance || !LanguageManager._instance.printTextArrr)
        {
            return;
        }

        if (!File.Exists(Path))
        {
            FileStream fs = File.Create(Path);
            fs.Close();
            fs.Dispose();
        }


        StreamWriter sw = new StreamWriter(Path, true, System.Text.Encoding.UTF8);

        sw.WriteLine(Strings);
        //关闭文件流
        sw.Close();
        //销毁流
        sw.Dispose();
    }

  

    /// <summary>
    /// 判断是否为数字
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool IsNumeric(string value)
    {
        // The pattern also matches an empty string, a lone sign or a lone dot, so those are
        // skipped too. Values such as 12.5 and -3 count as numbers.
        return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
    }
}
