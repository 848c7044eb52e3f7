/*
 * Builds the stacked cake for the current layer count and lets the player tip a bowl of cut fruit
 * onto the top layer, by drag or by click. Start clones the cake template once per layer up to
 * cakeCounter and points the cake field at the top clone. InitFruit must run after that, because
 * it looks up the fruit target inside that top clone. Either the drag end or OnClickSingle runs
 * PourFruit, which reveals the top layer's fruit and shows the next button; nextButtonClick then
 * chooses between step 19 and step 20.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace RainbowShortcake
{
    public class Step18 : StepBaseRainbowShortcake
    {
        public GameObject cake;
        public GameObject bowl;

        List<GameObject> lines;
        int cutNumber = 0;
        List<GameObject> cuts;

        GameObject _fruit;
        GameObject _fruitInCake;
        Vector3 knifeOriPos;

        string fruitName;


        public Step18():base()
        {

        }


        protected override void Start()
        {
            base.Start();
            AddDragActions(bowl);
            EnableDragAndCollider(bowl);
			
			string path = gameInstance.modulePath + "6_9/cake";
            string tailUrl = ".png";
			
			GameObject c = null;
			
			Transform ci = null;
			// One clone per layer, with j running from 0 to cakeCounter. Each clone sits j units
			// above the template and adds j * 6 to every sorting order, so upper layers draw over
			// lower ones; layer 2, for example, is 2 units up with orders raised by 12.
			for (int j = 0; j < (gameInstance.cakeCounter + 1); j++)
            {
                c = Instantiate(cake);
                c.transform.parent = cake.transform.parent;
                c.transform.position = cake.transform.position + new Vector3(0, j * 1f, 0);
				
                SpriteRenderer[] srs = c.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in srs)
                {
                    sr.sortingOrder = sr.sortingOrder + j * 6;
                }

                // Sponge and cream images come from the per-layer color indices, so each layer
                // keeps the colors chosen when it was made.
                c.GetComponent<DynamicAsset>().url = path + gameInstance.mixColorIndex[j] + tailUrl;

                //cream
                ci = c.transform.Find("SugarInBowl");
                ci.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "11_13/cream/cream" + gameInstance.mixColor2Index[j] + ".png";

                //fruit
                Transform fruit = c.transform.Find("fruits/fruit" + gameInstance.fruit[j]);
                srs = fruit.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in srs)
                {
                    sr.sortingOrder = sr.sortingOrder + j * 6;
                }
                fruit.gameObject.SetActive(true);
				
                // Fruit from earlier layers stays visible; the top layer's fruit is hidden again
                // until PourFruit reveals it.
                if (j == gameInstance.cakeCounter)
                {
                    fruit.gameObject.SetActive(false);
                }


            }
			
            // Hides the template, then points cake at the top clone so InitFruit and PourFruit
            // target the newest layer.
            cake.SetActive(false);
			
            cake = c;






            //fruit in bowl
            InitFruit();


            //finderTips            
            FingerScript.doJumpFinger(finger.transform, bowl.transform.TransformPoint(Vector3.zero), cake.transform.position, 1.4f);
            


        }



        protected override void Comeout()
        {
            base.Comeout();

            _nextButtonClick += nextButtonClick;
            

            UIManager.instance.LockScreen(2f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0f);

           
        }



        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            cutNumber = 0;
        }

       

        /// <summary>
        /// Clones the bowl's fruit template for the current layer and sets all its renderers to
        /// order 150, a fixed value unaffected by the layer offsets. The target fruit on the cake
        /// is found under the top cake clone.
        /// </summary>
        void InitFruit()
        {
            fruitName = "fruit" + gameInstance.fruit[gameInstance.cakeCounter];            
             
            //fruit in bowl
            GameObject fb = Instantiate(bowl.transform.Find("fruits/" + fruitName).gameObject);
            fb.SetActive(true);
            fb.transform.parent = bowl.transform;
            fb.transform.localPosition = Vector3.zero;            
            fb.transform.localScale = Vector3.one;            
            fb.SetActive(true);
            fb.name = fruitName;
            _fruit = fb;

            //fix srs
            SpriteRenderer[] srs = fb.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in srs)
            {
                sr.sortingOrder = 150;
            }
            
            //fruit in cake
            _fruitInCake = cake.transform.Find("fruits/" + fruitName).gameObject;

        }


        void Update()
        {

        }




        void nextButtonClick()
        {
			
			// At a count of 4 or more, the more-layers question is skipped: the counter is
			// advanced here and step 20 follows, as step 19's buttons do. For example, cakeCounter
			// 4 becomes 5.
			if(gameInstance.cakeCounter >= 4)
			{
				gameInstance.cakeCounter++;
                GoStep(20, false, true);
			}
			else
			{
                GoStep(19, false, true);
			}
			
        }

        /// <summary>
        /// Click alternative to dragging; touch is disabled on the clicked object before pouring.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            DisableTouchAndCollider(go);
            PourFruit();
        }

        /// <summary>
        /// These overrides have empty bodies, so the base class's handling of these drag events
        /// does not run for this step.
        /// </summary>
        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {

        }

        protected override void OnDragAction(SpriteDrag drag)
        {

        }

        /// <summary>
        /// Any drop pours, wherever the bowl is released; dragging is disabled first.
        /// </summary>
        protected override void OnEndDragAction(SpriteDrag drag)
        {
            FingerScript.HideFinger(finger);

            DisableDragAndCollider(drag.gameObject);

            PourFruit();
        }

       

        /// <summary>
        /// Moves the bowl to 2.5 units right of and 3 above the top cake and tilts it 60 degrees.
        /// Then it nudges the fruit 1 unit left in 0.1 s and drops it to the cake's position over 1
        /// s. On landing, the bowl fruit is hidden, the top layer's fruit is shown, the fruit menu
        /// item is set, the bowl exits and the next button appears.
        /// </summary>
        void PourFruit()
        {

            bowl.transform.DOMove(cake.transform.position + new Vector3(2.5f, 3, 0), 1.0f);
            bowl.transform.DORotate(new Vector3(0, 0, 60), 1.0f)
                      .OnComplete(delegate()
                  {
                      _fruit.transform.DOMove(_fruit.transform.position + new Vector3(-1, 0, 0), 0.1f)
                 .OnComplete(delegate()
                             {


                                 _fruit.transform.DOMove(cake.transform.position, 1f)
               .OnComplete(delegate()
                           {
                          AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"), 1, 0f);

                          AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3"), 1, 0f);

                          _fruit.SetActive(false);
                          _fruitInCake.SetActive(true);

                          SetMenuItem(MenuUI.Ingredient.friut200g);

                          ExitScene(bowl, Direction.Right);
						  ShowNextButton();
                          return;

                           });

                                 return;
                             });


                      return;
                  });

        }


    }
}
