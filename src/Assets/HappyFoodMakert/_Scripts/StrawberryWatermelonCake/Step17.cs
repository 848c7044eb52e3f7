/*
 * Runs a knife-cutting step over a series of marked lines on the food. Comeout collects the lines
 * and cut pieces from named children, slides the knife in and records its resting position. Each
 * drag of the knife reveals the current line. Releasing it plays an automatic cut: the knife moves
 * to the line's start, sweeps across, returns to rest, and cutNumber advances. cutNumber and
 * cutDirection are shared between the drag handlers and the tweens, and the knife is re-enabled
 * only after a cut finishes. After the last line, the knife and board leave, the plate slides in,
 * the fruit fades onto the cake, and the menu item and next button follow.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;


namespace StrawberryWatermelonCake
{
    public class Step17 : StepBaseStrawberryWatermelonCake
    {
        public GameObject knife;
        public GameObject board;
        public GameObject food;
        public GameObject line;


        public GameObject plate;
        public GameObject fruitParticle;
        public GameObject fruitInCake;

        /// <summary>
        /// Line objects in cut order, rebuilt by InitFruit. cutNumber indexes into this list and
        /// runs from 0 up to lines.Count.
        /// </summary>
        private List<GameObject> lines;
        private int cutNumber;
        /// <summary>
        /// Cut pieces, two per line: line k uses cuts[2k] and cuts[2k+1].
        /// </summary>
        private List<GameObject> cuts;
        /// <summary>
        /// Knife rest position, set when the slide-in ends and used as the return point after each
        /// cut.
        /// </summary>
        Vector3 knifeOriPos;

        /// <summary>
        /// Keeps its last value when a line is neither horizontal nor vertical.
        /// </summary>
        Direction cutDirection = Direction.Right;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();

            

            // Handlers are bound here, but drag is enabled only in Comeout, after the knife has
            // slid in.
            knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            

        }

        /// <summary>
        /// Virtual so that a subclass can replace or silence the voice-over.
        /// </summary>
        protected virtual void PlayVO()
        {
            
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Now, cut 200-gram strawberries.mp3"), 1f, 0.0f, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("200-olives to decorate your cake.mp3"), 1f, 3.0f, true);
        }
        protected override void Comeout()
        {
            
            base.Comeout();


            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath(soundslideIntout), 1f, 0.0f, true);
            PlayVO();
            // Lines must be gathered before the tween below reads lines[0] for the finger hint.
            InitFruit();

            knife.transform.DOMove(new Vector3(0, knife.transform.position.y, 0), enterTime).OnComplete(() => {
                EnableDragAndCollider(knife);
                knifeOriPos = knife.transform.position;
                FingerScript.doJumpFinger(finger.transform, knifeOriPos, lines[0].transform.TransformPoint(Vector3.zero), 1.4f);
            });
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);

            // Restarts cutting from the first line.
            cutNumber = 0;

        }
      

        void InitFruit()
        {
            
            lines = new List<GameObject>();

            // Children of Line must be named Line1 to LineN, where N is the child count. A missing
            // name makes Find return null, and the .gameObject access then throws.
            GameObject linesObj = food.transform.Find("Line").gameObject;

            for (int i = 0; i < linesObj.transform.childCount; i++)
            {
                GameObject line = linesObj.transform.Find("Line" + (i + 1)).gameObject;
                lines.Add(line);
                line.SetActive(false);
            }
            linesObj.SetActive(false);

            cuts = new List<GameObject>();
            GameObject cutsObj = food.transform.Find("Cut").gameObject;
            for (int i = 0; i < cutsObj.transform.childCount; i++)
            {
                // Children of Cut must be named 1 to N in the same way.
                GameObject cut = cutsObj.transform.Find("" + (i + 1)).gameObject;
                cuts.Add(cut);
            }
        }
        // Update is called once per frame
        void Update()
        {
                      
        }

        // drag 开始后处理
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Knife":

                    FingerScript.HideFinger(finger);
                    // Ignores drags after the last line has been cut.
                    if (cutNumber < lines.Count)
                    {
                        Transform startPoint = lines[cutNumber].transform.Find("Start");
                        Transform endPoint = lines[cutNumber].transform.Find("End");

                        Vector3 dis = startPoint.position - endPoint.position;
                        // A line whose start and end differ by under 0.1 in y counts as horizontal
                        // and gets the horizontal knife sprite and Direction.Right. For example,
                        // start (-1, 0.5) and end (1, 0.55) give |dy| 0.05, so Right.
                        if (Mathf.Abs(dis.y) < 0.1f)
                        {
                            knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife2.png";
                            cutDirection = Direction.Right;
                        }
                        else if (Mathf.Abs(dis.x) < 0.1f)
                        {
                            // Under 0.1 apart in x counts as vertical, giving Direction.Bottom and
                            // the downward knife sprite.
                            knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife0.png";
                            cutDirection = Direction.Bottom;
                        }

                        lines[cutNumber].SetActive(true);
                        // line is a single guide object, shown together with every current line.
                        line.SetActive(true);
                    }
                    break;
            }
        }

        //  drag 结束后处理
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Knife":

                    // The cut runs automatically on release, wherever the knife was dropped. Drag
                    // stays off until the cut completes.
                    KnifeAction();

                    DisableDragAndCollider(knife);


                    break;
                default:

                    break;

            }

        }

        void KnifeAction()
        {
            if (cutNumber < lines.Count)
            {
                // Offset from the line's Start: one unit before it along the cut direction, plus a
                // 0.1 x nudge for vertical cuts.
                Vector3 knifeOffset = Vector3.zero;
                switch (cutDirection)
                {
                    case Direction.Right:
                        knifeOffset.x = -1;
                        break;
                    case Direction.Bottom:
                        knifeOffset.y = -1;
                        knifeOffset.x += 0.1f;
                        break;
                    default:
                        break;
                }
                // The knife travels to the start point over 1 s, then Cuting plays the stroke.
                knife.transform.DOMove(lines[cutNumber].transform.Find("Start").position + knifeOffset, 1.0f).OnStart(delegate
                {
                    
                }).
                OnComplete(() =>
                {
                    Cuting();
                });

            }

        }

        protected override void OnNextButtonClick()
        {
            GoStep(18, false, false);
        }
        void Cuting()
        {
            Sequence seq = DOTween.Sequence();

            // Saved so the sorting order can be restored after the stroke.
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;

            // The stroke ends 2 units past the line's centre: to the right for Right, downward for
            // Bottom.
            Vector3 offset = Vector3.zero;
            switch (cutDirection)
            {
                case Direction.Right:
                    offset.x = 2f;
                    break;
                case Direction.Bottom:
                    offset.y = -2;
                    break;
                default:
                    break;
            }
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1f, 0f, true);
            seq.Append(knife.transform.DOMove(lines[cutNumber].transform.position + offset, 0.5f));
            seq.AppendCallback(delegate ()
            {
                // These callbacks read cutNumber when they run. It is incremented only in
                // OnComplete, so they still see the current line.
                lines[cutNumber].SetActive(false);
                line.SetActive(false);
            });
            seq.AppendCallback(delegate ()
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices8), 1f, 0f, true);
                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "4chocolate_bar_cut/20-23/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);
                switch (cutDirection)
                {
                    case Direction.Right:

                        break;
                    case Direction.Bottom:
                        // Vertical cuts place the second piece of the pair 0.1 to the right of the
                        // first. For example, cutNumber 1 moves cuts[3] relative to cuts[2], so
                        // cuts must hold both pieces for each vertical line.
                        cuts[cutNumber * 2 + 1].transform.position = cuts[cutNumber * 2].transform.position + new Vector3(0.1f, 0, 0);
                        break;
                    default:
                        break;
                }

            });
            // OnComplete is attached to the whole sequence, so it runs after the knife is back at
            // rest.
            seq.Append(knife.transform.DOMove(knifeOriPos, 1f)).OnComplete(() =>
             {
                 cutNumber++;

                 // If more lines remain, the idle sprite is restored and the next drag is allowed.
                 if (cutNumber < lines.Count)
                 {
                     knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife1.png";
                     EnableDragAndCollider(knife);
                 }
                 else
                 {
                     PlayOKParticles(board.transform, Vector3.zero);
                     ExitScene(knife, Direction.Right);
                     fruitInCake.SetActive(true);
                     var srs = fruitInCake.GetComponentsInChildren<SpriteRenderer>();
                     // All fruit sprites start transparent so they can fade in when the plate
                     // arrives.
                     for (int i = 0; i < srs.Length; i++)
                     {
                         srs[i].DOFade(0, 0);
                     }
                     // After a 2 s wait, the board leaves and the plate slides to x = 0. The fruit
                     // then fades in over 2 s, and after another 2 s the particles stop and the
                     // next button appears.
                     ScheduleManager.Schedule(delegate ()
                     {
                         ExitScene(board, Direction.Right);
                         plate.transform.DOMoveX(0f, enterTime).OnComplete(delegate ()
                         {
                             fruitParticle.GetComponent<Particle2DSystem>().Play();
                             AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Fall down.mp3"), 1f, 0.3f, true);
                             for (int i = 0; i < srs.Length; i++)
                             {
                                 srs[i].DOFade(1, 2f);
                             }
                             ScheduleManager.Schedule(delegate
                             {
                                 fruitParticle.GetComponent<Particle2DSystem>().Stop(false);

                                 SetMenuItem(MenuUI.Ingredient.friut200g);

                                 ShowNextButton();
                             }, 2f);


                         });
                     }, 2f);
                     // Plays right away, before the scheduled board exit.
                     AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 3.mp3"), 1f, 0.0f, true);
                 }
             });


        }
    }
}
