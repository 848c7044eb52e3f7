/*
 * Runs the blow-out stage. Start darkens the scene, stops the background music and plays the
 * birthday song, then after 15 seconds shows a hint and asks for microphone permission. Once
 * permission is granted, the microphone records into a looping clip on the AudioSource, and Update
 * polls Volume every frame. The first reading above 10 calls TurnOffCandles, which stops
 * recording, fades out the dark overlays, restores background music and has Step16 put out every
 * flame.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UnicornBirthdayCake
{
    public class Step18 : StepBaseUnicornBirthdayCake
    {
        public GameObject dark;
        public GameObject dark2;
        public GameObject hint;
        /// <summary>
        /// Reads 128 samples starting 139 samples behind the microphone's write position, clamped
        /// to 0 early in a recording. The largest positive sample is scaled by 99, so a peak of
        /// 0.15 gives 14.85, above the threshold of 10 in Update. Returns 0 while nothing is
        /// recording.
        /// </summary>
        public float Volume
        {
            get
            {
                if (Microphone.IsRecording(null))
                {
                    int _sampleWindow = 128;
                    float[] _waveData = new float[_sampleWindow];

                    //获取数据
                    int micPosition = Microphone.GetPosition(null) - (_sampleWindow + 1 + 10); // null means the first microphone
                    if (micPosition <= 0)
                    {
                        micPosition = 0;
                    }
                    aud.clip.GetData(_waveData, micPosition);
                    // Compute loudness  计算最大分贝
                    float maxLevel = 0;
                    for (int i = 0; i < _sampleWindow; i++)
                    {
                        float wavePeak = _waveData[i];
                        if (maxLevel < wavePeak)
                        {
                            maxLevel = wavePeak;
                        }
                    }
                    return maxLevel * 99;
                }
                else
                {
                    return 0;
                }

            }
        }




        string device;
        AudioSource aud;


        /// <summary>
        /// turnOff stops Update from polling. candlesOffed makes TurnOffCandles run its body only
        /// once, even if it is called from elsewhere.
        /// </summary>
        private bool turnOff;
        private bool candlesOffed;

        protected override void Start()
        {
            base.Start();

            aud = GetComponent<AudioSource>();


            dark.SetActive(true);
            //开始之前清掉所有声音，唱生日歌
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(15);
            seq.AppendCallback(() =>
            {
                hint.SetActive(true);
                RequestMicrophone();
            });
        }


        void Update()
        {
            if (!this.isActiveAndEnabled)
                return;
            if (turnOff == true)
                return;
            if (this.Volume>10)
            {
                TurnOffCandles();
            }
        }

        /// <summary>
        /// The overlay sequence waits 1 second, swaps dark for dark2, waits 2 seconds, fades dark2
        /// over 3 seconds and then shows the next button, about 6 seconds in all.
        /// </summary>
        public void TurnOffCandles()
        {
            if (candlesOffed)
                return;
            candlesOffed = true;

            aud.Stop();
            Microphone.End(null);

            Debug.Log("turnOff");
            turnOff = true;
            hint.SetActive(false);
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(()=> {
                dark.SetActive(false);
                dark2.SetActive(true);
            });
            seq.AppendInterval(2);
            seq.Append(dark2.transform.GetComponent< Image>().DOFade(0, 3f));


            seq.AppendCallback(()=>{
                //ui提示点击下一步骤
                ShowNextButton();
            });

            AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Pop Folk 2.mp3"));

            Step16 step16 = GetComponent<Step16>();
            step16.OffAllCandlesFire();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Blowing candles.mp3"));
        }

        /// <summary>
        /// Stops the song and the microphone if the component is destroyed before or during
        /// recording.
        /// </summary>
        private void OnDestroy() {
            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
            Microphone.End(null);
        }

        /// <summary>
        /// On a granted permission, starts a looping 10-second, 44100 Hz recording into the
        /// AudioSource clip and plays it; otherwise it shows an alert. The callback clears itself
        /// from PluginManager, so it handles a single result.
        /// </summary>
        public void RequestMicrophone()
        {
            var callback = new Action<bool, string>((bool isOk, string code) => {
                if (isOk)
                {
                    aud.clip = Microphone.Start(null, true, 10, 44100);
                    aud.Play();
                }
                else
                {
                    PluginManager.Instance.internalSDk.popAlertDialog("This app has no access to microphone, please check in settings");
                }

                PluginManager.Instance.OnPermissionAction = null;
            });
            PluginManager.Instance.OnPermissionAction = callback;
            PluginManager.Instance.permissiom.requestRuntimePermissions(101, 256L);
        }
        /// <summary>
        /// Asks for microphone access through Unity's authorization API and reports the outcome to
        /// onResult, always with an empty code.
        /// </summary>
        IEnumerator RequestPermission(Action<bool,string> onResult) {
            yield return (Application.RequestUserAuthorization(UserAuthorization.Microphone));
            if (Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
                onResult(true,string.Empty);
            }
            else
            {
                onResult(false, string.Empty);
            }
        }
    }
}
