/*
 * Rewrites the Android manifest and the project settings asset in place, line by line, to set the
 * package name, app key, orientation, company, product name and version. getInstance lazily
 * creates one shared object. Its fields copy the static AndroidMainfestConfig values at that
 * moment, so later changes to the config are not seen. init_pkg_value edits the manifest through
 * ReplaceValue and replace, which swap the text between two delimiters that follow a marker.
 * init_pkg_value1 edits ProjectSettings.asset through ReplaceValue1, which swaps the value after a
 * separator. Both file paths are built from the process working directory with backslash
 * separators.
 */
using UnityEngine;

/// <summary>
/// 修改安卓mainfest
/// </summary>
public class AndroidMainfestScript 
{

    private static AndroidMainfestScript _instance;
    public static AndroidMainfestScript getInstance()
    {
        if (_instance == null)
        {
            _instance = new AndroidMainfestScript();
        }
        return _instance;
    }

    //是否横屏
    public bool islandscape = AndroidMainfestConfig.islandscape;

    public string companeName = AndroidMainfestConfig.companeName;
    public string productName = AndroidMainfestConfig.productName;
    public string packageName = AndroidMainfestConfig.packageName;
    public string umentKey = AndroidMainfestConfig.umentKey;

    //国内游戏名
    public string chinese_productName = AndroidMainfestConfig.chinese_productName;
    //国内包名
    public string chinese_packageName = AndroidMainfestConfig.chinese_packageName;
    //国内友盟key
    public string chinese_umentKey = AndroidMainfestConfig.chinese_umentKey;

    private string fpath = System.Environment.CurrentDirectory + "\\Assets\\Plugins\\Android\\AndroidManifest.xml";
    private string fpath1 = System.Environment.CurrentDirectory + "\\ProjectSettings\\ProjectSettings.asset";

    public void Start()
    {
       

    }

    /// <summary>
    /// 只设置包名和友盟 这里要传入单项游戏的包名
    /// </summary>
    /// <param name="packageName"></param>
    /// <param name="umentKey"></param>
    public void init_pkg_value(string packageName, string umentKey)
    {
        // Every manifest line that contains the marker is edited, so the marker text must appear
        // only on the intended lines.
        ReplaceValue(fpath, "Package_Name", "android:value=\"", "\"", packageName);
        ReplaceValue(fpath, "UMENG_APPKEY", "android:value=\"", "\"", umentKey);

        if (islandscape)
        {
            // Replaces the first quoted value after android:screenOrientation, so
            // android:screenOrientation="portrait" becomes "landscape".
            ReplaceValue(fpath, "android:screenOrientation", "\"", "\"", "landscape");
        }
        else
        {
            ReplaceValue(fpath, "android:screenOrientation", "\"", "\"", "portrait");
        }
    }

    /// <summary>
    /// 设置whole项目的ProjectSettings
    /// </summary>
    /// <param name="gamename"></param>
    /// <param name="company"></param>
    /// <param name="pacakagename"></param>
    public void init_pkg_value1(string gamename, string company, string pacakagename)
    {

        ReplaceValue1(fpath1, "companyName", ": ", company);
        ReplaceValue1(fpath1, "productName", ": ", gamename);

        // The leading spaces and the colon pick an Android entry inside a platform-keyed block.
        // ReplaceValue1 edits that entry only when the line above it contains
        // applicationIdentifier.
        ReplaceValue1(fpath1, "    Android:", ": ", pacakagename);

        ReplaceValue1(fpath1, "bundleVersion", ": ", "1.0");//版本号写死1.0

        // The version code is reset to 1 on every call.
        ReplaceValue1(fpath1, "AndroidBundleVersionCode", ": ", "1");




    }


    /// <summary>
    /// 包名替换通用
    /// </summary>
    /// <param name="bjStr"></param>
    /// <param name="bfStr"></param>
    /// <param name="afStr"></param>
    /// <param name="fpath"></param>
    public void ReplaceValue(string fpath, string bjStr, string bfStr, string afStr, string rpconent)
    {

        Debug.Log(rpconent);

        string path = fpath;
        // A missing file is skipped without error. An existing file is written back even when no
        // line matched.
        if (System.IO.File.Exists(path))
        {
            string[] strArray = System.IO.File.ReadAllLines(path);
            for (int i = 0; i < strArray.Length; i++)
            {

                if (strArray[i].Contains(bjStr))
                {
                    strArray[i] = replace(strArray[i], bjStr, bfStr, afStr, rpconent);
                }

            }
            System.IO.File.WriteAllLines(path, strArray);
        }
    }


    /// <summary>
    /// 包名替换通用
    /// </summary>
    /// <param name="bjStr"></param>
    /// <param name="fgf"></param>
    /// <param name="fpath"></param>
    public void ReplaceValue1(string fpath, string bjStr, string fgf, string rpconent)
    {

        Debug.Log(rpconent);

        string path = fpath;
        string chushi = "";
        if (System.IO.File.Exists(path))
        {
            string[] strArray = System.IO.File.ReadAllLines(path);
            for (int i = 0; i < strArray.Length; i++)
            {

                if (strArray[i].Contains(bjStr))
                {

                    // fgf is used as a case-insensitive regular expression. With ": ", the line "
                    // productName: OldGame" splits into "  productName" and "OldGame".
                    string[] tjarry = System.Text.RegularExpressions.Regex.Split(strArray[i], fgf, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    if (tjarry.Length > 1)

                       
                    {
                        // Several blocks contain an "    Android:" line. Requiring the previous
                        // line (chushi) to mention applicationIdentifier selects the package-name
                        // entry.
                        if (tjarry[0].Equals("    Android") 
                            && chushi.Contains("applicationIdentifier"))
                        {
                            strArray[i] = strArray[i].Replace(tjarry[1], rpconent);
                        }
                        
                        else if(strArray[i]!="" && !tjarry[0].Equals("    Android"))
                        {
                            // String.Replace swaps every occurrence of the old value in the line.
                            // The old value must be non-empty, because Replace throws
                            // ArgumentException for an empty search string.
                            strArray[i] = strArray[i].Replace(tjarry[1], rpconent);
                        }

                        
                    }
                }

                // chushi keeps the previous line, after any edit, for the check above.
                chushi = strArray[i];

            }
            System.IO.File.WriteAllLines(path, strArray);
        }
    }







    public string replace(string totalStr, string bjStr, string bfStr, string afStr, string rpconent)
    {
        // Example: for totalStr <meta-data android:name="Package_Name" android:value="old" />,
        // with bjStr Package_Name, bfStr android:value=" and afStr ", the text up to the opening
        // quote after the marker is kept. Then old is dropped, and everything from the closing
        // quote onward is kept, giving android:value="new".
        int next_start = totalStr.IndexOf(bjStr);

        string noUse = totalStr.Substring(0, next_start);
        string useStr = totalStr.Substring(next_start, totalStr.Length - next_start);

        int bfindex = useStr.IndexOf(bfStr);


        string itemslast = useStr.Substring(0, bfindex + bfStr.Length);

        string itemsNeedyest = (useStr.Substring(bfindex + bfStr.Length, useStr.Length - (bfindex + bfStr.Length)));


        int afIndex = itemsNeedyest.IndexOf(afStr);

        string itemsNeedLast = itemsNeedyest.Substring(0, afIndex);

        itemsNeedLast = rpconent;

        string itemsAfter = itemsNeedyest.Substring(afIndex, itemsNeedyest.Length - afIndex);

        return noUse + itemslast + itemsNeedLast + itemsAfter;
    }
}
