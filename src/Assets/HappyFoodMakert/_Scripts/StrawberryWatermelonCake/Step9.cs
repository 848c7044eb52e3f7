/*
 * Drives one ingredient step as a chain of drags and taps, where each finished action enables the
 * next tool and moves the guide finger to it. The order is: milk box (drag, then tap to pour),
 * sugar (drag to pour), colour bottle (drag, then tap to drip), sugar box (drag, then tap its
 * cap), and spoon (drag to the bowl), which ends with the next button. Drag-begin, drag-end and
 * tap events are all dispatched on GameObject name, so the scene objects' names must match the
 * case labels exactly, including case. The milk fill level is counted in times, which DropMilk
 * advances and ResetOriData clears.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

namespace StrawberryWatermelonCake
{
    public class Step9 : StepBaseStrawberryWatermelonCake
    {
        public GameObject bowl;

        public GameObject sugar;
        public GameObject sugarInBowl;

        public GameObject milkBox;
        public GameObject milkInBox;
        public GameObject milkInBowl;

        public GameObject pourFlour;

        public GameObject colorBottle;
        public GameObject colorInBottle;
        /// <summary>
        /// Start position of colorInBottle, captured when the drip begins and written back after
        /// its move to the bowl, so the object ends up at the bottle again.
        /// </summary>
        Vector3 colorInBottleOriPos = Vector3.zero;
        public GameObject sugarBox;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl2;
        public GameObject cap;

        /// <summary>
        /// Number of DropMilk ticks since the last reset; milkInBowl's alpha is times / maxTimes,
        /// so 15 ticks give 0.5 and 30 give fully opaque.
        /// </summary>
        int times = 0;
        const int maxTimes = 30;

        protected override void Start()
        {
            base.Start();

            stepPath = "1_3/";
            // Only the milk box gets no begin-drag handler; the sugar, colour bottle, spoon and
            // sugar box get both begin and end handlers.
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;

            colorBottle.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            colorBottle.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;

            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            sugarBox.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            sugarBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        /// <summary>
        /// Slides the four tools in over enterTime. At first only the milk box becomes draggable,
        /// and the cap becomes tappable once the sugar box has arrived.
        /// </summary>
        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("To make the fresh rose cream.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("10-gram icing sugar.mp3"), 1, 2.6f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("into the measuring bowl.mp3"), 1, 7.6f);

            milkBox.transform.DOLocalMoveX(-2.71f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(milkBox);

                // The finger hint jumps from the milk box to a point 2 units above the bowl.
                FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero), (bowl.transform.position + new Vector3(0, 2, 0)), 1.4f);
            });
            sugar.transform.DOLocalMoveX(-0.63f, enterTime);

            colorBottle.transform.DOLocalMoveX(1.13f, enterTime);

            sugarBox.transform.DOLocalMoveX(2.76f, enterTime).OnComplete(() =>
            {
                EnableTouchAndCollider(cap);
            });
        }

        /// <summary>
        /// Clears the milk count and writes _Rect for times = 0, so w equals y at -1.055; the same
        /// formula at maxTimes would give -1.055 + 0.07033333 × 30 = 1.055.
        /// </summary>
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);

            DisableDragAndCollider(milkBox);

            DisableDragAndCollider(milkBox);

            times = 0;
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
        }

        void Update()
        {
        }

        /// <summary>
        /// Tap handler keyed on object name, and names not listed fall through. "MilkBox" pours and
        /// stops further taps on the box, "ColorBottle" starts the drip, and "Cap" opens the sugar
        /// box and brings in the spoon.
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
                    OnColorBottleAction();

                    break;
                case "Cap":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));

                    ExitScene(cap, Direction.Top);

                    // The spoon lands 1 unit right of and 2.03 units above the sugar box, and it
                    // becomes draggable only after it arrives.
                    sugarSpoon.transform.DOMove(sugarBox.transform.position + new Vector3(1, 2.13f - 0.1f, 0), enterTime).OnComplete(() =>
                    {
                        sugarSpoon.GetComponent<SpriteDrag>().enabled = true;

                        FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
                    });
                    break;


            }
        }

        /// <summary>
        /// Any drag start hides the finger. Picking up the spoon also sends the sugar box away and
        /// shows the sugar in the spoon.
        /// </summary>
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);

            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "SugarSpoon":
                    ExitScene(sugarBox, Direction.Right);

                    FingerScript.HideFinger(finger);

                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));

                    sugarInSpoon.SetActive(true);
                    break;
                case "sugar":
                    break;

            }
        }

        /// <summary>
        /// The released object stops being draggable in each case. The milk box and sugar box then
        /// move to a rest spot where they become tap targets instead.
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
                    // The bottle is passed as its own origin, so OnColorBtnAction leaves its
                    // position unchanged before moving it to (1, 0.5).
                    OnColorBtnAction(colorBottle);
                    break;
                case "SugarSpoon":
                    sugarSpoonAction();
                    spriteDrag.enabled = false;
                    break;
                case "SugarBox":
                    jamBoxAction();
                    spriteDrag.enabled = false;
                    break;

            }
        }

        /// <summary>
        /// The spoon's centre is placed half its collider width right of the sugar pile and 1.8
        /// above it; with a collider 2 wide, that is 1 unit right. The tipping animation runs only
        /// after this 1 s move ends.
        /// </summary>
        void sugarSpoonAction()
        {


            Sequence sequence = DOTween.Sequence();


            sequence.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2f, sugarInBowl.transform.position.y + 1.8f, 0), 1f));

            sequence.AppendCallback(() =>
            {
                sugarInSpoonAction(sugarSpoon);

            });
        }

        /// <summary>
        /// The step's last action. sugarInBowl appears at once, sugarInBowl2 fades in over 0.5 s,
        /// and on completion the spoon is emptied, both tools leave, rose_jam_50g is recorded and
        /// the next button shows.
        /// </summary>
        void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"), 1f, 0.5f);
            sugarInSpoon.GetComponent<TextureSwitch>().Play();


            sugarInBowl.SetActive(true);

            sugarInBowl2.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnComplete(() =>
            {

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                sugarInSpoon.SetActive(false);
                sugarInSpoon.GetComponent<TextureSwitch>().Stop();
                ExitScene(sugarSpoon, Direction.Right);

                ExitScene(sugarBox, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.rose_jam_50g);
                ShowNextButton();
            });


        }



        /// <summary>
        /// Moves the box to a fixed spot over 1 s, then makes it tappable so that a tap starts
        /// pouringMilk.
        /// </summary>
        void milkBoxAction()
        {
            milkBox.transform.DOMove(new Vector3(-1.27f, -0.24f, 0), 1f).OnComplete(() =>
            {
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }

        void jamBoxAction()
        {
            // The target is scaled by the reference canvas scale × 100: a localScale.x of 0.01
            // gives 1 and a target of (2.18, -0.16), while 0.02 gives (4.36, -0.32).
            float scale = transform.GetComponentInChildren<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100f;
            sugarBox.transform.DOMove(new Vector3(2.18f, -0.16f, 0) * scale, 1f).OnComplete(() =>
           {
               EnableTouchAndCollider(cap);
               FingerScript.doUpdownFinger(finger.transform, cap.transform.TransformPoint(Vector3.zero));
           });
        }

        /// <summary>
        /// Called every 1/30 s through InvokeRepeating. It sets alpha with zero duration, so the
        /// change is instant, and it cancels its own repeat when times reaches 30.
        /// </summary>
        void DropMilk()
        {
            times++;

            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);
            // The 1f makes the division floating point; integer division would leave alpha at 0
            // until the final tick.
            milkInBowl.GetComponent<SpriteRenderer>().DOFade(times * 1f / maxTimes, 0);

            if (times >= maxTimes)
            {
                CancelInvoke("DropMilk");

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
            }
        }

        /// <summary>
        /// Tilts the box -60° over 0.5 s and starts the drip. After 1 s it snaps the box upright,
        /// slides it out to x = 10 and enables the sugar. DropMilk's ticks, the first at 0 and the
        /// 30th at about 0.97 s, fall within that second.
        /// </summary>
        void pouringMilk()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
            Sequence sequence = DOTween.Sequence();
            sequence.Append(milkBox.transform.DORotate(new Vector3(0, 0, -60), 0.5f)).AppendCallback(() =>
            {
                milkInBox.SetActive(true);

                InvokeRepeating("DropMilk", 0f, 1f / 30f);

            }).
            AppendInterval(1).AppendCallback(() =>
            {

                milkBox.transform.DORotate(new Vector3(), 0);
                milkBox.transform.DOMoveX(10, 1f);
                milkInBox.SetActive(false);
                milkInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.cream300ml);
                EnableDragAndCollider(sugar);
            });
        }

        /// <summary>
        /// sugarInBowl is made transparent first, so its later 2 s fade starts from 0. The sequence
        /// lasts about 4 s: 0.5 s move, 0.5 s tilt, 2 s pour, 0.5 s wait and 0.5 s turn back.
        /// </summary>
        void SugarBoxAction(GameObject go)
        {
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0);


            Sequence sq = DOTween.Sequence();

            sq.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1.2f, bowl.transform.position.y + 2f, 0), 0.5f));

            // OnComplete is attached to the rotate tween itself, so the particles and fade start
            // only when the tilt reaches 90°.
            sq.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f).OnComplete(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));

                sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2f);
                sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;

            }));
            sq.AppendInterval(2f);
            sq.AppendCallback(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Stop(false);
            });
            sq.AppendInterval(0.5f);
            sq.Append(go.transform.DORotate(new Vector3(0, 0, 00), 0.5f));
            sq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));

                // Rotation is snapped to exactly zero before the exit. The callback then unlocks
                // the screen and hands control to the colour bottle.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.icing_sugar_5g);
                EnableDragAndCollider(colorBottle);
                FingerScript.doJumpFinger(finger.transform, colorBottle.transform.position, new Vector3(colorBottle.transform.position.x, colorBottle.transform.position.y - 2, 0), 1.4f);

                UIManager.instance.UnlockScreen();

            });

        }

        /// <summary>
        /// The screen stays locked while the bottle travels to (1, 0.5). It is unlocked and the
        /// bottle re-enabled for touch only when the move completes.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen();
            DisableTouchAndCollider(colorBottle);
            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();
            colorBottle.transform.DOMove(new Vector3(1, 0.5f, 0), 1f).OnComplete(() =>
            {
                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottle);
                FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
            });
            string[] audio = new string[] { "Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3", "Yummy.mp3", "Beautiful.mp3" };
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(audio));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        }

        /// <summary>
        /// Tilts the bottle 60°, then plays two drops in order, because Sequence.Append runs tweens
        /// one after another. A clone of colorInBottle takes 1.5 s to reach ColorInLittleBowl2,
        /// then the original takes 1 s to reach 0.5 above ColorInLittleBowl. The bowl must have
        /// children with those exact names: Transform.Find returns null otherwise, and .gameObject
        /// then throws.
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
                      GameObject newColorInBottle = GameObject.Instantiate(colorInBottle);
                      colorInBottleOriPos = colorInBottle.transform.position;

                      Sequence sequence = DOTween.Sequence();

                      GameObject colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                      newColorInBottle.transform.position = colorInBottleOriPos;
                      sequence.Append(newColorInBottle.transform.DOMove(colorInBowl2.transform.position, 1.5f).OnStart(() =>
                      {
                          newColorInBottle.SetActive(true);
                          AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"), 1f, 1);
                      })
                    .OnComplete(() =>
                     {
                         newColorInBottle.SetActive(false);
                         colorInBowl2.SetActive(true);
                     }));

                      GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                      sequence.Append(colorInBottle.transform.DOMove(colorInBowl.transform.position + new Vector3(0, 0.5f, 0), 1f).OnStart(() =>
                                          {
                                              colorInBottle.SetActive(true);
                                          })
                .OnComplete(() =>
                 {
                     AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));
                     colorInBottle.SetActive(false);
                     colorInBowl.SetActive(true);
                     // The drop is put back and the bottle set upright before the bottle slides
                     // out.
                     colorInBottle.transform.position = colorInBottleOriPos;
                     colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                     colorBottle.transform.DOMoveX(10, 1f).OnComplete(() =>
                     {

                         SetMenuItem(MenuUI.Ingredient.vanilla2drops);

                         UIManager.instance.UnlockScreen();
                         FingerScript.doJumpFinger(finger.transform, sugarBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);

                         // The sugar box becomes draggable, which starts the cap and spoon stage.
                         EnableDragAndCollider(sugarBox);

                     });
                 }));

                  });



        }

        protected override void OnNextButtonClick()
        {
            GoStep(10);
        }

    }
}
