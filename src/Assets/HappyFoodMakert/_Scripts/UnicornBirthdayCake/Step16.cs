/*
 * Runs the cake decoration stage. ShowItems fills a horizontal scroll list with icons loaded from
 * Resources for the selected category. OnClickItem checks that a tapped icon is fully visible and
 * unlocked, and showDecoration then spawns or updates the matching object on the cake. Spawned
 * candles are kept in a list that the lighting and blowing steps read through AllCandlesOnFire,
 * HasNormalCandles and OffAllCandlesFire. Each press of the next button advances a counter that
 * enables Step17, then Step18, then GoEat, which captures four cake layers into painters before
 * moving to the eating step.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace UnicornBirthdayCake
{
    public class Step16 : StepBaseUnicornBirthdayCake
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

        [Space] public RenderTexturePainter eatStepBasePainter = null;
        public RenderTexturePainter eatStepDecorationPainter = null;
        public RenderTexturePainter eatStepKnifeForkPainter = null;
        public RenderTexturePainter eatStepCandlesPainter = null;

        [Space] public Transform iceBase;
        public Transform candlesBase;
        public Transform knifeForkBase;
        public Transform decorationBase;


        /// <summary>
        /// Candles placed by showCandles, shared with Step17 and Step18. Most loops check entries
        /// for null because Unity reports destroyed objects as null. Reset destroys all of them and
        /// clears the list.
        /// </summary>
        private List<GameObject> candles;



        public string[] icePaths;

        /// <summary>
        /// Maps sort toggle names to 1-based positions. initLock subtracts one to get the lock
        /// index, so the SparklingCandles toggle locks index 4. A child of candleSortParent whose
        /// name is not a key here makes initLock throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, int> decoSort = new Dictionary<string, int>
        {
            { "Candy", 1 },
            { "Fruit", 2 },
            { "Sprinkles", 3 },
            { "Candles", 4 },
            { "SparklingCandles", 5 },
        };

        /// <summary>
        /// Lowercased category from ShowItems, e.g. "SparklingCandles" becomes "sparklingcandles".
        /// It selects both the icon folder and the branch taken in showDecoration.
        /// </summary>
        private string sortName;
        /// <summary>
        /// 1-based index of the last accepted item, set by OnClickItem. The sprinkles branch of
        /// showDecoration reads this field rather than its parameter.
        /// </summary>
        private int itemIndex;

        /// <summary>
        /// Next button progress counter. It starts at 1, and OnNextButtonClick increments it before
        /// switching on it.
        /// </summary>
        private int step = 1;
        /// <summary>
        /// Sets the static DragAndScale flag and drag area before any decoration can be spawned,
        /// then builds the candle icons, scrolls them into view and locks the category toggles. The
        /// candles list is created last; this works because items are only added on a later click.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            DragAndScale.usefull = true;

            DragAndScale.dragRect = transform.Find("Canvas/DragRect").GetComponent<RectTransform>();

            //搬入选择框
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));

            //播放语音
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Time to decorate.mp3"));

            ShowItems("Candles");
            ScrollItems();

            // Locks the category toggles with the sprinkles item type, taking each toggle's index
            // from decoSort.
            initLock(candleSortParent.gameObject, ItemType.eUnicornBirthdayCakeFoodSprinkles);




            candles = new List<GameObject>();
        }

        void Update() {

        }

        void OnEnable() {
            base.OnEnable();
        }

        void OnDisable() {
            base.OnDisable();
        }

        /// <summary>
        /// Locks each direct child of itemParent, so every child name must be a key of decoSort.
        /// </summary>
        void initLock(GameObject itemParent, ItemType type) {
            foreach (Transform item in itemParent.transform) {
                GameObject go = item.gameObject;
                
                //第一项是无，所以应该idx-1
                lockItem(go,type, decoSort[go.name] - 1);
            }
        }
        /// <summary>
        /// Reuses the object's click handler or adds one, routes its clicks to OnSortToggle and
        /// initialises the lock at the given index. The third argument is false here and true for
        /// the scroll items in ShowItems.
        /// </summary>
        void lockItem(GameObject go, ItemType type, int idx) {
            ScrollRectItemClickHandle passSack = go.transform.GetComponent<ScrollRectItemClickHandle>();
            if (passSack == null) {
                passSack = go.AddComponent<ScrollRectItemClickHandle>();
            }
            passSack.popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;

                           
            passSack.OnClick = new UnityAction<GameObject>(OnSortToggle);

            passSack.InitLock(type, idx, false, LockType.eVideoLock);
        }

        /// <summary>
        /// Activates one Ice child per non-empty path, pairing paths[i] with the child named
        /// Ice(i+1). For example, paths {"a", "", "b"} set up Ice1 and Ice3 and leave Ice2
        /// unchanged. Every Ice child whose path is non-empty must exist, or Find returns null and
        /// the call throws.
        /// </summary>
        void showIce(string[] paths) {
            int count = 1;
            for (int i = 0; i < paths.Length; i++) {
                if (paths[i] != null && paths[i].Length > 0) {
                    GameObject iceShape = transform.Find("Game/Tool/Decorations/Ice" + (i + 1)).gameObject;
                    iceShape.GetComponent<DynamicAsset>().url = paths[i];
                    iceShape.SetActive(true);
                    count++;
                }
            }
        }

        /// <summary>
        /// Returns early while the toggle is off, so switching a toggle off does not rebuild the
        /// list. The toggle's GameObject name is the category passed to ShowItems. Resetting
        /// displayIndex to 0 clears any sprinkle choice when the category changes.
        /// </summary>
        public void OnSortToggle(GameObject toggle) {
            if (!toggle.GetComponent<Toggle>().isOn) {
                return;
            }

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));

            string sortType = toggle.gameObject.name;
            ShowItems(sortType);
            ScrollItems();
            drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
        }

        /// <summary>
        /// Scrolls the item list back to its left end through ScheduleManager rather than at once,
        /// so the scroll runs after ShowItems has rebuilt the children and resized the content
        /// rect.
        /// </summary>
        void ScrollItems() {
            //确保UI位置已经确认
            ScheduleManager.Schedule(() => {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
            }, 0, false, 1f);
        }
        /// <summary>
        /// Only the two candle categories change GameData.instance.itemType. Any other name keeps
        /// the previous type, which ShowItems then uses for the item locks and OnClickItem uses for
        /// the rights check.
        /// </summary>
        void SetItemType(string pSortName) {
            switch (pSortName) {
                case "Candles":
                    GameData.instance.itemType = ItemType.eUnicornBirthdayCakeDecoCandles;
                    break;
                case "SparklingCandles":
                    GameData.instance.itemType = ItemType.eUnicornBirthdayCakeDecoSparklingCandles;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Loads icons named &lt;category&gt;1, &lt;category&gt;2 and so on until one is missing,
        /// so the icons in Resources must be numbered without gaps. Each entry is named by its
        /// zero-based index k, which OnClickItem parses back. The content is sized for one row: 5
        /// icons with cell width 100, spacing 10 and padding 20 per side give 5 × 110 + 40 = 590.
        /// </summary>
        void ShowItems(string pSortName) {
            SetItemType(pSortName);
            sortName = pSortName.ToLower();
            Debug.Log("sortName: " + sortName);
            UIManager.DestroyChildren(itemsParent);
            int count = 1;
            int k = 0;
            //列数
            int rows = 0;
            while (true) {
                Sprite sprite = GetIconSprite(sortName, count);
                if (sprite != null) {
                    GameObject newitem = Instantiate(scrollItem.gameObject);
                    Transform trans = newitem.transform;
                    trans.SetParent(itemsParent);
                    trans.localScale = Vector3.one;
                    newitem.name = k.ToString();
                    newitem.SetActive(true);
                    trans.Find("Icon").GetComponentInChildren<Image>().sprite = sprite;
                    //图片上的锁
                    ScrollRectItemClickHandle passSack = newitem.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (passSack == null) {
                        passSack = newitem.AddComponent<ScrollRectItemClickHandle>();
                    }
                    passSack.popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;

                    passSack.OnClick = new UnityAction<GameObject>(OnClickItem);
                    passSack.InitLock(GameData.instance.itemType, k, true, LockType.eVideoLock);
                    count++;
                    k++;
                    rows++;
                } else {
                    break;
                }
            }
            //重新计算ContentRect的size
            GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform parentRect = itemsParent.GetComponent<RectTransform>();
            parentRect.sizeDelta = new Vector2(rows * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right, gridLayout.cellSize.y);
            //这个相当重要
            Vector2 leftMiddlePivot;
            
            // Left-middle pivot and anchors keep the content's left edge fixed, so the width set
            // above extends to the right from the start of the scroll view.
            leftMiddlePivot.x = 0f;
            leftMiddlePivot.y = 0.5f;
            //以下两个必须设置，否则在prefab中的位置 和scene是不同的
            parentRect.pivot = leftMiddlePivot;
            parentRect.anchorMin = leftMiddlePivot;
            parentRect.anchorMax = leftMiddlePivot;
        }

        /// <summary>
        /// Checks horizontal containment only. Corner 0 is the bottom-left and corner 2 the
        /// top-right in world space. The 5-unit tolerance lets an item that overhangs either edge
        /// by less than 5 still count as fully visible.
        /// </summary>
        private bool FullVisible(Transform subRect, Transform rect) {
            bool isfull = false;
            Vector3[] subRectCorners = new Vector3[4];
            Vector3[] rectCorners = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(subRectCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(rectCorners);

            if (subRectCorners[0].x > rectCorners[0].x - 5 && subRectCorners[2].x < rectCorners[2].x + 5) {
                isfull = true;
            }
            return isfull;
        }

        /// <summary>
        /// Accepts a tap only when the item lies fully inside the scroll view and the rights check
        /// passes for the current item type at the item's zero-based index. Asset names are
        /// 1-based, so the item named "2" spawns candles3. A refused tap sets the handler's clicked
        /// flag instead of playing the sounds.
        /// </summary>
        protected override void OnClickItem(GameObject clickedItem) {
            int index = int.Parse(clickedItem.gameObject.name);
            int cost = index;
            bool usable = FullVisible(clickedItem.transform, scrollRect) && IapManagerBase.instance.CheckRights(GameData.instance.itemType, cost);
            if (usable) {
                itemIndex = index + 1;
                showDecoration(sortName, itemIndex);
            }

            if (usable) {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices7));
            }
            else {
                ScrollRectItemClickHandle objhandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();

                objhandle.clicked = true;
            }

        }

        /// <summary>
        /// Builds a path such as "ui/decoration/icon/candles/candles3" for ("candles", 3). It
        /// returns null when Resources has no sprite there, which ends the loop in ShowItems.
        /// </summary>
        Sprite GetIconSprite(string sortName, int index) {
            //获取特定工具Scrollview的图片
            string url = "ui/decoration/icon/";
            url += sortName + "/" + sortName + index;
            if (string.IsNullOrEmpty(url))
                return null;
            return UnityEngine.Resources.Load<Sprite>(url);
        }

        /// <summary>
        /// Clones the category template under Game/Tool/Decorations, keeps the folder part of the
        /// template's DynamicAsset url and replaces the file name. For example, url "a/b/x.png"
        /// with ("candy", 4) loads "a/b/candy4.png". Clones go under the Deco node, which Reset
        /// empties, and are made draggable with an active collider.
        /// </summary>
        private void showNormalDecoration(string pSortName, int pItemIndex) {
            //UI上图片的父物体
            GameObject origin = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject decoObject = Instantiate<GameObject>(origin);

            //找出此轮次的装饰物，找出图片
            string[] spriteUrlSplited = origin.GetComponent<DynamicAsset>().url.Split('/');
            string spriteUrl = string.Empty;
            for (int i = 0; i < spriteUrlSplited.Length - 1; i++) {
                spriteUrl += spriteUrlSplited[i] + "/";
            }
            //额外加上_2,_3等等
            spriteUrl += pSortName + pItemIndex + ".png";
            decoObject.GetComponent<DynamicAsset>().autoLoad = true;
            decoObject.GetComponent<DynamicAsset>().url = spriteUrl;
            decoObject.GetComponent<DynamicAsset>().LoadSprite();

            decoObject.transform.parent = transform.Find("Game/Tool/Decorations/Deco");
            decoObject.transform.position = origin.transform.position;
            decoObject.transform.localScale = Vector3.one;


            decoObject.GetComponent<DragAndScale>().enabled = true;
            decoObject.GetComponent<BoxCollider2D>().enabled = true;
            decoObject.SetActive(true);
        }
        /// <summary>
        /// Changes the template itself instead of a clone, so only one coating exists and each
        /// choice replaces the last. Reset calls this with index 0, which loads syrup0.png.
        /// Parenting to its own parent leaves the hierarchy unchanged.
        /// </summary>
        private void showCoating(string pSortName, int pItemIndex) {
            GameObject origin = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject decoObject = origin;

            //找出此轮次的装饰物，找出图片
            string[] spriteUrlSplited = origin.GetComponent<DynamicAsset>().url.Split('/');
            string spriteUrl = string.Empty;
            for (int i = 0; i < spriteUrlSplited.Length - 1; i++) {
                spriteUrl += spriteUrlSplited[i] + "/";
            }
            //额外加上_2,_3等等
            spriteUrl += pSortName + pItemIndex + ".png";

            decoObject.GetComponent<DynamicAsset>().autoLoad = true;
            decoObject.GetComponent<DynamicAsset>().url = spriteUrl;
            decoObject.GetComponent<DynamicAsset>().LoadSprite();

            decoObject.transform.parent = origin.transform.parent;
            decoObject.transform.position = origin.transform.position;
            decoObject.SetActive(true);
        }
        /// <summary>
        /// Clones a candle template from Game/Tool/Candles, using the same url rule as
        /// showNormalDecoration. Sparkling candles above index 7 shift the flame 0.2 to the right
        /// and take their collider size from sparklingcandlesBoxSize. Plain candles take flame
        /// position and collider size from candlesFirePos and candlesBoxSize. All three arrays are
        /// indexed at pItemIndex - 1 and need an entry for each icon reaching that path. Every
        /// clone is added to candles.
        /// </summary>
        private void showCandles(string pSortName, int pItemIndex) {
            GameObject origin = transform.Find("Game/Tool/Candles/" + pSortName).gameObject;
            GameObject decoObject = Instantiate<GameObject>(origin);

            //找出此轮次的装饰物，找出图片
            string[] spriteUrlSplited = origin.GetComponent<DynamicAsset>().url.Split('/');
            string spriteUrl = string.Empty;
            for (int i = 0; i < spriteUrlSplited.Length - 1; i++) {
                spriteUrl += spriteUrlSplited[i] + "/";
            }
            //额外加上_2,_3等等
            spriteUrl += pSortName + pItemIndex + ".png";

            decoObject.GetComponent<DynamicAsset>().autoLoad = true;
            decoObject.GetComponent<DynamicAsset>().url = spriteUrl;
            decoObject.GetComponent<DynamicAsset>().LoadSprite();

            decoObject.transform.parent = origin.transform.parent;
            decoObject.transform.position = origin.transform.position;
            decoObject.transform.localScale = Vector3.one;

            decoObject.SetActive(true);
            decoObject.GetComponent<DragAndScale>().enabled = true;
            decoObject.GetComponent<BoxCollider2D>().enabled = true;

            

            Transform fire = decoObject.transform.Find("fire");
            //做出三排蜡烛火焰偏移
            if (pSortName == "sparklingcandles" && pItemIndex > 7) {
                fire.position = decoObject.transform.position + new Vector3(0.2f, 0f, 0f);
                decoObject.GetComponent<BoxCollider2D>().size = GameData.instance.sparklingcandlesBoxSize[pItemIndex - 1];
                decoObject.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }

            else if (pSortName == "candles") {
                fire.localPosition = GameData.instance.candlesFirePos[pItemIndex - 1];
                decoObject.GetComponent<BoxCollider2D>().size = GameData.instance.candlesBoxSize[pItemIndex - 1];
                decoObject.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }

            candles.Add(decoObject);

        }

        /// <summary>
        /// Shows the next and reset buttons on every accepted item, then dispatches on the
        /// lowercase category. Unknown categories fall back to showNormalDecoration, and sprinkles
        /// only set the DrawSprinkle display index instead of spawning anything.
        /// </summary>
        private void showDecoration(string pSortName, int pItemIndex) {

            Debug.Log("showDecoration: " + pSortName + pItemIndex);

            ShowNextButton();
            ShowResetButton();

            switch (pSortName) {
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
                    drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
                    break;
                default:
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
            }
        }



        /// <summary>
        /// 点击装饰阶段的NextButton，蜡烛还是直接点击上一章节的按钮
        /// </summary>
        protected override void OnNextButtonClick() {
            // Because step starts at 1 and is incremented first, the first press runs case 2
            // (lighting), the second case 3 and the third case 4 (eating). Later presses match no
            // case.
            step++;


            switch (step) {
                case 1:
                    //将Sprinkles回复成之前
                    drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
                    //将之前的装饰全部都不动（识别不到）
                    DisableBoxColliders(deco.gameObject);
                    //滚动到蜡烛
                    decoSortBox.SetActive(false);
                    candleSortBox.SetActive(true);           
                    ShowItems("Candles");
                    ScrollItems();

                    break;
                case 2:
                    //点火设备欢迎出来
                    candleSortBox.SetActive(false);
                    itemBox.SetActive(false);
                    DisableBoxColliders(deco.gameObject);
                    // Enabling Step17 brings in the lighter; Unity runs its Start on the first
                    // enable.
                    GetComponent<Step17>().enabled = true;
                    
                    //蜡烛火焰contact
                    for (int i = 0; i < candles.Count; i++) {
                        if (candles[i] != null) {
                            Transform fire = candles[i].transform.Find("fire");
                            fire.GetComponent<CapsuleCollider2D>().enabled = true;
                            candles[i].GetComponent<BoxCollider2D>().enabled = false;
                        }

                    }
                    break;
                case 3:
                    GetComponent<Step17>().enabled = false;
                    GetComponent<Step18>().enabled = true;                 
                    break;
                case 4:
                    GoEat();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Captures four layers in turn. Each pass clears the capture targets, adds a single root,
        /// points the output at the matching eat-step painter and captures. An exception is logged
        /// and skips any remaining captures, but the step still moves on to Eat.
        /// </summary>
        public void GoEat() {
            try {
                Unity.Logout.Log("Module4.GoEat1");
                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(knifeForkBase);
                decorationCapture.outPutPainter = eatStepKnifeForkPainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(candlesBase);
                decorationCapture.outPutPainter = eatStepCandlesPainter;
                decorationCapture.Capture();
                //cap base
                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(iceBase);
                decorationCapture.outPutPainter = eatStepBasePainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                decorationCapture.AddCaptureTarget(decorationBase);
                decorationCapture.outPutPainter = eatStepDecorationPainter;
                decorationCapture.Capture();

                decorationCapture.ClearAllCaptureTarget();
                Unity.Logout.Log("Module4.GoEat2");
            } catch (Exception e) {
                Unity.Logout.Log("Module4.exp:" + e);
            }

            GoStep("Eat");
            HideResetButton();
        }

        public override void OnResetButtonClick() {
            Reset();
        }

        /// <summary>
        /// Hides both buttons, resets the coating to index 0 and destroys every placed decoration,
        /// sprinkle and candle. Unity destroys objects at the end of the frame, so looping over the
        /// transforms while calling Destroy is unaffected. Clearing candles makes later checks
        /// start from an empty list.
        /// </summary>
        private void Reset() {
            HideNextButton();
            HideResetButton();

            //coating
            showCoating("syrup", 0);
            //deco
            GameObject baseObject = transform.Find("Game/Tool/Decorations/Deco").gameObject;
            foreach (Transform item in baseObject.transform) {
                GameObject.Destroy(item.gameObject);
            }



            //sprinkles
            GameObject baseObject2 = transform.Find("Game/Tool/Decorations/sprinkles").gameObject;
            foreach (Transform item in baseObject2.transform) {
                GameObject.Destroy(item.gameObject);
            }

            //candles
            foreach (GameObject candle in candles) {
                GameObject.Destroy(candle);
            }
            candles.Clear();
        }


        /// <summary>
        /// Counts a candle as lit when its fire SpriteRenderer is enabled, which Step17.OnFire
        /// sets. Destroyed entries are skipped, and an empty list returns true.
        /// </summary>
        public bool AllCandlesOnFire() {
            for (int i = 0; i < candles.Count; i++) {
                if (candles[i] != null && !candles[i].transform.Find("fire").GetComponent<SpriteRenderer>().enabled)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as any placed candle has a child named normal.
        /// </summary>
        public bool HasNormalCandles() {
            for (int i = 0; i < candles.Count; i++) {
                if (candles[i].transform.Find("normal") != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Puts out every flame over about 1.5 seconds. Particle flames get gravityX 500 and are
        /// deactivated 1.5 seconds later by ScheduleManager. Sprite-only flames fade their alpha to
        /// 0 with DOTween. Step18 calls this once the blow is loud enough.
        /// </summary>
        public void OffAllCandlesFire() {
            for (int i = 0; i < candles.Count; i++) {
                if (candles[i] != null) {
                    GameObject candlefire = candles[i].transform.Find("fire").gameObject;
                    Transform particle = candlefire.transform.Find("FireParticle2D");
                    if (particle != null) {
                        particle.GetComponent<Particle2DSystem>().configValues.gravityX = 500;
                        ScheduleManager.Schedule(() => {
                            candlefire.SetActive(false);
                        }, 1.5f);
                    } else {
                        candlefire.GetComponent<SpriteRenderer>().DOFade(0, 1.5f);
                    }
                }
            }
        }
    }
}
