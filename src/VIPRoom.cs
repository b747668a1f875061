/*
 * Builds and runs the VIP room, and Init must come first because it sets data and Content. Init
 * spawns each purchased item, plus the NPC for item 0, opens the VIP panel and switches to an
 * orthographic camera. Excute plays the tapped RoomItem with the highest index. GetItem buys an
 * item with coins and spawns it a second later, and Exit restores perspective and destroys
 * Content.
 */
using Cinemachine;
using UnityEngine;

public class VIPRoom : SingletonMono<VIPRoom>
{
    private VIPRoomData data;
    private GameData game_Data;

    private GameObject content;

    public LayerMask roomLayer;

    public GameObject npc;

    #region 初始化
    public void Init()
    {
        data = GameManager.GetInstance.VIPRoomData;

        game_Data = GameDataManager.GetInstance.data;

        content = new GameObject("Content");
        content.transform.SetParent(GamePlay.GetInstance.characters[5], false);

        // vipRoomItems needs at least as many entries as RoomInfos.
        for (int i = 0; i < data.RoomInfos.Length; i++)
        {
            if (game_Data.vipRoomItems[i] == 1)
            {
                if (i == 0)
                {
                    SetNpc(i);
                }
                GameObject go = Instantiate(data.RoomInfos[i].prefab);
                go.transform.SetParent(content.transform, false);
                go.transform.localPosition = Vector3.zero;
                go.GetComponent<RoomItem>().clip = data.RoomInfos[i].audio;
            }
        }

        UIManager.GetInstance.TryGetPanel<VIPPanel>("VIPPanel", UILayer.Bot);

        // The guide opens only while the sixth levelUnlock flag is still 0.
        if (game_Data.levelUnlock[5] == 0)
        {
            UIManager.GetInstance.TryGetPanel<GuidePanel>("GuidePanel", UILayer.Mid).SetGuide(5);
        }

        CinemachineBrain.SoloCamera = GamePlay.GetInstance.defaultCM;

        Camera.main.orthographic = true;
    }
    public void SetNpc(int index)
    {
        // The NPC is created once and reused. Later calls only reparent it under the current
        // Content, and only the child at currentCloth stays active; for example, 2 shows just the
        // third child.
        if(npc == null)
        {
            npc = Instantiate(data.npc.prefab);
        }
        npc.transform.SetParent(content.transform, false);
        npc.transform.localPosition = Vector3.zero;
        for (int i = 0; i < npc.transform.childCount; i++)
        {
            if (i != GameDataManager.GetInstance.data.currentCloth)
            {
                npc.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                npc.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region 核心操作
    public void Excute()
    {
        if (EventUtil.IsRaycastUI02(null))
        {
            return;
        }

        Touch[] touches = Input.touches;
        if (touches.Length > 0 && touches[0].phase == TouchPhase.Began)
        {
            // A zero direction with a tiny distance makes this a point test at the touch's world
            // position, limited to roomLayer.
            RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(touches[0].position), Vector2.zero, 0.001f, roomLayer);
            RoomItem[] items = new RoomItem[hits.Length];
            for (int i = 0; i < hits.Length; i++)
            {
                Debug.Log(hits[i].collider.name);
                items[i] = hits[i].transform.GetComponent<RoomItem>();
            }
            int index = -1;
            int maxValue = -1;
            // Hits without a RoomItem are skipped. Nothing plays when no item has an index of 0 or
            // more.
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] && items[i].index > maxValue)
                {
                    maxValue = items[i].index;
                    index = i;
                }
            }
            if (index >= 0)
            {
                items[index].Play();
            }
        }
    }
    #endregion

    #region 退出
    public void Exit()
    {
        Camera.main.orthographic = false;

        Destroy(content);
    }
    #endregion

    #region 获得房间内物体
    public bool GetItem(int index)
    {
        Debug.Log(string.Format("index[{0}],name[{1}],cost[{2}]", index, data.RoomInfos[index].prefab.name, data.RoomInfos[index].cost));
        // A purchase needs an unowned item and enough coins. Any other failure shows the panel tip
        // and returns false.
        if (game_Data.vipRoomItems[index] == 0 && game_Data.Coins >= data.RoomInfos[index].cost)
        {
            // Item 5 cannot be bought before item 4.
            if (index == 5 && game_Data.vipRoomItems[4] == 0)
            {
                UIManager.NotificationMsg("请先购置灯顶");
                return false;
            }
            // Coins and the ownership flag are saved at once; the room object appears a second
            // later through TaskUtil.
            game_Data.Coins -= data.RoomInfos[index].cost;
            game_Data.vipRoomItems[index] = 1;
            GameDataManager.GetInstance.SaveData();
            TaskUtil.WaitSecondToDo(1, () =>
            {
                if(index == 0)
                {
                    SetNpc(GameDataManager.GetInstance.data.currentCloth);
                }
                GameObject go = Instantiate(data.RoomInfos[index].prefab);
                go.transform.SetParent(content.transform, false);
                go.transform.localPosition = Vector3.zero;
                go.GetComponent<RoomItem>().clip = data.RoomInfos[index].audio;
                go.GetComponent<RoomItem>().Show();
            });
            return true;
        }
        VIPPanel.instance.tip.gameObject.SetActive(true);
        return false;
    }
    #endregion
}
