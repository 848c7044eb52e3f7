/*
 * Runs the blow-out stage. It darkens the scene and plays the birthday song, and after 15 seconds
 * shows a hint and asks for microphone permission. Once recording, Update reads the level each
 * frame, and a value above 10 calls TurnOffCandles. That stops the microphone, fades the dark
 * overlays, puts out the flames through Step20 and shows Next.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace StrawberryWatermelonCake {
	public class Step22 : StepBaseStrawberryWatermelonCake {
		public GameObject dark;
		public GameObject dark2;
		public GameObject hint;
		string device;
		AudioSource aud;
		bool turnOff;
		bool candlesOffed;

		/// <summary>
		/// Reads 128 samples ending 11 samples before the current write position; the start is
		/// clamped to 0 when that position is below 139. Returns the highest sample × 99, so the
		/// threshold of 10 in Update means a peak above about 0.101; a peak of 0.2 gives 19.8.
		/// Returns 0 while not recording.
		/// </summary>
		public float Volume
		{
			get
			{
				if(Microphone.IsRecording(null))
				{
					int sampleWindow = 128;
					float[] waveData = new float[sampleWindow];
					int micPosition = Microphone.GetPosition(null) - (sampleWindow + 1 + 10); // null means the first microphone
					if (micPosition < 0)
					{
						micPosition = 0;
					}
					aud.clip.GetData(waveData, micPosition); 
					float levelMaxValue = 0;
					for (int i = 0; i < sampleWindow; ++i)
					{
						float wavePeak = waveData[i];
						if (levelMaxValue < wavePeak)
						{
							// Get max value ; 
							levelMaxValue = wavePeak;
						}
					} 
					return levelMaxValue * 99;
				}

				return 0;
			}
		}

		protected override void Start () {			
			base.Start();
			aud = GetComponent<AudioSource>();
			dark.SetActive(true);

			AudioManager.Instance.StopBgMusic();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
			var seq = DOTween.Sequence();
			seq.AppendInterval(15);
			seq.AppendCallback(() => {
				hint.SetActive(true);
				RequestMicrophone();
			});
		}

		private void Update() {
			if(!isActiveAndEnabled)
				return;
			// Once turnOff is set, the microphone is no longer polled, so TurnOffCandles runs from
			// here only once.
			if(turnOff)
				return;
			if(Volume > 10)
			{
				TurnOffCandles();
			}
		}

		/// <summary>
		/// Stops the microphone, then the timeline runs: after 1 second the overlays swap, after 2
		/// more seconds dark2 fades over 3 seconds, and then Next appears. Flames begin going out
		/// right away.
		/// </summary>
		public void TurnOffCandles()
		{
			if(candlesOffed)
				return;
			aud.Stop();
			Microphone.End(null);
			Debug.Log("turnOff");
			turnOff = true;
			hint.SetActive(false);
			var seq = DOTween.Sequence();
			seq.AppendInterval(1);
			seq.AppendCallback(() => {
				dark.SetActive(false);
				dark2.SetActive(true);
			});
			seq.AppendInterval(2);
			seq.Append(dark2.transform.GetComponent<Image>().DOFade(0, 3));
			seq.AppendCallback(() => {
				ShowNextButton();
			});
			AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Happy positive upbeat fun 2.mp3"));
			var step20 = GetComponent<Step20>();
			step20.OffAllCandlesFire();
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Blowing candles.mp3"));
		}

		/// <summary>
		/// Stops the song and the microphone if the object is destroyed before the candles are
		/// blown out.
		/// </summary>
		private void OnDestroy() {
			AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
			Microphone.End(null);
		}

		/// <summary>
		/// The callback is registered before the request and unregisters itself after the first
		/// result. When permission is granted, it records the default device into a looping
		/// 10-second, 44.1 kHz clip and plays it, which gives Volume a clip to read.
		/// </summary>
		public void RequestMicrophone()
		{
			Action<bool, string> action = (isOk, code) =>
			{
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
			};
			PluginManager.Instance.OnPermissionAction = action;
			PluginManager.Instance.permissiom.requestRuntimePermissions(101, 256L);
		}

		/// <summary>
		/// Asks Unity for microphone authorization and passes the result to onResult with an empty
		/// code.
		/// </summary>
		System.Collections.IEnumerator RequestPermission(System.Action<bool, string> onResult)
		{
			yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
			if(Application.HasUserAuthorization(UserAuthorization.Microphone))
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
