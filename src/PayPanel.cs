/*
 * Shows the payment result panel. Show loads the item and coin prefabs from the global data,
 * subscribes the VIP icon and sprite images to updates, and starts an animation. The animation
 * lists each paid service with its amount, then slides each used tool across the tool row and
 * bursts it into coins that fly to the collection point while the total counts up. Hide
 * unsubscribes the same two images before the panel is destroyed. Start wires two buttons that
 * credit the total coins, either doubled or single, save, and return gameplay to Idle.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class PayPanel : BasePanel
{
    public Button doubleBtn;
    public Button singleBtn;
    public TextMeshProUGUI totalText;
    public RectTransform serviceContent;
    public RectTransform toolContent;
    [Header("金币动画金币收集点")]
    public RectTransform coinPoint;
    public Image vipIcon;
    public Image vipSp;
    [Range(0,1)]public float serviceDuration;
    [Range(0,1)]public float toolDuration;
    [Range(0,1)]public float coinDuration;

    GameObject serviceItem;
    GameObject toolsItem;
    GameObject coinPrefab;

    /// <summary>
    /// Removing the two image subscriptions here pairs with the additions in Show. The 1 second
    /// destroy delay outlasts the 0.2 second shrink tween.
    /// </summary>
    public override void Hide()
    {
        EventUtil.RemoveVipIconUpdate(vipIcon);
        EventUtil.RemoveVIPSpUpdate(vipSp);
        this.transform.DOScale(Vector3.zero, 0.2f);
        Destroy(this.gameObject, 1f);

    }

    public override void Show()
    {
        Singleton<PayMgr>.GetInstance.GetSp();
        serviceItem = SingletonMono<GameManager>.GetInstance.GlobalData.serviceItem;
        toolsItem = SingletonMono<GameManager>.GetInstance.GlobalData.toolItem;
        coinPrefab = SingletonMono<GameManager>.GetInstance.GlobalData.payCoin;
        int VIPLevel = Singleton<GameDataManager>.GetInstance.data.VipLevel;
        EventUtil.AddVIpIconUpdate(vipIcon);
        EventUtil.AddVIPSpUpdate(vipSp);
      
        SetAnim();
    }
    [ContextMenu("Anim_Test")]
    async void SetAnim()
    {
        // Services appear one at a time, serviceDuration apart. A key that matches none of the
        // five cases keeps the prefab's default sprite, and the amount is truncated to an int.
        foreach (KeyValuePair<string,float> item in Singleton<PayMgr>.GetInstance.payList)
        {
            var g = Instantiate(serviceItem);
            g.transform.SetParent(serviceContent, false);
            var serviceIcon = g.transform.GetChild(0).GetComponent<Image>();
            switch (item.Key)
            {
                case "修脚":serviceIcon.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites[0];break;
                case "挤痘": serviceIcon.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites[1]; break;
                case "刮痧": serviceIcon.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites[2]; break;
                case "拔火罐": serviceIcon.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites[3]; break;
                case "艾灸": serviceIcon.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites[4]; break;

            }
            var serviceText = g.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
            serviceText.text = ((int)item.Value).ToString();
            await TaskUtil.WaitSecond(serviceDuration);
        }
        var contentWidth = toolContent.sizeDelta.x;
        var toolSize = (toolsItem.transform as RectTransform).sizeDelta.x;
        // This is the time a tool takes to cover its own width at the speed that crosses the
        // content in toolDuration, so tools spawn edge to edge. For example, a content width of
        // 800, a tool width of 100 and a toolDuration of 0.8 give 0.1 seconds between spawns.
        var toolGenerateDuration = toolSize * toolDuration / contentWidth;
        // The counter's length covers every spawn gap plus the last tool's travel and coin flight.
        // With three tools and coinDuration 0.5, that is 0.3 + 0.8 + 0.5 = 1.6 seconds, so the
        // total lands with the last coins.
        var sumDuration = Singleton<PayMgr>.GetInstance.usedTools.Count * toolGenerateDuration + toolDuration + coinDuration;
        DOTween.To((value) => totalText.text = Mathf.Floor(value).ToString(), 0f, Singleton<PayMgr>.GetInstance.totalCoins, sumDuration);
        foreach (var tool in Singleton<PayMgr>.GetInstance.usedTools)
        {
            var go = Instantiate(toolsItem);
            go.transform.GetChild(0).GetComponent<Image>().sprite = tool;
            go.transform.SetParent(toolContent, false);
            // The tool starts one tool width beyond the right half-width from the content's pivot
            // and ends half a tool width inside the left half-width.
            go.transform.localPosition = Vector3.right * (toolContent.sizeDelta.x / 2 + toolSize);
            go.transform.DOLocalMove(Vector3.left * (toolContent.sizeDelta.x / 2 - toolSize*0.5f), toolDuration);
            TaskUtil.WaitSecondToDo(toolDuration, () => {
                // The world position is read before the move tween is killed and the tool shrinks,
                // so the coins burst from where the tool stopped.
                var position = go.transform.position;
                go.transform.DOKill();
                go.transform.DOScale(Vector3.zero,0.1f);
                Destroy(go, 0.1f);
                // The int overload of Random.Range excludes the maximum, so each tool drops 1 to 3
                // coins, scattered within half a tool width.
                var coinNum=Random.Range(1, 4);
                for (int i = 0; i <  coinNum; i++)
                {
                    RectTransform rect = Instantiate(coinPrefab).transform as RectTransform;
                    // Coins are parented to the panel, not the tool, so they survive the tool's
                    // destruction.
                    rect.SetParent(transform, false);
                    rect.position = position + Random.insideUnitSphere * toolSize*0.5f;
                    rect.DOMove(coinPoint.position, coinDuration);
                    Destroy(rect.gameObject, coinDuration);
                }
            });
            await TaskUtil.WaitSecond(toolGenerateDuration);
        }
    }
    void Start()
    {
        ADManager._instance.showInsert();
        doubleBtn.onClick.AddListener(() => {
            // Disabling the button stops repeated clicks from crediting coins again. The doubled
            // reward is applied only inside the video callback.
            doubleBtn.interactable = false;
            TaskUtil.WaitSecondToDo(0, () => {
                ADManager._instance.showVideo(() =>
                {
                    print("这里写获得奖励的方法");
                    Singleton<GameDataManager>.GetInstance.data.Coins += Singleton<PayMgr>.GetInstance.totalCoins * 2;
                    Singleton<GameDataManager>.GetInstance.SaveData();
                    SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
                }, null);
            });
        });
        singleBtn.onClick.AddListener(() => {
            singleBtn.interactable = false;
            TaskUtil.WaitSecondToDo(0, () =>
            {
                Singleton<GameDataManager>.GetInstance.data.Coins += Singleton<PayMgr>.GetInstance.totalCoins;
                Singleton<GameDataManager>.GetInstance.SaveData();
                SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);

            });
            ADManager._instance.showInsert();
        });
    }

}
