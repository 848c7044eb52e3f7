/*
 * Runs the decoration stage and then hands off to the candle-lighting and later stages, which are
 * components on the same object. ShowItems fills a horizontal bar with icons for one category.
 * Picking an icon checks visibility and purchase rights, then showDecoration creates or updates a
 * sprite for that category. sortName and itemIndex hold the current pick, and candles tracks the
 * spawned candles for lighting, resetting and extinguishing; Step26 reads it through
 * AllCandlesOnFire. Each Next press advances step, switching from decorating to lighting (Step26),
 * to Step27, and finally to GoEat. GoEat captures the decorated cake into painters before leaving
 * for the Eat scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using Unity;

namespace MirrorCake
{
    public class Step25 : StepBaseMirrorCake
    {

        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;
        public Transform drawSprinkles;
        public Transform sortParent;
        public Transform candleSortParent;
        public GameObject decoSortBox;
        public GameObject candleSortBox;
        public GameObject itemBox;
        public Transform deco;

        public ScreenCaptureRect decorationCapture;

        [Space]
        public RenderTexturePainter eatStepBasePainter;
        public RenderTexturePainter eatStepDecorationPainter;
        public RenderTexturePainter eatStepKnifeForkPainter;
        public RenderTexturePainter eatStepCandlesPainter;

        [Space]
        public Transform iceBase;
        public Transform knifeForkBase;
        public Transform candlesBase;
        public Transform decorationBase;

        /// <summary>
        /// Holds every candle clone made by showCandles. Reset empties it, and the candle queries
        /// below read it.
        /// </summary>
        private List<GameObject> candles;

        /// <summary>
        /// Each non-empty entry becomes the URL of the matching IceN object. showIce maps index 0
        /// to Ice1.
        /// </summary>
        public string[] icePaths;

        public GameObject[] sugarInCake;

        /// <summary>
        /// Maps category toggle names to 1-based numbers. initLock subtracts one from them to get
        /// lock indices, so every child of candleSortParent must be named with one of these keys.
        /// </summary>
        protected Dictionary<string, int> decoSort = new Dictionary<string, int>
        {
            { "Candy", 1 },
            { "Fruit", 2 },
            { "Sprinkles", 3 },
            { "Candles", 4 },
            { "SparklingCandles", 5 },
        };

        string sortName = "";
        int itemIndex = 0;

        /// <summary>
        /// step is incremented before OnNextButtonClick's switch, so the first press from the
        /// starting value 1 runs case 2.
        /// </summary>
        int step = 1;

        protected override void Start()
        {
            base.Start();
            // Step25 sets this static flag to true here, and Step26 sets it to false in its own
            // Start.
            DragAndScale.usefull = true;

            sugarInCake[0].GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_3.png";
            sugarInCake[1].GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/flower_jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + ".png";

            DragAndScale.dragRect = transform.Find("Canvas/DragRect").GetComponent<RectTransform>();
            // After the URLs are set, the ice layers are shown, the arrival sounds play, and the
            // bar opens on the Candles category.
            showIce(icePaths);

            AudioManager.Instance.PlaySoundEffect(
                AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.
                                                  GetVoiceOverPath("Time to decorate.mp3"));
            ShowItems("Candles");
            ScrollItems();

            string hatResPath = "which_hat/9/cake/";
            string pngStr = ".png";

            //candles lock
            initLock(candleSortParent.gameObject, ItemType.eStrawberryWatermelonCakeDecoSprinkles);

            candles = new List<GameObject>();
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnEnable()
        {
            base.OnEnable();
        }
    
        void OnDisable()
        {
            base.OnDisable();
        }

        private void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform child in itemParent.transform)
            {
                
                GameObject item = child.gameObject;
                // A child name missing from decoSort throws a KeyNotFoundException.
                lockItem(item, type, decoSort[item.name] - 1);
            }
        }

        /// <summary>
        /// Reuses an existing click handle or adds one, then points its pop-up at the shop canvas,
        /// which is looked up by path each time.
        /// </summary>
        private void lockItem(GameObject go, ItemType type, int idx)
        {
            ScrollRectItemClickHandle handle = go.transform.GetComponent<ScrollRectItemClickHandle>();
            if (handle == null)
            {
                handle = go.AddComponent<ScrollRectItemClickHandle>();
            }

            Transform shopCanvas = GameObject.Find("Canvas/ShopCanvas").transform;

            handle.popCanvas = shopCanvas.transform;
            handle.OnClick = OnSortToggle;

            handle.InitLock(type, idx, false, LockType.eVideoLock);
        }

        private void showIce(string[] paths)
        {
            int idx = 1;
            // Entries that are null or empty are skipped, but numbering still follows the array
            // index, so paths[2] always goes to Ice3.
            for (int i = 0; i < paths.Length; ++i)
            {
                if (paths[i] != null && paths[i].Length > 0)
                {
                    string name = "Ice" + (i+1);
                    GameObject iceGo = transform.Find("Game/Tool/Decorations/" + name).gameObject;
                    iceGo.GetComponent<DynamicAsset>().url = paths[i];
                    iceGo.SetActive(true);

                    idx++;
                }
            }
        }

        public void OnSortToggle(GameObject toggle)
        {
            // Acts only when a toggle is switched on. Toggling the bar also resets the sprinkle
            // display index to 0.
            if (toggle.GetComponent<Toggle>().isOn)
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.
                                                      GetSoundPath("Click button.mp3"));
                ShowItems(toggle.gameObject.name);
                ScrollItems();

                DrawSprinkle ds = drawSprinkles.GetComponent<DrawSprinkle>();
                ds.displayIndex = 0;
            }

        }

        private void ScrollItems()
        {
            ScheduleManager.Schedule(delegate
            {
                // Scrolls the item bar back to its left edge, with 1.5f passed as the scroll's
                // time value.
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0f);
        }

        private void SetItemType(string pSortName)
        {
            // Only the two candle categories change itemType. Any other name keeps whatever value
            // was set before. Matching uses the original casing, before ShowItems lowers it.
            switch (pSortName)
            {
                case "Candles":
                    GameData.instance.itemType = ItemType.eMirrorCakeDecoCandles;
                    break;
                case "SparklingCandles":
                    GameData.instance.itemType = ItemType.eMirrorCakeDecoSparklingCandles;
                    break;
                default:
                    break;
            }
        }

        private void ShowItems(string pSortName)
        {
            SetItemType(pSortName);

            // From here on the name is lowercase. For example, "SparklingCandles" becomes
            // "sparklingcandles", which is the form used for icon paths and in showDecoration's
            // cases.
            sortName = pSortName.ToLower();
            Debug.Log("sortName: " + sortName);
            UIManager.DestroyChildren(itemsParent);
            int idx = 1;
            int count = 0;
            int scrollRectIdx = 0;
            // Loads icons 1, 2, 3 and so on until one is missing. The first missing number ends
            // the bar, so a gap in the numbering hides every icon after it.
            while (true) //rect item in a sort
            {
                Sprite sp = GetIconSprite(sortName, idx);

                if (sp != null)
                {
                    GameObject clone = Instantiate(scrollItem.gameObject);
                    Transform cloneTr = clone.transform;
                    cloneTr.SetParent(itemsParent);
                    cloneTr.localScale = Vector3.one;
                    // Clones are named with a zero-based index that OnClickItem parses back. The
                    // icon files themselves are numbered from 1.
                    clone.name = count.ToString();

                    clone.SetActive(true);

                    Image icon = cloneTr.Find("Icon").GetComponentInChildren<Image>();
                 

                    icon.sprite = sp;

                    ScrollRectItemClickHandle handle = clone.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (handle == null)
                    {
                        handle = clone.AddComponent<ScrollRectItemClickHandle>();
                    }
    
                    Transform shopCanvas = GameObject.Find("Canvas/ShopCanvas").transform;

                    handle.popCanvas = shopCanvas.transform;
                    handle.OnClick = OnClickItem;

                    // The lock index is zero-based, matching the sortItemIndex that OnClickItem
                    // checks against rights.
                    handle.InitLock(GameData.instance.itemType, scrollRectIdx, true, LockType.eVideoLock);


                    idx++;
                    count++;
                    scrollRectIdx++;
                }
                else
                    break;
            }

            GridLayoutGroup glp = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform rect = itemsParent.GetComponent<RectTransform>();
            // Sizes the content to fit its cells. Example: 5 items with cell width 100, spacing 10
            // and padding 20+20 gives 5*110+40 = 590.
            rect.sizeDelta = new Vector2(count * (glp.cellSize.x + glp.spacing.x)
                + glp.padding.left + glp.padding.right, glp.cellSize.y);
            // Setting the pivot and anchors to the left middle makes the content start at the
            // bar's left edge and grow to the right.
            rect.pivot = new Vector2(0, 0.5f);
            rect.anchorMin = new Vector2(0, 0.5f);
            rect.anchorMax = new Vector2(0, 0.5f);
        }

        /// <summary>
        /// Compares only x values. GetWorldCorners returns the bottom-left corner at index 0 and
        /// the top-right at index 2, and each side allows 5 units of slack.
        /// </summary>
        private bool FullVisible(Transform subRect, Transform rect)
        {
            bool full = false;

            Vector3[] subRectCorners = new Vector3[4];
            Vector3[] rectCorners = new Vector3[4];

            subRect.GetComponent<RectTransform>().GetWorldCorners(subRectCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(rectCorners);
            if (subRectCorners[0].x > rectCorners[0].x - 5 &&
                subRectCorners[2].x < rectCorners[2].x + 5)
            {
                full = true;
            }

            return full;

        }

        protected override void OnClickItem(GameObject clickedItem)
        {

            int index = int.Parse(clickedItem.name);
            int sortItemIndex = index;


            // An item counts only if it lies fully inside the visible bar and its rights check
            // passes. Otherwise the click just marks the handle as clicked.
            if (FullVisible(clickedItem.transform, scrollRect) &&
                IapManagerBase.instance.CheckRights(GameData.instance.itemType, sortItemIndex))
            {
                // Converts the zero-based clone name to the 1-based asset number. For example,
                // clone "0" becomes item 1.
                itemIndex = index + 1;

                showDecoration(sortName, itemIndex);

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.
                                                      GetSoundPath("Magic effect.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.
                                                      GetVoiceOverPath(voices7));


            }
            else
            {
                ScrollRectItemClickHandle itemClick = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                itemClick.clicked = true;                
            }
        }

        private Sprite GetIconSprite(string sortName, int index)
        {
            string pResPath = "ui/decoration/icon/";


            pResPath = pResPath + sortName + "/" + sortName + index.ToString();

            if (string.IsNullOrEmpty(pResPath))
                return null;

            // Returns null when no sprite exists at the path, which ends ShowItems' loop.
            return Resources.Load<Sprite>(pResPath);
        }

        /// <summary>
        /// Clones the category template and keeps the directory of its URL while replacing the file
        /// name. For example, "a/b/candy.png" with index 3 becomes "a/b/candy3.png". The clone goes
        /// under Deco, where Reset clears it, and is made draggable.
        /// </summary>
        private void showNormalDecoration(string pSortName, int pItemIndex)
        {
            GameObject go = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject clone = Instantiate(go);
            string path = go.GetComponent<DynamicAsset>().url;
            string[] paths = path.Split(new string[] { "/" }, System.StringSplitOptions.None);
            string url = string.Empty;
            for (int i = 0; i < paths.Length - 1; i++)
            {
                url += paths[i] + "/";
            }
            url += pSortName + pItemIndex + ".png";
            clone.GetComponent<DynamicAsset>().autoLoad = true;
            clone.GetComponent<DynamicAsset>().url = url;
            clone.GetComponent<DynamicAsset>().LoadSprite();

            clone.transform.parent = transform.Find("Game/Tool/Decorations/Deco");
            clone.transform.position = go.transform.position;
            clone.transform.localScale = Vector3.one;
            clone.GetComponent<DragAndScale>().enabled = true;
            clone.GetComponent<BoxCollider2D>().enabled = true;
            clone.SetActive(true);
        }

        /// <summary>
        /// Unlike the other show methods, this one changes the template itself instead of a clone,
        /// so only one coating appears at a time. Reset uses index 0 to load syrup0.png.
        /// </summary>
        private void showCoating(string pSortName, int pItemIndex)
        {
            GameObject go = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject clone = go;
            string path = go.GetComponent<DynamicAsset>().url;
            string[] paths = path.Split(new string[] { "/" }, System.StringSplitOptions.None);
            string url = string.Empty;
            for (int i = 0; i < paths.Length - 1; i++)
            {
                url += paths[i] + "/";
            }
            url += pSortName + pItemIndex + ".png";
            clone.GetComponent<DynamicAsset>().autoLoad = true;
            clone.GetComponent<DynamicAsset>().url = url;
            clone.GetComponent<DynamicAsset>().LoadSprite();
            clone.transform.parent = go.transform.parent;
            clone.transform.position = go.transform.position;
            clone.SetActive(true);
        }

        /// <summary>
        /// Clones a candle template as a sibling of it. The clone is registered in candles so the
        /// lighting stage can find its "fire" child.
        /// </summary>
        private void showCandles(string pSortName, int pItemIndex)
        {
            GameObject go = transform.Find("Game/Tool/Candles/" + pSortName).gameObject;
            GameObject clone = Instantiate(go);
            string path = go.GetComponent<DynamicAsset>().url;
            string[] paths = path.Split(new string[] { "/" }, System.StringSplitOptions.None);
            string url = string.Empty;
            for (int i = 0; i < paths.Length - 1; i++)
            {
                url += paths[i] + "/";
            }
            url += pSortName + pItemIndex + ".png";

            clone.GetComponent<DynamicAsset>().autoLoad = true;
            clone.GetComponent<DynamicAsset>().url = url;
            clone.GetComponent<DynamicAsset>().LoadSprite();
            clone.transform.parent = go.transform.parent;
            clone.transform.position = go.transform.position;
            clone.transform.localScale = Vector3.one;
            clone.SetActive(true);

            clone.GetComponent<DragAndScale>().enabled = true;
            clone.GetComponent<BoxCollider2D>().enabled = true;
            Transform firePos0 = clone.transform.Find("fire");
            // Sparkling candles above number 7 put the fire 0.2 to the right of the candle's
            // centre. Plain candles take their fire position and box size from per-index tables,
            // where item 1 uses entry 0. Sparkling candles up to 7 keep the template's fire and
            // collider.
            if (pSortName == "sparklingcandles" && pItemIndex > 7)
            {
                firePos0.position = clone.transform.position;
                firePos0.position += new Vector3(0.2f, 0, 0);

                clone.GetComponent<BoxCollider2D>().size = GameData.instance.sparklingcandlesBoxSize[pItemIndex - 1];
                clone.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }
            else if (pSortName == "candles")
            {
                firePos0.localPosition = GameData.instance.candlesFirePos[pItemIndex - 1];

                clone.GetComponent<BoxCollider2D>().size = GameData.instance.candlesBoxSize[pItemIndex - 1];
                clone.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }

            candles.Add(clone);
        }

        private void showDecoration(string pSortName, int pItemIndex)
        {
            Debug.Log("showDecoration: " + pSortName + pItemIndex);
            // Every pick makes both Next and Reset available.
            ShowNextButton();
            ShowResetButton();

            switch (pSortName)
            {
                case "syrup":
                    showCoating(pSortName, pItemIndex);
                    break;
                case "candy":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "fruit":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "candles":
                    showCandles(pSortName, pItemIndex);
                    break;
                case "sparklingcandles":
                    showCandles(pSortName, pItemIndex);
                    break;
                case "sprinkles":
                    DrawSprinkle ds = drawSprinkles.GetComponent<DrawSprinkle>();
                    // Sprinkles spawn no object. The picked number is passed to the sprinkle
                    // drawer instead, and 0 turns it off.
                    ds.displayIndex = itemIndex;
                    break;
                default:
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
            }
        }

        protected override void OnNextButtonClick()
        {
            step++;

            switch (step)
            {
                case 1:
                    {
                        DrawSprinkle ds = drawSprinkles.GetComponent<DrawSprinkle>();
                        ds.displayIndex = 0;

                        DisableBoxColliders(deco.gameObject);
                        decoSortBox.SetActive(false);
                        candleSortBox.SetActive(true);
                        ShowItems("Candles");
                        ScrollItems();
                    }
                    break;
                case 2:
                    {
                        candleSortBox.SetActive(false);
                        itemBox.SetActive(false);
                        // Decorations stop being draggable, and the lighting step is enabled on
                        // this same object.
                        DisableBoxColliders(deco.gameObject);
                        GetComponent<Step26>().enabled = true;

                        for (int i = 0; i < candles.Count; i++)
                        {
                            if (candles[i] != null)
                            {
                                Transform firePos = candles[i].transform.Find("fire");
                                // Each candle swaps colliders: the fire point's capsule becomes
                                // active and the body's box is disabled, so the lighter hits
                                // flames instead of candles.
                                firePos.GetComponent<CapsuleCollider2D>().enabled = true;
                                candles[i].GetComponent<BoxCollider2D>().enabled = false;
                            }
                        }
                    }
                    break;
                case 3:
                    GetComponent<Step26>().enabled = false;
                    GetComponent<Step27>().enabled = true;
                    break;
                case 4:
                    GoEat();
                    break;
                default:
                    break;
            }
        }

        public void GoEat()
        {
            // The four captures run one after another, and each one clears the targets, adds one
            // base and sets its painter before capturing. If any capture throws, the exception is
            // logged and the scene change still happens.
            try
            {
                Logout.Log("Module3.GoEat1");
                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(knifeForkBase);
                decorationCapture.outPutPainter = eatStepKnifeForkPainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(candlesBase);
                decorationCapture.outPutPainter = eatStepCandlesPainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(iceBase);
                decorationCapture.outPutPainter = eatStepBasePainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(decorationBase);
                decorationCapture.outPutPainter = eatStepDecorationPainter;
                decorationCapture.Capture();
                decorationCapture.ClearAllCaptureTarget();
                Logout.Log("Module3.GoEat2");
            }
            catch (System.Exception exp)
            {
                Logout.Log("Module3.exp:" + exp);
            }

            GoStep("Eat", false, false);

            HideResetButton();
        }

        public override void OnResetButtonClick()
        {
            Reset();
        }

        /// <summary>
        /// Clears only the decorations: the coating returns to syrup0, and the Deco children, drawn
        /// sprinkles and candles are destroyed. step is not changed.
        /// </summary>
        private void Reset()
        {
            HideNextButton();
            HideResetButton();

            showCoating("syrup", 0);

            GameObject deco = transform.Find("Game/Tool/Decorations/Deco").gameObject;
            foreach (Transform tr in deco.transform)
            {
                Object.Destroy(tr.gameObject);
            }

            GameObject drawPanel = transform.Find("Game/Tool/Decorations/sprinkles").gameObject;
            foreach (Transform tr in drawPanel.transform)
            {
                Object.Destroy(tr.gameObject);
            }

            foreach (GameObject candle in candles)
            {
                Object.Destroy(candle);
            }
            candles.Clear();
        }

        /// <summary>
        /// Returns true when every non-null candle's fire sprite is enabled. With no candles, it
        /// returns true.
        /// </summary>
        public bool AllCandlesOnFire()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                if (candles[i] != null &&
                    !candles[i].transform.Find("fire").GetComponent<SpriteRenderer>().enabled)
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasNormalCandles()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                if (candles[i].transform.Find("normal") != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Particle flames are blown aside by setting gravityX to 500 and are deactivated after
        /// 1.5. Sprite flames fade out over 1.5 seconds instead.
        /// </summary>
        public void OffAllCandlesFire()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                if (candles[i] != null)
                {
                    GameObject candlefire = candles[i].transform.Find("fire").gameObject;
                    Transform candePar = candlefire.transform.Find("FireParticle2D");
                    if (candePar != null)
                    {
                        candePar.GetComponent<Particle2DSystem>().configValues.gravityX = 500f;
                        ScheduleManager.Schedule(delegate
                        {
                            candlefire.SetActive(false);
                        }, 1.5f);
                    }
                    else
                    {
                        candlefire.GetComponent<SpriteRenderer>().DOFade(0.0f, 1.5f);
                    }
                }
            }
        }


    }

}
