/*
 * Replaces a Text's string and font, an Image's sprite or a RawImage's texture with the values set
 * here, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTransalte : MonoBehaviour
{
    public string transstr;
    public Sprite trancsprite;

    // Start is called before the first frame update
    void Start()
    {

        // The swap happens only when the device language and LanguageManager.isChinese disagree.
        // If both say Chinese, or both say not, the object keeps its authored content.
        if (LanguageManager.getLanguageType() != (int)LanguageManager.Languagedeng.chinese && !LanguageManager._instance.isChinese)
        {
            return;
        }

        if (LanguageManager.getLanguageType() == (int)LanguageManager.Languagedeng.chinese && LanguageManager._instance.isChinese)
        {
            return;
        }

        if (gameObject.GetComponent<Text>())
        {
            Text _text = gameObject.GetComponent<Text>();
            // The font is changed only when LanguageManager has one assigned.
            if (_text.font != LanguageManager._instance.font && LanguageManager._instance.font)
            {
                _text.font = LanguageManager._instance.font;
            }      
            gameObject.GetComponent<Text>().text = transstr;
        }

        if (gameObject.GetComponent<Image>() && trancsprite)
        {
            gameObject.GetComponent<Image>().sprite = trancsprite;
        }

        if (gameObject.GetComponent<RawImage>() && trancsprite)
        {
            gameObject.GetComponent<RawImage>().texture = trancsprite.texture;

        }

    }
}
