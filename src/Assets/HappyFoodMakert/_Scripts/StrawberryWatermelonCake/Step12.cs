/*
 * Runs the watermelon-cutting step: a knife slides in and makes one cut per guide line, in order.
 * InitFruit gathers guide lines Line1…LineN and pieces "1"…"N" under the food object. Each knife
 * drag shows the current line and picks a horizontal or vertical cut from its Start and End
 * markers. Releasing the knife moves it to the line start, and Cuting then sweeps it across,
 * nudges the matching piece and returns the knife. cutNumber, shared by the drag handlers and the
 * sequences, advances after each return. When every line is cut, particles play, the knife leaves
 * and the next button appears, leading to step 13.
 */
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StrawberryWatermelonCake
{
    public class Step12 : StepBaseStrawberryWatermelonCake
    {
        public GameObject knife;
        public GameObject borad;
        public GameObject food;
        public GameObject line;
        /// <summary>
        /// Guide lines in cutting order, filled by InitFruit.
        /// </summary>
        List<GameObject> lines;

        /// <summary>
        /// Index of the next line to cut; it is advanced only when a cut's knife return completes
        /// and is reset by ResetOriData.
        /// </summary>
        int cutNumber = 0;

        List<GameObject> cuts;
        /// <summary>
        /// Set by each drag start; KnifeAction and Cuting read it to choose the approach and sweep
        /// offsets.
        /// </summary>
        private StepBase.Direction cutDirection = Direction.Right;

        /// <summary>
        /// Knife position captured after its slide-in; each cut returns the knife here.
        /// </summary>
        Vector3 knifeOriPos;
        protected override void Start()
        {
            base.Start();
            knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        }

        protected override void Comeout()
        {
            base.Comeout();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1f, 0.0f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's cut 1 kilogram  watermelon.mp3"), 1f, 0.0f);
            // InitFruit runs before the knife tween starts, so lines is filled by the time the
            // completion callback reads lines[0] for the finger hint.
            InitFruit();
            knife.transform.DOMove(new Vector3(0, knife.transform.position.y, 0), enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(knife);
                knifeOriPos = knife.transform.position;
                FingerScript.doJumpFinger(finger.transform, knifeOriPos, lines[0].transform.TransformPoint(Vector3.zero), 1.4f);
            });
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Restarting from zero makes the next drag use the first line again.
            cutNumber = 0;
        }

        private void InitFruit()
        {
            //lines
            lines = new List<GameObject>();
            GameObject linesParent = food.transform.Find("Line").gameObject;
            for (int i = 0; i < linesParent.transform.childCount; i++)
            {
                // Children are looked up as "Line1" to "LineN", where N is the child count, so the
                // names must run from 1 with no gaps; a missing name makes Find return null and
                // .gameObject throw.
                GameObject t_line = linesParent.transform.Find("Line" + (i + 1).ToString()).gameObject;
                lines.Add(t_line);
                t_line.SetActive(false);
            }
            linesParent.SetActive(false);

            //cuts
            cuts = new List<GameObject>();
            GameObject cutsParent = food.transform.Find("Cut").gameObject;
            for (int i = 0; i < cutsParent.transform.childCount; i++)
            {
                // Pieces are named by bare numbers "1" to "N", under the same no-gap rule as the
                // lines.
                GameObject t_cut = cutsParent.transform.Find(string.Empty + (i + 1).ToString()).gameObject;
                cuts.Add(t_cut);
            }
        }

        private void Update()
        {

        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Knife":
                    FingerScript.HideFinger(finger);
                    // Once every line has been cut, a drag changes neither the knife image nor the
                    // line display.
                    if (cutNumber < lines.Count)
                    {
                        Transform start = lines[cutNumber].transform.Find("Start");
                        Transform end = lines[cutNumber].transform.Find("End");
                        // Start minus End decides the direction, e.g. Start (−1, 0.5) and End (1,
                        // 0.52) give (−2, −0.02), so |y| < 0.1 makes it a horizontal cut (Right);
                        // if neither component is under 0.1, the previous direction and image are
                        // kept.
                        Vector3 pos = start.position - end.position;
                        if (Mathf.Abs(pos.y) < 0.1f)
                        {
                            knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife2.png";
                            cutDirection = Direction.Right;
                        }
                        else if (Mathf.Abs(pos.x) < 0.1f)
                        {
                            knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife0.png";
                            cutDirection = Direction.Bottom;
                        }
                        lines[cutNumber].SetActive(true);
                        line.SetActive(true);
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Knife":
                    KnifeAction();
                    // Dragging stays off while the knife animates; Cuting's completion turns it
                    // back on only if lines remain.
                    DisableDragAndCollider(knife);

                    break;
                default:
                    break;
            }
        }

        private void KnifeAction()
        {
            if (cutNumber < lines.Count)
            {
                // Approach offset from the line's Start marker: one unit to the left for
                // horizontal cuts, and one unit down plus 0.1 to the right for vertical cuts.
                Vector3 pos = Vector3.zero;
                switch (cutDirection)
                {
                    case StepBase.Direction.Right:
                        pos.x = -1;
                        break;
                    case StepBase.Direction.Bottom:
                        pos.y = -1;
                        pos.x += 0.1f;
                        break;
                    default:
                        break;
                }

                (knife.transform.DOMove(lines[cutNumber].transform.Find("Start").position + pos, 1f))
                   .OnStart(() =>
                   {

                   }).OnComplete(() =>
                   {
                       Cuting();
                   });
            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(13, false, false);
        }

        private void Cuting()
        {
            var seq = DOTween.Sequence();
            // The knife's sorting order at the start of the cut is saved and restored after the
            // sweep.
            int knifeOriZOrder = knife.GetComponent<SpriteRenderer>().sortingOrder;
            // Sweep end relative to the line object's own position: 2 units right for horizontal
            // cuts, 2 units down for vertical cuts.
            Vector3 pos = Vector3.zero;
            switch (cutDirection)
            {
                case StepBase.Direction.Right:
                    pos.x = 2;
                    break;
                case StepBase.Direction.Bottom:
                    pos.y = -2;
                    break;
                default:
                    break;
            }
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Cut food.mp3"), 1f, 0.0f);
            seq.Append(knife.transform.DOMove(lines[cutNumber].transform.position + pos, 0.5f));
            seq.AppendCallback(() =>
            {
                // Runs after the 0.5-second sweep, hiding the current guide line.
                lines[cutNumber].SetActive(false);
                line.SetActive(false);
            });
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices8), 1f, 0.0f);

                knife.GetComponent<SpriteRenderer>().sortingOrder = knifeOriZOrder;
                knife.GetComponent<DynamicAsset>().url = "4chocolate_bar_cut/20-23/knife1.png";
                knife.transform.localRotation = Quaternion.Euler(Vector3.zero);

                // Shifts the piece with the current index by 0.1, e.g. horizontal cut 1 moves
                // cuts[1] down and cut 3 moves cuts[3] up, while vertical cut 0 moves right and
                // cut 2 moves left; other indices stay put.
                switch (cutDirection)
                {
                    case Direction.Right:
                        if (cutNumber == 1)
                        {
                            cuts[cutNumber].transform.position -= new Vector3(0, 0.1f, 0);
                        }
                        else if (cutNumber == 3)
                        {
                            cuts[cutNumber].transform.position += new Vector3(0, 0.1f, 0);
                        }
                        break;
                    case Direction.Bottom:
                        if (cutNumber == 0)
                        {
                            cuts[cutNumber].transform.position += new Vector3(0.1f, 0, 0);
                        }
                        else if (cutNumber == 2)
                        {
                            cuts[cutNumber].transform.position -= new Vector3(0.1f, 0, 0);
                        }
                        break;
                    default:
                        break;
                }
            });

            seq.Append(knife.transform.DOMove(knifeOriPos, 1));
            seq.OnComplete(() =>
            {
                // Incremented only after the 1-second return, so the callbacks above still see the
                // index of the cut in progress.
                cutNumber++;
                if (cutNumber < lines.Count)
                {
                    knife.GetComponent<DynamicAsset>().url = "cake1/11_13/fruit/knife1.png";
                    EnableDragAndCollider(knife);
                }
                else
                {
                    PlayOKParticles(food.transform);
                    ShowNextButton();
                    ExitScene(knife, Direction.Right);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"), 1f, 0.0f);
                }
            });
        }
    }
}
