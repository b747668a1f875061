/*
 * Builds the scratch activity's tool bar and shows positive reaction bubbles as scratching moves
 * on. Show follows the moxibustion panel: one button per ScratchClear tool, locked ones greyed and
 * disabled, and tool 0 selected at once. A click sends the index to ScratchClear.SetTool and tints
 * the chosen button yellow. FixedUpdate splits the slider value into bands of 0.12 and calls
 * TriggerAttitude whenever the band changes. Each reaction shows a random positive sprite for two
 * seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ScrachPanel : BasePanel
{
    public Button settingBtn;
    public RectTransform content;

    public GameObject gameToolPrefab;
    public Slider scrachSlider;
    public List<Button> btns = new List<Button>();

    public Image attitudeImg;
    public Button returnBtn;
    /// <summary>
    /// Last slider band FixedUpdate saw. It starts at 0, so band 0 never fires on its own.
    /// </summary>
    private int prevCount;

    public bool isTrigger = false;

    public override void Hide()
    {
        btns.Clear();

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
        for (int i = 0; i < SingletonMono<ScratchClear>.GetInstance.data.tools.Length; i++)
        {
            GameObject item = GameObject.Instantiate(gameToolPrefab);
            item.transform.SetParent(content);
            Button btn = item.GetComponent<Button>();
            btns.Add(btn);
            item.transform.GetChild(0).GetComponent<Image>().sprite =
                SingletonMono<ScratchClear>.GetInstance.data.tools[i].sprite;
            // Unlock flags for this activity share the tool index, so that row needs an entry per
            // tool.
            bool isLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Scrach][i] == 0;

            btn.interactable = !isLock;
            TextureUtil.SetGray(btn.transform.GetChild(0).GetComponent<Image>(), isLock);
            // Separate copy per button, because the loop variable is shared by all handlers.
            int index = i;
            btn.onClick.AddListener(() =>
            {
                Debug.Log($"GameTool[{index}]");
                SingletonMono<ScratchClear>.GetInstance.SetTool(index);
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

            // Selects tool 0 at once through its own handler, whether or not it is locked.
            if (i == 0)
            {
                btn.onClick.Invoke();
            }
        }
    }

    private void FixedUpdate()
    {
        // Example: a value of 0.40 gives 0.40 / 0.12 = 3.33, cut to band 3. Moving back down
        // changes the band too, so crossing any 0.12 step in either direction fires.
        int count = (int)(scrachSlider.value / 0.12f);
        if (count != prevCount)
        {
            prevCount = count;
            // prevCount is updated even when the reaction is dropped for an open bubble, so that
            // band change is lost rather than queued.
            TriggerAttitude();
        }
    }

    [ContextMenu("Attitude")]
    private async void TriggerAttitude()
    {
        // Each new reaction is ignored while one shows, so nothing can cut the current bubble
        // short.
        if (isTrigger)
        {
            return;
        }

        isTrigger = true;
        attitudeImg.gameObject.SetActive(true);
        int index = UnityEngine.Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes.Length);
        attitudeImg.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes[index];
        attitudeImg.transform.DOComplete();
        attitudeImg.DOComplete();
        // Fades back to full alpha, since the last exit faded the image to 0.
        attitudeImg.DOFade(1, 0.1f);
        attitudeImg.transform.localScale = Vector3.zero;
        attitudeImg.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutElastic);
        await TaskUtil.WaitSecond(2f);
        // A destroyed image tests false, as when the panel is hidden during the two-second wait.
        if (attitudeImg)
        {
            attitudeImg.transform.DOScale(Vector3.one * 0.5f, 0.1f);
            attitudeImg.DOFade(0, 0.1f);
        }

        isTrigger = false;
    }
}
