/*
 * Drives the VIP room shop screen. Show lists each room whose vipRoomItems flag is 0 as a button
 * with its avatar and cost. It also keeps coinText updated until Hide removes it. Clicking a room
 * asks VIPRoom.GetItem. On success the button floats up and is destroyed, while a faded copy holds
 * its slot for a second and then shrinks away. Start wires the start, NPC and back buttons, which
 * swap this panel for the mission, NPC or welcome panel.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class VIPPanel : BasePanel
{
    public Button backBtn;
    public RectTransform content;
    public Button startBtn;
    public Button npcBtn;

    /// <summary>
    /// Room catalogue. Show has a local named data holding save data, so the catalogue is reached
    /// as this.data there.
    /// </summary>
    public VIPRoomData data;
    public TextMeshProUGUI coinText;
    public List<Button> buttons;

    public GameObject tip;

    /// <summary>
    /// Set in Start to the most recent VIPPanel.
    /// </summary>
    public static VIPPanel instance;


    public override void Hide()
    {
        EventUtil.RemoveUpdate(coinText);
        Destroy(gameObject);
    }
    
    public override void Show()
    {
        buttons = new List<Button>();

        // Registers coinText with EventUtil; Hide's RemoveUpdate undoes it.
        EventUtil.AddUpdate(coinText);
        GameData data = Singleton<GameDataManager>.GetInstance.data;
        // Catalogue and save flags share index i, so vipRoomItems needs at least RoomInfos.Length
        // entries.
        for (int i = 0; i < this.data.RoomInfos.Length; i++)
        {
            if (data.vipRoomItems[i] == 0)
            {
                GameObject temp = Instantiate(this.data.roomUI);
                temp.transform.SetParent(content, false);
                temp.transform.GetChild(0).GetComponent<Image>().sprite = this.data.RoomInfos[i].avatar;
                temp.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text =
                    this.data.RoomInfos[i].cost.ToString();
                temp.name = this.data.RoomInfos[i].prefab.name;
                Button btn = temp.GetComponent<Button>();
                buttons.Add(btn);
                // Copy of i per button, since every closure would otherwise see the final loop
                // value.
                int index = i;
                btn.onClick.AddListener(async () =>
                {
                    // GetItem decides whether the room is taken; on false the panel does nothing.
                    if (SingletonMono<VIPRoom>.GetInstance.GetItem(index))
                    {
                        GameObject go = Instantiate(this.data.roomUI);
                        go.transform.SetParent(content, false);
                        go.transform.GetChild(0).GetComponent<Image>().sprite = this.data.RoomInfos[index].avatar;
                        go.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text =
                            this.data.RoomInfos[index].cost.ToString();
                        go.name = this.data.RoomInfos[index].prefab.name;
                        // The copy takes the original's sibling index, so it fills the same slot
                        // in the layout once the original leaves.
                        go.transform.SetSiblingIndex(temp.transform.GetSiblingIndex());
                        go.AddComponent<CanvasGroup>().DOFade(0.05f, 0.5f);

                        // World position is saved and put back after reparenting, because
                        // SetParent with false keeps local coordinates and would move the button.
                        Vector3 pos = temp.transform.position;

                        // Target is 400 units above in world space. The 1-second move matches the
                        // 1-second Destroy delay.
                        Vector3 toPos = temp.transform.position + Vector3.up*400;
                        temp.transform.SetParent(this.transform,false);
                        temp.transform.position = pos;
                        temp.transform.DOMove(toPos,1);
                        
                        Destroy(temp, 1);

                        await TaskUtil.WaitSecond(1);
                        // Leaving the panel during the wait destroys the copy with it.
                        if (!go) return;


                        (go.transform as RectTransform).DOSizeDelta(Vector2.zero, 0.5f);
                        // The size tween above shrinks the copy to zero over 0.5 s so the layout
                        // closes the gap, and this destroys it as the tween ends.
                        Destroy(go, 0.5f);
                    }
                });
            }
        }
    }


    public void close()
    {
        tip.SetActive(false);
    }
    void Start()
    {
        instance = this;
        tip.SetActive(false);
        // Hides the notification panel's block panel each time this panel starts.
        NotificationPanel.instance.blockMsgPanel.gameObject.SetActive(false);
        startBtn.onClick.AddListener(() =>
        {
            Singleton<UIManager>.GetInstance.PopPanel("VIPPanel", UILayer.Bot);
            Singleton<UIManager>.GetInstance.TryGetPanel<MissionPanel>("MissionPanel", UILayer.Bot);
            // Leaving for the mission panel also calls showInsert.
            ADManager._instance.showInsert();
        });
        npcBtn.onClick.AddListener(() =>
        {
            Singleton<UIManager>.GetInstance.TryGetPanel<NpcPanel>("NpcPanel", UILayer.Bot);
        });

        backBtn.onClick.AddListener(() =>
        {
            Singleton<UIManager>.GetInstance.PopPanel("VIPPanel", UILayer.Bot);
            Singleton<UIManager>.GetInstance.TryGetPanel<WelcomePanel>("WelcomePanel", UILayer.Bot);
        });
    }


    public void watch_video()
    {
            // The callback adds 1000 coins and saves. The store panel is opened right after the
            // call, without waiting for the video.
            ADManager._instance.showVideo(()=> {
                print("这里写获得奖励的方法");
                Singleton<GameDataManager>.GetInstance.data.Coins += 1000;
                Singleton<GameDataManager>.GetInstance.SaveData();
            }, null);
            Singleton<UIManager>.GetInstance.GetPanel("StorePanel", UILayer.Bot);
        
    }

}
