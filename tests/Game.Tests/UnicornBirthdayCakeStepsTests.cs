using System.Linq;
using UnicornBirthdayCake;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Ing = MenuUI.Ingredient;

namespace Game.Tests
{
    public class UnicornBirthdayCakeStepsTests : GameTest
    {
        Transform step;
        UnicornBirthdayCake.UnicornBirthdayCake cake;

        // the cake scene with one step's objects (lines relative to Module/Steps/), the successor as a bare object.
        // Steps is inactive while they are built: their components wake only once wired, as in a loaded scene
        void Scene(string lines, string next)
        {
            cake = BuildModule<UnicornBirthdayCake.UnicornBirthdayCake>("unicorn/");
            var steps = Find("Module/Steps").gameObject;
            steps.SetActive(false);
            Build(string.Join("\n", lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(l => "Module/Steps/" + l))
                + (next == null ? "" : "\nModule/Steps/Step" + next + " -"), "UnicornBirthdayCake");
            steps.SetActive(true);
        }

        Transform Enter(string n, bool copy = true) => step = EnterStep(n, copy);
        Transform T(string path) => step.Find(path);
        X C<X>(string path) => step.Find(path).GetComponent<X>();
        void DragTo(string path, Vector3 to) => Engine.Drag(T(path).position, to, 10);
        void TapOn(string path) => Engine.Tap(T(path).position);
        static bool Active(Transform t) => t.gameObject.activeSelf;
        static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.01f, expected + 0.01f);

        // the step handed on to "StepN": a copy of it (or the object itself) is active, no frame threw
        void HandedOn(string n, bool copy = true)
        {
            Assert.NotNull(ActiveStep(n));
            Assert.Equal("Step" + n + (copy ? "(Clone)" : ""), ActiveStep(n).name);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step2MilkTapYeastAndSaltDragsThenStep2_1()
        {
            Scene(@"
Step2 Step2 sugarSpoon=yeastSpoon -
Step2/bowl
Step2/bowl/milkInBowl SpriteRenderer -
Step2/bowl/sugarInBowl -
Step2/bowl/saltInBowl -
Step2/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,-3
Step2/MilkBox/milkInBox -
Step2/sugar1 @10,-3
Step2/yeastSpoon SpriteDrag BoxCollider2D @10,-3
Step2/yeastSpoon/sugarInSpoon -
Step2/Salt SpriteDrag BoxCollider2D @12,-3
Step2/Salt/PourSalt Particle2DSystem", "2_1");
            Enter("2");
            Run(2.1f);
            Near(-2.42f, T("MilkBox").localPosition.x);
            Near(0.51f, T("yeastSpoon").localPosition.x);
            Near(2.42f, T("Salt").localPosition.x);
            DragTo("MilkBox", new Vector3(0, 2));
            Run(1.1f);
            TapOn("MilkBox");
            Run(2);
            Assert.True(Active(T("bowl/milkInBowl")) && Ticked(Ing.milk_500ml));
            DragTo("yeastSpoon", new Vector3(0, 2));
            Run(2);
            Assert.True(Active(T("bowl/sugarInBowl")) && Ticked(Ing.yeast2drops));
            var salt = T("bowl/saltInBowl");
            DragTo("Salt", new Vector3(0, 2));
            Run(5);
            Assert.True(Active(salt) && Ticked(Ing.salt5g));
            HandedOn("2_1");
            Assert.Null(ActiveStep("2"));
        }
    }
}
