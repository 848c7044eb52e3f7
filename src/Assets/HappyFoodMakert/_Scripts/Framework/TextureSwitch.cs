/*
 * Adds Time.deltaTime to a timer and moves one frame forward per interval, loading each frame's
 * sprite by path into this object's SpriteRenderer. Play restarts at frame 0, and Stop freezes on
 * the current frame.
 */
using UnityEngine;

// 帧动画：每 interval 秒换 path 里的下一张图（url 同 DynamicAsset）；loop 时循环，否则停在最后一张
public class TextureSwitch : MonoBehaviour
{
    public string[] path = new string[0];

    public float interval = 0.2f;

    public bool loop = true;

    private bool m_Playing;
    private int m_Index;
    private float m_Time;

    public void Play()
    {
        m_Playing = true;
        m_Time = 0;
        ShowFrame(0);
    }

    public void Stop()
    {
        m_Playing = false;
    }

    void Update()
    {
        if (!m_Playing)
        {
            return;
        }
        m_Time += Time.deltaTime;
        if (m_Time < interval)
        {
            return;
        }
        // Subtracting keeps the leftover time, but only one frame advances per Update, even after
        // a long frame.
        m_Time -= interval;
        if (m_Index + 1 < path.Length)
        {
            ShowFrame(m_Index + 1);
        }
        else if (loop)
        {
            ShowFrame(0);
        }
        else
        {
            // With loop off, playback stops after the last frame has been shown for one interval.
            m_Playing = false;
        }
    }

    private void ShowFrame(int index)
    {
        m_Index = index;
        // An empty list or an empty entry keeps the current sprite but still moves the index, so
        // timing stays on schedule.
        if (index >= path.Length || string.IsNullOrEmpty(path[index]))
        {
            return;
        }
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = SpriteLoader.LoadSprite(path[index]);
        }
    }
}
