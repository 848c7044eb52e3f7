/*
 * Runs a knife-cutting step. The knife slides in and the player drags it; on release it moves to
 * the current cut line and plays a cut animation chosen by the current layer's fruit id. When all
 * cuts are done, the board tips the cut fruit into the bowl. Comeout builds the fruit on the board
 * with InitFruit, the drag-begin handler shows the next line and angles the knife, the drag-end
 * handler calls KnifeAction, and one of the four Cuting handlers advances the shared cutNumber.
 * lines, cuts and _fruit refer to the most recent InitFruit clone, and knifeOriPos must be set
 * before any cut runs, because every handler returns the knife there.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace RainbowShortcake
{
    public class Step17 : StepBaseRainbowShortcake
    {
        public GameObject knife;
        public GameObject board;
        public GameObject bowl;
        public GameObject fruitInBoard;

        /// <summary>
        /// Guide lines of the current fruit clone, in line1..lineN order. Indexed by cutNumber, or
        /// at index 0 for the ids handled by Cuting1.
        /// </summary>
        List<GameObject> lines;
        /// <summary>
        /// Number of finished cuts on this fruit. It is incremented only in a cut handler's final
        /// OnComplete, so every earlier callback of that cut still sees the value from before the
        /// cut. ResetOriData sets it back to 0.
        /// </summary>
        int cutNumber = 0;
        /// <summary>
        /// Cut-piece objects named 1..N under the clone's Cut node; Cuting1 uses index 0 and
        /// Cuting2 uses index cutNumber.
        /// </summary>
        List<GameObject> cuts;

        GameObject _fruit;
        GameObject _fruitInBowl;
        /// <summary>
        /// World position the knife reaches after its entry slide; each cut sequence ends by moving
        /// the knife back here.
        /// </summary>
        Vector3 knifeOriPos;

        string fruitName;
        /// <summary>
        /// Makes the safety voice-over play only on the first knife drag of this step.
        /// </summary>
        bool knife1stDrag = true;


        public Step17():base()
        {

        }


        protected override void Start()
        {
            base.Start();                 

            // Tweens the knife to world x 0 over enterTime; Comeout adds a relative move of -3 on
            // x on top of this.
            knife.transform.DOMoveX(0f, enterTime);

            // Only the begin and end of a drag are handled, and both handlers act only on an
            // object named "Knife".
            knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        protected override void Comeout()
        {            
            base.Comeout();

            // The next button leads to step 18 through nextButtonClick.
            _nextButtonClick += nextButtonClick;

            UIManager.instance.LockScreen(2f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0f);

            // The fruit must exist before the knife finishes entering, because the completion
            // callback reads lines[0] for the finger hint.
            InitFruit();



            // A blendable move, so it adds to any x tween from Start that is still running instead
            // of replacing it.
            knife.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), enterTime)
     .OnComplete(delegate()
                {
                    EnableDragAndCollider(knife);

                    // Recorded only after the slide completes, so every cut returns the knife to
                    // its resting spot and not to a point partway through the slide.
                    knifeOriPos = knife.transform.position;

                    // Hint animation from the knife's resting spot to the first line's world
                    // position.
                    FingerScript.doJumpFinger(finger.transform, knifeOriPos, lines[0].transform.TransformPoint(Vector3.zero), 1.4f);

                    return;
                });
        }



        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Without this reset, a replayed step would keep counting from the previous cut and
            // could index past lines.
            cutNumber = 0;
        }



        /// <summary>
        /// Clones the current layer's fruit template from the board, places it at fruitInBoard's
        /// origin and rebuilds lines and cuts from the clone. The parameter hides the field and
        /// only raises the clone's sorting order. A fruit spawned after cut 2 therefore draws 2
        /// above the template's order and sits over the earlier clones, which stay under
        /// fruitInBoard.
        /// </summary>
        void InitFruit(int cutNumber = 0)
        {
            // The fruit id comes from the per-layer fruit array at cakeCounter; for example, id
            // "7" gives "fruit7", which selects both the board template and the bowl object.
            fruitName = "fruit" + gameInstance.fruit[gameInstance.cakeCounter];

            //fruit
            lines = new List<GameObject>();
            GameObject f = Instantiate(board.transform.Find("fruits/" + fruitName).gameObject);
            f.SetActive(true);
            f.transform.localScale = Vector3.one;
            f.transform.parent = fruitInBoard.transform;
            f.transform.localPosition = Vector3.zero;
            SpriteRenderer fsr = f.transform.GetComponent<SpriteRenderer>();
            fsr.sortingOrder = fsr.sortingOrder + cutNumber;
            f.SetActive(true);
            f.name = fruitName;
            _fruit = f;

            GameObject ft = f.transform.Find("Line").gameObject;
            for (int i = 0; i < ft.transform.childCount; i++)
            {
                // Children are looked up by the names line1, line2, ... up to childCount, so they
                // must be numbered without gaps from 1, or Find returns null and this line throws.
                // Each line stays hidden until its drag begins.
                GameObject l = ft.transform.Find("line" + (1 + i)).gameObject;
                lines.Add(l);
                l.SetActive(false);
            }


            cuts = new List<GameObject>();
            GameObject ct = f.transform.Find("Cut").gameObject;
            for (int i = 0; i < ct.transform.childCount; i++)
            {
                // Cut pieces are named "1", "2", ... and, unlike lines, keep whatever active state
                // the template gives them.
                GameObject c = ct.transform.Find("" + (1 + i)).gameObject;
                cuts.Add(c);                
            }


            //fruit in bowl
            _fruitInBowl = bowl.transform.Find("fruits/" + fruitName).gameObject;

        }

        void Update()
        {

        }


        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);

            switch (spriteDrag.gameObject.name)
            {
                case "Knife":

                    FingerScript.HideFinger(finger);

                    //move knife
                    if (cutNumber < lines.Count || lines.Count == 1)
                    {
                        // Sets the knife's dynamic sprite to the knife0 image during the drag;
                        // each cut handler switches it to knife1 when the blade comes down.
                        knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife0.png";

                        // The lines.Count == 1 case lets single-line fruits keep cutting after
                        // cutNumber passes 0, since Cuting1 counts to 3 over fresh clones.
                        // Math.Min clamps the index: with cutNumber 2 and one line, this picks
                        // lines[0].
                        GameObject l = lines[Math.Min(cutNumber, lines.Count - 1)];
                        l.SetActive(true);
                        // The knife takes the line's local rotation so the drag shows the angle of
                        // the cut; the cut handlers reset it to zero.
                        knife.transform.localRotation = l.transform.localRotation;

                        if(knife1stDrag == true)
                        {
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Be careful. Don't cut your fingers.mp3"), 1, 0f);
                            knife1stDrag = false;
                        }
                    }
                    

                    break;

                default:
                    break;
            }
        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);

            switch (spriteDrag.gameObject.name)
            {
                case "Knife":

                    KnifeAction();
                    // KnifeAction only starts tweens, so the drag component is switched off at
                    // once; the next drag depends on the cut handler calling
                    // EnableDragAndCollider.
                    spriteDrag.enabled = false;
                    break;

                default:
                    break;
            }
        }




        /// <summary>
        /// Moves the knife to the active line and picks the cut handler from the fruit id. Ids 1,
        /// 2, 5 and 12 aim at lines[0] and use Cuting1; 3, 4, 6, 7, 8 and 10 use Cuting2; 11 uses
        /// Cuting3; 9 uses Cuting4. Any other id, or a cutNumber already equal to lines.Count,
        /// starts nothing, so no handler calls EnableDragAndCollider again.
        /// </summary>
        void KnifeAction()
        {
            switch (gameInstance.fruit[gameInstance.cakeCounter])
            {
                case "1":
                case "2":
                case "5":
                case "12":
                    // The knife stops 1 unit below the line's position; the lift and drop in the
                    // cut handler end back at this point.
                    knife.transform.DOMove(lines[0].transform.position + new Vector3(0, -1, 0), 1f)
                      .OnStart(delegate()
                               {                                   

                                   return;
                               })
                      .OnComplete(delegate()
                           {
                               Cuting1();
                               return;
                           });


                    break;

                case "3":
                case "4":
                case "6":                
                case "7":
                case "8":
                case "10":
                    if (cutNumber < lines.Count)
                    {
                        knife.transform.DOMove(lines[cutNumber].transform.position + new Vector3(0, -1, 0), 1f)                          
                                 .OnStart(delegate()
                                          {
                                              return;
                                          })
                                 .OnComplete(delegate()
                       {
                           Cuting2();
                           return;
                       });
                    }

                    break;

                case "11":
                    if (cutNumber < lines.Count)
                    {
                        knife.transform.DOMove(lines[cutNumber].transform.position + new Vector3(0, -1, 0), 1f)
                                 .OnStart(delegate()
                                          {
                                              return;
                                          })
                                 .OnComplete(delegate()
                       {
                           Cuting3();
                           return;
                       });
                    }
                    break;
                case "9":
                    if (cutNumber < lines.Count)
                    {
                        // Id 9 targets the line position itself with no downward offset, and
                        // Cuting4 then jabs sideways instead of up and down.
                        knife.transform.DOMove(lines[cutNumber].transform.position + new Vector3(0, 0, 0), 1f)
                                 .OnStart(delegate()
                                          {
                                              return;
                                          })
                                 .OnComplete(delegate()
                       {
                           Cuting4();
                           return;
                       });
                    }
                    break;


                default:
                    break;
            }


        }



        void nextButtonClick()
        {
            GoStep(18, true, true);
        }

        void Cutting()
        {            
        }


        /// <summary>
        /// Whole-fruit cut. The knife lifts and drops 0.5 units, and the line hides at the top of
        /// the lift. On the drop the whole fruit sprite is hidden and the first cut piece slides to
        /// local x 1 at a random height between -0.5 and 0.5.
        /// </summary>
        void Cuting1()
        {
            Sequence cSeq = DOTween.Sequence();

            // Captured when the sequence is built and written back in the drop callback.
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;

            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, 0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate() { lines[0].SetActive(false); });
            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, -0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate()
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1, 0f);

                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _fruit.GetComponent<SpriteRenderer>().enabled = false;
                cuts[0].SetActive(true);
                cuts[0].transform.DOLocalMove(new Vector3(1, UnityEngine.Random.Range(-0.5f, 0.5f), 0), 1f);

            });

            // Append returns the Sequence, so this OnComplete fires after the whole sequence,
            // including the return to knifeOriPos.
            cSeq.Append(knife.transform.DOMove(knifeOriPos, 1f))
                .OnComplete(delegate()
                            {
                                cutNumber++;

                                // Uses a fixed count of 3, not lines.Count: cutNumber 1 spawns a
                                // clone at sorting order +1, cutNumber 2 one at +2, and cutNumber
                                // 3 pours.
                                if (cutNumber < 3)
                                {
                                    // InitFruit replaces lines and cuts, so the next cut uses the
                                    // new clone's line and piece, while the earlier clones and
                                    // pieces stay on the board.
                                    InitFruit(cutNumber);
                                    EnableDragAndCollider(knife);
                                }
                                else
                                {
                                    PourFruit();
                                    ExitScene(knife, Direction.Right);
                                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0f);
                                }



                                return;
                            });



        }



        /// <summary>
        /// Cuts one fruit in sequence. Each cut hides lines[cutNumber], shows cuts[cutNumber] in
        /// place and swaps the fruit sprite to the next cut image, until every line has been cut.
        /// </summary>
        void Cuting2()
        {
            Sequence cSeq = DOTween.Sequence();

            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;

            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, 0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate() { lines[cutNumber].SetActive(false); });
            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, -0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate()
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1, 0f);
                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                cuts[cutNumber].SetActive(true);

                // The image index is cutNumber + 1 because the field has not been incremented yet;
                // for example, the first cut of fruit 4 loads fruit4_1.png from the step's fruit
                // folder.
                _fruit.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "fruit/fruit" + gameInstance.fruit[gameInstance.cakeCounter] + "_" + (cutNumber + 1) + ".png"; ;

            });

            cSeq.Append(knife.transform.DOMove(knifeOriPos, 1f))
                .OnComplete(delegate()
                            {
                                cutNumber++;

                                if (cutNumber < lines.Count)
                                {
                                    EnableDragAndCollider(knife);
                                }
                                else
                                {
                                    // Only id 10 hides the fruit sprite after the last cut,
                                    // leaving just its cut pieces.
                                    if(gameInstance.fruit[gameInstance.cakeCounter] == "10")
                                    {
                                        _fruit.GetComponent<SpriteRenderer>().enabled = false;
                                    }
                                    PourFruit();
                                    ExitScene(knife, Direction.Right);
                                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0f);
                                }



                                return;
                            });

        }



        /// <summary>
        /// Works like Cuting2 but shows no cut pieces: only the fruit's sprite shows progress, and
        /// after the last cut it gets one extra image. With two lines, the cuts load _1 and _2, and
        /// the finish loads _3.
        /// </summary>
        void Cuting3()
        {
            Sequence cSeq = DOTween.Sequence();
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;

            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, 0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate()
                                {
                                lines[cutNumber].SetActive(false);
                                });
            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0, -0.5f, 0), 0.5f));
            cSeq.AppendCallback(delegate()
            {                
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1, 0f);
                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _fruit.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "fruit/fruit" + gameInstance.fruit[gameInstance.cakeCounter] + "_" + (cutNumber + 1)  + ".png";
            });


            cSeq.Append(knife.transform.DOMove(knifeOriPos, 1f))
                .OnComplete(delegate()
                            {
                                cutNumber++;

                                if (cutNumber < lines.Count)
                                {
                                    EnableDragAndCollider(knife);
                                }
                                else
                                {
                                    // cutNumber has already been incremented to lines.Count here,
                                    // so this loads image number lines.Count + 1.
                                    _fruit.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "fruit/fruit" + gameInstance.fruit[gameInstance.cakeCounter]  + "_" + (cutNumber + 1)  + ".png";
                                    PourFruit();
                                    ExitScene(knife, Direction.Right);
                                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0f);
                                }
                                return;
                            });

        }





        /// <summary>
        /// Sideways-jab version: the knife moves 0.5 units right and back. The sprite index is
        /// cutNumber + 2, so the first cut shows _2 and the last shows lines.Count + 1.
        /// </summary>
        void Cuting4()
        {
            Sequence cSeq = DOTween.Sequence();
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;

            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3(0.5f, 0, 0), 0.5f));
            cSeq.AppendCallback(delegate()
                                {
                                    lines[cutNumber].SetActive(false);
                                });
            cSeq.Append(knife.transform.DOBlendableLocalMoveBy(new Vector3( -0.5f, 0, 0), 0.5f));
            cSeq.AppendCallback(delegate()
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1, 0f);
                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "UNICORN/6/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _fruit.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "fruit/fruit" + gameInstance.fruit[gameInstance.cakeCounter] + "_" + (cutNumber + 2) + ".png";
            });


            cSeq.Append(knife.transform.DOMove(knifeOriPos, 1f))
                .OnComplete(delegate()
                            {
                                cutNumber++;

                                if (cutNumber < lines.Count)
                                {
                                    EnableDragAndCollider(knife);
                                }
                                else
                                {
                                    PourFruit();
                                    ExitScene(knife, Direction.Right);
                                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1, 0f);
                                }
                                return;
                            });

        }




        /// <summary>
        /// Slides the bowl to x 0 while the board moves to (1, 2, 0) and tilts 45 degrees over 1 s.
        /// Only after the tilt does fruitInBoard, with every clone and piece under it, travel to
        /// the bowl's position. On arrival the board fruit is hidden, the bowl's matching fruit is
        /// shown, the board exits and the next button appears.
        /// </summary>
        void PourFruit()
        {
            bowl.transform.DOMoveX(0, 1.0f);

            board.transform.DOMove(new Vector3(1f,2f,0), 1.0f);
            board.transform.DORotate(new Vector3(0, 0, 45), 1.0f)
                      .OnComplete(delegate()
                  {
                      fruitInBoard.transform.DOMove(bowl.transform.position, 1f)
               .OnComplete(delegate()
                           {
                               AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"), 1, 0f);

                               AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 3.mp3"), 1, 0f);

                               // Swapping to the ready-made bowl fruit replaces all the clones and
                               // pieces gathered on the board in one step.
                               fruitInBoard.SetActive(false);
                               _fruitInBowl.SetActive(true);



                               ExitScene(board, Direction.Right);
							   ShowNextButton();
										  return;

                           });


                      return;
                  });

        }


    }
}
