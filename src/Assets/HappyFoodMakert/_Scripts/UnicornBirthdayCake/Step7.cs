/*
 * Runs the stirring step. The spoon slides in and a finger hint jumps from it to a point above the
 * bowl. While OnManualSpoonBegin keeps mix repeating every deltaTime, the mixture image moves
 * through four stages based on total stirring time, and the last stage removes the spoon and shows
 * the next button. The time and nextStep fields persist across OnManualSpoonEnd, so stopping and
 * restarting the stir continues where it left off.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake
{
	public class Step7 :StepBaseUnicornBirthdayCake{
		public GameObject bowl;
		public GameObject spoon2;
		public GameObject mixtureInBowl;
		Vector3 spoonToPos;
		/// <summary>
		/// Total stirring seconds, raised by 0.1 on each mix tick and never reset, so the stage
		/// thresholds count stirring across every begin/end pair.
		/// </summary>
		float time;
		float deltaTime = 0.1f;
		/// <summary>
		/// Stage allowed to fire next; each stage runs only while this matches and then advances
		/// it, and 5 means all stages are done.
		/// </summary>
		int nextStep = 1;
		/// <summary>
		/// Flips on every tick but is applied only every third tick, so the mirrored direction
		/// alternates roughly every 0.3 s (tick 3 applies -1, tick 6 applies +1).
		/// </summary>
		int xSign = 1;

	 	protected override  void Start() {
			base.Start();
			// Finger hint target, offset from the bowl by 0.7 right and 1.75 up, at z 0.
			spoonToPos = new Vector3 (bowl.transform.position.x+0.7f, bowl.transform.position.y+1f+0.75f, 0);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));


			// Input is held for 2 s, covering the spoon's slide-in of enterTime before its drag
			// and collider are enabled.
			UIManager.instance.LockScreen(2f);
			spoon2.transform.DOLocalMoveX(2,enterTime).OnComplete(()=>{
					FingerScript.doJumpFinger(finger.transform, spoon2.transform.position, spoonToPos, 1.4f);
				EnableDragAndCollider(spoon2);
			});
			// Each of these drag handlers hides the finger hint once the player touches the spoon.
			spoon2.GetComponent<SpriteDrag>().OnEndDragAction+=OnDragEndAction;
			spoon2.GetComponent<SpriteDrag>().OnDragAction+=OnDragAction;
			spoon2.GetComponent<SpriteDrag>().OnBeginDragAction+=OnDragBeginAction;
		}


		void Update() {
		}

		public void OnManualSpoonBegin(){
			Debug.Log("OnManualSpoonBegin");
			spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "stick0.png";
			AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
			// Calls mix at once and then every 0.1 s until OnManualSpoonEnd cancels it; the mixing
			// loop plays as music so it can be stopped by its path.
			InvokeRepeating("mix",0,deltaTime);
		}
		public void OnManualSpoonEnd(){
			Debug.Log("OnManualSpoonEnd");
			spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "stick1.png";
			AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
			CancelInvoke("mix");
		}

		void OnDragBeginAction(SpriteDrag spriteDrag){
			FingerScript.HideFinger(finger);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit.mp3"));	
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));
			// The progress bar with its four stars appears when the spoon is first grabbed.
			transform.Find ("Progress").gameObject.SetActive(true);

			switch(spriteDrag.gameObject.name){
			case "Spoon1":
				break;
			case "Spoon2":
				break;
			default:
				break;
			}
		}

		protected override  void OnDragAction(SpriteDrag spriteDrag){
			FingerScript.HideFinger(finger);
			switch(spriteDrag.gameObject.name){
			case "Spoon1":
				break;
			case "Spoon2":
				break;
			default:
				break;
			}
		}

		void OnDragEndAction(SpriteDrag spriteDrag){
			FingerScript.HideFinger(finger);
			switch(spriteDrag.gameObject.name){
			case "Spoon1":
				break;
			case "Spoon2":
				break;
			default:
				break;
			}
		}

		void mix(){

			xSign = -xSign;
			time += deltaTime;
			Debug.Log("mix time: "+time);
			// The tick count is recovered as time/deltaTime, so the mirror lands on ticks 3, 6, 9
			// and so on, for the mixture and every sprite child of the bowl.
			if((int)(time/(deltaTime))%3==0){
				mixtureInBowl.transform.localScale = new Vector3(xSign,1,1);
				for(int i=0;i<bowl.transform.childCount;i++){
					GameObject child = bowl.transform.GetChild(i).gameObject;
					if ( child.GetComponent<SpriteRenderer> () != null) {
						child.transform.localScale = new Vector3(xSign,1,1);
					}
				}
			}

			// Stage is the number of whole 4 s blocks stirred: about 4 s gives stage 1, 8 s stage
			// 2, 12 s stage 3 and 16 s stage 4; from 20 s the default case does nothing.
			switch((int)(time/4)){
			case 1:
				if (nextStep == 1) {
					nextStep = 2;
					// Stage 1 hides the bowl's separate ingredient sprites and replaces them with
					// the mixture at mix0.
					for(int i=0;i<bowl.transform.childCount;i++){
						GameObject child = bowl.transform.GetChild(i).gameObject;
						if ( child.GetComponent<SpriteRenderer> () != null) {
							child.GetComponent<SpriteRenderer>().enabled = false;
						}
					}

					mixtureInBowl.SetActive (true);
					mixtureInBowl.GetComponent<SpriteRenderer> ().enabled = true;
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix0.png";
					transform.Find ("Progress/Star1").gameObject.SetActive(true);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
				}
				break;
			case 2:
				if (nextStep == 2) {
					nextStep = 3;
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix1.png";
					transform.Find ("Progress/Star2").gameObject.SetActive(true);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its even.mp3"));
				}
				break;
			case 3:
				if (nextStep == 3) {
					nextStep = 4;
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix2.png";
					transform.Find ("Progress/Star3").gameObject.SetActive(true);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
				}
				break;
			case 4:
				// The final stage stops the mixing sound, removes the spoon and shows the next
				// button, and setting nextStep to 5 keeps any later tick from firing a stage
				// again.
				if (nextStep == 4) {
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix2.png";
					transform.Find ("Progress/Star4").gameObject.SetActive(true);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
					ShowNextButton();
					// The progress bar hides one second after the last star appears.
					ScheduleManager.Schedule(()=>{transform.Find ("Progress").gameObject.SetActive(false);},delay:1f);

					DisableDragAndCollider(spoon2);
					ExitScene(spoon2,Direction.Right);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
					AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
					nextStep = 5;
				}
				break;
			default:
				break;
			}
		}

		protected override void OnNextButtonClick() {
			GoStep(8,true);
		}

		void spooning2(){
			spoon2.GetComponent<EllipseLinearAction>().enabled = true;
			Sequence action = DOTween.Sequence();
			action.AppendInterval(17);
			action.AppendCallback(()=>{
				spoon2.GetComponent<EllipseLinearAction>().enabled = false;
				AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
				spoon2.GetComponent<DynamicAsset>().url = "pie/1-4/blende2.png";
				spoon2.transform.DOBlendableMoveBy(new Vector3(8,0,0),1);
			});
			mix();
		}
	}
}
