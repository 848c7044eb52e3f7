/*
 * Runs a sugar step with a lid. The sugar box slides in and its cap becomes tappable; tapping
 * removes the cap and slides the spoon out, and only then is the spoon's drag enabled. Dragging
 * the spoon sends the box away and shows the spoon's sugar with a blinking hint. Holding the
 * manual-spoon control calls mix repeatedly, which cross-fades the sugar from spoon to bowl by
 * accumulated time. At maxTime the spoon leaves, particles play, and Next leads to step 17.
 * sugarInSpoonAction instead plays a texture animation, fades the bowl in over 0.5 s and records
 * the rose jam menu item.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class Step16 : StepBaseStrawberryWatermelonCake
    {
        /// <summary>
        /// Mixing time accumulated over all presses. It is not reset when the press is released.
        /// </summary>
        float time;
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugarBox;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;
        public GameObject hint, cake;
        public GameObject cap;
        float deltaTime = 0.1f;
        float maxTime = 5f;
        protected override void Start()
        {

            base.Start();
            UIManager.instance.LockScreen(2f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath(soundslideIntout), 1f, 0.0f, true);
            // The cap becomes tappable only after the box has arrived.
            sugarBox.transform.DOLocalMoveX(2.18f, enterTime).OnComplete(() => {
                EnableTouchAndCollider(cap);
                FingerScript.doUpdownFinger(finger.transform, cap.transform.TransformPoint(Vector3.zero));
            });

            // Both handlers switch on the object's name, so the spoon must be named SugarSpoon to
            // react.
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        // Update is called once per frame
        void Update()
        {

        }

        //按下 sugarBox
        public void OnClickSingle(GameObject go)
        {
            // The tapped object is not read; any call removes the cap and brings out the spoon.
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"), 1f, 0.0f, true);
            ExitScene(cap, Direction.Top);

            //展开sugarspoon
            sugarSpoon.transform.DOLocalMoveX(sugarBox.transform.position.x + 1.0f, enterTime).OnComplete(() =>
            {
                // The spoon slides to a local x taken from the box's world x plus 1. Drag is
                // enabled only once it arrives, so the first drag cannot start during the slide.
                sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
            });
        }

        // drag 开始后处理
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":
                    // The box is sent off at the first spoon drag, so it leaves before any mixing
                    // starts.
                    ExitScene(sugarBox, Direction.Right);
                    FingerScript.HideFinger(finger);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"),1f,0.0f,true);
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

        void sugarSpoonAction()
        {
            Sequence seq = DOTween.Sequence();
            // Places the spoon above the bowl sugar, right of its centre by half the collider
            // width.
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2,
                sugarInBowl.transform.position.y + 1f, 0), 1.0f));
            seq.AppendCallback(delegate ()
            {
                sugarInSpoonAction(sugarSpoon);
            });

        }

        void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"), 1f, 0.5f, true);
            sugarInSpoon.GetComponent<TextureSwitch>().Play();
            sugarInBowl.SetActive(true);
            // A zero-duration fade sets alpha to 0, so the following 0.5 s fade starts from fully
            // transparent.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0f);
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnComplete(() =>
               {
                   AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"), 1f, 0.0f, true);
                        sugarInSpoon.SetActive(false);
                        sugarInSpoon.GetComponent<TextureSwitch>().Stop();
                        ExitScene(sugarSpoon, Direction.Right);
                        ExitScene(sugarBox, Direction.Right);
                        // Records the ingredient in the menu before the next button appears.
                        SetMenuItem(MenuUI.Ingredient.rose_jam_50g);
                        ShowNextButton();


               });
        }
        public void OnManualSpoonBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            // The first call runs at once, then every deltaTime (0.1 s).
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
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0f);
            // The two alphas cross-fade. For example, time 1.0 gives bowl 0.2 and spoon 0.8.
            sugarInSpoon.GetComponent<SpriteRenderer>().DOFade(1 - time / maxTime, 0f);
            if (time >= maxTime)
            {
                CancelInvoke("mix");
                // Drag is disabled before the spoon leaves, so it cannot be picked up during its
                // exit.
                DisableDragAndCollider(sugarSpoon);
                ExitScene(sugarSpoon, Direction.Right);
                ShowNextButton();
                PlayOKParticles(sugarInBowl.transform, Vector3.zero);
            }
        }

        protected override void OnNextButtonClick()
        {
              GoStep(17);
        }
    }


}
