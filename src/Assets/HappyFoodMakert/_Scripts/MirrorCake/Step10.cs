/*
 * Drives a drag step in which the mold is dragged away first and then the filled mix is dragged
 * onto the plate. Start points the sprite URLs at images named after the currently selected mold
 * (gameInstance.mold indexed by cakeCounter), registers drag handling on both objects and lets
 * only the mold be dragged, with a finger hint. Ending the mold drag sends it off-screen and
 * unlocks the mix. Picking up the mix swaps its sprite, and dropping it tweens it onto the plate
 * and shows the next button, which leads to step 11.
 */
using DG.Tweening;
using UnityEngine;

namespace MirrorCake
{
    public class Step10 : StepBaseMirrorCake
    {
        public GameObject mold;
        public GameObject mix;
        public GameObject plate;

        protected override void Start()
        {
            base.Start();

            // Each URL is modulePath + stepPath + the mold's name + a suffix; the mold's back and
            // front layers use the "_down" and "_up" images.
            mold.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_down.png";

            mold.transform.Find("Front").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_up.png";
            mix.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter_1.png";
            AddDragActions(mold);
            AddDragActions(mix);

            // The mix stays undraggable until the mold drag has ended.
            EnableDragAndCollider(mold);
            FingerScript.doJumpFinger(this.finger.transform, mold.transform.position, plate.transform.position + new Vector3(0, 1, 0), 1.4f);
        }

        // Update is called once per frame
        void Update()
        {

        }
        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            // Cases match GameObject names, so renaming "Mold" or "MixInMold" in the scene
            // silences its branch.
            switch (drag.gameObject.name)
            {
                case "Mold":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit.mp3"));
                    break;
                case "MixInMold":
                    {
                        // stepPath keeps the value "10/" after this, so URLs built later in this
                        // step come from the "10/" folder.
                        this.stepPath = "10/";
                        this.mix.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + ".png";
                        // Raises the mix to sorting order 101 so it draws above the other sprites
                        // while it is carried.
                        drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 101;
                    }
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

            FingerScript.HideFinger(this.finger);
            switch (drag.gameObject.name)
            {
                case "Mold":
                    {
                        // The mold leaves through the bottom edge, and only then does the mix
                        // become draggable, with a hint pointing at the plate.
                        ExitScene(mold, Direction.Bottom);
                        EnableDragAndCollider(mix);    
                        FingerScript.doJumpFinger(this.finger.transform, mix.transform.position, plate.transform.position, 1.4f);

                    }

                    break;
                case "MixInMold":
                    {
                        // Wherever the drag ends, the mix snaps to 0.7 units above the plate
                        // centre over one second, and its scale is reset to one on arrival.
                        mix.transform.DOMove(plate.transform.position + new Vector3(0, 0.7f, 0), 1).OnComplete(() =>
                        {
                            mix.transform.localScale = Vector3.one;
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"));
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));

                            ShowNextButton();
                        });


                    }

                    break;
                default:
                    break;
            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(11);
        }
    }
}
