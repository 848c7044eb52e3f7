/*
 * Runs the greasing step. A butter block and a spray bottle slide in, and dragging either one
 * sends the other off screen. The chosen tool is then used once per bowl for two bowls. Both tools
 * share counter, which picks the target bowl and counts the finished ones. When it reaches 2, the
 * butter ingredient is marked, the tool leaves and the next button goes to step 6. A separate
 * colour-button path brings the bottle in from a button, and then the cap must be tapped off
 * before the bottle can be tapped.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace StrawberryWatermelonCake
{
	public class Step5 : StepBaseStrawberryWatermelonCake {
		public GameObject[] bowls;
		public GameObject colorBottle;
		public GameObject colorBottleCap;
		public GameObject colorInBottle;
		public GameObject butter;

		/// <summary>
		/// The cap's starting local position, restored whenever a colour button brings the bottle
		/// back.
		/// </summary>
		private Vector3 bottleCapOriPos;
		/// <summary>
		/// counter holds the bowls done (0 to 2). butterCuts holds the butter pieces in the current
		/// bowl and chooses which ButterInBowl child to show.
		/// </summary>
		private int counter, butterCuts;

		protected override void Start ()
		{
			base.Start ();

			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"), 1, 0, true);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Butter or butter spray.mp3"), 1, 0, true);

			bottleCapOriPos = colorBottleCap.transform.localPosition;
			AddDragActions(butter);
			AddDragActions(colorBottle);

			butter.transform.DOLocalMoveX (-1.5f, enterTime);
			colorBottle.transform.DOLocalMoveX (1.5f, enterTime).OnComplete (() => {
				EnableDragAndCollider(colorBottle);
				EnableDragAndCollider(butter);
			});
		}

		/// <summary>
		/// Child names must be integer text: a child named "0" gets lock index 1, and a non-numeric
		/// name makes int.Parse throw FormatException.
		/// </summary>
		private void initLock(GameObject itemParent, ItemType type){
			foreach (Transform tChild in itemParent.transform) {
				GameObject go = tChild.gameObject;
				lockItem (go, type, int.Parse (go.name) + 1);
			}
		}
		/// <summary>
		/// Every locked child routes its clicks to OnColorBtnAction, and the result of InitLock is
		/// not used here.
		/// </summary>
		void lockItem(GameObject go, ItemType type, int idx){
			ButtonClickHandle c = go.transform.GetComponent<ButtonClickHandle>();
			if(c == null)
			{
				c = go.AddComponent<ButtonClickHandle>();
			}
			Transform tParent = GameObject.Find("Canvas/ShopCanvas").transform;
			c.popCanvas = tParent.transform;
			c.OnClick = OnColorBtnAction;
			c.InitLock(type, idx, false, LockType.eVideoLock);
		}

        private void Update()
        {
        }

		protected override void OnPrevBeginDragAction (SpriteDrag drag)
		{
		}

		/// <summary>
		/// Picking one tool disables the other and sends it off to the right.
		/// </summary>
		protected override void OnBeginDragAction (SpriteDrag drag)
		{
			switch (drag.gameObject.name) {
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

		protected override void OnDragAction (SpriteDrag drag)
		{
			
		}

		/// <summary>
		/// Drag is turned off on release wherever the tool is dropped. The tool then snaps next to
		/// bowls[counter], 1.5 right for the bottle or 2 above for the butter, and becomes
		/// tappable.
		/// </summary>
		protected override void OnEndDragAction (SpriteDrag drag)
		{
			DisableDragAndCollider (drag.gameObject);
			switch (drag.gameObject.name) {
			case "ColorBottle":
				colorBottle.transform.DOMove (bowls[counter].transform.position + new Vector3(1.5f, 0f, 0f), enterTime).OnComplete(()=>{
					EnableTouchAndCollider(drag.gameObject);
					FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.position);
				});
				break;
			case "Butter":
				butter.transform.DOMove (bowls[counter].transform.position + new Vector3(0f, 2f, 0f), enterTime).OnComplete(()=>{
					EnableTouchAndCollider(drag.gameObject);
					FingerScript.doUpdownFinger(finger.transform, butter.transform.position);
				});
				break;
			default:
				break;
			}
		}

		public void OnClickSingle(GameObject go){
			switch (go.name) {
			case "Butter":
				FingerScript.HideFinger (finger);
				DisableTouchAndCollider (go);
				cutButter ();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Places the bottle on the pressed button, puts the cap back and moves the bottle to a
		/// fixed spot. Input stays locked until it arrives, and then only the cap is tappable.
		/// </summary>
		public void OnColorBtnAction(GameObject colorBtnObj){
			UIManager.instance.LockScreen ();
			Debug.Log ("color index: " + colorBtnObj.name);
			colorBottle.SetActive (true);
			colorBottle.transform.position = colorBtnObj.transform.position;
			colorBottleCap.transform.localPosition = bottleCapOriPos;
			colorBottle.GetComponent<DynamicAsset> ().LoadSprite ();
			colorBottle.transform.DOMove (new Vector3(1f, -1.8f, 0f), 1f).OnComplete (()=>{
				UIManager.instance.UnlockScreen ();
				EnableTouchAndCollider(colorBottleCap);
				FingerScript.doUpdownFinger(finger.transform, colorBottleCap.transform.TransformPoint(Vector3.zero));
			});
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath (voices10), 1, 0, true);
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"), 1, 0, true);
		}

		/// <summary>
		/// Removing the cap is what makes the bottle itself tappable.
		/// </summary>
		public void OnBottleCapAction(GameObject go){
			Debug.Log ("OnBottleCapAction");
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Bottle open.mp3"));
			FingerScript.HideFinger (finger);

			DisableTouchAndCollider(colorBottleCap);
			ExitScene(colorBottleCap, Direction.Top);
			EnableTouchAndCollider (colorBottle);
			FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
			
		}

		public void OnColorBottleAction(){
			Debug.Log ("OnColorBottleAction");
			// counter is raised first, so counter-1 is the bowl being sprayed now. For example,
			// the first tap moves counter from 0 to 1 and targets bowls[0].
			counter++;
			DisableTouchAndCollider(colorBottle);
			FingerScript.HideFinger (finger);
			
			UIManager.instance.LockScreen ();
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Butter spray.mp3"));
			colorInBottle.SetActive (true);
			GameObject go = bowls [counter-1].transform.Find ("ButterInBowl1").gameObject;
			go.SetActive (true);
			go.GetComponent<DynamicAsset> ().url = gameInstance.modulePath + stepPath + "plate2_butter.png";
			// Alpha is zeroed at once and then faded to 1 over 3 seconds, matching the 3-second
			// interval below.
			go.GetComponent<SpriteRenderer> ().DOFade (0f, 0f);
			go.GetComponent<SpriteRenderer> ().DOFade (1f, 3f);
			Sequence mySequence = DOTween.Sequence ();
			mySequence.AppendInterval (3f);
			mySequence.AppendCallback (()=>{
				PlayOKParticles(bowls[counter-1].transform, Vector3.zero);
				colorInBottle.SetActive(false);
				colorInBottle.GetComponent<SpriteRenderer>().DOFade(1f, 0f);
				if (counter >= 2) {
					AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Great.mp3"));
					SetMenuItem (MenuUI.Ingredient.butter50g);
					ExitScene(colorBottle, Direction.Right);
					ShowNextButton ();
				} else {
					float xMove = 2.8f;
					// The offset scales with the reference canvas: at scale 0.01 xMove stays 2.8,
					// and at 0.02 it becomes 5.6.
					xMove *= transform.GetComponentInChildren<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100f;
					colorBottle.transform.DOMoveX(xMove, enterTime).OnComplete(()=>{
						EnableTouchAndCollider(colorBottle);
					});
				}
				// Input is unlocked on both branches.
				UIManager.instance.UnlockScreen ();
			});
		}

		protected override void OnNextButtonClick ()
		{
			GoStep (6);
		}

		void cutButter()
		{
			// Trace: the first tap moves counter to 1 and butterCuts to 1, showing
			// bowls[0]/ButterInBowl1, and the butter slides over bowls[1]. The second tap moves
			// counter to 2 and finishes the step.
			counter++;

			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Kids Laughing 3.mp3"));
			butterCuts++;
			GameObject go = bowls [counter - 1].transform.Find ("ButterInBowl" + butterCuts).gameObject;
			go.SetActive(true);
			go.GetComponent<TextureSwitch> ().Play ();
			if (counter >= 2) {
				SetMenuItem (MenuUI.Ingredient.butter50g);
				ShowNextButton (); 
				ExitScene (butter, Direction.Right);
			} else {
				butter.transform.DOMoveX (bowls[counter].transform.position.x, enterTime).OnComplete(()=>{
					EnableTouchAndCollider(butter);
					// butterCuts goes back to 0 only once the butter reaches the next bowl, so
					// that bowl starts again at ButterInBowl1.
					butterCuts = 0;
				});
			}
			// The reset to 0 happens only in the later tween callback, so butterCuts is at least 1
			// at this point.
			if (butterCuts >= 1) {
				PlayOKParticles(bowls[counter-1].transform, Vector3.zero);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Great.mp3"));
			}
		}
	}

}
