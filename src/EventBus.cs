/*
 * A single shared map from event name to listener lists. AddListener creates a name's list on
 * first use, Emit calls listeners in the order they were added, and Clear empties everything.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件总线：按事件名添加、移除监听并派发
/// </summary>
public class EventBus
{
    static EventBus instance;

    private Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    public static EventBus GetInstance()
    {
        if (instance == null)
        {
            instance = new EventBus();
        }
        return instance;
    }

    public void AddListener(string eventName, Action<object> listener)
    {
        if (!listeners.ContainsKey(eventName))
        {
            listeners.Add(eventName, new List<Action<object>>());
        }
        // Duplicates are kept, so a listener added twice runs twice per Emit and needs two
        // removes.
        listeners[eventName].Add(listener);
    }

    public void RemoveListener(string eventName, Action<object> listener)
    {
        if (listeners.ContainsKey(eventName))
        {
            // Removes the first equal delegate; an unknown name or listener is ignored.
            listeners[eventName].Remove(listener);
        }
    }

    /// <summary>
    /// 派发时监听者可以增删监听
    /// </summary>
    public void Emit(string eventName, object param = null)
    {
        if (listeners.ContainsKey(eventName))
        {
            // The copy means listeners added or removed during Emit only take effect from the next
            // Emit.
            foreach (Action<object> listener in listeners[eventName].ToArray())
            {
                // An exception thrown by one listener stops the rest from running.
                listener(param);
            }
        }
    }

    public void Clear()
    {
        listeners.Clear();
    }
}
