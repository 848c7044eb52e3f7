/*
 * Runs a three-round frosting step: three bottles slide in, and one at a time a bottle moves to
 * (1, 1, 0) and becomes draggable. While that bottle is held, Update paints into the matching hat
 * painter and feeds the same stroke to its completion checker. Once the checker reaches 70%,
 * OnComplete sends the bottle out to the right and brings in the next one. After the third bottle,
 * the next button appears.
 */
using UnityEngine;
using DG.Tweening;

namespace UnicornBirthdayCake
{
    public class Step14 : StepBaseUnicornBirthdayCake
    {
        public GameObject[] colorBottle;
        /// <summary>
        /// hatInCone, checker and hint are all read at the current index, so each needs at least
        /// three entries because index runs from 0 to 2.
        /// </summary>
        public RenderTexturePainter[] hatInCone;
        public PaintCompleteChecker[] checker;
        public GameObject cone;
        public GameObject[] hint;
        private int xSign = 1;
        private Vector3 bottleCapOriPos;

        /// <summary>
        /// Selects the active bottle, painter, checker and hint; it is only advanced in the tween
        /// callback inside OnComplete.
        /// </summary>
        private int index;
        /// <summary>
        /// Set when a drag begins and cleared on drag end or completion, so Update paints only
        /// while a bottle is held.
        /// </summary>
        private bool handlePen;
        private bool playingMusic;
        private float time;
        private const float maxTime = 4f;

        protected override void Start()
        {
            base.Start();

            // Only the first bottle is made draggable here; the other two wait in the row until
            // OnComplete moves them in.
            colorBottle[0].transform.DOLocalMoveX(-2.0f, enterTime).OnComplete(()=>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("loading_1.mp3"), 1, 0, true);
                DOTween.Sequence().AppendInterval(1).Append(colorBottle[0].transform.DOMove(new Vector3(1f, 1f, 0f), enterTime).OnComplete(()=>
                {
                    EnableDragAndCollider(colorBottle[0]);
                }));
            });

            colorBottle[1].transform.DOLocalMoveX(0, enterTime).OnComplete(()=>
            {
            });
            colorBottle[2].transform.DOLocalMoveX(2, enterTime).OnComplete(()=>{
            });
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0, true);

            // Handlers are attached to all three bottles, but a bottle only reacts once
            // EnableDragAndCollider has been called on it.
            for (int i = 0; i < colorBottle.Length; i++)
            {
                // add drag event
                AddDragActions(colorBottle[i]);
            }
        }

        void Update()
        {
            if (handlePen)
            {
                if (Input.GetMouseButton(0))
                {
                    if (hatInCone[index])
                    {
                        // compensation the touch finger position
                        Vector3 pos = Input.mousePosition - new Vector3(100, 120);

                        hatInCone[index].Drawing(pos);
                        checker[index].Drawing(pos);

                        // handlePen is cleared first so later frames neither paint further nor
                        // call OnComplete a second time.
                        if (checker[index].Progress >= 0.7f)
                        {
                            handlePen = false;
                            hatInCone[index].ShowScribbleComplete();
                            OnComplete();
                        }
                    }
                }

                // Releasing the button ends the stroke on both the painter and the checker, so
                // they stay in step.
                if (Input.GetMouseButtonUp(0))
                {
                    if (hatInCone[index])
                    {
                        hatInCone[index].EndDraw();
                        checker[index].EndDraw();
                    }
                }

                
            }
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
            
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            handlePen = true;
            FingerScript.HideFinger(finger);
            hint[index].SetActive(true);

            // A zero-duration fade hides the hat sprite at once before painting starts.
            hatInCone[index].GetComponent<SpriteRenderer>().DOFade(0, 0);

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"), 1, true, false, true);
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            // index is unchanged here, so lifting early lets the same bottle be dragged again to
            // continue.
            handlePen = false;
            playingMusic = false;
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            hint[index].SetActive(false);
        }

        void OnComplete()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"), 1, 0, true);
            SetMenuItem(MenuUI.Ingredient.frosting_pen10g);

            hint[index].SetActive(false);
            DisableDragAndCollider(colorBottle[index]);
            ExitScene(colorBottle[index] ,StepBase.Direction.Right);
            PlayOKParticles(hatInCone[index].transform, Vector3.zero);

            // Index 2 is the last bottle, so the step ends here.
            if (index >= 2)
            {
                ShowNextButton();
            }
            else
            {
                // index + 1 is read before index++ in the same callback. Until the tween finishes,
                // painting stays off and the next bottle stays disabled.
                colorBottle[index+1].transform.DOMove(new Vector3(1f, 1f, 0f), enterTime).OnComplete(()=>
                {
                    EnableDragAndCollider(colorBottle[index+1]);
                    index++;
                    time = 0;
                });
            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(15);
        }

    }
}    
