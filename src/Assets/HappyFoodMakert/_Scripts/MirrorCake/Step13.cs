/*
 * Runs one mirror-cake step in which a spoon and a second sugar sprite slide in, the spoon becomes
 * draggable, and holding it cross-fades the spoon's contents into the bowl. Start sets the cake
 * and bowl images for the current mold, animates the props in and subscribes the drag callbacks.
 * The drag handlers show and hide a pulsing hint, while OnManualSpoonBegin and OnManualSpoonEnd
 * start and stop the repeating mix tick. Mix progress is held in the time field and is never
 * reset, so it adds up across separate holds until it reaches maxTime, which ends the step and
 * shows the Next button.
 */
using UnityEngine;
using DG.Tweening;

namespace MirrorCake
{
	public class Step13 : StepBaseMirrorCake {

		public GameObject bowl;
		public GameObject sugar;
		public GameObject sugar1;
		public GameObject sugarSpoon;
		public GameObject sugarInSpoon;
		public GameObject sugarInBowl;

		public GameObject hint;

		public GameObject cake;

		/// <summary>
		/// Seconds of mixing added up by mix. deltaTime is both the InvokeRepeating period and the
		/// amount added per tick, so progress follows real holding time, and maxTime = 5 needs
		/// about 50 ticks.
		/// </summary>
		float time;
		float deltaTime = 0.1f;
		float maxTime = 5;

		protected override void Start()
		{
			base.Start ();

			UIManager.instance.LockScreen(2.0f);
			// Both paths pick the sprite by gameInstance.mold indexed with cakeCounter, so the
			// cake and the bowl contents match the same mold. The cake comes from folder 10, while
			// the bowl uses this step's stepPath.
			cake.GetComponent <DynamicAsset>().url = gameInstance.modulePath + "10/" + gameInstance.mold[gameInstance.cakeCounter] + ".png";
			sugarInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "cream_1.png";
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			sugar1.transform.DOLocalMoveX (1.27f, enterTime);
			// Drag is enabled only after the spoon finishes sliding in, so it can't be grabbed
			// mid-animation. The finger hint then jumps from the spoon's origin to the bowl.
			sugarSpoon.transform.DOLocalMoveX(2.38f,enterTime).OnComplete(()=>{
				sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
				FingerScript.doJumpFinger(finger.transform,sugarSpoon.transform.TransformPoint(Vector3.zero),bowl.transform.position,1.4f);
			});
			sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
			sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
		}

		void Update () {
		
		}

		private void OnDragBeginAction(SpriteDrag spriteDrag)
		{
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			// The handlers switch on the GameObject name, so the spoon must be named exactly
			// "SugarSpoon" for this branch to run.
			switch(spriteDrag.gameObject.name)
			{
			case "SugarSpoon":
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));
				sugarInSpoon.SetActive(true);
				hint.SetActive(true);
				// SetLoops(-1) repeats the fade without end. It runs until OnDragEndAction calls
				// DOKill on the same renderer.
				hint.GetComponent<SpriteRenderer>().DOFade(0,0.5f).SetLoops(-1);
				FingerScript.HideFinger(finger);
				ExitScene (sugar1, Direction.Right);
				break;
			case "Cone":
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
			case "SugarSpoon":
				hint.SetActive(false);
				hint.GetComponent<SpriteRenderer>().DOKill();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Moves the spoon above and to the right of the bowl contents: half the spoon collider's
		/// width minus 0.3 to the right and 1 unit up. It then hands off to sugarInSpoonAction.
		/// </summary>
		private void sugarSpoonAction()
		{
			Sequence mySequence = DOTween.Sequence();
			
			mySequence.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x +sugarSpoon.GetComponent<BoxCollider2D>().size.x/2-0.3f,sugarInBowl.transform.position.y+1,0),1));
			mySequence.AppendCallback(()=>{
				sugarInSpoonAction(sugarSpoon);
			});
		}

		private void sugarInSpoonAction(GameObject pSugarSpoon)
		{
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"),1,0.5f);
			// The spoon contents drop to 0.5 above the bowl over half a second. Only after that do
			// the spoon and its contents hide and the filled bowl appear.
			sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x,sugarInBowl.transform.position.y+0.5f,0),0.5f).SetEase(Ease.Linear).OnComplete(()=>{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
				sugarSpoon.SetActive(false);
				ExitScene (sugar1, Direction.Right);
				sugarInSpoon.SetActive(false);
				sugarInBowl.SetActive(true);
				ShowNextButton();
			});
		}

		public void OnManualSpoonBegin()
		{
			Debug.Log("OnManualSpoonBegin");
			AudioManager.Instance.PlayMusic( AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"),1,true);
			// Ticks start at once (delay 0) and repeat every deltaTime while the spoon is held.
			// OnManualSpoonEnd cancels them but keeps time, so the next hold resumes from where
			// the last one stopped.
			InvokeRepeating("mix",0.0f,deltaTime);
		}

		public void OnManualSpoonEnd()
		{
			Debug.Log("OnManualSpoonEnd");
			AudioManager.Instance.StopMusicByPath( AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
			CancelInvoke("mix");

		}


		private void mix() {

			time += deltaTime;

			sugarInBowl.SetActive(true);
			sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
			// Zero-duration fades set alpha at once. Bowl alpha is time/maxTime and spoon alpha is
			// the rest; for example, after 20 ticks time is 2.0, giving 0.4 and 0.6.
			sugarInBowl.GetComponent<SpriteRenderer>().DOFade ( time/maxTime, 0.0f );
			sugarInSpoon.GetComponent<SpriteRenderer>().DOFade ( 1 - time/maxTime, 0.0f );

			// Because the check uses >=, rounding in the float sum shifts completion by at most a
			// tick. CancelInvoke here stops the repetition even while the spoon is still held.
			if (time>=maxTime)
			{
				CancelInvoke("mix");
				DisableDragAndCollider(sugarSpoon);
				ExitScene (sugarSpoon, Direction.Right);
				ShowNextButton();
				PlayOKParticles (cake.transform);
			}
		}

		protected override void OnNextButtonClick ()
		{
			GoStep (14);
		}

       }
}
