/*
 * Lets the player pick a fruit for the current cake layer. Start plays the intro audio and sets up
 * a ButtonClickHandle with a video lock on each child of itemParent. After a scheduled delay it
 * scrolls the selection list to the left. Clicking an item replaces any previously shown fruit
 * with a fresh clone that grows from zero scale. It also stores the choice in gameInstance.fruit,
 * which the cake-stacking step reads when drawing this layer. When the grow tween ends, the screen
 * unlocks and the next button appears, leading to step 17.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step16 : StepBaseRainbowShortcake
    {
        #region public members
        public GameObject fruits;

        public GameObject itemParent;
        public Transform scrollRect;
        public Transform itemsParent;
        #endregion

        #region private members
        /// <summary>
        /// The fruit clone currently on show; it is destroyed on the next pick so only one clone
        /// exists at a time.
        /// </summary>
        private GameObject _fruit;
        #endregion

        public Step16() { }

        protected override void Start()
        {
            base.Start();
            _nextButtonClick += OnNextButtonClick;

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("let's make some fruit filling for your shortcake.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));

            initLock(itemParent, ItemType.eRainbowShortcakeFoodFruit);

            // ScrollItems itself schedules the scroll, so the 1.5 s scroll-to-left starts only
            // after this first scheduled call has run.
            ScheduleManager.Schedule(() =>
            {
                ScrollItems();
            }, 1, false, 1);
        }

        private void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0, false, 1);
        }

        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform child in itemParent.transform)
            {
                GameObject go = child.gameObject;
                // Child names must parse as integers, or int.Parse throws. The lock index is one
                // more than the name, so child "0" is locked as item 1.
                lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        void lockItem( GameObject go, ItemType type, int idx )
        {
            ButtonClickHandle buttonClickHandle = go.transform.GetComponent<ButtonClickHandle>();
            if ( buttonClickHandle == null )
            {
                buttonClickHandle = go.AddComponent<ButtonClickHandle>();
            }
            // Each item's pop-up canvas is looked up again by the scene path Canvas/ShopCanvas, so
            // that object must exist when Start runs.
            Transform popCanvasTransform = GameObject.Find("Canvas/ShopCanvas").transform;
            buttonClickHandle.popCanvas = popCanvasTransform;
            buttonClickHandle.OnClick = OnColorBtnAction;
            buttonClickHandle.InitLock(type, idx, false, LockType.eVideoLock);
        }

        void Update() { }


        #region Step 16
        public void OnColorBtnAction( GameObject colorBtnObj )
        {
            // Input stays locked from the click until the grow tween completes and calls
            // UnlockScreen.
            UIManager.instance.LockScreen(-1);
            int idx = int.Parse(colorBtnObj.name);
            Debug.Log("fruit index: " + idx);
            if ( _fruit != null )
            {
                GameObject.Destroy(_fruit);
                _fruit = null;
            }
            string fruitName = "fruit" + idx;
            // Clones the template child whose name matches the button; button "3", for example,
            // clones fruits/fruit3.
            GameObject fruit = GameObject.Instantiate(fruits.transform.Find(fruitName).gameObject);
            fruit.transform.localScale = Vector3.zero;
            // The clone is made a sibling of the fruits container and placed at that parent's
            // local origin, starting at zero scale for the grow tween.
            fruit.transform.parent = fruits.transform.parent;
            fruit.transform.localPosition = Vector3.zero;
            fruit.SetActive(true);
            // Resets the name so the clone keeps the plain "fruitN" name rather than Unity's
            // "(Clone)" suffix.
            fruit.name = fruitName;
            _fruit = fruit;
            // Saved as a string under the current layer index, overwriting any earlier pick for
            // this layer.
            gameInstance.fruit[gameInstance.cakeCounter] = idx.ToString();
            fruit.transform.DOScale(Vector3.one, enterTime).OnComplete(() =>
            {
                UIManager.instance.UnlockScreen();
                PlayOKParticles(fruit.transform, Vector3.zero);
                ShowNextButton();
            });
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(new string[] { "Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3", "Yummy.mp3", "Beautiful.mp3" }));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
        }
        #endregion


        protected override void OnNextButtonClick()
        {
            GoStep(17, true, true);
        }
    }
}
