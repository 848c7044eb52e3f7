/*
 * Runs the food-coloring step: the color buttons get shop locks, and picking one loads the
 * matching bottle sprite and flies the bottle to the middle of the screen. Tapping the bottle tips
 * it, lifts the cap and animates two drops into the bowl. After that the bottle and the button
 * strip slide away and the next button appears. The chosen index is kept in colorIndex from the
 * button tap to the pour, and is written to gameInstance.mixColorIndex on next so Step5 can build
 * its coloring paths from it. The screen stays locked while each of these animations runs.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step4 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject colorBottle;
        public GameObject colorInBottle;
        public GameObject itemParent;
        //
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;
        //
        private int colorIndex = 0;
        /// <summary>
        /// World position of the drop before it moves, so the drop can be put back once it reaches
        /// the bowl.
        /// </summary>
        private Vector3 colorInBottleOriPos = Vector3.zero;

        protected override void Start()
        {
            base.Start();
            _nextButtonClick += OnNextButtonClick;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("add 2 drops of food coloring.mp3"));
            initLock(itemParent, ItemType.eRainbowShortcakeFoodColor);
            // The strip scrolls to its left end one second after the step starts, taking 1.5
            // seconds.
            ScheduleManager.Schedule(() =>
            {
               ScrollItems();
            }, 1f);
        }

        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0f);
        }

        //向渲染器中添加itemType接口组件
        private void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform ingredientChild in itemParent.transform)
            {
                var item = ingredientChild.gameObject;
                // Child names must be integers or int.Parse throws. The lock index is one higher
                // than the name, so child "0" gets lock index 1, while the same button later gives
                // colorIndex 0.
                lockItem(item, type, int.Parse(item.name) + 1);
            }
        }

        //单个添加
        private void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle itemTouchHandle;
            itemTouchHandle = go.transform.GetComponent<ButtonClickHandle>();
            if (itemTouchHandle == null)
            {
                itemTouchHandle = go.AddComponent<ButtonClickHandle>();
            }
            // Looked up by path once per item; if the object is missing, .transform throws a
            // NullReferenceException.
            Transform popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
            itemTouchHandle.popCanvas = popCanvas.transform;
            // Taps on any of these items go to OnColorBtnAction with the tapped object.
            itemTouchHandle.OnClick = OnColorBtnAction;
            itemTouchHandle.InitLock(type, idx);
        }

        void Update()
        {
        }

        private void ShowItem(Transform item, bool show = true)
        {
            item.GetComponent<UnityEngine.UI.Image>().enabled = show;
        }

        /// <summary>
        /// Turns the Image back on for every child of itemsParent, so only the most recently tapped
        /// button ends up hidden.
        /// </summary>
        private void ResetItems()
        {
            foreach (Transform go in itemsParent.transform)
            {
                ShowItem(go);
            }
        }

        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            // The screen stays locked until the bottle finishes flying in.
            UIManager.instance.LockScreen();
            int btnIndex = int.Parse(colorBtnObj.name);
            colorIndex = btnIndex;
            Debug.Log("color index: " + btnIndex);
            ResetItems();
            ShowItem(colorBtnObj.transform, false);
            DisableTouchAndCollider(colorBottle);
            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            // For button "3" this loads coloring_bottle/3.png under the module and step paths.
            colorBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "coloring_bottle/" + btnIndex + ".png";
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("loading_3.mp3"));
            // The bottle starts at the button and travels to world point (1, 0.5, 0) over one
            // second; only then does it become touchable and the finger hint appear.
            colorBottle.transform.DOMove(new Vector3(1, 0.5f, 0), 1)
                .OnComplete(() =>
                {
                    UIManager.instance.UnlockScreen();
                    EnableTouchAndCollider(colorBottle);
                    FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
                });

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 3.mp3"));
        }

        /// <summary>
        /// Tips the bottle 60 degrees over 0.5 s while the cap rises to world y 10, and starts the
        /// pour once the tilt ends.
        /// </summary>
        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen();
            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f, RotateMode.Fast)
                .OnStart(() =>
                {
                    GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                    bottleCap.transform.DOMoveY(10, 0.5f);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
                }).OnComplete(() =>
                {
                    // The drop's url is set before the drop is cloned, and its position is
                    // recorded before either drop moves, so both drops start from the same point
                    // with the same color.
                    colorInBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "coloring/" + colorIndex + ".png";
                    var colorInBottle2 = UnityEngine.GameObject.Instantiate(colorInBottle);
                    colorInBottleOriPos = colorInBottle.transform.position;
                    Sequence sequence = DOTween.Sequence();
                    var colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                    colorInBottle2.transform.position = colorInBottleOriPos;
                    // OnStart and OnComplete here are chained on the sequence returned by Append,
                    // not on the move. So the clone appears when the sequence starts and swaps
                    // into ColorInLittleBowl2 only when the whole sequence ends at 1.8 s: the 0.3
                    // s offset below plus its 1.5 s move.
                    sequence.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position, 1.5f))
                        .OnStart(() =>
                        {
                            colorInBottle2.SetActive(true);
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
                        })
                    .OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
                        colorInBottle2.SetActive(false);
                        colorInBowl2.SetActive(true);
                        colorInBowl2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "coloring_bowl/" + colorIndex + ".png";
                        colorInBowl2.GetComponent<DynamicAsset>().LoadSprite();
                    });
                    var colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                    // The second drop leaves 0.3 s after the first. Its handlers belong to its own
                    // move, and on completion they put the drop back, straighten the bottle and
                    // send it off to x = 10.
                    sequence.Insert(0.3f, colorInBottle.transform.DOMove(colorInBowl.transform.position, 1.5f)
                        .OnStart(() =>
                        {
                            colorInBottle.SetActive(true);
                        })
                         .OnComplete(() =>
                          {
                              colorInBottle.SetActive(false);
                              colorInBowl.SetActive(true);
                              colorInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "coloring_bowl/" + colorIndex + ".png";
                              colorInBowl.GetComponent<DynamicAsset>().LoadSprite();
                              colorInBottle.transform.position = colorInBottleOriPos;
                              colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                              colorBottle.transform.DOMoveX(10, 1).OnComplete(() =>
                              {
                                  GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                                  bottleCap.transform.localPosition = Vector3.zero;
                                  // Moves the button strip to a local x equal to itemsParent's
                                  // width, then unlocks the screen and shows the next button.
                                  scrollRect.DOLocalMoveX(itemsParent.GetComponent<RectTransform>().rect.width, 1f);
                                  SetMenuItem(MenuUI.Ingredient.food_coloring2x3);
                                  ShowNextButton();
                                  UIManager.instance.UnlockScreen();
                                  EnableTouchAndCollider(colorBottle);
                              });
                          }));
                });
        }

        protected override void OnNextButtonClick()
        {
            // Step5 reads this entry for the same cakeCounter to build its coloring paths.
            gameInstance.mixColorIndex[gameInstance.cakeCounter] = colorIndex.ToString();
												GoStep(5, true, true);
        }
    }
}
