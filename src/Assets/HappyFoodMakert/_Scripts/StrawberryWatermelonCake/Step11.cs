/*
 * Runs the sugar step: a sugar container and a spoon slide in, and dragging the spoon shows sugar
 * on it along with a blinking hint. The public OnManualSpoonBegin and OnManualSpoonEnd pair starts
 * and stops a repeating 0.1-second tick that fades in the sugar already in the bowl. The time
 * field carries progress from tick to tick, and when it reaches maxTime the spoon is disabled and
 * sent away, the next button appears and particles play over the cake. The next button leads to
 * step 12.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StrawberryWatermelonCake
{
    public class Step11 : StepBaseStrawberryWatermelonCake
    {
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugar1;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;
        public GameObject hint;
        public GameObject cake;

        protected override void Start()
        {
            base.Start();
            UIManager.instance.LockScreen(2f);

            string beforePath = gameInstance.modulePath + "6_9/cake";
            string afterPath = ".png";

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1f, 0.0f);
            // sugar1 and the spoon enter together, but only the spoon's arrival enables dragging
            // and starts the finger hint.
            sugar1.transform.DOLocalMoveX(2.18f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(3.2f, enterTime).OnComplete(() => {
                sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
            });
            // Drag handlers are attached right away but only fire once SpriteDrag is enabled in
            // the completion callback above.
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        private void Update()
        {
        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            // Dispatches by object name; the "Cone" case only hides the finger.
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":
                    FingerScript.HideFinger(finger);
                    // The sugar container leaves as soon as the spoon is picked up, and the spoon
                    // then shows its own sugar.
                    ExitScene(sugar1, StepBase.Direction.Right);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1f, 0.0f);
                    sugarInSpoon.SetActive(true);
                    hint.SetActive(true);
                    // SetLoops(-1) repeats the fade to transparent indefinitely, producing a blink
                    // that lasts until OnDragEndAction hides the hint.
                    hint.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).SetLoops(-1);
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
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":
                    hint.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        private void sugarSpoonAction()
        {
            var seq = DOTween.Sequence();
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + (sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2) - 0.3f, sugarInBowl.transform.position.y + 1f, 0), 1));
            seq.AppendCallback(() =>
            {
                sugarInSpoonAction(sugarSpoon);
            });
        }

        private void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"), 1f, 0.5f);
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(() => {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"), 1f, 0.0f);
                sugarSpoon.SetActive(false);
                sugar1.transform.DOBlendableMoveBy(new Vector3(3f, 0, 0), 1).OnComplete(() => {
                });
                sugarInSpoon.SetActive(false);
                sugarInBowl.SetActive(true);
                ShowNextButton();
            });
        }

        public void OnManualSpoonBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            // InvokeRepeating finds mix by its string name, so renaming the method stops the ticks
            // without a compile error; ticks start immediately and repeat every deltaTime (0.1 s).
            InvokeRepeating("mix", 0, deltaTime);
        }

        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            // time is not reset here, so progress adds up across separate holds until maxTime is
            // reached.
            CancelInvoke("mix");
        }

        /// <summary>
        /// Seconds of mixing accumulated by mix, advanced by deltaTime per tick.
        /// </summary>
        float time = 0;
        private float deltaTime = 0.1f;
        private float maxTime = 5f;
        private void mix()
        {
            this.time += deltaTime;
            sugarInBowl.SetActive(true);
            sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            // A zero duration sets the alpha at once, in proportion to progress, e.g. after 20
            // ticks time is 2.0 and the alpha becomes 2.0 / 5 = 0.4.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0);
            // Reached after roughly 50 ticks, i.e. about 5 seconds of holding in total.
            if (time >= maxTime)
            {
                // Cancelling here stops the ticks, so the finishing block does not run again on
                // later ticks.
                CancelInvoke("mix");
                DisableDragAndCollider(sugarSpoon);

                ExitScene(sugarSpoon, Direction.Right);
                ShowNextButton();
                PlayOKParticles(cake.transform);
            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(12, true, true);
        }
    }
}
