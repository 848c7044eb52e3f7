/*
 * Shared base for this cake's steps that finds the owning StrawberryWatermelonCake among the
 * parents. Init runs in both OnEnable and Start, each time before the StepBase code, so
 * gameInstance is set whichever runs first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StrawberryWatermelonCake
{
    public class StepBaseStrawberryWatermelonCake : StepBase
    {
        public StrawberryWatermelonCake gameInstance;
        protected string soundslideIntout = "Tools slide in and out.mp3";

        public StepBaseStrawberryWatermelonCake()
        {

        }

        protected void Init()
        {
            gameInstance = GetComponentInParent<StrawberryWatermelonCake>();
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
