/*
 * Runs the step that pours the two coloured mixtures onto the cake, one cup at a time. Start
 * builds every image path from the current cake's mold and both saved colour indices. It then
 * enables dragging on the first cup only. Dropping a cup snaps it above the bowl and turns on
 * tapping for that cup. A tap runs SugarBoxAction, which tilts the cup, shows the falling stream
 * and fades in the jam layer. After the first cup, that sequence hands control to the second cup;
 * after the second, it shows the Next button.
 */
using DG.Tweening;
using UnityEngine;

namespace MirrorCake
{
    public class Step22 : StepBaseMirrorCake
    {
        public GameObject[] sugarInCake;
        public GameObject bowl;
        public GameObject butterInBowl;
        public GameObject[] cup;
        public GameObject[] fall;
        public GameObject creamInCake;

        /// <summary>
        /// Number of pours started: 0, then 1 after the Cup1 tap, then 2 after Cup2. Minus one, it
        /// indexes sugarInCake and fall. Unchanged, it indexes the cup just dropped.
        /// </summary>
        int dropNumber;
        #region Unity events
        protected override void Start()
        {
            base.Start();

            this.butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "10/" + gameInstance.mold[gameInstance.cakeCounter] + ".png";
            creamInCake.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "13/" + gameInstance.mold[gameInstance.cakeCounter] + "cream_1.png";
            // stepPath is switched to the earlier step's folder only long enough to load the
            // finished cup mixtures, then set to this step's folder. The order of these
            // assignments matters.
            this.stepPath = "18_21/";

            this.cup[0].transform.Find("Mixture").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_4.png";
            this.cup[1].transform.Find("Mixture").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "cup_mix/mix" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_4.png";
            this.stepPath = "22_23/";


            fall[0].GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "fall_jam/fall_jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_1.png";
            fall[1].GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "fall_jam/fall_jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_1.png";
            // Fills two animation frames per stream, _1 and _2, for each colour.
            for (int i = 0; i < 2; i++)
            {
                fall[0].GetComponent<TextureSwitch>().path[i] = gameInstance.modulePath + this.stepPath + "fall_jam/fall_jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_" + (i + 1) + ".png";
                fall[1].GetComponent<TextureSwitch>().path[i] = gameInstance.modulePath + this.stepPath + "fall_jam/fall_jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_" + (i + 1) + ".png";
            }

            // Fills three animation frames, _1 to _3, for the first jam layer, built from mold and
            // first colour.
            for (int j = 0; j < 3; j++)
            {
                sugarInCake[0].GetComponent<TextureSwitch>().path[j] = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_" + (j + 1) + ".png";
            }

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));

            sugarInCake[0].GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_1.png";
            sugarInCake[1].GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_1.png";

            AddDragActions(cup[0]);
            AddDragActions(cup[1]);

            EnableDragAndCollider(cup[0]);
            FingerScript.doMoveFinger(finger.transform, cup[0].transform.position, bowl.transform.position + new Vector3(0, 1, 0), 1.4f);
        }
        void Update()
        {

        }
        #endregion
        #region Methods
        /// <summary>
        /// Only objects named Cup1 or Cup2 start a pour. The screen stays locked until the pour
        /// sequence's final callback.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("OnClickSingle: " + go.name);

            FingerScript.HideFinger(finger);
            DisableTouchAndCollider(go);
            switch (go.name)
            {
                case "Cup1":
                case "Cup2":
                    ++dropNumber;
                    SugarBoxAction(go);
                    UIManager.instance.LockScreen(-1f);
                    break;
            }
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            FingerScript.HideFinger(finger);
        }

        /// <summary>
        /// Wherever the cup is released, it moves to 1.5 above the bowl. dropNumber has not yet
        /// been incremented, so it is 0 for the first cup and 1 for the second, and taps are
        /// enabled on the cup just placed.
        /// </summary>
        protected override void OnEndDragAction(SpriteDrag drag)
        {
            drag.gameObject.transform.DOMove(bowl.transform.position + new Vector3(0, 1.5f, 0), 1).OnComplete(() =>
                {
                    DisableDragAndCollider(drag.gameObject);
                    EnableTouchAndCollider(cup[dropNumber]);
                    FingerScript.doUpdownFinger(finger.transform, cup[dropNumber].transform.position);
                }
            );
        }

        /// <summary>
        /// Timeline: tilt 0.5 s, then the stream and pouring sound start. After 0.5 s more (t = 1.0
        /// s), a separate 4 s fade-in of the jam begins, ending at 5.0 s. The sequence waits 4.5 s,
        /// so the stream hides at 5.5 s. The cup then tilts back by 6.0 s and leaves.
        /// </summary>
        private void SugarBoxAction(GameObject go)
        {
            // The layer is made fully transparent before its renderer is enabled, so it can fade
            // in from nothing.
            sugarInCake[dropNumber - 1].GetComponent<SpriteRenderer>().DOFade(0, 0);
            Sequence seq = DOTween.Sequence();
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(() =>
                {
                    go.transform.DOMove(new Vector3(1.16f, -0.79f, 0), 0.5f);
                }).OnComplete(() =>
                {
                    sugarInCake[dropNumber - 1].GetComponent<SpriteRenderer>().enabled = true;
                    fall[dropNumber - 1].SetActive(true);
                    AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"), 1);
                }));

            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                // The fade runs outside the sequence. The jam's frame animation starts when the
                // fade ends, if the layer has a TextureSwitch.
                sugarInCake[dropNumber - 1].GetComponent<SpriteRenderer>().DOFade(1, 4).OnComplete(() =>
                    {
                        TextureSwitch ts = sugarInCake[dropNumber - 1].GetComponent<TextureSwitch>();
                        if (ts != null)
                        {
                            ts.Play();
                        }
                    }
                );
            });
            seq.AppendInterval(4);
            seq.AppendCallback(() =>
                {
                }
            );
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
                {
                    fall[dropNumber - 1].SetActive(false);
                }
            );

            seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));

            seq.AppendCallback(() =>
                {
                    go.transform.rotation = Quaternion.Euler(Vector3.zero);
                    ExitScene(go, Direction.Right);

                    AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                    // dropNumber above 1 means both cups have poured; otherwise the second cup is
                    // made draggable and hinted.
                    if (dropNumber > 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
                        ShowNextButton();
                    }else{
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                        EnableDragAndCollider(cup[1]);
                        FingerScript.doMoveFinger(finger.transform, cup[1].transform.position, bowl.transform.position + new Vector3(0, 1, 0), 1.4f);
                    }
                    UIManager.instance.UnlockScreen();
                }
            );
        }


        protected override void OnNextButtonClick()
        {
            this.GoStep(23);
        }

        #endregion
    }
}
