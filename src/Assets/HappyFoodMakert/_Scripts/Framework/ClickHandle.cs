/*
 * Guards a lockable item's click. InitLock records the type and index and asks IapManagerBase
 * whether the item may be used. Click, reached from a Button, from a Toggle turning on, or from a
 * subclass, opens the store when the item is locked and otherwise calls OnClick. A video unlock
 * from the store saves the right, removes the lock and calls OnUnlocked. While enabled, the
 * handler also drops the lock whenever the unlock event fires.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 可上锁物品的点击：未解锁的物品显示锁，点击时打开商店（可购买或看视频解锁）；已解锁的调用 OnClick
public class ClickHandle : MonoBehaviour
{
    public Transform popCanvas;
    public UnityAction<GameObject> OnClick;

    protected ItemType m_Type;
    protected int m_Idx;
    protected bool m_IsDeco;
    protected bool m_Locked;
    protected GameObject m_Lock;

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(Click);
        }
        Toggle toggle = GetComponent<Toggle>();
        if (toggle != null)
        {
            // Only turning the toggle on counts; turning it off does nothing.
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    Click();
                }
            });
        }
    }

    void OnEnable()
    {
        // An object that is off misses this event. Click calls Refresh first, so the state catches
        // up then.
        Messenger.AddListener(GameManager.EVENT_UNLOCK_CONTENT, Refresh);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CONTENT, Refresh);
    }

    // 返回 true：物品未解锁
    public virtual bool InitLock(ItemType type, int idx, bool isDeco = false, LockType lockType = LockType.eVideoLock)
    {
        m_Type = type;
        m_Idx = idx;
        m_IsDeco = isDeco;
        m_Locked = !IapManagerBase.instance.CheckRights(type, idx);
        // Only hides the lock; showing it is left to subclasses such as ButtonClickHandle.
        if (!m_Locked)
        {
            HideLock();
        }
        return m_Locked;
    }

    // 锁的图标放在物品下，名字 "[LOCK]"
    public void ShowLock(string path)
    {
        // One lock instance is made and reused. A missing prefab logs a warning and leaves the
        // item with no lock shown.
        if (m_Lock == null)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogWarning("ClickHandle: no lock at " + path);
                return;
            }
            m_Lock = Instantiate(prefab, transform);
            m_Lock.name = "[LOCK]";
        }
        m_Lock.SetActive(true);
    }

    public void SetLockPostion(Vector3 position)
    {
        if (m_Lock != null)
        {
            m_Lock.transform.localPosition = position;
        }
    }

    void HideLock()
    {
        if (m_Lock != null)
        {
            Destroy(m_Lock);
            m_Lock = null;
        }
    }

    // 购买或看视频后去掉锁
    void Refresh()
    {
        // Only ever goes from locked to unlocked; nothing here locks an item again.
        if (m_Locked && IapManagerBase.instance.CheckRights(m_Type, m_Idx))
        {
            m_Locked = false;
            HideLock();
        }
    }

    // 锁屏时不响应，同 SpriteTouch 和 SpriteDrag
    public virtual void Click()
    {
        if (UIManager.instance.isLocked)
        {
            return;
        }
        Refresh();
        if (m_Locked)
        {
            OpenShop();
            return;
        }
        if (OnClick != null)
        {
            OnClick(gameObject);
        }
    }

    void OpenShop()
    {
        IapPopUp shop = UIManager.ShowMainStoreUI(popCanvas);
        if (m_IsDeco)
        {
            shop.shopType = IapPopUp.IapShopType.Full_Decora;
        }
        // The key joins the enum name and the index, for example ItemType.eShop with index 5 gives
        // "eShop_5".
        shop.SetVideoUnlockCallback(m_Type + "_" + m_Idx, OnVideoUnlocked);
    }

    void OnVideoUnlocked()
    {
        // The right is saved before Refresh asks CheckRights again.
        UnlockManager.instance.SaveUnlockVideo(m_Type, m_Idx);
        Refresh();
        OnUnlocked();
    }

    protected virtual void OnUnlocked()
    {
    }

    // 场景里（不是 UI）的物体：这一帧按下时点中了自己的碰撞体
    protected bool Tapped()
    {
        // True only in the frame the button goes down, and never while the screen is locked or the
        // pointer is over UI.
        if (!Input.GetMouseButtonDown(0) || UIManager.instance.isLocked || InputUtil.CheckMouseOnUI())
        {
            return false;
        }
        Collider2D col = GetComponent<Collider2D>();
        // Converts the mouse screen position to world space and checks whether it falls inside
        // this collider.
        return col != null && col.enabled && col.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }
}
