/*
 * Lazily created singleton that holds the event names modules broadcast to each other; EVENT_POPUP
 * matches the string ConfirmPopUpController dispatches. Instance builds the object on first access
 * and returns the same one afterwards.
 */
using UnityEngine;

public class GameManager
{
    private static GameManager m_Instance;




    #region 模块通信接口

    /// <summary>
    /// 需要解锁内容EVENT.  details包含参数
    /// details["content_name"],details["level"]
    /// </summary>
    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    /// <summary>
    /// 解锁进入下一关的EVENT
    /// </summary>
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    /// <summary>
    /// pop_up时会发生的广播事件
    /// </summary>
    public const string EVENT_POPUP = "event_popup";

    #region 与客户端前端ui交互事件


    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

    #endregion

    #endregion
    public static GameManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameManager();

            }
            return m_Instance;
        }
    }

}
