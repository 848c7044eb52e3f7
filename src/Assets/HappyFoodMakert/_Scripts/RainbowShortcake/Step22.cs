/*
 * Runs the candle-blowing moment: it darkens the scene, plays a birthday song, and after 15
 * seconds shows a hint and asks for the microphone. Once recording starts, Update reads the peak
 * of recent samples each frame and blows the candles out when the peak passes a threshold.
 * TurnOffCandles stops recording, puts out Step20's candle flames, restores music and reveals Next
 * after a dark fade.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RainbowShortcake
{
    public class Step22 : StepBaseRainbowShortcake
    {
		public GameObject dark;
		public GameObject dark2;
        public GameObject hint;

        private string device;

		/// <summary>
		/// Peak of 128 samples read from 139 samples behind the recording position, clamped to the
		/// clip start, then scaled by 99. For example, a peak of 0.12 gives 11.88, above Update's
		/// threshold of 10.
		/// </summary>
		public float Volume
		{
			get {
				if (Microphone.IsRecording(null))
				{
					int length = 128;
					float[] waveData = new float[length];
					int micPosition = Microphone.GetPosition(null) - (length + 1 + 10); // null means the first microphone
                    if (micPosition < 0)
						micPosition = 0;

					aud.clip.GetData(waveData, micPosition);

					// Getting a peak on the last 128 samples
					float levelMax = 0;
					for (int i = 0; i < length; i++)
					{
						float wavePeak = waveData[i];
						if (levelMax < wavePeak)
						{
							levelMax = wavePeak;
						}
					}


					return levelMax * 99;
				}
				else
                return 0;
			}

		}

		AudioSource aud;

        protected override void Start()
        {
            base.Start();

            aud = GetComponent<AudioSource>();
            dark.SetActive(true);

			AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));



			var seq = DOTween.Sequence();
            seq.AppendInterval(15);
            seq.AppendCallback(() =>
            {
                hint.SetActive(true);
                RequestMicrophone();
            });

            
        }

        /// <summary>
        /// turnOff stops Update from polling again once the candles are out.
        /// </summary>
        private bool turnOff;
        private bool candlesOffed;

        private void Update()
        {
            if (!this.isActiveAndEnabled)
                return;
            
            if (turnOff)
                return;

            if (Volume > 10)
            {
				TurnOffCandles();
            }
        }

        public void TurnOffCandles()
        {
            if (candlesOffed) return;
            aud.Stop();
            Microphone.End(null);
            Debug.Log("turnOff");
                
			turnOff = true;

            hint.SetActive(false);
			// Timeline: after 1 second dark swaps to dark2, then after 2 more seconds dark2 fades
			// over 3 seconds. Next appears 6 seconds after the blow.
			var seq = DOTween.Sequence();
			seq.AppendInterval(1);
			seq.AppendCallback(() =>
			{
				dark.SetActive(false);
				dark2.SetActive(true);
			});
			seq.AppendInterval(2);
			seq.Append(dark2.transform.GetComponent<Image>().DOFade(0, 3));
			seq.AppendCallback(() =>
			{
				ShowNextButton();
			});

			AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Pop Folk 2.mp3"), true);
			Step20 step20 = GetComponent<Step20>();
			step20.OffAllCandlesFire();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Blowing candles.mp3"));
		}

        void OnDestroy()
        {
            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
            Microphone.End(null);
        }

		public void RequestMicrophone()
		{
            System.Action<bool, string> callBack = delegate (bool isOk, string code)
            {
                if (isOk)
                {
                    Step20 step20 = GetComponent<Step20>();
                    // Records the default microphone into a looping 10 second clip at 44100 Hz and
                    // plays it through this object's AudioSource, which is the clip Volume reads.
                    aud.clip = Microphone.Start(null, true, 10, 44100);
                    aud.Play();
                }
                else
                {
                    PluginManager.Instance.internalSDk.popAlertDialog("This app has no access to microphone, please check in settings");
                }

                // The callback unregisters itself after its first result.
                PluginManager.Instance.OnPermissionAction = null;
            };
            PluginManager.Instance.OnPermissionAction = callBack;

            PluginManager.Instance.permissiom.requestRuntimePermissions(101, 0x00000100);
        }

        /// <summary>
        /// Asks Unity for microphone authorization and reports the outcome as true or false, with
        /// an empty code either way.
        /// </summary>
        private IEnumerator RequestPermission(System.Action<bool, string> onResult)
        {
			yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
			if (Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
                onResult(true, string.Empty);
            }
            else
            {
                onResult(false, string.Empty);
            }
        }
    }
}
