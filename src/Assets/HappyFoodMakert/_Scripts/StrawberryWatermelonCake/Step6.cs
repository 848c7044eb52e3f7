/*
 * Runs the sugar step. A box slides beside the first of two pots, and each tap tilts it, pours
 * sugar particles while that pot's sugar fades in, tilts it back and moves it to the next pot.
 * counter picks the pot and is raised only at the end of the sequence, so every callback in one
 * pour targets the same pot. After the second pot the box leaves, and the next button goes to step
 * 7.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake{
	public class Step6 : StepBaseStrawberryWatermelonCake {
		public GameObject box;
		public GameObject[] sugarInPots;
		public GameObject pourFlour;

		private int counter;

		protected override void Start ()
		{
			base.Start ();

			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Tools slide in and out.mp3"), 1, 0, true);

			box.transform.DOLocalMoveX (sugarInPots [counter].transform.position.x + 1f, enterTime).OnComplete (() => {
				EnableTouchAndCollider(box);
			});
		}

		private void Update()
        {
        }

		public void OnClickSingle(GameObject go){
			Debug.Log("OnClickSingle: " + go.name);
			switch (go.name) {
			
			// The screen stays locked for the whole pour and is unlocked by the sequence's last
			// callback.
			case "box":
				FingerScript.HideFinger (finger);
				DisableTouchAndCollider (go);
				SugarBoxAction (go);
				UIManager.instance.LockScreen ();
				break;
			default:
				break;
			}
		}

		protected override void OnBeginDragAction (SpriteDrag drag)
		{
		}

		protected override void OnEndDragAction (SpriteDrag drag)
		{
		}

		/// <summary>
		/// Timeline of one pour: a 0.5-second tilt, 2 seconds of pouring, a 0.5-second pause and a
		/// 0.5-second tilt back, about 3.5 seconds in all.
		/// </summary>
		void SugarBoxAction(GameObject go)
		{
			// The mixColorIndex entry at cakeCounter must be numeric text. Otherwise int.Parse
			// throws here, before the pour starts or the screen locks.
			int idx = int.Parse(gameInstance.mixColorIndex [gameInstance.cakeCounter]);
			// The pot's sugar is made transparent at once so it can fade in while the box pours.
			sugarInPots [counter].GetComponent<SpriteRenderer> ().DOFade (0f, 0f);
			Sequence mySequence = DOTween.Sequence ();
			mySequence.Append (go.transform.DORotate (new Vector3 (0f, 0f, 45f), 0.5f).OnComplete (() => {
				pourFlour.GetComponent<Particle2DSystem>().Play ();
				sugarInPots [counter].GetComponent<SpriteRenderer> ().DOFade (1f, 2f);
				sugarInPots [counter].GetComponent<SpriteRenderer> ().enabled = true;
			}));
			mySequence.AppendInterval (2f);
			mySequence.AppendCallback (()=>{
				pourFlour.GetComponent<Particle2DSystem>().Stop (false);
			});
			mySequence.AppendInterval(0.5f);
			mySequence.Append (go.transform.DORotate (new Vector3 (0, 0f, 0f), 0.5f));
			mySequence.AppendCallback (() => {
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Pouring sauce.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Nice.mp3"));
				go.transform.rotation = Quaternion.Euler(Vector3.zero);
				// This is the only place counter is raised, after the pot's fade has been started.
				counter++;
				if (counter >= 2) {
					ExitScene (go, Direction.Right);
					ShowNextButton ();
				} else {
					go.transform.DOMoveX (sugarInPots[counter].transform.position.x + 1f, enterTime).OnComplete(()=>{
						EnableTouchAndCollider(go);
					});
				}
				UIManager.instance.UnlockScreen ();
			});
		}

		protected override void OnNextButtonClick ()
		{
			GoStep (7);
		}
	}
}
