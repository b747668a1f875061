/*
 * Offers one still-locked tool of a service in exchange for watching a rewarded video. SetInfo
 * stores the service type and fills the picture and text for a tool chosen from that service's
 * unlock data. Show wires the buttons, and the confirm handler later reads the stored type and
 * tool index, so SetInfo must run before confirm is pressed. On reward the tool is unlocked and
 * saved, the panel is popped, and the matching service panel's tool list is refreshed and the new
 * tool selected.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SellPanel : BasePanel
{
	public Button confirmBtn;
	public Button cancelBtn;
	public TextMeshProUGUI infoText;
	public Image toolImg;
	private int currentType;
	private int targetIndex;

	public override void Hide()
	{
		// Shrinks over 0.2 seconds; destruction waits a full second so the tween runs on a live
		// object.
		transform.DOScale(Vector3.zero, .2f);
		GameObject.Destroy(gameObject, 1f);
	}

	public override void Show()
	{
		confirmBtn.onClick.AddListener(() =>
		{
			ADManager._instance.showVideo(() =>
			{
				print("这里写获得奖励的方法");
				// The unlock and save happen inside the callback passed to showVideo, not on the
				// click itself.
				Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[currentType][targetIndex] = 1;
				Singleton<GameDataManager>.GetInstance.SaveData();
				Singleton<UIManager>.GetInstance.PopPanel("SellPanel", UILayer.Mid);

			//更新
			RectTransform content = null;

			// Type 1 has no case: the acne panel has no tool list, so content stays null and
			// there is nothing to refresh.
			switch (currentType)
			{
				case (int)Act.FeetSkin:
					content = Singleton<UIManager>.GetInstance.TryGetPanel<FeetSkinPanel>("FeetSkinPanel").content;
					break;
				case (int)Act.Scrach:
					content = Singleton<UIManager>.GetInstance.TryGetPanel<ScrachPanel>("ScrachPanel").content;
					break;
				case (int)Act.Cupping:
					content = Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel").content;
					break;
				case (int)Act.Moxibustion:
					content = Singleton<UIManager>.GetInstance.TryGetPanel<MoxibustionPanel>("MoxibustionPanel").content;
					break;
			}

			if (content == null) return;
			EventUtil.UpdateTools(content, currentType);

			// After the list is rebuilt, the bought tool's button is clicked from code so that it
			// becomes selected; a child without a Button is skipped.
			if(content.GetChild(targetIndex).GetComponent<Button>())
			{
				content.GetChild(targetIndex).GetComponent<Button>().onClick.Invoke();
			}
			});
		});

		cancelBtn.onClick.AddListener(() =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("SellPanel", UILayer.Mid);
		});
	}

	/// <summary>
	/// A type outside the five Act cases is still stored but changes nothing shown.
	/// </summary>
	public void SetInfo(int type)
	{
		currentType = type;

		switch(type)
		{
			case (int)Act.FeetSkin:
				SetFeet();
				break;
			case (int)Act.Acne:
				SetAcne();
				break;
			case (int)Act.Scrach:
				SetScrach();
				break;
			case (int)Act.Cupping:
				SetCupping();
				break;
			case (int)Act.Moxibustion:
				SetMoxibustion();
				break;
		}
	}

	private void SetFeet()
	{
		// The clone leaves the saved unlock array untouched while its entries are flipped below.
		var gameToolUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.FeetSkin].Clone() as int[];
		var temp = new int[gameToolUnLock.Length];

		for (int i = 0;i < gameToolUnLock.Length;i++)
		{
			// Flips each flag so locked tools become 1 and unlocked ones 0: [1,0,0] becomes
			// [0,1,1]. That array goes to MathUtil.GetRandom with an all-zero array of the same
			// length, and the result is used as the tool index.
			gameToolUnLock[i] = Mathf.Abs(1 - gameToolUnLock[i]);
		}

		var index = MathUtil.GetRandom(temp, gameToolUnLock);

		targetIndex = index;

		var target = SingletonMono<FeetSkinClear>.GetInstance.data.tools[index];
		toolImg.sprite = target.sprite;

		// Replaces the XX placeholder in the panel's text; after one call no XX remains, so a
		// second SetInfo on the same panel keeps the first name.
		infoText.text = infoText.text.Replace("XX", target.name);
	}

	private void SetAcne()
	{

	}

	private void SetScrach()
	{
		// Same steps as SetFeet, against the Scrach unlock row and ScratchClear's tools.
		var gameToolUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Scrach].Clone() as int[];
		var temp = new int[gameToolUnLock.Length];

		for (int i = 0; i < gameToolUnLock.Length; i++)
		{
			gameToolUnLock[i] = Mathf.Abs(1 - gameToolUnLock[i]);
		}

		var index = MathUtil.GetRandom(temp, gameToolUnLock);
		targetIndex = index;

		var target = SingletonMono<ScratchClear>.GetInstance.data.tools[index];
		toolImg.sprite = target.sprite;

		infoText.text = infoText.text.Replace("XX", target.name);
	}

	private void SetCupping()
	{
		var gameToolUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Cupping].Clone() as int[];
		var temp = new int[gameToolUnLock.Length];

		for (int i = 0; i < gameToolUnLock.Length; i++)
		{
			gameToolUnLock[i] = Mathf.Abs(1 - gameToolUnLock[i]);

		}

		var index = MathUtil.GetRandom(temp, gameToolUnLock);
		targetIndex = index;

		var target = SingletonMono<CuppingClear>.GetInstance.data.tools[index];
		toolImg.sprite = target.sprite;

		infoText.text = infoText.text.Replace("XX", target.name);
	}

	private void SetMoxibustion()
	{
		var gameToolUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Moxibustion].Clone() as int[];
		var temp = new int[gameToolUnLock.Length];

		for (int i = 0; i < gameToolUnLock.Length; i++)
		{
			gameToolUnLock[i] = Mathf.Abs(1 - gameToolUnLock[i]);
		}

		var index = MathUtil.GetRandom(temp, gameToolUnLock);
		targetIndex = index;

		var target = SingletonMono<MoxibustionClear>.GetInstance.data.tools[index];
		toolImg.sprite = target.sprite;

		infoText.text = infoText.text.Replace("XX", target.name);
	}
}
