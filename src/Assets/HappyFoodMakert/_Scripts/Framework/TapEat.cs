/*
 * Each mouse press that is not blocked stamps and ends one dab on this object's
 * RenderTexturePainter, then asks screenCaptureRect how much of this transform has been erased. At
 * 0.7 or more it turns eating off and raises onEateDone once, in LateUpdate. A baseline from
 * AddCaptureTarget must exist, or GetErasePercent throws.
 */
using System;
using UnityEngine;

// 点一下咬一口：擦掉画布上点到的地方；大部分吃掉后不再能吃，发出 onEateDone。
// 吃掉多少由 screenCaptureRect 算（这个物体要是它的截图目标）
public class TapEat : MonoBehaviour
{
    public event Action onEateDone;

    public bool enableEat = true;

    public ScreenCaptureRect screenCaptureRect;

    // 吃掉这么多就算吃完
    private const float eatenPercent = 0.7f;

    private bool m_Eaten;

    void Update()
    {
        if (!enableEat || !Input.GetMouseButtonDown(0) || UIManager.instance.isLocked || InputUtil.CheckMouseOnUI())
        {
            return;
        }
        RenderTexturePainter painter = GetComponent<RenderTexturePainter>();
        painter.Drawing(Input.mousePosition);
        painter.EndDraw();
        // A target 20% transparent at the start and 76% now scores (0.76 − 0.2) / 0.8 = 0.7, which
        // ends eating.
        if (screenCaptureRect.GetErasePercent(transform) >= eatenPercent)
        {
            enableEat = false;
            m_Eaten = true;
        }
    }

    // 吃完的消息在 LateUpdate 里发：接着能吃的那一样不会被同一下点击咬到
    void LateUpdate()
    {
        if (m_Eaten)
        {
            m_Eaten = false;
            if (onEateDone != null)
            {
                onEateDone();
            }
        }
    }

    // 吃完后把剩下的擦掉
    public void ClearPainter()
    {
        Texture2D tex = GetComponent<RenderTexturePainter>().texture;
        // A new Color array holds only Color.clear, so every pixel becomes transparent.
        tex.SetPixels(new Color[tex.width * tex.height]);
        tex.Apply();
    }
}
