using System.Linq;
using RainbowShortcake;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class RainbowShortcakeStepsBTests : GameTest
    {
        // the cake scene; the module's per-layer arrays as the scene serialises them (room for five layers)
        RainbowShortcake.RainbowShortcake Cake(int counter = 0)
        {
            var m = BuildModule<RainbowShortcake.RainbowShortcake>("Rainbow/");
            m.cakeCounter = counter;
            m.mixColorIndex = new[] { "1", "2", "3", "4", "5", "6" };
            m.mixColor2Index = new[] { "2", "3", "4", "5", "6", "7" };
            m.fruit = new[] { "1", "2", "3", "1", "2", "3" };
            return m;
        }

        static string Url(string path) => Get<DynamicAsset>(path).url;

        [Fact]
        public void Step13WhipsTheChosenCreamThenGoesTo15()
        {
            Cake();
            const string S = "Module/Steps/Step13";
            Build(@"
Module/Steps/Step13 RainbowShortcake.Step13 stepPath=13/ -
Module/Steps/Step13/bowl @-8,-2
Module/Steps/Step13/bowl/ColorInLittleBowl SpriteRenderer DynamicAsset
Module/Steps/Step13/bowl/BowlFront SpriteRenderer
Module/Steps/Step13/bowl/mixtureInBowl SpriteRenderer DynamicAsset -
Module/Steps/Step13/spoon1 @2,1
Module/Steps/Step13/spoon1/TurnButton SpriteRenderer DynamicAsset SpriteTouch BoxCollider2D
Module/Steps/Step13/spoon1/Spoon
Module/Steps/Step13/spoon1/Spoon1_Working -
Module/Steps/Step13/spoon1/Spoon1_Working/anim Animator enabled_=false
Module/Steps/Step13/Progress -
Module/Steps/Step13/Progress/Star1 -
Module/Steps/Step13/Progress/Star2 -
Module/Steps/Step13/Progress/Star3 -
Module/Steps/Step13/Progress/Star4 -
Module/Steps/Step15 -");
            EnterStep("13");
            Run(2.1f);
            Assert.Equal(new Vector3(0.62f, -2.15f, 0), Find(S + "/bowl").position);
            Assert.Equal("Rainbow/13/mix_cream/cream2_mix1.png", Url(S + "/bowl/ColorInLittleBowl"));
            Tap(S + "/spoon1/TurnButton");
            Assert.True(Find(S + "/spoon1/Spoon1_Working").gameObject.activeSelf);
            Run(12.05f);
            Assert.True(Find(S + "/Progress/Star4").gameObject.activeSelf);
            Assert.Equal("Rainbow/13/mix_cream/cream2_mix4.png", Url(S + "/bowl/mixtureInBowl"));
            Next();
            Assert.Same(Find("Module/Steps/Step15"), ActiveStep("15"));
            Assert.Empty(Engine.errors);
        }

        // a cake layer as Step15/18/20 copy it: the sponge, its cream, the fruits in it
        static string Layer(string step, string extra = "") => $@"
Module/Steps/{step}/cake SpriteRenderer DynamicAsset @0,-2
Module/Steps/{step}/cake/SugarInBowl SpriteRenderer DynamicAsset BoxCollider2D size=3:1 {extra}
Module/Steps/{step}/cake/fruits/fruit1 SpriteRenderer -
Module/Steps/{step}/cake/fruits/fruit2 SpriteRenderer -
Module/Steps/{step}/cake/fruits/fruit3 SpriteRenderer -";

        static Transform Copy(string step, string name) => Find("Module/Steps/" + step).Cast<Transform>().Last(t => t.name == name + "(Clone)");

        [Fact]
        public void Step15SpreadsTheCreamOnTheTopLayerThenGoesTo16()
        {
            Cake();
            const string S = "Module/Steps/Step15";
            Build(Layer("Step15") + @"
Module/Steps/Step15 RainbowShortcake.Step15 stepPath=15/ -
Module/Steps/Step15/bowl @0,-1
Module/Steps/Step15/sugar SpriteRenderer DynamicAsset
Module/Steps/Step15/sugar1 @8,0
Module/Steps/Step15/SugarSpoon SpriteDrag BoxCollider2D ColliderEvent @8,1
Module/Steps/Step15/SugarSpoon/sugarInSpoon SpriteRenderer DynamicAsset -
Module/Steps/Step15/hint SpriteRenderer -
Module/Steps/Step16 -");
            var step = Get<Step15>(S);
            // the scene starts the spreading when the spoon meets the cream, and stops it when the child lets go
            Engine.Wire(Get<ColliderEvent>(S + "/SugarSpoon").onColliderEnter, (UnityAction<GameObject>)(go => step.OnManualSpoonBegin()));
            EnterStep("15");
            Run(2.1f);
            var layer = Copy("Step15", "cake");
            Assert.Equal("Rainbow/6_9/cake1.png", layer.GetComponent<DynamicAsset>().url);
            Assert.Equal("Rainbow/15/cream/cream2.png", Url(S + "/cake(Clone)/SugarInBowl"));
            Assert.Equal("Rainbow/10/mix_cream/cream2_mix4.png", Url(S + "/sugar"));
            Assert.Equal(3.2f, Find(S + "/SugarSpoon").localPosition.x, 3);
            Engine.PointerDown(Find(S + "/SugarSpoon").position);
            Engine.Tick();
            Assert.True(Find(S + "/hint").gameObject.activeSelf);
            Engine.PointerMove(layer.Find("SugarInBowl").position);
            Assert.True(Engine.RunUntil(() => !Get<BoxCollider2D>(S + "/SugarSpoon").enabled, 6));
            Engine.PointerUp();
            step.OnManualSpoonEnd();
            Assert.Equal(1f, layer.Find("SugarInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            Next();
            Assert.Same(Find("Module/Steps/Step16"), ActiveStep("16"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step16TheChosenFruitIsTheLayersFillingThenGoesTo17()
        {
            var m = Cake();
            m.fruit[0] = null;
            const string S = "Module/Steps/Step16";
            Build(@"
Module/Steps/Step16 RainbowShortcake.Step16 -
Module/Steps/Step16/fruits
Module/Steps/Step16/fruits/fruit1 SpriteRenderer -
Module/Steps/Step16/fruits/fruit2 SpriteRenderer -
Module/Steps/Step16/scrollRect RectTransform @0,300 sizeDelta=400:100
Module/Steps/Step16/scrollRect/itemsParent RectTransform sizeDelta=400:100
Module/Steps/Step16/scrollRect/itemsParent/itemParent RectTransform
Module/Steps/Step16/scrollRect/itemsParent/itemParent/1 RectTransform Image Button @-150,0
Module/Steps/Step16/scrollRect/itemsParent/itemParent/2 RectTransform Image Button @-50,0
Module/Steps/Step17 -");
            EnterStep("16");
            Run(3);
            Tap(S + "/scrollRect/itemsParent/itemParent/1");
            Run(1.1f);
            var fruit = Find(S + "/fruit1");
            Assert.Equal(Vector3.one, fruit.localScale);
            Assert.Equal("1", m.fruit[0]);
            Next();
            Assert.Same(Find("Module/Steps/Step17"), ActiveStep("17"));
            Assert.Empty(Engine.errors);
        }
    }
}
