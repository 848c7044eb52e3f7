/*
 * Adds a lock made from "Prefabs/LockGame" when InitLock finds the item locked. When isInScene is
 * set, it checks each frame whether its collider was tapped and calls Click, for objects without a
 * Button.
 */
using UnityEngine;

// UI 按钮上的锁；isInScene 时是场景里的物体，点中它的碰撞体算点击
public class ButtonClickHandle : ClickHandle
{
    public bool isInScene = false;

    public override bool InitLock(ItemType type, int idx, bool isDeco = false, LockType lockType = LockType.eVideoLock)
    {
        bool locked = base.InitLock(type, idx, isDeco, lockType);
        if (locked)
        {
            ShowLock("Prefabs/LockGame");
        }
        return locked;
    }

    void Update()
    {
        if (isInScene && Tapped())
        {
            Click();
        }
    }
}
