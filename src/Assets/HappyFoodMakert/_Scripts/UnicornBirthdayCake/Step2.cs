/*
 * Runs the milk, spoon and salt part of the recipe as a chain of gated interactions, where each
 * finished animation enables the next tool. Comeout slides the tools in and makes only the milk
 * box draggable. The box is dragged over the bowl and then tapped to pour, which runs DropMilk on
 * a repeating invoke to fade the milk in. The spoon is dragged next and tips its contents into the
 * bowl. Last, the salt is moved over the bowl and shaken, and the scene moves to step "2_1". The
 * shared times counter tracks pour progress and is zeroed in ResetOriData.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace UnicornBirthdayCake
{
    public class Step2 : StepBaseUnicornBirthdayCake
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

        Vector3 butterToPos;

        /// <summary>
        /// Number of DropMilk ticks so far; the pour stops when it reaches maxTimes.
        /// </summary>
        int times = 0;
        /// <summary>
        /// Ticks needed to finish the pour. At one tick each 0.0333 s, 30 ticks take about one
        /// second, which matches the one-second interval pouringMilk waits before taking the box
        /// away.
        /// </summary>
        const int maxTimes = 30;

        protected override void Start()
        {
            base.Start();

            stepPath = "1_3/";

            // Handlers are attached once here. Each handler picks its action from the dragged
            // object's name, so the scene object names must match the switch cases exactly.
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2f);

            butterToPos = new Vector3(milkInBowl.transform.position.x + 1f, milkInBowl.transform.position.y + 2f, 0);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1.0f, 0.0f, true);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Firstly, let's add 300-milliliter milk.mp3"), 1.0f, 0.0f, true);
            // The 3.6 second delay queues the second voice line after the first.
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("5-gram salt and 10-gram yeast into the bowl.mp3"), 1.0f, 3.6f, true);

            UIManager.instance.LockScreen(2.0f);
            // The milk box is the only tool made draggable on entry; the salt and spoon stay
            // disabled until the tool before them finishes.
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(delegate ()
            {
                EnableDragAndCollider(milkBox);
                finger.transform.doJumpFinger(milkBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0f, 2f, 0), 1.4f);

            });


            salt.transform.DOLocalMoveX(2.42f, enterTime);
            sugar1.transform.DOLocalMoveX(0.33f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(0.51f, enterTime);
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // All three tools start non-draggable, so the milk, spoon, salt order is kept by each
            // step enabling the next.
            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(salt);
            DisableDragAndCollider(sugarSpoon);
            times = 0;
            Vector4 vector4;
            // With times at 0, the w component equals the y component, -1.055. Each tick adds
            // 0.070333333, so 30 ticks would give 1.055.
            vector4 = new Vector4(-1.820f, -1.055f, 3.640f, -1.055f + 0.070333333f * times);

            Debug.Log("vec4.w: " + vector4.w);

            // Writes the reset rect into the first material of the milk sprite.
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vector4);
        }
        
        void Update()
        {
        }

        /// <summary>
        /// Tap handler; the milk box only becomes touchable after milkBoxAction has parked it over
        /// the bowl.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "MilkBox":
                    {
                        pouringMilk();

                        // Touch is disabled so a second tap cannot start another pour and another
                        // repeating invoke.
                        DisableTouchAndCollider(go);
                        finger.HideFinger();
                    }
                    break;
            }
        }
        /// <summary>
        /// For the salt, the pour starts as soon as the drag begins, without waiting for release.
        /// For the spoon, this only shows its filled contents.
        /// </summary>
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            string name = spriteDrag.gameObject.name;
            Debug.Log("OnDragEndAction: " + name);
            switch (name)
            {
                case "yeastSpoon":
                    {
                        sugarInSpoon.SetActive(true);
                    }
                    break;
                case "Salt":
                    {
                        saltAction();

                        DisableDragAndCollider(spriteDrag.gameObject);
                        finger.HideFinger();

                    }
                    break;
            }
        }
        /// <summary>
        /// Drag-release handler shared by the milk box, the spoon and the salt.
        /// </summary>
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            string name = spriteDrag.gameObject.name;
            Debug.Log("OnDragEndAction: " + name);
            switch (name)
            {
                case "MilkBox":
                    {
                        milkBoxAction();

                        DisableDragAndCollider(spriteDrag.gameObject);
                        finger.HideFinger();
                    }
                    break;
                case "yeastSpoon":
                    {
                        sugarSpoonAction();

                        DisableDragAndCollider(spriteDrag.gameObject);
                        finger.HideFinger();
                    }
                    break;
                case "Salt":
                    {
                        saltAction();

                        DisableDragAndCollider(spriteDrag.gameObject);
                    }
                    break;
            }
        }

        void milkBoxAction()
        {
            // Parks the box one unit right of and 1.5 units above the milk sprite, then switches
            // it from drag to touch so the next input is a tap.
            milkBox.transform.DOMove(new Vector3(milkInBowl.transform.position.x + 1f, milkInBowl.transform.position.y + 1.5f, 0), 1f).OnComplete(delegate ()
                     {
                         EnableTouchAndCollider(milkBox);
                         finger.transform.doUpdownFinger(milkBox.transform.TransformPoint(Vector3.zero));

                     });
        }
        void DropMilk()
        {
            times++;
            Vector4 vector4;
            vector4 = new Vector4(-1.820f, -1.055f, 3.640f, -1.055f + 0.070333333f * times);

            Debug.Log("vec4.w: " + vector4.w);

            // A zero-duration fade sets alpha at once to times/maxTimes; for example, 15/30 gives
            // 0.5 and 30/30 gives full opacity.
            milkInBowl.GetComponent<SpriteRenderer>().DOFade(times * 1f / maxTimes, 0);

            // Stops the repeating invoke started in pouringMilk once the count is reached.
            if (times >= maxTimes)
            {
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1.0f, 0.0f, true);

            }
        }
        void pouringMilk()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"), 1.0f, 0.0f, true);
            var seq = DOTween.Sequence();
            // Tilts the box 60 degrees over half a second before the milk starts flowing.
            seq.Append(milkBox.transform.DORotate(new Vector3(0, 0, 60), .5f));
            seq.AppendCallback(() =>
            {
                milkInBox.SetActive(true);
                // Runs DropMilk immediately and then about 30 times a second.
                InvokeRepeating("DropMilk", 0f, .0333333f);
            });
            // One second of pouring, about the 30 ticks DropMilk needs.
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                // Snaps the box upright instantly and slides it off to x 10.
                milkBox.transform.DORotate(new Vector3(0, 0, 0), 0f);
                milkBox.transform.DOMoveX(10f, 1f);
                milkInBox.SetActive(false);
                milkInBowl.SetActive(true);

                SetMenuItem(MenuUI.Ingredient.milk_500ml);

                // Once the milk is done, the spoon becomes the next draggable tool.
                EnableDragAndCollider(sugarSpoon);
                finger.transform.doJumpFinger(sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0f, 2f, 0), 1.4f);
            });
        }
        void sugarSpoonAction()
        {
            sugarInSpoon.SetActive(true);

            var seq = DOTween.Sequence();
            // The target x is the in-bowl sprite's x plus half the spoon collider width minus 0.3,
            // and the target y is 3 units above that sprite.
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2f - .3f, sugarInBowl.transform.position.y + 3f, 0), 1f));
            seq.AppendCallback(() =>
            {
                sugarInSpoonAction(sugarSpoon);
            });
        }
        void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3"), 1.0f, 0.0f, true);
            // Slides the spoon contents straight down to half a unit above the in-bowl sprite in
            // 0.5 s at constant speed.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + .5f, 0), .5f)
                .SetEase(Ease.Linear).OnComplete(delegate ()
                {
                    sugarSpoon.SetActive(false);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"), 1.0f, 0.0f, true);

                    ExitScene(sugar1, Direction.Right);
                    sugarInSpoon.SetActive(false);
                    // Swaps the moving contents for the in-bowl sprite, then enables the salt as
                    // the last tool.
                    sugarInBowl.SetActive(true);
                    SetMenuItem(MenuUI.Ingredient.yeast2drops);
                    EnableDragAndCollider(salt);

                });
        }
        void saltAction()
        {
            var seq = DOTween.Sequence();
            seq.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x, saltInBowl.transform.position.y + 3f, 0), 1f));
            // Turning the shaker 180 degrees puts it upside down before the particles start.
            seq.Append(salt.transform.DORotate(new Vector3(0, 0, 180f), 1));
            seq.AppendCallback(() =>
            {
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3"), 1.0f, 0.0f, true);
            });
            // Six horizontal shakes of up to 0.5 units over one second while the particles play.
            seq.Append(salt.transform.DOShakePosition(1f, new Vector3(.5f, 0, 0), 6, 0f, false, false));
            seq.AppendCallback(() =>
            {
                saltInBowl.SetActive(true);
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop();
                // Stops the particles and hides their object as well.
                salt.transform.Find("PourSalt").gameObject.SetActive(false);

            });
            seq.AppendInterval(.5f);
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1.0f, 0.0f, true);

                salt.transform.DORotate(new Vector3(0, 0, 0), 0f);
                salt.transform.DOMoveX(10f, 1f).OnComplete(delegate ()
                {
                    SetMenuItem(MenuUI.Ingredient.salt5g);

                    // Moves on only after the shaker has left the screen and the menu item is set.
                    GoStep("2_1", true, true);
                });
            });
        }
    }
}
