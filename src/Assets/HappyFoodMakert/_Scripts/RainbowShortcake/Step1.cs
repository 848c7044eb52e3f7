/*
 * Runs the ingredient intro. Each ingredient slides in, one after another, to the circle start,
 * then orbits through CircleAngularAction until it stops at an evenly spaced angle, which brings
 * up a play button. Pressing the button shrinks every ingredient and moves it toward the menu
 * button, hides the cake, and goes to step playStep.
 */
using UnityEngine;
using DG.Tweening;
using Random = System.Random;
namespace RainbowShortcake
{
    public class Step1 : StepBase
    {
        public GameObject cake;
        public GameObject[] _ingredients;
        private float circleActionR = 2.5f;
        private float _circleTime = 0;

        public GameObject playBtn;
        public int roundTime = 2;
        public int playStep = 2;

        protected override void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("These are all the ingredients we need.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Dont leave out any of them.mp3"), 1, 2.6f);

            if (_ingredients.Length > 0 && _ingredients[0] != null)
            {
                // For example, speedRate 0.25 gives _circleTime 4, and with 4 ingredients each one
                // slides in over enterTime 1.
                _circleTime = 1 / (_ingredients[0].GetComponent<CircleAngularAction>().speedRate);
                this.enterTime = _circleTime / _ingredients.Length;
            }
            // Needs at least one ingredient. Names must be "0" to "n-1" in array order, because
            // OnIngredientsEnter parses the name to find the next ingredient.
            EnterIngredients(_ingredients[0]);
            for (int i = 0; i < _ingredients.Length; i++)
            {
                // Spaces the stop angles evenly. With n = 4, index 0 stops at 2π, 1 at 1.5π, 2 at
                // π and 3 at 0.5π.
                _ingredients[i].GetComponent<CircleAngularAction>().stopAngle = (Mathf.PI * 2 / _ingredients.Length) * (_ingredients.Length - i);
            }
        }

        void EnterIngredients(GameObject ingredients)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            ingredients.transform.DOMove(new Vector3(this.circleActionR, 0, 0), this.enterTime).OnComplete(() =>
            {
                    this.OnIngredientsEnter(ingredients);
            });
        }

        void OnIngredientsEnter(GameObject ingredients)
        {
            ingredients.GetComponent<CircleAngularAction>().enabled = true;
            int idx = int.Parse(ingredients.name);
            // Only the last ingredient sets the stop angles and the OnStop handler for all of
            // them. The earlier ingredients each start the next one's slide-in.
            if (idx >= _ingredients.Length - 1)
            {
                ScheduleManager.Schedule(() =>
                {
                    foreach(GameObject ingredient in _ingredients) {
                        ingredient.GetComponent<CircleAngularAction>().useStopAngle = true;
                        ingredient.GetComponent<CircleAngularAction>().OnStop = OnIngredientsStop;
                    }
                }, 0);
            }
            else
            {
                this.EnterIngredients(_ingredients[idx + 1]);
            }
        }

        void Update()
        {
        }

        void OnIngredientsStop(GameObject ingredients)
        {
			// Called as each ingredient stops. Setting the button active again has no further
			// effect.
			playBtn.SetActive (true);
        }

		public void OnPlayBtn()
		{
			IngredientsExit ();
			playBtn.SetActive (false);

	        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
		}

		void IngredientsExit()
		{
			GameObject menu = GameObject.Find ("Canvas/ShopCanvas/MenuBtn").gameObject;
			float menuWidth = menu.GetComponent<RectTransform>().rect.width;
			float menuHeigth = menu.GetComponent<RectTransform>().rect.height;
			// The target sits right of and below the menu button by half its rect size divided by
			// 100. For example, a 200 by 100 rect gives offsets of +1 and -0.5.
			Vector3 targetPlate = new Vector3 (menu.transform.position.x + (menuWidth / 100 / 2),
				menu.transform.position.y - (menuHeigth / 100 / 2), 0);
			for (int i = 0; i < _ingredients.Length; i++)
			{
				_ingredients [i].transform.DOScale (0, 1);
				_ingredients [i].transform.DOMove (targetPlate, 1);
				// GoStep runs as the last tween starts, not after the one-second tweens finish.
				if (i == _ingredients.Length - 1) {
					GoStep (playStep, true, false);
				}

			}
	        cake.SetActive (false);
		}
    }
}
