/*
 * Home screen with start, store and VIP buttons. Show registers the VIP icon, VIP sprite and coin
 * text with EventUtil for updates. Hide removes the same three before destroying the panel, so
 * each add must keep a matching remove. Each button pops this panel, opens its destination and
 * then shows an interstitial ad.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class WelcomePanel : BasePanel
{
	public Button startBtn;
	public Button storeBtn;
	public Button vipBtn;
	public TextMeshProUGUI coinsText;
	public Image vipIcon;
	public Image vipSp;

    public override void Hide()
	{
		//移除Vip图标
		EventUtil.RemoveVipIconUpdate(vipIcon);
		EventUtil.RemoveVIPSpUpdate(vipSp);
		EventUtil.RemoveUpdate(coinsText);

		GameObject.Destroy(gameObject);
	}

	public override void Show()
	{
		//更新VIP状态
		EventUtil.AddVIpIconUpdate(vipIcon);
		EventUtil.AddVIPSpUpdate(vipSp);

		EventUtil.AddUpdate(coinsText);
	}

    // Start is called before the first frame update
    void Start()
    {
		startBtn.onClick.AddListener(() =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("WelcomePanel");
			// Start goes through LoadingPanel on the top layer, and the callback given to it opens
			// MissionPanel.
			Singleton<UIManager>.GetInstance.TryGetPanel<LoadingPanel>("LoadingPanel", UILayer.Top).SetCallBack(() =>
			{
				Singleton<UIManager>.GetInstance.TryGetPanel<MissionPanel>("MissionPanel");
			}, .5f);

			ADManager._instance.showInsert();
		});

		storeBtn.onClick.AddListener(() =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("WelcomePanel");
			Singleton<UIManager>.GetInstance.TryGetPanel<StorePanel>("StorePanel");

			ADManager._instance.showInsert();
		});

		vipBtn.onClick.AddListener(() =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("WelcomePanel");
			SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.VIPRoom);

			ADManager._instance.showInsert();
		});
	}
}
