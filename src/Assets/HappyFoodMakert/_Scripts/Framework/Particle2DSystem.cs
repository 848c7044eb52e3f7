/*
 * Holds only a playing flag and serialized colour and gravity settings. Play raises the flag on
 * this object and on every descendant system, including inactive ones. Stop clears it on this
 * object and, by default, on the descendants.
 */
using UnityEngine;

// 2D 粒子：只有播放状态和参数，不渲染
public class Particle2DSystem : MonoBehaviour
{
    [System.Serializable]
    public class ConfigValues
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float gravityX;
    }

    public ConfigValues configValues = new ConfigValues();

    public bool isPlaying { get; private set; }

    // 连同子粒子一起播放
    public void Play()
    {
        // GetComponentsInChildren includes this object's own component, so the root is set as
        // well.
        foreach (Particle2DSystem par in GetComponentsInChildren<Particle2DSystem>(true))
        {
            par.isPlaying = true;
        }
    }

    public void Stop(bool withChildren = true)
    {
        isPlaying = false;
        if (withChildren)
        {
            foreach (Particle2DSystem par in GetComponentsInChildren<Particle2DSystem>(true))
            {
                par.isPlaying = false;
            }
        }
    }
}
