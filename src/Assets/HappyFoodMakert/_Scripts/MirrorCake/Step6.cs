/*
 * Shows the mold-choice step. About half a second after the scene comes in, it fills a scrolling
 * list with four mold icons, each with a video lock, and plays the intro sounds. Half a second
 * later it scrolls the list to the left. Clicking an item records the chosen mold for the current
 * cake only if the item is fully inside the viewport horizontally and its rights are owned, and
 * then offers the next button. Step 7 reads the recorded value to load mold-specific images.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step6 : StepBaseMirrorCake
    {
  
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;
        
        string sortName;

        protected override void Start()
        {
            base.Start();

            
        }

        protected override void Comeout()
        {
            base.Comeout();
            // The two delays are 0.5 s and 1 s, so the items exist before `ScrollItems` scrolls
            // over them.
            ScheduleManager.Schedule(() =>
            {
                ShowItems("mold");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! The cake molds are so lovely.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cookie cutter.mp3"));
            }, 0.5f);

            ScheduleManager.Schedule(() =>
            {
                ScrollItems();
            }, 1f);
            
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
        }

        void Update()
        {
        }

        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, 0f);
        }

        void ShowItems(string pSortName)
        {
            sortName = "cup";
            Debug.Log("sortName: " + sortName);

            // Existing children are destroyed first, so calling this again rebuilds the list
            // instead of adding duplicates.
            UIManager.DestroyChildren(itemsParent);
            int groupNumber = 0;
            int itemNumber = 0;
            int itemTotal = 0;
            for (int j = 0; j < 4; j++)
            {
                string filePath = gameInstance.modulePath + stepPath;
                // Icons load from `1.png` to `4.png` under the step folder. The item index stays
                // zero-based.
                filePath += (j + 1) + ".png";
                Debug.Log("filePath: " + filePath);
                var itemObj = GameObject.Instantiate(scrollItem.gameObject);
                var t = itemObj.transform;
                t.SetParent(itemsParent);
                t.localScale = Vector3.one;
                // The object name is the zero-based index as text. `OnClickItem` parses it back
                // with `int.Parse`, so the name must stay numeric.
                itemObj.name = itemNumber.ToString();

                itemObj.SetActive(true);
                var icon = itemObj.transform.Find("Icon").GetComponent<DynamicAsset>();
                icon.url = filePath;
                icon.LoadSprite();

                var btn = itemObj.transform.GetComponent<ScrollRectItemClickHandle>();
                if (btn == null)
                {
                    btn = itemObj.AddComponent<ScrollRectItemClickHandle>();
                }
                var popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
                btn.popCanvas = popCanvas.transform;
                btn.OnClick = OnClickItem;
                btn.OnUnlock = OnUnlock;
                // The lock index is the same zero-based `itemTotal` that `OnClickItem` later
                // passes to `CheckRights`.
                btn.InitLock(ItemType.eMirrorCakeDecoMold, itemTotal, true, LockType.eVideoLock);

                itemNumber++;
                itemTotal++;

                groupNumber++;

                var lockTrans = itemObj.transform.Find("[LOCK]");
                if (lockTrans != null)
                {
                    // Moves the lock badge to a fixed anchored offset within the item, if the lock
                    // setup created one.
                    lockTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120f, 160f);
                }

            }
            SetGridRect(itemsParent.gameObject, 4);
        }

        /// <summary>
        /// Horizontal-only check. It uses the world corners of both rects: index 0 is bottom-left
        /// and index 2 is top-right, and 5 units of slack are allowed on each side. For example,
        /// with the viewport spanning x 0–500, an item from -3 to 100 counts as visible (-3 &gt; -5
        /// and 100 &lt; 505), while one from -10 to 90 does not.
        /// </summary>
        bool FullVisible(Transform subRect, Transform rect)
        {
            bool visible = false;
            Vector3[] spriteCorners = new Vector3[4];
            Vector3[] rectCorners = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(spriteCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(rectCorners);

            if ((spriteCorners[0].x > rectCorners[0].x - 5f) && (spriteCorners[2].x < rectCorners[2].x + 5f))
            {
                visible = true;
            }

            return visible;
        }

        void OnUnlock(GameObject go)
        {
            go.transform.Find("Background/Checkmark").gameObject.SetActive(true);
        }


        protected override void OnClickItem(GameObject clickedItem)
        {
            int itemSelectedIdx = int.Parse(clickedItem.name);
            int shopItemIdx = itemSelectedIdx;
            if (FullVisible(clickedItem.transform, scrollRect) && IapManagerBase.instance.CheckRights(ItemType.eMirrorCakeDecoMold, shopItemIdx))
            {
                // Stores a one-based mold number as a string, so item "2" saves "3". Step 7 builds
                // names such as "3_down.png" and "3batter.png" from this value.
                gameInstance.mold[gameInstance.cakeCounter] = (itemSelectedIdx + 1).ToString();
                ShowNextButton();

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cookie cutter.mp3"));
                var voiceList = new string[] { "Great choice.mp3", "Great.mp3", "Nice.mp3", "Fabulous.mp3", "Beautiful.mp3", "Good.mp3", "Yummy.mp3" };
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices7));
            }
            else
            {
                // A partly hidden or locked item resets the choice. It hides the next button,
                // clears the checkmark and sets the handle's `clicked` flag.
                HideNextButton();
                clickedItem.transform.Find("Background/Checkmark").gameObject.SetActive(false);
                var itemEditable = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                itemEditable.clicked = true;
            }
        }


        protected override void OnNextButtonClick()
        {
            GoStep(7);
        }

    }
}
