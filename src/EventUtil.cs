/*
 * Keeps static lists of UI elements that follow game values: coin texts, VIP progress fill images
 * and VIP level icons. Each Add method subscribes a shared handler to an EventManager event when
 * its list is empty. It then adds the element only once and pushes the current value. Remove
 * methods only take the element out of the list. The subscription stays, and a later Add after the
 * list empties subscribes again. Also holds a UI raycast check and a refresh of tool-button lock
 * states.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class EventUtil
{
    static List<TextMeshProUGUI> textMeshes = new List<TextMeshProUGUI>();
    /// <summary>
    /// 添加金币更新
    /// </summary>
    public static void AddUpdate(this TextMeshProUGUI textMesh)
    {
        // The event is subscribed only when no text is registered yet, which avoids adding the
        // handler once per element.
        if (textMeshes.Count == 0)
        {
            Singleton<EventManager>.GetInstance.AddEvent<int>("UpdateCoins", UpdateCoins);
        }
        //添加UI
        if (!textMeshes.Contains(textMesh))
        {
            textMeshes.Add(textMesh);
        }
        // Unlike the VIP variants, this refresh runs even when the text was already registered. It
        // updates every registered text, not only the new one.
        UpdateCoins((int)Singleton<GameDataManager>.GetInstance.data.Coins);
    }
    /// <summary>
    /// 移除金币刷新
    /// </summary>
    public static void RemoveUpdate(this TextMeshProUGUI textMesh)
    {
        if (textMeshes.Contains(textMesh))
        {
            textMeshes.Remove(textMesh);
        }
    }
    /// <summary>
    /// 刷新金额显示
    /// </summary>
    /// <param name="coins"></param>
    static void UpdateCoins(int coins)
    {
        foreach (var textMesh in textMeshes)
        {
            // The previous count animation is finished first so that tweens do not stack, then the
            // number is animated over 0.2 s with rich text enabled.
            textMesh.DOComplete();
            textMesh.DOText(coins.ToString(),0.2f,true);
        }
    }


    static List<Image> spImages = new List<Image>();
    /// <summary>
    /// VIP会员图片的更新
    /// </summary>
    public static void AddVIPSpUpdate(this Image image)
    {
        if (spImages.Count == 0)
        {
            Singleton<EventManager>.GetInstance.AddEvent<int>("VIPSp", UpdateSp);
        }
        //添加UI
        if (!spImages.Contains(image))
        {
            spImages.Add(image);
            UpdateSp(Singleton<GameDataManager>.GetInstance.data.VipSp);
        }
    }
    /// <summary>
    /// 移除VIP会员图片的更新
    /// </summary>
    public static void RemoveVIPSpUpdate(this Image image)
    {
        if (spImages.Contains(image))
        {
            spImages.Remove(image);
        }
    }
    /// <summary>
    /// 刷新VIP会员显示
    /// </summary>
    /// <param name="sp"></param>
    static void UpdateSp(int sp)
    {
        // sp is treated as cumulative points. The costs of all completed levels are subtracted to
        // get progress within the current level.
        int level = Singleton<GameDataManager>.GetInstance.data.VipLevel;
        for (int i = 0; i < level; i++)
        {
            sp -= SingletonMono<GameManager>.GetInstance.VIPRoomData.levelSp[i];
        }
        foreach (var image in spImages)
        {
            // Example: with levelSp [100, 200, 300], level 1 and sp 150, the loop leaves 50 and
            // the fill becomes 50 / 200 = 0.25.
            image.fillAmount = (float)sp / SingletonMono<GameManager>.GetInstance.VIPRoomData.levelSp[level];
        }
    }
    static List<Image> vipIcons = new List<Image>();
    /// <summary>
    /// VIP图标的刷新
    /// </summary>
    public static void AddVIpIconUpdate(this Image image)
    {
        if (vipIcons.Count == 0)
        {
            Singleton<EventManager>.GetInstance.AddEvent<int>("VIPIcon", UpdateVipIcon);
        }
        //添加UI
        if (!vipIcons.Contains(image))
        {
            vipIcons.Add(image);
            UpdateVipIcon(Singleton<GameDataManager>.GetInstance.data.VipLevel);
        }
    }
    /// <summary>
    /// VIP图标的刷新
    /// </summary>
    public static void RemoveVipIconUpdate(this Image image)
    {
        if (vipIcons.Contains(image))
        {
            vipIcons.Remove(image);
        }
    }
    /// <summary>
    /// 刷新Vip图标
    /// </summary>
    /// <param name="level"></param>
    static void UpdateVipIcon(int level)
    {
        foreach (var image in vipIcons)
        {
            // The icon sprite is chosen by indexing vipIcon with the level.
            image.sprite = SingletonMono<GameManager>.GetInstance.VIPRoomData.vipIcon[level];
        }
    }
    /// <summary>
    /// UI的点击监测
    /// </summary>
    /// <param name="ignoreTags">去除检测的标签</param>
    /// <returns></returns>
    public static bool IsRaycastUI02(string[] ignoreTags = null)
    {
        // 检查当前事件系统是否存在  
        if (EventSystem.current == null)
        {
            return false;
        }

        // 构造一个指向事件数据和当前事件系统的指针事件数据  
        PointerEventData pointerEvenetData = new PointerEventData(EventSystem.current);
        // 将指针事件数据中的位置设置为当前鼠标位置  
        pointerEvenetData.position = Input.mousePosition;

        // 创建一个列表来存储射线检测的结果  
        List<RaycastResult> raycastResultList = new List<RaycastResult>();
        // 在事件系统的当前实例中执行射线检测，并将结果存储在列表中  
        EventSystem.current.RaycastAll(pointerEvenetData, raycastResultList);

        // 遍历射线检测的结果列表  
        for (int i = 0; i < raycastResultList.Count; i++)
        {
            // Any hit carrying an ignored tag makes the whole check return false, even if other UI
            // elements were also hit.
            if (ignoreTags != null)
            {
                foreach (var item in ignoreTags)
                {
                    if (raycastResultList[i].gameObject.CompareTag(item))
                    {
                        Debug.Log(raycastResultList[i].gameObject.name);
                        return false;
                    }
                }
            }
        }
        // 如果存在至少一个检测结果，则返回true，表示鼠标在UI上方  
        return raycastResultList.Count > 0;
    }
    /// <summary>
    /// 刷新游戏工具
    /// </summary>
    public static void UpdateTools(RectTransform rectContent, int type)
    {
        // Child i of the content maps to unlock entry [type][i]. An entry of 0 disables and greys
        // the button, which matches how the panels build their tool bars.
        for (int i = 0; i < rectContent.childCount; ++i)
        {
            var btn = rectContent.transform.GetChild(i).GetComponent<Button>();
            var isUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[type][i] == 0;
            btn.interactable = !isUnLock;
            btn.transform.GetChild(0).GetComponent<Image>().SetGray(isUnLock);
        }
    }
}
