/*
 * Runs a timed mixing step for the current cake layer. Start slides the bowl into place, points
 * the small-bowl cream image at the chosen colour's first mix frame, and, once the bowl arrives,
 * enables the turn button with a finger hint. Clicking the button switches the spoon to its
 * working animation and builds one DOTween sequence. The sequence runs four three-second stages,
 * each swapping the mixture image and lighting a progress star. It then stops the mixing audio,
 * restores the spoon, moves the spoon off and the bowl to the origin, and shows the next button,
 * which leads to step 15.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step13 : StepBaseRainbowShortcake
    {
        #region public members
        public GameObject bowl;
        public GameObject spoon1;
        public GameObject mixtureInBowl;
        public GameObject TurnButton;
        #endregion


        /// <summary>
        /// Set while the spoon runs so repeated clicks cannot start a second sequence;
        /// turnOffSpoon1 clears it when the four stages are done.
        /// </summary>
        private bool working = false;

        public Step13() { }

        protected override void Start()
        {
            base.Start();

            UIManager.instance.LockScreen(2);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Moving glass.mp3"));
            bowl.transform.DOMove(new Vector3(0.62f, -2.15f, 0), enterTime).OnComplete(() =>
            {
                EnableTouchAndCollider(TurnButton);
                FingerScript.doUpdownFinger(finger.transform, TurnButton.transform.TransformPoint(Vector3.zero));
            });

            GameObject littleBowlCream = bowl.transform.Find("ColorInLittleBowl").gameObject;
            // The image name comes from the colour index stored for the current layer
            // (mixColor2Index[cakeCounter]) and ends in "_mix1.png", the starting frame before any
            // stage runs.
            littleBowlCream.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix_cream/cream" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_mix1.png";

            // Hooks the base class's next-button delegate so ShowNextButton at the end of the
            // sequence leads to nextButtonClick.
            _nextButtonClick += nextButtonClick;
        }



        void Update() { }


        #region Step 13
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "TurnButton":
                    turnOnSpoon1();
                    // The hint is hidden on every TurnButton click, even when turnOnSpoon1 returns
                    // early because a run is already going.
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        private void turnOnSpoon1()
        {
            if ( working ) return;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"));
            working = true;
            // Shows the off-state button image while the spoon works; turnOffSpoon1 puts back the
            // on-state image.
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender_btn_off.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(false);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            // The spoon's Animator is only enabled for the length of the run, so the working
            // animation stops when turnOffSpoon1 disables it again.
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
        /// Appends one stage to the shared sequence: a three-second wait, then a callback that
        /// updates the mixture image and lights star number pStep.
        /// </summary>
        private void mix( int pStep, Sequence seq )
        {
            seq.AppendInterval(3);
            seq.AppendCallback(() =>
            {
                if ( pStep == 1 )
                {
                    // Stage 1 is the hand-over from separate ingredients to the mixed sprite. It
                    // hides every SpriteRenderer child of the bowl except BowlFront, then shows
                    // mixtureInBowl.
                    for ( int i = 0; i < bowl.transform.childCount; i++ )
                    {
                        GameObject go = bowl.transform.GetChild(i).gameObject;
                        if ( go.GetComponent<SpriteRenderer>() != null && go.name != "BowlFront" )
                        {
                            go.GetComponent<SpriteRenderer>().enabled = false;
                        }
                    }
                    mixtureInBowl.SetActive(true);
                    mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                    // Stage 1 loads frame pStep + 1, so it shows "_mix2.png".
                    mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mix_cream/cream" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_mix" + ( pStep + 1 ) + ".png";
                    transform.Find("Progress/Star1").gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                }
                else
                {
                    string mixUrl1 = gameInstance.modulePath + stepPath + "mix_cream/cream" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_mix";
                    string mixUrl2 = ".png";
                    // Later stages load frame pStep itself. Stage 3, for example, builds
                    // "..._mix3.png" and lights Progress/Star3.
                    string mixUrl = mixUrl1 + pStep + mixUrl2;
                    mixtureInBowl.GetComponent<DynamicAsset>().url = mixUrl;
                    transform.Find("Progress/Star" + pStep).gameObject.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                }
            });
        }

        private void mix()
        {
            transform.Find("Progress").gameObject.SetActive(true);

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"), 1, true, false);

            Sequence seq = DOTween.Sequence();
            // The post-increment passes 1, 2, 3 and 4 to the four calls, so the stages end at 3,
            // 6, 9 and 12 seconds.
            int i = 1;
            mix(i++, seq);
            mix(i++, seq);
            mix(i++, seq);
            mix(i++, seq);
            seq.AppendInterval(.1f);
            // Runs at about 12.1 seconds, after the last stage. It ends the looping mixing sound
            // and returns the spoon to its idle look.
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
                turnOffSpoon1();
                transform.Find("Progress").gameObject.SetActive(false);
            });
            seq.AppendInterval(.5f);
            // The exit moves then play one after another: the spoon slides to x = -10 over 1 s,
            // the bowl moves to the origin over 1 s, then scales to 1.5 and back to 1. The next
            // button appears roughly 16.1 s after the click.
            seq.Append(spoon1.transform.DOMoveX(-10, 1));
            seq.Append(bowl.transform.DOMove(Vector3.zero, 1));
            seq.Append(bowl.transform.DOScale(1.5f, .5f));
            seq.Append(bowl.transform.DOScale(1, 1));
            seq.AppendCallback(() =>
            {
                ShowNextButton();
            });
        }

        #endregion

        private void nextButtonClick()
        {
            GoStep(15, true, true);
        }
    }
}
