/*
 * Drives a cooking scene's overlay buttons and its opening lock. Start builds a ShopLock prefab
 * through InitLock, then either hides it and reveals the first step via OnBtnClick, or schedules a
 * click on it half a second later. Requests to show or hide the next and reset buttons arrive as
 * Messenger events while the object is enabled, and button clicks go back out as events. Boolean
 * flags make each show or hide idempotent, so DOTween animations do not stack.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections.Generic;

public class ModuleUI : MonoBehaviour
{
	public RectTransform btnHome;

	public RectTransform btnStore;

	public RectTransform btnMoregame;

	public RectTransform btnNext;

	public RectTransform btnReset;

	public const string EVENT_CLICK_RESET_BTN = "EVENT_CLICK_RESET_BTN";

	public const string EVENT_SHOW_RESET_BTN = "EVENT_SHOW_RESET_BTN";

	public const string EVENT_HIDE_RESET_BTN = "EVENT_HIDE_RESET_BTN";

	public const string EVENT_CLICK_NEXT_BTN = "EVENT_CLICK_NEXT_BTN";

	public const string EVENT_SHOW_NEXT_BTN = "EVENT_SHOW_NEXT_BTN";

	public const string EVENT_HIDE_NEXT_BTN = "EVENT_HIDE_NEXT_BTN";

	public RectTransform handTip;

	public MenuUI menu;

	public string sceneName;

	public GameObject goStartStep;

	private Sequence m_HandTipQue;
	/// <summary>
	/// Scene names map to 1-based positions; InitLock subtracts 1, so RainbowShortcake gives index
	/// 1.
	/// </summary>
	private Dictionary<string, int> shopSort = new Dictionary<string, int>
	{
		{ "MirrorCake", 1 },
		{ "RainbowShortcake", 2 },
		{ "StrawberryWatermelonCake", 3 },
		{ "UnicornBirthdayCake", 4 }
	};
	private GameObject shopLock;
	/// <summary>
	/// Guard flags, so repeated show or hide events start no duplicate work.
	/// </summary>
	private bool isNextButtonShow = false;
	private bool isResetButtonShow = false;

    void Start()
    {
        // InitLock must run first because it creates shopLock, which both OnBtnClick and the
        // scheduled click use.
        if (!InitLock(sceneName)) {
            OnBtnClick();
        } else {
            ScheduleManager.Schedule(() => {
                shopLock.transform.GetComponent<ButtonClickHandle>().Click();
            }, 0.5f);
        }
    }

	private void Update()
	{
	}

	void OnEnable()
    {
        // Paired with the removals in OnDisable, so a disabled object stops reacting to these
        // events.
        Messenger.AddListener(EVENT_SHOW_RESET_BTN, ShowResetBtn);
        Messenger.AddListener(EVENT_HIDE_RESET_BTN, HideResetBtn);

        Messenger.AddListener(EVENT_SHOW_NEXT_BTN, ShowNextBtn);
        Messenger.AddListener(EVENT_HIDE_NEXT_BTN, HideNextBtn);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(EVENT_SHOW_RESET_BTN, ShowResetBtn);
        Messenger.RemoveListener(EVENT_HIDE_RESET_BTN, HideResetBtn);

        Messenger.RemoveListener(EVENT_SHOW_NEXT_BTN, ShowNextBtn);
        Messenger.RemoveListener(EVENT_HIDE_NEXT_BTN, HideNextBtn);
    }

    protected bool InitLock(string name)
	{
		shopLock = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ShopLock"));
		GameObject go = shopLock;
		// Throws KeyNotFoundException if sceneName is not a key of shopSort.
		return lockItem(go, ItemType.eShop, shopSort[name] - 1);
	}

	public void OnUnlock(GameObject go)
	{
		OnBtnClick(go);
	}

	private bool lockItem(GameObject go, ItemType type, int idx)
	{
		ButtonClickHandle buttonClickHandle = go.transform.GetComponent<ButtonClickHandle>();
		if (buttonClickHandle == null)
		{
			// Adds the click handler when the prefab lacks one, so the GetComponent call in
			// Start's scheduled click finds it.
			buttonClickHandle = go.AddComponent<ButtonClickHandle>();
		}
		buttonClickHandle.isInScene = true;
		return false;
	}

	private void OnBtnClick(GameObject btnObj = null)
	{
		Debug.Log("OnBtnClick: " + btnObj);
		// Hides the lock before showing the start step; goStartStep may be left unassigned.
		shopLock.SetActive(false);
		if (goStartStep != null)
		{
			goStartStep.SetActive(true);
		}
	}

	protected void InitSteps(string[] stepNames)
	{
		for (int i = 0; i < stepNames.Length; i++)
		{
			Transform transform = base.transform.Find("Steps/" + stepNames[i]);
			if (transform != null)
			{
				transform.gameObject.SetActive(false);
			}
		}
		// Requires a non-empty stepNames whose first entry exists under Steps, since this result
		// is used without a null check.
		base.transform.Find("Steps/" + stepNames[0]).gameObject.SetActive(true);
	}
	public void OnMenuBtnClick()
	{
		menu.Show();
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
	}

	public void OnHomeBtnClick()
	{
		SceneManager.LoadScene("Map");
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
	}

	public void OnNextButtonClick()
{
    // Hiding first turns off raycasts, so further clicks during the slide-out reach nothing.
    HideNextBtn();
    
    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
    Messenger.DispatchEvent(EVENT_CLICK_NEXT_BTN);
}

	public void ShowNextBtn()
	{
		Debug.Log("tmp: " + this.gameObject);
		if (isNextButtonShow) {
			return;
		}
		isNextButtonShow = true;

		btnNext.gameObject.SetActive(true);
		// Slides in to x -20 over 0.5s and only then accepts clicks, so the button cannot be
		// pressed mid-slide.
		btnNext.DOAnchorPosX(-20, 0.5f)
			.OnComplete(() => {
                btnNext.GetComponent<Image>().raycastTarget = true;
            });
        // Pulses between the current scale and 1.2 forever; HideNextBtn must kill this loop.
        btnNext.DOScale(1.2f, 0.3f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	public void HideNextBtn()
	{
		if (!isNextButtonShow) {
			return;
		}
		isNextButtonShow = false;

        btnNext.GetComponent<Image>().raycastTarget = false;
        // Stops the endless pulse and any running slide before resetting the scale and sliding out
        // to x 110.
        btnNext.DOKill();
        btnNext.DOScale(Vector3.one, 0.1f);
        btnNext.DOAnchorPosX(110, 0.5f)
			.OnComplete(() => {
            });
    }

	public void ShowResetBtn()
	{
		if (isResetButtonShow) {
			return;
		}
		isResetButtonShow = true;

		// btnReset is optional; the flag still changes when it is unassigned.
		if (btnReset != null)
		{
			btnReset.gameObject.SetActive(true);
		}
	}

	public void HideResetBtn()
	{
		if (!isResetButtonShow) {
			return;
		}
		isResetButtonShow = false;

		if (btnReset != null)
		{
			btnReset.gameObject.SetActive(false);
		}
    }

    public void OnResetButtonClick()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        Messenger.DispatchEvent(EVENT_CLICK_RESET_BTN);
    }
}
