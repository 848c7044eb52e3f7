/*
 * Runs one cake step in which butter and a color bottle slide in, the player drags one onto the
 * bowl, and tapping then advances that branch. Beginning a drag on either tool sends the other off
 * screen, so only one branch is played per visit. The butter branch ends in cutButter. The color
 * branch runs through OnColorBtnAction, OnBottleCapAction and OnColorBottleAction in that order:
 * each one enables the collider and finger hint that the next one needs. Both branches record the
 * butter ingredient and show the next button. The next button leads to step 8.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step7 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject colorBottle;
        public GameObject colorBottleCap;
        public GameObject colorInBottle;

        public GameObject butterInBowl;
        public GameObject butter;

        /// <summary>
        /// Recorded once in Start. OnColorBtnAction restores it, so the cap sits back on the bottle
        /// even after an earlier ExitScene moved it away.
        /// </summary>
        Vector3 bottleCapOriPos;
        /// <summary>
        /// Counts butter taps. cutButter increments it before use, so the first tap reveals the
        /// child "ButterInBowl1".
        /// </summary>
        int butterCuts = 0;

        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("butter the cake mold with a light layer.mp3"));
            bottleCapOriPos = colorBottleCap.transform.localPosition;
            this.AddDragActions(butter);
            this.AddDragActions(colorBottle);
            // Both tools slide in over enterTime. Dragging is enabled for both only when the
            // bottle's tween completes, so neither tool can be grabbed mid-slide.
            butter.transform.DOLocalMoveX(-1.5f, enterTime);
            colorBottle.transform.DOLocalMoveX(1.5f, enterTime).OnComplete(()=>{
                this.EnableDragAndCollider(colorBottle);
                this.EnableDragAndCollider(butter);
            });
        }

        /// <summary>
        /// Child names are parsed as integers and shifted by one: a child named "0" gets index 1. A
        /// non-numeric name makes int.Parse throw FormatException.
        /// </summary>
        private void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform item in itemParent.transform)
            {
                var go = item.gameObject;
                lockItem(go, type, int.Parse(go.name) + 1);
            }
        }

        /// <summary>
        /// Reuses the object's ButtonClickHandle or adds one, routes its click to OnColorBtnAction,
        /// and initialises it as a video lock with isUnlocked fixed at false.
        /// </summary>
        private void lockItem(GameObject go, ItemType type, int idx)
        {
            var t = go.transform.GetComponent<ButtonClickHandle>();
            if (t == null)
            {
                t = go.AddComponent<ButtonClickHandle>();
            }
            var popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
            t.popCanvas = popCanvas.transform;
            t.OnClick = OnColorBtnAction;
            bool isUnlocked = false;
            t.InitLock(type, idx, isUnlocked, LockType.eVideoLock);
        }

        void Update()
        {
         
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            
            // Starting a drag commits the choice: the tool that was not picked loses its drag and
            // collider and leaves to the right.
            switch (drag.gameObject.name) {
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
            // Drag is turned off on release wherever the tool is dropped. The tool is then tweened
            // to a fixed spot by the bowl, and it becomes tappable, with the finger hint, only
            // after it arrives.
            DisableDragAndCollider(drag.gameObject);
            switch (drag.gameObject.name) {
            case "ColorBottle":
                butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter3.png";
                float offset = 2.4f;
                // The world-space offset scales with the reference canvas. For example, a canvas
                // scale of 0.01 gives 2.4 * 0.01 * 100 = 2.4 units right of the bowl.
                offset *= transform.GetComponentInChildren<Native2DLayerScaler>().referenceCanvas.transform.localScale.x * 100;
                colorBottle.transform.DOMove(butterInBowl.transform.position + new Vector3(offset, 0.5f, 0), enterTime).OnComplete(()=>{
                    this.EnableTouchAndCollider(drag.gameObject);
                    FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.position);
                });
                break;
            case "Butter":
                butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter0.png";
                // The butter parks 2 units above the bowl, with z left at 0 by the two-argument
                // Vector3.
                butter.transform.DOMove(butterInBowl.transform.position + new Vector3(0, 2), enterTime).OnComplete(()=>{
                    this.EnableTouchAndCollider(drag.gameObject);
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
                // The touch and collider are disabled right after cutButter, so this tap path runs
                // only once per drop.
                case ("Butter"):
                   
                    butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter0.png";
                    cutButter();
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            // The lock is released in the move's OnComplete, so input is blocked for the full
            // one-second flight.
            UIManager.instance.LockScreen();
            Debug.Log("color index: " + colorBtnObj.name);
            colorBottle.SetActive(true);
            // The bottle starts at the pressed button's world position and flies to the fixed
            // point (1, -1.8, 0).
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottleCap.transform.localPosition = bottleCapOriPos;
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();
            colorBottle.transform.DOMove(new Vector3(1, -1.8f, 0), 1).OnComplete(()=>{
                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottleCap);
                FingerScript.doUpdownFinger(finger.transform, colorBottleCap.transform.TransformPoint(Vector3.zero));
            });
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        }

        /// <summary>
        /// Opening the cap is what enables the bottle's touch, which enforces cap-before-pour
        /// order. The finger hint moves from the cap to the bottle's origin.
        /// </summary>
        public void OnBottleCapAction(GameObject go)
        {
            Debug.Log("OnBottleCapAction");
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
            FingerScript.HideFinger(finger);
            DisableTouchAndCollider(colorBottleCap);
            ExitScene(colorBottleCap, Direction.Top);
            EnableTouchAndCollider(colorBottle);
            FingerScript.doUpdownFinger(finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
        }

        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            // Touch is disabled first, so a second tap cannot restart the pour while the 3-second
            // sequence runs.
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Butter spray.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 3.mp3"));
            colorInBottle.SetActive(true);
            var butterColor = bowl.transform.Find("ButterInBowl1").gameObject;
            butterColor.SetActive(true);
            butterColor.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter3.png";
            // A zero-duration fade sets alpha to 0 at once, so the following 3-second fade starts
            // from fully transparent.
            butterColor.GetComponent<SpriteRenderer>().DOFade(0,0);
            butterColor.GetComponent<SpriteRenderer>().DOFade(1,3f);
            var s = DOTween.Sequence();
            // The 3-second interval matches the fade length, so the callback fires when the
            // colored butter is fully shown.
            s.AppendInterval(3);
            s.AppendCallback(()=>{
                PlayOKParticles(bowl.transform, Vector3.zero);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
                ExitScene(colorBottle, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.butter50g);
                ShowNextButton();
                UIManager.instance.UnlockScreen();
                // The bottle is returned to its starting state: touch re-enabled, liquid hidden,
                // and the liquid's alpha restored instantly to 1 for the next use.
                EnableTouchAndCollider(colorBottle);
                colorInBottle.SetActive(false);
                colorInBottle.GetComponent<SpriteRenderer>().DOFade(1, 0);
            });
        }

        protected override void OnNextButtonClick()
        {
            GoStep(8, true, true);
        }

        void cutButter()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Smear cream.mp3"));
            butterCuts++;
            // This local shadows the butterInBowl field and is a child looked up by counter. With
            // butterCuts at 1 it is "ButterInBowl1", the same child the color branch fades in.
            var butterInBowl = bowl.transform.Find("ButterInBowl" + butterCuts).gameObject;
            butterInBowl.SetActive(true);
            butterInBowl.GetComponent<TextureSwitch>().Play();
            SetMenuItem(MenuUI.Ingredient.butter50g);
            ShowNextButton();
            if (butterCuts >= 1)
            {
                PlayOKParticles(bowl.transform, Vector3.zero);
                butter.SetActive(false);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));
            }
        }
    }
}
