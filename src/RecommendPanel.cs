/*
 * Offers the player one more service at the end of the current one, or sends them on to payment.
 * Show first shows an interstitial ad, then picks a random entry from PayMgr's nextServices, shows
 * its sprite and wires the start button to switch the game state machine to that service. The no
 * button, or an empty list, pops the panel and switches to the Pay state.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecommendPanel : BasePanel
{
	public Image avatar;
	public Button startBtn;
	public Button noBtn;
	public GameObject bg;

    public override void Hide()
    {
		GameObject.Destroy(this.gameObject);
	}

    public override void Show()
    {
		ADManager._instance.showInsert();

		bg.SetActive(false);

		//导向下一项服务
		if (Singleton<PayMgr>.GetInstance.nextServices.Count > 0)
		{
			bg.SetActive(true);

			//从可推荐的服务中 随机选择一项服务
			int nextService = Singleton<PayMgr>.GetInstance.nextServices[Random.Range(0, Singleton<PayMgr>.GetInstance.nextServices.Count)];
			avatar.sprite = SingletonMono<GameManager>.GetInstance.GlobalData.recommendSprites[nextService];

			startBtn.onClick.AddListener(() =>
			{
				GamePlayFSM.GameState state = GamePlayFSM.GameState.FeetSkin;

				switch (nextService)
				{
					case (int)Act.FeetSkin:
						state = GamePlayFSM.GameState.FeetSkin;
						break;
					case (int)Act.Acne:
						state = GamePlayFSM.GameState.Acne;
						break;
					case (int)Act.Scrach:
						state = GamePlayFSM.GameState.Scratch;
						break;
					case (int)Act.Cupping:
						state = GamePlayFSM.GameState.Cupping;
						break;
					case (int)Act.Moxibustion:
						state = GamePlayFSM.GameState.Moxibustion;
						break;
					default:
						break;
				}

				Debug.Log("NEXT [" + state.ToString().ToUpper() + "]");

				Singleton<UIManager>.GetInstance.PopPanel("RecommendPanel", UILayer.Bot);
				SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(state);
			});

			noBtn.onClick.AddListener(PayImediate);
		}
		else
		{
			PayImediate();
		}
	}

	private void PayImediate()
	{
		Singleton<UIManager>.GetInstance.PopPanel("RecommendPanel", UILayer.Bot);
		SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Pay);
	}
}
