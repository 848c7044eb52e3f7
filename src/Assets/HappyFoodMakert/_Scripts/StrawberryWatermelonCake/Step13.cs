/*
 * Runs the cake-assembly step: first the mold is dragged, then the mixture. Only the mold is
 * draggable at first, and dropping it sends it out the bottom and enables the "MixInMold" object
 * with a new finger hint. Dropping the mixture anywhere tweens it to a fixed spot above the cake,
 * marks the watermelon1kg menu ingredient, shows the next button and moves the mold out to the
 * right. The handlers dispatch by GameObject name, so the objects must be named "Mold" and
 * "MixInMold". The next button leads to step 14.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StrawberryWatermelonCake
{
    public class Step13 : StepBaseStrawberryWatermelonCake
    {
        public GameObject mold;
        public GameObject mix;

        public GameObject plate;
        public GameObject cake;

        protected override void Start()
        {
            base.Start();
            string beforePath = gameInstance.modulePath + "6_9/cake";
            string afterPath = ".png";


            // Both objects get drag handlers now, but only the mold is enabled, which enforces the
            // mold-then-mixture order.
            AddDragActions(mold);
            AddDragActions(mix);

            EnableDragAndCollider(mold);

            FingerScript.doJumpFinger(finger.transform, mold.transform.position, cake.transform.position + new Vector3(0, 1, 0), 1.4f);
        }

        private void Update()
        {
        }

        /// <summary>
        /// Left empty without calling base, so nothing extra runs when a drag is about to start.
        /// </summary>
        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
        }
        
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            switch (drag.gameObject.name)
            {
                case "Mold":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit.mp3"), 1f, 0.0f);
                    break;
                case "MixInMold":
                    // Sorting order 101 draws the mixture in front of sprites with lower orders
                    // while it is carried.
                    drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 101;
                    break;
                default:
                    break;
            }
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
        }

		protected override void OnEndDragAction(SpriteDrag drag)
		{
            // The finger hint is hidden on every drop, and the mold case starts a new one.
            FingerScript.HideFinger(finger);
            switch (drag.gameObject.name)
            {
                case "Mold":
                    ExitScene(mold, Direction.Bottom);
                    EnableDragAndCollider(mix);

                    FingerScript.doJumpFinger(finger.transform, mix.transform.position, plate.transform.position, 1.4f);
                    break;

                case "MixInMold":
                    // The release point does not matter: the mixture always tweens over 1 second
                    // to 0.75 above the cake's position.
                    mix.transform.DOMove(cake.transform.position + new Vector3(0, 0.75f, 0), 1).OnComplete(() =>
                    {
                        // Scale is reset to 1 only after arrival, undoing any scaling applied
                        // while the mixture was dragged.
                        mix.transform.localScale = Vector3.one;
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"), 1f, 0.0f);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"), 1f, 0.0f);
                        SetMenuItem(MenuUI.Ingredient.watermelon1kg);
                        ShowNextButton();
                        ExitScene(mold, Direction.Right);
                    });
                    break;
                default:
                    break;
            }
        }
		
		protected override void OnNextButtonClick()
        {
            GoStep(14, true, true);
        }
    }
}
