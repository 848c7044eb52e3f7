/*
 * Root module for the rainbow shortcake scene. On start it plays music, enters its module and
 * increments UIManager.playCount, which the selection map reads to decide on its rate popup.
 * cakeCounter indexes the per-layer choices held in the three string arrays, which the steps read.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
namespace RainbowShortcake
{
    public class RainbowShortcake : ModuleBase
    {
        public int cakeCounter = 0;
        public String[] mixColorIndex = { "1" };
        public String[] mixColor2Index = { "1" };
        public String[] fruit = {"1"};

        void Start()
        {
            AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Pop Folk 2.mp3"));
            ModuleManager.Instance.EnterModule("food1.0_core_rainbowshortcake", false);
            UIManager.instance.playCount += 1;
        }

        // Update is called once per frame
        void Update()
        {
        }

        public String RingUrl(String ringName)
        {
            return "1candy_ring_cut/6/ring_down/" + ringName + ".png";
        }

        public String RingEatUrl(String ringName)
        {
            return "1candy_ring_cut/6/" + ringName + ".png";
        }
    }
}
