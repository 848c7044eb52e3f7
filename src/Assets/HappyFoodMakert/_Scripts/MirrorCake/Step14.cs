/*
 * Drives a step in which a griddle and a bag slide in, the bag is dragged and tipped over the
 * griddle to pour, and the griddle is then tapped to shake its contents into the bowl. Start
 * chains the entry animations and subscribes the bag's drag callbacks. The drag-end handler runs
 * SugarBoxAction, whose last callback turns griddle touch back on. A griddle tap then runs
 * griddleAction, which schedules GriddleActionEnd five seconds later to move the griddle off
 * screen and show the Next button. The screen lock taken in Start is released when the griddle
 * arrives and again when pouring finishes.
 */
using UnityEngine;
using DG.Tweening;

namespace MirrorCake
{
	public class Step14 : StepBaseMirrorCake {
		public GameObject griddle;
		public GameObject flourBag;
		public GameObject bowl;
		public GameObject flourInBowl;
		public GameObject flourInGriddle;
		public GameObject flourOutGriddle;
		public GameObject pourFlour;

		protected override void Start()
		{
			base.Start ();

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Now, sieve 500-gram icing sugar.mp3"));
			UIManager.instance.LockScreen(-1);       
			// Griddle touch stays off until pouring completes, so the shake step can't start
			// before the griddle holds anything.
			DisableTouchAndCollider(griddle);
			griddle.transform.DOMoveX(bowl.transform.position.x + 0.35f,enterTime).OnComplete(()=>{
				// The bag starts moving only after the griddle is in place. It becomes draggable
				// once its own 3-unit slide to the left ends.
				flourBag.transform.DOBlendableMoveBy(new Vector3(-3,0,0),enterTime).OnComplete(()=>{
					EnableDragAndCollider(flourBag);
					FingerScript.doJumpFinger(finger.transform,flourBag.transform.TransformPoint(Vector3.zero),griddle.transform.position,1.4f);
				});
				UIManager.instance.UnlockScreen();
			});
			flourBag.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			flourBag.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
			}   

		void Update () {
		
		}

		public void OnClickSingle(GameObject go)
		{
			switch (go.name)
			{
			case "Griddle":
				griddleAction();
				DisableTouchAndCollider(griddle);
				FingerScript.HideFinger(finger);
				break;
			default:
				break;
			}
			
		}

		private void OnDragBeginAction(SpriteDrag spriteDrag)
		{
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch(spriteDrag.gameObject.name)
			{
			// Matches on the name "sugar", so the dragged bag must carry that name for the finger
			// to hide and the pour to start.
			case "sugar":
				FingerScript.HideFinger(finger);
				break;
			default:
				break;
			}
		}
		
		private void OnDragEndAction(SpriteDrag spriteDrag)
		{
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch(spriteDrag.gameObject.name)
			{
			case "sugar":
				SugarBoxAction(spriteDrag.gameObject);
				// Drag is turned off right after the pour starts, so a second drop can't start the
				// sequence again.
				DisableDragAndCollider(spriteDrag.gameObject);
				break;
			default:
				break;
			}
		}

		private void SugarBoxAction(GameObject go ){
			// Alpha is zeroed first so the fade-in after tipping starts from empty.
			flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0,0);
			Sequence mySequence = DOTween.Sequence();

			// Sequence timing: 0.5 s move to 1 right and 2 above the griddle, 0.5 s tilt to 90
			// degrees, 2 s pour, 0.5 s pause, then 0.5 s tilt back. That is about 4 s in all
			// before the final callback.
			mySequence.Append(go.transform.DOMove (new Vector3(griddle.transform.position.x + 1,griddle.transform.position.y + 2,0), 0.5f));
			mySequence.Append(go.transform.DORotate (new Vector3(0,0,90), 0.5f).OnComplete(()=>{
				pourFlour.GetComponent<Particle2DSystem>().Play();
				flourInGriddle.GetComponent<SpriteRenderer>().DOFade(1,2);
				flourInGriddle.GetComponent<SpriteRenderer>().enabled = true;
			}));
			mySequence.AppendInterval(2);
			mySequence.AppendCallback(()=>{
				pourFlour.GetComponent<Particle2DSystem>().Stop();
			});
			mySequence.AppendInterval(0.5f);
			mySequence.Append(go.transform.DORotate (new Vector3(0,0,0), 0.5f));
			mySequence.AppendCallback(()=>{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
				// Rotation is set to exactly zero before ExitScene moves the bag away.
				go.transform.rotation = Quaternion.Euler(Vector3.zero);
				ExitScene(go,Direction.Right);
				SetMenuItem (MenuUI.Ingredient.icing_sugar_5g);
				EnableTouchAndCollider(griddle);
				UIManager.instance.UnlockScreen();
			});			
		}

		private void GriddleActionEnd(){
			// Stops the griddle motion component turned on in griddleAction and clears the griddle
			// contents, since the bowl copy has faded to full by now.
			griddle.GetComponent<EllipseLinearAction>().enabled = false;
			flourInGriddle.GetComponent<SpriteRenderer>().color  = new Color(1,1,1,0);
			flourOutGriddle.SetActive (false);
			// Next appears only after the griddle has slid to x = 10, one second later.
			griddle.transform.DOMoveX (10,1).OnComplete(()=>{
				ShowNextButton();
			});
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
		}
		
		private void griddleAction () {
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"));
			griddle.GetComponent <EllipseLinearAction>().enabled = true;
			griddle.transform.Find ("ShakeFlour").GetComponent<Particle2DSystem> ().Play ();
			// All three timed parts use 5 s. The griddle contents fade to half, the bowl contents
			// fade from 0 to 1 and then stop the shake particles, and GriddleActionEnd is invoked
			// at the same moment.
			flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f,5);
			flourInBowl.SetActive (true);
			// Alpha is set to 0 after activating, so the bowl contents fade in from nothing
			// instead of first appearing at their current opacity.
			flourInBowl.GetComponent<SpriteRenderer> ().color = new Color (1,1,1,0);
			flourInBowl.GetComponent<SpriteRenderer>().DOFade(1,5).OnComplete(()=>{
				griddle.transform.Find ("ShakeFlour").GetComponent<Particle2DSystem> ().Stop ();
			});
			flourOutGriddle.SetActive (true);
			Invoke("GriddleActionEnd", 5);
		}

		protected override void OnNextButtonClick ()
		{
			GoStep (15);
		}
	}
}
