/*
 * Drives the cake selection scene. On start it enters the selection module with a flag that
 * depends on the previous scene, plays voice-over and music, and scrolls the content to the left.
 * After the scroll it plays particles and may show a rate popup. initLock gives every child of
 * itemsParent a ButtonClickHandle wired to OnBtnClick, which locks the screen and dispatches by
 * the child's name to a per-cake action. BtnAction then plays a particle and a jump and, after a
 * per-cake delay, loads the scene with that same name through Loading. OnDestroy clears those
 * click callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Map : MonoBehaviour {

	public Transform scrollRect;
	public Transform content;
	public Button NextButton;
	public Button HomeButton;

	public RawImage CameraPreview;
	public RawImage PhotoPreview;
	public RawImage portraitImage;

	public RectTransform[] uiLayer;
	public RectTransform portraitWindow;

	public Button closeBtn;

	public Button turnBtn;
	public Button resetBtn;
	public Button takeBtn;
	public Button okBtn;
	public GameObject itemsParent;
	public loading Loading;
	public GameObject particleObj;

	public GameObject[] chileren;

	const string key = "photo_info";
	/// <summary>
	/// Keys must match the name of every child under itemsParent. A child named otherwise makes
	/// initLock throw KeyNotFoundException.
	/// </summary>
	Dictionary<string, int> shopSort = new Dictionary<string, int>{ {"MirrorCake",1}, {"RainbowShortcake",2}
		, { "StrawberryWatermelonCake",3}, { "UnicornBirthdayCake" ,4}};

	// Use this for initialization
	void Start () { //scene entrance.
        ResManager.Instance.debug = false;
	    Debug.Log("UIManager.instance.playCount: " + UIManager.instance.playCount);
	    // Arriving from Home clears preScene and passes false to EnterModule. Any other route
	    // passes true.
	    if (UIManager.instance.preScene == "Home")
	    {
	        UIManager.instance.preScene = string.Empty;
	        ModuleManager.Instance.EnterModule("food1.0_select", false);
	    }
	    else
	    {
	        ModuleManager.Instance.EnterModule("food1.0_select", true);
	    }

        AudioManager.Instance.StopAll(true); //stop all audio
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("There are 4 choices of birthday cakes.mp3"));
        AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Birthday.mp3")); //play music

		// Timeline: the scroll starts at 0.5s and lasts 5s, so the second schedule fires at 5.5s.
		float scrollTime = 5f;
		float startDelayTime = 0.5f;
		ScheduleManager.Schedule(()=>
		{
			ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform>(), content.GetComponent<RectTransform>(), scrollTime);
		}, startDelayTime);
		ScheduleManager.Schedule(() =>
		{
			particleObj.GetComponent<Particle2DSystem>().Play();
            // Shows on positive even counts. For example, playCount 2 or 4 shows the popup, while
            // 0, 1 or 3 do not.
            if (UIManager.instance.playCount > 0 && UIManager.instance.playCount % 2 == 0)
            {
                BasePopUp.Show<RateUsPopUp>("Prefabs/RateUsPopUp");
            }
		}, scrollTime + startDelayTime);

		InvokeRepeating ("ShowTree", 0, 1f);
		ShowCloud ();
		initLock (itemsParent.gameObject, ItemType.eShop);
	}
	void OnDestroy()
	{
		// Assumes every child has a ButtonClickHandle; lockItem guarantees this during Start.
		foreach (Transform child in itemsParent.transform)
		{
			GameObject item = child.gameObject;
			ButtonClickHandle clickHandle = child.transform.GetComponent<ButtonClickHandle> ();
			clickHandle.OnClick = null;
		}
	}
	void initLock(GameObject itemParent, ItemType type)
	{
		foreach (Transform child in itemParent.transform)
		{
			GameObject item = child.gameObject;
			// For example, "RainbowShortcake" maps to 2, giving index 1.
			lockItem (item,type,shopSort[item.name] - 1);
		}
	}


	/// <summary>
	/// Reuses an existing ButtonClickHandle or adds one. The pop canvas is looked up by the path
	/// Canvas/ShopCanvas on every call.
	/// </summary>
	void lockItem(GameObject go, ItemType type, int idx)
	{
		ButtonClickHandle clickHandle = go.transform.GetComponent<ButtonClickHandle> ();
		if (clickHandle == null) {
			clickHandle = go.AddComponent<ButtonClickHandle>();
		}
		Transform popCanvas = GameObject.Find ("Canvas/ShopCanvas").transform;
		clickHandle.popCanvas = popCanvas.transform;
		clickHandle.OnClick = OnBtnClick;
	}

	void ShowCloud(){
	}

	void ShowTree(){
	}

	void GoToShop(string shopName)
	{
		Loading.gameObject.SetActive(true);
		Loading.GoToScene (shopName);
	}

	void BtnAction(GameObject btnObj, string toSceneName, float waitTime)
	{
		// Each button needs a child named "Particle" that carries a Particle2DUGUI.
		GameObject effect = btnObj.transform.Find ("Particle").gameObject;
		effect.GetComponent<Particle2DUGUI> ().Play ();
		// Jumps to its own position (height 1, 2 jumps, 0.5s), so the button bounces in place.
		btnObj.transform.DOJump (btnObj.gameObject.transform.position, 1f, 2, 0.5f).OnComplete(() =>{
		});
		// The scene loads once waitTime has passed, so the effects play before Loading takes over.
		ScheduleManager.Schedule(()=>
		{
			GoToShop (toSceneName);
		}, waitTime);
	}

	void OnBtnClick(GameObject btnObj)
	{
        UIManager.instance.LockScreen();
		
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Magic effect.mp3"));

		// Dispatch goes by GameObject name. Other names do nothing beyond the lock and the sound
		// above.
		switch (btnObj.name) {
		case "RainbowShortcake":
			BtnCandyRingAction (btnObj);
			break;
		case "StrawberryWatermelonCake":
			BtnGummyCandiesAction (btnObj);
			break;
		case "MirrorCake":
			BtnRockCandyAction (btnObj);
			break;
		case "UnicornBirthdayCake":
			BtnChocolateBarAction (btnObj);
			break;
		}
	}

	public void BtnCandyRingAction(GameObject btnObj)
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Rainbow shortcake.mp3"));

		// Each cake has its own delay before its scene with the same name loads: 1.73s here, 2.4s,
		// 1.41s and 2.2s for the others.
		BtnAction (btnObj, "RainbowShortcake", 1.73f);
	}

	public void BtnGummyCandiesAction(GameObject btnObj)
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Strawberry watermelon cake.mp3"));

		BtnAction (btnObj, "StrawberryWatermelonCake", 2.4f);
	}

	public void BtnRockCandyAction(GameObject btnObj)
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Mirror cake.mp3"));

		BtnAction (btnObj, "MirrorCake", 1.41f);
	}

	public void BtnChocolateBarAction(GameObject btnObj)
	{
		AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Unicorn birthday cake.mp3"));

		BtnAction (btnObj, "UnicornBirthdayCake", 2.2f);
	}
    public void BtnPretzelsAction(GameObject btnObj)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Pretzel.mp3"));

		BtnAction (btnObj, "Pretzel", 2.2f);
	}

    private void ShowNextButton()
    {
        // Keeps the Next button's y, places this object's RectTransform at x 800, then slides it
        // to x -99 over 0.5s.
        Vector2 nextBtnPos = NextButton.GetComponent<RectTransform>().anchoredPosition;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(800, nextBtnPos.y);
        this.NextButton.gameObject.SetActive(true);
        this.GetComponent<RectTransform>().DOAnchorPosX(-99f, 0.5f);
    }

    public void OnClickHomeBtn()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        UIManager.instance.OpenScene("Home");
    }
}
