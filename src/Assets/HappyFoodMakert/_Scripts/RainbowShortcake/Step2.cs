/*
 * Drives one recipe step in which milk, then a spoonful from the spoon, then salt go into a bowl,
 * and each tool becomes draggable only after the one before has finished. Start hooks SpriteDrag
 * callbacks, Comeout slides the tools in and unlocks the milk box, and the drag handlers switch on
 * the dragged object's name to start per-tool DOTween sequences. Milk needs an extra tap: the drag
 * parks the box above the bowl, and OnClickSingle starts the pour. The shared counter times drives
 * the milk fade and is cleared in ResetOriData. The salt sequence ends by moving to step "2_1".
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step2 : StepBaseRainbowShortcake
    {
        public GameObject bowl;
        public GameObject sugar1;
        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;

        public GameObject eggInBowl;
        public GameObject eggInBowl2;

        public GameObject milkBox;
        public GameObject milkInBox;
        public GameObject milkInBowl;

        public GameObject salt;
        public GameObject saltInBowl;
        
        private Vector3 butterToPos;

        /// <summary>
        /// Counts the DropMilk ticks so far; with maxTimes at 30, the milk alpha climbs in
        /// thirtieths.
        /// </summary>
        private int times = 0;
        private const int maxTimes = 30;

        protected override void Start()
        {
            base.Start();
            stepPath = "1_3/";

            // Milk box and salt share the end handler; here only the spoon is also subscribed to
            // drag begin, so its filled contents show as soon as it is picked up.
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2f);
            butterToPos = new Vector3(milkInBowl.transform.position.x + 1f, milkInBowl.transform.position.y + 2f, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Firstly add 500-mililiter milk.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("5-gram yeast into the bowl.mp3"), 1, 5f);

            UIManager.instance.LockScreen(2f);
            // Only the milk box is made draggable when its slide finishes, and the finger hint
            // then jumps from the box toward a point 2 units above the bowl; salt and spoon stay
            // locked until later sequences enable them.
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(milkBox);
                FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2), 1.4f);
            });
            salt.transform.DOLocalMoveX(2.42f, enterTime);
            sugar1.transform.DOLocalMoveX(0.33f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(0.51f, enterTime);
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // All three tools start undraggable; Comeout and the pour sequences unlock them one at
            // a time.
            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(salt);
            DisableDragAndCollider(sugarSpoon);
            times = 0;
            // With times back at 0, the top edge w equals the bottom edge of -1.055, so the _Rect
            // given to the milk material starts with zero height.
            var vec4 = new Vector4(-1.82f,//left X
                -1.055f,//low Y
                3.64f,//right X
                -1.055f + 0.07033333f * times
                );
            Debug.Log("vec4.w: " + vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
        }

        private void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {

            // Only a tap on "MilkBox" does anything, and touch on it is enabled only by
            // milkBoxAction; disabling touch here keeps a second tap from pouring again.
            switch (go.name)
            {
                case "MilkBox":
                    pouringMilk();
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            // The cases match scene GameObject names, so renaming an object drops its behaviour
            // without any error.
            switch (spriteDrag.gameObject.name)
            {
                case "yeastSpoon":
                    sugarInSpoon.SetActive(true);
                    break;
                case "Salt":
                    saltAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            // Each case disables further dragging of the object so its sequence runs once; the
            // finger hint is hidden for the milk box and the spoon.
            switch (spriteDrag.gameObject.name)
            {
                case "MilkBox":
                    milkBoxAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
                case "yeastSpoon":
                    sugarSpoonAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
                case "Salt":
                    saltAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    break;
                default:
                    break;
            }
        }

        private void milkBoxAction()
        {
            // Parks the box 1 unit right of milkInBowl and 1.5 above it; only when that move
            // completes does the box become tappable, with the finger bobbing on it to prompt the
            // pour.
            milkBox.transform.DOMove(new Vector3(milkInBowl.transform.position.x + 1f, milkInBowl.transform.position.y + 1.5f, 0f), 1f).OnComplete(() =>
            {
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }

        private void DropMilk()
        {
            // Called about 30 times a second by the InvokeRepeating started in pouringMilk.
            times++;
            var vec4 = new Vector4(-1.82f,//left X
                -1.055f,//low Y
                3.64f,//right X
                -1.055f + 0.07033333f * times
                );
            Debug.Log("vec4.w: " + vec4.w);

            // Sets the alpha at once (zero duration) to times/30, so 15 ticks give 0.5; the 1f
            // keeps the division in floats, where integer division would give 0 until the last
            // tick.
            milkInBowl.GetComponent<SpriteRenderer>().DOFade(times * 1f / maxTimes,0f);
            // At 30 ticks, about one second at that repeat rate, the repetition is cancelled,
            // which lines up with the 1 s interval in pouringMilk.
            if (times >= maxTimes)
            {
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));

            }
        }

        private void pouringMilk()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
            Sequence sequence = DOTween.Sequence();
            // Tilts the box 60 degrees over 0.5 s, then shows the milk stream and starts the
            // DropMilk ticks with no initial delay.
            sequence.Append(milkBox.transform.DORotate(new Vector3(0, 0, 60), 0.5f))
                .AppendCallback(() =>
                {
                    milkInBox.SetActive(true);
                    InvokeRepeating("DropMilk", 0, 0.033333333f);
                })
                .AppendInterval(1f).AppendCallback(() =>
                {
                    // After the 1 s pour interval, the box snaps upright and slides off to x 10,
                    // the bowl's milk is shown, and the spoon is unlocked with a hint toward the
                    // bowl.
                    milkBox.transform.DORotate(new Vector3(0, 0, 0), 0f);
                    milkBox.transform.DOMoveX(10f, 1f);
                    milkInBox.SetActive(false);
                    milkInBowl.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                    SetMenuItem(MenuUI.Ingredient.milk_500ml);
                    EnableDragAndCollider(sugarSpoon);
                    FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2), 1.4f);
                });
        }

        private void sugarSpoonAction()
        {
            sugarInSpoon.SetActive(true);
            Sequence sequence = DOTween.Sequence();
            // The target x is offset by half the spoon's collider width minus 0.3, so a width of 2
            // puts it 0.7 right of sugarInBowl, and 3 units above, so the spoon's contents hang
            // over the bowl.
            sequence.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + (sugarSpoon.GetComponent<BoxCollider2D>().size.x) / 2f - 0.3f,
                sugarInBowl.transform.position.y + 3f,
                0), 1f));
            sequence.AppendCallback(() =>
            {
                sugarInSpoonAction(sugarSpoon);
            });
        }

        private void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));
            // Drops the contents straight down to 0.5 above sugarInBowl at constant speed; on
            // completion they are swapped for the bowl sprite, sugar1 exits to the right and the
            // salt is unlocked.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x,
                sugarInBowl.transform.position.y + 0.5f, 0), 0.5f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    sugarSpoon.SetActive(false);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! You are so talented.mp3"));
                    ExitScene(sugar1, Direction.Right);
                    sugarInSpoon.SetActive(false);
                    sugarInBowl.SetActive(true);
                    SetMenuItem(MenuUI.Ingredient.yeast2drops);
                    EnableDragAndCollider(salt);
                });
        }

        private void saltAction()
        {
            Sequence sequence = DOTween.Sequence();
            // Moves the shaker 3 units above saltInBowl and turns it upside down, then plays the
            // PourSalt particles while shaking it for 1 s along x only (strength 0.5, vibrato 6,
            // no randomness).
            sequence.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x,
                saltInBowl.transform.position.y + 3, 0), 1));
            sequence.Append(salt.transform.DORotate(new Vector3(0, 0, 180), 1f));
            sequence.AppendCallback(() =>
            {
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3"));
            }).Append(salt.transform.DOShakePosition(1, new Vector3(0.5f, 0, 0), 6, 0, false, false));
            sequence.AppendCallback(() =>
            {
                // Salt appears in the bowl only once the shaking ends; the particle child is then
                // stopped and deactivated.
                saltInBowl.SetActive(true);
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop(false);
                salt.transform.Find("PourSalt").gameObject.SetActive(false);
            }).AppendInterval(0.5f).AppendCallback(() =>
                {
                    // After a 0.5 s pause the shaker snaps upright and leaves; the salt is
                    // recorded and the step advances to "2_1" only when the exit move completes.
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                    salt.transform.DORotate(new Vector3(0, 0, 0), 0f);
                    salt.transform.DOMoveX(10f, 1).OnComplete(() =>
                    {
                        SetMenuItem(MenuUI.Ingredient.salt5g);
                        GoStep("2_1", true, true);
                    });
                });
        }
    }
}
