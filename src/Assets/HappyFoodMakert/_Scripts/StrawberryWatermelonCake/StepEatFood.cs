/*
 * Runs the eating screen. The eatItems are eaten one at a time in array order, with only the
 * current item's TapEat enabled and only that item registered with screenCaptureRect. Each item's
 * onEateDone event advances currentEatIndex, and after the last item the eat-again prompt and next
 * button appear. Eat again restores the items and restarts from index 0; next ends the step and
 * returns to the map.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class StepEatFood : StepBaseStrawberryWatermelonCake
    {
        public Transform[] eatItems;

        int currentEatIndex;

        TapEat nowTapEat;

        public ScreenCaptureRect screenCaptureRect;
        public RectTransform eatAgain;
        public RectTransform tapEat;

        protected override void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Voila cant wait to try.mp3"));

            // Every item is subscribed and disabled first, and ResetTapEat then enables only item
            // 0.
            foreach (var eatItem in eatItems)
            {
                eatItem.GetComponent<TapEat>().onEateDone += onEatDone;
                eatItem.GetComponent<TapEat>().enableEat = false;
            }

            ShowTapEat();
            ResetTapEat();
        }

        void ResetTapEat()
        {

            currentEatIndex = 0;
            // nowTapEat is null only on the first call from Start, so there is no previous item to
            // disable yet.
            if (nowTapEat == null)
            {
                nowTapEat = eatItems[0].GetComponent<TapEat>();
                nowTapEat.enableEat = true;
            }
            else
            {
                nowTapEat.enableEat = false;
                nowTapEat = eatItems[0].GetComponent<TapEat>();
                nowTapEat.enableEat = true;
            }

            // Unlike NextEatTarget, a reset also clears the stored transparent percentages.
            screenCaptureRect.ClearAllCaptureTarget();
            screenCaptureRect.ClearAllTransparentPercent();
            screenCaptureRect.AddCaptureTarget(eatItems[currentEatIndex]);
        }

        public void ShowEatAgain()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Burp.mp3"));
            eatAgain.transform.localScale = Vector3.zero;
            eatAgain.gameObject.SetActive(true);

            eatAgain.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f);
        }

        public void HideEatAgain()
        {
            eatAgain.gameObject.SetActive(false);
        }

        /// <summary>
        /// Pops the hint in over 0.5 s after a 0.5 s delay, holds it for 1 s, then shrinks it over
        /// 0.5 s and deactivates it, about 2.5 s in total.
        /// </summary>
        public void ShowTapEat()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Claps.mp3"));
            tapEat.transform.localScale = Vector3.zero;
            tapEat.gameObject.SetActive(true);

            tapEat.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                tapEat.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    tapEat.gameObject.SetActive(false);
                }).SetDelay(1f);

            }).SetDelay(0.5f);
        }

        void onEatDone()
        {
            currentEatIndex++;
            // With two items, finishing the second makes the index 2, which equals Length, so
            // NextEatTarget is skipped and no item at index 2 is read. The item just finished is
            // always at currentEatIndex - 1.
            if (currentEatIndex == eatItems.Length)
            {
                ShowEatAgain();
                ShowNextButton();
            }
            else
            {
                NextEatTarget();
            }

            eatItems[currentEatIndex - 1].GetComponent<TapEat>().ClearPainter();
        }

        protected override void OnNextButtonClick()
        {
            StepDone();

            foreach (var eatItem in eatItems)
            {
                eatItem.GetComponent<TapEat>().enableEat = false;
            }

            HideEatAgain();

            GoMap();

        }

        void NextEatTarget()
        {
            nowTapEat.enableEat = false;
            nowTapEat = eatItems[currentEatIndex].GetComponent<TapEat>();
            nowTapEat.enableEat = true;

            screenCaptureRect.ClearAllCaptureTarget();
            screenCaptureRect.AddCaptureTarget(eatItems[currentEatIndex]);
        }

        /// <summary>
        /// Only items 0 and 1 are restored, so eatItems needs at least two entries. isErase is
        /// cleared around ShowScribbleComplete and set back to true before eating restarts.
        /// </summary>
        public void OnClickEatAgain()
        {
            HideEatAgain();
            eatItems[0].GetComponent<RenderTexturePainter>().isErase = false;
            eatItems[1].GetComponent<RenderTexturePainter>().isErase = false;
            eatItems[0].GetComponent<RenderTexturePainter>().ShowScribbleComplete();
            eatItems[1].GetComponent<RenderTexturePainter>().ShowScribbleComplete();
            eatItems[0].GetComponent<RenderTexturePainter>().isErase = true;
            eatItems[1].GetComponent<RenderTexturePainter>().isErase = true;

            ShowTapEat();
            ResetTapEat();

            ShowNextButton();
        }
    }
}
