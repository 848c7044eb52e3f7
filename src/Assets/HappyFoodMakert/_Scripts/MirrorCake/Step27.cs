/*
 * Plays a birthday song over a darkened scene and waits for the player to blow into the microphone
 * to put the candles out. After a 15-second delay, Start shows a hint and asks for microphone
 * permission through the plugin manager. On success, a looping microphone clip is recorded into
 * the AudioSource. Update polls Volume each frame until it crosses a threshold. TurnOffCandles
 * then stops recording, calls Step25 on the same GameObject to put out the fires, and fades the
 * dark overlay before showing the next button.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MirrorCake
{
	public class Step27 : StepBaseMirrorCake
	{
		public GameObject dark;
		public GameObject dark2;
		public GameObject hint;
		private string device;
		private AudioSource aud;
		private bool turnOff;
		private bool candlesOffed;
		
		/// <summary>
		/// Takes the largest value among 128 samples that end 11 samples behind the microphone's
		/// write position and scales it by 99. A peak of 0.2 gives 19.8. When not recording it
		/// returns 0.
		/// </summary>
		public float Volume
		{
			get
			{
				if (Microphone.IsRecording(null))
				{
					int sampleWindow = 128;
					float[] data = new float[sampleWindow];
					int micPosition = Microphone.GetPosition(null) - (sampleWindow + 1 + 10); //读取获取Microphone记录的最新数据
					if (micPosition < 0)
					{
						// Near the start of the looping clip the subtraction goes negative, so the
						// read is clamped to the first sample.
						micPosition = 0;
					}

					aud.clip.GetData(data, micPosition); //某一位置（范围内）获取样本数据
					float levelMax = 0;
				
					for (int i = 0; i < sampleWindow; i++)
					{
						float wavePeak = data[i];

						if (levelMax < wavePeak)
						{
							levelMax = wavePeak;
						}
					}

					return levelMax * 99;
				}

				return 0;
			}
		}

		protected override void Start()
		{
			base.Start();
			aud = GetComponent<AudioSource>();
			
			dark.SetActive(true);
			AudioManager.Instance.StopBgMusic();
			AudioManager.Instance.PlaySoundEffect(
				AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
			
			Sequence sequence = DOTween.Sequence();
			// The 15-second wait runs before the hint and the permission request, so blowing
			// cannot count during that time.
			sequence.AppendInterval(15);
			sequence.AppendCallback(()=>
			{
				hint.SetActive(true);
				RequestMicrophone();
			});
		}

		void Update()
		{
			if (!isActiveAndEnabled)
			{
				return;
			}

			// Once turnOff is set, Volume is no longer read, so Update can trigger TurnOffCandles
			// only once.
			if (turnOff)
			{
				return;
			}
			
			// Since Volume is peak × 99, a threshold of 10 means a sample peak above about 0.101.
			if (Volume > 10)
			{
				TurnOffCandles();
			}
		}

		public void TurnOffCandles()
		{
			if (candlesOffed)
			{
				return;
			}
			
			aud.Stop();
			Microphone.End(null);
			Debug.Log("turnOff");
			turnOff = true;
			hint.SetActive(false);
			
			// The timeline is 1 s before dark is swapped for dark2, then 2 s, then a 3 s fade of
			// dark2's Image to transparent, then the next button, about 6 s in all.
			Sequence sequence = DOTween.Sequence();
			sequence.AppendInterval(1);
			sequence.AppendCallback(()=>
			{
				dark.SetActive(false);
				dark2.SetActive(true);
			});
			
			sequence.AppendInterval(2);
			sequence.Append(dark2.transform.GetComponent<Image>().DOFade(0, 3));
			sequence.AppendCallback(()=>
			{
				ShowNextButton();
			});
			
			 AudioManager.Instance.PlayBgMusic(
			  AudioPathManager.Instance.GetBGMusicPath("Happy positive upbeat fun 2.mp3",true), true, true);
			
			// Expects a Step25 component on this same GameObject and uses it to clear the candle
			// flames.
			Step25 step = GetComponent<Step25>();
			step.OffAllCandlesFire();
			
			AudioManager.Instance.PlaySoundEffect(
				AudioPathManager.Instance.GetSoundPath("Blowing candles.mp3"));
		}

		/// <summary>
		/// Stops recording and the birthday song in case the step is destroyed before the candles
		/// are blown out.
		/// </summary>
		private void OnDestroy()
		{
			Microphone.End(null);
			AudioManager.Instance.StopSoundEffect(
				AudioPathManager.Instance.GetSoundPath("birthday song.mp3"));
		}

		public void RequestMicrophone()
		{
			// The handler clears OnPermissionAction after it runs, so one request gets one
			// response.
			Action<bool, string> OnResult = (isOk, code) =>
			{
				if (isOk)
				{
					Step25 step = GetComponent<Step25>();
					aud.clip =
						Microphone.Start(
							null,
							true, 10, 44100);
					aud.Play();
				}
				else
				{
					PluginManager.Instance.internalSDk.popAlertDialog(
						"This app has no access to microphone, please check in settings");
				}

				PluginManager.Instance.OnPermissionAction = null;
			};
			PluginManager.Instance.OnPermissionAction = OnResult;
			PluginManager.Instance.permissiom.requestRuntimePermissions(101, 1 << 8);
		}
		
		private IEnumerator RequestPermission(Action<bool, string> onResult)
		{
			yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
			if (Application.HasUserAuthorization(UserAuthorization.Microphone))
			{
				onResult(true, String.Empty);
			}
			else
			{
				onResult(false, String.Empty);
			}
		}
	}

}
