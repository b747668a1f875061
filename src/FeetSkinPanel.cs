/*
 * Builds the feet-skin tool bar the same way the cupping panel does. Here the return button also
 * calls ADManager's showInsert. FixedUpdate splits the current fill, capacity over the current
 * skin's total, into steps of 0.22. It fires a positive reaction whenever the step changes.
 * TriggerAttitude shows a random positive sprite for two seconds and uses isTrigger to drop calls
 * while one is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FeetSkinPanel : BasePanel
{
    public Button returnBtn;
    public Button settingBtn;
    public RectTransform content;
    public GameObject gameToolPrefab;
    public Image attitudeImg;
    public List<Button> btns = new List<Button>();
    /// <summary>
    /// Last capacity step seen. It starts at 0, so the first move into step 1 triggers a reaction.
    /// </summary>
    public int prevCount = 0;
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
            ADManager._instance.showInsert();
        });
        // The reaction image stays hidden until the first step change.
        attitudeImg.gameObject.SetActive(false);
        settingBtn.onClick.AddListener(() =>Singleton<UIManager>.GetInstance.TryGetPanel<SettingPanel>("SettingPanel", UILayer.Bot));
        for (int i = 0; i < SingletonMono<FeetSkinClear>.GetInstance.data.tools.Count; ++i)
        {
            var go = Instantiate(gameToolPrefab);
            go.transform.SetParent(content);
            var btn = go.GetComponent<Button>();
            btns.Add(btn);
            go.transform.GetChild(0).GetComponent<Image>().sprite = SingletonMono<FeetSkinClear>.GetInstance.data.tools[i].sprite;
            // A 0 in the FeetSkin unlock row disables and greys tool i.
            var isUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.FeetSkin][i] == 0;
            btn.interactable = !isUnLock;
            btn.transform.GetChild(0).GetComponent<Image>().SetGray(isUnLock);
            int index = i;
            btn.onClick.AddListener(() =>
            {
                Debug.LogFormat("GameTool[{0}]", index);
                SingletonMono<FeetSkinClear>.GetInstance.SetTool(index);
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
            // Clicking tool 0 in code selects it at startup, even when it is not interactable.
            if (i == 0)
            {
                btn.onClick.Invoke();
            }
        }
    }
    /// <summary>
    /// Total capacity for the feet skin currently selected in FeetSkinClear.
    /// </summary>
    float totalCapacity => SingletonMono<FeetSkinClear>.GetInstance.data.capacitys[SingletonMono<FeetSkinClear>.GetInstance.currentFeetSkinIndex];
    private void FixedUpdate()
    {
        // Example: with a total of 100 and a capacity of 50, 50 / 100 / 0.22 ≈ 2.27, which gives
        // step 2. Reaching 66 gives step 3 and fires a reaction.
        var uiCount = (int)(SingletonMono<FeetSkinClear>.GetInstance.capacity / totalCapacity / 0.22f);
        if (uiCount != prevCount)
        {
            // The new step is stored even when TriggerAttitude is busy, so that step change gets
            // no reaction.
            prevCount = uiCount;
            TriggerAttitude();
        }
    }
    [ContextMenu("Attitude")]
    async void TriggerAttitude()
    {
        if(isTrigger)
        {
            return;
        }
        isTrigger = true;
        attitudeImg.gameObject.SetActive(true);
        var index = Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes.Length);
        var sprite = SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes[index];
        attitudeImg.sprite = sprite;
        // Only the transform's tweens are completed here. The image's alpha is faded back to 1
        // rather than set.
        attitudeImg.transform.DOComplete();
        attitudeImg.DOFade(1, 0.1f);
        attitudeImg.transform.localScale = Vector3.zero;
        attitudeImg.transform.DOScale(Vector3.one,0.1f).SetEase(Ease.InSine);
        await TaskUtil.WaitSecond(2);
        if(attitudeImg)
        {
            attitudeImg.transform.DOScale(Vector3.one * 0.5f, 0.1f);
            attitudeImg.DOFade(0, 0.1f);
        }
        isTrigger = false;
    }
}
