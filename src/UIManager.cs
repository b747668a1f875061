/*
 * Creates, tracks and removes UI panels on the scene object UICanvas, whose first five children
 * are the bot, mid, top, sys and debug layers. Panels are prefabs loaded from Resources under ui/,
 * cloned and parented to their layer. Each is kept in a per-layer dictionary keyed by the
 * lower-cased path, so GetPanel, PushPanel and PopPanel match names regardless of case. The
 * constructor looks the canvas up, so the first GetInstance must come after that object exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
    public Transform canvas;
    public Transform bot;
    public Transform mid;
    public Transform top;
    public Transform sys;
    public Transform debug;

    private Dictionary<UILayer, Dictionary<string, BasePanel>> uiDic = new Dictionary<UILayer, Dictionary<string, BasePanel>>();

    public static void NotificationMsg(string msg, System.Action action = null)
    {
        // The callback is stored before BlockMsg fires. It is one static slot, so each call
        // replaces the previous callback.
        NotificationPanel.action = action;
        EventManager.GetInstance.TriggerEvent<string>("BlockMsg", msg);
    }

    public DebugPanel DebugPanel
    {
        get
        {
            return debug.GetChild(0).GetComponent<DebugPanel>();
        }
    }

    private UIManager()
    {
        canvas = GameObject.Find("UICanvas").transform;
        bot = canvas.GetChild(0);
        mid = canvas.GetChild(1);
        top = canvas.GetChild(2);
        sys = canvas.GetChild(3);
        debug = canvas.GetChild(4);
    }

    /// <summary>
    /// 获得面板
    /// </summary>
    public T TryGetPanel<T>(string path, UILayer layer = UILayer.Bot) where T : BasePanel
    {
        // Reuses the panel already registered for this path and layer, or loads and shows a new
        // one. The cast gives null if the panel is not a T.
        BasePanel panel = UIManager.GetInstance.GetPanel(path, layer);
        if (panel == null)
        {
            panel = UIManager.GetInstance.PushPanel(path, layer);
        }

        return panel as T;
    }

    /// <summary>
    /// 获得面板组件(不存在返回null)
    /// </summary>
    /// <param name="path">面板路径</param>
    /// <param name="layer">面板显示图层</param>
    public BasePanel GetPanel(string path, UILayer layer)
    {
        path = path.ToLower();
        if (uiDic.TryGetValue(layer, out Dictionary<string, BasePanel> dic))
        {
            if (dic.TryGetValue(path, out BasePanel panel))
            {
                return panel;
            }
        }
        return null;
    }

    /// <summary>
    /// 将UI压入窗口栈
    /// </summary>
    /// <param name="path">面板路径</param>
    /// <param name="layer">面板显示图层</param>
    public BasePanel PushPanel(string path, UILayer layer)
    {
        string tmpPath = "ui/" + path;
        BasePanel panel = AssetManager.GetInstance.LoadAsset<GameObject>(tmpPath).GetComponent<BasePanel>();
        // A layer value with no case here leaves the clone unparented, but it is still registered
        // and shown.
        switch (layer)
        {
            case UILayer.Bot:
                panel.transform.SetParent(bot, false);
                break;
            case UILayer.Mid:
                panel.transform.SetParent(mid, false);
                break;
            case UILayer.Top:
                panel.transform.SetParent(top, false);
                break;
            case UILayer.Sys:
                panel.transform.SetParent(sys, false);
                break;
        }
        if (!uiDic.ContainsKey(layer))
        {
            uiDic.Add(layer, new Dictionary<string, BasePanel>());
        }
        // Dictionary.Add throws if the same path is pushed twice on one layer, so callers check
        // first through TryGetPanel or GetPanel.
        uiDic[layer].Add(path.ToLower(), panel);
        panel.Show();
        return panel;
    }

    /// <summary>
    /// 将UI弹出窗口栈
    /// </summary>
    /// <param name="path">面板路径</param>
    /// <param name="layer">面板显示图层</param>
    public BasePanel PopPanel(string path, UILayer layer = UILayer.Bot)
    {
        path = path.ToLower();
        if (uiDic.TryGetValue(layer, out Dictionary<string, BasePanel> dic))
        {
            if (dic.TryGetValue(path, out BasePanel panel))
            {
                uiDic[layer].Remove(path);
                panel.Hide();
                return panel;
            }
        }

        return null;
    }
}
