/*
 * Shop screen that builds one row per StoreData entry and sells tools for coins. Show instantiates
 * each row and keeps its buy button in buyBtns at the same index as goodsList, which BuyGood
 * relies on. Rows for tools already unlocked start with a disabled button. A purchase deducts
 * coins, unlocks the tool and saves, then slides the row away while a blank placeholder holds its
 * slot and shrinks.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StorePanel : BasePanel
{
	public StoreData storeData;

	public RectTransform goodsContent;
	public GameObject goodPrefab;
	public Button backBtn;
	public Button getCoinsBtn;
	public TextMeshProUGUI coinText;

	public List<Button> buyBtns = new List<Button>();

	public override void Hide()
	{
		EventUtil.RemoveUpdate(coinText);
		//移除按钮信息
		//数据无需移除
		buyBtns.Clear();

		GameObject.Destroy(gameObject);
	}

	public override void Show()
	{
		for(int i = 0;i < storeData.goodsList.Count;i++)
		{
			var temp = i;

			//实例化对象
			var go = GameObject.Instantiate(goodPrefab);

			go.transform.GetChild(0).GetComponent<Image>().sprite = storeData.goodsList[i].avatar;
			go.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = storeData.goodsList[i].name;
			go.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = storeData.goodsList[i].cost.ToString();
			go.transform.SetParent(goodsContent,false);

			var buyBtn = go.transform.GetChild(1).GetComponent<Button>();

			// Service and index pick the row and column of the saved unlock table; a value of 1
			// means the tool is already owned.
			if (Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[storeData.goodsList[temp].service][storeData.goodsList[temp].index] == 1)
				buyBtn.interactable = false;

			buyBtns.Add(buyBtn);
		}

		for(int i = 0;i < buyBtns.Count;i++)
		{
			var temp = i;

			buyBtns[i].onClick.AddListener(() =>
			{
				BuyGood(temp,storeData.goodsList[temp].service,storeData.goodsList[temp].index);
			});
		}

		backBtn.onClick.AddListener(GoBack);
		getCoinsBtn.onClick.AddListener(GetCoins);

		EventUtil.AddUpdate(coinText);
	}

	private async void BuyGood(int index, int service,int tool)
	{
		GoodInfo good = storeData.goodsList[index];

		if(Singleton<GameDataManager>.GetInstance.data.Coins >= good.cost)
		{
			Singleton<GameDataManager>.GetInstance.data.Coins -= good.cost;
			// Bought once: a second click before the item slides away buys nothing.
			buyBtns[index].interactable = false;

			Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[service][tool] = 1;
			Singleton<GameDataManager>.GetInstance.SaveData();

			await TaskUtil.WaitSecond(.1f);
			// Back during the wait hides the panel and clears buyBtns; the purchase is saved already.
			if (!this) return;

			//如果成功获得道具 则进行购买之后的动画
			//获得目标按钮
			GameObject temp = new GameObject("Temp");
			temp.transform.SetParent(goodsContent, false);
			//siblingIndex修改为父物体(content)的siblingIndex  由于有商品避免不上的情况 所以需要将未避免的父物体的个数减去
			var temIndex = index;
			// Rows bought earlier were moved under the panel and hidden, so they no longer count
			// among goodsContent's children. Buying index 3 after rows 0 and 2 puts the
			// placeholder at 1.
			for (int i = 0;i < index; i++)
			{
				if(!buyBtns[i].transform.parent.gameObject.activeSelf)
				{
					temIndex-=1;
				}
			}
			temp.transform.SetSiblingIndex(temIndex);
			var target = buyBtns[index].transform.parent as RectTransform;
			// Reparenting takes the row out of the layout so it can slide freely while the
			// placeholder keeps its slot.
			target.SetParent(transform);

			var img = temp.AddComponent<Image>();

			img.color = new Color(0, 0, 0, 0);

			var tempRect = img.rectTransform;
			tempRect.sizeDelta = target.sizeDelta;

			//DG动画
			target.DOMoveX(target.position.x + 2000, .4f);

			//等待0.3秒
			await TaskUtil.WaitSecond(.3f);
			if (!this) return;

			buyBtns[index].transform.parent.gameObject.SetActive(false);

			//执行第二个动画
			tempRect.DOSizeDelta(Vector2.down * 44, .4f);

			// Destroying at 0.45 seconds lets the 0.4-second shrink of the placeholder toward (0,
			// -44) finish first.
			GameObject.Destroy(temp,.45f);

		}
		else
		{
			UIManager.NotificationMsg("金币不足！");
		}
	}

	private void GetCoins()
	{
		// Only shows a message; no coins are added.
		UIManager.NotificationMsg("观看视频获得1000金币");
	}

	private void GoBack()
	{
		Singleton<UIManager>.GetInstance.PopPanel("StorePanel");
		Singleton<UIManager>.GetInstance.TryGetPanel<WelcomePanel>("WelcomePanel");
	}
}
