/*
 * Pours sugar from a box into three pots, one pot per tap. The box waits beside the current pot; a
 * tap disables it and runs a timed tilt-and-pour sequence. The sequence then moves the box to the
 * next pot or, after the third pour, sends it away and shows the next button.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake
{
	public class Step9 :StepBaseUnicornBirthdayCake{
		public GameObject box;
		public GameObject[] sugarInPots;
		public GameObject pourFlour;

		/// <summary>
		/// Index of the pot being filled. The sequence callbacks read it when they run, and only
		/// the last callback increments it, so a whole pour targets one pot.
		/// </summary>
		int counter = 0;
		protected override  void Start() {
			base.Start();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			box.transform.DOLocalMoveX(sugarInPots[counter].transform.position.x+1, enterTime).OnComplete(()=>{
				EnableTouchAndCollider(box);
			});
		}


		void Update() {
		}

		public void OnClickSingle(GameObject go){
			Debug.Log ("OnClickSingle: "+go.name);
			switch(go.name){
			case "box":
				FingerScript.HideFinger (finger);
				DisableTouchAndCollider (go);
				SugarBoxAction (go);
				// Locks the screen for the 3.5 s sequence (0.5 s tilt, 2 s pour, 0.5 s wait, 0.5 s
				// tilt back); the final callback unlocks it.
				UIManager.instance.LockScreen();
				break;
			default:
				break;
			}
		}

		protected override void OnBeginDragAction(SpriteDrag drag){
		}
		protected override void OnEndDragAction(SpriteDrag drag){
		}

		void SugarBoxAction(GameObject go){
			int index = int.Parse (gameInstance.mixColorIndex[gameInstance.cakeCounter]);

			// The pot's sugar starts invisible and fades in to full over the 2 s the particles
			// run.
			sugarInPots [counter].GetComponent<SpriteRenderer> ().DOFade (0, 0);
			Sequence action = DOTween.Sequence ();
			action.Append (go.transform.DORotate(new Vector3(0,0,45),0.5f).OnComplete(()=>{
				pourFlour.GetComponent<Particle2DSystem>().Play();
				sugarInPots[counter].GetComponent<SpriteRenderer>().DOFade(1,2);
				sugarInPots[counter].GetComponent<SpriteRenderer>().enabled = true;
			}));
			action.AppendInterval (2f);
			action.AppendCallback (() => {
				pourFlour.GetComponent<Particle2DSystem>().Stop();
			});
			action.AppendInterval (0.5f);
			action.Append(go.transform.DORotate(new Vector3(0,0,0),0.5f));
			action.AppendCallback (() => {
				
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
				switch(counter){
				case 0:
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
					break;
				case 1:
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3"));
					break;
				case 2:
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
					break;
				}
				// Rotation is set exactly back to zero before the box moves on or leaves.
				go.transform.rotation = Quaternion.Euler(Vector3.zero);
				counter ++;
				if (counter >= 3) {
					ExitScene (go, Direction.Right);
					ShowNextButton ();
				} else {
					go.transform.DOMoveX (sugarInPots [counter].transform.position.x + 1, enterTime).OnComplete (() => {
						EnableTouchAndCollider (go);
					});
				}
				UIManager.instance.UnlockScreen();
			});

		}

		protected override void OnNextButtonClick() {
			GoStep(10,true);
		}
	}
}
