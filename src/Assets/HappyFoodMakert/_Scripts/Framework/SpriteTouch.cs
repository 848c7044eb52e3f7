/*
 * Detects a tap by recording whether the press hit this object and checking again on release, then
 * sends OnClickSingle up the hierarchy. IsTouched is the shared hit test: the first touchable
 * collider that Physics2D.OverlapPointAll returns decides, so a touchable object on top hides the
 * ones under it.
 */
using UnityEngine;

// 点击精灵：在自己的碰撞体上按下并抬起，把自己交给上层步骤的 OnClickSingle(GameObject)
// 多个可点物体重叠时只有最前面的响应；锁屏或点在 UI 上时不响应
public class SpriteTouch : MonoBehaviour
{
    private bool m_Pressed;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_Pressed = IsTouched(gameObject);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (m_Pressed && IsTouched(gameObject))
            {
                // With the default options, Unity logs an error when no component on this object
                // or its ancestors has OnClickSingle.
                SendMessageUpwards("OnClickSingle", gameObject);
            }
            m_Pressed = false;
        }
    }

    void OnDisable()
    {
        // Cleared so a press made before disabling cannot complete a tap after re-enabling.
        m_Pressed = false;
    }

    // 指针下最前面的可点物体是否为 go（SpriteDrag 也用）；锁屏或点在 UI 上时为 false
    public static bool IsTouched(GameObject go)
    {
        if (UIManager.instance.isLocked || InputUtil.CheckMouseOnUI())
        {
            return false;
        }
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        foreach (Collider2D col in Physics2D.OverlapPointAll(point))
        {
            if (Touchable(col.gameObject))
            {
                // Returns at the first touchable collider, whether or not it is go; colliders that
                // are not touchable are looked through.
                return col.gameObject == go;
            }
        }
        return false;
    }

    // 挂着可用的 SpriteTouch 或 SpriteDrag
    private static bool Touchable(GameObject go)
    {
        SpriteTouch touch = go.GetComponent<SpriteTouch>();
        SpriteDrag drag = go.GetComponent<SpriteDrag>();
        return (touch != null && touch.enabled) || (drag != null && drag.enabled);
    }
}
