/*
 * Tweens scroll content horizontally until its left edge lines up with the viewport's left edge.
 * When the content is wider than the viewport, it first jumps to line up its right edge with the
 * viewport's right edge.
 */
using UnityEngine;
using DG.Tweening;

// 滚动列表：内容先到右端，再滚回左边缘，把所有选项展示一遍
public class ScrollRectHelper
{
    private static ScrollRectHelper m_Instance;

    public static ScrollRectHelper instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ScrollRectHelper();
            }
            return m_Instance;
        }
    }

    public void ScrollToLeft(RectTransform scroll, RectTransform content, float duration = 1.5f)
    {
        Vector3[] view = new Vector3[4];
        Vector3[] items = new Vector3[4];
        scroll.GetWorldCorners(view);
        content.GetWorldCorners(items);
        // World corners run bottom-left, top-left, top-right, bottom-right. For a viewport
        // spanning 0..800 and content at x 300 spanning 100..1500: leftX = 300 + 0 − 100 = 200 and
        // rightX = 300 + 800 − 1500 = −400.
        float leftX = content.position.x + view[0].x - items[0].x;
        float rightX = content.position.x + view[2].x - items[2].x;
        content.DOKill();
        // rightX is below leftX only when the content is wider than the view; otherwise the
        // content slides straight to leftX.
        if (rightX < leftX)
        {
            content.position = new Vector3(rightX, content.position.y, content.position.z);
        }
        content.DOMoveX(leftX, duration).SetEase(Ease.InOutSine);
    }
}
