/*
 * Runs the step where the player picks a food colouring and pours it into the second measuring
 * cup. Start slides the first cup in and scrolls the colour list into view. It also attaches a
 * locked click handler to every colour button. A button click records the colour in colorIndex and
 * flies a matching bottle to the centre. A tap on the bottle then plays the pour into both small
 * bowls and shows the Next button. Next saves colorIndex for the current cake so later steps can
 * build their image paths from it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Events;
using DragAction = SpriteDrag.DragAction;


namespace MirrorCake
{
    public class Step21 : StepBaseMirrorCake
    {
        public GameObject bowl;
        public GameObject bowl2;
        public GameObject colorBottle;
        public GameObject colorInBottle;

        /// <summary>
        /// Where the original colour drop sits before it animates, saved so it can be put back
        /// after the pour.
        /// </summary>
        private Vector3 colorInBottleOriPos = Vector3.zero;
        public GameObject itemParent;

        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        /// <summary>
        /// Zero-based colour chosen by the last button click: the button's numeric name minus one.
        /// It picks the bottle, drop and bowl images and is saved on Next.
        /// </summary>
        private int colorIndex;
        #region Unity events
        protected override void Start()
        {
            base.Start();

            // Loads the finished first-colour mixture for this cake into the cup before it slides
            // out to the left.
            bowl2.transform.Find("Mixture").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_4.png";

            ExitScene(bowl2, Direction.Left);

            // The colour list scrolls only after the cup has finished entering.
            bowl.transform.DOMoveX(0, enterTime).OnComplete(() =>
            {
                ScrollItems();
            });
            _nextButtonClick += OnNextButtonClick;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's add 10-gram food coloring to each measuring cup.mp3"));

            this.initLock(this.itemParent, ItemType.eMirrorCakeFoodColor);
            ScheduleManager.Schedule(() =>
            {
            }, 1f);
        }

        void ScrollItems() {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0);
        }

        /// <summary>
        /// Each child of itemParent must be named with an integer, or int.Parse throws. A child
        /// named "0" gets lock index 1.
        /// </summary>
        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform item in itemParent.transform)
            {
                GameObject go = item.gameObject;

                this.lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        /// <summary>
        /// Reuses an existing ButtonClickHandle or adds one, then routes its clicks to
        /// OnColorBtnAction. GameObject.Find must locate Canvas/ShopCanvas, or reading .transform
        /// on the null result throws.
        /// </summary>
        void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle buttonClickHandle = go.transform.GetComponent<ButtonClickHandle>();
            if (buttonClickHandle == null)
            {
                buttonClickHandle = go.AddComponent<ButtonClickHandle>();
            }

            var popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
            buttonClickHandle.popCanvas = popCanvas.transform;
            buttonClickHandle.OnClick = OnColorBtnAction;

            buttonClickHandle.InitLock(type, idx, false, LockType.eVideoLock);
        }



        void Update()
        {
        }
        #endregion
        #region Methods

        void ShowItem(Transform item, bool show = true)
        {
            item.GetComponent<Image>().enabled = show;
        }

        /// <summary>
        /// Turns the Image back on for every list item, so only one item at a time stays hidden.
        /// </summary>
        void ResetItems()
        {
            foreach (Transform item in this.itemsParent)
            {
                ShowItem(item, true);
            }

        }
        /// <summary>
        /// Example: a button named "3" gives colorIndex 2 and loads coloring2.png. The screen stays
        /// locked until the bottle's one-second move finishes. The clicked item is hidden after
        /// ResetItems so the bottle appears to have been lifted out of the list.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen(-1f);
            int index = int.Parse(colorBtnObj.name);
            colorIndex = index - 1;
            Debug.Log("color index: " + index);
            this.ResetItems();
            this.ShowItem(colorBtnObj.transform, false);

            // Taps on the bottle are blocked while it flies in; they are re-enabled in the move's
            // OnComplete together with the finger hint.
            DisableTouchAndCollider(colorBottle.gameObject);

            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "food_coloring_bottle/coloring" + colorIndex + ".png";
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();
            colorBottle.transform.DOMove(new Vector3(1f, 0.5f, 0), 1).OnComplete(() =>
            {
                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottle);
                FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
            });
            String[] voices = {"Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3", "Yummy.mp3", "Beautiful.mp3"};
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices[UnityEngine.Random.Range(0, voices.Length)]));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("loading_1.mp3"));
        }

        /// <summary>
        /// Tilts the bottle 60 degrees, throwing the cap upward as the tilt starts. When the tilt
        /// ends, the pour runs as a sequence. A clone of the colour drop heads for
        /// ColorInLittleBowl2 at once. The original drop heads for ColorInLittleBowl 0.3 s later,
        /// so the whole sequence lasts 1.8 s.
        /// </summary>
        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen(-1f);

            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(() =>
            {
                var bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                bottleCap.transform.DOMoveY(10, 0.5f);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
            }).OnComplete(() =>
            {
                // The URL is set before Instantiate, and the position is recorded before either
                // drop moves.
                colorInBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "coloring/" + colorIndex + ".png";

                var colorInBottle2 = GameObject.Instantiate(colorInBottle);
                colorInBottleOriPos = colorInBottle.transform.position;

                var seq = DOTween.Sequence();

                var colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                colorInBottle2.transform.position = colorInBottleOriPos;
                // Append returns the Sequence, so these OnStart and OnComplete callbacks belong to
                // the whole 1.8 s sequence, not just the clone's move. The clone is therefore
                // destroyed only once both drops have landed.
                seq.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position, 1.5f)).OnStart(()=>{
                    colorInBottle2.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
                }).OnComplete(()=>{
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Beautiful.mp3"));
                    Destroy(colorInBottle2);
                    colorInBowl2.SetActive(true);
                    colorInBowl2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + colorIndex + "_1.png";
                    colorInBowl2.GetComponent<DynamicAsset>().LoadSprite();
                });

                var colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                seq.Insert(0.3f, colorInBottle.transform.DOMove(colorInBowl.transform.position, 1.5f).OnStart(() =>
                {
                    colorInBottle.SetActive(true);
                }).OnComplete(() =>
                {
                    colorInBottle.SetActive(false);
                    colorInBowl.SetActive(true);
                    colorInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + colorIndex + "_1.png";
                    colorInBowl.GetComponent<DynamicAsset>().LoadSprite();

                    // Returns the drop and the bottle to their starting pose, and puts the cap
                    // back at local zero after the bottle leaves. A later tap can then replay the
                    // animation from the same state.
                    colorInBottle.transform.position = colorInBottleOriPos;
                    colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                    colorBottle.transform.DOMoveX(10, 1f).OnComplete(() =>
                    {
                        var bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                        bottleCap.transform.localPosition = Vector3.zero;

                        // Slides the colour list out by the width of its content.
                        scrollRect.DOLocalMoveX(this.itemsParent.GetComponent<RectTransform>().rect.width, 1);

                        this.SetMenuItem(MenuUI.Ingredient.vanilla2drops);

                        ShowNextButton();
                        UIManager.instance.UnlockScreen();
                        this.EnableTouchAndCollider(colorBottle.gameObject);
                    });
                }));
            });
        }

        protected override void OnNextButtonClick()
        {
            // Stored as a string per cake; Step21_1 and Step22 concatenate it into their cup_mix
            // and jam paths.
            gameInstance.mixColor2Index[gameInstance.cakeCounter] = colorIndex.ToString();

            this.GoStep("21_1");
        }
        #endregion

    }
}
