/*
 * Greases the chosen mold before the batter goes in. On start it loads the bowl and batter images
 * for the mold stored by the earlier step and slides in a butter block and a spray bottle.
 * Dragging one of them sends the other away. Dropping it moves it to the bowl and switches it to
 * tap mode with a finger hint. The bottle then needs its cap tapped before the bottle itself. That
 * fades in a layer over three seconds under a screen lock and then finishes the step. A butter tap
 * instead shows one butter piece in the bowl and offers the next button.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step7 : StepBaseMirrorCake
    {


        public GameObject bowl;
        public GameObject colorBottle;
        public GameObject colorBottleCap;
        public GameObject colorInBottle;
        public GameObject butterInBowl;
        public GameObject butter;

        Vector3 bottleCapOriPos;

        int butterCuts;
      
        protected override void Start()
        {
            base.Start();

            // The mold string written in step 6 is the prefix of the bowl back image, its front
            // image and the batter image. For example, mold "2" loads "2_down.png", "2_up.png" and
            // "2batter.png".
            bowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_down.png";
            bowl.transform.Find("Front").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_up.png";

            butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter.png";
            // Also stores the batter image at index 2 of the bowl's `TextureSwitch` path list.
            butterInBowl.GetComponent<TextureSwitch>().path[2] = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter.png";

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Butter or butter spray.mp3"));
            // Saved once so `OnColorBtnAction` can put the cap back each time the bottle is
            // brought in again.
            bottleCapOriPos = colorBottleCap.transform.localPosition;

            AddDragActions(butter);
            AddDragActions(colorBottle);
            butter.transform.DOLocalMoveX(-1.5f, enterTime);
            // Both tools become draggable only when the bottle's tween ends. The butter's tween
            // has the same `enterTime` duration.
            colorBottle.transform.DOLocalMoveX(1.5f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(colorBottle);
                EnableDragAndCollider(butter);
            });
        }


        /// <summary>
        /// Attaches a color-button lock to each child of `itemParent`. Children must be named with
        /// integers, and the lock index is that number plus one, so child "0" uses index 1.
        /// </summary>
        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform trans in itemParent.transform)
            {
                var go = trans.gameObject;
                lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        void lockItem(GameObject go, ItemType type, int idx)
        {
            var handle = go.transform.GetComponent<ButtonClickHandle>();
            if (handle == null)
            {
                handle = go.AddComponent<ButtonClickHandle>();
            }
            var popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
            handle.popCanvas = popCanvas.transform;
            handle.OnClick = OnColorBtnAction;
            handle.InitLock(type, idx, false, LockType.eVideoLock);
        }

        void Update()
        {
        }



        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
        }

        /// <summary>
        /// Choosing one tool by dragging removes the other, so only one way of greasing can be
        /// used.
        /// </summary>
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));
            switch (drag.gameObject.name)
            {
                case "ColorBottle":
                    DisableDragAndCollider(butter);
                    ExitScene(butter, Direction.Right);
                    break;
                case "Butter":
                    DisableDragAndCollider(colorBottle);
                    ExitScene(colorBottle, Direction.Right);
                    break;
                default:
                    break;
            }
        }
        protected override void OnDragAction(SpriteDrag drag)
        {
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            // Dropping either tool ends its drag mode at once. It becomes tappable only when its
            // tween to the bowl ends.
            DisableDragAndCollider(drag.gameObject);
            switch (drag.gameObject.name)
            {

                case "ColorBottle":
                    butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter3.png";
                    var offsetX = 2.4f;
                    // The 2.4 offset is scaled by the reference canvas's x scale times 100. For
                    // example, a canvas scale of 0.01 keeps 2.4 world units, while 0.02 doubles it
                    // to 4.8.
                    offsetX *= GetComponentInChildren<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100f;
                    colorBottle.transform.DOMove(butterInBowl.transform.position + new Vector3(offsetX, 0.5f), enterTime).OnComplete(() =>
                    {
                        EnableTouchAndCollider(drag.gameObject);
                        FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.position);
                    });
                    break;

                case "Butter":
                    butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter0.png";
                    butter.transform.DOMove(butterInBowl.transform.position + new Vector3(0f, 2f, 0f), enterTime).OnComplete(() =>
                    {
                        EnableTouchAndCollider(drag.gameObject);
                        FingerScript.doUpdownFinger(finger.transform, butter.transform.position);
                    });
                    break;

                default:
                    break;
            }
        }

        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "Butter":
                    FingerScript.HideFinger(finger);
                    DisableTouchAndCollider(go);
                    // Switches the bowl image before `cutButter` shows the first butter piece.
                    butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter0.png";
                    cutButter();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Brings the bottle in from the pressed color button. The screen stays locked from the
        /// start of the 1 s tween until it ends. The cap becomes tappable only after that.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen(-1f);

            Debug.Log("color index: " + colorBtnObj.name);

            colorBottle.SetActive(true);
            colorBottle.transform.position = colorBtnObj.transform.position;
            // Restores the cap, which `OnBottleCapAction` sends off the top of the screen, so a
            // second color choice shows a closed bottle again.
            colorBottleCap.transform.localPosition = bottleCapOriPos;
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();

            colorBottle.transform.DOMove(new Vector3(1f, -1.8f, 0f), 1f).OnComplete(() => {
                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottleCap);

                // `TransformPoint(Vector3.zero)` is the cap's world position, used as the hint
                // target.
                FingerScript.doUpdownFinger(finger.transform, colorBottleCap.transform.TransformPoint(Vector3.zero));
            });

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        }

        public void OnBottleCapAction(GameObject go)
        {
            Debug.Log("OnBottleCapAction");
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
            FingerScript.HideFinger(finger);
            DisableTouchAndCollider(colorBottleCap);
            // The cap exits before the bottle becomes tappable, so the bottle can only be used
            // once it has been opened.
            ExitScene(colorBottleCap, Direction.Top);
            EnableTouchAndCollider(colorBottle);

            FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));

        }

        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen(-1f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Butter spray.mp3"));

            colorInBottle.SetActive(true);

            GameObject butterInBowl1 = bowl.transform.Find("ButterInBowl1").gameObject;
            butterInBowl1.SetActive(true);
            butterInBowl1.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter.png";
            // The zero-duration fade sets the alpha to 0 at once. The next line then fades it to
            // fully visible over 3 s, the same length as the interval in the sequence below.
            butterInBowl1.GetComponent<SpriteRenderer>().DOFade(0f, 0f);
            butterInBowl1.GetComponent<SpriteRenderer>().DOFade(1f, 3f);
            
            var seq = DOTween.Sequence();
            seq.AppendInterval(3f);
            seq.AppendCallback(() => {
                PlayOKParticles(bowl.transform, Vector3.zero);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Beautiful.mp3"));
                ExitScene(colorBottle, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.butter50g);
                ShowNextButton();
                UIManager.instance.UnlockScreen();
                // Inside the callback, the bottle becomes tappable again and the screen is
                // unlocked. The callback also hides the color stream and resets its alpha to 1 so
                // it is opaque the next time it is shown.
                EnableTouchAndCollider(colorBottle);

                colorInBottle.SetActive(false);
                colorInBottle.GetComponent<SpriteRenderer>().DOFade(1f, 0f);
            });
        }

        protected override void OnNextButtonClick()
        {
            GoStep(8);
        }



        /// <summary>
        /// Each call increments `butterCuts` and shows the bowl child named "ButterInBowl" plus the
        /// new count, so the first cut shows "ButterInBowl1". A matching child must exist for each
        /// cut.
        /// </summary>
        void cutButter()
        {
            PlayOKParticles(bowl.transform, Vector3.zero);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
            butterCuts++;
            GameObject butterInBowl1 = bowl.transform.Find("ButterInBowl" + butterCuts).gameObject;
            butterInBowl1.SetActive(true);
            butterInBowl1.GetComponent<TextureSwitch>().Play();

            SetMenuItem(MenuUI.Ingredient.butter50g);
            ShowNextButton();

            // The counter is already incremented here, so the first cut meets this condition and
            // hides the butter block.
            if (butterCuts >= 1)
            {
                PlayOKParticles(bowl.transform, Vector3.zero);
                butter.SetActive(false);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
            }
        }


    }
}
