/*
 * Gives each step a gameInstance looked up from the parent RainbowShortcake component. It is
 * resolved in OnEnable and again in Start, before the base hooks run.
 */
using UnityEngine;

namespace RainbowShortcake
{
    public class StepBaseRainbowShortcake : StepBase
    {

        public RainbowShortcake gameInstance;
        protected void Init()
        {
            gameInstance = GetComponentInParent<RainbowShortcake>();
        }

        protected override void Start()
        {
            Init();
            base.Start();
        }

        protected override void OnEnable()
        {
            Init();
            base.OnEnable();
        }
    }
}
