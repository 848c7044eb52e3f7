/*
 * Lets the player pick a food colouring from a scrolling list and pour it into two small cups in
 * the bowl. Start slides the bowl in, scrolls the list into view and wires each list item to
 * OnColorBtnAction through a lockable click handle. Picking an item sets colorIndex and flies the
 * bottle to the centre. Tapping the bottle runs the pour, which builds the drop and cup sprite
 * paths from colorIndex. The screen is locked during each animated phase, and Next saves the
 * chosen index for later steps.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step19 : StepBaseMirrorCake
    {
        public GameObject bowl;
        public GameObject bowl2;

        public GameObject colorBottle;
        public GameObject colorInBottle;

        public GameObject itemParent;
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        /// <summary>
        /// Recorded before each pour so that the reused drop object can be put back afterwards.
        /// </summary>
        Vector3 colorInBottleOriPos = Vector3.zero;
        /// <summary>
        /// Zero-based colour derived from the chosen item's name; used in asset paths and saved
        /// when Next is clicked.
        /// </summary>
        int colorIndex = 0;

        protected override void Start()
        {
            base.Start();

            ExitScene(bowl2, Direction.Right);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's add 10-gram food coloring to each measuring cup.mp3"));

            bowl.transform.DOMoveX(0, enterTime).OnComplete(() =>
            {
                ScrollItems();
            });

            // Routes clicks on the shared next button to OnNextButtonClick.
            _nextButtonClick += OnNextButtonClick;

            initLock(itemParent, ItemType.eMirrorCakeFoodColor);
            ScheduleManager.Schedule(() =>
            {
               
            }, 1);
        }

        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, .0f);
        }

        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform item in itemParent.transform)
            {
                var go = item.gameObject;
                // Item names must parse as integers, or int.Parse throws; for example, item "0"
                // gets lock index 1.
                lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle clickHandle = go.transform.GetComponent<ButtonClickHandle>();
            if (clickHandle == null)
            {
                clickHandle = go.AddComponent<ButtonClickHandle>();
            }
            Transform canvas = GameObject.Find("Canvas/ShopCanvas").transform;
            clickHandle.popCanvas = canvas.transform;
            clickHandle.OnClick = OnColorBtnAction;

            // The InitLock result is ignored, and unlike Step16's lockItem, no lock prefab is
            // shown here.
            clickHandle.InitLock(type, idx, false, LockType.eVideoLock);
        }

        void Update()
        {
        }

        void ShowItem ( Transform item, bool show = true )
        {
            // Only the Image is toggled, so the item keeps its place in the layout.
            item.GetComponent<Image>().enabled = show;
        }

        void ResetItems()
        {
            foreach ( Transform item in itemsParent.transform )
            {
                ShowItem( item );
            }
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="colorBtnObj"></param>
        public void OnColorBtnAction( GameObject colorBtnObj )
        {
            UIManager.instance.LockScreen();

            // Example: item "3" gives colorIndex 2, bottle art coloring2.png, drop art
            // coloring/2.png and cup art cup_mix/mix2_1.png.
            int idx = int.Parse( colorBtnObj.name );
            colorIndex = idx - 1;
            Debug.Log("color index: " + idx);

            // Shows every item again and then hides only the chosen one, so changing the choice
            // restores the previous item.
            ResetItems();
            ShowItem( colorBtnObj.transform, false );

            // The bottle cannot be tapped during its 1 s flight; on arrival it is re-enabled, the
            // screen is unlocked and the finger hint points at it.
            DisableTouchAndCollider(colorBottle);

            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "food_coloring_bottle/coloring" + colorIndex + ".png";
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();
            colorBottle.transform.DOMove(new Vector3(1, 0.5f, 0), 1f).OnComplete( () =>
                {
                    UIManager.instance.UnlockScreen();

                    EnableTouchAndCollider(colorBottle);
                    FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
                } );

            string[] voices7 = new string[] { "Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3", "Yummy.mp3", "Beautiful.mp3" };
            // Seven voice-over alternatives are passed together as an array.
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices7));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("loading_1.mp3"));
        }

        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");

            DisableTouchAndCollider(colorBottle);

            FingerScript.HideFinger(finger);

            UIManager.instance.LockScreen();

            // The cap moves up to world y 10 as the tilt starts; its local position is reset only
            // after the bottle has left.
            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(()=> {
                GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                bottleCap.transform.DOMoveY(10, 0.5f);

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
            }).OnComplete(() =>
            {
                colorInBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "coloring/" + colorIndex + ".png";

                // A copy of the drop feeds the second cup; the copy is destroyed once its flight
                // ends.
                GameObject colorInBottle2 = GameObject.Instantiate(colorInBottle);
                colorInBottleOriPos = colorInBottle.transform.position;

                Sequence seq = DOTween.Sequence();
                GameObject colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                colorInBottle2.transform.position = colorInBottleOriPos;
                // Append returns the Sequence, so these OnStart and OnComplete handlers belong to
                // the whole sequence. The copy becomes visible when the sequence starts, and the
                // second cup is filled when the sequence ends at 1.8 s: the copy moves from 0 to
                // 1.5 s and the inserted tween from 0.3 to 1.8 s.
                seq.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position, 1.5f)).OnStart(()=> {
                        colorInBottle2.SetActive(true);

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
                    }).OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Beautiful.mp3"));
                        Destroy(colorInBottle2);

                        colorInBowl2.SetActive(true);
                        colorInBowl2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + colorIndex + "_1.png";
                        colorInBowl2.GetComponent<DynamicAsset>().LoadSprite();
                    });

                GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                // The original drop starts 0.3 s after the copy, and these callbacks belong to
                // this tween alone.
                seq.Insert(0.3f, colorInBottle.transform.DOMove(colorInBowl.transform.position, 1.5f).OnStart(()=> {
                    colorInBottle.SetActive(true);
                    })
                    .OnComplete(() =>
                    {
                        colorInBottle.SetActive(false);

                        colorInBowl.SetActive(true);
                        colorInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + colorIndex + "_1.png";
                        colorInBowl.GetComponent<DynamicAsset>().LoadSprite();

                        // Puts the drop and the bottle's rotation back so that another pour starts
                        // from the same pose.
                        colorInBottle.transform.position = colorInBottleOriPos;
                        colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                        colorBottle.transform.DOMoveX(10f, 1).OnComplete(() =>
                        {
                            GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                            bottleCap.transform.localPosition = Vector3.zero;

                            // Slides the list away by its own width, adds the colouring to the
                            // menu and shows Next.
                            scrollRect.DOLocalMoveX(itemsParent.GetComponent<RectTransform>().rect.width, 1f);
                            SetMenuItem( MenuUI.Ingredient.food_coloring2x3 );

                            ShowNextButton();

                            UIManager.instance.UnlockScreen();
                            EnableTouchAndCollider(colorBottle);
                        });
                    }));
            });
        }

        protected override void OnNextButtonClick()
        {
            // Step18's SugarBoxAction parses this same slot with int.Parse, so it has to stay the
            // numeric string of colorIndex.
            gameInstance.mixColorIndex[gameInstance.cakeCounter] = colorIndex.ToString();

            GoStep(20, true, true);
        }
    }
}
