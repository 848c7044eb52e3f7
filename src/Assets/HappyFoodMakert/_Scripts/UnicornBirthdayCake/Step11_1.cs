/*
 * Adds the sugar layer to the newest cake. The spoon slides in, and dragging it shows sugar in the
 * spoon and a blinking hint. The top layer's sugar sprite is faded in by mix, which runs
 * repeatedly between OnManualSpoonBegin and OnManualSpoonEnd. On start the stack is rebuilt with
 * cakeCounter + 1 copies, each with its SugarInBowl child shown. The top copy's sugar begins
 * transparent, becomes this.sugarInBowl, and has its collider enabled. Finishing a layer
 * increments the shared gameInstance.cakeCounter, which Step11 also uses for placement. The flow
 * returns to step 11 until enough layers exist, then moves on to step 12.
 */
using DG.Tweening;
using UnityEngine;

namespace UnicornBirthdayCake
{
    public class Step11_1 : StepBaseUnicornBirthdayCake
    {
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugar1;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;
        public GameObject hint;
        public GameObject cake;
        /// <summary>
        /// Accumulated fill time. mix adds deltaTime per call, so with maxTime 5 about fifty calls,
        /// roughly 5 s of holding, complete the layer.
        /// </summary>
        private float time = 0;
        private float deltaTime = 0.1f;
        private float maxTime = 5;

        protected override void Start()
        {
            base.Start();
            UIManager.instance.LockScreen(2);

            string sugarHead = gameInstance.modulePath + "6_9/" + "cake";
            string sugarTail = ".png";

            GameObject inst_cake = null;
            Transform sugarInBowl = null;
            // One extra iteration adds the layer being made now. For example, with cakeCounter 1,
            // copies sit at offsets 0 and one unit.
            for (int i = 0; i < gameInstance.cakeCounter + 1; i++)
            {
                inst_cake = Instantiate(cake);
                inst_cake.transform.parent = cake.transform.parent;
                inst_cake.transform.position = cake.transform.position + new Vector3(0f, 1f * i * GetComponent<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100, 0f);
                inst_cake.transform.localScale = Vector3.one;
                sugarInBowl = inst_cake.transform.Find("SugarInBowl");
                if (i == gameInstance.cakeCounter)
                {
                    // A zero-length fade sets the top layer's sugar to alpha 0, so mix can fade it
                    // in. The callback then shows it and raises its order by 6 per stacked layer.
                    sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0).OnComplete(delegate {
                        sugarInBowl.gameObject.SetActive(true);
                        // inst_cake is captured as a variable, but this branch runs only on the
                        // last iteration, so it still refers to this copy when the callback fires.
                        SpriteRenderer spr = inst_cake.transform.Find("SugarInBowl").GetComponent<SpriteRenderer>();
                        spr.sortingOrder += 6 * gameInstance.cakeCounter;
                    });
                }
                else
                {
                    sugarInBowl.gameObject.SetActive(true);
                }
                SpriteRenderer[] sprs = inst_cake.GetComponentsInChildren<SpriteRenderer>();
                for (var j = 0; j < sprs.Length; j++)
                {
                    var spr = sprs[j];
                    spr.sortingOrder += 6 * i;
                }

            }
            cake.SetActive(false);
            if (inst_cake != null)
            {
                cake = inst_cake;
                // From here on, mix and sugarInSpoonAction work on the top copy's sugar, not the
                // inspector-assigned object.
                this.sugarInBowl = sugarInBowl.gameObject;
                this.sugarInBowl.GetComponent<BoxCollider2D>().enabled = true;
            }

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            sugar1.transform.DOLocalMoveX(1.98f, enterTime);
            // The spoon becomes draggable and the finger hint appears only after it has slid into
            // place.
            sugarSpoon.transform.DOLocalMoveX(3f, enterTime).OnComplete(delegate {
                sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);

            });
            // These handlers subscribe to the spoon's SpriteDrag events directly rather than
            // through AddDragActions.
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        void Update()
        {

        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {

                case "SugarSpoon":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid hit.mp3"));
                    sugarInSpoon.SetActive(true);
                    hint.SetActive(true);
                    // A loop count of -1 repeats the fade with no end; OnDragEndAction stops it
                    // with DOKill.
                    hint.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).SetLoops(-1);
                    FingerScript.HideFinger(finger);
                    // The first drag also sends the sugar container out to the right.
                    ExitScene(sugar1, Direction.Right);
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
                    hint.GetComponent<SpriteRenderer>().DOKill();
                    // Turning off the SpriteDrag after the first drop stops the spoon from being
                    // dragged again.
                    spriteDrag.enabled = false;
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Moves the spoon to a point above the bowl sugar, offset right by half its collider width
        /// minus 0.3 and up by 1, then starts the pour.
        /// </summary>
        private void sugarSpoonAction()
        {
            var seq = DOTween.Sequence();
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, sugarInBowl.transform.position.y + 1f, 0), 1));
            seq.AppendCallback(delegate ()
            {
                sugarInSpoonAction(sugarSpoon);
            });
        }

        private void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring suace.mp3"), 1, 0.5f);
            // The spoon's sugar drops to 0.5 above the bowl sugar over 0.5 s. On completion the
            // spoon is hidden, the bowl sugar shown and the layer counted; three or more layers
            // show the next button, otherwise the flow goes back to step 11.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                string[] voices = { "Yummy.mp3", "Delicious.mp3", "Well done.mp3", "Kids Laughing 2.mp3" };
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices));
                sugarSpoon.SetActive(false);
                sugar1.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1).OnComplete(delegate ()
                {

                });
                sugarInSpoon.SetActive(false);
                sugarInBowl.SetActive(true);
                gameInstance.cakeCounter++;
                if (gameInstance.cakeCounter >= 3)
                {
                    ShowNextButton();
                }
                else
                {
                    GoStep(11, true, true);
                }

            });
        }

        public void OnManualSpoonBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            // The first mix call runs immediately. OnManualSpoonEnd cancels the calls but leaves
            // time as it is, so a later hold resumes from the same progress.
            InvokeRepeating("mix", 0, deltaTime);
        }

        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            CancelInvoke("mix");
        }



        /// <summary>
        /// Sets the bowl sugar's alpha to time/maxTime and the spoon sugar's to the remainder. For
        /// example, at time 2.5 both are 0.5. At maxTime the calls stop and the spoon leaves.
        /// </summary>
        private void mix()
        {
            time += deltaTime;

            sugarInBowl.SetActive(true);
            sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0);
            sugarInSpoon.GetComponent<SpriteRenderer>().DOFade(1 - time / maxTime, 0);
            if (time >= maxTime)
            {
                CancelInvoke("mix");
                DisableDragAndCollider(sugarSpoon);
                ExitScene(sugarSpoon, Direction.Right);
                ShowNextButton();
            }
        }

        protected override void OnNextButtonClick()
        {
            // The counter is incremented before the branch. From 0 or 1 it becomes 1 or 2 and
            // returns to step 11; from 2 it becomes 3 and goes on to step 12.
            gameInstance.cakeCounter++;
            if (gameInstance.cakeCounter > 2)
            {
                this.GoStep(12, true, true);
            }
            else
            {
                this.GoStep(11, true, true);
            }

        }
    }
}
