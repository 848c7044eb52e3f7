/*
 * Pours water from a box into a bowl. Comeout slides the box in and makes it tappable, and a tap
 * runs pouringMilk. pouringMilk repeats DropMilk during a 3-second pour that raises the bowl's
 * alpha in 50 steps. The times counter is shared by DropMilk and ResetOriData, and ResetOriData
 * also writes the _Rect vector of the bowl sprite's material for a count of zero.
 */
using UnityEngine;
using DG.Tweening;

namespace MirrorCake
{
	public class Step15 : StepBaseMirrorCake {
		
		
		public GameObject bowl;
		public GameObject milkBox;
		public GameObject milkInBox;
		public GameObject milkInBowl;

		/// <summary>
		/// Pour progress counter. DropMilk stops at maxTimes = 50, and at 0.06 s per tick that
		/// takes about 3 s, which matches the pour interval in pouringMilk.
		/// </summary>
		int times = 0;

		const int maxTimes = 50;

		

		protected override void Start()
		{
			base.Start ();
			// Alpha is zeroed before the object is activated, so the bowl starts out looking
			// empty.
			milkInBowl.GetComponent<SpriteRenderer> ().DOFade (0.0f, 0.0f).OnComplete (() => {
				milkInBowl.SetActive(true);
			});
		}

		protected override void Comeout()
		{
			UIManager.instance.LockScreen (2.0f);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Slowly pour 300-milliliter water into the bowl.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			// Touch and the finger hint are turned on only once the box finishes sliding in.
			milkBox.transform.DOLocalMoveX(bowl.transform.position.x + 1.00f,enterTime).OnComplete(()=>{
				EnableTouchAndCollider (milkBox);

				FingerScript.doUpdownFinger(finger.transform,milkBox.transform.TransformPoint(Vector3.zero));
			});
		}

		protected override void ResetOriData (GameObject go)
		{
			base.ResetOriData (go);
			times = 0;
			// With times at 0 the last component is -1.055. The formula adds 0.0422 per count, so
			// a count of 50 would give 1.055.
			Vector4 vec4 = new Vector4(-1.82f,-1.055f,3.64f, -1.055f + 0.0422f*times);
			Debug.Log("vec4.w: " + vec4.w);
			milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect",vec4);
		}

		void Update () {
		
		}
		
		public void OnClickSingle(GameObject go)
		{
			switch (go.name)
			{
			// Only an object named "WaterBox" starts the pour. Its touch is then disabled, so a
			// second tap can't start another pour.
			case "WaterBox":
				pouringMilk();
				DisableTouchAndCollider (go);
				FingerScript.HideFinger(finger);
				break;
			default:
				break;
			}
			
		}
		
		private void DropMilk () {

			times ++;

			Vector4 vec4 = new Vector4(-1.82f,-1.055f,3.64f, -1.055f + 0.0422f*times);
			Debug.Log("vec4.w: " + vec4.w);
			// The zero-duration fade sets alpha to times/50; for example, it is 0.5 after 25
			// ticks.
			milkInBowl.GetComponent<SpriteRenderer>().DOFade (times*1.0f/maxTimes, 0.0f);

			if (times >= maxTimes) 
			{
				CancelInvoke ("DropMilk");
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
			} 
		}
		
		private void pouringMilk() {
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
			Sequence mySequence = DOTween.Sequence();
			mySequence.AppendCallback(()=>{
				milkBox.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "water1.png";
				milkInBox .SetActive(true);
				milkInBox.GetComponent<TextureSwitch>().Play();
				// Ticks start at once and DropMilk cancels them itself at the 50th tick. The fill
				// is therefore complete at about the time the 3-second interval ends.
				InvokeRepeating ("DropMilk", 0, 0.06f);
			});
			mySequence.AppendInterval(3);
			mySequence.AppendCallback(()=>{
				milkInBox.GetComponent<TextureSwitch>().Stop ();
				milkBox.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "water0.png";
				ExitScene (milkBox, Direction.Right);
				milkInBox .SetActive(false);
				ShowNextButton ();
			});
			
		}
		
		protected override void OnNextButtonClick ()
		{
			GoStep (16);
		}

	}
}
