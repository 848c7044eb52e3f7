/*
 * Runs the sugar, butter and egg part of the rainbow shortcake recipe as a chain of drag and tap
 * interactions. Start hooks every draggable ingredient to one pair of drag handlers, and Comeout
 * slides the ingredients in and enables only the sugar. Each finished stage enables the next one:
 * sugar enables butter, four butter taps enable the eggs, and three egg splits move to step 3. The
 * screen is locked in Comeout and unlocked only at the end of the sugar sequence.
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
    public class Step2_1 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject egg1;
        public GameObject egg2;
        public GameObject egg3;
        public GameObject sugar;
        public GameObject sugarInBowl;
        public GameObject eggInBowl;
        public GameObject eggInBowl2;
        public GameObject eggInBowl3;
        public GameObject butter;
        public GameObject pourFlour;
        /// <summary>
        /// Hover point 2 units above the bowl, set in Comeout, that the butter flies to before it
        /// can be tapped.
        /// </summary>
        Vector3 butterToPos;

        /// <summary>
        /// Counts finished egg splits; reaching 3 ends this step. ResetOriData sets it back to 0.
        /// </summary>
        int eggSplitCount = 0;
        /// <summary>
        /// Counts butter taps; it picks both the next butter sprite and which ButterInBowl child to
        /// show.
        /// </summary>
        int butterCuts = 0;
        
        protected override void Start()
        {
            base.Start();
            // Subfolder used in the sprite URLs built in eggSplit and cutButter.
            stepPath = "1_3/";
            // Every ingredient shares the same two handlers, which switch on the GameObject name,
            // so scene object names must match the case labels exactly, including "sugar" in lower
            // case.
            sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg1.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg2.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            egg3.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            egg3.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            butter.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            butter.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            // Captured here rather than in Start so it uses the bowl's position when the step
            // comes on screen.
            butterToPos = new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2f, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1f, 0f, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("We can not miss the pumkin pie.mp3"), 1f, 0f, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's make some together.mp3"), 1f, 4.2f, true);

            UIManager.instance.LockScreen(2);

            // Only the sugar is made draggable on arrival; butter and eggs stay inert until
            // earlier stages enable them.
            sugar.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(sugar);
                FingerScript.doJumpFinger(finger.transform, sugar.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);
            });
            butter.transform.DOLocalMoveX(0f, enterTime);
            egg1.transform.DOLocalMoveX(2.33f, enterTime);
            egg2.transform.DOLocalMoveX(2.51f, enterTime);
            egg3.transform.DOLocalMoveX(2.9f, enterTime);
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Eggs stay disabled after a reset because they are unlocked only by cutButter.
            DisableDragAndCollider(egg1);
            DisableDragAndCollider(egg2);
            DisableDragAndCollider(egg3);
            eggSplitCount = 0;
        }

        // Update is called once per frame
        void Update()
        {
        }

        //butter
        public void OnClickSingle(GameObject go)
        {
            // Only the butter is tappable; butterAction turns on its touch after it reaches
            // butterToPos.
            switch(go.name)
            {
                case "Butter":
                    cutButter();
                    FingerScript.HideFinger(finger);
                    break;
            }

        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                // Butter moves to the bowl as soon as a drag starts and its drag is disabled, so
                // the player never carries it by hand.
                case "Butter":
                    butterAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;

                case "sugar":
                    FingerScript.HideFinger(finger);
                    break;
                case "Egg1":
                case "Egg2":
                case "Egg3":
                    // Raises the dragged egg above the other eggs; eggSplit later lowers it to 101
                    // as it leaves.
                    spriteDrag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 102;
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Butter":
                    butterAction();
                    DisableDragAndCollider(butter);
                    break;
				case "sugar":
                    SugarBoxAction(spriteDrag.gameObject);
                    DisableDragAndCollider(spriteDrag.gameObject);
                    break;
                // All three eggs are disabled while one egg animates, so two cannot be cracked at
                // once; eggSplit re-enables the others when it finishes.
                case "Egg1":
                    eggAction(egg1);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;
                case "Egg2":
                    eggAction(egg2);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;
                case "Egg3":
                    eggAction(egg3);
                    DisableDragAndCollider(egg1);
                    DisableDragAndCollider(egg2);
                    DisableDragAndCollider(egg3);
                    FingerScript.HideFinger(finger);
                    break;
            }
        }
        /// <summary>
        /// Pours the sugar in a 4-second sequence: 0.5 s move above the bowl, 0.5 s tilt, 2 s pour,
        /// 0.5 s pause, 0.5 s tilt back. The final callback hands control to the butter.
        /// </summary>
        private void SugarBoxAction(GameObject go)
        {
            // A zero-length fade hides the bowl's sugar at once, so the later 2 s fade starts from
            // transparent.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0f, 0f);

            Sequence Seq = DOTween.Sequence();
            Seq.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1, bowl.transform.position.y + 2f, 0), 0.5f));

            Seq.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f).OnComplete(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"), 1f, 0f, true);
                sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1f, 2f);
                // The renderer is enabled in the same callback that starts the fade in, so the
                // sugar shows gradually instead of popping in.
                sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            })
            );
            Seq.AppendInterval(2f);
            Seq.AppendCallback(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Stop();
            });
            Seq.AppendInterval(0.5f);
            Seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            Seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"), 1f, 0f, true);
                // Snaps the rotation to exactly zero after the tween, before the box leaves the
                // scene.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene( go, StepBase.Direction.Right);
                SetMenuItem(MenuUI.Ingredient.sugar5g);
                EnableDragAndCollider(butter);
                FingerScript.doJumpFinger(finger.transform, butter.transform.position, new Vector3(butter.transform.position.x, butter.transform.position.y - 2f, 0), 1.4f);
                // Matches the LockScreen call in Comeout; until this point nothing but the sugar
                // drag can be used.
                UIManager.instance.UnlockScreen();
            });
        }
        /// <summary>
        /// Moves the egg beside the bowl, shakes it as if knocking it on the rim, then lifts it
        /// above the bowl and calls eggSplit. The whole run takes 2.5 s.
        /// </summary>
        private void eggAction(GameObject egg)
        {
            Debug.Log("eggAction: " + egg.name);

            Sequence Seq = DOTween.Sequence();
            Seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x + 2, bowl.transform.position.y + 1, 0), 1));

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit glass.mp3"), 1f, 1.5f, true);
            Seq.Append(egg.transform.DOShakePosition(0.5f, 1, 1, 1, false, false));
            Seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2, 0), 1));
            Seq.AppendCallback(()=>{
                eggSplit(egg);
            });

        }

        /// <summary>
        /// Swaps the egg's sprite through egg1, egg2 and egg3 at 0.5 s steps to show it cracking.
        /// It shows the matching egg-in-bowl sprite on the third frame, then slides the shell off
        /// 10 units to the right.
        /// </summary>
        void eggSplit(GameObject egg)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3"), 1f, 0f, true);

            Sequence Seq = DOTween.Sequence();
            Seq.AppendCallback(()=>
            {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg1" + ".png";
            });
            Seq.AppendInterval(0.5f);
            Seq.AppendCallback(()=>
            {
                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg2" + ".png";
            });
            Seq.AppendInterval(0.5f);
            Seq.AppendCallback(()=>{
                if (egg == egg1)
                {
                    eggInBowl.SetActive(true);
                }
                else if (egg == egg2)
                {
                    eggInBowl2.SetActive(true);
                }
                else if (egg == egg3)
                {
                    eggInBowl3.SetActive(true);
                }

                egg.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "egg3" + ".png";
            });
            Seq.AppendInterval(0.5f);
            Seq.AppendCallback(()=>{
                egg.GetComponent<SpriteRenderer>().sortingOrder = 101;
                egg.transform.DOBlendableMoveBy(new Vector3(10, 0, 0), 1).OnComplete(()=>{
                    // This runs when the 1 s slide ends. The increment below runs right after the
                    // slide starts, so the slide of the third egg sees the count at 3 and moves on
                    // to step 3.
                    if(eggSplitCount >=3)
                    {
                        SetMenuItem(MenuUI.Ingredient.egg3);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1f, 0f, true);
                        GoStep(3, true, true);

                    }
                });
                // Each branch counts the split and re-enables the two other eggs, undoing the
                // disable done in OnDragEndAction.
                if (egg == egg1)
                {
                    eggSplitCount ++;
                    EnableDragAndCollider(egg2);
                    EnableDragAndCollider(egg3);
                }
                else if (egg == egg2)
                {
                    eggSplitCount ++;
                    EnableDragAndCollider(egg1);
                    EnableDragAndCollider(egg3);
                }else if (egg == egg3)
                {
                    eggSplitCount ++;
                    EnableDragAndCollider(egg1);
                    EnableDragAndCollider(egg2);
                }
            });
            
        }

        /// <summary>
        /// Flies the butter to butterToPos over 1 s, then switches it from dragging to tapping and
        /// shows a tapping hint.
        /// </summary>
        void butterAction()
        {
            butter.transform.DOMove(butterToPos, 1).OnComplete(() => {
                EnableTouchAndCollider(butter);
                FingerScript.doUpdownFinger(finger.transform, butter.transform.position);
            });
            
        }

        /// <summary>
        /// Each tap shows one more piece of butter in the bowl. For example, the first tap sets
        /// butterCuts to 1, loads butter2.png and activates ButterInBowl1. The fourth tap loads
        /// butter5.png, shows ButterInBowl4 and ends the butter stage.
        /// </summary>
        void cutButter()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1f, 0f, true);
            butterCuts++;
            butter.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "butter" + (butterCuts + 1) + ".png";
            // The bowl needs children named ButterInBowl1 to ButterInBowl4; Find returns null for
            // a missing name, and the .gameObject access would then throw.
            bowl.transform.Find("ButterInBowl" + (butterCuts)).gameObject.SetActive(true);
            if(butterCuts >= 4)
            {
                SetMenuItem(MenuUI.Ingredient.butter50g);
                // The butter is hidden once four cuts are in the bowl, and all three eggs become
                // draggable together.
                butter.SetActive(false);
                EnableDragAndCollider(egg1);
                EnableDragAndCollider(egg2);
                EnableDragAndCollider(egg3);
                ScheduleManager.Schedule(delegate
                {
                    FingerScript.doJumpFinger(finger.transform, egg1.transform.position, bowl.transform.position + new Vector3(0, 1f, 0), 1.4f);
                }, 0.5f, false, 1f);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1f, 0f, true);
            }

        }

        
    }
}
