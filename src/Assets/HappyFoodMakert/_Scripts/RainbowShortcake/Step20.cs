/*
 * Runs the decorating phase of the shortcake. It stacks one cake clone per layer, fills a
 * horizontal scroll list with icons for the chosen category, and turns each picked icon into a
 * draggable sprite, a sprite swap on a single coating object, a sprinkle choice or a tracked
 * candle. Category toggles and list items both call back through click handles into OnSortToggle
 * and OnClickItem, which rebuild the list or place the pick. The Next button walks a step counter
 * from decorations to candles, then hands control to Step21 and Step22 on the same object, and
 * finally captures four layers into painters before going to Eat. Step21 and Step22 query and
 * change the candles list through the public candle methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step20 : StepBaseRainbowShortcake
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

        public GameObject cake;

		[Space]
		public RenderTexturePainter eatStepBasePainter;
		public RenderTexturePainter eatStepDecorationPainter;
		public RenderTexturePainter eatStepKnifeForkPainter;
		public RenderTexturePainter eatStepCandlesPainter;
        [Space]
        public Transform iceBase;
		public Transform knifeForkBase;
        public Transform decorationBase;
		public Transform candlesBase;

        /// <summary>
        /// Every candle placed by showCandles, in placement order. Reset destroys them and clears
        /// the list. AllCandlesOnFire and OffAllCandlesFire skip entries that Unity reports as
        /// destroyed.
        /// </summary>
        private List<GameObject> candles;

        /// <summary>
        /// One sprite path per ice slot. Entry i drives child Ice(i+1), and a null or empty entry
        /// leaves that slot hidden.
        /// </summary>
        public string[] icePaths;

        /// <summary>
        /// Maps category object names to one-based lock positions. initLock subtracts one, so Candy
        /// locks as index 0 and SparklingCandles as index 4. Every child of the two sort parents
        /// must be named by one of these keys, or the dictionary lookup throws.
        /// </summary>
        private Dictionary<string, int> decoSort = new Dictionary<string, int>()
        {
            { "Candy", 1 },
            { "Fruit", 2 },
            { "Sprinkles", 3 },
            { "Candles", 4 },
            { "SparklingCandles",5}
        };

        /// <summary>
        /// Lower-cased category set by ShowItems. It picks the icon folder and the branch taken in
        /// showDecoration.
        /// </summary>
        private string sortName;
        /// <summary>
        /// One-based number of the last picked item, which is the list child's name plus one. The
        /// sprinkles branch reads it.
        /// </summary>
        private int itemIndex;
        /// <summary>
        /// Count of Next clicks. OnNextButtonClick maps the values 1 to 4 onto the candle,
        /// lighting, blowing and eating phases.
        /// </summary>
        private int step;

        protected override void Start()
        {
            base.Start();
            // DragAndScale.usefull is a static flag shared by every instance, and the drag rect is
            // set once here for all of them. Step21 sets the flag back to false.
            DragAndScale.usefull = true;
            DragAndScale.dragRect = transform.Find("Canvas/DragRect").GetComponent<RectTransform>();

            showIce(icePaths);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Time to decorate.mp3"));
            // Candy is the category listed when the phase opens.
            ShowItems("Candy");
            ScrollItems();

            // Prefix for each layer's cake sprite; a colour index and extName are appended per
            // layer, so mixColorIndex[i] = 2 gives the path ending in 6_9/cake2.png.
            string path = gameInstance.modulePath + "6_9/cake";
			const string extName = ".png";

            // Both sort boxes are locked under the same item type, with each toggle at its
            // decoSort position minus one.
            initLock(sortParent.gameObject, ItemType.eRainbowShortcakeFoodSprinkles);
			initLock(candleSortParent.gameObject, ItemType.eRainbowShortcakeFoodSprinkles);

            candles = new List<GameObject>();

			// The layer gap of 0.7 units is multiplied by the scaler's y scale, here and wherever
			// decorations are lifted to the top layer.
			Vector3 scale = GetComponentInChildren<Native2DLayerScaler>().transform.localScale;

			GameObject gameCake = null;

			Transform sugarInBowlT = null;

			// Builds one clone of the template per layer. With cakeCounter = 3, the clones sit 0,
			// 0.7 and 1.4 units (times scale.y) above the template. Their sprite orders rise by 0,
			// 6 and 12, so each upper layer draws over the one below.
			for(int i=0;i<gameInstance.cakeCounter;i++)
			{
				gameCake = Instantiate(cake);
				gameCake.transform.parent = cake.transform.parent;
                gameCake.transform.position = cake.transform.position + new Vector3(0, 0.7f * i * scale.y, 0);
				gameCake.transform.localScale = Vector3.one;
				SpriteRenderer[] srs = gameCake.GetComponentsInChildren<SpriteRenderer>();

				foreach(SpriteRenderer item in srs)
				{
					item.sortingOrder += 6 * i;
				}

				// Each layer loads its own cake sprite from mixColorIndex[i] and its cream from
				// mixColor2Index[i].
				gameCake.GetComponent<DynamicAsset>().url = path + gameInstance.mixColorIndex[i] + extName;

				sugarInBowlT = gameCake.transform.Find("SugarInBowl");
				sugarInBowlT.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "11_13/cream/cream" + gameInstance.mixColor2Index[i]+".png";

				// GetComponentsInChildren without arguments leaves out inactive objects. A fruit
				// that starts hidden therefore misses the first shift and receives its 6 * i
				// offset here, before it is shown.
				Transform fruitT = gameCake.transform.Find("fruits/fruit" + gameInstance.fruit[i]);
				srs = fruitT.GetComponentsInChildren<SpriteRenderer>();
				foreach(SpriteRenderer item in srs)
				{
					item.sortingOrder += 6 * i;
				}
				fruitT.gameObject.SetActive(true);
			}

			// Moves the sprinkle drawer up to the top layer, using the same step as the placed
			// decorations. With one cake the offset is zero.
			drawSprinkles.transform.position += new Vector3(0, (gameInstance.cakeCounter-1) * 0.7f * scale.y, 0);
			
            // The template stays hidden and serves only as the source for the clones.
            cake.SetActive(false);
		}

		private void Update()
        {
        }

        private void OnEnable()
        {
            base.OnEnable();
        }

        private void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// Gives every child of itemParent a video-locked click handle at its decoSort position
        /// minus one. A child name missing from decoSort throws KeyNotFoundException.
        /// </summary>
        private void initLock(GameObject itemParent, ItemType type)
		{
 			foreach (Transform item in itemParent.transform)
			{
     			GameObject game = item.gameObject;
				lockItem(game, type, decoSort[game.name]-1);
			}
		}
		/// <summary>
		/// Reuses an existing click handle or adds one, then routes its clicks to OnSortToggle.
		/// ShowItems repeats the same wiring for list items but routes them to OnClickItem.
		/// </summary>
		private void lockItem(GameObject go, ItemType type, int idx)
		{
			ScrollRectItemClickHandle clickHandle = go.transform.GetComponent<ScrollRectItemClickHandle>();
			if (clickHandle == null)
			{
				clickHandle = go.AddComponent<ScrollRectItemClickHandle>();
			}
			Transform popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
			clickHandle.popCanvas = popCanvas.transform;
			clickHandle.OnClick = OnSortToggle;
			clickHandle.InitLock(type, idx, false, LockType.eVideoLock);
		}

        /// <summary>
        /// Slots are filled by array position, so an empty entry between two paths leaves that slot
        /// off while later ones still show.
        /// </summary>
        private void showIce(string[] paths)
        {
            int index = 1;
            for (int i = 0; i < paths.Length; i++)
            {
                if (paths[i] != null && paths[i].Length > 0)
                {
                    GameObject iceGO = transform.Find("Game/Tool/Decorations/Ice" + (i + 1)).gameObject;
                    iceGO.GetComponent<DynamicAsset>().url = paths[i];
                    iceGO.SetActive(true);
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns early unless the clicked object's Toggle is on, so only a selected category
        /// rebuilds the list. The toggle's object name must be a category name, because SetItemType
        /// and the icon folder both read it.
        /// </summary>
        public void OnSortToggle(GameObject toggle)
        {
            if (!toggle.GetComponent<Toggle>().isOn)
            {
                return;
            }

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));

            ShowItems(toggle.name);
            ScrollItems();

            // Sets the drawer's displayIndex back to 0, so a sprinkle picked earlier does not
            // carry over into the new category.
            drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
        }

        /// <summary>
        /// Queues, with zero delay, a 1.5 second scroll that brings itemsParent back to the left
        /// edge of scrollRect.
        /// </summary>
        private void ScrollItems()
        {
            ScheduleManager.Schedule(()=> {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0);            
        }

        /// <summary>
        /// Matches the name before it is lower-cased, so the casing must match the toggle names.
        /// Any other name leaves GameData's item type unchanged, and the new list then locks under
        /// that earlier type.
        /// </summary>
        private void SetItemType(string pSortName)
        {
            switch (pSortName)
            {
                case "Candles":
                    GameData.instance.itemType = ItemType.eRainbowShortcakeDecoCandles;;
                    break;
                case "SparklingCandles":
                    GameData.instance.itemType = ItemType.eRainbowShortcakeDecoSparklingCandles;
                    break;
                case "Sprinkles":  
                    GameData.instance.itemType = ItemType.eRainbowShortcakeDecoSprinkles;
                    break;
                case "Fruit":
                    GameData.instance.itemType = ItemType.eRainbowShortcakeDecoFruit;
                    break;
                case "Candy":
                    GameData.instance.itemType = ItemType.eRainbowShortcakeDecoCandy;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads icons sortName1, sortName2 and so on until one is missing. The item count is
        /// therefore the run of consecutive icon files starting at 1.
        /// </summary>
        private void ShowItems(string pSortName)
        {
            SetItemType(pSortName);
            this.sortName = pSortName.ToLower();

            UnityEngine.Debug.Log("sortName: " + sortName);

            // Clears the previous category's items before the new ones are added.
            UIManager.DestroyChildren(itemsParent);

            int index = 1;

            int childIndex = 0;

            while (true)
            {
                Sprite iconSprite = GetIconSprite(sortName, index);
                if (iconSprite == null)
                {
                    break;
                }

                GameObject newItem = GameObject.Instantiate(scrollItem.gameObject);
                Transform newItemTransform = newItem.transform;
                newItemTransform.SetParent(itemsParent);
                newItemTransform.localScale = Vector3.one;
                // Children are named by zero-based position. OnClickItem parses this name back as
                // the lock index and adds one to get the file number.
                newItem.name = childIndex.ToString();
                newItem.SetActive(true);
                newItemTransform.Find("Icon").GetComponentInChildren<Image>().sprite = iconSprite;

                ScrollRectItemClickHandle clickHandle = newItem.transform.GetComponent<ScrollRectItemClickHandle>();
                if (clickHandle == null)
                {
                    clickHandle = newItem.AddComponent<ScrollRectItemClickHandle>();
                }
                Transform popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
                clickHandle.popCanvas = popCanvas.transform;
                clickHandle.OnClick = OnClickItem;
                // Locks each item at its zero-based index under the category's item type, the same
                // pair that CheckRights receives on click.
                clickHandle.InitLock(GameData.instance.itemType, childIndex, true);

                index++;

                childIndex++;
            }

            // Sizes the content to fit every cell in one row, one cell tall. For example, 6 items
            // with cell width 100, spacing 10 and padding 20 on each side give 6 * 110 + 40 = 700
            // wide.
            UnityEngine.UI.GridLayoutGroup gridLayout = itemsParent.GetComponent<UnityEngine.UI.GridLayoutGroup>();

            var rectTransform = itemsParent.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(childIndex * (gridLayout.cellSize.x + gridLayout.spacing.x)
                + gridLayout.padding.left + gridLayout.padding.right, gridLayout.cellSize.y);
            // The left-middle pivot and anchors keep the content's left edge fixed, so a change in
            // width extends it to the right.
            Vector2 pivot;
            pivot.x = 0;
            pivot.y = 0.5f;

            rectTransform.pivot = pivot;
            rectTransform.anchorMin = pivot;
            rectTransform.anchorMax = pivot;
        }

        /// <summary>
        /// Tests only the x axis; corner 0 is bottom-left and corner 2 is top-right. The item
        /// counts as shown when its left and right world edges lie inside the viewport's, with 5
        /// units of slack on each side.
        /// </summary>
        private bool FullVisible(Transform subRect, Transform rect)
        {
            bool visible = false;

            Vector3[] subCorners = new Vector3[4];
            Vector3[] rectCorners = new Vector3[4];

            subRect.GetComponent<RectTransform>().GetWorldCorners(subCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(rectCorners);

            if (subCorners[0].x > rectCorners[0].x - 5 && subCorners[2].x < rectCorners[2].x + 5)
            {
                visible = true;
            }

            return visible;
        }

        /// <summary>
        /// Places the item only when it is fully visible and CheckRights passes for its zero-based
        /// index. Otherwise it only sets the handle's clicked flag and places nothing.
        /// </summary>
        protected override void OnClickItem(GameObject clickedItem)
        {
            int clickedItemIndex = int.Parse(clickedItem.name);
            int index = clickedItemIndex;

            if (FullVisible(clickedItem.transform, scrollRect) && IapManagerBase.instance.CheckRights(GameData.instance.itemType, index))
            {
                {
                    // Stored one-based so it matches the file numbers, for example child 0 uses
                    // candy1.
                    itemIndex = clickedItemIndex + 1;
                    showDecoration(sortName, itemIndex);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices7));
                }
                
            }
            else
            {
                ScrollRectItemClickHandle clickhandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                clickhandle.clicked = true;
            }
            }

        /// <summary>
        /// Builds a Resources path such as ui/decoration/icon/fruit/fruit2. Resources.Load returns
        /// null when no such sprite exists, which ends the loop in ShowItems.
        /// </summary>
        private Sprite GetIconSprite(string sortName, int index)
        {
            string iconString = "ui/decoration/icon/";

            iconString += sortName + "/" + sortName + index;

            if (string.IsNullOrEmpty(iconString))
            {
                return null;
            }

            return Resources.Load<Sprite>(iconString);
        }

        /// <summary>
        /// Places a draggable copy of a hidden template. The copy's url keeps the template's folder
        /// and swaps the file name for category plus index, so a/b/x.png with candy and 4 becomes
        /// a/b/candy4.png.
        /// </summary>
        private void showNormalDecoration(string pSortName, int pItemIndex)
        {
            GameObject prefab = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject deco = GameObject.Instantiate(prefab);


            string url = prefab.GetComponent<DynamicAsset>().url;          
            string[] strArr = url.Split(new char[1] { '/' });
            string strPref = "";        
            // Rejoins every segment except the last, keeping the trailing slash.
            for (int i = 0; i < strArr.Length - 1; i++)
            {
                strPref += strArr[i] + "/";
            }

            strPref += pSortName + pItemIndex + ".png";

            {
                deco.GetComponent<DynamicAsset>().autoLoad = true;
                deco.GetComponent<DynamicAsset>().url = strPref;
                deco.GetComponent<DynamicAsset>().LoadSprite();
            }

            // Copies go under Deco, which Reset empties.
            deco.transform.parent = transform.Find("Game/Tool/Decorations/Deco");

            Vector3 scale = GetComponentInChildren<Native2DLayerScaler>().transform.localScale;
            // Lifted to the top cake layer with the same step used in Start.
            deco.transform.position = prefab.transform.position + new Vector3(0, (gameInstance.cakeCounter-1) * 0.7f * scale.y, 0);
            deco.transform.localScale = Vector3.one;
            deco.GetComponent<DragAndScale>().enabled = true;
            deco.GetComponent<BoxCollider2D>().enabled = true;
            deco.SetActive(true);
        }

        /// <summary>
        /// Unlike the other placers, this edits the template itself rather than a copy. There is
        /// one coating at a time and each pick replaces its sprite, and Reset sets index 0 through
        /// this path.
        /// </summary>
        private void showCoating(string pSortName, int pItemIndex)
        {
            GameObject prefab = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
            GameObject deco = prefab;


            string url = prefab.GetComponent<DynamicAsset>().url;
            string[] strArr = url.Split(new char[1] { '/' });
            string strPref = "";
            for (int i = 0; i < strArr.Length - 1; i++)
            {
                strPref += strArr[i] + "/";
            }

            strPref += pSortName + pItemIndex + ".png";

            {
                deco.GetComponent<DynamicAsset>().autoLoad = true;
                deco.GetComponent<DynamicAsset>().url = strPref;
                deco.GetComponent<DynamicAsset>().LoadSprite();
            }

            deco.transform.parent = prefab.transform.parent;
            deco.transform.position = prefab.transform.position;
            deco.SetActive(true);

        }

        /// <summary>
        /// Places a candle clone beside its template under the Candles group and records it in
        /// candles, so the lighting and blowing steps can reach it.
        /// </summary>
        private void showCandles(string pSortName, int pItemIndex)
        {
            GameObject prefab = transform.Find("Game/Tool/Candles/" + pSortName).gameObject;
            GameObject deco = GameObject.Instantiate(prefab);

            string url = prefab.GetComponent<DynamicAsset>().url;
            string[] strArr = url.Split(new char[1] { '/' });
            string strPref = "";

            for (int i = 0; i < strArr.Length - 1; i++)
            {
                strPref += strArr[i] + "/";
            }

            strPref += pSortName + pItemIndex + ".png";

            {    
                deco.GetComponent<DynamicAsset>().autoLoad = true;
                deco.GetComponent<DynamicAsset>().url = strPref;
                deco.GetComponent<DynamicAsset>().LoadSprite();
            }

            deco.transform.parent = prefab.transform.parent;

            Vector3 scale = GetComponentInChildren<Native2DLayerScaler>().transform.localScale;
            deco.transform.position = prefab.transform.position + new Vector3(0, (gameInstance.cakeCounter - 1) * 0.7f * scale.y, 0);
            deco.transform.localScale = Vector3.one;
            deco.SetActive(true);
            deco.GetComponent<DragAndScale>().enabled = true;
            deco.GetComponent<BoxCollider2D>().enabled = true;

            Transform fire = deco.transform.Find("fire");
            // Sparkling candles above 7 get their flame moved 0.2 to the right of the candle and a
            // collider size from sparklingcandlesBoxSize. Plain candles take flame position and
            // collider size from GameData tables. Both tables are read at pItemIndex - 1, so they
            // need an entry for each item number. Sparkling candles up to 7 keep the template's
            // flame and collider.
            if (pSortName == "sparklingcandles" && pItemIndex > 7)
            {
                fire.position = deco.transform.position + new Vector3(0.2f, 0, 0);
                deco.GetComponent<BoxCollider2D>().size = GameData.instance.sparklingcandlesBoxSize[pItemIndex - 1];
                deco.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }
            else if (pSortName == "candles")
            {   
                fire.localPosition = GameData.instance.candlesFirePos[pItemIndex - 1];
                deco.GetComponent<BoxCollider2D>().size = GameData.instance.candlesBoxSize[pItemIndex - 1];
                deco.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            }

            candles.Add(deco);
        }

        /// <summary>
        /// Any pick shows the Next and Reset buttons, then dispatches on the lower-case category.
        /// Sprinkles only set the drawer's displayIndex from itemIndex, and unmatched names fall
        /// back to a normal draggable copy.
        /// </summary>
        private void showDecoration(string pSortName, int pItemIndex)
        {
            UnityEngine.Debug.Log("showDecoration: " + pSortName + pItemIndex);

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
                    drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
                    break;
                default:
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
            }
        }

        /// <summary>
        /// Each click advances step once. Step 1 swaps the decoration box for the candle box and
        /// lists candles. Step 2 hides the boxes, starts Step21 and swaps every candle's box
        /// collider for its flame's capsule collider. Step 3 hands over from Step21 to Step22, and
        /// step 4 captures and leaves; later clicks do nothing.
        /// </summary>
        protected override void OnNextButtonClick()
        {
            step++;
            switch (step)
            {
                case 1:
                    drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
                    DisableBoxColliders(deco.gameObject);
					decoSortBox.SetActive(false);
					candleSortBox.SetActive(true);
                    ShowItems("Candles");
                    ScrollItems();
                    break;
                case 2:
					candleSortBox.SetActive(false);
					itemBox.SetActive(false);
                    DisableBoxColliders(deco.gameObject);
					GetComponent<Step21>().enabled = true;
                    for (int i = 0; i < candles.Count; i++)
                    {
                        if (candles[i] != null)
                        {
                            Transform candlefire = candles[i].transform.Find("fire");
                            candlefire.GetComponent<CapsuleCollider2D>().enabled = true;
                            candles[i].GetComponent<BoxCollider2D>().enabled = false;
                        }
                    }
                    break;
                case 3:
                    GetComponent<Step21>().enabled = false;
                    GetComponent<Step22>().enabled = true;
                    break;
                case 4:
					GoEat();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The targets are cleared before each capture, so each painter receives only its own base:
        /// knife-fork, candles, ice, then decoration. A failure is logged, and the step still moves
        /// on to Eat.
        /// </summary>
        public void GoEat()
        {
			try
			{
				Unity.Logout.Log("Module1.GoEat1");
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
				Unity.Logout.Log("Module1.GoEat2");
			}
			catch(System.Exception e)
			{
				Unity.Logout.Log("Module1.exp:" + e);
			}
			GoStep("Eat");
			HideResetButton();
        }

		public override void OnResetButtonClick()
        {
            Reset();
        }

        /// <summary>
        /// Undoes placements but leaves step unchanged. The coating goes back to index 0, every
        /// child of Deco and of sprinkles is destroyed, and every tracked candle is destroyed
        /// before the list is cleared.
        /// </summary>
        private void Reset()
        {
            HideNextButton();
            HideResetButton();

            showCoating("syrup", 0);

            GameObject Deco = transform.Find("Game/Tool/Decorations/Deco").gameObject;
            foreach(Transform t in Deco.transform)
            {
                Destroy(t.gameObject);
            }

            GameObject sprinkles = transform.Find("Game/Tool/Decorations/sprinkles").gameObject;
            foreach (Transform t in sprinkles.transform)
            {
                Destroy(t.gameObject);
            }

            foreach (GameObject candle in candles)
            {
                Destroy(candle);
            }
            candles.Clear();
        }

        /// <summary>
        /// True when every remaining candle shows its flame sprite. Destroyed entries compare equal
        /// to null in Unity and are skipped, and an empty list also gives true.
        /// </summary>
        public bool AllCandlesOnFire()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                if (candles[i] != null)
                {
                    Transform candlefire = candles[i].transform.Find("fire");
                    if (candlefire.GetComponent<SpriteRenderer>().enabled == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as one placed candle has a child named normal.
        /// </summary>
        public bool HasNormalCandles()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                Transform candlePrefab = candles[i].transform.Find("normal");
                if (candlePrefab != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Particle flames get horizontal gravity 500, so the particles stream along x, and the
        /// flame object is hidden 1.5 seconds later. Sprite flames fade to zero alpha over the same
        /// 1.5 seconds.
        /// </summary>
        public void OffAllCandlesFire()
        {
            for (int i = 0; i < candles.Count; i++)
            {
                if (candles[i] != null)
                {
                    GameObject candlefire = candles[i].transform.Find("fire").gameObject;
                    Transform particle = candlefire.transform.Find("FireParticle2D");
                    if (particle != null)
                    {
                        particle.GetComponent<Particle2DSystem>().configValues.gravityX = 500;
                        ScheduleManager.Schedule(() =>
                        {
                            candlefire.SetActive(false);
                        }, 1.5f);
                    }
                    else
                        candlefire.GetComponent<SpriteRenderer>().DOFade(0, 1.5f);

            }
            }
        }
    }
}
