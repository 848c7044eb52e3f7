/*
 * Process-wide registry from event names to multicast delegates. Listeners are combined with
 * delegate + and removed with -, and DispatchEvent calls every listener under the name in the
 * order they were added.
 */
using System;
using System.Collections.Generic;

// 全局事件：按名字广播
public static class Messenger
{
    private static Dictionary<string, Action> m_Listeners = new Dictionary<string, Action>();

    public static void AddListener(string eventName, Action listener)
    {
        Action current;
        m_Listeners.TryGetValue(eventName, out current);
        // A missing key leaves current null, and null + listener is just listener, so the first
        // add needs no special case.
        m_Listeners[eventName] = current + listener;
    }

    public static void RemoveListener(string eventName, Action listener)
    {
        Action current;
        if (m_Listeners.TryGetValue(eventName, out current))
        {
            // Removing the last listener leaves a null entry rather than deleting the key, and
            // DispatchEvent skips null entries.
            m_Listeners[eventName] = current - listener;
        }
    }

    public static void DispatchEvent(string eventName)
    {
        Action current;
        if (m_Listeners.TryGetValue(eventName, out current) && current != null)
        {
            current();
        }
    }
}
