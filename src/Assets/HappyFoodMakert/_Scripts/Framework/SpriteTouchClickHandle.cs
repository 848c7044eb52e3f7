/*
 * Each frame, when the base class's Tapped reports a tap, runs the base Click.
 */
using UnityEngine;

// 场景里精灵物体上的锁：点中碰撞体算点击；锁由使用者 ShowLock 显示
public class SpriteTouchClickHandle : ClickHandle
{
    void Update()
    {
        if (Tapped())
        {
            Click();
        }
    }
}
