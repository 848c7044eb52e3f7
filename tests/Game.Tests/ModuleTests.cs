using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ModuleTests : GameTest
    {
        [Fact]
        public void MirrorCakeStep1IngredientsCircleThenPlayOpensStep2()
        {
            BuildModule<MirrorCake.MirrorCake>();
            Build(@"
Module/Steps/Step1 MirrorCake.Step1 _ingredients=0,1,2 -
Module/Steps/Step1/cake
Module/Steps/Step1/0 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/1 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/2 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/playBtn -
Module/Steps/Step2 -");
            EnterStep("1");
            var step = Find("Module/Steps/Step1");
            Assert.True(Engine.RunUntil(() => step.Find("playBtn").gameObject.activeSelf, 20));
            step.GetComponent<MirrorCake.Step1>().OnPlayBtn();
            Assert.NotNull(ActiveStep("2"));
            Assert.Equal("Step2(Clone)", ActiveStep("2").name);
            Assert.Empty(Engine.errors);
        }
    }
}
