/*
 * Builds the tool bar for the moxibustion activity and shows a short reaction bubble. Show wires
 * the return and settings buttons and creates one button per tool in MoxibustionClear's data.
 * Tools whose unlock flag is 0 are greyed and disabled, and the first tool is selected by invoking
 * its click. Clicking a tool passes its index to MoxibustionClear.SetTool, tints that button
 * yellow and the rest white. TriggerAttitude pops a random positive or negative sprite, waits two
 * seconds, then shrinks and fades it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoxibustionPanel : BasePanel
{
    public Button settingBtn;
    public RectTransform content;

    public GameObject gameToolPrefab;
    public Button returnBtn;
    public Image attitudeImg;

    /// <summary>
    /// Every tool button Show created, in tool order; each click handler walks it to recolour the
    /// selection.
    /// </summary>
    public List<Button> btns = new List<Button>();

    /// <summary>
    /// True while a bubble is showing. It blocks negative reactions but not positive ones.
    /// </summary>
    private bool isTrigger = false;
    // Counts the reactions, so only the latest one ends its bubble.
    private int attitudeCount = 0;

    public override void Hide()
    {
        Destroy(gameObject);
    }


    public override void Show()
    {
        returnBtn.onClick.AddListener(() =>
        {
            SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
        });
        settingBtn.onClick.AddListener(() =>
        {
            Singleton<UIManager>.GetInstance.TryGetPanel<SettingPanel>("SettingPanel", UILayer.Bot);
        });
        // The unlock flags for this activity are read with the same index i, so that row needs at
        // least as many entries as the tool list.
        for (int i = 0; i < SingletonMono<MoxibustionClear>.GetInstance.data.tools.Count; i++)
        {
            GameObject item = GameObject.Instantiate(gameToolPrefab);
            item.transform.SetParent(content);
            Button btn = item.GetComponent<Button>();
            btns.Add(btn);
            item.transform.GetChild(0).GetComponent<Image>().sprite =
                SingletonMono<MoxibustionClear>.GetInstance.data.tools[i].sprite;
            bool isLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Moxibustion][i] == 0;

            btn.interactable = !isLock;
            TextureUtil.SetGray(btn.transform.GetChild(0).GetComponent<Image>(), isLock);

            // Copies i so each handler keeps its own index; a for-loop variable is shared by every
            // closure made in the loop.
            int index = i;
            btn.onClick.AddListener(() =>
            {
                Debug.Log($"GameTool[{index}]");
                SingletonMono<MoxibustionClear>.GetInstance.SetTool(index);
                foreach (var item in btns)
                {
                    if (item == btn)
                    {
                        item.image.color = Color.yellow;
                    }
                    else
                    {
                        item.image.color = Color.white;
                    }
                }
            });

            // Invoking the first click selects tool 0 at once. Invoke calls the listeners
            // directly, so this happens even if the button is not interactable.
            if (i == 0)
            {
                btn.onClick.Invoke();
            }
        }
    }

    [ContextMenu("Attitude")]
    public async void TriggerAttitude(bool isPositive)
    {
        // A negative reaction is dropped while a bubble shows, but a positive one takes it over.
        if (isTrigger && !isPositive)
        {
            return;
        }

        isTrigger = true;
        // Example: a reaction takes count 1, and a second arrives within two seconds and takes
        // count 2. When the first wait ends, 1 differs from 2, so it returns and leaves the
        // fade-out and isTrigger to the second.
        int count = ++attitudeCount;
        attitudeImg.gameObject.SetActive(true);
        Sprite sprite;
        if (isPositive)
        {
            int index =
                UnityEngine.Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes.Length);
            sprite = SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes[index];
        }
        else
        {
            int index =
                UnityEngine.Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.nagtiveAttitudes.Length);
            sprite = SingletonMono<GameManager>.GetInstance.GlobalData.nagtiveAttitudes[index];
        }

        attitudeImg.sprite = sprite;
        // DOComplete ends any running scale and fade tween so the new pop starts from zero instead
        // of mixing with the old one.
        attitudeImg.transform.DOComplete();
        attitudeImg.DOComplete();
        // Restores full alpha, since the last exit faded the image to 0.
        attitudeImg.color = Color.white;
        attitudeImg.transform.localScale = Vector3.zero;
        attitudeImg.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutElastic);
        await TaskUtil.WaitSecond(2f);
        // A newer reaction has replaced this one and ends the bubble itself.
        if (count != attitudeCount) return;
        // A destroyed image tests false here, as when the panel is hidden during the wait.
        if (attitudeImg)
        {
            attitudeImg.transform.DOScale(Vector3.one * 0.5f, 0.2f);
            attitudeImg.DOFade(0, 0.2f);
        }

        // Only the latest reaction clears this, so negatives stay blocked until its fade-out
        // starts.
        isTrigger = false;
    }
}
