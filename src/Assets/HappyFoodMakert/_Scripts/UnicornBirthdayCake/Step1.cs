/*
 * Presents the ingredients by sliding them in one after another to a point on a circle of radius
 * 2.5; each starts circling once it arrives. Each ingredient's name must be its index written as a
 * number, because both the chain of entries and the last-one check parse it. After the last one
 * arrives, each is told to stop at its own angle, and the stop callback shows the play button.
 * Pressing the button flies all ingredients to the menu button, hides the cake and moves to step
 * playStep.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;

namespace UnicornBirthdayCake
{
    public class Step1 : StepBase
    {
        public GameObject cake;
        public GameObject[] _ingredients;
        /// <summary>
        /// Radius used for the start point (2.5, 0, 0) where every ingredient enters.
        /// </summary>
        private const float circleActionR = 2.5f;
        private float _circleTime;
        public GameObject playBtn;//消失后的按钮
        public int roundTime = 2;
        public int playStep = 2;
        protected override void Start()
        {
            base.Start();
            
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("These are all the ingredients we need.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Dont leave out any of them.mp3"),
                1f, 2.6f);
            
            if (_ingredients.Length > 0 && _ingredients[0] != null)
            {
                // One full turn lasts 1 / speedRate, and that time is split evenly across the
                // entries. For example, speedRate 0.25 gives 4 s, and with 8 ingredients each
                // entry takes 0.5 s.
                _circleTime = 1 / _ingredients[0].GetComponent<CircleAngularAction>().speedRate;
                enterTime = _circleTime / _ingredients.Length;
            }
            EnterIngredients(_ingredients[0]);

            for (var i = 0; i < _ingredients.Length; i++)
            {
                // Index i gets the stop angle 2π/n × (n − i); with 4 ingredients the angles are
                // 2π, 1.5π, π and 0.5π.
                _ingredients[i].GetComponent<CircleAngularAction>().stopAngle =
                    2 * Mathf.PI / _ingredients.Length * (_ingredients.Length - i);
            }
            
        }
        /// <summary>
        /// 进入7个食物中的一个
        /// </summary>
        /// <param name="ingredients">食物</param>
        private void EnterIngredients(GameObject ingredients)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            ingredients.transform.DOMove(new Vector3(circleActionR, 0, 0), enterTime).OnComplete(() =>
            {
                OnIngredientsEnter(ingredients);
            });
        }
        /// <summary>
        /// 食物进入动画结束
        /// </summary>
        /// <param name="ingredients">食物</param>
        private void OnIngredientsEnter(GameObject ingredients)
        {
            ingredients.GetComponent<CircleAngularAction>().enabled = true;
            // The name must parse as an integer, or int.Parse throws; it picks the next ingredient
            // to enter.
            int index = int.Parse(ingredients.name);
            // Once the last index has arrived, stopping is switched on for all ingredients
            // together in a scheduled callback instead of at once.
            if (index >= _ingredients.Length - 1)
            {
                ScheduleManager.Schedule(() =>
                {
                    for (int i = 0; i < _ingredients.Length; i++)
                    {
                        
                        _ingredients[i].GetComponent<CircleAngularAction>().useStopAngle = true;
                        // Every ingredient gets the same stop callback, so the play button is
                        // shown when the first one stops, and the later calls leave it shown.
                        _ingredients[i].GetComponent<CircleAngularAction>().OnStop = OnIngredientsStop;
                    }
                }, 0f, false, 1f);
            }
            else
            {
                EnterIngredients(_ingredients[index + 1]);
            }
        }
        // Update is called once per frame
        void Update()
        {
        }
        /// <summary>
        /// 食物转动动画结束后，显示播放按钮
        /// </summary>
        /// <param name="ingredients"></param>
        private void OnIngredientsStop(GameObject ingredients)
        {
            playBtn.SetActive(true);
        }
        /// <summary>
        /// 点击播放按钮后，食物消失在右上角的菜单按钮，消失后移动到下一个场景
        /// </summary>
        public void OnPlayBtn()
        {
            IngredientsExit();
            playBtn.SetActive(false);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        }

        void IngredientsExit()
        {
            //找到按钮位置，进行食物移动动画播放，到达按钮所在位置
            GameObject target = GameObject.Find("Canvas/ShopCanvas/MenuBtn").gameObject;
            // The target is half the button's width to the right and half its height down from its
            // position, each divided by 100. For example, a 120 × 80 rect moves it 0.6 right and
            // 0.4 down.
            float targetWidth = target.GetComponent<RectTransform>().rect.width;
            float targetHeight = target.GetComponent<RectTransform>().rect.height;
            Vector3 targetPos = new Vector3(target.transform.position.x + targetWidth / 100 / 2,
                target.transform.position.y - targetHeight / 100 / 2, 0);
            for (var i = 0; i < _ingredients.Length; i++)
            {
                _ingredients[i].transform.DOScale(0, 1);
                _ingredients[i].transform.DOMove(targetPos, 1);
                // GoStep is called on the last pass of the loop, right after the 1 s shrink and
                // move tweens are started, not after they end.
                if (i == _ingredients.Length - 1)
                {
                    GoStep(playStep, true, false);
                }
            }

            cake.SetActive(false);
        }
    }
}
