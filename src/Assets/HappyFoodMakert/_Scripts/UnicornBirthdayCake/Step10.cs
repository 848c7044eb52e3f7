/*
 * Runs the baking step. The mold slides into the machine, the door closes, and a control panel
 * pops up. The player turns the temperature knob and then the time knob, which shrinks the panel
 * away and starts a timed bake. During the bake the mold's contents swap through three baked
 * images while the timer dial turns back toward zero. When the timer runs out the machine stops,
 * the door reopens, the mold rises to its starting height and the next button leads to step 11.
 * The door's open position and the mold's start position are both read before they move, so they
 * can be restored later.
 */
using DG.Tweening;
using UnityEngine;

namespace UnicornBirthdayCake
{
    public class Step10 : StepBaseUnicornBirthdayCake
    {
        public GameObject mold;
        public GameObject machineDoor;
        public GameObject machinePanel;
        public GameObject machineTimeBtn;
        public GameObject machineTempBtn;
        public GameObject machineTime;
        public GameObject machineTemp;
        public GameObject[] mixInMold;

        /// <summary>
        /// Bake length in seconds as counted by Progressing, which adds 0.1 per call. bake also
        /// uses it to space the image swaps at 16 / 4 = 4 seconds apart.
        /// </summary>
        private float totalTime = 16;
        /// <summary>
        /// Elapsed bake time, raised only by Progressing. It drives both the dial angle and the end
        /// of the bake.
        /// </summary>
        private float time = 0;

        /// <summary>
        /// Recorded in PutMoldToMachine before the mold moves down, so GetMoldFromMachine can lift
        /// it back to the same height.
        /// </summary>
        private Vector3 moldOriPos;
        /// <summary>
        /// World position of the door while open. OpenMachineDoor slides the door back to this x.
        /// </summary>
        private Vector3 machineDoorOpenPos;

        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Now bake your food about 30 minutes.mp3"));
            // CloseMachineDoor reads this again just before the door slides shut, so the value
            // used for reopening is the position at closing time.
            machineDoorOpenPos = machineDoor.transform.position;
            PutMoldToMachine();
        }

        void Update()
        {
        }

        /// <summary>
        /// Dispatches on the clicked object's name. Only the temperature knob is enabled when the
        /// panel appears, and its case enables the time knob, so temperature comes first. The time
        /// knob turns -180 over 1 s, then both dial displays copy the knob rotations. After a 1 s
        /// wait the panel shrinks over 1 s, is hidden, and the machine starts.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            FingerScript.HideFinger(finger);
            switch (go.name)
            {
                case "MachineTimeBtn":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    // The time knob is disabled before its tween starts, so the machine-start
                    // chain below is set up from a single click.
                    DisableTouchAndCollider(machineTimeBtn);
                    machineTimeBtn.transform.DORotate(new Vector3(0, 0, -180), 1).OnComplete(delegate {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        // Both dials take the knobs' final rotations here, after the time knob's
                        // tween has finished.
                        machineTime.transform.rotation = machineTimeBtn.transform.rotation;
                        machineTemp.transform.rotation = machineTempBtn.transform.rotation;
                        var seq = DOTween.Sequence();
                        seq.AppendInterval(1);
                        seq.Append(machinePanel.transform.DOScale(Vector3.zero, 1).OnComplete(delegate
                       {
                           machinePanel.SetActive(false);
                           StartMachine();
                       }));

                    });
                    break;
                case "MachineTempBtn":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    machineTempBtn.transform.DORotate(new Vector3(0, 0, -150), 1).OnComplete(delegate {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        string[] voices = { "Wow you are very talented.mp3", "Sweet.mp3" };
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices));
                    });
                    machineTemp.transform.rotation = machineTempBtn.transform.rotation;
                    DisableTouchAndCollider(machineTempBtn);
                    EnableTouchAndCollider(machineTimeBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTimeBtn.transform.position);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// After a 1 s pause the mold drops to y = 0.1 over enterTime. Only when that completes
        /// does the door close and the panel pop up. Only after the panel reaches full size does
        /// the temperature knob become clickable and the finger hint appear.
        /// </summary>
        void PutMoldToMachine()
        {
            moldOriPos = mold.transform.position;
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.Append(mold.transform.DOMoveY(0.1f, enterTime));
            seq.OnComplete(delegate
            {
                CloseMachineDoor();
                // The panel starts at half size, so the scale-to-one tween reads as a pop-up.
                machinePanel.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                machinePanel.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"));
                machinePanel.transform.DOScale(Vector3.one, 0.5f).OnComplete(delegate {
                    EnableTouchAndCollider(machineTempBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTempBtn.transform.position);
                });

            });
        }

        /// <summary>
        /// Called only once the door has fully reopened. It lifts the mold back to its recorded y
        /// over 1 s, then plays smoke and shows the next button.
        /// </summary>
        void GetMoldFromMachine()
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(0.2f);
            seq.Append(mold.transform.DOMoveY(moldOriPos.y, 1));
            seq.AppendCallback(delegate ()
            {
                PlaySmokeParticles(mold.transform, Vector3.zero);
                ShowNextButton();
            });
        }

        void CloseMachineDoor()
        {
            machineDoorOpenPos = machineDoor.transform.position;
            // The door moves in local x to close, but OpenMachineDoor restores it in world x from
            // the saved position.
            machineDoor.transform.DOLocalMoveX(-0.65f, 1);
        }

        void OpenMachineDoor()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
            // The mold is only brought out after the door has finished opening.
            machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1).OnComplete(delegate{
                GetMoldFromMachine();
            });
        }

        /// <summary>
        /// Appends a wait of totalTime/4 to the shared sequence, then a callback that points every
        /// mixInMold DynamicAsset at cake_bake{pStep}.png. StartMachine calls it with 1, 2 and 3 on
        /// one sequence, so the swaps land 4, 8 and 12 seconds after the machine starts.
        /// </summary>
        void bake(int pStep, Sequence seq)
        {
            string mixNameHead = gameInstance.modulePath + stepPath + "cake_bake";
            string mixNameTail = ".png";
            seq.AppendInterval(totalTime / 4);
            seq.AppendCallback(delegate ()
            {
                // For example, pStep 2 yields modulePath + stepPath + "cake_bake2.png".
                string mixImage = mixNameHead + pStep + mixNameTail;
                for (int i = 0; i < mixInMold.Length; i++)
                {
                    mixInMold[i].GetComponent<DynamicAsset>().url = mixImage;
                }

            });
        }

        /// <summary>
        /// Runs every 0.1 s while the machine is on. The dial angle is -180 × (16 - time) / 16:
        /// -180 at the start, matching the knob, -90 at time 8, and 0 at time 16. Reaching
        /// totalTime plays the finish sounds and stops the machine.
        /// </summary>
        void Progressing()
        {
            Debug.Log("Progressing");
            time += 0.1f;
            machineTime.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180 * (totalTime - time) / totalTime));
            if (time >= totalTime)
            {

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                StopMachine();
            }
        }

        void StartMachine()
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            machineDoor.transform.Find("Fire").gameObject.SetActive(true);
            // The first tick comes 1 s after start, so the dial finishes about 17 s in, while the
            // image swaps end at 12 s.
            InvokeRepeating("Progressing", 1, 0.1f);
            var seq = DOTween.Sequence();
            bake(1, seq);
            bake(2, seq);
            bake(3, seq);
        }

        void StopMachine()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            machineDoor.transform.Find("Fire").gameObject.SetActive(false);
            // Cancelling here keeps Progressing from firing again after time has passed totalTime,
            // which would replay the finish sounds and reopen the door again.
            CancelInvoke("Progressing");
            OpenMachineDoor();
        }

        protected override void OnNextButtonClick()
        {
            this.GoStep(11, true, true);
        }
    }


}
