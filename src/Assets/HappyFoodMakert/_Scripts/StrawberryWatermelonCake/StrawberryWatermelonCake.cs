/*
 * Module root for the strawberry-watermelon cake, which the step classes find through
 * GetComponentInParent. On Start it plays the background track, enters the module under its id and
 * increments the shared play count.
 */
using UnityEngine;
using DG.Tweening;

namespace StrawberryWatermelonCake
{
    public class StrawberryWatermelonCake : ModuleBase
    {
        public int cakeCounter = 0;
        public string[] mixColorIndex = { "1" };
        public string[] mixColor2Index = { "1" };
        public string[] fruit = { "1" };

        void Start()
        {
            AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Happy positive upbeat fun 2.mp3"));
            ModuleManager.Instance.EnterModule("food1.0_core_strawberrywatermeloncake");

            UIManager.instance.playCount++;
        }

        void Update()
        {
            
        }

        /// <summary>
        /// For a ring name "a" this returns "1candy_ring_cut/6/ring_down/a.png", while RingEatUrl
        /// returns "1candy_ring_cut/6/a.png".
        /// </summary>
        public string RingUrl(string ringName)
        {
            return "1candy_ring_cut/6/ring_down/" + ringName + ".png";
        }
        public string RingEatUrl(string ringName)
        {
            return "1candy_ring_cut/6/" + ringName + ".png";
        }
    }
}
