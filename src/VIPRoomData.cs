/*
 * Asset data for the VIP room: its UI prefab, the waiter's prefab, sprites, clothing costs, names
 * and dialog lines, plus each room's prefab, avatar, cost and audio, and the VIP icons.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/VIPRoomData")]
public class VIPRoomData : ScriptableObject
{
    public GameObject roomUI;

    //Npc衣着，名字，信息
    public WaiterNpc npc;
    //客户好感属性，三个房屋的价格
    public RoomInfo[] RoomInfos;
    public int[] levelSp;

    public Sprite[] vipIcon;
}
[System.Serializable]
public class RoomInfo
{
    public GameObject prefab;
    public Sprite avatar;
    public int cost;
    public AudioClip audio;
}
[System.Serializable]
public class WaiterNpc
{
    public GameObject prefab;

    public Sprite[] sprites;
    //三个不同服装的Sprite
    public int[] clothCost;

    /// <summary>
    /// Nothing here ties the lengths of the name and dialog arrays to each other.
    /// </summary>
    public string[] npcName;
    [Multiline]
    public string[] npcDialog;
}
