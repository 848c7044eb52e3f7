/*
 * Lets the player eat the finished food items one at a time. Only the current TapEat has eating
 * enabled, and only its transform is a capture target of screenCaptureRect. Each onEateDone event
 * advances currentEatIndex. After the last item, the eat-again prompt and next button appear; the
 * eat-again button restores the first two items and starts again from item 0.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake{
	public class StepEatFood : StepBaseUnicornBirthdayCake
	{
		public Transform[] eatItems;//等待吃的食物对象
		private int currentEatIndex;//当前需要吃的食物
		private TapEat nowTapEat;
		public ScreenCaptureRect screenCaptureRect;
		public RectTransform eatAgain;//吃掉所有食物后显示，增加成功提示
		public RectTransform tapEat;

		protected override  void Start ()
		{
			base.Start ();
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Voila cant wait to try.mp3"));
			foreach (var eatItem in eatItems) {
				// Every item reports completion to onEatDone but starts with eating disabled;
				// ResetTapEat then enables item 0 only.
				eatItem.GetComponent<TapEat> ().onEateDone += onEatDone;
				eatItem.GetComponent<TapEat> ().enableEat = false;
			}
			ShowTapEat();
			ResetTapEat();


		}

		private void ResetTapEat(){
			currentEatIndex = 0;
			// On the first call there is no previous item to disable.
			if (nowTapEat == null) {
				nowTapEat = eatItems [0].GetComponent<TapEat> ();
				nowTapEat.enableEat = true;
			} else {
				nowTapEat.enableEat = false;
				nowTapEat = eatItems [0].GetComponent<TapEat> ();
				nowTapEat.enableEat = true;
			}

			screenCaptureRect.ClearAllCaptureTarget ();
			// Transparency percentages are cleared only on a full reset, not between items.
			screenCaptureRect.ClearAllTransparentPercent ();
			screenCaptureRect.AddCaptureTarget (eatItems [currentEatIndex].transform);
		}


		//显示再吃一次提示
		public void ShowEatAgain(){
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Burp.mp3"));
			eatAgain.localScale = Vector3.zero;
			eatAgain.gameObject.SetActive (true);
			eatAgain.DOScale (Vector3.one, 0.5f).SetDelay(0.2f);
		}
		//关闭再吃一次提示
		public  void HideEatAgain(){
			eatAgain.gameObject.SetActive (false);
		}
		//显示点击吃图标的动画
		public void ShowTapEat(){
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Claps.mp3"));
			tapEat.localScale = Vector3.zero;
			tapEat.gameObject.SetActive (true);
			tapEat.DOScale (Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(()=>{
				tapEat.DOScale (Vector3.zero, 0.5f).SetEase(Ease.InBack).SetDelay(1.0f).OnComplete(()=>{
				
					tapEat.gameObject.SetActive (false);
					
				});
			});
		}
		//吃食物结束
		void onEatDone(){
			currentEatIndex ++;
			if (currentEatIndex == eatItems.Length) {
				ShowEatAgain ();
				ShowNextButton ();
			} else {
				NextEatTarget ();
				
			}
			(eatItems [currentEatIndex-1]).GetComponent<TapEat>().ClearPainter();//吃后擦除
		}

		protected override void OnNextButtonClick(){
			StepDone ();
			// Eating is switched off on every item before leaving for the map.
			foreach (var eatItem in eatItems) {
				eatItem.GetComponent<TapEat> ().enableEat = false;
			}
			HideEatAgain ();
			GoMap ();
		}

		//下一个吃的目标
		private void NextEatTarget(){
			nowTapEat.enableEat = false;
			nowTapEat = eatItems [currentEatIndex].GetComponent<TapEat> ();
			nowTapEat.enableEat = true;
			screenCaptureRect.ClearAllCaptureTarget ();
			screenCaptureRect.AddCaptureTarget (eatItems [currentEatIndex].transform);
		}
		//触发再吃一次
		public void OnClickEatAgain(){
			HideEatAgain ();
			// Erasing is switched off while the complete scribble is shown, then back on so the
			// items can be eaten again; only items 0 and 1 are restored, so eatItems needs at
			// least two entries.
			eatItems [0].GetComponent<RenderTexturePainter> ().isErase = false;
			eatItems [1].GetComponent<RenderTexturePainter> ().isErase = false;
			eatItems [0].GetComponent<RenderTexturePainter> ().ShowScribbleComplete ();
			eatItems [1].GetComponent<RenderTexturePainter> ().ShowScribbleComplete ();
			eatItems [0].GetComponent<RenderTexturePainter> ().isErase = true;
			eatItems [1].GetComponent<RenderTexturePainter> ().isErase = true;
			ShowTapEat ();
			ResetTapEat ();

			ShowNextButton ();
		}
	}
}
