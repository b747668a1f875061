/*
 * Shows its GameObject only when the LanguageManager language type matches chinaShow: Chinese for
 * chinese_show, any other language for english_show. The check runs at Start and on every enable,
 * so the choice is re-evaluated whenever the object reappears.
 */
using UnityEngine;
/// <summary>
/// 开启隐藏相应物体
/// </summary>
public class Chinese_show : MonoBehaviour
{

    public enum showType
    {
        chinese_show,
        english_show,
    }

    public showType chinaShow;
    private void Start()
    {
        showorhide();
    }

    private void OnEnable()
    {
        showorhide();
    }

    public void showorhide()
    {
        if (chinaShow == Chinese_show.showType.chinese_show)
        {
            if (LanguageManager.getLanguageType() == (int)LanguageManager.Languagedeng.chinese)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
          
        }

      
        if(chinaShow == Chinese_show.showType.english_show)
        {
            if (LanguageManager.getLanguageType() == (int)LanguageManager.Languagedeng.chinese)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

}
