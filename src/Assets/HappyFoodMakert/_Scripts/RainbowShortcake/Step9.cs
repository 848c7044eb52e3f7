/*
 * Drives the baking step. The mold is lowered into the oven, the door closes, and a panel grows in
 * with two knobs. Temperature must be turned before time, because each knob's handler enables the
 * next collider. Turning the time knob copies both knob angles onto the dials, shrinks the panel
 * away and starts the oven. The oven runs a repeating tick and a parallel DOTween schedule, both
 * sized from totalTime. When the tick reaches totalTime, the oven stops, the door reopens and the
 * mold rises back out before the next button shows.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step9 : StepBaseRainbowShortcake
    {

        public GameObject mold;
        public GameObject machineDoor;
        public GameObject machinePanel;
        public GameObject machineTimeBtn;
        public GameObject machineTempBtn;
        public GameObject machineTime;
        public GameObject machineTemp;
        public GameObject mixInMold;
        /// <summary>
        /// Elapsed bake time in seconds. It is advanced by 0.1 on each Progressing tick and
        /// compared with totalTime, which also spaces the four bake swaps.
        /// </summary>
        float time = 0;
        float totalTime = 16;
        Vector3 moldOriPos;
        /// <summary>
        /// The door's open position. OpenMachineDoor slides back to its x coordinate.
        /// </summary>
        Vector3 machineDoorOpenPos;
 
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("bake your food about 30 minutes.mp3"));
            // This is recorded here and again in CloseMachineDoor, just before the door moves.
            machineDoorOpenPos = machineDoor.transform.position;
            PutMoldToMachine();
            var mixNameHead = gameInstance.modulePath + stepPath + "mod/mod_batter" + gameInstance.mixColorIndex[gameInstance.cakeCounter];
            var mixNameTail = ".png";
            var mixName = mixNameHead + mixNameTail;
            mixInMold.GetComponent<DynamicAsset>().url = mixName;
        }

        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            // The finger hint is hidden on any tap, before the button name is checked.
            FingerScript.HideFinger(finger);
            switch (go.name)
            {
                // This collider is only enabled by the temperature branch, so time is always set
                // second. The sequence is: a 1 s knob turn, copying both angles to the dials, a 1
                // s pause, then a 1 s panel shrink ending in StartMachine.
                case ("MachineTimeBtn"):
                    this.DisableTouchAndCollider(machineTimeBtn);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));
                    machineTimeBtn.transform.DORotate(new Vector3(0, 0, -180), 1).OnComplete(()=>{
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        machineTime.transform.rotation = machineTimeBtn.transform.rotation;
                        machineTemp.transform.rotation = machineTempBtn.transform.rotation;
                        var s = DOTween.Sequence();
                        s.AppendInterval(1);
                        s.Append(machinePanel.transform.DOScale(Vector3.zero, 1).OnComplete(()=>{
                            machinePanel.SetActive(false);

                            StartMachine();
                        }));
                    });
                    break;
                case ("MachineTempBtn"):
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    machineTempBtn.transform.DORotate(new Vector3(0, 0, -150), 1).OnComplete(()=>{
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(new string[] { "Wow! You are so talented.mp3", "Sweet.mp3" }));
                    });
                    // This copies the knob angle at tap time, before its tween has moved it. The
                    // time branch later copies the final temperature angle onto the dial.
                    machineTemp.transform.rotation = machineTempBtn.transform.rotation;
                    this.DisableTouchAndCollider(machineTempBtn);
                    this.EnableTouchAndCollider(machineTimeBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTimeBtn.transform.position);
                    break;
                default:
                    break;
            }
        }

        void PutMoldToMachine()
        {
            moldOriPos = mold.transform.position;
            var s = DOTween.Sequence();
            s.AppendInterval(1);
            // Append returns the sequence, so this OnComplete belongs to the whole sequence. It
            // fires after the 1 s delay plus the enterTime move.
            s.Append(mold.transform.DOMoveY(0.58f, enterTime)).OnComplete(()=>{
                CloseMachineDoor();
                // The panel restarts at half scale and grows to full size in 0.5 s. The
                // temperature knob becomes tappable only when it finishes.
                machinePanel.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                machinePanel.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"));
                machinePanel.transform.DOScale(Vector3.one, 0.5f).OnComplete(()=>{
                    EnableTouchAndCollider(machineTempBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTempBtn.transform.position);
                });
            });
        }

        void GetMoldFromMachine()
        {
            var s = DOTween.Sequence();
            s.AppendInterval(0.2f);
            // The mold returns to the y it had before PutMoldToMachine over 1 s, after a 0.2 s
            // pause.
            s.Append(mold.transform.DOMoveY(moldOriPos.y, 1));
            s.AppendCallback(()=>{
                PlaySmokeParticles(mold.transform, Vector3.zero);
                ShowNextButton();
            });
        }

        void CloseMachineDoor()
        {
            // The position is re-read right before closing, so the later OpenMachineDoor returns
            // the door to exactly where it was.
            machineDoorOpenPos = machineDoor.transform.position;
            machineDoor.transform.DOLocalMoveX(-0.65f, 1);
        }

        void OpenMachineDoor(){
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
            machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1).OnComplete(()=>{
                GetMoldFromMachine();
            });
        }

        /// <summary>
        /// Each call appends totalTime/4 = 4 s and then sets the mold sprite to this step's "cake"
        /// image for the current color. Four calls place the swaps at 4, 8, 12 and 16 s after
        /// StartMachine.
        /// </summary>
        void bake(int pStep, Sequence seq)
        {
            var mixNameHead = gameInstance.modulePath + stepPath + "cake" + gameInstance.mixColorIndex[gameInstance.cakeCounter];
            var mixNameTail = ".png";
            seq.AppendInterval(totalTime / 4);
            seq.AppendCallback(()=>{
                var mixName = mixNameHead + mixNameTail;
                mixInMold.GetComponent<DynamicAsset>().url = mixName;
            });
        }

        void Progressing()
        {
            Debug.Log("Progressing");
            // The dial angle is -180 * (remaining / total). It starts near -180, is -90 at time 8,
            // and reaches 0 when time hits 16, after about 160 ticks that began 1 s after
            // StartMachine.
            time += 0.1f;
            machineTime.transform.rotation = Quaternion.Euler(
                new Vector3(0, 0, -180 * (totalTime - time) / totalTime));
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
            // The repeating call is bound by the method's name as a string. CancelInvoke in
            // StopMachine uses the same name, so renaming Progressing breaks both without a
            // compile error.
            InvokeRepeating("Progressing", 1, 0.1f);
            var s = DOTween.Sequence();
            bake(1, s);
            bake(2, s);
            bake(3, s);
            bake(4, s);
        }

        void StopMachine()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            machineDoor.transform.Find("Fire").gameObject.SetActive(false);
            // Ticks are cancelled before the door opens, so Progressing cannot call StopMachine a
            // second time.
            CancelInvoke("Progressing");
            OpenMachineDoor();
        }

        protected override void OnNextButtonClick()
        {
            GoStep(10, true, true);
        }
    }

}
