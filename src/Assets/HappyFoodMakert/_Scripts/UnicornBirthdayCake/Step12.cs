/*
 * Drizzle step. The stick slides in and becomes draggable. While it is dragged, frame time builds
 * up: the first sugarInCake sprite fades in and the stick's SugarInSpoon fades out. After 5
 * seconds of dragging in total the stick is disabled and sent away, and next leads to step 13.
 * Progress carries over between separate drags, since releasing only stops sound and particles.
 */
using DG.Tweening;
using UnityEngine;

namespace UnicornBirthdayCake
{
    public class Step12 : StepBaseUnicornBirthdayCake
    {
        public GameObject stick;
        private float time = 0;
        /// <summary>
        /// Total seconds of dragging needed to finish the drizzle.
        /// </summary>
        private const float maxTime = 5f;
        public GameObject[] sugarInCake;
        private int couter = 0;
        private int xSign = 1;
        private bool playingMusic;

        protected override void Start()
        {
            base.Start();
            AddDragActions(stick);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            stick.transform.DOMoveX(1.78f, enterTime).OnComplete(delegate {
                EnableDragAndCollider(stick);
                FingerScript.doJumpFinger(finger.transform, stick.transform.position, stick.transform.position + new Vector3(0,1,0), 1.4f);
            });
        }

        /// <summary>
        /// Overriding with an empty body and no base call replaces the base Comeout behavior for
        /// this step.
        /// </summary>
        protected override void Comeout()
        {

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
            FingerScript.HideFinger(finger);
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
            // Adds the frame's duration, so progress follows real time spent dragging, not the
            // distance moved.
            time += Time.deltaTime;
            int val = (int)(time / 0.8333333f);
            // Counts drag frames; xSign flips every 30th frame.
            couter++;
            if (couter % 30 == 0)
            {
                xSign = -xSign;
            }

            // The alpha tracks progress. For example, after 2 s the cake sugar is at 0.4 and the
            // stick's sugar at 0.6.
            sugarInCake[0].GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0);
            stick.transform.Find("SugarInSpoon").GetComponent<SpriteRenderer>().DOFade(1 - time / maxTime, 0);
            if (time >= maxTime)
            {
                // playingMusic limits this PlayMusic call to the first frame that reaches maxTime.
                if(!playingMusic) {
                    playingMusic = true;
                    AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                }
                DisableDragAndCollider(drag.gameObject);
                StopTouchSugarParticles(drag.gameObject.transform);
                drag.gameObject.transform.localScale = Vector3.one;
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                ExitScene(stick, Direction.Right);
                ShowNextButton();
            }
        }

        /// <summary>
        /// Releasing the stick stops particles and sound but leaves time untouched.
        /// </summary>
        protected override void OnEndDragAction(SpriteDrag drag)
        {
            StopTouchSugarParticles(drag.gameObject.transform);
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
        }
        #endregion

        protected override void OnNextButtonClick()
        {
            this.GoStep(13, true, true);
        }
    }
}
