/*
 * Runs callbacks as coroutines on one lazily created host object. Schedule starts Run there, which
 * waits out the delay, calls the callback once, then keeps calling it every interval while repeat
 * is true. The returned Coroutine identifies that run.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

// 延时/重复调用
public class ScheduleManager : MonoBehaviour
{
    private static ScheduleManager m_Instance;

    private static ScheduleManager Instance
    {
        get
        {
            // After a scene change destroys the host, Unity's overloaded null check makes
            // m_Instance compare equal to null, so a new host is created.
            if (m_Instance == null)
            {
                // 挂在当前场景里：切换场景时未到期的调用随场景一起取消
                GameObject go = new GameObject("ScheduleManager");
                m_Instance = go.AddComponent<ScheduleManager>();
            }
            return m_Instance;
        }
    }

    // repeat 为 true 时每隔 interval 秒重复调用
    public static Coroutine Schedule(UnityAction callback, float delay = 0f, bool repeat = false, float interval = 1f)
    {
        return Instance.StartCoroutine(Instance.Run(callback, delay, repeat, interval));
    }

    private IEnumerator Run(UnityAction callback, float delay, bool repeat, float interval)
    {
        // With a zero or negative delay the callback runs in the same frame, before Schedule
        // returns.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        callback();
        // A repeating run never ends on its own; it stops only when its coroutine is stopped or
        // its host is destroyed.
        while (repeat)
        {
            yield return new WaitForSeconds(interval);
            callback();
        }
    }
}
