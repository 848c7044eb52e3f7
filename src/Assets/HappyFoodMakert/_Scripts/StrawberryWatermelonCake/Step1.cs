/*
 * Runs the ingredient-presentation step, where ingredients slide in one after another, circle, and
 * then fly off toward the menu button. Each ingredient slides to a fixed point, and its arrival
 * turns on its CircleAngularAction and starts the next slide, forming a chain ordered by the
 * numeric object names. After the last arrival, a scheduled callback arms the stop angles and stop
 * handlers, and any ingredient that stops reveals the play button. Pressing it shrinks every
 * ingredient toward the menu button, hides the cake and jumps to step playStep.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StrawberryWatermelonCake
{
    public class Step1 : StepBase
    {
        public GameObject cake;
        public GameObject[] _ingredients;
        /// <summary>
        /// X coordinate of the world point (2.5, 0, 0) where every ingredient lands before it
        /// starts circling.
        /// </summary>
        private const float circleActionR = 2.5f;
        private float _circleTime;
        public GameObject playBtn;

        public int roundTime = 2;

        public int playStep = 2;

        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("These are all the ingredients we need.mp3"), 1f, 0.0f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Dont leave out any of them.mp3"), 1f, 2.6f);
            if (_ingredients.Length > 0 && (_ingredients[0] != null))
            {
                // The first ingredient's speedRate sets the timing for all of them: its reciprocal
                // is split evenly across the ingredients to give each slide-in duration, e.g.
                // speedRate 0.25 with 4 ingredients gives 4 / 4 = 1 second per slide.
                _circleTime = 1 / _ingredients[0].GetComponent<CircleAngularAction>().speedRate;
                enterTime = _circleTime / _ingredients.Length;
            }
            EnterIngredients(_ingredients[0]);
            for (int i = 0; i < _ingredients.Length; i++)
            {
                // Stop angles are spaced evenly, and the earliest entrant gets the largest angle,
                // e.g. with 4 ingredients: i=0 gives 2π, i=1 gives 1.5π, i=2 gives π, i=3 gives
                // 0.5π.
                _ingredients[i].GetComponent<CircleAngularAction>().stopAngle = 2 * Mathf.PI / _ingredients.Length * (_ingredients.Length - i);
            }
        }

        private void EnterIngredients(GameObject ingredients)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1f, 0.0f);
            // Each ingredient's arrival callback starts the next slide, so the ingredients enter
            // strictly one at a time rather than all together.
            ingredients.transform.DOMove(new Vector3(circleActionR, 0, 0), enterTime).OnComplete(() =>
            {
                OnIngredientsEnter(ingredients);
            });
        }

        private void OnIngredientsEnter(GameObject ingredients)
        {
            ingredients.GetComponent<CircleAngularAction>().enabled = true;
            // The array index comes from the object name, so ingredients must be named "0", "1", …
            // in array order; a non-numeric name makes int.Parse throw.
            int index = int.Parse(ingredients.name);
            if (index < _ingredients.Length - 1)
            {
                // 递归
                EnterIngredients(_ingredients[index + 1]);
            }
            else
            {
                // Stop angles are armed only after the last ingredient has entered, so the
                // ingredients that entered earlier keep circling until this callback runs.
                ScheduleManager.Schedule(() =>
                {
                    foreach (GameObject item in _ingredients)
                    {
                        item.GetComponent<CircleAngularAction>().useStopAngle = true;
                        // Assignment, not +=, so this replaces any stop handler set earlier.
                        item.GetComponent<CircleAngularAction>().OnStop = OnIngredientsStop;
                    }
                }, 0, false, 1);
            }
        }

        private void Update()
        {

        }

        /// <summary>
        /// Called once per stopping ingredient; activating the already active button again changes
        /// nothing.
        /// </summary>
        private void OnIngredientsStop(GameObject ingredients)
        {
            playBtn.SetActive(true);
        }

        public void OnPlayBtn()
        {
            IngredientsExit();
            playBtn.SetActive(false);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1f, 0.0f);
        }

        private void IngredientsExit()
        {
            // Hard-coded hierarchy path; Find returns null if the button is not there.
            GameObject shopBtn = GameObject.Find("Canvas/ShopCanvas/MenuBtn").gameObject;
            float shopBtnWidth = shopBtn.GetComponent<RectTransform>().rect.width;
            float shopBtnHeight = shopBtn.GetComponent<RectTransform>().rect.height;
            // Target is the button position shifted right by half its rect width and down by half
            // its height, each divided by 100, e.g. a 200×100 rect gives an offset of (+1, −0.5).
            Vector3 shopBtnPos = new Vector3(shopBtn.transform.position.x + shopBtnWidth / 100 / 2, shopBtn.transform.position.y - shopBtnHeight / 100 / 2, 0);
            for (int i = 0; i < _ingredients.Length; i++)
            {
                _ingredients[i].transform.DOScale(0, 1);
                _ingredients[i].transform.DOMove(shopBtnPos, 1);
                // GoStep is issued right after the last ingredient's tweens start, without waiting
                // for the 1-second shrink and move to finish.
                if (i == _ingredients.Length - 1)
                {
                    GoStep(playStep, true, false);
                }
            }
            cake.SetActive(false);
        }
    }
}
