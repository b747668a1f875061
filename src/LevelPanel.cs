/*
 * Builds a row of step icons under the panel's first child from a sprite array, then marks steps
 * by number. SetData must run before SetStep, since SetData is what sets levelInfoUI.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelPanel : BasePanel
{
    public GameObject levelInfoUI;
    public GameObject iconUI;

    /// <summary>
    /// Hidden in Start; nothing in this class shows them again.
    /// </summary>
    public RectTransform[] tools;
    void Start()
    {
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i].gameObject.SetActive(false);
        }
    }

    public void SetStep(int step)
    {
        // Steps are 1-based: step 1 tints the first icon. A step of 0, or one above the icon
        // count, asks for a child that is not there and throws.
        levelInfoUI.transform.GetChild(step - 1).GetChild(0).GetComponent<Image>().color = Color.yellow;
    }
    public void SetData(Sprite[] sprites)
    {
        levelInfoUI = transform.GetChild(0).gameObject;
        for (int i = 0; i < sprites.Length; i++)
        {
            GameObject item = Instantiate(iconUI);
            item.transform.SetParent(levelInfoUI.transform, false);
            item.transform.GetChild(0).GetComponent<Image>().sprite = sprites[i];
            // Only the last icon has its second child hidden.
            if (i == sprites.Length - 1)
            {
                item.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }


    public override void Show()
    {
    }
    public override void Hide()
    {
        // Hiding destroys the panel, so it is rebuilt on each show.
        Destroy(this.gameObject);
    }
}
