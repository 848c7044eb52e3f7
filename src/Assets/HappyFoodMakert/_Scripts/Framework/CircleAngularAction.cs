/*
 * Moves the object at a steady rate around its parent's origin, counterclockwise as the angle
 * grows. Radius and start angle come from where the object stands when enabled. Example: with
 * useStopAngle and stopAngle π/2, an object enabled at (-10, 0) starts at angle π, travels 3π/2
 * and stops at (0, 10).
 */
using System;
using UnityEngine;

// 绕父物体原点匀速转圈（speedRate 圈/秒）；useStopAngle 时转到 stopAngle（弧度）停下，回调 OnStop
public class CircleAngularAction : MonoBehaviour
{
    public float speedRate = 0.5f;

    public float stopAngle;

    public bool useStopAngle;

    public Action<GameObject> OnStop;

    private float m_Angle;
    private float m_Radius;

    void OnEnable()
    {
        Vector3 pos = transform.localPosition;
        m_Radius = new Vector2(pos.x, pos.y).magnitude;
        m_Angle = Mathf.Atan2(pos.y, pos.x);
    }

    void Update()
    {
        // At speedRate 0.5 and a 1/60 s frame, the step is about 0.052 rad.
        float step = 2 * Mathf.PI * speedRate * Time.deltaTime;
        bool stop = false;
        if (useStopAngle)
        {
            // Wrapped into [0, 2π), so the stop is always reached going forward.
            float ahead = Mathf.Repeat(stopAngle - m_Angle, 2 * Mathf.PI);
            if (ahead <= step)
            {
                // The last step is cut short so the object lands exactly on stopAngle. It then
                // disables itself and calls OnStop once.
                step = ahead;
                stop = true;
            }
        }
        m_Angle += step;
        transform.localPosition = new Vector3(m_Radius * Mathf.Cos(m_Angle), m_Radius * Mathf.Sin(m_Angle), transform.localPosition.z);
        if (stop)
        {
            enabled = false;
            if (OnStop != null)
            {
                OnStop(gameObject);
            }
        }
    }
}
