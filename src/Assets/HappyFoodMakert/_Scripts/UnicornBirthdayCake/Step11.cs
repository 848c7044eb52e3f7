/*
 * Turns out the baked cake and stacks it. The player drags the mold away, then drags the cake onto
 * the stack on the plate. On start the template cake is copied once per layer already stacked,
 * counted by gameInstance.cakeCounter. Each copy sits one scaled unit higher than the last and
 * draws 6 sorting orders above it, and the topmost copy becomes the drop target. Dropping the cake
 * tweens it onto the top of the stack and then switches to step 11_1 through a local GoStep that
 * looks up siblings by string name.
 */
using DG.Tweening;
using UnityEngine;

namespace UnicornBirthdayCake
{
    public class Step11 : StepBaseUnicornBirthdayCake
    {
        public GameObject mold;
        public GameObject mix;
        public GameObject plate;
        public GameObject cake;


        protected override void Start()
        {
            base.Start();
            GameObject inst_cake = null;
            Transform sugarInBowl = null;
            // With cakeCounter at 0 this loop does not run. cake then stays the hidden template,
            // and its position is still used as the finger and drop target.
            for (int i = 0; i < gameInstance.cakeCounter; i++)
            {
                inst_cake = Instantiate(cake);
                inst_cake.transform.parent = cake.transform.parent;
                // The layer offset is i × referenceCanvas scale x × 100. For example, a canvas
                // scale of 0.01 gives 1 world unit per layer.
                inst_cake.transform.position = cake.transform.position + new Vector3(0f, 1f * i * GetComponent<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100, 0f);
                inst_cake.transform.localScale = Vector3.one;
                SpriteRenderer[] sprs = inst_cake.GetComponentsInChildren<SpriteRenderer>();
                for (var j = 0; j < sprs.Length; j++)
                {
                    var spr = sprs[j];
                    // Raising every sprite by 6 per layer makes higher layers draw above lower
                    // ones; layer 2 adds 12.
                    spr.sortingOrder += 6 * i;
                }

            }
            cake.SetActive(false);
            if (inst_cake != null)
            {
                // After the loop, cake refers to the highest copy, so the finger hint and the drop
                // tween aim at the top of the stack.
                cake = inst_cake;
            }
            AddDragActions(mold);
            AddDragActions(mix);
            EnableDragAndCollider(mix);
            FingerScript.doJumpFinger(finger.transform, mold.transform.position, cake.transform.position + new Vector3(0,1,0), 1.4f);
        }

        void Update()
        {

        }

        #region override function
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
                    // Order 2001 keeps the dragged cake above the stacked layers, and its image
                    // changes to this step's cake.png.
                    drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 2001;
                    drag.gameObject.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cake.png";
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
            FingerScript.HideFinger(finger);
            switch (drag.gameObject.name)
            {
                case "Mold":
                    ExitScene(mold, Direction.Bottom);
                    EnableDragAndCollider(mix);
                    FingerScript.doJumpFinger(finger.transform, mix.transform.position, plate.transform.position, 1.4f);
                    break;
                case "MixInMold":
                    // The drop lands one layer above the top copy, matching where Start would
                    // place index cakeCounter. For example, with cakeCounter 2 the top copy sits 1
                    // unit up and the cake lands 2 units up. With 0 it lands on the template
                    // position.
                    float delta = gameInstance.cakeCounter > 0 ? 1 : 0;
                    delta *= GetComponent<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100;
                    mix.transform.DOMove(cake.transform.position + new Vector3(0, delta, 0), 1).OnComplete(delegate {
                        mix.transform.localScale = Vector3.one;
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"));
                        string[] voices = { "Nice.mp3", "Good job.mp3", "Kids Laughing 3.mp3" };
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices));
                        // The step change waits for the drop tween to finish.
                        GoStep("11_1", true, true);

                    });
                    break;
                default:
                    break;
            }
        }
        #endregion

        protected override void OnNextButtonClick()
        {
            GoStep("11_1", true, true);
        }

        /// <summary>
        /// String-named variant of step switching. With creatNew, the sibling named "Step" + pStep
        /// is cloned under the same parent and activated, and this step is deactivated in both
        /// destroyOld branches. Without it, the existing sibling is shown. The step's transform is
        /// returned either way. A missing sibling makes Find return null, so the next line throws.
        /// </summary>
        protected Transform GoStep(string pStep, bool creatNew = false, bool destroyOld = false)
        {

            Debug.Log("goStep2: " + pStep + " from: " + gameObject.name);
            if (creatNew)
            {
                Transform newStep = Instantiate(transform.parent.Find("Step" + pStep).gameObject).transform;

                newStep.transform.parent = this.transform.parent;

                newStep.gameObject.SetActive(true);
                if (destroyOld)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(false);
                }
                return newStep;
            }
            else
            {
                gameObject.SetActive(false);
                Transform nextStep = this.transform.parent.Find("Step" + pStep);
                nextStep.gameObject.SetActive(true);
                return nextStep;
            }

        }
    }
}
