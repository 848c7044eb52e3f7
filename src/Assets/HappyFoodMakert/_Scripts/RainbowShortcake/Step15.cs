/*
 * Builds the cake stack and lets the player spread the mixed cream onto the top layer. Start
 * clones the template cake once for each finished layer plus the current one. Each clone gets its
 * cake, cream and fruit images from the per-layer choices in gameInstance. It then makes the
 * newest clone's cream, faded to transparent, the drop target. Dragging the spoon hides sugar1 and
 * starts a blinking hint. While the public OnManualSpoonBegin is in effect, mix runs every 0.1 s,
 * fading the bowl's cream in and the spoon's cream out. After five seconds of accumulated
 * spreading, mix removes the spoon, shows the next button and plays the finish effects; the next
 * button leads to step 16.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step15 : StepBaseRainbowShortcake
    {
        #region public members
        public GameObject bowl;

        public GameObject sugar;
        public GameObject sugar1;
        public GameObject sugarSpoon;

        public GameObject sugarInSpoon;

        public GameObject sugarInBowl;

        public GameObject hint;

        public GameObject cake;
        #endregion

        #region private members
        /// <summary>
        /// Seconds of spreading done so far. It is never reset, so stopping and restarting the
        /// spoon carries on from the same progress.
        /// </summary>
        private float time = 0;
        private float deltaTime = .1f;
        /// <summary>
        /// Spreading time needed to finish. At the 0.1 s tick this is about 50 calls to mix.
        /// </summary>
        private float maxTime = 5;
        #endregion

        public Step15() { }

        protected override void Start()
        {
            base.Start();

            UIManager.instance.LockScreen(2);

            string url = gameInstance.modulePath + "6_9/cake";
            string tailUrl = ".png";
            GameObject go = null;
            Transform sugarTransform = null;
            // Runs cakeCounter + 1 times. The earlier, finished layers are drawn complete, and the
            // last pass (i == cakeCounter) is the layer being made now.
            for ( int i = 0; i < gameInstance.cakeCounter + 1; i++ )
            {
                go = GameObject.Instantiate(cake);
                go.transform.parent = cake.transform.parent;
                // Each layer sits i units above the template. Layer 2, for example, is 2 units up,
                // and its sprites' sortingOrder is raised by 12 so higher layers draw over lower
                // ones.
                go.transform.position = cake.transform.position + new Vector3(0 * i, 1 * i, 0);
                SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer>();
                for ( int j = 0; j < sprites.Length; j++ )
                {
                    SpriteRenderer sr = sprites[j];
                    sr.sortingOrder = sr.sortingOrder + 6 * i;
                }
                go.GetComponent<DynamicAsset>().url = url + gameInstance.mixColorIndex[i] + tailUrl;
                sugarTransform = go.transform.Find("SugarInBowl");
                // Cream colour for layer i comes from mixColor2Index[i], the same index the mixing
                // step uses for its images.
                sugarTransform.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cream/cream" + gameInstance.mixColor2Index[i] + ".png";
                // Every layer's cream collider starts off; only the newest layer's collider is
                // turned back on after the loop.
                sugarTransform.GetComponent<BoxCollider2D>().enabled = false;
                // Picks the fruit child whose name ends with the value stored in
                // gameInstance.fruit for that layer.
                Transform fruit = go.transform.Find("fruits/fruit" + gameInstance.fruit[i]);
                sprites = fruit.GetComponentsInChildren<SpriteRenderer>();
                for ( int j = 0; j < sprites.Length; j++ )
                {
                    SpriteRenderer sr = sprites[j];
                    sr.sortingOrder = sr.sortingOrder + 6 * i;
                }
                fruit.gameObject.SetActive(true);
                if ( i == gameInstance.cakeCounter )
                {
                    // The current layer's cream is set to zero alpha at once, and its fruit is
                    // hidden, so mix can fade the cream in from nothing.
                    sugarTransform.GetComponent<SpriteRenderer>().DOFade(0, 0);
                    fruit.gameObject.SetActive(false);
                }
            }
            cake.SetActive(false);
            // After the loop, go is the newest clone. The hidden template is dropped, and the
            // later particle effect plays on that top layer.
            cake = go;
            sugarInBowl = sugarTransform.gameObject;
            sugarInBowl.GetComponent<BoxCollider2D>().enabled = true;
            // The spoon's source cream uses the "_mix4" image for the current colour from the
            // "10/mix_cream" folder.
            sugar.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "10/mix_cream/cream" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_mix4.png";
            sugarInSpoon.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cream/agitator_cream" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + ".png";

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));

            sugar1.transform.DOLocalMoveX(2.18f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(3.2f, enterTime).OnComplete(() =>
            {
                sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
            });

            // Drag callbacks are attached right away, but the spoon can only be dragged once its
            // slide-in tween completes and enables SpriteDrag.
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        }

        void Update()
        {
        }

        #region Step 15
        private void OnDragBeginAction(SpriteDrag spriteDrag )
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":
                    FingerScript.HideFinger(finger);
                    // Grabbing the spoon sends sugar1 off to the right through ExitScene and shows
                    // the cream on the spoon.
                    ExitScene(sugar1, Direction.Right);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));

                    sugarInSpoon.SetActive(true);
                    hint.SetActive(true);
                    // SetLoops(-1) makes the hint fade repeat without end; OnDragEndAction
                    // deactivates the hint object when the drag is released.
                    hint.GetComponent<SpriteRenderer>().DOFade(0, .5f).SetLoops(-1);
                    break;
                case "Cone":
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        private void OnDragEndAction( SpriteDrag spriteDrag )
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
            Sequence seq = DOTween.Sequence();
            // Moves the spoon so it sits over the bowl's cream: shifted right by half its collider
            // width minus 0.3, and 1 unit higher.
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - .3f, sugarInBowl.transform.position.y + 1 + 0, 0), 1));
            seq.AppendCallback(() =>
            {
                sugarInSpoonAction(sugarSpoon);
            });
        }

        void sugarInSpoonAction( GameObject pSugarSpoon )
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1, .5f);
            // Drops the spoon's cream to 0.5 above the bowl cream over half a second. On
            // completion it hides the spoon, slides sugar1 3 units right, swaps to the bowl cream
            // and shows the next button.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + .5f, 0), .5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                sugarSpoon.SetActive(false);
                sugar1.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1).OnComplete(() =>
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
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"), 1, true, false);
            // Zero delay makes the first tick run at once; later ticks follow every deltaTime (0.1
            // s) until CancelInvoke.
            InvokeRepeating("mix", 0, deltaTime);
        }

        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            CancelInvoke("mix");
        }

        /// <summary>
        /// One spreading tick, called by name through InvokeRepeating.
        /// </summary>
        private void mix()
        {
            time += deltaTime;

            sugarInBowl.SetActive(true);
            sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            // The two alphas always add to 1. At time 2.0 (20 ticks), for example, the bowl cream
            // is at 0.4 and the spoon cream at 0.6.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0);
            sugarInSpoon.GetComponent<SpriteRenderer>().DOFade(1 - time / maxTime, 0);

            // Ends the step the first time accumulated time reaches maxTime. Cancelling here stops
            // the repeat even if OnManualSpoonEnd is never called.
            if ( time >= maxTime )
            {
                CancelInvoke("mix");
                DisableDragAndCollider(sugarSpoon);
                ExitScene(sugarSpoon, Direction.Right);
                ShowNextButton();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Delicious.mp3"));
                PlayOKParticles(cake.transform, Vector3.zero);
            }
        }
        #endregion


        protected override void OnNextButtonClick()
        {
            GoStep(16, true, true);
        }
    }
}
