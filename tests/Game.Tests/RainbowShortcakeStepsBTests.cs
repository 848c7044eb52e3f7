/*
 * Drives the Rainbow Shortcake cake steps from the whipped cream (Step13) through the fruit,
 * stacking, decorating and candle steps to the eating screen, one scene at a time. Each test
 * builds the module with its per-layer arrays, builds a step's objects from a text scene, enters
 * the step, and then advances simulated time, taps or drags before asserting on urls, positions
 * and which step copy is active. Later steps read what earlier steps wrote into the module
 * (colour, cream, fruit, cake counter), so the helpers set those arrays before building the
 * scenes. The last test replays every step twice through MakeLayer, using the scenes of
 * RainbowShortcakeStepsATests.
 */
using System.Linq;
using RainbowShortcake;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.RainbowShortcakeStepsATests;

namespace Game.Tests
{
    public class RainbowShortcakeStepsBTests : GameTest
    {
        // the cake scene; the module's per-layer arrays as the scene serialises them (room for five layers)
        RainbowShortcake.RainbowShortcake Cake(int counter = 0)
        {
            // Every asserted url starts with the "Rainbow/" prefix given here, and cakeCounter
            // picks which entry of the arrays below a step reads.
            var m = BuildModule<RainbowShortcake.RainbowShortcake>("Rainbow/");
            m.cakeCounter = counter;
            // The arrays are indexed by layer, so layer 0 reads colour "1", cream "2" and fruit
            // "3". Step15 therefore shows cake1.png and cream2.png, and Step17 cuts fruit3.
            m.mixColorIndex = new[] { "1", "2", "3", "4", "5", "6" };
            m.mixColor2Index = new[] { "2", "3", "4", "5", "6", "7" };
            m.fruit = new[] { "3", "1", "2", "3", "1", "2" };
            return m;
        }


        /// <summary>
        /// Reads the url a DynamicAsset was last given, which is how each test sees which image a
        /// step picked.
        /// </summary>
        static string Url(string path) => Get<DynamicAsset>(path).url;

        const string Step13Scene = @"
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
Module/Steps/Step15 -";

        [Fact]
        public void Step13WhipsTheChosenCreamThenGoesToACopyOf15()
        {
            // With the counter at 0, the step reads layer 0 of the arrays, which is cream "2".
            Cake();
            const string S = "Module/Steps/Step13";
            Build(Step13Scene);
            EnterStep("13");
            Run(2.1f);
            // In 2.1 seconds the bowl has slid in from its scene position (-8,-2) to (0.62,-2.15).
            Assert.Equal(new Vector3(0.62f, -2.15f, 0), Find(S + "/bowl").position);
            // The "2" in cream2_mix1 is mixColor2Index[0]. mix1 is the unwhipped frame, and it
            // becomes mix4 once all four stars are shown.
            Assert.Equal("Rainbow/13/mix_cream/cream2_mix1.png", Url(S + "/bowl/ColorInLittleBowl"));
            Tap(S + "/spoon1/TurnButton");
            Assert.True(Find(S + "/spoon1/Spoon1_Working").gameObject.activeSelf);
            Run(4);
            Tap(S + "/spoon1/TurnButton"); // a second tap while it whips starts no second mix
            // Four seconds plus 10.05 seconds after the first tap, the whipping has finished,
            // Star4 is shown and the last mixture frame is set.
            Run(10.05f);
            Assert.True(Find(S + "/Progress/Star4").gameObject.activeSelf);
            Assert.Equal("Rainbow/13/mix_cream/cream2_mix4.png", Url(S + "/bowl/mixtureInBowl"));
            Next();
            // Next activates a "(Clone)" copy of Step15 rather than the scene's own Step15 object.
            Assert.Equal("Step15(Clone)", ActiveStep("15").name);
            Assert.Empty(Engine.errors);
        }

        // a cake layer as Step15/18/20 copy it: the sponge, its cream, the fruits in it
        static string Layer(string step, string cream = "") => $@"
Module/Steps/{step}/cake SpriteRenderer DynamicAsset @0,-2
Module/Steps/{step}/cake/SugarInBowl SpriteRenderer DynamicAsset {cream}
Module/Steps/{step}/cake/fruits/fruit1 SpriteRenderer -
Module/Steps/{step}/cake/fruits/fruit2 SpriteRenderer -
Module/Steps/{step}/cake/fruits/fruit3 SpriteRenderer -";

        /// <summary>
        /// Takes the newest copy: the last child named name+"(Clone)", because Step18 may hold one
        /// cake copy for each layer already made.
        /// </summary>
        static Transform Copy(string step, string name) => Find("Module/Steps/" + step).Cast<Transform>().Last(t => t.name == name + "(Clone)");

        /// <summary>
        /// The BoxCollider2D (3 by 1) on the copied layer's SugarInBowl is what the spoon's
        /// ColliderEvent hits to start the spreading.
        /// </summary>
        static readonly string Step15Scene = Layer("Step15", "BoxCollider2D size=3:1") + @"
Module/Steps/Step15 RainbowShortcake.Step15 stepPath=15/ -
Module/Steps/Step15/bowl @0,-1
Module/Steps/Step15/sugar SpriteRenderer DynamicAsset
Module/Steps/Step15/sugar1 @8,0
Module/Steps/Step15/SugarSpoon SpriteDrag BoxCollider2D ColliderEvent @8,1
Module/Steps/Step15/SugarSpoon/sugarInSpoon SpriteRenderer DynamicAsset -
Module/Steps/Step15/hint SpriteRenderer -
Module/Steps/Step16 -";

        [Fact]
        public void Step15SpreadsTheCreamOnTheTopLayerThenGoesToACopyOf16()
        {
            Cake();
            const string S = "Module/Steps/Step15";
            Build(Step15Scene);
            var step = Get<Step15>(S);
            // the scene starts the spreading when the spoon meets the cream, and stops it when the drag ends
            Engine.Wire(Get<ColliderEvent>(S + "/SugarSpoon").onColliderEnter, (UnityAction<GameObject>)(go => step.OnManualSpoonBegin()));
            // Ending the drag stops the spreading, and is what lets the step move on.
            Get<SpriteDrag>(S + "/SugarSpoon").OnEndDragAction += _ => step.OnManualSpoonEnd();
            EnterStep("15");
            Run(2.1f);
            // Step15 builds its own copy of the cake layer, so the test reads the copy and not the
            // template.
            var layer = Copy("Step15", "cake");
            // Layer 0 takes cake1 from mixColorIndex[0] and cream2 from mixColor2Index[0], both
            // for the spread cream and for the bowl of whipped cream.
            Assert.Equal("Rainbow/6_9/cake1.png", layer.GetComponent<DynamicAsset>().url);
            Assert.Equal("Rainbow/15/cream/cream2.png", Url(S + "/cake(Clone)/SugarInBowl"));
            Assert.Equal("Rainbow/10/mix_cream/cream2_mix4.png", Url(S + "/sugar"));
            // After 2.1 seconds the spoon has moved from its scene position (x 8) to x 3.2, ready
            // to be dragged.
            Assert.Equal(3.2f, Find(S + "/SugarSpoon").localPosition.x, 3);
            Engine.PointerDown(Find(S + "/SugarSpoon").position);
            Engine.Tick();
            // Pressing on the spoon shows the hint before any spreading starts.
            Assert.True(Find(S + "/hint").gameObject.activeSelf);
            Engine.PointerMove(layer.Find("SugarInBowl").position);
            // The step disables the spoon's collider when the spreading is complete, which takes
            // at most 6 seconds of holding it over the cream.
            Assert.True(Engine.RunUntil(() => !Get<BoxCollider2D>(S + "/SugarSpoon").enabled, 6));
            Engine.PointerUp();
            // A cream alpha of 1 means the spread cream is fully shown.
            Assert.Equal(1f, layer.Find("SugarInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            Next();
            Assert.Equal("Step16(Clone)", ActiveStep("16").name);
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// Items 1 and 2 of the list sit at x -150 and -50 inside a 400-wide rect, so a tap on each
        /// reaches its own Button.
        /// </summary>
        const string Step16Scene = @"
Module/Steps/Step16 RainbowShortcake.Step16 -
Module/Steps/Step16/fruits
Module/Steps/Step16/fruits/fruit1 SpriteRenderer -
Module/Steps/Step16/fruits/fruit2 SpriteRenderer -
Module/Steps/Step16/scrollRect RectTransform @0,300 sizeDelta=400:100
Module/Steps/Step16/scrollRect/itemsParent RectTransform sizeDelta=400:100
Module/Steps/Step16/scrollRect/itemsParent/itemParent RectTransform
Module/Steps/Step16/scrollRect/itemsParent/itemParent/1 RectTransform Image Button @-150,0
Module/Steps/Step16/scrollRect/itemsParent/itemParent/2 RectTransform Image Button @-50,0
Module/Steps/Step17 -";

        [Fact]
        public void Step16TheChosenFruitIsTheLayersFillingThenGoesToACopyOf17()
        {
            var m = Cake();
            // Clearing fruit[0] proves that the choice made below is the one written into layer 0.
            m.fruit[0] = null;
            const string S = "Module/Steps/Step16";
            Build(Step16Scene);
            EnterStep("16");
            Run(3);
            Tap(S + "/scrollRect/itemsParent/itemParent/1");
            Run(1.1f);
            var fruit = Find(S + "/fruit1");
            Assert.Equal(Vector3.one, fruit.localScale);
            // Tapping item "1" stores "1" as layer 0's fruit, and after 1.1 seconds fruit1 has
            // grown to full scale.
            Assert.Equal("1", m.fruit[0]);
            Next();
            Assert.Equal("Step17(Clone)", ActiveStep("17").name);
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// fruit3 has two cut lines and two cut frames, so the knife must be drawn twice. fruit1
        /// has one line.
        /// </summary>
        const string Step17Scene = @"
Module/Steps/Step17 RainbowShortcake.Step17 stepPath=17/ -
Module/Steps/Step17/Knife SpriteRenderer DynamicAsset SpriteDrag BoxCollider2D @6,-3
Module/Steps/Step17/board
Module/Steps/Step17/board/fruits/fruit1 SpriteRenderer DynamicAsset -
Module/Steps/Step17/board/fruits/fruit1/Line/line1
Module/Steps/Step17/board/fruits/fruit1/Cut/1 -
Module/Steps/Step17/board/fruits/fruit3 SpriteRenderer DynamicAsset -
Module/Steps/Step17/board/fruits/fruit3/Line/line1 @-0.5,0
Module/Steps/Step17/board/fruits/fruit3/Line/line2 @0.5,0
Module/Steps/Step17/board/fruits/fruit3/Cut/1 -
Module/Steps/Step17/board/fruits/fruit3/Cut/2 -
Module/Steps/Step17/fruitInBoard
Module/Steps/Step17/bowl @-8,-2
Module/Steps/Step17/bowl/fruits/fruit3 -
Module/Steps/Step17/bowl/fruits/fruit1 -
Module/Steps/Step18 -";

        [Fact]
        public void Step17CutsTheChosenFruitAlongItsLinesAndTipsItIntoTheBowlThenGoesToACopyOf18()
        {
            Cake();
            // The cut fruit is checked under fruitInBoard, where the step puts the fruit it cuts,
            // not under board.
            const string S = "Module/Steps/Step17", F = S + "/fruitInBoard/fruit3";
            Build(Step17Scene);
            EnterStep("17");
            for (int cut = 1; cut <= 2; cut++)
            {
                // Before each cut, the knife must be draggable again and the UI unlocked, because
                // a drag made while the previous cut animates is not counted.
                Assert.True(Engine.RunUntil(() => Get<SpriteDrag>(S + "/Knife").enabled && !UIManager.instance.isLocked, 5));
                Drag(S + "/Knife", new Vector3(0, 1, 0));
                Assert.True(Engine.RunUntil(() => Find(F + "/Cut/" + cut).gameObject.activeSelf, 3));
            }
            // Two cuts leave the second cut frame, fruit3_2.png.
            Assert.Equal("Rainbow/17/fruit/fruit3_2.png", Url(F));
            // Once the cut fruit is tipped in, the bowl's fruit3 shows and the bowl sits at x 0.
            Assert.True(Engine.RunUntil(() => Find(S + "/bowl/fruits/fruit3").gameObject.activeSelf, 5));
            Assert.Equal(0, Find(S + "/bowl").position.x, 3);
            Next();
            Assert.Equal("Step18(Clone)", ActiveStep("18").name);
            // Leaving Step17 destroys its scene object, so Find returns null.
            Assert.Null(Find(S));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// Step18 gets both Step19 and Step20 because which one follows depends on the layer count.
        /// </summary>
        static readonly string Step18Scene = Layer("Step18") + @"
Module/Steps/Step18 RainbowShortcake.Step18 -
Module/Steps/Step18/bowl SpriteDrag BoxCollider2D @4,-1
Module/Steps/Step18/bowl/fruits/fruit3 SpriteRenderer -
Module/Steps/Step18/bowl/fruits/fruit1 SpriteRenderer -
Module/Steps/Step19 -
Module/Steps/Step20 -";

        /// <summary>
        /// Layer 0 stacks one cake copy, leaves the counter at 0 and goes on to Step19 to ask about
        /// another layer. Layer 4 stacks five copies, sets the counter to 5 and goes straight to
        /// Step20 to decorate.
        /// </summary>
        [Theory]
        [InlineData(0, "19", 0)]
        [InlineData(4, "20", 5)]
        public void Step18PoursTheFruitOnTheTopLayerThenAsksForAnotherOrDecorates(int layer, string next, int counter)
        {
            var m = Cake(layer);
            Build(Step18Scene);
            // copy: true enters a copy of Step18 and returns its transform, so the cake copies
            // below are children of that copy.
            var S = EnterStep("18", copy: true);
            Run(2.1f);
            var top = S.Cast<Transform>().Last(t => t.name == "cake(Clone)");
            // One cake copy for each layer up to and including this one, for example 5 copies when
            // layer is 4.
            Assert.Equal(layer + 1, S.Cast<Transform>().Count(t => t.name == "cake(Clone)"));
            // The top layer's sponge and cream are picked from this layer's entries in the arrays,
            // for example cake5 and cream6 for layer 4.
            Assert.Equal("Rainbow/6_9/cake" + m.mixColorIndex[layer] + ".png", top.GetComponent<DynamicAsset>().url);
            Assert.Equal("Rainbow/11_13/cream/cream" + m.mixColor2Index[layer] + ".png", top.Find("SugarInBowl").GetComponent<DynamicAsset>().url);
            Engine.Drag(S.Find("bowl").position, top.position);
            // Pouring the bowl shows the fruit that this layer's fruit entry names on the top
            // cake.
            Assert.True(Engine.RunUntil(() => top.Find("fruits/fruit" + m.fruit[layer]).gameObject.activeSelf, 5));
            // Pouring the fruit ticks that ingredient in the menu.
            Assert.True(Ticked(MenuUI.Ingredient.friut200g));
            Next();
            Assert.Same(Find("Module/Steps/Step" + next), ActiveStep(next));
            // The counter is asserted after Next: it stays 0 for the first layer and becomes 5
            // after layer 4.
            Assert.Equal(counter, m.cakeCounter);
            Assert.Empty(Engine.errors);
        }

        const string Step19Scene = @"
Module/Steps/Step19 RainbowShortcake.Step19 -
Module/Steps/Step19/Make RectTransform Image Button @-200,300
Module/Steps/Step19/Skip RectTransform Image Button @200,300
Module/Steps/Step2 -
Module/Steps/Step20 -";

        // the scene joins the Make and Skip buttons' clicks to the step
        static Step19 JoinStep19()
        {
            // The buttons' onClick events are empty in the built scene, so each click is joined to
            // the step's handler the way the inspector would.
            var step = Get<Step19>("Module/Steps/Step19");
            Engine.Wire(Get<Button>("Module/Steps/Step19/Make").onClick, (UnityAction)step.OnMakeBtn);
            Engine.Wire(Get<Button>("Module/Steps/Step19/Skip").onClick, (UnityAction)step.OnSkipBtn);
            return step;
        }

        [Theory]
        [InlineData("Make", "Step2(Clone)")]
        [InlineData("Skip", "Step20")]
        public void Step19MakeStartsAnotherLayerAtACopyOfStep2AndSkipDecorates(string button, string next)
        {
            var m = Cake();
            Build(Step19Scene);
            var step = JoinStep19();
            EnterStep("19");
            Run(1);
            Tap("Module/Steps/Step19/" + button);
            // Make goes to a "(Clone)" copy of Step2 so that a new layer starts on fresh objects.
            // Skip activates the scene's own Step20.
            Assert.Equal(next, ActiveStep(next == "Step20" ? "20" : "2").name);
            Assert.False(step.gameObject.activeSelf);
            // The counter goes from 0 to 1 on either button, so the layer just made is counted
            // whether or not another follows.
            Assert.Equal(1, m.cakeCounter);
            Assert.Empty(Engine.errors);
        }


        /// <summary>
        /// D is the decorating step and E the eating step. The helpers below build paths from them.
        /// </summary>
        const string D = "Module/Steps/Step20", E = "Module/Steps/StepEat";

        // StepEat: the base and the decoration are eaten; the four painters receive the captures
        const string EatScene = E + @" RainbowShortcake.StepEatFood eatItems=base,deco -
" + E + @"/screenCaptureRect ScreenCaptureRect
" + E + @"/base SpriteRenderer RenderTexturePainter TapEat isErase=true screenCaptureRect=/" + E + @"/screenCaptureRect
" + E + @"/deco SpriteRenderer RenderTexturePainter TapEat isErase=true screenCaptureRect=/" + E + @"/screenCaptureRect
" + E + @"/knifeFork SpriteRenderer RenderTexturePainter
" + E + @"/candles SpriteRenderer RenderTexturePainter
" + E + @"/eatAgain RectTransform Image Button @300,0 -
" + E + @"/tapEat RectTransform -";

        /// <summary>
        /// Every eating scene is built through this helper, and more carries the Step20 objects
        /// when a test decorates first.
        /// </summary>
        void Eat(string more = "")
        {
            Build(EatScene + more);
            // Every renderer, including inactive ones, gets an opaque white 64-pixel sprite, so
            // the painters have pixels to capture and then erase.
            foreach (var r in Find(E).GetComponentsInChildren<SpriteRenderer>(true)) r.sprite = Solid(Color.white, 64);
        }

        // the decoration step (Step21 and Step22 on its object) after one layer was made, and StepEat
        Step20 Decorate(int counter = 1)
        {
            // Only the counter changes here; the other steps read the arrays set by Cake.
            Cake(counter);
            // These are the images the decoration list loads: one fruit icon, seven candle icons,
            // and the first layer's sponge.
            Engine.Register("ui/decoration/icon/fruit/fruit1", Solid(Color.white, 64));
            for (int i = 1; i <= 7; i++) Engine.Register("ui/decoration/icon/candles/candles" + i, Solid(Color.white, 64));
            Engine.Register("Rainbow/6_9/cake1", Solid(Color.white, 64));
            // A tap on a locked item opens this popup under the shop canvas, so it needs a
            // RectTransform and an IapPopUp with its button set.
            Engine.Prefab("IapPopUp", go =>
            {
                go.AddComponent<RectTransform>();
                var all = new GameObject("btnAllLevel");
                all.transform.SetParent(go.transform);
                go.AddComponent<IapPopUp>().btnAllLevel = all.AddComponent<Button>();
            });
            // The copied layer goes under Game/iceBase, and Step20 points its four painters at
            // StepEat's base, deco, knifeFork and candles objects, which hold the captures.
            Eat(Layer("Step20/Game/iceBase") + $@"
{D} RainbowShortcake.Step20 RainbowShortcake.Step21 RainbowShortcake.Step22 AudioSource icePaths=Rainbow/20/ice1.png eatStepBasePainter=/{E}/base eatStepDecorationPainter=/{E}/deco eatStepKnifeForkPainter=/{E}/knifeFork eatStepCandlesPainter=/{E}/candles -
{D}/Canvas/DragRect RectTransform sizeDelta=12:8
{D}/Canvas/itemBox/scrollRect RectTransform @0,300 sizeDelta=1000:100
{D}/Canvas/itemBox/scrollRect/itemsParent RectTransform GridLayoutGroup
{D}/Canvas/scrollItem RectTransform Image Button -
{D}/Canvas/scrollItem/Icon RectTransform Image
{D}/Canvas/decoSortBox/sortParent/Candy RectTransform Image Toggle @-300,-250
{D}/Canvas/decoSortBox/sortParent/Fruit RectTransform Image Toggle @-150,-250
{D}/Canvas/candleSortBox -
{D}/Canvas/candleSortBox/candleSortParent/Candles RectTransform Image Toggle @300,-250
{D}/Canvas/dark RectTransform Image @0,600 -
{D}/Canvas/dark2 RectTransform Image @0,600 -
{D}/hint -
{D}/decorationCapture ScreenCaptureRect
{D}/Game Native2DLayerScaler
{D}/Game/drawSprinkles DrawSprinkle
{D}/Game/knifeForkBase
{D}/Game/decorationBase
{D}/Game/candlesBase
{D}/Game/Tool/Decorations/Ice1 SpriteRenderer DynamicAsset -
{D}/Game/Tool/Decorations/fruit SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=Rainbow/20/deco/fruit.png @0,1 -
{D}/Game/Tool/Decorations/syrup SpriteRenderer DynamicAsset url=Rainbow/20/deco/syrup.png -
{D}/Game/Tool/Decorations/Deco
{D}/Game/Tool/Decorations/sprinkles
{D}/Game/Tool/Candles/candles SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=Rainbow/20/candles/candles.png @0,1 -
{D}/Game/Tool/Candles/candles/fire SpriteRenderer CapsuleCollider2D enabled=false enabled_=false
{D}/Game/Tool/Candles/candles/fire/FireParticle2D Particle2DSystem
{D}/firegun SpriteRenderer SpriteDrag BoxCollider2D @9,-3
{D}/firegun/fire BoxCollider2D ColliderEvent @-1,1 -");
            var step = Get<Step20>(D);
            // Step21 (lighting) and Step22 (blowing out) share the object but must stay off until
            // Step20's Next turns each one on.
            Get<Step21>(D).enabled = Get<Step22>(D).enabled = false;
            // The flame's collider event is joined to lighting, so a candle lights only when the
            // flame touches a wick.
            Engine.Wire(Get<ColliderEvent>(D + "/firegun/fire").onColliderEnter, (UnityAction<GameObject>)Get<Step21>(D).OnFire);
            return step;
        }

        // taps item i of the list (laid out as the grid lays them out)
        static void Item(int i)
        {
            var items = Find(D + "/Canvas/itemBox/scrollRect/itemsParent");
            int k = 0;
            // Items are placed 100 units apart from x 50, so item 0 is at x 50 and item 6 at x 650
            // in the 1000-wide rect.
            foreach (Transform t in items) t.localPosition = new Vector3(50 + 100 * k++, 0);
            Tap(items.GetChild(i).position);
            Engine.Tick();
        }

        /// <summary>
        /// Only the placed copies count, not the candles template they are copied from.
        /// </summary>
        static Transform[] Candles() => Find(D + "/Game/Tool/Candles").Cast<Transform>().Where(t => t.name == "candles(Clone)").ToArray();

        // decorates with a fruit, then places two candles and moves one aside
        Step20 PlaceCandles()
        {
            var step = Decorate();
            EnterStep("20");
            Run(2);
            Tap(D + "/Canvas/decoSortBox/sortParent/Fruit");
            Run(2);
            // Item 0 on the Fruit tab places the fruit1 decoration.
            Item(0);
            Next();
            Run(2);
            // Two taps place two candles on the same spot, so the second one is dragged to (-3,1)
            // to give each its own wick.
            Item(0);
            Item(0);
            Engine.Drag(Candles()[1].position, new Vector3(-3, 1, 0));
            return step;
        }

        // drags the lighter's flame onto each candle's wick
        static void Light()
        {
            var gun = Find(D + "/firegun");
            foreach (var c in Candles())
            {
                // Waits for the gun to be draggable again, since it stays locked while the
                // previous candle lights.
                Assert.True(Engine.RunUntil(() => gun.GetComponent<SpriteDrag>().enabled, 5));
                // Subtracting the flame's offset from the gun places the gun's fire child, not the
                // gun itself, on the candle's wick.
                Engine.Drag(gun.position, c.Find("fire").position - (gun.Find("fire").position - gun.position));
            }
        }

        [Fact]
        public void Step20PlacesTheChosenDecorationResetClearsItNextBringsTheCandlesALockedOneOpensTheShop()
        {
            Decorate();
            EnterStep("20");
            Run(2);
            Tap(D + "/Canvas/decoSortBox/sortParent/Fruit");
            Run(2);
            Item(0);
            var deco = Find(D + "/Game/Tool/Decorations/Deco");
            // The placed copy takes its url from the chosen icon: fruit1.png.
            Assert.Equal("Rainbow/20/deco/fruit1.png", deco.GetChild(0).GetComponent<DynamicAsset>().url);
            // Reset removes every placed decoration.
            Tap("Canvas/ShopCanvas/Reset");
            Assert.Equal(0, deco.childCount);
            Item(0);
            Next();
            Assert.True(Find(D + "/Canvas/candleSortBox").gameObject.activeSelf);
            // After Next, placed decorations stop taking touches: the fruit copy's collider is
            // disabled.
            Assert.False(Get<BoxCollider2D>(D + "/Game/Tool/Decorations/Deco/fruit(Clone)").enabled);
            Run(2);
            Item(0);
            Assert.Equal("Rainbow/20/candles/candles1.png", Candles()[0].GetComponent<DynamicAsset>().url);
            Tap("Canvas/ShopCanvas/Reset");
            Assert.Empty(Candles());
            Item(0);
            // Item 6, the seventh candle, places nothing and opens the shop popup instead, so a
            // single candle remains.
            Item(6);
            Assert.Single(Candles());
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step21DraggingTheLighterOntoEachCandleLightsItThenNextBringsStep22()
        {
            PlaceCandles();
            Next();
            Light();
            foreach (var c in Candles())
            {
                Assert.True(c.Find("fire").GetComponent<SpriteRenderer>().enabled);
                Assert.True(c.Find("fire/FireParticle2D").GetComponent<Particle2DSystem>().isPlaying);
            }
            Next();
            // The second Next hands over from lighting to blowing out.
            Assert.True(Get<Step22>(D).enabled);
            Assert.False(Get<Step21>(D).enabled);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step22AfterTheSongBlowingPutsTheCandlesOutThenNextCapturesTheCakeForStepEat()
        {
            PlaceCandles();
            Next();
            Light();
            Next();
            // Full microphone level from the start, but the candles stay lit for at least the 14
            // seconds of the song, and go out only within the 5 seconds after it.
            Engine.microphoneLevel = 1;
            Run(14);
            Assert.All(Candles(), c => Assert.True(c.Find("fire").gameObject.activeSelf));
            Assert.True(Engine.RunUntil(() => Candles().All(c => !c.Find("fire").gameObject.activeSelf), 5));
            // Blowing out stops the recording.
            Assert.False(Microphone.IsRecording(null));
            Next();
            // StepEat is the scene's own object, not a copy.
            Assert.Equal("StepEat", ActiveStep("Eat").name);
            var eaten = Get<RenderTexturePainter>(E + "/base").texture;
            // The captured cake is opaque at row 4 of the base texture and clear at row 60, so the
            // capture holds the cake in the lower part only.
            Assert.Equal(1, eaten.GetPixel(32, 4).a);
            Assert.Equal(0, eaten.GetPixel(32, 60).a);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void StepEatTappingEatsEachItemThenEatAgainRestoresThemAndNextGoesToTheMap()
        {
            Cake(1);
            // Next on the eating step loads the Map scene, which needs only to exist here.
            Engine.RegisterScene("Map", () => { });
            Eat();
            var eat = Get<StepEatFood>(E);
            Engine.Wire(Get<Button>(E + "/eatAgain").onClick, (UnityAction)eat.OnClickEatAgain);
            EnterStep("Eat");
            Run(3);
            var again = Find(E + "/eatAgain").gameObject;
            // Each round taps an 8 by 8 grid from -1.75 to 1.75 in steps of 0.5. Up to three
            // rounds are tapped until eatAgain appears.
            for (int round = 0; round < 3 && !again.activeSelf; round++)
                for (float x = -1.75f; x < 2; x += 0.5f)
                    for (float y = -1.75f; y < 2; y += 0.5f)
                        Tap(new Vector3(x, y, 0));
            // Alpha at the centre pixel of a painter's texture: 1 while the item is there, 0 once
            // eaten.
            float A(string item) => Get<RenderTexturePainter>(E + "/" + item).texture.GetPixel(32, 32).a;
            Assert.True(again.activeSelf);
            // Eating everything clears both items, and only then does eatAgain show.
            Assert.Equal(0, A("base") + A("deco"));
            Run(1);
            Tap(E + "/eatAgain");
            // Eat again repaints both items (alpha 1 + 1) and hides itself.
            Assert.Equal(2, A("base") + A("deco"));
            Assert.False(again.activeSelf);
            Next();
            Engine.Tick();
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.errors);
        }

        // one layer as the child makes it, from a copy of Step2 to Step18, with its colour and cream colour (and fruit 1)
        static void MakeLayer(string colour, string cream)
        {
            // Every ingredient dragged to the bowl is dropped at the origin.
            var bowl = Vector3.zero;
            Run(2.1f);
            DragTo("2", "MilkBox", bowl);
            Run(1.1f);
            TapOn("2", "MilkBox");
            Run(2);
            DragTo("2", "yeastSpoon", bowl);
            Run(2);
            DragTo("2", "Salt", bowl);
            Run(7.6f);
            DragTo("2_1", "sugar", bowl);
            Run(4.5f);
            DragTo("2_1", "Butter", new Vector3(0, -1));
            Run(1.1f);
            for (int i = 0; i < 4; i++) TapOn("2_1", "Butter");
            foreach (var egg in new[] { "Egg2", "Egg1", "Egg3" })
            {
                DragTo("2_1", egg, bowl);
                Run(4.2f);
            }
            Run(3.1f);
            // Step3's griddle, flour bag and scoop must have reached these x positions before the
            // scoop is dragged to the griddle.
            Assert.Equal(new[] { 0.35f, 2f, 3f }, new[] { "Griddle", "flourBag", "Scoop" }.Select(n => X("3", n)));
            DragTo("3", "Scoop", new Vector3(0.35f, 1));
            Run(3.2f);
            TapOn("3", "Griddle");
            Next();
            Run(2);
            TapOn("4", "scrollRect/itemsParent/" + colour);
            Run(1.1f);
            TapOn("4", "ColorBottle");
            Next();
            var mixer = ActiveStep("5").GetComponent<Step5>();
            // Each mixing spoon's begin and end are joined to the step as the scene would, before
            // holding it for 17 seconds.
            JoinSpoon("5", "Spoon2", mixer.OnManualSpoonBegin, mixer.OnManualSpoonEnd);
            Run(2.1f);
            Engine.Hold(In("5", "Spoon2").position, 17);
            Next();
            Run(1.1f);
            DragTo("7", "Butter", bowl);
            Run(1.1f);
            TapOn("7", "Butter");
            Next();
            Run(1.1f);
            TapOn("8", "box");
            Next();
            Run(2.6f);
            TapOn("9", "machinePanel/MachineTempBtn");
            Run(1.1f);
            TapOn("9", "machinePanel/MachineTimeBtn");
            Next();
            Run(0.1f);
            DragTo("10", "Mold/MixInMold", new Vector3(2, -1));
            Next();
            Run(2.1f);
            DragTo("11", "MilkBox", bowl);
            Run(1.1f);
            TapOn("11", "MilkBox");
            Run(2);
            DragTo("11", "sugar", bowl);
            Run(4.2f);
            DragTo("11", "ColorBottle", new Vector3(1, 0));
            Run(1.1f);
            TapOn("11", "ColorBottle");
            Next();
            Run(2);
            TapOn("12", "scrollRect/itemsParent/" + cream);
            Run(1.1f);
            TapOn("12", "ColorBottle");
            Next();
            Run(2.1f);
            TapOn("13", "spoon1/TurnButton");
            Next();
            var spreader = ActiveStep("15").GetComponent<Step15>();
            JoinSpoon("15", "SugarSpoon", spreader.OnManualSpoonBegin, spreader.OnManualSpoonEnd);
            Run(2.1f);
            Engine.PointerDown(In("15", "SugarSpoon").position);
            Engine.Tick();
            // The spoon is moved onto the newest cake copy of this Step15 copy, so the second
            // layer's spreading goes on its own cake.
            Engine.PointerMove(ActiveStep("15").Cast<Transform>().Last(t => t.name == "cake(Clone)").position);
            Run(5.2f);
            Engine.PointerUp();
            Next();
            Run(3);
            TapOn("16", "scrollRect/itemsParent/itemParent/1");
            Next();
            for (int cut = 0; cut < 3; cut++)
            {
                Assert.True(Engine.RunUntil(() => In("17", "Knife").GetComponent<SpriteDrag>().enabled && !UIManager.instance.isLocked, 5));
                DragTo("17", "Knife", new Vector3(0, 1));
            }
            Next();
            Run(2.1f);
            // The fruit is poured onto the newest cake in the Step18 copy, which is the layer just
            // made.
            DragTo("18", "bowl", ActiveStep("18").Cast<Transform>().Last(t => t.name == "cake(Clone)").position);
            Next();
        }

        [Fact]
        public void Step19MakePlaysASecondLayerOnCopiesOfEveryStepThenSkipStacksBothLayersInStep20()
        {
            // Decorate(0) builds Step20 and StepEat with the counter at 0, so the first layer made
            // is layer 0.
            Decorate(0);
            var m = Get<RainbowShortcake.RainbowShortcake>("Module");
            // Two-entry arrays filled with "3": since the choices below differ from "3", the
            // asserted values show that each step wrote its choice.
            m.mixColorIndex = new[] { "3", "3" };
            m.mixColor2Index = new[] { "3", "3" };
            m.fruit = new[] { "3", "3" };
            // The Step2–Step12 scenes use "S/" as a root, so it is replaced here to put them under
            // Module/Steps.
            Build(string.Concat(Step2Scene, Step2_1Scene, Step3Scene, Step4Scene, Step5Scene, Step7Scene, Step8Scene, Step9Scene, Step10Scene, Step11Scene, Step12Scene)
                .Replace("S/", "Module/Steps/") + Step13Scene + Step15Scene + Step16Scene + Step17Scene + Step18Scene + Step19Scene, "RainbowShortcake");
            JoinStep19();
            Engine.Wire(Get<Button>("Module/Steps/Step4/ColorBottle").onClick, (UnityAction)Get<Step4>("Module/Steps/Step4").OnColorBottleAction);
            Engine.Wire(Get<Button>("Module/Steps/Step12/ColorBottle").onClick, (UnityAction)Get<Step12>("Module/Steps/Step12").OnColorBottleAction);
            EnterStep("2", copy: true);
            // The first layer picks colour "2" and cream "1". The second layer, below, picks
            // colour "1" and cream "2".
            MakeLayer("2", "1");
            Tap("Module/Steps/Step19/Make");
            MakeLayer("1", "2");
            Tap("Module/Steps/Step19/Skip");
            Run(1);
            // Layer 0's colour is "2" and layer 1's colour is "1": each layer's choices land at
            // its own index.
            Assert.Equal(new[] { "2", "1" }, m.mixColorIndex);
            Assert.Equal(new[] { "1", "2" }, m.mixColor2Index);
            Assert.Equal(new[] { "1", "1" }, m.fruit);
            var layers = Find(D + "/Game/iceBase").Cast<Transform>().Where(t => t.name == "cake(Clone)").ToArray();
            Assert.Equal(new[] { "Rainbow/6_9/cake2.png", "Rainbow/6_9/cake1.png" }, layers.Select(t => t.GetComponent<DynamicAsset>().url));
            Assert.Equal(new[] { "Rainbow/11_13/cream/cream1.png", "Rainbow/11_13/cream/cream2.png" }, layers.Select(t => t.Find("SugarInBowl").GetComponent<DynamicAsset>().url));
            // Both layers show fruit1, and the second layer is stacked above the first.
            Assert.True(layers.All(t => t.Find("fruits/fruit1").gameObject.activeSelf) && layers[1].position.y > layers[0].position.y);
            Assert.Empty(Engine.errors);
        }
    }
}
