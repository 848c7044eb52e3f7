/*
 * Lazily created singleton kept across scenes. It holds a screen lock, the previous scene name and
 * a play counter. The lock is a marker object plus an unlock time: isLocked needs the marker to
 * exist and either an open-ended lock (−1) or the current time to be before the deadline.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 界面管理：锁屏（挡住点击和拖动）、场景切换
public class UIManager : MonoBehaviour
{
    private static UIManager m_Instance;

    public int playCount = 0;

    public string preScene = string.Empty;

    /// <summary>
    /// −1 means locked until UnlockScreen; any other value is a Time.time deadline.
    /// </summary>
    private float m_UnlockTime = 0;

    // 锁屏物体在当前场景里，切换场景时随场景销毁
    private GameObject m_Lock;

    public static UIManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("UIManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<UIManager>();
            }
            return m_Instance;
        }
    }

    // 锁屏期间 SpriteTouch / SpriteDrag 不响应
    public bool isLocked
    {
        get { return m_Lock != null && (m_UnlockTime < 0 || Time.time < m_UnlockTime); }
    }

    // seconds < 0：直到 UnlockScreen
    public void LockScreen(float seconds = -1)
    {
        if (!isLocked)
        {
            // A lapsed or absent lock resets the deadline, so a stale deadline is not carried into
            // the new lock.
            m_UnlockTime = 0;
        }
        if (m_Lock == null)
        {
            m_Lock = new GameObject("LockScreen");
        }
        if (seconds < 0)
        {
            m_UnlockTime = -1;
        }
        else if (m_UnlockTime >= 0)
        {
            // Timed locks only get longer: a lock until 12 followed by LockScreen(1) at time 10
            // stays at 12. An open-ended lock is never shortened by a timed call.
            m_UnlockTime = Mathf.Max(m_UnlockTime, Time.time + seconds);
        }
    }

    public void UnlockScreen()
    {
        if (m_Lock != null)
        {
            // Destroying the marker ends both open-ended and timed locks.
            Destroy(m_Lock);
            m_Lock = null;
        }
    }

    public void OpenScene(string sceneName)
    {
        preScene = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(sceneName);
    }

    public static void DestroyChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // Destroy takes effect at the end of the frame, so the children still exist until
            // then.
            Destroy(child.gameObject);
        }
    }

    // 打开商店弹窗
    public static IapPopUp ShowMainStoreUI(Transform parent)
    {
        return BasePopUp.Show<IapPopUp>("IapPopUp", parent);
    }
}
