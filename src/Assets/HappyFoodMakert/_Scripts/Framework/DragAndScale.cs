/*
 * On a press outside UI, it decides whether the frontmost collider under the pointer is its own.
 * While held, it keeps the offset from the pointer and moves the object, clamped to dragRect's
 * world corners. Release, the static usefull flag or a UI lock ends any drag.
 */
using UnityEngine;

// 放好的装饰：按住拖动，不出 dragRect；usefull 为 false 时都不能拖（只有一个指针，不缩放）
public class DragAndScale : MonoBehaviour
{
    public static bool usefull = true;

    public static RectTransform dragRect;

    private bool m_Dragging;
    private Vector3 m_Offset;

    void Update()
    {
        if (!usefull || UIManager.instance.isLocked)
        {
            m_Dragging = false;
            return;
        }
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The object's own z is kept, so only x and y follow the pointer.
        world.z = transform.position.z;
        if (Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI())
        {
            // 点到的最前面的碰撞体是自己的才拖
            Collider2D hit = Physics2D.OverlapPoint(world);
            m_Dragging = hit != null && hit.gameObject == gameObject;
            m_Offset = transform.position - world;
        }
        if (m_Dragging && Input.GetMouseButton(0))
        {
            Vector3 pos = world + m_Offset;
            if (dragRect != null)
            {
                Vector3[] corners = new Vector3[4];
                dragRect.GetWorldCorners(corners);
                // Corner 0 is bottom-left and corner 2 is top-right. The clamp keeps the object's
                // position inside the rect, not its edges.
                pos.x = Mathf.Clamp(pos.x, corners[0].x, corners[2].x);
                pos.y = Mathf.Clamp(pos.y, corners[0].y, corners[2].y);
            }
            transform.position = pos;
        }
        if (Input.GetMouseButtonUp(0))
        {
            m_Dragging = false;
        }
    }
}
