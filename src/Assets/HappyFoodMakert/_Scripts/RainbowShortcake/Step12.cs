/*
 * Lets the player pick a food color from a scrolling strip, then pour it into the cream. Start
 * turns every child of itemParent into a locked button whose click runs OnColorBtnAction, and
 * slides the strip into view after a delay. A pick saves the color index for the current cake in
 * gameInstance. It also points the bottle and bowl assets at images for that index and tints the
 * pour particles from a table. OnColorBottleAction then pours, moves the strip away and shows the
 * next button.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RainbowShortcake
{
    public class Step12 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject colorBottle;
        public GameObject itemParent;
        public GameObject pourFlour;


        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        Vector3 colorInBottleOriPos = Vector3.zero;

        protected override void Start()
        {
            base.Start();
            // Hooks OnNextButtonClick to the inherited _nextButtonClick event as well as
            // overriding it.
            _nextButtonClick += OnNextButtonClick;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("add 2 drops of food coloring to the fresh cream.mp3", true));
            initLock(itemParent, ItemType.eRainbowShortcakeFoodJam);

            ScheduleManager.Schedule(() =>
            {
                // Delayed through ScheduleManager so the strip scrolls after the step has started.
                ScrollItems();
            }, 1.0f, false, 1f);
        }



        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0f, false, 1f);
        }

        /// <summary>
        /// Every child's name must parse as an integer, or int.Parse throws; the lock index is the
        /// name plus one, so a child named "3" gets lock index 4.
        /// </summary>
        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform item in itemParent.transform)
            {
                GameObject go = item.gameObject;
                lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        /// <summary>
        /// Reuses an existing ButtonClickHandle or adds one, so calling this again does not stack
        /// handlers. GameObject.Find must locate "Canvas/ShopCanvas", or the .transform access
        /// throws.
        /// </summary>
        void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle handle = go.transform.GetComponent<ButtonClickHandle>();
            if (handle == null)
            {
                handle = go.AddComponent<ButtonClickHandle>();
            }
            Transform popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
            handle.popCanvas = popCanvas;

            handle.OnClick = OnColorBtnAction;

            handle.InitLock(type, idx, false, LockType.eVideoLock);
        }

        void Update()
        {

        }
        /// <summary>
        /// Shows or hides an item's own Image and every Image under it; GetComponentsInChildren
        /// also returns the root's Image.
        /// </summary>
        void ShowItem(Transform item, bool show = true)
        {
            item.GetComponent<Image>().enabled = show;
            Image[] imgs = item.GetComponentsInChildren<Image>();
            for (int i = 0; i < imgs.Length; i++)
            {
                imgs[i].enabled = show;
            }
        }
        /// <summary>
        /// Makes every item under itemsParent visible again, so the previous pick comes back before
        /// the new pick is hidden.
        /// </summary>
        void ResetItems()
        {

            foreach (Transform item in itemsParent.transform)
            {
                ShowItem(item);
            }
        }

        /// <summary>
        /// Item names double as color indexes from 1 to 10: the name picks the image files and
        /// colors[index - 1]. For example, "3" loads bottle_jam3.png and cream3_mix1.png and uses
        /// colors[2]. A name outside 1..10 throws IndexOutOfRangeException.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen();
            int index = int.Parse(colorBtnObj.name);
            // Saves the choice as a string under the current cakeCounter, so each cake keeps its
            // own color.
            gameInstance.mixColor2Index[gameInstance.cakeCounter] = index.ToString();
            Debug.Log("color index: " + index);
            ResetItems();
            ShowItem(colorBtnObj.transform, false);
            DisableTouchAndCollider(colorBottle);
            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            // Only the url is set here; no sprite load is requested in this method.
            colorBottle.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "bottle_jam/bottle_jam" + index + ".png";

            GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
            colorInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix_cream/cream" + index + "_mix1.png";

            Color[] colors = new Color[]{
                 new Color(230f / 255, 0f / 255, 105f / 255f, 1),
                 new Color(0f / 255, 246f / 255, 53f / 255f, 1),
                 new Color(236f / 255, 243f / 255, 0 / 255f, 1),
                 new Color(130f / 255, 0 / 255, 245f / 255f, 1),
                 new Color(246f / 255, 3f / 255, 35f / 255f, 1),
                 new Color(138f / 255, 227f / 255, 19f / 255f, 1),
                 new Color(244f / 255, 68f / 255, 124f / 255f, 1),
                 new Color(56f / 255, 240f / 255, 220f / 255f, 1),
                 new Color(251f / 255, 216f / 255, 30f / 255f, 1),
                 new Color(47f / 255, 121f / 255, 255f / 255f, 1),
            };

            // Start and end colors are equal, so particles keep one color for their whole life.
            pourFlour.GetComponent<Particle2DSystem>().configValues.startColor = colors[index - 1];
            pourFlour.GetComponent<Particle2DSystem>().configValues.endColor = colors[index - 1];

            // Tapping is enabled only after the bottle reaches (1, 0.5); the screen stays locked
            // until then.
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
        /// Tilts the bottle 60° while its cap flies up, then pours particles and fades in the bowl
        /// color over 2 s. After 2 s it stops, rights the bottle, slides it off to x = 10, and puts
        /// the cap back.
        /// </summary>
        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen();

            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(() =>
            {
                GameObject colorBottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                colorBottleCap.transform.DOMoveY(10, 0.5f);

            }).OnComplete(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();
                GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                colorInBowl.SetActive(true);
                colorInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2);

                Sequence seq = DOTween.Sequence();
                // OnComplete attaches to the sequence returned by AppendInterval, so it fires
                // after the 2 s wait.
                seq.AppendInterval(2f).OnComplete(() =>
                {
                    pourFlour.GetComponent<Particle2DSystem>().Stop();
                    colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                    colorBottle.transform.DOMoveX(10f, 1).OnComplete(() =>
                    {
                        GameObject colorBottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                        // Cap is reset only after the bottle has left, so it is back in place for
                        // the next pour.
                        colorBottleCap.transform.localPosition = Vector3.zero;
                        // Moves the strip sideways by its full content width, out of view.
                        scrollRect.DOLocalMoveX(itemsParent.GetComponent<RectTransform>().rect.width, 1);
                        SetMenuItem(MenuUI.Ingredient.food_coloring2x3);
                        ShowNextButton();
                        UIManager.instance.UnlockScreen();
                        EnableTouchAndCollider(colorBottle);

                    });

                });

            });
        }

        /// <summary>
        /// Advances to step 13.
        /// </summary>
        protected override void OnNextButtonClick()
        {
            GoStep(13, true, true);
        }
    }
}
