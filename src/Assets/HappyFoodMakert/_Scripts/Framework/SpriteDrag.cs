/*
 * Polls the mouse each frame with two states. It stays idle until a press lands on this object
 * according to SpriteTouch.IsTouched, then follows the pointer while the button is held. Events
 * fire in this order: prev-begin before the grab offset is taken, begin after it, drag on each
 * held frame after moving, and end on release or disable. Only x and y move.
 */
using UnityEngine;

// 拖动精灵：在自己的碰撞体上按下开始拖动，物体跟随手指（保持按下时的偏移），抬起结束
// 多个可点物体重叠时只有最前面的响应；锁屏或点在 UI 上时不响应
public class SpriteDrag : MonoBehaviour
{
    public delegate void DragAction(SpriteDrag drag);

    public event DragAction OnPrevBeginDragAction;
    public event DragAction OnBeginDragAction;
    public event DragAction OnDragAction;
    public event DragAction OnEndDragAction;

    private bool m_Dragging;
    private Vector3 m_Offset;

    void Update()
    {
        if (!m_Dragging)
        {
            if (Input.GetMouseButtonDown(0) && SpriteTouch.IsTouched(gameObject))
            {
                m_Dragging = true;
                if (OnPrevBeginDragAction != null)
                {
                    OnPrevBeginDragAction(this);
                }
                // The offset is taken after OnPrevBeginDragAction, so a handler that moves the
                // object there shifts the grab point.
                m_Offset = transform.position - PointerPosition();
                if (OnBeginDragAction != null)
                {
                    OnBeginDragAction(this);
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 pos = PointerPosition() + m_Offset;
            // The object's own z is kept, while the pointer position is flattened to z 0.
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            if (OnDragAction != null)
            {
                OnDragAction(this);
            }
        }
        else
        {
            // Release is noticed when the button is no longer held, and no final position update
            // runs on that frame.
            EndDrag();
        }
    }

    // 拖动中被停用（enabled = false）：如同抬起手指结束拖动；物体被隐藏或销毁时只停止跟随
    void OnDisable()
    {
        if (m_Dragging && !enabled)
        {
            EndDrag();
        }
        // The flag is cleared in every case, so re-enabling the component never resumes an old
        // drag.
        m_Dragging = false;
    }

    void EndDrag()
    {
        m_Dragging = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this);
        }
    }

    private Vector3 PointerPosition()
    {
        // Mouse z is 0, which maps usefully only with an orthographic main camera; a perspective
        // camera would return its own position.
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return new Vector3(point.x, point.y, 0);
    }
}
