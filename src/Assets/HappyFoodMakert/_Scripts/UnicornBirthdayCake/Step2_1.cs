/*
 * Runs the sugar, butter and egg part of the recipe, gating each ingredient behind the previous
 * one. Comeout slides the items in and enables only the sugar. SugarBoxAction pours the sugar and
 * then enables the butter, which is moved to the bowl and tapped four times through cutButter.
 * After the fourth cut all three eggs become draggable. Each egg goes through eggAction and
 * eggSplit, which keep the other eggs disabled while it is cracked and then count it in
 * eggSplitCount. When that count reaches 3 and the last shell has slid away, the scene moves to
 * step 3. ResetOriData zeroes both counters.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace UnicornBirthdayCake
{
    public class Step2_1 : StepBaseUnicornBirthdayCake
    {
        public GameObject bowl;
        public GameObject egg1;
        public GameObject egg2;
        public GameObject egg3;
        public GameObject sugar;

        public GameObject sugarInBowl;
        public GameObject eggInBowl;
        public GameObject eggInBowl2;
        public GameObject eggInBowl3;

        public GameObject butter;
        public GameObject pourFlour;

        Vector3 butterToPos;

        /// <summary>
        /// Number of cracked eggs; eggSplit moves to step 3 when this reaches 3.
        /// </summary>
        int eggSplitCount = 0;
        /// <summary>
        /// Number of butter taps; it also selects the butter sprite and the ButterInBowl child to
        /// show, numbered from 1.
        /// </summary>
        int butterCuts = 0;
        protected override void Start()
        {

            base.Start();

            // Every ingredient gets both begin and end drag handlers. Each handler switches on the
            // object's name, so the scene objects must be named "sugar", "Butter" and "Egg1" to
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
            UIManager.instance.LockScreen(2f);

            // The butter is parked 2 units above the bowl center before it is tapped.
            butterToPos = new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2f, 0);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1.0f, 0.0f, true);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Then, add 10-gram sugar.mp3"), 1.0f, 0.0f, true);
            // The 4.4 second delay queues the egg line after the sugar line.
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("and 3 eggs.mp3"), 1.0f, 4.4f, true);

            UIManager.instance.LockScreen(2.0f);
            // Only the sugar is enabled on entry; the butter and eggs wait for the ingredient
            // before them.
            sugar.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(delegate ()
            {
                EnableDragAndCollider(sugar);
                finger.transform.doJumpFinger(sugar.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0f, 2f, 0), 1.4f);

            });


            butter.transform.DOLocalMoveX(0f, enterTime);
            egg1.transform.DOLocalMoveX(2.33f, enterTime);
            egg2.transform.DOLocalMoveX(2.51f, enterTime);
            egg3.transform.DOLocalMoveX(2.91f, enterTime);
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // The eggs start disabled and are enabled only after the fourth butter cut.
            DisableDragAndCollider(egg1);
            DisableDragAndCollider(egg2);
            DisableDragAndCollider(egg3);
            eggSplitCount = 0;
            butterCuts = 0;

        }

        void Update()
        {
        }

        /// <summary>
        /// Tap handler; the butter is touchable only once butterAction has parked it.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "Butter":
                    {
                        cutButter();

                        // Touch is not disabled here, so the butter can be tapped again; cutButter
                        // hides it after the fourth tap.
                        finger.HideFinger();
                    }
                    break;
            }
        }
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            string name = spriteDrag.gameObject.name;
            Debug.Log("OnDragEndAction: " + name);
            switch (name)
            {
                case "Butter":
                    {
                        // The butter moves as soon as dragging begins, and its drag is turned off
                        // at once.
                        butterAction();

                        DisableDragAndCollider(spriteDrag.gameObject);
                        finger.HideFinger();

                    }
                    break;
                case "sugar":
                    {

                        finger.HideFinger();

                    }
                    break;
                case "Egg1":
                case "Egg2":
                case "Egg3":
                    {
                        // Raises the dragged egg to sorting order 102 so it draws above the bowl
                        // and the other eggs.
                        spriteDrag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 100 + 2;
                        finger.HideFinger();
                    }
                    break;

            }
        }
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            string name = spriteDrag.gameObject.name;
            Debug.Log("OnDragEndAction: " + name);
            switch (name)
            {
                case "Butter":
                    {
                        // Release also runs butterAction, which targets the same parked position.
                        butterAction();

                        DisableDragAndCollider(butter);
                    }
                    break;
                case "sugar":
                    {

                        SugarBoxAction(spriteDrag.gameObject);

                        DisableDragAndCollider(spriteDrag.gameObject);
                    }
                    break;
                case "Egg1":
                    {
                        eggAction(egg1);

                        // All three eggs are disabled while one is being cracked; eggSplit
                        // re-enables the other two when it finishes.
                        DisableDragAndCollider(egg1);
                        DisableDragAndCollider(egg2);
                        DisableDragAndCollider(egg3);
                        finger.HideFinger();

                    }
                    break;
                case "Egg2":
                    {
                        eggAction(egg2);

                        DisableDragAndCollider(egg1);
                        DisableDragAndCollider(egg2);
                        DisableDragAndCollider(egg3);
                        finger.HideFinger();
                    }
                    break;
                case "Egg3":
                    {
                        eggAction(egg3);

                        DisableDragAndCollider(egg1);
                        DisableDragAndCollider(egg2);
                        DisableDragAndCollider(egg3);
                        finger.HideFinger();
                    }
                    break;

            }
        }

        void SugarBoxAction(GameObject go)
        {
            // Hides the in-bowl sugar with an instant fade so it can fade in during the pour.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0);
            var seq = DOTween.Sequence();
            seq.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1f, bowl.transform.position.y + 2f, 0), .5f));
            // Rotating the box to 90 degrees tips it. The completion callback starts the particles
            // and the two-second fade-in together.
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 90f), .5f).OnComplete(delegate ()
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"), 1.0f, 0.0f, true);
                sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2f);
                sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            }));
            // Waits out the two-second fade before stopping the particles.
            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Stop();
            });
            seq.AppendInterval(.5f);
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), .5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"), 1.0f, 0.0f, true);
                // Sets the rotation to zero directly so the box leaves the scene upright.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.sugar5g);


                EnableDragAndCollider(butter);
                // The hint finger jumps from the butter to 2 units below it.
                finger.transform.doJumpFinger(butter.transform.position, new Vector3(butter.transform.position.x, butter.transform.position.y - 2f, 0), 1.4f);

                UIManager.instance.UnlockScreen();
            });
        }
        void eggAction(GameObject egg)
        {
            Debug.Log("eggAction: " + egg.name);
            var seq = DOTween.Sequence();
            // Moves the egg to 2 units right of and 1 unit above the bowl. The sound is delayed
            // 1.5 s, which lands during the shake that follows this one-second move.
            seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x + 2f, bowl.transform.position.y + 1f, 0), 1f));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit glass.mp3"), 1.0f, 1.5f, true);

            // A single shake of strength 1 over half a second.
            seq.Append(egg.transform.DOShakePosition(.5f, 1f, 1, 1f, false, false));
            seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2f, 0), 1f));
            seq.AppendCallback(() =>
            {
                eggSplit(egg);
            });
        }
        void eggSplit(GameObject egg)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3"), 1.0f, 0.0f, true);
            var seq = DOTween.Sequence();
            // Steps the egg sprite through egg1.png, egg2.png and egg3.png at half-second
            // intervals by changing the DynamicAsset url built from the module path and the step
            // path.
            seq.AppendCallback(() =>
            {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg1.png";
            });

            seq.AppendInterval(.5f);
            seq.AppendCallback(() =>
            {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg2.png";
            });
            seq.AppendInterval(.5f);
            seq.AppendCallback(() =>
            {
                // Shows the in-bowl object that belongs to this particular egg; each egg has its
                // own.
                if (egg == egg1)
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
            seq.AppendInterval(.5f);
            seq.AppendCallback(() =>
            {
                // Sorting order 101 keeps the shell drawn above other sprites while it slides
                // away.
                egg.GetComponent<SpriteRenderer>().sortingOrder = 101;
                // The shell slides 10 units right. Its completion check runs one second later,
                // after the counter below has already been incremented.
                egg.transform.DOBlendableMoveBy(new Vector3(10, 0, 0), 1f).OnComplete(delegate ()
                {
                    // Traced example: cracking the third egg raises the count from 2 to 3 in this
                    // callback. So when that egg's slide finishes, the check passes and the scene
                    // goes to step 3.
                    if (eggSplitCount >= 3)
                    {
                        SetMenuItem(MenuUI.Ingredient.egg3);

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow you are very talented.mp3"), 1.0f, 0.0f, true);

                        GoStep(3, true, true);
                    }
                });

                // Counts this egg and re-enables the other two eggs for dragging.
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
        /// <summary>
        /// Moves the butter to butterToPos over one second, then switches it to tap input with a
        /// bouncing finger hint.
        /// </summary>
        void butterAction()
        {
            butter.transform.DOMove(butterToPos, 1f).OnComplete(delegate ()
            {
                EnableTouchAndCollider(butter);

                finger.transform.doUpdownFinger(butter.transform.position);

            });
        }
        void cutButter()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1.0f, 0.0f, true);

            butterCuts++;
            // The sprite name follows the cut count; for example, the second tap loads butter2.png
            // and shows ButterInBowl2 under the bowl.
            butter.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter" + butterCuts + ".png";
            bowl.transform.Find("ButterInBowl" + butterCuts).gameObject.SetActive(true);

            // Four cuts finish the butter: it is hidden, and the eggs are enabled with a finger
            // hint from the first egg toward the bowl.
            if (butterCuts >= 4)
            {
                SetMenuItem(MenuUI.Ingredient.butter50g);

                butter.SetActive(false);

                EnableDragAndCollider(egg1);
                EnableDragAndCollider(egg2);
                EnableDragAndCollider(egg3);
                ScheduleManager.Schedule(delegate ()
                {
                    finger.transform.doJumpFinger(egg1.transform.position, bowl.transform.position + new Vector3(0f, 1f, 0), 1.4f);
                }, 0.5f, false, 1f);

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"), 1.0f, 0.0f, true);

            }
        }
    }
}
