/*
 * Drives the baking step as a chain of animations and timers. Start remembers the door position,
 * and PutMoldToMachine lowers the mold, closes the door and pops up a panel with two dials. The
 * temperature dial must be turned first, which then unlocks the time dial. Turning the time dial
 * shrinks the panel and calls StartMachine, which runs two clocks side by side: a repeating
 * Progressing call every 0.1 s that winds the time arrow back over totalTime, and a sequence that
 * swaps the batter image four times. When Progressing reaches totalTime, StopMachine opens the
 * door, the mold rises back and the next button leads to step 10.
 */
using DG.Tweening;
using UnityEngine;

namespace MirrorCake
{
    public class Step9 : StepBaseMirrorCake
    {
        public GameObject mold; //模具
        public GameObject machineDoor; //烤箱门
        public GameObject machinePanel; //烤箱面板
        public GameObject machineTimeBtn; //烤箱时间按钮
        public GameObject machineTempBtn; //烤箱温度按钮
        public GameObject machineTime; //箭头
        public GameObject machineTemp; //箭头
        public GameObject mixInMold; //模具里的蛋糕糊
        /// <summary>
        /// Seconds of baking counted so far by Progressing; it grows by 0.1 per call and is not
        /// reset.
        /// </summary>
        private float time;
        /// <summary>
        /// Length of baking in seconds. It sets both the arrow's run and, split into four, the
        /// batter image intervals (16 / 4 = 4 s each).
        /// </summary>
        private float totalTime = 16;
        /// <summary>
        /// The mold's position before it goes into the oven, used to lift it back out.
        /// </summary>
        private Vector3 moldOriPos;
        /// <summary>
        /// The door's world position while open; OpenMachineDoor slides the door back to this x.
        /// </summary>
        private Vector3 machineDoorOpenPos;

        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Now bake your food about 30 minutes.mp3"));
            // Recorded here and again in CloseMachineDoor, both times before the door moves, so it
            // holds the open position.
            machineDoorOpenPos = machineDoor.transform.position;
            // The mold's first move starts after a 1 s interval, so the image urls set below are
            // in place before it moves.
            PutMoldToMachine();
            mold.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_down.png";
            mold.transform.Find("Front").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_up.png";
            mixInMold.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter_0.png";
        }

        // Update is called once per frame
        private void Update()
        {
        }

        // 点击时间
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            // The hint finger is hidden on any tap, before the name is checked.
            FingerScript.HideFinger(finger);
            switch (go.name)
            {
                //烘焙时间
                case "MachineTimeBtn":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    // Only the time dial is disabled here; the temperature dial was already
                    // disabled when it was tapped.
                    DisableTouchAndCollider(machineTimeBtn);
                    //时间指到最大值
                    machineTimeBtn.transform.DORotate(new Vector3(0, 0, -180), 1).OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        // Both arrows are snapped to their dials once the time dial stops at
                        // -180°. This matches the angle Progressing computes at time 0, so the
                        // arrow starts from there.
                        machineTime.transform.rotation =
                            machineTimeBtn.transform.rotation; //箭头和按钮位置一样
                        machineTemp.transform.rotation =
                            machineTempBtn.transform.rotation; //箭头和按钮位置一样

                        // One second after the dial stops, the panel scales to zero over 1 s, and
                        // only then is it hidden and the oven started.
                        var seq = DOTween.Sequence();
                        //间隔1s
                        seq.AppendInterval(1);
                        //面板缩小
                        seq.Append(machinePanel.transform.DOScale(Vector3.zero, 1).OnComplete(() =>
                        {
                            //面板消失
                            machinePanel.SetActive(false);
                            //烤箱开关
                            StartMachine();
                        }));
                    });
                    break;
                //烘焙温度
                case "MachineTempBtn":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"));
                    //温度指到最大值
                    machineTempBtn.transform.DORotate(new Vector3(0, 0, -150), 1).OnComplete(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        string[] voices =
                        {
                            "Wow you are very talented.mp3",
                            "Sweet.mp3",
                        };
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices));
                    });
                    // This runs right after the rotation tween starts, so it copies the dial's
                    // rotation at that moment; the time dial's callback copies it again later.
                    machineTemp.transform.rotation =
                        machineTempBtn.transform.rotation; //箭头和按钮位置一样
                    //点击温度箭头后，不允许再点击时间箭头了
                    DisableTouchAndCollider(machineTempBtn);
                    // This enforces the order temperature before time: the time dial gets touch
                    // only after this tap.
                    EnableTouchAndCollider(machineTimeBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTimeBtn.transform.position);
                    break;
            }
        }

        /// <summary>
        /// 放模具进烤箱
        /// </summary>
        private void PutMoldToMachine()
        {
            // Recorded before any tween so GetMoldFromMachine returns the mold to this height.
            moldOriPos = mold.transform.position;
            //模具自动从上面移到烤箱门里面的下方
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            // OnComplete is chained on the sequence that Append returns, so it fires only after
            // both the 1 s wait and the drop to y 0.58 end.
            seq.Append(mold.transform.DOMoveY(0.58f, enterTime)).OnComplete(() =>
            {
                //关闭烤箱门
                CloseMachineDoor();
                //温度和时间面板尺寸设定为0.5
                machinePanel.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                //时间和温度(machineTimeBtn,machineTempBtn)面板出现
                machinePanel.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"));
                //时间和温度面板尺寸扩大
                machinePanel.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                {
                    // Only the temperature dial is made tappable, once the panel has grown to full
                    // size.
                    EnableTouchAndCollider(machineTempBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTempBtn.transform.position);
                });
            });
        }

        /// <summary>
        /// 将模具移出烤箱
        /// </summary>
        private void GetMoldFromMachine()
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(0.2f);
            // Only y is restored; the mold's x and z stay as they are.
            seq.Append(mold.transform.DOMoveY(moldOriPos.y, 1));
            seq.AppendCallback(() =>
            {
                PlaySmokeParticles(mold.transform);
                // The next button appears only after the mold is back out and the smoke has
                // started.
                ShowNextButton();
            });
        }

        /// <summary>
        /// 关闭烤箱门
        /// </summary>
        private void CloseMachineDoor()
        {
            //先记录开门的位置
            machineDoorOpenPos = machineDoor.transform.position;
            // The door closes along local x to -0.65 but opens along world x, which is why
            // machineDoorOpenPos is kept as a world position.
            machineDoor.transform.DOLocalMoveX(-0.65f, 1);
        }

        /// <summary>
        /// 打开烤箱门
        /// </summary>
        private void OpenMachineDoor()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
            // The mold is lifted out only after the door has fully opened.
            machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1).OnComplete(() => { GetMoldFromMachine(); });
        }

        /// <summary>
        /// 模拟蛋糕糊慢慢发酵的过程
        /// </summary>
        /// <param name="pStep">因为该动画有四个步骤，所以要传进步骤序号</param>
        /// <param name="seq">动画序列</param>
        private void bake(int pStep, Sequence seq)
        {
            // With pStep 1 to 4 this builds batter_1 through batter_4 for the current mold. Each
            // call appends a 4 s wait and then the swap, so the images change at 4, 8, 12 and 16 s
            // after StartMachine.
            string mixNameHead = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter_" + pStep;//持续 16s / 4 = 4s
            string mixNameTail = ".png";
            seq.AppendInterval(totalTime / 4);
            seq.AppendCallback(() =>
            {
                string path = mixNameHead + mixNameTail;
                mixInMold.GetComponent<DynamicAsset>().url = path;
            });
        }

        /// <summary>
        /// 跑时间，自动跑的动画
        /// </summary>
        private void Progressing()
        {
            Debug.Log("Progressing");
            // Each call adds 0.1 to match the InvokeRepeating rate, so time tracks real seconds.
            // The arrow angle is -180 × (16 − time) / 16: time 4 gives -135° and time 16 gives 0°.
            time += 0.1f;
            //箭头有270度，转360f也不会走时间箭头，所以利用值只有180上限，倒着走
            machineTime.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180 * (totalTime - time) / totalTime));
            //时间计时完成
            if (time >= totalTime)
            {
                // StopMachine cancels the repeating call, so this block runs once.
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                StopMachine();
            }
        }

        /// <summary>
        /// 启动烤箱，开启特效跑时间条，开启跑蛋糕糊逐渐发酵的过程
        /// </summary>
        private void StartMachine()
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"), 1f, true);
            machineDoor.transform.Find("Fire").gameObject.SetActive(true);
            // The first Progressing call comes after 1 s and then repeats every 0.1 s until
            // StopMachine cancels it. The batter sequence below starts at once, so its last image
            // swap comes about 1 s before the timer ends.
            InvokeRepeating("Progressing", 1, 0.1f);
            var seq = DOTween.Sequence();
            bake(1, seq);
            bake(2, seq);
            bake(3, seq);
            bake(4, seq);
        }

        /// <summary>
        /// 关闭烤箱，关闭烤箱门
        /// </summary>
        private void StopMachine()
        {
            // Stops the looping sound started in StartMachine by using the same path.
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            machineDoor.transform.Find("Fire").gameObject.SetActive(false);
            CancelInvoke("Progressing");
            OpenMachineDoor();
        }

        protected override void OnNextButtonClick()
        {
            GoStep(10);
        }
    }
}
