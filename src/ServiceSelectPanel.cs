/*
 * Lists services as buttons. When one is pressed, the game state machine switches to the state
 * whose enum name sits one place after the button's child index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ServiceSelectPanel : BasePanel
{
	public RectTransform toolsContent;
	public Button closeBtn;

	public int selectedService;

	public override void Hide()
	{
		//动画效果
		transform.DOMoveX(3000, .2f);
		GameObject.Destroy(gameObject, 1f);
	}

	public override void Show()
	{
		transform.DOMoveX(2000, .2f).From();
	}

	// Start is called before the first frame update
	void Start()
    {
		closeBtn.onClick.AddListener(() =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("ServiceSelectPanel");

			//回到场景背景
			Singleton<UIManager>.GetInstance.TryGetPanel<MissionPanel>("MissionPanel");
		});

		for (int i = 0; i < toolsContent.childCount; i++)
		{
			// A fresh copy per iteration gives each listener its own index; the loop variable
			// itself is shared by all closures.
			var temp = i;
			toolsContent.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
			{
				selectedService = temp;

				GamePlayFSM.GameState state;

				string[] gameStates = typeof(GamePlayFSM.GameState).GetEnumNames();

				//注意枚举值从Start开始 不能直接转换 需要将下标 + 1
				if(selectedService + 1 < gameStates.Length && System.Enum.TryParse(gameStates[selectedService + 1],out state))
				{
						SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(state);
				}
				else
				{
					Singleton<EventManager>.GetInstance.TriggerEvent("BlockMsg", "Erro");
				}
			});
		}
	}
}
