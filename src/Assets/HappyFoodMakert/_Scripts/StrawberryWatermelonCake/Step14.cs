/*
 * Runs a sugar-spooning step. sugar1 and the spoon slide in, and the spoon becomes draggable only
 * when its slide-in tween ends. Dragging the spoon sends sugar1 away and shows the spoon's sugar
 * with a blinking hint. OnManualSpoonBegin and OnManualSpoonEnd start and stop a repeating mix
 * call, which raises the bowl sugar's opacity in step with accumulated time. Once that time
 * reaches maxTime, the spoon leaves and the next button appears, and Next goes to step 15.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class Step14 : StepBaseStrawberryWatermelonCake
    {
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugar1;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;
        public GameObject hint, cake;

        /// <summary>
        /// Seconds of mixing, accumulated across presses. It is never reset, so releasing and
        /// pressing again continues from the current opacity.
        /// </summary>
        float time;

        /// <summary>
        /// mix runs every deltaTime seconds and adds deltaTime on each call, so filling takes
        /// maxTime / deltaTime = 50 calls, about five seconds of held press.
        /// </summary>
        float deltaTime = 0.1f;
        float maxTime = 5;


        protected override void Start()
        {

            base.Start();
            UIManager.instance.LockScreen(2f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath(soundslideIntout), 1f, 0.0f, true);
            sugar1.transform.DOLocalMoveX(2.18f, enterTime);
            // Drag is enabled only once the spoon has arrived, so it cannot be grabbed in the
            // middle of its slide.
            sugarSpoon.transform.DOLocalMoveX(3.2f, enterTime).OnComplete(() =>
            {
                sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
            });


            // Both handlers switch on the dragged object's name, so the spoon object must be named
            // SugarSpoon to react.
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        }


        // Update is called once per frame
        void Update()
        {

        }

        // drag 开始后处理
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":

                    FingerScript.HideFinger(finger);


                         ExitScene(sugar1, Direction.Right);

                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1f, 0.0f, true);
                    sugarInSpoon.SetActive(true);
                    hint.SetActive(true);
                    // The hint fades to transparent on an endless loop until OnDragEndAction
                    // deactivates it.
                    hint.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).SetLoops(-1);
                    break;
                case "Cone":

                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        //  drag 结束后处理
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":

                    hint.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Places the spoon above the bowl sugar, right of its centre by half the collider width
        /// minus 0.3, then hands off to sugarInSpoonAction.
        /// </summary>
        void sugarSpoonAction()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, sugarInBowl.transform.position.y + 1f, 0),
                1.0f));
            seq.AppendCallback(delegate ()
            {
                sugarInSpoonAction(sugarSpoon);
            });

        }

        void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"), 1f, 0.5f, true);
            // Slides the spoon sugar down to 0.5 above the bowl sugar, then swaps it for the bowl
            // sugar and shows the next button.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0),
                0.5f).SetEase(Ease.Linear).OnComplete(delegate()
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"), 1f, 0.0f, true);
                    sugarSpoon.SetActive(false);
                    sugar1.transform.DOBlendableMoveBy(new Vector3(3f, 0f, 0f), 1f).OnComplete(() =>
                    {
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
            // A start delay of 0 makes the first mix call run at once.
            InvokeRepeating("mix", 0f, deltaTime);
        }

        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            CancelInvoke("mix");
        }
        void mix()
        {
            time += deltaTime;
            sugarInBowl.SetActive(true);
            sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            // A zero-duration fade sets the alpha immediately. For example, time 2.5 of 5 gives
            // alpha 0.5.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0f);
            if (time >= maxTime)
            {
                // Stops the repeat and locks and removes the spoon before offering the next step.
                CancelInvoke("mix");
                DisableDragAndCollider(sugarSpoon);
                ExitScene(sugarSpoon, Direction.Right);
                ShowNextButton();

            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(15);
        }
    }


}
