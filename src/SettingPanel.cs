/*
 * Settings popup with three toggles: sound effects, music and vibration. Show draws each button
 * from its saved flag, using btnSprites[0] for on and btnSprites[1] for off. It then adds
 * listeners that flip the flag, redraw the sprite and save straight away. A click on the trigger
 * object closes the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SettingPanel : BasePanel
{
	public Button soundEffectBtn;
	public Button musicBtn;
	public Button vibrateBtn;
	public EventTrigger trigger;

	[SerializeField]
	private Sprite[] btnSprites;

    public override void Hide()
    {
		// Collapses the first child horizontally, and the panel is destroyed after the same 0.2
		// seconds.
		transform.GetChild(0).DOScaleX(0, .2f);
		GameObject.Destroy(gameObject, .2f);
	}

	public override void Show()
	{
		transform.GetChild(0).DOScaleX(0, .2f).From();
		soundEffectBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.SoundEffect ? btnSprites[0] : btnSprites[1];
		musicBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.GameMusic ? btnSprites[0] : btnSprites[1];
		vibrateBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.Vibrate ? btnSprites[0] : btnSprites[1];

		soundEffectBtn.onClick.AddListener(() =>
		{
			Singleton<GameDataManager>.GetInstance.data.SoundEffect = !Singleton<GameDataManager>.GetInstance.data.SoundEffect;
			soundEffectBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.SoundEffect ? btnSprites[0] : btnSprites[1];
			Singleton<GameDataManager>.GetInstance.SaveData();
		});

		musicBtn.onClick.AddListener(() =>
		{
			Singleton<GameDataManager>.GetInstance.data.GameMusic = !Singleton<GameDataManager>.GetInstance.data.GameMusic;
			musicBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.GameMusic ? btnSprites[0] : btnSprites[1];
			Singleton<GameDataManager>.GetInstance.SaveData();
		});

		vibrateBtn.onClick.AddListener(() =>
		{
			Singleton<GameDataManager>.GetInstance.data.Vibrate = !Singleton<GameDataManager>.GetInstance.data.Vibrate;
			vibrateBtn.image.sprite = Singleton<GameDataManager>.GetInstance.data.Vibrate ? btnSprites[0] : btnSprites[1];
			Singleton<GameDataManager>.GetInstance.SaveData();
		});

		// The entry is built in code and appended to the trigger's existing list, so a pointer
		// click on the area that trigger covers pops the panel.
		EventTrigger.Entry exit = new EventTrigger.Entry();
		exit.eventID = EventTriggerType.PointerClick;

		exit.callback.AddListener((BaseEventData o) =>
		{
			Singleton<UIManager>.GetInstance.PopPanel("SettingPanel");
		});

		trigger.triggers.Add(exit);
	}
}
