/*
 * Gives each MirrorCake step a gameInstance reference, taken from the parent MirrorCake component
 * and set again in both Start and OnEnable before the StepBase logic runs.
 */
using UnityEngine;

namespace MirrorCake
{
    /// <summary>
    /// 步骤基类，主要解决初始化问题
    /// </summary>
    public class StepBaseMirrorCake : StepBase
    {
        public MirrorCake gameInstance;

        protected void Init()
        {
            //获取父级components的MirrorCake类
            gameInstance = GetComponentInParent<MirrorCake>();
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
