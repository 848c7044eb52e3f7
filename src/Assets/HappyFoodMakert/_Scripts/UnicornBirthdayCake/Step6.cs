/*
 * Runs the sprinkles step: a box slides in, and a single tap tilts it, pours with particles while
 * the sprinkles fade into the pot, then sends the box away. The screen is locked from the tap
 * until the tween sequence's final callback, which also records the ingredient and shows the next
 * button.
 */
using UnityEngine;
using DG.Tweening;

namespace UnicornBirthdayCake{
	public class Step6 : StepBaseUnicornBirthdayCake {

		public GameObject box;
		public GameObject sugarInPot;
		public GameObject pourFlour;
		
		protected override void Start () {
			base.Start();
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's add 100-gram rainbow sprinkles to the cake mixture!"));
			
			box.transform.DOLocalMoveX(2f, enterTime).OnComplete(()=>{
				EnableTouchAndCollider(box);
			});
		}
		
 
		void Update () {
		}
		
		public void OnClickSingle(GameObject go){
			Debug.Log("OnClickSingle: " +  go.name);
			switch(go.name)
			{
			// Matches the lowercase name "box", so the scene object's name must match exactly.
			case "box":
				FingerScript.HideFinger(finger);
				DisableTouchAndCollider(go);
				SugarBoxAction(go);
				// Input stays locked until the last callback of SugarBoxAction unlocks it.
				UIManager.instance.LockScreen();
				break;
			}
		}
		
		/// <summary>
		/// Dragging has no effect in this step, since both drag overrides are empty.
		/// </summary>
		protected override void OnBeginDragAction(SpriteDrag drag)
		{
		}
		
		protected override void OnEndDragAction(SpriteDrag drag)
		{
		}
		
		void SugarBoxAction(GameObject go){
			// int.Parse throws if the entry at cakeCounter is not an integer string.
			int index = int.Parse(gameInstance.mixColorIndex[gameInstance.cakeCounter]);
			
			// A zero-duration fade makes the sprinkles invisible before the pour begins.
			sugarInPot.GetComponent<SpriteRenderer>().DOFade(0f,0f);
			Sequence s = DOTween.Sequence();
			// Timeline: a 0.5 s tilt, then particles start and the sprinkles fade in over 2 s.
			// Those 2 s overlap the 2 s interval, so the particles stop at 2.5 s, followed by a
			// 0.5 s pause and a 0.5 s return tilt, ending at 3.5 s.
			s.Append(go.transform.DORotate(new Vector3(0,0,45),0.5f).OnComplete(()=>{
				pourFlour.GetComponent<Particle2DSystem>().Play();
				
				sugarInPot.GetComponent<SpriteRenderer>().DOFade(1f,2f);
				sugarInPot.GetComponent<SpriteRenderer>().enabled = true;
			}));
			s.AppendInterval(2f);
			s.AppendCallback(()=>{
				pourFlour.GetComponent<Particle2DSystem>().Stop();
			});
			
			s.AppendInterval(0.5f);
			s.Append(go.transform.DORotate(new Vector3(0,0,0),0.5f));
			// The final step, and the only place the screen is unlocked. Removing it leaves input
			// locked.
			s.AppendCallback(()=>{
				
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));	
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"));	
				go.transform.rotation = Quaternion.Euler(Vector3.zero);
				ExitScene(go, Direction.Right);
				
				SetMenuItem(MenuUI.Ingredient.rainbow_sprinkles100g);
				
				ShowNextButton();
				UIManager.instance.UnlockScreen();
			});
		}
		
		protected override void OnNextButtonClick() {
			// Continues to step 7.
			GoStep(7, true, true);
		}
}
}
