/*
 * Reports whether the pointer is over UI; false without an EventSystem.
 */
using UnityEngine.EventSystems;

public static class InputUtil
{
    // 点击是否落在 UI 上
    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
