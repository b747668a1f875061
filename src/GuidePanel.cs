/*
 * Runs tutorial overlays for three scenes: a feet-skin press, a face-acne zoom and pinch, and a
 * VIP-room walkthrough. SetGuide picks one by index. Each routine finds its widgets by child
 * position under an entry of guides, adds EventTrigger or Button callbacks at runtime, and
 * animates them with DOTween between TaskUtil delays. The feet and face guides end by clearing
 * their scene's IsGuidePause flag, and the VIP guide ends by saving an unlock; each then asks
 * UIManager to pop this panel on the Mid layer. The face guide also depends on a "FaceGuideEnd"
 * event, which it registers when it starts and which is removed both when it fires and in Hide.
 */
using Cinemachine;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuidePanel : BasePanel
{
    /// <summary>
    /// Guide roots by position: element 0 is the feet-skin guide, 1 the face guide and 4 the VIP
    /// guide. Show deactivates every non-null entry.
    /// </summary>
    public GameObject[] guides;

    #region 脚皮指引
    EventTrigger feetSkin_guideUI;
    Image feetSkin_handUI;
    #endregion

    #region 痘痘指引
    EventTrigger faceAcne_guideTrigger;
    DOTweenAnimation faceAcne_tweenAnimation;
    TextMeshProUGUI faceAcne_guideText;
    DOTweenAnimation faceAcne_guideTextMoveTweener;
    #endregion

    int guideIndex = 0;

    #region VIP
    Button vip_payBtn;
    EventTrigger vip_npcTrigger;
    TextMeshProUGUI vip_Text;
    GameObject vip_guideHand;
    Image vip_BlackMask;
    Image vip_npcAvatar;


    /// <summary>
    /// Step counter into vipStr, shared by the NPC click handler and the pay button. At step 1 only
    /// the pay button advances it.
    /// </summary>
    int vipIndex = 0;
    /// <summary>
    /// One entry per step. Steps 1 and 3 also raise the mask and reveal the pay button or the
    /// avatar. The guide closes once vipIndex reaches the array length of 5.
    /// </summary>
    string[] vipStr = new string[] { "","你可以在屏幕下方为房间置添家具", "房间越豪华，就可以在服务中获得更高的收益哦~",
        "可以点击 “更换秘书” 来更换专属秘书",
        "点击“开始服务”就可以继续进行服务啦" };
    #endregion
    public override void Hide()
    {
        // Unregisters the face guide's listener in case the panel closes before FaceGuideEnd
        // fires.
        Singleton<EventManager>.GetInstance.RemoveEvent("FaceGuideEnd");
        Destroy(gameObject);
    }

    public override void Show()
    {
        // Starts with every guide hidden; the routine chosen by SetGuide then activates only its
        // own root.
        foreach(var item in guides)
        {
            if (item)
            {
                item.SetActive(false);
            }
        }
    }

    public void SetGuide(int index)
    {
        // Indexes 2 to 4 are accepted but do nothing, and index 5 maps to guides[4].
        switch (index)
        {
            case 0:
                FeetSkinGuide();
                break;
            case 1:
                FaceGuide();
                break;
            case 5:
                VIPRoomGuide();
                break;
            case 2:
            case 3:
            case 4:
                break;
            default:
                Debug.Log($"没有该新手引导\t[{index}]");
                break;
        }
    }

    #region 脚皮指引
    async void FeetSkinGuide()
    {
        feetSkin_guideUI = guides[0].GetComponent<EventTrigger>();
        // The hand image is the first grandchild of the trigger object.
        feetSkin_handUI = feetSkin_guideUI.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        Debug.Log("指引脚皮开始");
        feetSkin_guideUI.gameObject.SetActive(true);
        // Waits 0.1 s after activation, then replaces any existing trigger entries so only the
        // handler below runs.
        await TaskUtil.WaitSecond(0.1f);
        feetSkin_guideUI.triggers.Clear();
        var entry = new EventTrigger.Entry(); //创建trigger实例
        entry.eventID = EventTriggerType.PointerDown; //初始化trigger类型
        // The first press on the overlay ends the guide: it hides the overlay, lets FeetSkinClear
        // resume, and pops this panel.
        entry.callback.AddListener((o) => //添加回调函数
        {
            feetSkin_guideUI.gameObject.SetActive(false);
            SingletonMono<FeetSkinClear>.GetInstance.IsGuidePause = false;
            Debug.Log("指引脚皮结束");
            guides[0].SetActive(false);

            Singleton<UIManager>.GetInstance.PopPanel("GuidePanel", UILayer.Mid);
        });
        feetSkin_guideUI.triggers.Add(entry); //添加到组建的事件列表中
        // The hand swings to local x -60 and back every 0.4 s; 100 yoyo loops last about 40 s.
        feetSkin_handUI.transform.DOLocalMoveX(-60, 0.4f).SetLoops(100, LoopType.Yoyo);
    }
    #endregion

    #region 痘痘教程
    async void FaceGuide()
    {
        // Registered first, so the scene can end the guide through the event from this point on.
        Singleton<EventManager>.GetInstance.AddEvent("FaceGuideEnd", FaceGuideEnd);
        guides[1].SetActive(true);
        faceAcne_guideTrigger = guides[1].transform.GetChild(0).GetComponent<EventTrigger>();
        faceAcne_tweenAnimation = faceAcne_guideTrigger.GetComponent<DOTweenAnimation>();
        faceAcne_guideText = guides[1].transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        faceAcne_guideTextMoveTweener = faceAcne_guideText.GetComponent<DOTweenAnimation>();
        faceAcne_guideText.text = "点击一个痘痘可拉近视角";
        faceAcne_guideTextMoveTweener.DOPlay();
        // Finds the first acne index that still has an entry in acneItemDict and points the hand
        // at it. The loop stops after that one. It also stops at once if the position does not map
        // into the canvas, and the hand then stays where it was.
        for (int i = 0; i < SingletonMono<FaceAcneClear>.GetInstance.acneItemPositions.Count; i++)
        {
            if (SingletonMono<FaceAcneClear>.GetInstance.acneItemDict.ContainsKey(i))
            {
                await TaskUtil.WaitSecond(0.6f);
                var worldPos = SingletonMono<FaceAcneClear>.GetInstance.acneItemPositions[i].position;
                // Projects the acne's world position to screen space with the main camera, then
                // into the canvas's local space. The null camera treats the canvas as a
                // screen-space overlay.
                Vector2 position1 = Camera.main.WorldToScreenPoint(worldPos);
                Vector2 localPos;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(Singleton<UIManager>.GetInstance.canvas.transform as RectTransform, position1, null, out localPos))
                {
                    break;
                }
                var rect = faceAcne_guideTrigger.transform as RectTransform;
                // The hand moves over 0.6 s, but after 0.5 s the pulse animation starts and
                // DOComplete snaps the hand onto the target.
                rect.DOAnchorPos(localPos, 0.6f);
                await TaskUtil.WaitSecond(0.5f);
                faceAcne_tweenAnimation.DOPlay();
                rect.DOComplete();
                break;
            }
        }
        // Both a scroll and a press on the hand advance to the pinch hint. Each handler clears the
        // triggers, so the step runs once.
        faceAcne_guideTrigger.triggers.Clear();
        var entry = new EventTrigger.Entry(); //创建trigger实例
        var entry1 = new EventTrigger.Entry(); //创建trigger实例
        entry.eventID = EventTriggerType.Scroll; //初始化trigger类型
        entry1.eventID = EventTriggerType.PointerDown; //初始化trigger类型
        entry.callback.AddListener(async (o) => //添加回调函数
        {
            faceAcne_guideTrigger.gameObject.SetActive(false);
            faceAcne_guideTrigger.triggers.Clear();
            await TaskUtil.WaitSecond(0.4f);
            // From() makes the text slide in from world x 3000 to its current position.
            faceAcne_guideText.transform.DOMoveX(3000, 0.4f).From();
            faceAcne_guideText.DOText("试试双指挤压痘痘", 0.2f);
            guideIndex++;
        });
        entry1.callback.AddListener(async (o) => //添加回调函数
        {
            faceAcne_guideTrigger.gameObject.SetActive(false);
            faceAcne_guideTrigger.triggers.Clear();
            await TaskUtil.WaitSecond(0.4f);
            faceAcne_guideText.transform.DOMoveX(3000, 0.4f).From();
            faceAcne_guideText.DOText(" 试试双指挤压痘痘", 0.2f);
            guideIndex++;
        });
        faceAcne_guideTrigger.triggers.Add(entry); //添加到组建的事件列表中
        faceAcne_guideTrigger.triggers.Add(entry1); //添加到组建的事件列表中
    }
    /// <summary>
    /// Reached through the FaceGuideEnd event raised elsewhere. It hides the hand, unregisters
    /// itself, then waits 0.4 s before letting FaceAcneClear resume and popping the panel.
    /// </summary>
    async void FaceGuideEnd()
    {
        Debug.Log("FaceGuideEnd");
        faceAcne_guideTrigger.gameObject.SetActive(false);
        Singleton<EventManager>.GetInstance.RemoveEvent("FaceGuideEnd");
        await TaskUtil.WaitSecond(0.4f);
        SingletonMono<FaceAcneClear>.GetInstance.IsGuidePause = false;
        Singleton<UIManager>.GetInstance.PopPanel("GuidePanel", UILayer.Mid);
    }
    #endregion

    #region VIP引导
    /// <summary>
    /// Also runnable from the Inspector context menu as VIPTest. Children of guides[4]: 0 is the
    /// dialog with the NPC trigger, 1 the black mask, 2 the pay button, 3 the hand and 4 the
    /// avatar.
    /// </summary>
    [ContextMenu("VIPTest")]
    async void VIPRoomGuide()
    {
        var vipRoom = guides[4];
        vipRoom.SetActive(true);
        vip_Text = vipRoom.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        vip_BlackMask = vipRoom.transform.GetChild(1).GetComponent<Image>();
        vip_payBtn = vipRoom.transform.GetChild(2).GetComponent<Button>();
        vip_guideHand = vipRoom.transform.GetChild(3).gameObject;
        vip_npcAvatar = vipRoom.transform.GetChild(4).GetComponent<Image>();
        vip_npcTrigger = vipRoom.transform.GetChild(0).GetComponent<EventTrigger>();
        vip_payBtn.gameObject.SetActive(false);
        // Fills the pay button with the first VIP room's avatar and cost, so RoomInfos must hold
        // at least one room.
        vip_payBtn.transform.GetChild(0).GetComponent<Image>().sprite = SingletonMono<GameManager>.GetInstance.VIPRoomData.RoomInfos[0].avatar;
        vip_payBtn.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = SingletonMono<GameManager>.GetInstance.VIPRoomData.RoomInfos[0].cost.ToString();
        vip_guideHand.SetActive(false);
        vip_npcTrigger.gameObject.SetActive(false);
        await TaskUtil.WaitSecond(0.1f);
        vip_npcTrigger.gameObject.SetActive(true);
        var entry = new EventTrigger.Entry(); 
        entry.eventID = EventTriggerType.PointerClick;
        // Each NPC click types vipStr[vipIndex] over 0.5 s and turns off the trigger's raycast.
        // Trace: the opening call shows step 0 and moves to 1. Step 1 raises the mask and shows
        // the pay button without advancing. The pay button moves to 2 and clicks, which shows step
        // 2 and moves to 3. Step 3 reveals the avatar and moves to 4. A press on the avatar shows
        // step 4, reaches 5 and closes the guide.
        entry.callback.AddListener(async (o) => 
        {
            if (vipIndex < vipStr.Length)
            {
                vip_npcTrigger.GetComponent<Image>().raycastTarget = false;
                vip_Text.text = "";
                vip_Text.DOText(vipStr[vipIndex], 0.5f);
                if (vipIndex == 1)
                {
                    vip_BlackMask.DOFade(0.5f, 0.2f);
                    vip_payBtn.gameObject.SetActive(true);
                    vip_guideHand.SetActive(true);
                    vip_npcTrigger.GetComponent<Image>().raycastTarget = false;
                }
                else
                {
                    if (vipIndex == 3)
                    {
                        vip_npcAvatar.gameObject.SetActive(true);
                        vip_BlackMask.DOFade(0.5f, 0.2f);
                        vip_npcAvatar.DOFade(1, 0.1f);
                    }
                    else
                    {
                        vip_BlackMask.DOFade(0f, 0.2f);
                    }
                    // Raycasts come back only after the 0.2 s fade, so taps during the fade miss
                    // the trigger's image.
                    await TaskUtil.WaitSecond(0.2f);
                    vip_npcTrigger.GetComponent<Image>().raycastTarget = true;
                    vipIndex++;
                }
                // Final step: marks levelUnlock[5] as unlocked and saves. After 1 s it fades the
                // whole guide out over 0.5 s through an added CanvasGroup, then pops the panel.
                if (vipIndex == vipStr.Length)
                {
                    Singleton<GameDataManager>.GetInstance.data.levelUnlock[5] = 1;
                    Singleton<GameDataManager>.GetInstance.SaveData();
                    await TaskUtil.WaitSecond(1);
                    CanvasGroup canvasGroup = vipRoom.AddComponent<CanvasGroup>();
                    canvasGroup.DOFade(0, 0.5f);
                    await TaskUtil.WaitSecond(0.5f);
                    Singleton<UIManager>.GetInstance.PopPanel("GuidePanel", UILayer.Mid);
                }
            }
        });
        vip_npcTrigger.triggers.Add(entry); 
        // Presses VIPPanel's first button for the player and saves the unlock. After 1 s it moves
        // past step 1 and replays the NPC click so step 2 appears.
        vip_payBtn.onClick.AddListener(async () => 
        {
            vip_payBtn.gameObject.SetActive(false);
            vip_guideHand.SetActive(false);
            Singleton<UIManager>.GetInstance.TryGetPanel<VIPPanel>("VIPPanel").buttons[0].onClick.Invoke();
            Singleton<GameDataManager>.GetInstance.data.levelUnlock[5] = 1;
            Singleton<GameDataManager>.GetInstance.SaveData();
            await TaskUtil.WaitSecond(1); 
            vipIndex++;
            vip_npcTrigger.gameObject.SetActive(true);
            vip_npcTrigger.OnPointerClick(null);
        });
        // A press on the avatar counts as an NPC click, which is how step 4 is reached.
        EventTrigger.Entry en = new EventTrigger.Entry(); 
        en.eventID = EventTriggerType.PointerDown;
        en.callback.AddListener((o) =>
        {
            vip_npcTrigger.OnPointerClick(null);
            vip_npcTrigger.GetComponent<Image>().raycastTarget = false;
        });
        vip_npcAvatar.GetComponent<EventTrigger>().triggers.Add(en);
        // Shows the first step at once, without waiting for a tap.
        vip_npcTrigger.OnPointerClick(null);
    }
    #endregion

}
