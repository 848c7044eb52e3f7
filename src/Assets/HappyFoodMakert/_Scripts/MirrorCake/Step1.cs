/*
 * Runs the opening ingredients step: the ingredients slide in one at a time, orbit until they
 * settle at evenly spaced angles, and then a play button moves them to the menu button. Start
 * sizes each slide-in so the ingredients enter spread across one revolution and sets each one's
 * stop angle. EnterIngredients and OnIngredientsEnter then call each other down the array in index
 * order. When the last ingredient is moving, every orbit is told to use its stop angle and report
 * to OnIngredientsStop, which shows playBtn. OnPlayBtn starts the exit tweens and moves on to step
 * playStep.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace MirrorCake
{
    public class Step1 : StepBase
    {
        public GameObject cake;
        public GameObject[] _ingredients;

        const float circleActionR = 2.5f;
        float _circleTime;


        public GameObject playBtn;
        public int roundTime = 2;
        public int playStep = 2;
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("These are all the ingredients we need.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Dont leave out any of them.mp3"),1f,2.6f);
            if (_ingredients.Length > 0 && _ingredients[0] != null)
            {
                // One revolution takes 1 / speedRate seconds, split evenly across the ingredients;
                // for example, speedRate 0.25 with 4 ingredients gives 4 s and an enterTime of 1
                // s, so each starts orbiting one quarter-turn behind the one before.
                _circleTime = 1 / _ingredients[0].GetComponent<CircleAngularAction>().speedRate;
                enterTime = _circleTime / _ingredients.Length;
            }
            EnterIngredients(_ingredients[0]);
            for (int i = 0; i < _ingredients.Length; i++)
            {
                // Stop angles count down from a full turn; with 4 ingredients, index 0 stops at
                // 2π, 1 at 1.5π, 2 at π and 3 at 0.5π. These are set before any slide-in tween can
                // finish.
                _ingredients[i].GetComponent<CircleAngularAction>().stopAngle = 2 * Mathf.PI / _ingredients.Length * (_ingredients.Length - i);   
            }
        }

        void EnterIngredients(GameObject ingredients)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Every ingredient slides to the same world point on the x axis, radius circleActionR,
            // where its orbit starts.
            ingredients.transform.DOMove(new Vector3(circleActionR, 0, 0), enterTime).OnComplete(()=> 
            {
                    OnIngredientsEnter(ingredients);
            });
        }
        void OnIngredientsEnter(GameObject ingredients)
        {
            ingredients.GetComponent<CircleAngularAction>().enabled = true; //开始转动

            // The GameObject name must be its integer index in _ingredients, because the next
            // ingredient to enter is found from this parsed value.
            int index = Int32.Parse(ingredients.name);
            if (index >= _ingredients.Length - 1)
            {
                // The stop angles are switched on in a scheduled callback with zero delay, not in
                // the current frame, once every ingredient is orbiting.
                ScheduleManager.Schedule(()=> 
                {
                    foreach (var gO in _ingredients)
                    {
                        gO.GetComponent<CircleAngularAction>().useStopAngle = true;
                        gO.GetComponent<CircleAngularAction>().OnStop = OnIngredientsStop;
                    }
                }, 0);
                return;
            }

            EnterIngredients(_ingredients[index + 1]);
            
        }
    
    

        // Update is called once per frame
       void Update()
       {
            
       }
        
        /// <summary>
        /// The callback can run once for each ingredient that stops, and each call shows playBtn.
        /// </summary>
        void OnIngredientsStop(GameObject ingredients)
        { 
            playBtn.SetActive(true);}

        public void OnPlayBtn()
        {
            IngredientsExit();
            playBtn.SetActive(false);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        }

        void IngredientsExit()
        {
            GameObject menu = GameObject.Find("Canvas/ShopCanvas/MenuBtn").gameObject;
            float width = menu.GetComponent<RectTransform>().rect.width;
            float height = menu.GetComponent<RectTransform>().rect.height;
            // Aims at the menu button's position shifted right by half of width/100 and down by
            // half of height/100.
            Vector3 targetPos = new Vector3(menu.transform.position.x + width/100/2, menu.transform.position.y - height / 100 / 2, 0);
            for (int i = 0; i < _ingredients.Length; i++)
            {
                _ingredients[i].transform.DOScale(0, 1);
                _ingredients[i].transform.DOMove(targetPos, 1);
                if (i == _ingredients.Length - 1)
                {
                    // The step change happens in the same frame the one-second shrink and move
                    // tweens start, not after they finish.
                    GoStep(this.playStep, true, false);
                }
            }
            cake.SetActive(false);
        }

    }

}
