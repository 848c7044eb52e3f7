/*
 * Animated yes/no confirmation dialog, built from a Resources prefab by CreateAlert and parented
 * under the root Canvas. Show fills in the text, broadcasts the popup event and animates the mask
 * and panel in. A YES or NO click records the answer, and Close blocks further input, animates
 * out, then passes the answer to every subscribed callback and destroys the dialog. The static
 * instance points at the most recently awakened dialog and is cleared on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;
    public Image mask;
    public RectTransform container;
    public Text txtInfo;
    private bool m_result;
    public event Action<bool> OnCallBack;

    /// <summary>
    /// Starts fully transparent and scaled to zero so that Show's tweens animate from a hidden
    /// state.
    /// </summary>
    void Awake()
    {
        instance = this;
        Color c = mask.color;
        c.a = 0f;
        mask.color = c;
        container.localScale = Vector3.zero;
    }

    public void Show(string info, Action<bool> callBack)
    {
        if(!string.IsNullOrEmpty(info))
            txtInfo.text = info;

    
        Messenger.DispatchEvent ("event_popup");
        container.localScale = Vector3.zero;
        // Because += adds to any earlier callbacks, calling Show twice runs both with the same
        // answer.
        OnCallBack += callBack;
        mask.DOFade (0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect ("UI/pop_up_open", 1, 0.5f, true);
        container.DOScale (Vector3.one, 0.7f).SetEase (Ease.OutQuart).SetDelay (0.5f);
    }



    public void OnClickYES()
    {
        // Close disables this component, so only the first click after Show records an answer.
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
            m_result = true;
            Close();
        }
    }

    public void OnClickNO()
    {
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
            m_result = false;
            Close();
        }
    }

    private void Close()
    {
        this.enabled = false;
        foreach (var item in GetComponentsInChildren<Button>())
        {
            item.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1, 0.5f, true);
        container.DOScale (0, 0.7f).SetDelay (0.5f).SetEase (Ease.InQuart);
        // The callback runs when the fade ends, about 1.3 s after the click, and the event is
        // cleared before the object is destroyed.
        mask.DOFade(0, 0.3f).SetDelay (1f).OnComplete (() => {
            if (OnCallBack != null)
            {
                OnCallBack.Invoke(m_result); 
            }
            OnCallBack = null; 
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// /创建对话框
    /// </summary>
    /// <returns>The alert.</returns>
    public static ConfirmPopUpController CreateAlert()
    {
        // Returns null when the prefab is missing; the caller then calls Show on the result.
        var obj = Resources.Load<RectTransform>("ConfirmPopUp");
        if (obj)
        {
            var go = Instantiate(obj);
            go.SetParent(GameObject.Find("/Canvas").transform);
            go.localScale = Vector3.one;
            go.localPosition = Vector3.zero;
            return go.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
