/*
 * Acts as the root object of the cake module. On Start it plays background music, registers module
 * entry with ModuleManager and increments the UI play count. Step scripts reach it through
 * gameInstance for shared fields such as modulePath and cakeCounter.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake
{
	public class UnicornBirthdayCake : ModuleBase
	{
		public int cakeCounter;
		public string[] mixColorIndex = new string[]{"1"};
		public string[] mixColor2Index = new string[]{"1"};
		public string[] fruit = new string[]{"1"};


		void Start() {
			AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath ("Pop Folk 2.mp3"));
			ModuleManager.Instance.EnterModule ("food1.0_core_unicornbirthdaycake");
			UIManager.instance.playCount++;
		}


		void Update() {
		}

		public string RingUrl(string ringName){
			return "1candy_ring_cut/6/ring_down/"+ringName+".png";
		}

		public string RingEatUrl(string ringName){
			return "1candy_ring_cut/6/"+ringName+".png";
		}
	}
}
