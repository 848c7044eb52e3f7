/*
 * Runs the stirring step for the second coloured mixture. Start sets the bowl images from the
 * colour saved for the current cake, slides the spoon in and enables dragging it.
 * OnManualSpoonBegin and OnManualSpoonEnd start and stop a repeating mix() call every deltaTime
 * seconds. mix() gives the bowl a jiggle by mirroring its sprites and adds up stirring time across
 * separate drags. After each four seconds of total stirring it advances one stage. The fourth
 * stage swaps in the finished mixture, shows the Next button and stops the mixing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Events;
using DragAction = SpriteDrag.DragAction;


namespace MirrorCake
{
    public class Step21_1 : StepBaseMirrorCake
    {
        public GameObject bowl;

        public GameObject spoon2;

        public GameObject mixtureInBowl;

        /// <summary>
        /// Target of the finger hint: 0.7 to the right of the bowl and 1.75 above it.
        /// </summary>
        private Vector3 spoonToPos;
        /// <summary>
        /// Total stirring time in seconds. It is never reset, so releasing and grabbing the spoon
        /// again resumes progress instead of restarting it.
        /// </summary>
        float time = 0;
        float deltaTime = 0.1f;
        /// <summary>
        /// The next stage mix() may run (1 to 4). Each stage body runs once and then bumps it; 5
        /// means finished.
        /// </summary>
        int nextStep = 1;

        #region Unity events
        protected override void Start()
        {
            base.Start();

            bowl.transform.Find("ColorInLittleBowl").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_1.png";
            bowl.transform.Find("ColorInLittleBowl2").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_1.png";

            spoonToPos = new Vector3(bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1 + 0.75f, 0);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

            // Input is locked while the spoon slides in; the finger hint and dragging start only
            // after the slide completes.
            UIManager.instance.LockScreen(2);
            spoon2.transform.DOLocalMoveX(2, enterTime).OnComplete(() =>
            {
                FingerScript.doJumpFinger(finger.transform, spoon2.transform.position, spoonToPos, 1.4f);
                EnableDragAndCollider(spoon2);
            });
            this.spoon2.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEndAction;
            this.spoon2.GetComponent<SpriteDrag>().OnDragAction += this.OnDragAction;
            this.spoon2.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBeginAction;

        }
        void Update()
        {

        }
        #endregion
        #region Methods
        public void OnManualSpoonBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "stick0.png";

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"), 1);

            // Calls mix immediately and then every 0.1 s until OnManualSpoonEnd or the final stage
            // cancels it.
            InvokeRepeating("mix", 0, deltaTime);
        }

        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");
            spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "stick1.png";
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
            CancelInvoke("mix");
        }

        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            // Shows the stars panel on the first drag; the final stage hides it again.
            this.transform.Find("Progress").gameObject.SetActive(true);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    break;

                case "Spoon2":
                    break;
            }
        }


        protected override void OnDragAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    break;

                case "Spoon2":
                    break;
            }

        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    break;

                case "Spoon2":
                    break;
            }
        }

        /// <summary>
        /// Sign of the x scale used to mirror the bowl sprites; it flips on every tick.
        /// </summary>
        int xSign = 1;
        void mix()
        {
            xSign = -xSign;
            time += deltaTime;
            Debug.Log("mix time: " + time);

            // Mirrors the sprites on ticks where the tick count is a multiple of three. Because
            // xSign flips each tick and three is odd, successive mirrors alternate. Starting from
            // 1, tick 3 sets -1, tick 6 sets 1 and tick 9 sets -1. The result is a wobble about
            // every 0.3 s.
            if ((int)(time / deltaTime) % 3 == 0)
            {
                mixtureInBowl.transform.localScale = new Vector3(xSign, 1, 1);
                for (int i = 0; i < bowl.transform.childCount; i++)
                {
                    var go = bowl.transform.GetChild(i).gameObject;
                    if (go.GetComponent<SpriteRenderer>() != null)
                    {
                        go.transform.localScale = new Vector3(xSign, 1, 1);
                    }
                }
            }

            // Stage number is whole four-second blocks of stirring: 4.0 to 7.9 s gives 1, 8 to
            // 11.9 s gives 2, and so on. The nextStep checks make each stage fire once even though
            // mix runs many times per stage.
            switch ((int)(time / 4))
            {
                case 1:

                    if (nextStep == 1)
                    {
                        nextStep = 2;
                        // Hides every sprite under the bowl, including both small colour bowls, so
                        // only the blended mixture shows.
                        for (int i = 0; i < bowl.transform.childCount; i++)
                        {
                            var go = bowl.transform.GetChild(i).gameObject;
                            if (go.GetComponent<SpriteRenderer>() != null)
                            {
                                go.GetComponent<SpriteRenderer>().enabled = false;
                            }
                        }

                        mixtureInBowl.SetActive(true);
                        // The renderer is switched on explicitly after the loop, so the mixture
                        // still shows if it is one of the bowl children just hidden.
                        mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;

                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_2.png";

                        this.transform.Find("Progress/Star1").gameObject.SetActive(true);

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                    }
                    break;
                case 2:
                    if (nextStep == 2)
                    {
                        nextStep = 3;
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_3.png";
                        this.transform.Find("Progress/Star2").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its even.mp3"));
                    }
                    break;

                case 3:
                    if (nextStep == 3)
                    {
                        nextStep = 4;
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_3.png";
                        this.transform.Find("Progress/Star3").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                    }
                    break;

                // Reached after 16 s of total stirring.
                case 4:
                    if (nextStep == 4)
                    {
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_4.png";
                        this.transform.Find("Progress/Star4").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));

                        //完成
                        ShowNextButton();

                        // The progress panel is hidden after a short delay, so the fourth star
                        // gets shown first.
                        ScheduleManager.Schedule(() =>
                        {
                            this.transform.Find("Progress").gameObject.SetActive(false);
                        }, 0.1f);

                        DisableDragAndCollider(spoon2);
                        ExitScene(spoon2, Direction.Right);

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
                        AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));

                        // Cancels the repeat here as well, so stirring ends even if the player is
                        // still holding the spoon. Setting nextStep to 5 keeps any later tick from
                        // doing anything.
                        CancelInvoke("mix");
                        nextStep = 5;
                    }
                    break;
            }
        }

        protected override void OnNextButtonClick()
        {
            GoStep(22);
        }

        /// <summary>
        /// Enables the spoon's EllipseLinearAction, stops it after 17 s, stops the mixing sound and
        /// moves the spoon 8 units right. It also calls mix once.
        /// </summary>
        private void spooning2()
        {
            spoon2.GetComponent<EllipseLinearAction>().enabled = true;
            Sequence seq = DOTween.Sequence();
            //搅拌17秒
            seq.AppendInterval(17);
            seq.AppendCallback(() =>
            {
                spoon2.GetComponent<EllipseLinearAction>().enabled = false;
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));

                //移开勺子
                spoon2.GetComponent<DynamicAsset>().url = "pie/1-4/blende2.png";
                spoon2.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 1);
            });
            mix();
        }
        #endregion
    }
}
