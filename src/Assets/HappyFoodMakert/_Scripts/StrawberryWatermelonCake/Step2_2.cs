/*
 * Runs the flour step: the scoop moves flour onto a griddle, which is then shaken into the bowl
 * before the step moves on to step 3. Start locks the screen while the griddle slides in beside
 * the bowl, then brings in the flour bag and scoop. When the scoop is dropped, scoopAction and
 * flourInScoopAction move the flour into the griddle and make the griddle tappable. Tapping the
 * griddle runs griddleAction, and after 5 seconds GriddleActionEnd clears the griddle and shows
 * the next button.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class Step2_2: StepBaseStrawberryWatermelonCake
    {
        public GameObject griddle;
        public GameObject flourBag;
        public GameObject scoop;
        public GameObject flourInScoop;
        public GameObject bowl;
        public GameObject flourInBowl;
        public GameObject flourInGriddle;
        public GameObject flourOutGriddle;
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Slowly pour 500-milliliter flour.mp3"));
            UIManager.instance.LockScreen(-1);

            // The griddle stays untappable until flourInScoopAction has filled it.
            DisableTouchAndCollider(griddle);
            // The griddle stops 0.35 units right of the bowl's x; the screen unlocks only once it
            // arrives, while the scoop becomes draggable only after its own slide-in.
            griddle.transform.DOMoveX(bowl.transform.position.x + 0.35f, enterTime).OnComplete(() => {
                flourBag.transform.DOLocalMoveX(2, enterTime);
                scoop.transform.DOLocalMoveX(3, enterTime).OnComplete(() => {
                    EnableDragAndCollider(scoop);
                    FingerScript.doJumpFinger(finger.transform, scoop.transform.TransformPoint(Vector3.zero), griddle.transform.position);
                });
                UIManager.instance.UnlockScreen();
            });

            // Both callbacks switch on the name "Scoop", so the scoop object must be named exactly
            // that.
            scoop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            scoop.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        private void Update()
        {
        }

        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "Griddle":
                    griddleAction();
                    DisableTouchAndCollider(griddle);
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Scoop":
                    // The flour appears in the scoop as soon as it is picked up;
                    // flourInScoopAction hides it again when the flour moves to the griddle.
                    flourInScoop.SetActive(true);
                    break;
            }
        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Scoop":
                    scoopAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        private void scoopAction()
        {
            Sequence seq = DOTween.Sequence();
            // Target x is the griddle's x plus half the scoop's collider width minus 0.3, so the
            // tipped scoop sits over the griddle; y is 1 unit above it.
            seq.Append(scoop.transform.DOMove(new Vector3(griddle.transform.position.x + scoop.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, griddle.transform.position.y + 1, 0), 1));
            seq.Append(scoop.transform.DORotate(new Vector3(0, 0, 45), 1).OnComplete(()=> {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon.mp3"));
            }));
            seq.AppendCallback(() =>
            {
                flourInScoopAction(scoop);
            });
        }

        /// <summary>
        /// Empties the scoop into the griddle and slides the bag and scoop off to the right;
        /// griddle taps are enabled only after the bag's 1-second move ends.
        /// </summary>
        private void flourInScoopAction(GameObject pScoop)
        {
            Debug.Log("flourInScoopAction");
            flourBag.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1).OnComplete(()=> {
                EnableTouchAndCollider(griddle);
                FingerScript.doUpdownFinger(finger.transform, griddle.transform.TransformPoint(Vector3.zero));
            });
            scoop.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 1);
            flourInScoop.SetActive(false);
            flourInGriddle.SetActive(true);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
        }

        /// <summary>
        /// Stops the griddle's ellipse motion, makes its flour fully transparent, hides the spill,
        /// then slides the griddle to x = 10 before recording the flour and showing the next
        /// button.
        /// </summary>
        private void GriddleActionEnd()
        {
            griddle.GetComponent<EllipseLinearAction>().enabled = false;
            flourInGriddle.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            flourOutGriddle.SetActive(false);
            griddle.transform.DOMoveX(10, 1).OnComplete(() => {
                SetMenuItem(MenuUI.Ingredient.flour1kg);
                ShowNextButton();
            });
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
        }

        private void griddleAction()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"));
            griddle.GetComponent<EllipseLinearAction>().enabled = true;
            griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Play();
            // Both fades last 5 s, so the griddle flour drops to half alpha while the bowl flour
            // goes from transparent to opaque, and the shaking particles stop when the bowl fade
            // ends.
            flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f, 5);
            flourInBowl.SetActive(true);
            flourInBowl.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            flourInBowl.GetComponent<SpriteRenderer>().DOFade(1, 5).OnComplete(()=> {
                griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Stop(false);
            });
            flourOutGriddle.SetActive(true);
            // Invoke looks GriddleActionEnd up by its name string, so renaming that method stops
            // the step from finishing; the 5 s delay matches the fades above.
            Invoke("GriddleActionEnd", 5);
        }

        /// <summary>
        /// Unlike Step2_1, which names its next step "2_2", this moves on with the numeric step 3.
        /// </summary>
        protected override void OnNextButtonClick()
        {
            GoStep(3, true, true);
        }
    }

}
