/*
 * Asset data listing store goods, each with service and index keys, a name, a cost and an avatar
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/StoreData")]
public class StoreData :ScriptableObject
{
    public List<GoodInfo> goodsList;
}
[System.Serializable]
public class GoodInfo
{
    public int service, index;
    public string name;
    public int cost;
    public Sprite avatar;
}
