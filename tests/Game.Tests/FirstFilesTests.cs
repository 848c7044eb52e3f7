using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FirstFilesTests : GameTest
    {
        [Fact]
        public void ExitBoxScalesInThenOutAndQuits()
        {
            // The box is built inactive, so Show has to activate it; bg is filled by auto-wiring
            // from the child of that name.
            var box = Build("ExitBox ExitBox -\nExitBox/bg").GetComponent<ExitBox>();
            box.Show();
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, box.bg.localScale);
            Run(0.25f);
            // Partway through the scale-in, the scale is strictly between zero and one; it reaches
            // exactly one by 0.55 s.
            Assert.InRange(box.bg.localScale.x, 0.1f, 0.9f);
            Run(0.3f);
            Assert.Equal(Vector3.one, box.bg.localScale);

            box.OnNoClick();
            Run(0.3f);
            // Closing scales down before it deactivates: the box is still active at 0.3 s and
            // inactive only after the full scale-out.
            Assert.True(box.gameObject.activeSelf);
            Run(0.3f);
            Assert.Equal(Vector3.zero, box.bg.localScale);
            Assert.False(box.gameObject.activeSelf);

            Assert.False(Engine.quitRequested);
            box.OnYesClick();
            Assert.True(Engine.quitRequested);
        }

        [Fact]
        public void HourGlassRunsItsTime()
        {
            var glass = Build(@"
Glass HourGlass totalTime=3
Glass/up @0,1
Glass/upPos @0,-1
Glass/down @0,-2
Glass/downPos @0,-4
Glass/sand Image -").GetComponent<HourGlass>();
            Run(0.1f);
            glass.OnStart();
            Assert.True(glass.sand.gameObject.activeSelf);
            Run(1.5f);
            // Passed time counts whole seconds: 1.5 s gives 1.
            Assert.Equal(1, glass.GetPassedTime());
            // down travels from -2 toward downPos at -4, so midway it sits strictly between them.
            Assert.InRange(glass.down.position.y, -3.9f, -2.1f);
            Assert.False(glass.isFinished);
            Run(1.6f);
            Assert.True(glass.isFinished);
            Assert.False(glass.sand.gameObject.activeSelf);
            // When finished, up and down rest exactly on their target positions.
            Assert.Equal(new Vector3(0, -1), glass.up.position);
            Assert.Equal(new Vector3(0, -4), glass.down.position);
            Assert.Equal(3, glass.GetPassedTime());
        }

        [Fact]
        public void DecorationsStepBackInChildOrder()
        {
            var container = Build("Deco DecorationContainer @0,0,5\nDeco/a\nDeco/b\nDeco/c").GetComponent<DecorationContainer>();
            container.RefreshChildZPosition();
            for (int i = 0; i < 3; i++)
                Assert.Equal(5 - i * 0.001f, container.transform.GetChild(i).position.z, 5);
        }

        [Fact]
        public void BlockLayersComeAndGoNewestFirst()
        {
            Engine.Prefab("Prefabs/BlockLayer2", go => go.AddComponent<BlockLayer>());
            BlockLayer.Show();
            BlockLayer.Show();
            var layers = Object.FindObjectOfType<BlockLayer>();
            Assert.Equal(2, Count());
            // The delayed removal takes the newest layer only after 0.5 s: two remain at 0.2 s and
            // one at 0.6 s.
            BlockLayer.Remove(0.5f);
            Run(0.2f);
            Assert.Equal(2, Count());
            Run(0.4f);
            Assert.Equal(1, Count());
            BlockLayer.Remove();
            Run(0.04f);
            Assert.Equal(0, Count());
        }

        static int Count() => System.Linq.Enumerable.Count(Roots(), r => r.GetComponent<BlockLayer>() != null);
    }
}
