/*
 * A shared base MonoBehaviour for one step of a multi-step scene. On Awake it walks the child
 * hierarchy and has each GameObjectCache store its state; on every OnEnable it restores that state
 * and calls the Comeout hook, so a step entered again starts from the same layout. While enabled
 * it listens on Messenger for the next and reset button events. Subclasses switch between sibling
 * steps with GoStep and report completion through onStepDone. They also use the helpers for slide
 * tweens, toggling SpriteDrag/SpriteTouch/BoxCollider2D, lock handles and particle effects.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class StepBase : MonoBehaviour {
	/// <summary>
	/// Picks the axis that ExitScene moves along; None leaves the offset at zero, so the object
	/// tweens in place but OnExitScene still fires.
	/// </summary>
	public enum Direction
	{
		None,
		Left,
		Right,
		Top,
		Bottom
	}

	public string stepPath;
	/// <summary>
	/// Raised only through StepDone, which checks for null, so a step with no subscribers can still
	/// finish.
	/// </summary>
	public event System.Action onStepDone;

	/// <summary>
	/// exitTime is the ExitScene tween duration in seconds; in ExitScene, exitPositionX / 10 *
	/// 11.36 gives a vertical exit distance of 11.36 units.
	/// </summary>
	protected const float exitTime = 1f;
	protected const float exitPositionX = 10f;
	protected const float beltEnterTime = 3f;

	/// <summary>
	/// Created in Start from Resources and parented to this step, so it is destroyed together with
	/// the step.
	/// </summary>
	protected GameObject finger;

	protected float enterTime = 1f;

	/// <summary>
	/// The number in each array's name is its entry count; for example, voices8 holds eight clip
	/// file names.
	/// </summary>
	protected string[] voices5 = new string[]{"Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3"};
	protected string[] voices8 = new string[]{"Great.mp3", "Nice.mp3", "Fabulous.mp3", "Great choice.mp3", "Beautiful.mp3", "Good.mp3", "Yummy.mp3", "Delicious.mp3"};
	protected string[] voices7 = new string[]{"Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Kids Laughing 2.mp3", "Kids Laughing 3.mp3", "Good.mp3"};
	protected string[] voices10 = new string[]{"Great.mp3", "Nice.mp3", "Good job.mp3", "Fabulous.mp3", "Great choice.mp3", "Sweet.mp3", "Delicious.mp3", "Good.mp3", "Yummy.mp3", "Wow you are very talented.mp3"};

	protected Dictionary<string, Vector3> oriPostions = new Dictionary<string, Vector3>();
	protected Dictionary<string, string> oriUrls = new Dictionary<string, string>();
	protected Dictionary<string, bool> oriActives = new Dictionary<string, bool>();

	/// <summary>
	/// One-shot handler: OnNextButtonClick invokes it and then sets it to null, so a subclass must
	/// subscribe again for each next press it wants to handle.
	/// </summary>
	protected event System.Action _nextButtonClick;

	#region Print logic

	/// <summary>
	/// Awake runs before the first OnEnable, so the caches exist before ResetOriData first restores
	/// them.
	/// </summary>
	void Awake(){
		ResManager.Instance.debug = false;
		CacheOriData(this.gameObject);
	}

	/// <summary>
	/// Unity runs Start after the first OnEnable; it turns off every active SpriteDrag and
	/// SpriteTouch under this step, so subclasses must enable input explicitly.
	/// </summary>
	protected virtual void Start(){
		finger = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Finger/finger"));
		finger.transform.parent = this.transform;
		DisableDrags();
		DisableTouches();
	}

	/// <summary>
	/// Listeners are added here and removed in OnDisable, so a step that GoStep deactivates stops
	/// reacting to the shared buttons.
	/// </summary>
	protected virtual void OnEnable(){
		Messenger.AddListener ("EVENT_CLICK_NEXT_BTN", OnNextButtonClick);
		Messenger.AddListener ("EVENT_CLICK_RESET_BTN", OnResetButtonClick);

		// Restoring before Comeout lets the entrance logic start from the cached state rather than
		// from wherever the last visit left things.
		ResetOriData(this.gameObject);
		Comeout ();
	}

	protected void OnDisable(){
		Messenger.RemoveListener ("EVENT_CLICK_NEXT_BTN", OnNextButtonClick);
		Messenger.RemoveListener ("EVENT_CLICK_RESET_BTN", OnResetButtonClick);
	}


	protected virtual void Comeout(){
	}

	// 缓存下每一个节点的数据以供恢复
	protected virtual void CacheOriData(GameObject go){
		foreach (Transform child in go.transform) {
			GameObjectCache cache = child.GetComponent<GameObjectCache> ();
			if (cache != null) {
				cache.CacheData ();
			}
			CacheOriData (child.gameObject);
		}
	}

	// 重置每一个节点
	protected virtual void ResetOriData(GameObject go){
		foreach (Transform child in go.transform) {
			GameObjectCache cache = child.GetComponent<GameObjectCache> ();
			if (cache != null) {
				cache.ResetData ();
			}
			ResetOriData (child.gameObject);
		}
	}

	#endregion

	#region Button Logic

	public virtual void OnResetButtonClick(){
	}

	/// <summary>
	/// Runs the pending handler at most once per subscription, then clears it.
	/// </summary>
	protected virtual void OnNextButtonClick(){
		if (_nextButtonClick != null) {
			_nextButtonClick ();
		}
		_nextButtonClick = null;
	}
	#endregion

	#region Method

	// 缓入
	protected void ShowTransform(Transform tform, System.Action callback = null){
		tform.gameObject.SetActive (true);
		if (tform.name.IndexOf("tool") != -1) {
			AudioManager.Instance.PlaySoundEffect ("Sounds/Tools slide in and out", 1f, 0f, true);
		}

		if (tform.name == "tool_knife") {
			AudioManager.Instance.PlaySoundEffect ("Vo/Be careful. Don't cut your fingers", 1f, 1f, true);
		}
		if (tform.position.x < 0) {
			tform.DOLocalMoveX (7.68f, 1f).SetEase (Ease.OutBack).SetRelative ().OnComplete (delegate() {
				if(callback != null){
					callback();
				}
			});
		} else {
			tform.DOLocalMoveX (-7.68f, 1f).SetEase (Ease.OutBack).SetRelative ().OnComplete (delegate() {
				if(callback != null){
					callback();
				}
			});
		}
	}

	// 缓出
	protected void HideTransform(Transform tform, bool toRight = true, System.Action callback = null){
		float targetX = toRight ? 7.68f : -7.68f;
		tform.DOLocalMoveX (targetX, 0.7f).SetEase (Ease.InBack).SetRelative ().OnComplete (delegate() {
			GameObject.Destroy (tform.gameObject);
			if(callback != null){
				callback();
			}
		});
	}

	protected void ShowNextButton(){
		Messenger.DispatchEvent ("EVENT_SHOW_NEXT_BTN");
	}

	protected void HideNextButton(){
		Messenger.DispatchEvent ("EVENT_HIDE_NEXT_BTN");
	}

	protected void ShowResetButton(){
		Messenger.DispatchEvent ("EVENT_SHOW_RESET_BTN");
	}

	protected void HideResetButton(){
		Messenger.DispatchEvent ("EVENT_HIDE_RESET_BTN");
	}

	// the step is done
	protected void StepDone(){
		if (onStepDone != null) {
			onStepDone();
		}
	}

	/// <summary>
	/// The number becomes the suffix of the sibling's name; for example, 3 selects the sibling
	/// "Step3".
	/// </summary>
	protected Transform GoStep(int pStep, bool creatNew = false, bool destroyOld = false){
		Debug.Log ("goStep1: " + pStep + " from: "+ this.gameObject.name);
		return GoStep (pStep + "", creatNew, destroyOld);
	}

	protected void GoHome(){
		SceneManager.LoadScene ("Home");
	}

	protected void GoMap(){
		SceneManager.LoadScene ("Map");
	}

	/// <summary>
	/// Precondition: a sibling named "Step"+pStep must exist under the same parent. With creatNew,
	/// that sibling acts as a template: a clone is parented and activated. This step is then
	/// removed at once by DestroyImmediate, or deactivated (firing OnDisable). Without creatNew,
	/// this step is deactivated first and the existing sibling activated, which fires its OnEnable
	/// reset and Comeout.
	/// </summary>
	protected Transform GoStep(string pStep, bool creatNew = false, bool destroyOld = false){
		Debug.Log ("goStep2: " + pStep + " from: "+ this.gameObject.name);
		if (creatNew) {
			Transform nextStep = GameObject.Instantiate(this.transform.parent.Find("Step" + pStep).gameObject).transform;
			nextStep.transform.parent = this.transform.parent;
			nextStep.gameObject.SetActive(true);
			if(destroyOld){
				GameObject.DestroyImmediate(this.gameObject);
			}else{
				this.gameObject.SetActive(false);
			}
			return nextStep;
		} else {
			this.gameObject.SetActive(false);
			Transform nextStep = this.transform.parent.Find("Step" + pStep);
			nextStep.gameObject.SetActive(true);
			return nextStep;
		}
	}

	/// <summary>
	/// Both components must be present; the disable variants below check for null and tolerate
	/// missing ones.
	/// </summary>
	protected void EnableDragAndCollider(GameObject pGO){
		pGO.GetComponent<SpriteDrag>().enabled = true;
		pGO.GetComponent<BoxCollider2D>().enabled= true;
	}

	protected void DisableDragAndCollider(GameObject pGO){
		pGO.GetComponent<SpriteDrag>().enabled = false;
		pGO.GetComponent<BoxCollider2D>().enabled= false;
	}

	protected void EnableTouchAndCollider(GameObject pGO){
		pGO.GetComponent<SpriteTouch>().enabled = true;
		pGO.GetComponent<BoxCollider2D>().enabled= true;
	}

	protected void DisableTouchAndCollider(GameObject pGO){
		if (pGO.GetComponent<SpriteTouch> () != null) {
			pGO.GetComponent<SpriteTouch> ().enabled = false;
		}
		if (pGO.GetComponent<BoxCollider2D>() != null) {
			pGO.GetComponent<BoxCollider2D> ().enabled = false;
		}
	}

	// disable all drags
	protected void DisableDrags(GameObject go){
		// The direct lookup on go covers go even when it is inactive, because
		// GetComponentsInChildren without includeInactive skips inactive objects and their
		// children.
		SpriteDrag drag = go.transform.GetComponent<SpriteDrag> ();
		if (drag != null) {
			go.transform.GetComponent<SpriteDrag> ().enabled = false;
		}
		SpriteDrag[] drags = go.transform.GetComponentsInChildren<SpriteDrag>(); 
		for (int i =0; i < drags.Length; i++) {
			if(drags[i] != null){
				drags[i].enabled = false;
			}
		}
	}

	protected void DisableDrags(){
		DisableDrags (this.gameObject);
	}

	/// <summary>
	/// Same lookup pattern as DisableDrags; components on inactive children are left unchanged.
	/// </summary>
	protected void EnableDrags(GameObject go){
		SpriteDrag drag = go.transform.GetComponent<SpriteDrag> ();
		if (drag != null) {
			go.transform.GetComponent<SpriteDrag> ().enabled = true;
		}
		SpriteDrag[] drags = go.transform.GetComponentsInChildren<SpriteDrag>(); 
		for (int i =0; i < drags.Length; i++) {
			if(drags[i] != null){
				drags[i].enabled = true;
			}
		}
	}

	protected void EnableDrags(){
		EnableDrags (this.gameObject);
	}

	/// <summary>
	/// Same pattern for SpriteTouch; on an inactive go, only go's own component is affected.
	/// </summary>
	protected void DisableTouches(GameObject go){
		SpriteTouch touch = go.transform.GetComponent<SpriteTouch> ();
		if (touch != null) {
			go.transform.GetComponent<SpriteTouch> ().enabled = false;
		}
		SpriteTouch[] touches = go.transform.GetComponentsInChildren<SpriteTouch>(); 
		for (int i =0; i < touches.Length; i++) {
			if(touches[i] != null){
				touches[i].enabled = false;
			}
		}
	}

	protected void DisableTouches(){
		DisableTouches (this.gameObject);
	}

	protected void EnableTouches(GameObject go){
		SpriteTouch touch = go.transform.GetComponent<SpriteTouch> ();
		if (touch != null) {
			go.transform.GetComponent<SpriteTouch> ().enabled = true;
		}
		SpriteTouch[] touches = go.transform.GetComponentsInChildren<SpriteTouch>(); 
		for (int i =0; i < touches.Length; i++) {
			if(touches[i] != null){
				touches[i].enabled = true;
			}
		}
	}

	protected void EnableTouches(){
		EnableTouches (this.gameObject);
	}

	/// <summary>
	/// Same pattern for BoxCollider2D, including colliders on go itself.
	/// </summary>
	protected void DisableBoxColliders(GameObject go){
		BoxCollider2D boxc = go.transform.GetComponent<BoxCollider2D> ();
		if (boxc != null) {
			go.transform.GetComponent<BoxCollider2D> ().enabled = false;
		}
		BoxCollider2D[] boxcs = go.transform.GetComponentsInChildren<BoxCollider2D>(); 
		for (int i =0; i < boxcs.Length; i++) {
			if(boxcs[i] != null){
				boxcs[i].enabled = false;
			}
		}
	}

	protected void DisableBoxColliders(){
		DisableBoxColliders (this.gameObject);
	}

	protected void EnableBoxCollider(GameObject go){
		BoxCollider2D boxc = go.transform.GetComponent<BoxCollider2D> ();
		if (boxc != null) {
			go.transform.GetComponent<BoxCollider2D> ().enabled = true;
		}
		BoxCollider2D[] boxcs = go.transform.GetComponentsInChildren<BoxCollider2D>(); 
		for (int i =0; i < boxcs.Length; i++) {
			if(boxcs[i] != null){
				boxcs[i].enabled = true;
			}
		}
	}

	protected void EnableBoxCollider(){
		EnableBoxCollider (this.gameObject);
	}

	/// <summary>
	/// Two relative tweens: +0.1 then -0.1 on each axis, 0.7s each. A scale of 1 goes to 1.1 and
	/// back to 1, and callBack fires after 1.4s.
	/// </summary>
	protected void DoCompleteScale(Transform tform, System.Action callBack = null){
		Sequence seq = DOTween.Sequence ();
		seq.Append (tform.DOScale (Vector3.one * 0.1f, 0.7f).SetRelative ().SetEase (Ease.InSine));
		seq.Append (tform.DOScale (-Vector3.one * 0.1f, 0.7f).SetRelative ().SetEase (Ease.OutSine));
		seq.OnComplete (delegate() {
			if(callBack != null){
				callBack();
			}
		});
	}

    // 延时调用函数
    protected IEnumerator DelayCallFunction(float delay, System.Action action)
    {
		yield return new WaitForSeconds (delay);
		if (action != null) {
			action ();
		}
    }

	/// <summary>
	/// Looks up a child path under this step; for example, index 2 finds "Progress/Star2". A
	/// missing star does nothing and plays no sound.
	/// </summary>
	protected void ShowProgressStar(int pIndex){
		Transform progressKuang = this.transform.Find ("Progress/Star" + pIndex);
		if (progressKuang != null) {
			progressKuang.gameObject.SetActive (true);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath("Magic effect.mp3", true), 1f, 0f, true);
		}
	}

	// is the subRect in the rect
	private bool FullVisible(Transform subRect, Transform rect){
		bool visible = false;
		Vector3[] subRectV = new Vector3[4];
		Vector3[] rectV = new Vector3[4];
		subRect.GetComponent<RectTransform> ().GetWorldCorners (subRectV);
		rect.GetComponent<RectTransform> ().GetWorldCorners (rectV);
		//           3 _______ 2    3 _______ 2  |
 		//            |       |      |       |   |
 		//            |       |      |       |   |
 		//           0 _______ 1    0 _______ 1  
		if (subRectV [0].x > rectV [0].x - 5 && subRectV [2].x < rectV [2].x + 5) {
			visible = true;
		}
		return visible;
	}

	/// <summary>
	/// The ScrollToLeft call is deferred through ScheduleManager rather than made immediately.
	/// </summary>
	protected void ScrollItems(Transform scrollRect, Transform itemsParent){
		ScheduleManager.Schedule (delegate() {
			ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
		}, 0, false, 1);
	}

	#endregion

	#region Lock config

	// lock this item
	protected void LockItem(GameObject go, ItemType type, int idx, System.Type handleType, bool isDeco = false){
		ClickHandle handle = null;
		if (handleType == typeof(ButtonClickHandle)) {
			// 判断是否存在该组件
			handle = go.transform.GetComponent<ButtonClickHandle>();
			if(handle == null){
				handle = go.AddComponent<ButtonClickHandle>();
			}
		} else {
			handle = go.GetComponent(handleType) as ClickHandle;
			if(handle == null){
				handle = go.AddComponent(handleType) as ClickHandle;
			}
		}
		GameObject shopCanvasGO = GameObject.Find ("Canvas/ShopCanvas"); 
		if (shopCanvasGO != null) {
			Transform shopCanvas = shopCanvasGO.transform;
			handle.popCanvas = shopCanvas.transform;
			handle.InitLock (type, idx, isDeco, LockType.eVideoLock);
		}
		handle.OnClick = OnClickItem;
	}

	protected virtual void OnClickItem(GameObject go){
	}
	#endregion

	#region ExitScene

	// the logic for the exit scene
	protected void ExitScene(GameObject go, Direction direction = Direction.Right){
		Vector3 direcVec = Vector3.zero;
		switch (direction) {
		case Direction.Left:
			direcVec = new Vector3(-1, 0, 0);
			break;
		case Direction.Right:
			direcVec = new Vector3(1, 0, 0);
			break;
		case Direction.Top:
			direcVec = new Vector3(0, 1, 0);
			break;
		case Direction.Bottom:
			direcVec = new Vector3(0, -1, 0);
			break;
		default:
			break;
		}
		Vector3 targetPos = go.transform.position + new Vector3(7.68f * direcVec.x, exitPositionX / 10 * 11.36f * direcVec.y, 0);
		go.transform.DOMove (targetPos, exitTime).OnComplete (delegate() {
			OnExitScene(go);
		});
    }

    protected virtual void OnExitScene(GameObject go)
    {
    }

	#endregion

	#region Drag detect logic
	// add drag logic
	protected void AddDragActions(GameObject go){
		go.GetComponent<SpriteDrag>().OnBeginDragAction += OnBeginDragAction;
		go.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
		go.GetComponent<SpriteDrag>().OnEndDragAction += OnEndDragAction;
		go.GetComponent<SpriteDrag>().OnPrevBeginDragAction += OnPrevBeginDragAction;
	}

	protected virtual void OnPrevBeginDragAction (SpriteDrag drag)
	{
	}

	protected virtual void OnBeginDragAction (SpriteDrag drag)
	{
	}
	
	protected virtual void OnDragAction(SpriteDrag drag){
		
	}
	
	protected virtual void OnEndDragAction (SpriteDrag drag){
		
	}
	#endregion

	#region image mix
	/// <summary>
	/// Builds the asset name from its parts; for example, head "cake_" and step 3 give the url
	/// "cake_3.png".
	/// </summary>
	protected void Mix(GameObject target, int pStep, string mixNameHead, string mixNameTail = ".png"){
		string mixName = mixNameHead + pStep + mixNameTail;
		target.GetComponent<DynamicAsset> ().url = mixName;
	}
	#endregion

	#region rect layout
	/// <summary>
	/// Width = length × (cell width + spacing) + left and right padding. For example, 5 items with
	/// 100 cells, 10 spacing and 20+20 padding give 590; height is one cell. The pivot and anchors
	/// at (0, 0.5) make the rect grow rightward from its left edge.
	/// </summary>
	protected void SetGridRect(GameObject itemsParent, int length){
		GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup> ();
		RectTransform rect = itemsParent.GetComponent<RectTransform> ();
		rect.sizeDelta = new Vector2(length * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right, 
		                             gridLayout.cellSize.y);
		Vector2 pivotVec;
		pivotVec.x = 0;
		pivotVec.y = 0.5f;
		rect.pivot = pivotVec;
		rect.anchorMin = pivotVec;
		rect.anchorMax = pivotVec;
	}
	
	protected RectTransform GetGridRect(GameObject itemsParent){
		RectTransform rect = itemsParent.GetComponent<RectTransform> ();
		return rect;
	}
	#endregion

	#region play par

	/// <summary>
	/// Uses the same "Dec" prefab as PlayOKParticles, placed at the parent's origin.
	/// </summary>
	protected void PlayFreezeSuccessParticles(Transform parent){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Dec"));
		par.transform.parent = parent;
		par.transform.localPosition = Vector3.zero;
		par.GetComponent<Particle2DSystem>().Play();
	}

	/// <summary>
	/// Placed at the current pointer position converted through Camera.main, with z flattened to 0.
	/// </summary>
	protected void PlayEatParticles(Transform parent){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Bit"));
		par.transform.SetParent (parent);
		Vector3 pointWorld = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		par.transform.position = new Vector3 (pointWorld.x, pointWorld.y, 0);
		par.GetComponent<Particle2DSystem> ().Play ();
	}

	/// <summary>
	/// pos is a world position; SetParent keeps world position here, and pos is then applied
	/// directly.
	/// </summary>
	protected void PlayWaterParticles(Transform parent, Vector3 pos){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Dip"));
		par.transform.SetParent(parent);
		par.transform.position = pos;
		par.GetComponent<Particle2DSystem> ().Play ();
	}

	protected void PlayOKParticles(Transform parent, Vector3 pos = default(Vector3)){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Dec"));
		par.transform.parent = parent;
		par.transform.localPosition = pos;
		par.GetComponent<Particle2DSystem>().Play();
	}

	protected void PlaySmokeParticles(Transform parent, Vector3 pos = default(Vector3)){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Smoke2"));
		par.transform.parent = parent;
		par.transform.localPosition = pos;
		par.GetComponent<Particle2DSystem>().Play();
	}

	/// <summary>
	/// Stops every active Particle2DSystem under parent, including the parent itself, not only
	/// water effects.
	/// </summary>
	protected void StopWaterParticles(Transform parent){
		Particle2DSystem[] pars = parent.GetComponentsInChildren<Particle2DSystem> ();
		for (int i = 0; i < pars.Length; i++) {
			pars [i].Stop (false);
		}
	}

	protected void PlayPeanutsParticles(Transform parent, Vector3 pos){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/Peanuts"));
		par.transform.SetParent (parent);
		par.transform.position = pos;
		par.GetComponent<Particle2DSystem> ().Play ();
	}

	/// <summary>
	/// Same as StopWaterParticles; it stops every active particle system under parent.
	/// </summary>
	protected void StopPeanutsParticles(Transform parent){
		Particle2DSystem[] pars = parent.GetComponentsInChildren<Particle2DSystem> ();
		for (int i = 0; i < pars.Length; i++) {
			pars [i].Stop (false);
		}
	}

	protected void PlayTouchSugarParticles(Transform parent, Vector3 pos){
		GameObject par = GameObject.Instantiate (Resources.Load<GameObject> ("Particle/Prefab/TouchSugar"));
		par.transform.SetParent (parent);
		par.transform.localPosition = pos;
		par.GetComponent<Particle2DSystem> ().Play ();
	}
	
	/// <summary>
	/// Unlike the other stop helpers, this one also destroys each particle object it stops.
	/// </summary>
	protected void StopTouchSugarParticles(Transform parent){
		Particle2DSystem[] pars = parent.GetComponentsInChildren<Particle2DSystem> ();
		for (int i = 0; i < pars.Length; i++) {
			pars [i].Stop (false);
			Destroy (pars [i].gameObject);
		}
	}
	#endregion

	#region other

	// when we make a food, the menu ui should update too
	protected void SetMenuItem(MenuUI.Ingredient id){
		GameObject menu = GameObject.FindGameObjectWithTag ("Menu");
		if (menu != null) {
			menu.GetComponent<MenuUI> ().SetItemFinished (id);
		}
	}
	#endregion
}
