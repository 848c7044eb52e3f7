/*
 * Runs the flour sifting step: the griddle slides beside the bowl, then the flour bag and scoop
 * come in. The player drags the scoop onto the griddle, which fills it with flour and makes the
 * griddle tappable. A tap starts a 5-second shake in which flour fades out of the griddle and into
 * the bowl. After that GriddleActionEnd sends the griddle away and shows the next button, which
 * leads to step 4.
 */
using UnityEngine;

using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

using UnityEngine.Events;
using UnityEngine.UI;

namespace RainbowShortcake
{
    public class Step3 : StepBaseRainbowShortcake
    {

        public GameObject griddle;
        public GameObject flourBag;
        public GameObject scoop;
        public GameObject flourInScoop;
        public GameObject bowl;
        public GameObject flourInBowl;
        public GameObject flourInGriddle;
        public GameObject flourOutGriddle;
        static TweenCallback iv;
        protected override void Start()
        {
            base.Start();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1f, 0f, true);
            
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Using the flour sieve.mp3"), 1f, 0f, true);

            // The screen is unlocked when the griddle arrives, so there is no input until then.
            UIManager.instance.LockScreen(-1);
            // The griddle's touch stays off until flour has been poured into it in
            // flourInScoopAction.
            DisableTouchAndCollider(griddle);
            griddle.transform.DOMoveX(bowl.transform.position.x + 0.35f, enterTime).OnComplete(() =>
            {
                flourBag.transform.DOLocalMoveX(2f, enterTime);
                scoop.transform.DOLocalMoveX(3f, enterTime).OnComplete(() =>
                {
                    EnableDragAndCollider(scoop);
                    FingerScript.doJumpFinger(finger.transform, scoop.transform.TransformPoint(Vector3.zero), griddle.transform.position, 1.4f);
                });
                UIManager.instance.UnlockScreen();
            });
            scoop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            scoop.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        // Update is called once per frame
        void Update()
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
                    // The scoop appears full as soon as it is picked up; flourInScoopAction
                    // empties it.
                    flourInScoop.SetActive(true);
                    break;
            }
        }
        private void OnDragEndAction(SpriteDrag spriteDrag)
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

        void scoopAction()
        {
            Sequence Seq = DOTween.Sequence();
            // Puts the scoop above the griddle, offset right by half its collider width less 0.3,
            // so the tilted scoop ends up over the griddle. The 1 s move is followed by a 1 s 45°
            // tilt, and then the pour.
            Seq.Append(scoop.transform.DOMove(new Vector3(griddle.transform.position.x + scoop.GetComponent<BoxCollider2D>().size.x / 2f- 0.3f, griddle.transform.position.y + 1, 0), 1));
            Seq.Append(scoop.transform.DORotate(new Vector3(0, 0, 45), 1).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon.mp3"), 1f, 0f, true);

            }));
            Seq.AppendCallback(() =>
            {
                flourInScoopAction(scoop);
            });
        }
        void flourInScoopAction(GameObject pScoop)
        {
            Debug.Log("flourInScoopAction");
            // 播放动画
            flourBag.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1).OnComplete(()=> {
                EnableTouchAndCollider(griddle);
                FingerScript.doUpdownFinger(finger.transform, griddle.transform.TransformPoint(Vector3.zero));
            });
            scoop.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 1f);
            // Swapping which object is active is what moves the flour from scoop to griddle.
            flourInScoop.SetActive(false);
            flourInGriddle.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3"), 1f, 0f, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"), 1f, 0f, true);
        }

        /// <summary>
        /// Runs 5 s after griddleAction through Invoke. It turns the shaking component back off and
        /// hides the flour left in the griddle.
        /// </summary>
        void GriddleActionEnd()
        {
            griddle.GetComponent<EllipseLinearAction>().enabled = false;
            flourInGriddle.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            flourOutGriddle.SetActive(false);
            // The ingredient is marked and the next button shown only after the griddle has moved
            // off to x = 10.
            griddle.transform.DOMoveX(10, 1).OnComplete(() =>{
                SetMenuItem(MenuUI.Ingredient.flour1kg);
                ShowNextButton();
            });
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"), 1f, 0f, true);
        }

        /// <summary>
        /// Shaking lasts 5 s: flour in the griddle fades to half opacity while flour in the bowl
        /// fades in from fully transparent. The particle effect stops when the bowl fade completes.
        /// </summary>
        void griddleAction()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"), 1f, 0f, true);
            griddle.GetComponent<EllipseLinearAction>().enabled = true;
            griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Play();
            flourInGriddle.GetComponent<SpriteRenderer>().DOFade(0.5f, 5f);
            flourInBowl.SetActive(true);
            // Alpha is forced to 0 before the fade so the bowl flour always fades in from
            // invisible.
            flourInBowl.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0f);
            flourInBowl.GetComponent<SpriteRenderer>().DOFade(1f, 5f).OnComplete(() => {
                griddle.transform.Find("ShakeFlour").GetComponent<Particle2DSystem>().Stop();
            });

            flourOutGriddle.SetActive(true);
            // Invoke looks the method up by its string name, so renaming GriddleActionEnd without
            // changing this string stops the step from ever finishing. The 5 s delay matches the
            // fades above.
            Invoke("GriddleActionEnd", 5);


        }

        protected override void OnNextButtonClick()
        {
            GoStep(4, true, true);
        }
    }
}
