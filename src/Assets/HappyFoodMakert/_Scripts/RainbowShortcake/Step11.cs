/*
 * Runs the cream-filling step as a fixed chain of actions: the milk box, then the sugar, then the
 * color bottle are each made interactive only when the previous action finishes. Start routes drag
 * events to OnDragBeginAction and OnDragEndAction, and Comeout slides the three tools in. A
 * finished drag moves the milk box or color bottle into a pouring position and turns on tapping;
 * OnClickSingle then starts the pour. A sugar drag pours straight away. Milk filling is timed by
 * DropMilk, which counts ticks in `times`. The color pour records the drop's start position in
 * `colorInBottleOriPos` and ends by showing the next button.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    /// <summary>
    /// Dispatches on GameObject names ("MilkBox", "sugar", "ColorBottle"), so scene objects must
    /// carry these exact names, case included.
    /// </summary>
    public class Step11 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugarInBowl;
        public GameObject milkBox;

        public GameObject colorBottle; 
        /// <summary>
        /// Milk stream shown only while the box is tilted in pouringMilk.
        /// </summary>
        public GameObject milkInBox;
        /// <summary>
        /// Bowl milk whose alpha DropMilk raises step by step.
        /// </summary>
        public GameObject milkInBowl;
        public GameObject pourFlour;

        /// <summary>
        /// Template drop: OnColorBottleAction clones it for the first drop, moves it for the
        /// second, then puts it back where it started.
        /// </summary>
        public GameObject colorInBottle;


        protected override void Start()
        {
            base.Start();
            // Runs after base.Start, so anything base.Start reads from stepPath sees the value it
            // had before this assignment.
            stepPath = "1_3/";
            // The milk box gets only an end-drag handler, while sugar and the color bottle also
            // get a begin-drag handler that hides the finger hint.
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            colorBottle.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            colorBottle.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3", true));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("To make the fresh cream filling.mp3", true));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("10-gram icing sugar and 2 drops of vanilla extract.mp3", true), 1f, 4.6f);
            UIManager.instance.LockScreen(2);

            // Only the milk box becomes draggable when its slide-in finishes; sugar and the color
            // bottle stay inert until SugarBoxAction and pouringMilk enable them.
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(milkBox);

                FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);
            });

            sugar.transform.DOLocalMoveX(0.33f, enterTime);
            colorBottle.transform.DOLocalMoveX(2.42f, enterTime);
        }


        /// <summary>
        /// DropMilk ticks counted so far; at maxTimes = 30 ticks, 1/30 s apart, the fill takes
        /// about one second.
        /// </summary>
        int times;
        int maxTimes = 30;
        Vector3 colorInBottleOriPos = Vector3.zero;
        /// <summary>
        /// Resets the milk fill to empty: the tick counter goes to zero and the bowl material's
        /// _Rect is set to its start value.
        /// </summary>
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(milkBox);
            times = 0;
            // With times = 0 the fourth component is -1.055; the same formula in DropMilk reaches
            // -1.055 + 0.07033333 × 30 = 1.055 at the last tick.
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, (-1.055f) + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);
            // Going through materials rather than sharedMaterials makes Unity give this renderer
            // its own material instance, so other renderers are unaffected.
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
        }



        private void Update()
        {
            
        }

        /// <summary>
        /// Tap handler keyed on the object's name; touch is turned off first thing in each case so
        /// a second tap cannot start the pour again.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "MilkBox":
                    pouringMilk();
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(finger);
                    break;

                case "ColorBottle":
                    DisableTouchAndCollider(go);
                    OnColorBottleAction();
                    break;
            }
        }

        /// <summary>
        /// Hides the finger hint as soon as a drag starts; the sugar case does nothing more.
        /// </summary>
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "sugar":
                    break;
            }
        }

        /// <summary>
        /// Runs the step action on any drag end, wherever the object is dropped: no position check
        /// happens here. Dragging is turned off so each object can be dragged only once.
        /// </summary>
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "MilkBox":
                    milkBoxAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;


                case "sugar":
                    DisableDragAndCollider(spriteDrag.gameObject);
                    SugarBoxAction(spriteDrag.gameObject);

                    break;

                case "ColorBottle":
                    DisableDragAndCollider(spriteDrag.gameObject);
                    OnColorBtnAction(colorBottle);
                    break;


            }
        }

        /// <summary>
        /// Moves the box to a fixed world point over 1 s, then switches from dragging to tapping
        /// and shows a bouncing finger on the box.
        /// </summary>
        void milkBoxAction()
        {
            milkBox.transform.DOMove(new Vector3(-1.33f, -0.31f, 0), 1f).OnComplete(() =>
            {
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }

        /// <summary>
        /// Each tick sets the bowl milk alpha to times/maxTimes at once (duration 0); for example,
        /// tick 15 gives alpha 0.5. The repeat stops at maxTimes.
        /// </summary>
        void DropMilk()
        {
            times++;
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, (-1.055f) + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);

            milkInBowl.GetComponent<SpriteRenderer>().DOFade(times * 1.0f / maxTimes, 0);

            if (times >= maxTimes)
            {
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3", true));
            }
        }
        /// <summary>
        /// Tilts the box, starts DropMilk every 1/30 s, waits 1 s, then rights the box and sends it
        /// off screen. DropMilk keeps running on its own timer until it reaches maxTimes, and the
        /// sequence does not wait for it.
        /// </summary>
        void pouringMilk()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3", true));
            Sequence seq = DOTween.Sequence();
            seq.Append(milkBox.transform.DORotate(new Vector3(0, 0, -60), 0.5f));

            seq.AppendCallback(() =>
            {
                milkInBox.SetActive(true);
                // First DropMilk tick runs with no delay, so the bowl begins filling at the moment
                // the stream appears.
                InvokeRepeating("DropMilk", 0, 1f / 30);
            });

            seq.AppendInterval(1f);

            seq.AppendCallback(() =>
            {
                milkBox.transform.DORotate(new Vector3(0, 0, 0), 0);
                milkBox.transform.DOMoveX(10f, 1);
                milkInBox.SetActive(false);
                milkInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.cream300ml);
                // Sugar becomes draggable only here, after the milk pour.
                EnableDragAndCollider(sugar);
            });
        }
        /// <summary>
        /// Moves the sugar to 1.2 right of and 2 above the bowl and tips it 90°. It pours particles
        /// while the bowl sugar fades in over 2 s, waits a further 0.5 s, rights it, then sends it
        /// off and enables the color bottle.
        /// </summary>
        void SugarBoxAction(GameObject go)
        {
            // Alpha is set to 0 before the renderer is enabled inside the callback, so the sugar
            // appears only through the 2 s fade.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0);
            Sequence seq = DOTween.Sequence();
            seq.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1.2f, bowl.transform.position.y + 2f, 0), 0.5f));
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f).OnComplete(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3", true));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 3.mp3", true));

                sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2);
                sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;

            }));

            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Stop();
            });
            seq.AppendInterval(0.5f);

            seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));

            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3", true));
                // Snaps rotation to exactly zero after the tween before the object leaves the
                // scene.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.icing_sugar_5g);

                EnableDragAndCollider(colorBottle);
                // Finger hint jumps from the bottle to 2 units below it.
                FingerScript.doJumpFinger(finger.transform, colorBottle.transform.position, new Vector3(colorBottle.transform.position.x, colorBottle.transform.position.y - 2, 0), 1.4f);
                UIManager.instance.UnlockScreen();
            });
        }



        /// <summary>
        /// Places the bottle at the given button's position, loads its sprite, and moves it to (1,
        /// 0.5) over 1 s. Tapping is enabled only once it arrives; until then the screen stays
        /// locked. Called from OnDragEndAction with colorBottle itself, so the position copy leaves
        /// it where it was released.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen();
            DisableTouchAndCollider(colorBottle);
            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();

            colorBottle.transform.DOMove(new Vector3(1, 0.5f, 0), 1).OnComplete(() =>
            {

                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottle);
                FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
            });




            string[] voiceArr = { "Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3", "Yummy.mp3", "Beautiful.mp3" };


            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voiceArr, true));

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
        }


        /// <summary>
        /// Tilts the bottle 60°, then plays two drops in order. A clone of the template drop moves
        /// to ColorInLittleBowl2 over 1.5 s, then the template moves to 0.5 above ColorInLittleBowl
        /// over 1 s. Each bowl layer is shown when its drop arrives. After the second drop the
        /// bottle rights itself and leaves, and the next button appears.
        /// </summary>
        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen();

            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(() =>
            {

            }).OnComplete(() =>
            {
                GameObject colorInBottle2 = GameObject.Instantiate(colorInBottle);
                // Stored before the template moves so it can be put back after the second drop.
                colorInBottleOriPos = colorInBottle.transform.position;
                Sequence seq = DOTween.Sequence();
                // Transform.Find with a plain name searches only direct children of bowl and
                // returns null if none matches, which makes the .gameObject access throw.
                GameObject colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                colorInBottle2.transform.position = colorInBottleOriPos;
                seq.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position, 1.5f)
                    .OnStart(() =>
                    {
                        colorInBottle2.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3", true), 1f, 1f);
                    })
                    .OnComplete(() =>
                    {
                        colorInBottle2.SetActive(false);
                        colorInBowl2.SetActive(true);
                    }));

                GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;

                seq.Append(colorInBottle.transform.DOMove(colorInBowl.transform.position + new Vector3(0, 0.5f, 0), 1f)
                    .OnStart(() =>
                    {
                        colorInBottle.SetActive(true);

                    })
                    .OnComplete(() =>
                    {
                        colorInBottle.SetActive(false);
                        colorInBowl.SetActive(true);
                        colorInBottle.transform.position = colorInBottleOriPos;
                        colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);


                        colorBottle.transform.DOMoveX(10f, 1).OnComplete(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3", true));
                            SetMenuItem(MenuUI.Ingredient.vanilla2drops);
                            ShowNextButton();
                            UIManager.instance.UnlockScreen();
                            EnableTouchAndCollider(colorBottle);
                        });




                    }));

            });
        }

        /// <summary>
        /// Advances to step 12; the two true flags are passed through to GoStep unchanged.
        /// </summary>
        protected override void OnNextButtonClick()
        {
            GoStep(12, true, true);
        }
    }
}
