/*
 * Falls with a speed that grows by gravity each second. It stops where its position enters
 * triggerCollider, and is destroyed once it drops below the camera view; OnDestory is raised
 * whenever it is destroyed.
 */
using System;
using UnityEngine;

// 撒下的糖粒：落在 triggerCollider 里就停住，落在外面就掉出屏幕后销毁
public class DropItem : MonoBehaviour
{
    public Collider2D triggerCollider;
    public float gravity = 20f;
    public event Action<GameObject> OnDestory;

    float m_Speed;

    void Update()
    {
        if (triggerCollider != null && triggerCollider.OverlapPoint(transform.position))
        {
            enabled = false;
            return;
        }
        m_Speed += gravity * Time.deltaTime;
        transform.position -= Vector3.up * m_Speed * Time.deltaTime;
        // Example: with the camera at y 0 and orthographicSize 5, the item is destroyed below y
        // -6.
        if (transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize - 1f)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (OnDestory != null)
        {
            OnDestory(gameObject);
        }
    }
}
