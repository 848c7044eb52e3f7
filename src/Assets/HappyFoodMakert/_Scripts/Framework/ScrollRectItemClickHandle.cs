/*
 * Lock handler for scroll list items. After the base lock setup it shows a lock prefab, and after
 * a click it turns the item's Toggle off when the base flow set clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 滚动列表里物品上的锁
public class ScrollRectItemClickHandle : ClickHandle
{
    // 使用者没有采用这次点击（物品没完全显示或未解锁）时置为 true：物品不保持选中
    public bool clicked = false;
    // 看视频解锁之后
    public UnityAction<GameObject> OnUnlock;

    public override bool InitLock(ItemType type, int idx, bool isDeco = false, LockType lockType = LockType.eVideoLock)
    {
        bool locked = base.InitLock(type, idx, isDeco, lockType);
        if (locked)
        {
            ShowLock("Prefabs/LockGame");
        }
        return locked;
    }

    public override void Click()
    {
        // clicked is reset before the base click, so only a value set during this call turns the
        // toggle off.
        clicked = false;
        base.Click();
        if (clicked)
        {
            clicked = false;
            Toggle toggle = GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.isOn = false;
            }
        }
    }

    /// <summary>
    /// Passes this item's game object to OnUnlock; nothing happens when no handler is set.
    /// </summary>
    protected override void OnUnlocked()
    {
        if (OnUnlock != null)
        {
            OnUnlock(gameObject);
        }
    }
}
