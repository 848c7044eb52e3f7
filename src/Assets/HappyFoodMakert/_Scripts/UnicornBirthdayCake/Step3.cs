/*
 * Runs the flour step of the cake: a scoop is dragged to pour flour onto the griddle, then the
 * griddle is tapped to shake the flour into the bowl. Start slides the tools in and wires the
 * scoop's drag events. Releasing the scoop moves and tips it over the griddle, then swaps the
 * visible flour from scoop to griddle and enables griddle touch. Tapping the griddle starts a
 * five-second shake and fade, and a timed Invoke of GriddleActionEnd then slides the griddle away
 * and reveals the next button.
 */
using UnityEngine;
using DG.Tweening;

namespace UnicornBirthdayCake{
	public class Step3 : StepBaseUnicornBirthdayCake {

		public GameObject griddle;
		public GameObject flourBag;
		public GameObject scoop;
		public GameObject flourInScoop;
		public GameObject bowl;
		public GameObject flourInBowl;
		public GameObject flourInGriddle;
		public GameObject flourOutGriddle;
		
		static TweenCallback tw;	
		
		// Use this for initialization
		protected override void Start () {
			base.Start();
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Slowly pour 500-milliliter flour.mp3"));
			// The screen stays locked until the griddle finishes its entrance move, where the
			// unlock runs.
			UIManager.instance.LockScreen();
			
			DisableTouchAndCollider(griddle);
			
			// The griddle stops 0.35 units right of the bowl's x. The flour bag and scoop only
			// start entering once it arrives.
			griddle.transform.DOMoveX(bowl.transform.position.x + 0.35f, enterTime).OnComplete(()=>
			{
				flourBag.transform.DOLocalMoveX(2f, enterTime);
				scoop.transform.DOLocalMoveX(3f, enterTime).OnComplete(()=>
				{
					// The scoop becomes draggable only after its own slide-in completes, and the
					// hint finger then points from the scoop to the griddle.
					EnableDragAndCollider(scoop);
					FingerScript.doJumpFinger(finger.transform,scoop.transform.TransformPoint(Vector3.zero),griddle.transform.position,1.4f);
				});
				UIManager.instance.UnlockScreen();
			});
			
			// The handlers match on the object name "Scoop", so renaming the scene object silently
			// disables the pour.
			scoop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			scoop.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
			
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		
		/// <summary>
		/// Only "Griddle" is handled. Griddle touch is enabled only once the pour has finished, so
		/// a tap can't start the shake early.
		/// </summary>
		public void OnClickSingle(GameObject go){
			switch(go.name)
			{
			case "Griddle":
				griddleAction();
				DisableTouchAndCollider(griddle);
				FingerScript.HideFinger(finger);
				break;
			}
		}
		
		private void OnDragBeginAction(SpriteDrag spriteDrag)
		{
			Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
			switch(spriteDrag.gameObject.name)
			{
			case "Scoop":
				// The flour sprite in the scoop appears when the drag starts, not on release.
				flourInScoop.SetActive(true);
				
				break;
			}
		}
		
		private void OnDragEndAction(SpriteDrag spriteDrag)
		{
			
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch(spriteDrag.gameObject.name)
			{
			case "Scoop":
				scoopAction();
				// The drop position is never checked: any release starts the pour. Disabling the
				// drag afterwards keeps it to a single pour.
				DisableDragAndCollider(spriteDrag.gameObject);
				FingerScript.HideFinger(finger);
				break;
			}
		}
		
		void scoopAction(){
			Sequence s = DOTween.Sequence();
			// The target is half the scoop collider's width minus 0.3 right of the griddle, and
			// one unit above it. For example, a collider 1.0 wide gives griddle.x + 0.2 and
			// griddle.y + 1.
			s.Append(scoop.transform.DOMove(new Vector3(griddle.transform.position.x + scoop.GetComponent<BoxCollider2D>().size.x/2 - 0.3f, griddle.transform.position.y + 1, 0), 1));
			s.Append(scoop.transform.DORotate(new Vector3(0,0,45), 1).OnComplete(()=>{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon.mp3"));
			}));
			// Runs only after the 45-degree tilt completes, so the flour swap happens with the
			// scoop already tipped.
			s.AppendCallback(()=>{
				flourInScoopAction(scoop);
			});
		}
		
		void flourInScoopAction(GameObject pScoop)
		{
			Debug.Log("flourInScoopAction");
			
			flourBag.transform.DOBlendableMoveBy(new Vector3(3,0,0),1).OnComplete(()=>{
				// The griddle becomes tappable only when the bag has finished sliding 3 units
				// away.
				EnableTouchAndCollider(griddle);
   			    FingerScript.doUpdownFinger(finger.transform,griddle.transform.TransformPoint(Vector3.zero));
			});
			
			scoop.transform.DOBlendableMoveBy(new Vector3(8,0,0),1);
			
			// Pouring is a visibility swap: the scoop's flour hides and the griddle's flour shows.
			flourInScoop.SetActive(false);
			flourInGriddle.SetActive(true);
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
		}
		
		void GriddleActionEnd()
		{
			griddle.GetComponent<EllipseLinearAction>().enabled = false;
			
			// The griddle flour is hidden by zero alpha rather than deactivation, overriding the
			// half-alpha fade.
			flourInGriddle.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
			flourOutGriddle.SetActive(false);
			
			// The menu item and next button wait for the griddle to finish leaving the screen.
			griddle.transform.DOMoveX(10f,1f).OnComplete(()=>{
					SetMenuItem(MenuUI.Ingredient.flour1kg);
					ShowNextButton();
			});
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
		}
		
		void griddleAction(){			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"));
			
			// EllipseLinearAction drives the shaking motion. It stays on until GriddleActionEnd
			// turns it off.
			griddle.GetComponent<EllipseLinearAction>().enabled = true;
			
			griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Play();
			
			flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f, 5f);
			flourInBowl.SetActive(true);
			flourInBowl.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
			// Both fades last 5 seconds. The particles stop when the bowl flour is fully opaque.
			flourInBowl.GetComponent<SpriteRenderer>().DOFade(1f, 5f).OnComplete(()=>{
				griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Stop(false);
			});
			
			flourOutGriddle.SetActive(true);
			// String-based Invoke: renaming GriddleActionEnd breaks this without a compile error.
			// The 5-second delay matches the fades above.
			Invoke("GriddleActionEnd", 5f);
}
		
		protected override void OnNextButtonClick() {
			// Jumps ahead to step 5.
			GoStep(5, true, true);
		}
}
}
