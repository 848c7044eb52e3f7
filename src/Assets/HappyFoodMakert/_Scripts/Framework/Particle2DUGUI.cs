/*
 * Play makes the effect visible by activating this game object.
 */
using UnityEngine;

// UI 上的粒子特效（替身不绘制粒子：播放即显示）
public class Particle2DUGUI : MonoBehaviour
{
    public void Play()
    {
        gameObject.SetActive(true);
    }
}
