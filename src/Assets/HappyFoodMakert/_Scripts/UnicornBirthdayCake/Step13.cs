/*
 * Frosting-pen step. The pen tweens in, then the screen is unlocked and the pen made draggable.
 * While the pen is held, Update passes the mouse position, shifted by a fixed offset, to both the
 * RenderTexturePainter for visible paint and the PaintCompleteChecker for coverage. Once the
 * checker reports at least 40% progress, the step finishes: the scribble completes, the ingredient
 * is recorded in the menu, the pen leaves, particles play and the next button shows. Next goes to
 * step 14 with both GoStep flags false.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace UnicornBirthdayCake
{
    public class Step13 : StepBaseUnicornBirthdayCake
    {
        public RenderTexturePainter frosting;
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;
        public PaintCompleteChecker checker;
        public GameObject pen;
        /// <summary>
        /// Set by drag begin and end, and cleared on completion, so Update paints only while the
        /// pen is held and the step is unfinished.
        /// </summary>
        private bool handlePen = false;
        public GameObject hint;

        protected override void Start()
        {
            base.Start();

            pen.transform.DOMove(new Vector3(0.5f, 0.5f, 0), 1).OnComplete(delegate {
                EnableDragAndCollider(pen);
                UIManager.instance.UnlockScreen();
            });
            AddDragActions(pen);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        }

        void Update()
        {
            if (handlePen)
            {
                if (Input.GetMouseButton(0) && frosting)
                {
                    float deltaX = -15f;
                    float deltaY = 40f;
                    // The offset works out to subtracting (135.5, 180, 0) from the screen
                    // position. Painter and checker get the same point, so measured coverage
                    // follows the visible paint.
                    frosting.Drawing(Input.mousePosition - new Vector3(120.5f - deltaX, 140 + deltaY, 0), null, false);
                    checker.Drawing(Input.mousePosition - new Vector3(120.5f - deltaX, 140 + deltaY, 0), null);
                    if (checker.Progress >= 0.4f)
                    {
                        // Clearing the flag first keeps OnComplete from running again on later
                        // frames while the button is still held.
                        handlePen = false;
                        frosting.ShowScribbleComplete();
                        OnComplete();
                    }
                }
                // Releasing the button ends the stroke on both painter and checker, so the next
                // press starts a new stroke.
                if (Input.GetMouseButtonUp(0) && frosting)
                {
                    frosting.EndDraw();
                    checker.EndDraw();
                }
            }
        }

        void OnUnlock(GameObject go)
        {
        }

        #region override function
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            handlePen = true;
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            hint.SetActive(true);
            // The hint blinks with no end until OnEndDragAction kills its tween.
            hint.GetComponent<SpriteRenderer>().DOFade(0, 1).SetLoops(-1);
        }

        protected override void OnDragAction(SpriteDrag drag)
        {

        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            handlePen = false;
            hint.SetActive(false);
            hint.GetComponent<SpriteRenderer>().DOKill();
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
        }
        #endregion

        void OnComplete()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
            SetMenuItem(MenuUI.Ingredient.frosting_pen10g);
            ShowNextButton();
            hint.SetActive(false);
            DisableDragAndCollider(pen);
            ExitScene(pen, Direction.Right);
            PlayOKParticles(frosting.transform, Vector3.zero);
        }

        protected override void OnNextButtonClick()
        {
            this.GoStep(14, false, false);
        }
    }
}
