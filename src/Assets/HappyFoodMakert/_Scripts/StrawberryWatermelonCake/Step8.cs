/*
 * Handles unmolding the baked cake by drag. The player first drags the mold, which leaves the
 * scene downward and unlocks the cake inside it. Dragging that cake then moves it onto the cake
 * marker with a plate sprite and shows the next button. A finger hint shows each drag from source
 * to target and is hidden when any drag ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace StrawberryWatermelonCake
{
	public class Step8 : StepBaseStrawberryWatermelonCake
	{
		public GameObject mold;
		public GameObject mix;
		public GameObject plate;
		public GameObject cake;

		protected override void Start()
		{
			base.Start();

			var head = gameInstance.modulePath + "6_9/cake";
			var tail = ".png";

			AddDragActions(mold);
			AddDragActions(mix);
			// Only the mold starts draggable; mix gets drag callbacks now but is enabled only
			// after the mold drag ends.
			EnableDragAndCollider(mold);
			FingerScript.doJumpFinger(finger.transform, mold.transform.position, cake.transform.position + new Vector3(0, 1, 0), 1.4f);
		}

		void Update()
		{

		}

		protected override void OnPrevBeginDragAction(SpriteDrag drag)
		{

		}

		protected override void OnBeginDragAction(SpriteDrag drag)
		{
			switch (drag.gameObject.name)
			{

				case "Mold":
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit.mp3"));
					break;
				case "MixInMold":
					// Raises the dragged cake's sprite to sorting order 101 while it is being
					// dragged.
					drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 101;
					break;
				default: break;
			}
		}

		protected override void OnDragAction(SpriteDrag drag)
		{

		}

		protected override void OnEndDragAction(SpriteDrag drag)
		{
			FingerScript.HideFinger(finger);

			// Matched by scene object name, so the object in the mix field must be named MixInMold
			// for its case to run.
			switch (drag.gameObject.name)
			{

				case "Mold":
					// Ending the mold drag anywhere counts as done, because no drop target is
					// checked.
					ExitScene(mold, StepBase.Direction.Bottom);

					EnableDragAndCollider(mix);
					FingerScript.doJumpFinger(finger.transform, mix.transform.position, plate.transform.position, 1.4f);

					break;
				case "MixInMold":
					// Swaps in a plate sprite path and, wherever the cake was dropped, moves it to
					// the cake marker over one second.
					mix.GetComponent<DynamicAsset>().url = "cake2/5_8/plate1_cake.png";
					mix.transform.DOMove(cake.transform.position + new Vector3(0, 0, 0), 1).OnComplete(delegate () {
						mix.transform.localScale = Vector3.one;
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"));
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
						ShowNextButton();
					});
					break;
				default: break;
			}
		}

		protected override void OnNextButtonClick()
		{
			GoStep(9);
		}
	}
}
