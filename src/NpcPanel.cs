/*
 * Lets the player choose the VIP NPC's outfit. Show fills in the name and dialog for the saved
 * outfit, wires each outfit button, and finally clicks the saved one so its view and highlight
 * apply. A locked outfit plays a rewarded video first. The reward unlocks the outfit in both
 * GameDataManager data and PlayerPrefs, then clicks the button again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class NpcPanel : BasePanel
{

	public Button closeBtn;
	public Button[] cloths;
	public TextMeshProUGUI npcName;
	public GameObject tip;
	public Text infoMsg;
	public Image npcAvatar;



	public override void Hide()
	{
		// Shrinks the content to zero over 0.2 s; the object is destroyed after the same delay.
		transform.GetChild(0).DOScale(Vector3.zero, 0.2f);
		Destroy(gameObject,0.2f);
	}


	private void Start()
	{
		tip.SetActive(false);
		

	}

	public override void Show()
	{
		var currentCloth = Singleton<GameDataManager>.GetInstance.data.currentCloth;
		npcName.text = SingletonMono<GameManager>.GetInstance.VIPRoomData.npc.npcName[currentCloth];
		infoMsg.text = SingletonMono<GameManager>.GetInstance.VIPRoomData.npc.npcDialog[currentCloth];
		// Dialog data stores line breaks as a literal backslash-n, which is turned into a real
		// newline here.
		infoMsg.text = infoMsg.text.Replace("\\n", "\n");

		closeBtn.onClick.AddListener(() => {
			Singleton<UIManager>.GetInstance.PopPanel("NpcPanel", UILayer.Bot);
		});

		for (int i = 0; i < cloths.Length; i++) {
			int index = i;
			// Child 1 of each outfit button is a lock overlay, hidden when PlayerPrefs key
			// cloths<index> is 1. Access is gated separately by data.npcCloths.
			if(PlayerPrefs.GetInt("cloths" + index.ToString()) == 1)
			{
				cloths[index].transform.GetChild(1).gameObject.SetActive(false);
			}
			cloths[i].onClick.AddListener(() => {
				var data = Singleton<GameDataManager>.GetInstance.data;
				if(data.npcCloths[index] == 0)
                    {
					// The reward sets both records, so the overlay and the gate agree.
					ADManager._instance.showVideo(() => {
						print("这里写获得奖励的方法");
						var rewardData = Singleton<GameDataManager>.GetInstance.data;
						rewardData.npcCloths[index] = 1;
						rewardData.currentCloth = index;
						Singleton<GameDataManager>.GetInstance.SaveData();
						cloths[index].transform.GetChild(1).gameObject.SetActive(false);
						PlayerPrefs.SetInt("cloths"+index.ToString(), 1);
						// Now unlocked, the click applies the name, avatar, NPC and highlight.
						cloths[index].onClick.Invoke();
					},null);
					return;
				}

				data.currentCloth = index;
				Singleton<GameDataManager>.GetInstance.SaveData();

				npcName.text = SingletonMono<GameManager>.GetInstance.VIPRoomData.npc.npcName[index];
				infoMsg.text = SingletonMono<GameManager>.GetInstance.VIPRoomData.npc.npcDialog[index];
				infoMsg.text = infoMsg.text.Replace("\\n", "\n");
				npcAvatar.sprite = SingletonMono<GameManager>.GetInstance.VIPRoomData.npc.sprites[index];
				SingletonMono<VIPRoom>.GetInstance.SetNpc(index);
				Debug.Log(index);
				for(int j = 0; j < cloths.Length; j++)
                    {
					if(j == index)
					{
						cloths[j].GetComponent<Image>().color = Color.white;
					}
					else
					{
						// Unselected outfits are drawn dimmed and partly transparent.
						cloths[j].GetComponent<Image>().color = new Color(0.5294118f, 0.5294118f, 0.5294118f, 0.5294118f);
					}
				}
				

			});
		}

		// Starts at 1, so the first outfit's overlay keeps whatever state the loop above left.
		for (int i = 1; i < cloths.Length; i++)
		{
			if (PlayerPrefs.GetInt("cloths" + i.ToString()) == 1)
			{
				cloths[i].transform.GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				cloths[i].transform.GetChild(1).gameObject.SetActive(true);
			}
		}

		// Applies the saved outfit through its own click handler; if that outfit is still locked,
		// this starts the video instead.
		cloths[currentCloth].onClick.Invoke();

		


	}


	public void close()
	{
		// Hides the tip object, which Start also hides.
		tip.SetActive(false);
	}


}
