/*
 * Maps the device's system language to a number: any Chinese variant (plain, Simplified or
 * Traditional) gives chinese (0), and any other language gives english (1). Awake stores the
 * newest instance in _instance.
 */
using UnityEngine;

/// <summary>
/// The build's language settings; getLanguageType reads the device language.
/// </summary>
public class LanguageManager : MonoBehaviour
{
    public static LanguageManager _instance;

    public bool isChinese;
    public bool printTextArrr;
    public Font font;

    public enum Languagedeng
    {
        chinese,
        english
    }

    void Awake()
    {
        _instance = this;
    }

    public static int getLanguageType()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return (int)Languagedeng.chinese;
        }
        return (int)Languagedeng.english;
    }
}
