/*
 * Runs the blender step: the bowl slides in, and tapping the blender button plays a fixed-length
 * mixing sequence. A single DOTween sequence runs four 3-second stages, each swapping the mixture
 * sprite and lighting one progress star. It then stops the mixing sound, switches the blender back
 * off, moves the blender away, and centres and pulses the bowl before showing the next button. The
 * working flag keeps a second tap from starting another sequence while one is running.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace MirrorCake
{
    /// <summary>
    /// 翻蛋器
    /// </summary>
    public class Step12 : StepBaseMirrorCake
    {
        public GameObject bowl;
        public GameObject spoon1;
        public GameObject mixtureInBowl; //搅拌物(需要从大到小切换)
        public GameObject TurnButton; //打蛋器按钮
        /// <summary>
        /// Set from the button tap until turnOffSpoon1 runs near the end of the sequence, about
        /// 12.1 s later.
        /// </summary>
        bool working; 
        protected override void Start()
        {
            base.Start();
            //打蛋器开始按上
            UIManager.instance.LockScreen(2);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Moving glass.mp3"));
            bowl.transform.DOMoveX(0.62f,enterTime).OnComplete(()=> {
                EnableTouchAndCollider(TurnButton);
                FingerScript.doUpdownFinger(this.finger.transform, TurnButton.transform.TransformPoint(Vector3.zero));
            });
            // The next button is handled through the _nextButtonClick delegate, which leads to
            // step 13.
            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update()
        {

        }
        public void OnClickSingle(GameObject go) {
            switch (go.name)
            {
                case "TurnButton":
                    turnOnSpoon1();
                    FingerScript.HideFinger(this.finger);

                    break;
                default:
                    break;
            }
        }

        private void turnOnSpoon1() {
            // Taps made while mixing do nothing; working is cleared only by turnOffSpoon1.
            if (working) return;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
            working = true;
            // The button shows its "off" image while the blender runs, and turnOffSpoon1 puts the
            // "on" image back.
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "blender_btn_off.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(false);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            spoon1.GetComponentInChildren<Animator>().enabled = true;
            //开始搅拌
            mix();
        }

        private void turnOffSpoon1() {
            working = false;
            spoon1.GetComponentInChildren<Animator>().enabled = false;
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "blender_btn_on.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(true);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);
        }


        /// <summary>
        /// Appends one stage to seq: a 3-second wait, then a callback for stage pStep. Stages run
        /// in the order they are appended.
        /// </summary>
        private void mix(int pStep,Sequence seq) {
            seq.AppendInterval(3);
            seq.AppendCallback(()=> {
                //关闭背景
                if(pStep == 1)
                {
                    // On the first stage only, hides every sprite-rendering child of bowl except
                    // "BowlFront" so the mixture sprite replaces them.
                    for(int i = 0; i< bowl.transform.childCount;i++)
                    {
                        GameObject child = bowl.transform.GetChild(i).gameObject;
                        
                        if(child.GetComponent<SpriteRenderer>() != null && child.name != "BowlFront"){
                            child.GetComponent<SpriteRenderer>().enabled = false;
                        }
                    }
                    mixtureInBowl.SetActive(true);
                    // Switched on after the loop, so it still shows if it is itself one of the
                    // hidden bowl children.
                    mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                }
                // Stage pStep loads "blender_bowl_mix" + pStep + ".png" and lights "Progress/Star"
                // + pStep, so stages 1 to 4 need images mix1 to mix4 and stars Star1 to Star4.
                mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + this.stepPath + "blender_bowl_mix" + pStep + ".png";
                //进度条
                transform.Find("Progress/Star" + pStep).gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
            });
        }

        private void mix() {
            
            transform.Find("Progress").gameObject.SetActive(true);
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"),1f,true,false);
            Sequence seq1 = DOTween.Sequence();
            // Post-increment passes 1, 2, 3 and 4 to the four calls, so the stages fire at 3, 6, 9
            // and 12 s.
            int i = 1;
            mix(i++,seq1);
            mix(i++,seq1);
            mix(i++,seq1);
            mix(i++,seq1);
            // The blender stops 0.1 s after the last stage, about 12.1 s in.
            seq1.AppendInterval(0.1f);
            seq1.AppendCallback(()=> {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
                turnOffSpoon1();
                transform.Find("Progress").gameObject.SetActive(false);
            });
            seq1.AppendInterval(0.5f);
            // Finishing moves run one after another: the blender leaves to x = -10, then the bowl
            // moves to the origin and pulses from 1.5 back to 1 before the particles and the next
            // button appear.
            seq1.Append(spoon1.transform.DOMoveX(-10,1));
            seq1.Append(bowl.transform.DOMove(Vector3.zero,1f));
            seq1.Append(bowl.transform.DOScale(1.5f,0.5f));
            seq1.Append(bowl.transform.DOScale(1f,1f));
            seq1.AppendCallback(()=> {
                PlayOKParticles(bowl.transform,new Vector3(0,0,0));
                ShowNextButton();
            });

        }

        private void nextButtonClick() {
            GoStep(13);
        }
    }
}
