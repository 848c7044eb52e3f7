/*
 * Runs the first mixing step: sugar, then butter, then three eggs go into the bowl, and the step
 * advances to "2_2". Comeout slides the tools in, but only the sugar is made draggable at first.
 * Each stage enables the next one when its animation ends: SugarBoxAction enables the butter,
 * cutButter enables the eggs after four cuts, and eggSplit re-enables eggs after each crack. Both
 * drag callbacks and OnClickSingle choose their action by GameObject name. eggSplitCount and
 * butterCuts carry progress between callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class Step2_1: StepBaseStrawberryWatermelonCake
    {
        public GameObject bowl;
        public GameObject egg1;
        public GameObject egg2;
        public GameObject egg3;
        public GameObject sugar;
        /// <summary>
        /// Objects revealed in the bowl as ingredients land: sugarInBowl fades in, and eggInBowl,
        /// eggInBowl2 and eggInBowl3 are activated for egg1, egg2 and egg3.
        /// </summary>
        public GameObject sugarInBowl;
        public GameObject eggInBowl;
        public GameObject eggInBowl2;
        public GameObject eggInBowl3;
        public GameObject butter;
        /// <summary>
        /// Particle emitter that SugarBoxAction starts when the sugar box is tipped and stops two
        /// seconds later.
        /// </summary>
        public GameObject pourFlour;
        /// <summary>
        /// Where butterAction carries the butter: 2 units above the bowl, set in Comeout.
        /// </summary>
        private Vector3 butterToPos;
        /// <summary>
        /// Number of eggs whose split animation has reached its final callback; the step ends once
        /// it reaches 3.
        /// </summary>
        private int eggSplitCount;
        /// <summary>
        /// Taps applied to the butter so far, which selects the next butter sprite and the
        /// ButterInBowl child to show.
        /// </summary>
        private int butterCuts;
        protected override void Start()
        {
            base.Start();

            // All five draggables share the same two handlers, which switch on GameObject name, so
            // the scene objects must be named exactly "sugar", "Butter", "Egg1", "Egg2" and
            // "Egg3".
            sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg1.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg2.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg3.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg3.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            butter.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            butter.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);

            // Read from the bowl's position at Comeout time, so the bowl must already be in place
            // when Comeout runs.
            butterToPos = new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2, 0);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Then, add 10-gram sugar.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("and 3 eggs.mp3"), 1, 4.4f);

            UIManager.instance.LockScreen(2);

            // Only the sugar becomes draggable, and only once its slide-in ends; the butter and
            // eggs stay inert until earlier stages enable them, which enforces the sugar, butter,
            // eggs order.
            sugar.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(() => {
                EnableDragAndCollider(sugar);
                FingerScript.doJumpFinger(finger.transform, sugar.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0));
            });
            butter.transform.DOLocalMoveX(0f, enterTime);
            egg1.transform.DOLocalMoveX(2.33f, enterTime);
            egg2.transform.DOLocalMoveX(2.51f, enterTime);
            egg3.transform.DOLocalMoveX(2.91f, enterTime);
        }

        /// <summary>
        /// Along with the base reset, locks all three eggs and zeroes eggSplitCount, so the
        /// three-egg count starts over from here.
        /// </summary>
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            DisableDragAndCollider(egg1);
            DisableDragAndCollider(egg2);
            DisableDragAndCollider(egg3);
            eggSplitCount = 0;
        }


        private void Update()
        {
        }

        /// <summary>
        /// Tap handler for the butter once butterAction has switched it to touch input; each tap
        /// cuts one slice.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch(go.name)
            {
                case "Butter":
                    cutButter();
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Butter":
                    butterAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;

                case "sugar":
                    FingerScript.HideFinger(finger);
                    break;

                case "Egg1":
                case "Egg2":
                case "Egg3":
                    // Lifts the dragged egg to order 102 so it draws above the other sprites;
                    // eggSplit drops it to 101 when it leaves.
                    spriteDrag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 102;
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Butter":
                    butterAction();
                    DisableDragAndCollider(butter);
                    break;

                case "sugar":
                    SugarBoxAction(spriteDrag.gameObject);
                    DisableDragAndCollider(spriteDrag.gameObject);
                    break;

                // All three eggs are locked while one cracks, so a second egg cannot start
                // mid-animation; eggSplit unlocks the others at its end.
                case "Egg1":
                    eggAction(egg1);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;

                case "Egg2":
                    eggAction(egg2);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;

                case "Egg3":
                    eggAction(egg3);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        /// <summary>
        /// Tips the sugar box over the bowl: 0.5 s move, 0.5 s rotation to 90°, 2 s pour, 0.5 s
        /// pause, 0.5 s rotation back, about 4 s in all before the final callback.
        /// </summary>
        private void SugarBoxAction(GameObject go)
        {
            // Makes the bowl sugar fully transparent at once so the 2-second fade during the pour
            // starts from zero.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0);
            Sequence seq = DOTween.Sequence();
            seq.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1, bowl.transform.position.y + 2, 0), 0.5f));
            seq.Append(go.transform.DORotate (new Vector3(0, 0, 90), 0.5f).OnComplete(() =>
                {
                    pourFlour.GetComponent<Particle2DSystem>().Play();
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));
                    sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2);
                    sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
                })
              );
            seq.AppendInterval(2);
            seq.AppendCallback(() => {
                pourFlour.GetComponent<Particle2DSystem>().Stop(false);
            });
            seq.AppendInterval(0.5f);
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            // Final stage of the sugar pour: sends the box off-screen, records the ingredient,
            // hands control to the butter with a downward finger hint, and releases the screen
            // lock taken in Comeout.
            seq.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.sugar5g);
                EnableDragAndCollider(butter);
                FingerScript.doJumpFinger(finger.transform, butter.transform.position, new Vector3(butter.transform.position.x, butter.transform.position.y - 2, 0));
                UIManager.instance.UnlockScreen();
            });
            
        }

        /// <summary>
        /// Moves the egg beside the bowl, shakes it as if knocked, moves it 2 units above the bowl,
        /// then starts eggSplit, about 2.5 s in all.
        /// </summary>
        private void eggAction(GameObject egg)
        {
            Debug.Log("eggAction: " + egg.name);
            Sequence seq = DOTween.Sequence();
            seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x + 2, bowl.transform.position.y + 1, 0), 1));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit glass.mp3"), 1, 1.5f);
            seq.Append(egg.transform.DOShakePosition(0.5f, 1.0f, 1, 1f));
            seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2, 0), 1));
            seq.AppendCallback(() => {
                eggSplit(egg);
            });
        }

        /// <summary>
        /// Cracks the egg in three sprite swaps 0.5 s apart through DynamicAsset urls, shows that
        /// egg's contents in the bowl on the third swap, then moves the shell off to the right.
        /// </summary>
        private void eggSplit(GameObject egg)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3"));
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() => {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg1.png";
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() => {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg2.png";
            });
            seq.AppendInterval(0.5f);

            seq.AppendCallback(() => {
                if(egg == egg1)
                {
                    eggInBowl.SetActive(true);
                }
                else if (egg == egg2)
                {
                    eggInBowl2.SetActive(true);
                }
                else if (egg == egg3)
                {
                    eggInBowl3.SetActive(true);
                }

                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg3.png";
            });
            
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() => {
                egg.GetComponent<SpriteRenderer>().sortingOrder = 101;
                egg.transform.DOBlendableMoveBy(new Vector3(10, 0, 0), 1).OnComplete(()=> {
                    // The count below is incremented in this same callback before this 1-second
                    // move finishes, so when the third egg's move completes the count is already 3
                    // and the step moves on to "2_2".
                    if (eggSplitCount >= 3)
                    {
                        SetMenuItem(MenuUI.Ingredient.egg3);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3"));
                        GoStep("2_2", true, true);
                    }
                });

                if (egg == egg1)
                {
                    eggSplitCount++;
                    EnableDragAndCollider(egg2);
                    EnableDragAndCollider(egg3);
                }
                else if (egg == egg2)
                {
                    eggSplitCount++;
                    EnableDragAndCollider(egg1);
                    EnableDragAndCollider(egg3);
                }
                else if (egg == egg3)
                {
                    eggSplitCount++;
                    EnableDragAndCollider(egg1);
                    EnableDragAndCollider(egg2);
                }
            });
        }

        private void butterAction()
        {
            butter.transform.DOMove(butterToPos,1.0f).OnComplete(() => {
                EnableTouchAndCollider(butter);
                FingerScript.doUpdownFinger(finger.transform, butter.transform.position);
               });
        }

        /// <summary>
        /// Example: the first tap sets butterCuts to 1, loads "butter2.png" and shows
        /// "ButterInBowl1"; the fourth tap loads "butter5.png", shows "ButterInBowl4" and passes
        /// the check below.
        /// </summary>
        private void cutButter()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
            butterCuts++;
            butter.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter" + (butterCuts+1) + ".png";
            // The bowl needs children named ButterInBowl1 to ButterInBowl4; if one is missing,
            // Find returns null and accessing gameObject throws.
            bowl.transform.Find("ButterInBowl"+ butterCuts).gameObject.SetActive(true);

            //4次的时候开始判断
            if (butterCuts >= 4)
            {    
                SetMenuItem(MenuUI.Ingredient.butter50g);
                butter.SetActive(false);
                EnableDragAndCollider(egg1);
                EnableDragAndCollider(egg2);
                EnableDragAndCollider(egg3);

                // Shows the finger hint from egg1 to the bowl after a 0.5 s delay, so the hint
                // follows the butter leaving.
                ScheduleManager.Schedule(new UnityAction(() => {
                    FingerScript.doJumpFinger(finger.transform, egg1.transform.position, bowl.transform.position + new Vector3(0, 1, 0), 1.4f);
                }), 0.5f, false, 1f);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
            }
        }
    }

}
