/*
 * Runs the cake decoration stage. For the chosen category, a horizontal scroll list is filled with
 * icons loaded from Resources. Clicking an icon that is fully visible and unlocked spawns a
 * decoration or candle, reskins the plate, or sets the sprinkle index. Each Next press advances a
 * private step counter: first to the candle categories, then to lighting through Step21, then to
 * blowing out through Step22, and finally captures four layers into painters and moves to the Eat
 * step. The candles list is shared with Step21 through AllCandlesOnFire and with Step22 through
 * OffAllCandlesFire.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StrawberryWatermelonCake
{
	public class Step20 : StepBaseStrawberryWatermelonCake {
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
		public Transform candlesBase;
		public Transform knifeForkBase;
		public Transform decorationBase;

		List<GameObject> candles;

		/// <summary>
		/// Maps each category toggle name to a 1-based lock index; initLock subtracts 1, so "Plate"
		/// gets index 0 and the three others get index 1. A toggle whose name is not a key throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<string, int> decoSort = new Dictionary<string, int>()
		{
			{ "Plate", 1 },
			{ "Flower", 2 },
			{ "Candles", 2 },
			{ "SparklingCandles", 2 }
		};
		public string[] icePaths;
		private string sortName;
		/// <summary>
		/// 1-based number of the last accepted item click, matching the numbering of icon and asset
		/// files; showDecoration reads it for the flower case.
		/// </summary>
		int itemIndex;
		/// <summary>
		/// Counts Next presses; OnNextButtonClick switches on it to pick the next stage.
		/// </summary>
		int step;
		/// <summary>
		/// Sets the drag bounds before any decoration can be spawned, then opens on the Plate
		/// category. The candles list is only created at the end, so anything that reads it before
		/// Start finishes sees null.
		/// </summary>
		protected override void Start() {
			base.Start();
			DragAndScale.usefull = true;
			DragAndScale.dragRect = transform.Find("Canvas/DragRect").GetComponent<RectTransform>();
			showIce(icePaths);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Time to decorate.mp3"));
			ShowItems("Plate");
			ScrollItems();
			initLock(sortParent.gameObject, ItemType.eStrawberryWatermelonCakeFoodSprinkles);
			initLock(candleSortParent.gameObject, ItemType.eStrawberryWatermelonCakeFoodSprinkles);
			candles = new List<GameObject>();
		}

		/// <summary>
		/// Any left mouse press hides the hint finger.
		/// </summary>
		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				FingerScript.HideFinger(finger);
			}
		}

		void OnEnable()
		{
			base.OnEnable();
		}

		void OnDisable()
		{
			base.OnDisable();
		}

		/// <summary>
		/// Locks every child of a category box, using the child's name to look up its lock index in
		/// decoSort.
		/// </summary>
		private void initLock(GameObject itemParent, ItemType type)
		{
			foreach (Transform itemTransform in itemParent.transform)
			{
				var go = itemTransform.gameObject;
				lockItem(go, type, decoSort[go.name] - 1);
			}
		}

		/// <summary>
		/// Reuses the click handler already on the object or adds one, points its popup at the shop
		/// canvas, and routes clicks to OnSortToggle.
		/// </summary>
		private void lockItem(GameObject go, ItemType type, int idx)
		{
			var itemHandle = go.transform.GetComponent<ScrollRectItemClickHandle>();
			
			if (itemHandle == null)
			{
				itemHandle = go.AddComponent<ScrollRectItemClickHandle>();
			}
			var popCnvs = GameObject.Find("Canvas/ShopCanvas").transform;
			itemHandle.popCanvas = popCnvs.transform;
			itemHandle.OnClick = OnSortToggle;
			itemHandle.InitLock(type, idx, false);
		}

		/// <summary>
		/// Entry i of paths fills the child "Ice(i+1)"; for example paths[1] loads into Ice2. Null
		/// or empty entries leave that child inactive.
		/// </summary>
		void showIce(string[] paths)
		{
			int j = 1;
			for(int i = 0; i < paths.Length; i ++)
			{
				if(paths[i] != null && paths[i].Length > 0)
				{
					GameObject asset = transform.Find("Game/Tool/Decorations/Ice" + (i + 1)).gameObject;
					asset.GetComponent<DynamicAsset>().url = paths[i];
					asset.SetActive(true);
					j ++;
				}
			}
		}

		/// <summary>
		/// Toggle events fire for both selection and deselection, so only the toggle that just
		/// turned on rebuilds the list. The sprinkle displayIndex is reset to 0 whenever the
		/// category changes.
		/// </summary>
		public void OnSortToggle(GameObject toggle) {
			if(!toggle.GetComponent<Toggle>().isOn)
				return;
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
			ShowItems(toggle.gameObject.name);
			ScrollItems();

			if (toggle.gameObject.name == "Flower")
			{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Finally, sprinkle some edible flower petals.mp3"));
			}

			drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
		}

		/// <summary>
		/// Scrolls the item list back to its left edge over 1.5 seconds, through ScheduleManager
		/// rather than directly.
		/// </summary>
		void ScrollItems()
		{
			ScheduleManager.Schedule(() => {
				ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
			});
		}

		/// <summary>
		/// Sets the global itemType, which ShowItems passes to InitLock and OnClickItem passes to
		/// CheckRights. An unknown name leaves the previous type in place.
		/// </summary>
		void SetItemType(string pSortName)
		{
			switch(pSortName)
			{
			case "Candles":
				GameData.instance.itemType = ItemType.eStrawberryWatermelonCakeDecoCandles;
				break;
			case "SparklingCandles":
				GameData.instance.itemType = ItemType.eStrawberryWatermelonCakeDecoSparklingCandles;
				break;
			case "Plate":
				GameData.instance.itemType = ItemType.eStrawberryWatermelonCakeDecoPlate;
				break;
			case "Flower":
				GameData.instance.itemType = ItemType.eStrawberryWatermelonCakeDecoFlower;
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Loads icons numbered from 1 until the first one is missing, so asset numbering must have
		/// no gaps. For example, if plate1 to plate5 exist and plate6 does not, five items named
		/// "0" to "4" are created.
		/// </summary>
		void ShowItems(string pSortName)
		{
			SetItemType(pSortName);
			// The lowercased name is used both in icon paths and in the showDecoration switch
			// cases.
			sortName = pSortName.ToLower();
			Debug.Log("sortName: " + sortName);
			UIManager.DestroyChildren(itemsParent);
			int j = 1;
			int realIndex = 0;
			int unitIndex = 0;
			while(true)
			{
				Sprite iconSprite = GetIconSprite(sortName, j);
				if(iconSprite != null)
				{
					GameObject item = GameObject.Instantiate(scrollItem.gameObject);
					Transform t = item.transform;
					t.SetParent(itemsParent);
					t.localScale = Vector3.one;
					// The item's name holds its zero-based index, which OnClickItem parses back.
					item.name = realIndex.ToString();
					item.SetActive(true);
					t.Find("Icon").GetComponentInChildren<Image>().sprite = iconSprite;
					var itemHandle = item.transform.GetComponent<ScrollRectItemClickHandle>();
					
					if (itemHandle == null)
					{
						itemHandle = item.AddComponent<ScrollRectItemClickHandle>();
					}

					var popCnvs = GameObject.Find("Canvas/ShopCanvas").transform;
					itemHandle.popCanvas = popCnvs.transform;

					itemHandle.OnClick = OnClickItem;
					itemHandle.InitLock(GameData.instance.itemType, unitIndex, true);
					j ++;
					realIndex ++;
					unitIndex ++;
				}
				else
				{
					break;
				}
			}
			GridLayoutGroup lg = itemsParent.GetComponent<GridLayoutGroup>();
			RectTransform rt = itemsParent.GetComponent<RectTransform>();
			// Width is count × (cell + spacing) + horizontal padding. With 5 items, cell 100,
			// spacing 10 and padding 20 + 20, that is 5 × 110 + 40 = 590.
			rt.sizeDelta = new Vector2(realIndex * (lg.cellSize.x + lg.spacing.x) + lg.padding.left + lg.padding.right, lg.cellSize.y);
			Vector2 pivot;
			pivot.x = 0;
			pivot.y = .5f;
			// Pivot and anchors at the left-middle make the content grow to the right from the
			// left edge.
			rt.pivot = pivot;
			rt.anchorMin = pivot;
			rt.anchorMax = pivot;
		}

		/// <summary>
		/// Compares only x values of world corners (corner 0 is bottom-left, corner 2 is top-right)
		/// and allows 5 units of overhang on each side; vertical position is ignored.
		/// </summary>
		bool FullVisible(Transform subRect, Transform rect)
		{
			bool visible = false;
			Vector3[] subRectCorners = new Vector3[4];
			Vector3[] rectCorners = new Vector3[4];
			subRect.GetComponent<RectTransform>().GetWorldCorners(subRectCorners);
			rect.GetComponent<RectTransform>().GetWorldCorners(rectCorners);
			if(subRectCorners[0].x > rectCorners[0].x - 5  //left
				&& subRectCorners[2].x <  rectCorners[2].x +5) //right
			{
				visible = true;
			}
			return visible;
		}

		/// <summary>
		/// The zero-based index from the item's name is checked against purchase rights. On
		/// success, index + 1 becomes the file number of the decoration; otherwise the handler is
		/// flagged as clicked.
		/// </summary>
		protected override void OnClickItem(GameObject clickedItem)
		{
			int index = System.Int32.Parse(clickedItem.name);
			int realIdex = index;
			if(FullVisible(clickedItem.transform, scrollRect) && IapManagerBase.instance.CheckRights(GameData.instance.itemType, realIdex))
			{
				itemIndex = index + 1;
				showDecoration(sortName, itemIndex);
				if(sortName == "plate")
				{
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
				}
				else
				{
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));

					if (sortName == "flower") {
						FingerScript.doUpdownFinger (finger.transform, new Vector3 (0, 2, 0));
                        SetMenuItem(MenuUI.Ingredient.dry_flower_petals_50g);
					}
				}
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices7));
			}
			else
			{
				ScrollRectItemClickHandle clickHandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
				clickHandle.clicked = true;
            }
        }

        /// <summary>
        /// Builds a path such as "ui/decoration/icon/plate/plate3". Resources.Load returns null
        /// when no sprite is there, which ends the loop in ShowItems.
        /// </summary>
        Sprite GetIconSprite(string sortName, int index)
		{
			String path = "ui/decoration/icon/";
			path += sortName + "/" + sortName + index;
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			Sprite sprite = Resources.Load<Sprite>(path);
			return sprite;
		}

		/// <summary>
		/// Clones the template and keeps the directory of the template's url, replacing only the
		/// file name. For example, "a/b/candy1.png" with index 4 becomes "a/b/candy4.png". The
		/// clone is parented under Deco so Reset can clear it.
		/// </summary>
		void showNormalDecoration(string pSortName, int pItemIndex)
		{
			GameObject decorationPrefab = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
			GameObject effect = GameObject.Instantiate(decorationPrefab);

			String decorationURL = decorationPrefab.GetComponent<DynamicAsset>().url;
			String[] grid = decorationURL.Split(new string[]{"/"}, System.StringSplitOptions.None);
			String url = string.Empty;
			for(int i = 0; i < grid.Length - 1; i++)
			{
				url += grid[i] + "/";
			}
			url += pSortName + pItemIndex + ".png";

			effect.GetComponent<DynamicAsset>().autoLoad = true;
			effect.GetComponent<DynamicAsset>().url = url;
			effect.GetComponent<DynamicAsset>().LoadSprite();

			effect.transform.parent = transform.Find("Game/Tool/Decorations/" + "Deco");
			effect.transform.position = decorationPrefab.transform.position;
			effect.transform.localScale = Vector3.one;
			effect.GetComponent<DragAndScale>().enabled = true;
			effect.GetComponent<BoxCollider2D>().enabled = true;
			effect.SetActive(true);
		}

		/// <summary>
		/// Changes the template object itself instead of a clone, so a single coating is reskinned
		/// each time; Reset uses this with "syrup" and 0.
		/// </summary>
		void showCoating(string pSortName, int pItemIndex)
		{
			GameObject decorationPrefab = transform.Find("Game/Tool/Decorations/" + pSortName).gameObject;
			GameObject effect = decorationPrefab;
			
			String decorationURL = decorationPrefab.GetComponent<DynamicAsset>().url;
			String[] grid = decorationURL.Split(new string[]{"/"}, System.StringSplitOptions.None);
			String url = string.Empty;
			for(int i = 0; i < grid.Length - 1; i++)
			{
				url += grid[i] + "/";
			}
			url += pSortName + pItemIndex + ".png";
			
			effect.GetComponent<DynamicAsset>().autoLoad = true;
			effect.GetComponent<DynamicAsset>().url = url;
			effect.GetComponent<DynamicAsset>().LoadSprite();

			effect.transform.parent = decorationPrefab.transform.parent;
			effect.transform.position = decorationPrefab.transform.position;
			effect.SetActive(true);
		}

		/// <summary>
		/// Rewrites the url of the one mold object in place, so picking another plate reskins the
		/// same object rather than adding a new one.
		/// </summary>
		void showPlate(string pSortName, int pItemIndex)
		{
			GameObject moldPrefab = transform.Find("Game/Tool/Mold/" + pSortName).gameObject;
			GameObject mold = moldPrefab;
			
			String decorationURL = moldPrefab.GetComponent<DynamicAsset>().url;
			String[] grid = decorationURL.Split(new string[]{"/"}, System.StringSplitOptions.None);
			String url = string.Empty;
			for(int i = 0; i < grid.Length - 1; i++)
			{
				url += grid[i] + "/";
			}
			url += pSortName + pItemIndex + ".png";
			
			mold.GetComponent<DynamicAsset>().autoLoad = true;
			mold.GetComponent<DynamicAsset>().url = url;
			mold.GetComponent<DynamicAsset>().LoadSprite();

			mold.transform.parent = moldPrefab.transform.parent;
			mold.transform.position = moldPrefab.transform.position;
			mold.SetActive(true);
		}

		/// <summary>
		/// Clones the candle template with the same url rewrite and enables dragging. Each clone is
		/// recorded in candles for the lighting and blow-out stages.
		/// </summary>
		void showCandles(string pSortName, int pItemIndex)
		{
			GameObject candlePrefab = transform.Find("Game/Tool/Candles/" + pSortName).gameObject;
			GameObject candle = GameObject.Instantiate(candlePrefab);
			
			String decorationURL = candlePrefab.GetComponent<DynamicAsset>().url;
			String[] grid = decorationURL.Split(new string[]{"/"}, System.StringSplitOptions.None);
			String url = string.Empty;
			for(int i = 0; i < grid.Length - 1; i++)
			{
				url += grid[i] + "/";
			}
			url += pSortName + pItemIndex + ".png";
			
			candle.GetComponent<DynamicAsset>().autoLoad = true;
			candle.GetComponent<DynamicAsset>().url = url;
			candle.GetComponent<DynamicAsset>().LoadSprite();

			candle.transform.parent = candlePrefab.transform.parent;
			candle.transform.position = candlePrefab.transform.position;
			candle.transform.localScale = Vector3.one;
			candle.SetActive(true);
			candle.GetComponent<DragAndScale>().enabled = true;
			candle.GetComponent<BoxCollider2D>().enabled = true;

			//udpate childe pos :fire
			Transform firechild = candle.transform.Find("fire");
			// Sparkling candles above number 7 get their flame 0.2 units to the right of the
			// candle and a collider size from a table. Plain candles take both flame position and
			// collider size from tables indexed by number − 1, so candles3 uses entry [2].
			// Sparkling candles 1 to 7 keep the template's values.
			if( pSortName == "sparklingcandles" && pItemIndex > 7)
            {
				firechild.position = candle.transform.position + new Vector3(0.2f, 0f, 0f);
				candle.GetComponent<BoxCollider2D>().size = GameData.instance.sparklingcandlesBoxSize[pItemIndex - 1];
				candle.GetComponent<BoxCollider2D>().offset = Vector2.zero;
			} else if (pSortName == "candles")
            {
				firechild.localPosition = GameData.instance.candlesFirePos[pItemIndex - 1];

				candle.GetComponent<BoxCollider2D>().size = GameData.instance.candlesBoxSize[pItemIndex - 1];
				candle.GetComponent<BoxCollider2D>().offset = Vector2.zero;
			}

			candles.Add(candle);
		}

		/// <summary>
		/// Any accepted pick shows the Next and Reset buttons. The flower case draws nothing
		/// directly and only sets the sprinkle index from the itemIndex field.
		/// </summary>
		void showDecoration(string pSortName, int pItemIndex)
		{
			Debug.Log("showDecoration: " + pSortName + pItemIndex);
			ShowNextButton();
			ShowResetButton();
			switch(pSortName)
			{
			case "plate":
				showPlate(pSortName, pItemIndex);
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
			case "flower":
				drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
				break;
			default:
				showNormalDecoration(pSortName, pItemIndex);
				break;
			}
		}

		/// <summary>
		/// Press 1 switches to the candle categories. Press 2 hides selection and enables Step21.
		/// Press 3 swaps Step21 for Step22. Press 4 goes to eating. Later presses do nothing.
		/// </summary>
		protected override void OnNextButtonClick()
		{
			step ++;
			switch(step)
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
				// Switches each candle from being dragged (box collider off) to receiving the
				// lighter (flame capsule collider on). Destroyed candles compare equal to null and
				// are skipped.
				for (int j = 0; j < candles.Count; j++)
				{
					if (candles[j] != null)
					{
						var fire = candles[j].transform.Find("fire");					
						fire.GetComponent<CapsuleCollider2D>().enabled = true;
						candles[j].GetComponent<BoxCollider2D>().enabled = false;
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
		/// Each capture clears the targets, adds one layer and sets its output painter, in the
		/// order knife/fork, candles, base, decoration. An exception is only logged, and the Eat
		/// step still starts.
		/// </summary>
		public void GoEat()
        {
            try
			{
				Unity.Logout.Log("Module2.GoEat1");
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
				Unity.Logout.Log("Module2.GoEat2");
			}
			catch(Exception e)
			{
				Unity.Logout.Log("Module2.exp:" + e);
			}

			GoStep("Eat", false, false);
            HideResetButton();
		}
		public override void OnResetButtonClick()
		{
			Reset();
		}

		/// <summary>
		/// Restores the default syrup coating and destroys placed decorations, sprinkles and
		/// candles. The list is cleared because the destroyed objects are still referenced by it.
		/// </summary>
		void Reset()
		{
			HideNextButton();
			HideResetButton();
			showCoating("syrup", 0);
			GameObject decorations = transform.Find("Game/Tool/Decorations/" + "Deco").gameObject;
			foreach (Transform decoTransform in decorations.transform)
			{
				Destroy(decoTransform.gameObject);
			}
			GameObject sprinkles = transform.Find("Game/Tool/Decorations/" + "sprinkles").gameObject;
			foreach (Transform decoTransform in sprinkles.transform)
			{
				Destroy(decoTransform.gameObject);
			}
			foreach (GameObject candle in candles)
			{
				Destroy(candle);
			}
			candles.Clear();
		}

		/// <summary>
		/// A candle counts as lit when its flame sprite renderer is enabled, which Step21.OnFire
		/// does. Null entries are skipped, and an empty list returns true.
		/// </summary>
		public bool AllCandlesOnFire()
		{
			for (int i = 0; i < candles.Count; i++)
			{
				if (candles[i] != null && !candles[i].transform.Find("fire").GetComponent<SpriteRenderer>().enabled)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true at the first candle that has a child named "normal".
		/// </summary>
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
		/// Flames with a particle system have gravityX set to 500 and are deactivated 1.5 seconds
		/// later; flames without one fade their sprite over 1.5 seconds.
		/// </summary>
		public void OffAllCandlesFire()
		{
			for (int i = 0; i < candles.Count; i++)
			{
				if (candles[i] != null)
				{
					var candlefire = candles[i].transform.Find("fire").gameObject;
					var fireParticle2D = candlefire.transform.Find("FireParticle2D");
					if (fireParticle2D != null)
                    {
						fireParticle2D.GetComponent<Particle2DSystem>().configValues.gravityX = 500;
						ScheduleManager.Schedule(()=>
						{
							candlefire.SetActive(false);
						}, 1.5f);
					} else
                    {
						candlefire.GetComponent<SpriteRenderer>().DOFade(0, 1.5f);
					}
				}
			}
		}
	}
}
