using System.Linq;
using StrawberryWatermelonCake;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // StrawberryWatermelonCake Step12–Step18, the decoration (Step20/21/22) and StepEatFood
    public class StrawberryWatermelonCakeStepsBTests : GameTest
    {
        const string S = "Module/Steps/";

        StrawberryWatermelonCake.StrawberryWatermelonCake Cake() => BuildModule<StrawberryWatermelonCake.StrawberryWatermelonCake>("cake1/");

        // the steps' objects, built aside and then put under Module/Steps (objects made under an active parent
        // would get Awake/OnEnable before their children exist)
        void Scene(string description)
        {
            Build("X -\n" + description.Replace(S, "X/"));
            foreach (var t in Find("X").Cast<Transform>().ToList()) t.SetParent(Find("Module/Steps"), false);
        }

        static T Step<T>(string n) where T : Component => ActiveStep(n).GetComponent<T>();

        // a knife, and food with a line per cut ("Line/LineN" with Start/End) and the pieces "Cut/N"
        static string Cutting(string step, string cls, int cuts, string extra = "") =>
            $"{S}{step} StrawberryWatermelonCake.{cls} -\n{S}{step}/Knife SpriteRenderer DynamicAsset SpriteDrag BoxCollider2D @-8,-3\n{S}{step}/line -\n" +
            string.Concat(Enumerable.Range(1, cuts).Select(i =>
                $"{S}{step}/food/Line/Line{i} @0,{i - 1}\n{S}{step}/food/Line/Line{i}/Start @-2,0\n{S}{step}/food/Line/Line{i}/End @2,0\n" +
                $"{S}{step}/food/Cut/{2 * i - 1}\n{S}{step}/food/Cut/{2 * i}\n")) + extra;

        // drags the knife once per line; each cut shows its guide, then the knife comes back for the next
        static void Cut(Transform step, int cuts)
        {
            var knife = step.Find("Knife");
            Run(0.1f);
            Assert.True(Engine.RunUntil(() => knife.GetComponent<SpriteDrag>().enabled, 3));
            Assert.Equal(0, knife.position.x, 3);
            for (int i = 1; i <= cuts; i++)
            {
                Engine.PointerDown(knife.position); Run(0.1f);
                Assert.True(step.Find("food/Line/Line" + i).gameObject.activeSelf && step.Find("line").gameObject.activeSelf);
                Engine.PointerUp(); Run(0.1f);
                Assert.True(Engine.RunUntil(() => !step.Find("food/Line/Line" + i).gameObject.activeSelf, 3));
                if (i < cuts) Assert.True(Engine.RunUntil(() => knife.GetComponent<SpriteDrag>().enabled, 3));
            }
        }

        [Fact]
        public void Step12CutsTheWatermelonAlongEachLineThenStep13()
        {
            Cake();
            Scene(Cutting("Step12", "Step12", 2) + $"{S}Step13 -");
            EnterStep("12", copy: true);
            var step = ActiveStep("12");
            var cut2 = step.Find("food/Cut/2").position;
            Cut(step, 2);
            Assert.Equal(cut2 - new Vector3(0, 0.1f), step.Find("food/Cut/2").position);
            Next();
            Assert.NotNull(ActiveStep("13"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step13DragsTheWatermelonOntoTheCakeThenStep14()
        {
            Cake();
            Scene($@"{S}Step13 StrawberryWatermelonCake.Step13 - mix=MixInMold
{S}Step13/Mold SpriteRenderer SpriteDrag BoxCollider2D @-3,0
{S}Step13/MixInMold SpriteRenderer SpriteDrag BoxCollider2D @3,-2
{S}Step13/plate @0,-3
{S}Step13/cake @0,-1
{S}Step14 -");
            EnterStep("13");
            Run(0.1f);
            var mix = Find(S + "Step13/MixInMold");
            Drag(S + "Step13/MixInMold", new Vector3(0, 0));
            Run(1.2f);
            Assert.Equal(new Vector3(0, -0.25f), mix.position);
            Assert.True(Ticked(MenuUI.Ingredient.watermelon1kg));
            Next();
            Assert.Equal("Step14(Clone)", ActiveStep("14").name);
            Assert.Empty(Engine.errors);
        }
    }
}
