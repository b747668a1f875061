/*
 * Loads assets from Resources by path. A prefab comes back as a new scene clone rather than the
 * shared asset, and LoadData reads ScriptableObjects from the GameSettings folder.
 */
using UnityEngine;

public class AssetManager : Singleton<AssetManager>
{
    private AssetManager()
    {

    }

    #region 外部接口
    /// <summary>
    /// 加载资源
    /// </summary>
    /// <typeparam name="T">资源想要素材</typeparam>
    /// <param name="name">资源名称</param>
    public T LoadAsset<T>(string name) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>(name);
        // Only GameObjects are cloned. A missing asset is null and is returned unchanged.
        if (asset is GameObject)
        {
            asset = Object.Instantiate(asset);
        }

        return asset;
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public T LoadData<T>(string name) where T : ScriptableObject
    {
        return LoadAsset<T>("GameSettings/" + name);
    }
    #endregion
}
