/*
 * Shows a popup by loading a prefab from Resources and instantiating it under the root Canvas. On
 * Start it sends the popup event, plays a sound and scales in from zero. Close scales it out,
 * invokes onCloseEvent and destroys the object.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

// 弹窗基类：弹出（缩放动画），关闭后发 onCloseEvent 并销毁
public class BasePopUp : MonoBehaviour
{
    public UnityEvent onCloseEvent = new UnityEvent();

    // 把弹窗 prefab 放到 Canvas 下
    public static T Show<T>(string resourcePath)
    {
        return Show<T>(resourcePath, null);
    }

    public static T Show<T>(string resourcePath, Transform parent)
    {
        GameObject prefab = Resources.Load<GameObject>(resourcePath);
        if (parent == null)
        {
            // The leading slash matches only a root object named Canvas.
            parent = GameObject.Find("/Canvas").transform;
        }
        GameObject go = Instantiate(prefab, parent);
        return go.GetComponent<T>();
    }

    void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
        Messenger.DispatchEvent(GameManager.EVENT_POPUP);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    public virtual void Close()
    {
        // Turns the component off as soon as it starts closing.
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        // Stops the opening tween first, so it cannot fight the closing scale.
        transform.DOKill();
        transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            onCloseEvent.Invoke();
            Destroy(gameObject);
        });
    }

    protected virtual void OnDestroy()
    {
        // Kills any tween still running, so none touches the destroyed transform.
        transform.DOKill();
    }
}
