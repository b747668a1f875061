using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件接口
/// </summary>
public interface IEvent
{

}

/// <summary>
/// 带泛型的事件数据
/// </summary>
public class EventData<T> : IEvent
{
    /// <summary>
    /// Wrapping the typed delegate lets Action&lt;T&gt; of any T share one dictionary.
    /// </summary>
    public System.Action<T> action;

    public EventData(System.Action<T> action)
    {
        this.action = action;
    }
}
/// <summary>
/// Events keyed by name in two separate tables, parameterless and typed; the same name in both
/// stays independent.
/// </summary>
public class EventManager : Singleton<EventManager>
{
    /// <summary>
    /// 无参字典
    /// </summary>
    private Dictionary<string, System.Action> eventDic = new Dictionary<string, System.Action>();
    /// <summary>
    /// 有参字典
    /// </summary>
    private Dictionary<string, IEvent> eventDicT = new Dictionary<string, IEvent>();

    private EventManager()
    {

    }

    /// <summary>
    /// 添加无参监听
    /// </summary>
    /// <param name="name">事件名</param>
    /// <param name="action">事件委托</param>
    public void AddEvent(string name, System.Action action)
    {
        if (!eventDic.ContainsKey(name))
        {
            eventDic.Add(name, action);
            return;
        }
        // Listeners chain with +=, so adding one delegate twice makes it fire twice.
        eventDic[name] += action;
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="name">事件名</param>
    /// <param name="action">事件委托</param>
    public void RemoveEvent(string name, System.Action action)
    {
        if (!eventDic.ContainsKey(name))
        {
            return;
        }

        // Removing the last listener leaves the key with a null delegate, which TriggerEvent's ?.
        // tolerates.
        eventDic[name] -= action;
    }

    /// <summary>
    /// 移除无参监听
    /// </summary>
    /// <param name="name">事件名</param>
    public void RemoveEvent(string name)
    {
        // Drops every parameterless listener under this name.
        if (eventDic.ContainsKey(name))
        {
            eventDic.Remove(name);
        }
    }

    /// <summary>
    /// 添加泛型监听
    /// </summary>
    /// <typeparam name="T">委托参数类型</typeparam>
    /// <param name="name">事件名</param>
    /// <param name="action">委托</param>
    public void AddEvent<T>(string name, System.Action<T> action)
    {
        // All listeners under one name must use the T of the first registration; another T makes
        // the cast below yield null.
        if (!eventDicT.ContainsKey(name))
        {
            eventDicT.Add(name, new EventData<T>(action));
            return;
        }
        (eventDicT[name] as EventData<T>).action += action;
    }

    /// <summary>
    /// 事件触发(非泛型)
    /// </summary>
    /// <param name="name">事件名</param>
    public void TriggerEvent(string name)
    {
        if (eventDic.ContainsKey(name))
        {
            eventDic[name]?.Invoke();
        }
    }

    /// <summary>
    /// 事件触发(泛型)
    /// </summary>
    /// <typeparam name="T">委托类型</typeparam>
    /// <param name="name">事件名</param>
    /// <param name="t">委托参数</param>
    public void TriggerEvent<T>(string name, T t)
    {
        // Triggering with a T other than the registered one finds no listener, and nothing runs.
        if (eventDicT.ContainsKey(name))
        {
            (eventDicT[name] as EventData<T>)?.action?.Invoke(t);
        }
    }

}
