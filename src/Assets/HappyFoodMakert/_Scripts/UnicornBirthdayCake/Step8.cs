/*
 * Adds butter to three bowls using one of two tools. Starting to drag either the butter or the
 * colour bottle sends the other one away, and dropping the chosen tool parks it beside the current
 * bowl. Butter is then tapped once per bowl; the bottle is opened by tapping its cap and squeezed
 * by tapping the bottle. Both paths share counter as the index of the bowl being filled, move on
 * to the next bowl after each one, and after the third they set the butter50g menu item and show
 * the next button.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake
{
	public class Step8 :StepBaseUnicornBirthdayCake{
		public GameObject[] bowls;
		public GameObject colorBottle;
		public GameObject colorBottleCap;
		public GameObject colorInBottle;
		public GameObject butter;
		/// <summary>
		/// The cap's resting local position, saved at start so each new bottle from
		/// OnColorBtnAction can put back the cap that was sent off earlier.
		/// </summary>
		Vector3 bottleCapOriPos;

		/// <summary>
		/// Number of bowls already filled; bowls[counter] is the one the tool waits at, so bowls
		/// needs at least three entries.
		/// </summary>
		int  counter = 0;
		/// <summary>
		/// Selects the ButterInBowl child to show. It is reset to 0 whenever the butter reaches the
		/// next bowl, so each bowl shows ButterInBowl1.
		/// </summary>
		int butterCuts = 0;

		protected override  void Start() {
			base.Start();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

			bottleCapOriPos = colorBottleCap.transform.localPosition;
            AddDragActions(butter);
            AddDragActions(colorBottle);
			butter.transform.DOLocalMoveX(-1.5f, enterTime);
			colorBottle.transform.DOLocalMoveX(1.5f, enterTime).OnComplete(()=>{
				EnableDragAndCollider(colorBottle);
				EnableDragAndCollider(butter);
			});

		}

		/// <summary>
		/// Locks each child of itemParent with the given type and an index equal to the child's
		/// name plus one, so a child named "0" gets 1; int.Parse throws if a name is not a number.
		/// </summary>
		void initLock(GameObject itemParent, ItemType type){
			foreach(Transform child in itemParent.transform){
				GameObject go = child.gameObject;
				lockItem (go, type, int.Parse (go.name) + 1);
			}
		}

		void lockItem(GameObject go, ItemType type, int idx){
			ButtonClickHandle comp = go.transform.GetComponent<ButtonClickHandle> ();
			if (comp == null) {
				comp = go.AddComponent<ButtonClickHandle> ();
			}
			// The lock uses the scene's Canvas/ShopCanvas as its pop-up canvas, and a click on the
			// item runs OnColorBtnAction.
			Transform promoteCanvasTrans = GameObject.Find ("Canvas/ShopCanvas").transform;
			comp.popCanvas = promoteCanvasTrans;
			comp.OnClick = OnColorBtnAction;
			comp.InitLock (type, idx);

		}

		void Update() {
		}

		protected override void OnPrevBeginDragAction(SpriteDrag drag){
		}
		/// <summary>
		/// The first tool grabbed decides the path; the other tool is disabled and leaves to the
		/// right.
		/// </summary>
		protected override void OnBeginDragAction(SpriteDrag drag){
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));
			switch(drag.gameObject.name){
			case "ColorBottle":
				DisableDragAndCollider (butter);
				ExitScene (butter, Direction.Right);
				break;
			case "Butter":
				DisableDragAndCollider (colorBottle);
				ExitScene (colorBottle, Direction.Right);
				break;
			default:
				break;
			}
		}

		protected override void OnDragAction(SpriteDrag drag){
		}
		protected override void OnEndDragAction(SpriteDrag drag){
			// The drop point is ignored: the tool stops being draggable and glides beside the
			// current bowl (bottle 1.5 right, butter 2 up), then becomes tappable with a bouncing
			// finger hint.
			DisableDragAndCollider (drag.gameObject);
			switch(drag.gameObject.name){
			case "ColorBottle":
				colorBottle.transform.DOMove (bowls [counter].transform.position+new Vector3(1.5f,0,0) ,enterTime).OnComplete(()=>{
					EnableTouchAndCollider (drag.gameObject);
					FingerScript.doUpdownFinger (finger.transform, colorBottle.transform.position);
				});
				break;
			case "Butter":
				butter.transform.DOMove (bowls [counter].transform.position+new Vector3(0,2,0) ,enterTime).OnComplete(()=>{
					EnableTouchAndCollider (drag.gameObject);
					FingerScript.doUpdownFinger (finger.transform, butter.transform.position);
				});
				break;
			default:
				break;
			}
		}

		public void OnClickSingle(GameObject go){
			switch(go.name){
			case "Butter":
				FingerScript.HideFinger (finger);
				DisableTouchAndCollider (go);
				cutButter ();
				break;
			default:
				break;
			}
		}

		public void OnColorBtnAction(GameObject colorBtnObj){
			// The screen stays locked while the bottle travels for 1 s from the clicked button to
			// (1, -1.8); after that, only the cap is tappable.
			UIManager.instance.LockScreen();
			Debug.Log ("color index: "+colorBtnObj.name);
			colorBottle.SetActive (true);
			colorBottle.transform.position = colorBtnObj.transform.position;
			colorBottleCap.transform.localPosition = bottleCapOriPos;
			colorBottle.GetComponent<DynamicAsset> ().LoadSprite ();
			colorBottle.transform.DOMove (new Vector3 (1,-1.8f,0), 1).OnComplete (() => {
				UIManager.instance.UnlockScreen();
				EnableTouchAndCollider(colorBottleCap);
				FingerScript.doUpdownFinger (finger.transform, colorBottleCap.transform.TransformPoint (Vector3.zero));
			});
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
		}

		public void OnBottleCapAction(GameObject go){
			Debug.Log ("OnBottleCapAction");

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
			FingerScript.HideFinger (finger);
			DisableTouchAndCollider (colorBottleCap);
			ExitScene (colorBottleCap, Direction.Top);
			EnableTouchAndCollider (colorBottle);
			FingerScript.doUpdownFinger (finger.transform, colorBottle.transform.TransformPoint (Vector3.zero));
		}

		public void OnColorBottleAction(){
			Debug.Log ("OnColorBottleAction");

			// Counter is raised first, so counter-1 in this method and in its delayed callback
			// refers to the bowl being coloured.
			counter ++;
			DisableTouchAndCollider (colorBottle);
			FingerScript.HideFinger (finger);
			UIManager.instance.LockScreen ();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Butter spray.mp3"));
			colorInBottle.SetActive (true);
			GameObject butterInBowl = bowls [counter-1].transform.Find ("ButterInBowl1").gameObject;
			butterInBowl.SetActive (true);
			butterInBowl.GetComponent<DynamicAsset> ().url = gameInstance.modulePath + stepPath + "butter3.png";
			// Alpha is set to 0 at once and then tweened to 1 over 3 s, matching the 3 s wait
			// below.
			butterInBowl.GetComponent<SpriteRenderer> ().DOFade (0, 0);
			butterInBowl.GetComponent<SpriteRenderer> ().DOFade (1, 3f);

			Sequence action = DOTween.Sequence ();
			action.AppendInterval (3f);
			action.AppendCallback (() => {
				PlayOKParticles (bowls [counter - 1].transform,Vector3.zero);
				colorInBottle.SetActive (false);
				// Restored to full alpha while hidden so the next squeeze shows it opaque.
				colorInBottle.GetComponent<SpriteRenderer> ().DOFade (1, 0);
				if (counter >= 3) {
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Beautiful.mp3"));
					SetMenuItem(MenuUI.Ingredient.butter50g);

					ExitScene (colorBottle, Direction.Right);

					ShowNextButton ();
				} else {
					float moveToPos = 0;
					if (counter == 1) {
						moveToPos = 1.15f;
					}else if(counter == 2){
						moveToPos = 3;
					}
					// The target x is scaled by the reference canvas x-scale times 100; with a
					// scale of 0.01 the bottle goes to x 1.15 after bowl 1 and to x 3 after bowl
					// 2.
					moveToPos *= GetComponentInChildren<Native2DLayerScaler> ().referenceCanvas.transform.localScale.x * 100;
					colorBottle.transform.DOMoveX (moveToPos, enterTime).OnComplete (() => {
						EnableTouchAndCollider (colorBottle);
					});
				}
				// Unlocks in both branches, ending the lock taken at the start of the squeeze.
				UIManager.instance.UnlockScreen();

			});

		}

		protected override void OnNextButtonClick() {
			GoStep(9,true);
		}

		void cutButter(){
			counter ++;
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
			butterCuts ++;
			GameObject butterInBowl = bowls [counter-1].transform.Find ("ButterInBowl"+butterCuts).gameObject;
			butterInBowl.SetActive (true);
			butterInBowl.GetComponent<TextureSwitch> ().Play ();

			PlayOKParticles (bowls [counter-1].transform,Vector3.zero);
			if (counter >= 3) {
				SetMenuItem(MenuUI.Ingredient.butter50g);

				ShowNextButton (); 
				ExitScene (butter, Direction.Right);
			} else {
				// Butter moves only horizontally to the next bowl, and taps stay disabled until it
				// arrives.
				butter.transform.DOMoveX (bowls [counter].transform.position.x, enterTime).OnComplete (() => {
					EnableTouchAndCollider (butter);
					butterCuts = 0;
				});

			}
			// After the increment above, butterCuts is at least 1, so this praise plays on every
			// cut.
			if (butterCuts >= 1) {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Great.mp3"));

			}
		}
	}
}
