/*
 * Each enable resets the angle to zero, so every run starts from wherever the object stands then.
 */
using UnityEngine;

// 启用时沿椭圆匀速绕圈（摇锅、搅拌），从启用时的位置出发；停用时停在原处
public class EllipseLinearAction : MonoBehaviour
{
    public float radiusX = 0.3f;

    public float radiusY = 0.15f;

    public float speedRate = 1f;

    private Vector3 m_Center;
    private float m_Angle;

    void OnEnable()
    {
        m_Angle = 0;
        // The centre is placed radiusX to the left so that angle 0 is the start point. Example: an
        // object at (1, 0) with radiusX 0.3 circles around (0.7, 0).
        m_Center = transform.localPosition - new Vector3(radiusX, 0, 0);
    }

    void Update()
    {
        m_Angle += 2 * Mathf.PI * speedRate * Time.deltaTime;
        transform.localPosition = m_Center + new Vector3(radiusX * Mathf.Cos(m_Angle), radiusY * Mathf.Sin(m_Angle), 0);
    }
}
