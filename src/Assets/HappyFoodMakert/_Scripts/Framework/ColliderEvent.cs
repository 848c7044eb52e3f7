/*
 * Each frame, compares the bounds of this object's enabled colliders with every enabled collider
 * in the scene, leaving out its own ancestors and descendants. For each collider that was not
 * touching in the previous frame, it stores it in colliderTarget and then invokes onColliderEnter
 * with this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// 碰到别的碰撞体时记下它（colliderTarget），发出 onColliderEnter(自己)。
// 引擎替身没有物理回调（OnTriggerEnter2D），所以每帧自己查包围盒有没有重叠；自己和父子物体的不算
public class ColliderEvent : MonoBehaviour
{
    public Collider2D colliderTarget;

    public UnityEvent<GameObject> onColliderEnter = new UnityEvent<GameObject>();

    /// <summary>
    /// The colliders that were touching in the previous frame.
    /// </summary>
    private List<Collider2D> m_Touching = new List<Collider2D>();

    void Update()
    {
        List<Collider2D> touching = new List<Collider2D>();
        foreach (Collider2D own in GetComponents<Collider2D>())
        {
            if (!own.enabled)
            {
                continue;
            }
            foreach (Collider2D other in FindObjectsOfType<Collider2D>())
            {
                // Bounds are axis-aligned boxes, so shapes count as touching when their boxes
                // overlap. The Contains check stops a collider from being counted twice when
                // several own colliders reach it.
                if (other.enabled && !touching.Contains(other) && !Related(other.transform) && own.bounds.Intersects(other.bounds))
                {
                    touching.Add(other);
                }
            }
        }
        List<Collider2D> before = m_Touching;
        m_Touching = touching;
        // Only entry is reported, with no exit event. A collider that stays touching fires once,
        // and one that leaves and comes back fires again.
        foreach (Collider2D other in touching)
        {
            if (!before.Contains(other))
            {
                colliderTarget = other;
                onColliderEnter.Invoke(gameObject);
            }
        }
    }

    void OnDisable()
    {
        // Forgets what was touching, so overlaps that still exist fire again after the object is
        // re-enabled.
        m_Touching = new List<Collider2D>();
    }

    /// <summary>
    /// True when other is this object, one of its descendants or one of its ancestors.
    /// </summary>
    private bool Related(Transform other)
    {
        for (Transform t = other; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        for (Transform t = transform; t != null; t = t.parent)
        {
            if (t == other)
            {
                return true;
            }
        }
        return false;
    }
}
