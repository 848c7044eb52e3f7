/*
 * Has the player drag the cake top onto the cake. The top slides in, becomes draggable with a
 * finger hint, and on release is tweened to a fixed spot above the cake wherever it was dropped,
 * followed by sounds, particles and a next button to step 16.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake 
{
    public class Step15 : StepBaseStrawberryWatermelonCake
    {
        public GameObject cakeUp;
        public GameObject plate;
        public GameObject cake;

        protected override void Start()
        {
            base.Start();

            AddDragActions(cakeUp);

            // The target x is the cake's local x, used here as a world x.
            cakeUp.transform.DOMoveX(cake.transform.localPosition.x, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(cakeUp);
                FingerScript.doMoveFinger(finger.transform, cakeUp.transform.position, cake.transform.position + new Vector3(0f, 1f, 0f), 1.4f);
            });


        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// These overrides are empty, so this step does nothing on these drag events.
        /// </summary>
        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {

        }
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            FingerScript.HideFinger(finger);
        }

        protected override void OnDragAction(SpriteDrag drag)
        {

        }
        // 拖动结束之后  一定要回到上个图片上面去

        protected override void OnEndDragAction(SpriteDrag drag)
        {

            DisableDragAndCollider(cakeUp);
            // Drag is disabled first so the top cannot be grabbed during the snap. The height
            // above the cake scales with this object's y scale, for example 1.6 at scale 1.
            cakeUp.transform.DOMove(cake.transform.position + new Vector3(0, 1.6f * this.gameObject.transform.localScale.y, 0), 1f).OnComplete(() => {
                cakeUp.transform.localScale = Vector3.one;
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"),1f,0,true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3"), 1f, 0.0f, true);
                PlayOKParticles(cakeUp.transform, Vector3.zero);
                ShowNextButton();
            });
        }


        protected override void OnNextButtonClick()
        {
            GoStep(16);
        }

    }


}
