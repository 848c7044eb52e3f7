/*
 * Runs the blender step: the bowl slides in, and pressing TurnButton starts a timed mixing
 * animation. The click goes through turnOnSpoon1, which swaps in the working blender and builds
 * one DOTween sequence of four 3-second stages. Each stage changes the mixture image and lights
 * one progress star. The sequence then stops the mixing sound, restores the idle blender, moves it
 * off screen, centers and pulses the bowl, and shows the next button, whose handler goes to step
 * 11. The working flag is the only state that guards against a second run while the sequence
 * plays.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StrawberryWatermelonCake
{
    public class Step10 : StepBaseStrawberryWatermelonCake
    {
        public GameObject bowl;
        public GameObject spoon1;
        public GameObject mixtureInBowl;
        public GameObject TurnButton;

        /// <summary>
        /// True from the first TurnButton press until the sequence's finish callback calls
        /// turnOffSpoon1; while it is true, further presses are ignored.
        /// </summary>
        bool working = false;

        protected override void Start()
        {
            base.Start();
            UIManager.instance.LockScreen(2f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Moving glass.mp3"), 1f, 0.0f);
            // The button and finger hint become usable only once the bowl has arrived, so the mix
            // cannot start while the bowl is still moving.
            bowl.transform.DOMove(new Vector3(0.62f, -2.15f, 0), enterTime).OnComplete(() =>
            {
                EnableTouchAndCollider(TurnButton);
                FingerScript.doUpdownFinger(finger.transform, TurnButton.transform.TransformPoint(Vector3.zero));
            });
            // Routes the base class's next-button event to this step's handler.
            _nextButtonClick += nextButtonClick;
        }

        private void Update()
        {

        }

        /// <summary>
        /// Dispatches by object name, so the clickable object must be named exactly "TurnButton".
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "TurnButton":
                    turnOnSpoon1();
                    // The finger is hidden even on repeat presses that turnOnSpoon1 ignores.
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        private void turnOnSpoon1()
        {
            if (working) return;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"), 1f, 0.0f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1f, 0.0f);
            working = true;
            // While the blender runs, the button shows the "off" image; turnOffSpoon1 swaps it
            // back to "on".
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender_btn_off.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(false);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            spoon1.GetComponentInChildren<Animator>().enabled = true;
            mix();
        }

        private void turnOffSpoon1()
        {
            working = false;
            spoon1.GetComponentInChildren<Animator>().enabled = false;
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender_btn_on.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(true);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds one stage to the shared sequence: a 3-second wait, then a callback that captures
        /// its own pStep value, e.g. stage 3 loads "blender_bowl_mix3.png" and shows
        /// "Progress/Star3".
        /// </summary>
        private void mix(int pStep, Sequence seq)
        {
            seq.AppendInterval(3);
            seq.AppendCallback(() =>
            {
                if (pStep == 1)
                {
                    // On the first stage only, every sprite child of the bowl except BowlFront is
                    // hidden, so the single mixture sprite replaces the separate ingredients.
                    for (var i = 0; i < bowl.transform.childCount; i++)
                    {
                        var child = bowl.transform.GetChild(i).gameObject;
                        if (child.GetComponent<SpriteRenderer>() != null && child.name != "BowlFront")
                        {
                            child.GetComponent<SpriteRenderer>().enabled = false;
                        }
                    }
                    mixtureInBowl.SetActive(true);
                    mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                    mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender_bowl_mix" + pStep + ".png";
                    transform.Find("Progress/Star1").gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"), 1f, 0.0f);
                }
                else
                {
                    string beforePath = gameInstance.modulePath + stepPath + "blender_bowl_mix";
                    string afterPath = ".png";
                    string url = beforePath + pStep + afterPath;
                    mixtureInBowl.GetComponent<DynamicAsset>().url = url;

                    transform.Find("Progress/Star" + pStep).gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"), 1f, 0.0f);
                }
            });
        }

        private void mix()
        {
            transform.Find("Progress").gameObject.SetActive(true);
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
            var seq = DOTween.Sequence();
            var pStep = 1;

            // Post-increment passes 1, 2, 3 and 4 in turn, giving 12 seconds of mixing before the
            // finish callback.
            mix(pStep++, seq);
            mix(pStep++, seq);
            mix(pStep++, seq);
            mix(pStep++, seq);

            seq.AppendInterval(0.1f);
            seq.AppendCallback(() =>
            {
                // Stopped by the same path PlayMusic was started with, ending the looping mixing
                // sound.
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"), 1f, 0f);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1f, 0f);
                turnOffSpoon1();
                transform.Find("Progress").gameObject.SetActive(false);
            });

            // After a 0.5-second pause, the Append calls run one after another: the blender moves
            // off (1 s), the bowl moves to the origin (1 s), it grows to 1.5× (0.5 s) and returns
            // to 1× (1 s) before the next button appears.
            seq.AppendInterval(0.5f);
            seq.Append(spoon1.transform.DOMoveX(-10, 1f));
            seq.Append(bowl.transform.DOMove(Vector3.zero, 1));
            seq.Append(bowl.transform.DOScale(1.5f, 0.5f));
            seq.Append(bowl.transform.DOScale(1f, 1));
            seq.AppendCallback(() =>
            {
                ShowNextButton();
            });
        }

        private void nextButtonClick()
        {
            GoStep(11, true, true);
        }
    }
}
