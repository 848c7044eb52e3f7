/*
 * Extension methods for the hint finger. Each show method kills the finger's earlier tweens,
 * activates it, places it at the start point and starts an endless tween. HideFinger kills the
 * tweens and deactivates the finger, and does nothing for null.
 */
using UnityEngine;
using DG.Tweening;

// 提示手指（步骤里实例化的 "Prefabs/Finger/finger"）：显示并循环播放提示动画，HideFinger 停止并隐藏
public static class FingerScript
{
    public static void HideFinger(this GameObject finger)
    {
        if (finger == null)
        {
            return;
        }
        finger.transform.DOKill();
        finger.SetActive(false);
    }

    // 在某点上下点动：提示点击
    public static void doUpdownFinger(this Transform finger, Vector3 pos)
    {
        ShowFinger(finger, pos);
        // Bobs between pos.y and 0.3 above it, 0.4 s each way.
        finger.DOMoveY(pos.y + 0.3f, 0.4f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    // 从一点跳到另一点：提示拖动
    public static void doJumpFinger(this Transform finger, Vector3 from, Vector3 to, float duration = 1.4f)
    {
        ShowFinger(finger, from);
        // One jump of height 1 to the target, which then restarts from the start point.
        finger.DOJump(to, 1f, 1, duration).SetLoops(-1, LoopType.Restart);
    }

    // 从一点移到另一点：提示拖动
    public static void doMoveFinger(this Transform finger, Vector3 from, Vector3 to, float duration = 1.4f)
    {
        ShowFinger(finger, from);
        // Each loop restarts from the start point rather than coming back.
        finger.DOMove(to, duration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Restart);
    }

    private static void ShowFinger(Transform finger, Vector3 pos)
    {
        finger.DOKill();
        finger.gameObject.SetActive(true);
        finger.position = pos;
    }
}
