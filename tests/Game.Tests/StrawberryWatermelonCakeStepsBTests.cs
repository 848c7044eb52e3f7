/*
 * Tests the cake module's later steps: cutting with a knife, moving the cake parts, spooning sugar
 * and jam into a bowl, cutting strawberries onto the cake, decorating it with candles, and eating
 * it. Each test builds the cake module with Cake, builds the scene objects from a text spec with
 * Build, enters a step, and then drives the step through pointer calls and timed Run calls. It
 * then checks positions, visibility, ticked ingredients and the step that comes next, and ends by
 * requiring that the engine logged no errors. Cut, DragHold and HoldSpoonUntilFull give the steps
 * their input. Decoration builds the decoration and eat steps that the last three tests share, and
 * Item, Candles and PlaceTwoCandles work on that scene.
 */
using System.Linq;
using StrawberryWatermelonCake;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // StrawberryWatermelonCake Step12–Step18, the decoration (Step20/21/22) and StepEatFood
    public class StrawberryWatermelonCakeStepsBTests : GameTest
    {
        /// <summary>
        /// Every step object lives under this prefix, so a spec line such as "{S}Step13 -" becomes
        /// "Module/Steps/Step13 -".
        /// </summary>
        const string S = "Module/Steps/";

        /// <summary>
        /// Each test calls this before Build, so the module exists first. The asset urls in
        /// Decoration's spec also start with the same "cake1/" root.
        /// </summary>
        StrawberryWatermelonCake.StrawberryWatermelonCake Cake() => BuildModule<StrawberryWatermelonCake.StrawberryWatermelonCake>("cake1/");

        /// <summary>
        /// The tolerance is 0.01 world units in distance, so (3.205, 0) still matches (3.2, 0); the
        /// failure message prints both vectors.
        /// </summary>
        static void At(Vector3 want, Vector3 got) => Assert.True(Vector3.Distance(want, got) < 0.01f, got + " is not " + want);

        /// <summary>
        /// Fetches component T from the active step's object, which is how the Step14 and Step16
        /// tests reach the spoon handlers they wire up.
        /// </summary>
        static T Step<T>(string n) where T : Component => ActiveStep(n).GetComponent<T>();

        // a knife, and food with a line per cut ("Line/LineN" with Start/End) and the pieces "Cut/N"
        static string Cutting(string step, int cuts, string extra = "") =>
            $"{S}{step} StrawberryWatermelonCake.{step} -\n{S}{step}/Knife SpriteRenderer DynamicAsset SpriteDrag BoxCollider2D @-8,-3\n{S}{step}/line -\n" +
            string.Concat(Enumerable.Range(1, cuts).Select(i =>
                $"{S}{step}/food/Line/Line{i} @0,{i - 1}\n{S}{step}/food/Line/Line{i}/Start @-2,0\n{S}{step}/food/Line/Line{i}/End @2,0\n" +
                $"{S}{step}/food/Cut/{2 * i - 1}\n{S}{step}/food/Cut/{2 * i}\n")) + extra;

        // drags the knife once per line; each cut shows its guide, then the knife comes back for the next
        static void Cut(Transform step, int cuts)
        {
            // The knife is looked up by name directly under the given step, not under its food.
            var knife = step.Find("Knife");
            Run(0.1f);
            // The wait allows up to 3 seconds for the step to enable dragging. By then the knife
            // must have moved from its spec x of -8 to x = 0, as the next line checks.
            Assert.True(Engine.RunUntil(() => knife.GetComponent<SpriteDrag>().enabled, 3));
            Assert.Equal(0, knife.position.x, 3);
            for (int i = 1; i <= cuts; i++)
            {
                // A cut is a press at the knife's current position followed by a move one unit up.
                Engine.PointerDown(knife.position); Run(0.04f);
                Engine.PointerMove(knife.position + Vector3.up); Run(0.04f);
                // While the drag is still held, both this cut's guide line and the step's shared
                // "line" object must be showing.
                Assert.True(step.Find("food/Line/Line" + i).gameObject.activeSelf && step.Find("line").gameObject.activeSelf);
                Engine.PointerUp(); Run(0.1f);
                // After release the step has up to 3 seconds to hide the guide of the line that
                // was just cut.
                Assert.True(Engine.RunUntil(() => !step.Find("food/Line/Line" + i).gameObject.activeSelf, 3));
                // Between cuts the knife must become draggable again; after the last cut there is
                // no wait.
                if (i < cuts) Assert.True(Engine.RunUntil(() => knife.GetComponent<SpriteDrag>().enabled, 3));
            }
        }

        // presses, drags to a point and holds there, then lets go
        static void DragHold(Vector3 from, Vector3 to, float seconds)
        {
            Engine.PointerDown(from); Run(0.04f);
            // Ten moves of 0.02 seconds each follow a straight line; at i = 5 the pointer is
            // halfway between from and to. The drag therefore takes about 0.2 seconds before the
            // hold starts.
            for (int i = 1; i <= 10; i++) { Engine.PointerMove(Vector3.Lerp(from, to, i / 10f)); Run(0.02f); }
            Run(seconds);
            // The extra 0.1 seconds after release gives the step time to react to the drag ending
            // before the caller asserts.
            Engine.PointerUp(); Run(0.1f);
        }

        // the scene joins the spoon's drag begin and end to the step's spoon begin/end; the spoon is held over the
        // bowl past full: the step stops the spoon, its hint and the pouring loop there, and Next shows once
        static void HoldSpoonUntilFull(string spoon, System.Action begin, System.Action end)
        {
            // The handlers are added with +=, so they run alongside whatever the drag already
            // calls; the drag's own argument is ignored.
            Get<SpriteDrag>(spoon).OnBeginDragAction += _ => begin();
            Get<SpriteDrag>(spoon).OnEndDragAction += _ => end();
            // The spoon is held over the origin for 6 seconds, which the tests rely on being
            // longer than the time the step needs to fill the bowl.
            DragHold(Find(spoon).position, Vector3.zero, 6);
            // The hint is looked up as a sibling of the spoon, under the same step object.
            Assert.False(Find(spoon).parent.Find("hint").gameObject.activeSelf);
            Assert.False(Playing("Sounds/Pouring sauce"));
        }

        // after Next the following step shows no Next of the last one's
        static void NextNotShownAgainIn(string step)
        {
            Next();
            Assert.NotNull(ActiveStep(step));
            // The one-second wait lets any delayed Next from the previous step surface before the
            // check.
            Run(1);
            Assert.False(NextShown());
        }

        [Fact]
        public void Step12CutsTheWatermelonAlongEachLineThenStep13()
        {
            Cake();
            Build(Cutting("Step12", 2) + $"{S}Step13 -");
            // With copy: true the active step is a copy of the spec object, and the lookups below
            // go through ActiveStep rather than the spec path.
            EnterStep("12", copy: true);
            var step = ActiveStep("12");
            // The position of the second piece is taken before cutting. After the two cuts it must
            // sit 0.1 lower than this.
            var cut2 = step.Find("food/Cut/2").position;
            Cut(step, 2);
            At(cut2 - new Vector3(0, 0.1f), step.Find("food/Cut/2").position);
            Next();
            Assert.NotNull(ActiveStep("13"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step13DragsTheWatermelonOntoTheCakeThenStep14()
        {
            Cake();
            Build($@"{S}Step13 StrawberryWatermelonCake.Step13 - mix=MixInMold
{S}Step13/Mold SpriteRenderer SpriteDrag BoxCollider2D @-3,0
{S}Step13/MixInMold SpriteRenderer SpriteDrag BoxCollider2D @3,-2
{S}Step13/plate @0,-3
{S}Step13/cake @0,-1
{S}Step14 -");
            EnterStep("13");
            Run(0.1f);
            var mix = Find(S + "Step13/MixInMold");
            // The mix is dragged before the mold. The step refuses that order, so after 1.2
            // seconds the mix is back at its spec position (3,-2).
            Drag(S + "Step13/MixInMold", new Vector3(0, 0));
            Run(1.2f);
            At(new Vector3(3, -2), mix.position);
            // the mold comes first, as the finger shows: dragged onto the cake it goes down
            Drag(S + "Step13/Mold", new Vector3(0, 0));
            Run(1.2f);
            // Once the mold is dropped onto the cake it ends far below the view, at y = -11.36.
            At(new Vector3(0, -11.36f), Find(S + "Step13/Mold").position);
            Drag(S + "Step13/MixInMold", new Vector3(0, 0));
            Run(1.2f);
            // Now the mix is accepted; it settles at (0,-0.25) and the watermelon ingredient is
            // ticked.
            At(new Vector3(0, -0.25f), mix.position);
            Assert.True(Ticked(MenuUI.Ingredient.watermelon1kg));
            Next();
            // The step after a Next is an instantiated copy, so its name carries "(Clone)".
            Assert.Equal("Step14(Clone)", ActiveStep("14").name);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step14SpoonHeldOverTheBowlFillsItThenStep15()
        {
            Cake();
            Build($@"{S}Step14 StrawberryWatermelonCake.Step14 -
{S}Step14/bowl @0,-1
{S}Step14/sugar1 @-8,2
{S}Step14/SugarSpoon SpriteRenderer SpriteDrag BoxCollider2D @-8,0
{S}Step14/SugarSpoon/sugarInSpoon -
{S}Step14/sugarInBowl SpriteRenderer -
{S}Step14/hint SpriteRenderer -
{S}Step14/cake
{S}Step15 -");
            EnterStep("14", copy: true);
            var step = Step<Step14>("14");
            var spoon = S + "Step14(Clone)/SugarSpoon";
            Run(0.1f);
            // The step keeps the UI locked while it brings things in, and input is only sent once
            // the lock is released, within 3 seconds.
            Assert.True(Engine.RunUntil(() => !UIManager.instance.isLocked, 3));
            // The spoon has moved in from (-8,0) to (3.2,0), and sugar1 has moved from x = -8 to
            // 2.18.
            At(new Vector3(3.2f, 0), Find(spoon).position);
            Assert.Equal(2.18f, Find(S + "Step14(Clone)/sugar1").position.x, 3);
            HoldSpoonUntilFull(spoon, step.OnManualSpoonBegin, step.OnManualSpoonEnd);
            var fill = Get<SpriteRenderer>(S + "Step14(Clone)/sugarInBowl");
            // A full bowl means the sugar in the bowl is active and fully opaque.
            Assert.True(fill.gameObject.activeSelf && fill.color.a >= 1);
            NextNotShownAgainIn("15");
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step15PutsTheTopLayerOnTheCakeThenStep16()
        {
            Cake();
            Build($@"{S}Step15 StrawberryWatermelonCake.Step15 -
{S}Step15/cakeUp SpriteRenderer SpriteDrag BoxCollider2D @-8,3
{S}Step15/plate
{S}Step15/cake @1,-2
{S}Step16 -");
            EnterStep("15");
            var up = S + "Step15/cakeUp";
            // After 1.1 seconds the top layer has moved from (-8,3) to (1,3), directly above the
            // cake at x = 1.
            Run(1.1f);
            At(new Vector3(1, 3), Find(up).position);
            Drag(up, new Vector3(1, 0));
            Run(1.1f);
            // Dropped at (1,0), the layer lands at (1,-0.4) on the cake, 1.6 above the cake's own
            // y of -2.
            At(new Vector3(1, -0.4f), Find(up).position);
            Next();
            Assert.NotNull(ActiveStep("16"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step16OpensTheJamAndSpoonsItIntoTheBowlThenStep17()
        {
            Cake();
            Build($@"{S}Step16 StrawberryWatermelonCake.Step16 -
{S}Step16/bowl @0,-1
{S}Step16/sugarBox @-8,0
{S}Step16/sugarBox/cap SpriteRenderer SpriteTouch BoxCollider2D @0,1
{S}Step16/SugarSpoon SpriteRenderer SpriteDrag BoxCollider2D @-8,-3
{S}Step16/SugarSpoon/sugarInSpoon SpriteRenderer TextureSwitch -
{S}Step16/sugarInBowl SpriteRenderer -
{S}Step16/hint SpriteRenderer -
{S}Step16/cake
{S}Step17 -");
            EnterStep("16");
            var step = Step<Step16>("16");
            Run(0.1f);
            Assert.True(Engine.RunUntil(() => !UIManager.instance.isLocked, 3));
            // The lid must be tapped open before the spoon comes in; after 1.1 seconds the cap is
            // above y = 5.76 and the spoon waits at (3.18,-3).
            Tap(S + "Step16/sugarBox/cap");
            Run(1.1f);
            Assert.True(Find(S + "Step16/sugarBox/cap").position.y > 5.76f);
            At(new Vector3(3.18f, -3), Find(S + "Step16/SugarSpoon").position);
            HoldSpoonUntilFull(S + "Step16/SugarSpoon", step.OnManualSpoonBegin, step.OnManualSpoonEnd);
            Assert.True(Get<SpriteRenderer>(S + "Step16/sugarInBowl").color.a >= 1);
            // The jam moves fully from spoon to bowl: the bowl fill is opaque and the spoon's fill
            // is transparent.
            Assert.True(Get<SpriteRenderer>(S + "Step16/SugarSpoon/sugarInSpoon").color.a <= 0);
            // The spec gives sugarInBowl no particle system, so the single one found here is
            // created by the step.
            Assert.Single(Find(S + "Step16/sugarInBowl").GetComponentsInChildren<Particle2DSystem>());
            NextNotShownAgainIn("17");
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// Two cuts, plus a board, a plate that starts off to the right at (8,-2), a particle
        /// effect, and a hidden fruitInCake with one sprite child.
        /// </summary>
        static string Strawberries(string step) => Cutting(step, 2, $@"{S}{step}/board SpriteRenderer
{S}{step}/plate @8,-2
{S}{step}/fruitParticle Particle2DSystem
{S}{step}/fruitInCake -
{S}{step}/fruitInCake/1 SpriteRenderer
");

        // cuts the strawberries; they drop onto the cake that comes in on its plate
        static void CutStrawberries(string step)
        {
            var s = ActiveStep(step);
            Cut(s, 2);
            // The falling fruit effect may take up to 7 seconds to start, since the plate with the
            // cake has to arrive first.
            Assert.True(Engine.RunUntil(() => s.Find("fruitParticle").GetComponent<Particle2DSystem>().isPlaying, 7));
            // The plate has moved from x = 8 to x = 0 under the falling fruit.
            Assert.Equal(0, s.Find("plate").position.x, 3);
            Assert.True(Engine.RunUntil(() => Ticked(MenuUI.Ingredient.friut200g), 3));
            Assert.True(s.Find("fruitInCake").gameObject.activeSelf && s.Find("fruitInCake/1").GetComponent<SpriteRenderer>().color.a >= 1);
            // By the time the fruit shows in the cake, the effect has stopped playing.
            Assert.False(s.Find("fruitParticle").GetComponent<Particle2DSystem>().isPlaying);
        }

        [Fact]
        public void Step17CutsStrawberriesOntoTheCakeThenStep18()
        {
            Cake();
            Build(Strawberries("Step17") + $"{S}Step18 -");
            EnterStep("17");
            CutStrawberries("17");
            Next();
            Assert.NotNull(ActiveStep("18"));
            Assert.Empty(Engine.errors);
        }

        // no class of this cake is a Step19: Step18 hands on to the scene's object of that name
        [Fact]
        public void Step18CutsAgainThenTheScenesStep19()
        {
            Cake();
            Build(Strawberries("Step18") + $"{S}Step19 -");
            EnterStep("18");
            CutStrawberries("18");
            Next();
            Assert.NotNull(ActiveStep("19"));
            Assert.Empty(Engine.errors);
        }

        // ---- the decoration (Step20 with Step21 and Step22 on the same object) and the eat step ----

        const string D = S + "Step20/", Items = D + "Canvas/itemBox/scrollRect/itemsParent";

        // the cake is at (0,-2.5); the bars and items are UI far above; a candle comes in at (-3,2)
        void Decoration()
        {
            Cake();
            // "plate1", "plate2" and "flower1" are followed by "candles1" to "candles6", nine
            // icons in all.
            foreach (var icon in new[] { "plate1", "plate2", "flower1" }.Concat(Enumerable.Range(1, 6).Select(i => "candles" + i)))
                Engine.Register("ui/decoration/icon/" + icon.TrimEnd('1', '2', '3', '4', '5', '6') + "/" + icon, Solid(Color.white));
            Engine.Prefab("Prefabs/LockGame", go => go.AddComponent<RectTransform>());
            Engine.Prefab("IapPopUp", go =>
            {
                var b = new GameObject("btnAllLevel");
                b.transform.SetParent(go.AddComponent<RectTransform>());
                go.AddComponent<IapPopUp>().btnAllLevel = b.AddComponent<UnityEngine.UI.Button>();
            });
            // Step20, Step21 and Step22 share one object. The eat step's Base and Deco painters
            // point their screen capture at the eat step's own capture object.
            Build($@"{S}Step20 StrawberryWatermelonCake.Step20 StrawberryWatermelonCake.Step21 StrawberryWatermelonCake.Step22 AudioSource - icePaths=cake1/deco/ice1.png deco=Game/Tool/Decorations candlesBase=Game/Tool/Candles
{D}Canvas/DragRect RectTransform
{D}Canvas/decoSortBox/sortParent/Plate RectTransform Image Toggle @-100,450
{D}Canvas/decoSortBox/sortParent/Flower RectTransform Image Toggle @100,450
{D}Canvas/candleSortBox -
{D}Canvas/candleSortBox/candleSortParent/Candles RectTransform Image Toggle @-100,450
{D}Canvas/candleSortBox/candleSortParent/SparklingCandles RectTransform Image Toggle @100,450
{D}Canvas/itemBox/scrollRect RectTransform @0,300 sizeDelta=600:100
{D}Canvas/itemBox/scrollRect/itemsParent RectTransform GridLayoutGroup
{D}Canvas/itemBox/scrollItem RectTransform Image Button -
{D}Canvas/itemBox/scrollItem/Icon RectTransform Image
{D}Game/Tool/Decorations/Ice1 SpriteRenderer DynamicAsset -
{D}Game/Tool/Decorations/Deco
{D}Game/Tool/Decorations/sprinkles DecorationContainer
{D}Game/Tool/Decorations/syrup SpriteRenderer DynamicAsset url=cake1/deco/syrup1.png -
{D}Game/Tool/Mold/plate SpriteRenderer DynamicAsset url=cake1/deco/plate0.png @0,-2.5
{D}Game/Tool/Candles/candles SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=cake1/deco/candles0.png @-3,2 -
{D}Game/Tool/Candles/candles/fire SpriteRenderer CapsuleCollider2D enabled=false enabled_=false
{D}Game/drawSprinkles SpriteRenderer DrawSprinkle PolygonCollider2D @0,-2.5 points=-2:-1.5,2:-1.5,2:1.5,-2:1.5 container=/{D}Game/Tool/Decorations/sprinkles
{D}Game/iceBase SpriteRenderer @0,-2.5
{D}Game/knifeForkBase
{D}Game/decorationBase
{D}decorationCapture ScreenCaptureRect
{D}firegun SpriteRenderer SpriteDrag BoxCollider2D @10,3
{D}firegun/fire ColliderEvent CircleCollider2D @0,1 -
{D}dark -
{D}dark2 RectTransform Image -
{D}hint -
{S}StepEat StrawberryWatermelonCake.StepEatFood - eatItems=Base,Deco
{S}StepEat/Base SpriteRenderer RenderTexturePainter TapEat @0,-2.5 isErase=true screenCaptureRect=/{S}StepEat/screenCaptureRect
{S}StepEat/Deco SpriteRenderer RenderTexturePainter TapEat @0,-2.5 isErase=true screenCaptureRect=/{S}StepEat/screenCaptureRect
{S}StepEat/Candles SpriteRenderer RenderTexturePainter @0,-2.5 isErase=true
{S}StepEat/KnifeFork SpriteRenderer RenderTexturePainter @0,-2.5 isErase=true
{S}StepEat/screenCaptureRect ScreenCaptureRect
{S}StepEat/eatAgain RectTransform Image Button @0,300 -
{S}StepEat/tapEat RectTransform -
");
            var deco = Get<Step20>(D);
            // Both later decoration stages start disabled, so only Step20 reacts until Next moves
            // on.
            deco.GetComponent<Step21>().enabled = deco.GetComponent<Step22>().enabled = false;
            (deco.eatStepBasePainter, deco.eatStepDecorationPainter, deco.eatStepCandlesPainter, deco.eatStepKnifeForkPainter) =
                (Get<RenderTexturePainter>(S + "StepEat/Base"), Get<RenderTexturePainter>(S + "StepEat/Deco"), Get<RenderTexturePainter>(S + "StepEat/Candles"), Get<RenderTexturePainter>(S + "StepEat/KnifeFork"));
            // The true argument also reaches inactive children, so every eat-step sprite,
            // eatAgain's included, gets a plain white sprite.
            foreach (var sr in Find(S + "StepEat").GetComponentsInChildren<SpriteRenderer>(true)) sr.sprite = Solid(Color.white);
            // The ice base is pure red so the capture test can recognize it in the Base painter's
            // pixel at (16,16).
            Get<SpriteRenderer>(D + "Game/iceBase").sprite = Solid(new Color(1, 0, 0, 1));
            // Tapping the sprinkle area drops instances of this Petal prefab, which has a
            // SpriteRenderer and a DropItem.
            Get<DrawSprinkle>(D + "Game/drawSprinkles").dropSprinklePrefab = Engine.Prefab("Petal", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<DropItem>(); }).transform;
            var fire = Find(D + "firegun/fire").GetComponent<ColliderEvent>();
            // The lighter's flame only reaches Step21 through this wire, so a flame touching a
            // candle's fire collider is what calls OnFire.
            Engine.Wire(fire.onColliderEnter, (UnityEngine.Events.UnityAction<GameObject>)deco.GetComponent<Step21>().OnFire);
            // Without this wire, tapping eatAgain would do nothing in the eat test.
            Engine.Wire(Get<UnityEngine.UI.Button>(S + "StepEat/eatAgain").onClick, (UnityEngine.Events.UnityAction)Get<StepEatFood>(S + "StepEat").OnClickEatAgain);
        }

        // the items of the shown bar, laid out in a row as the grid does, once the bar has scrolled in
        static Transform Item(int i)
        {
            // The 1.6 seconds cover the bar scrolling in. The items are then placed 100 apart
            // starting at x = 50, so Item(5) sits at local x = 550.
            Run(1.6f);
            var items = Find(Items).Cast<Transform>().ToList();
            for (int j = 0; j < items.Count; j++) items[j].localPosition = new Vector3(50 + 100 * j, 0);
            return items[i];
        }

        /// <summary>
        /// The first child is the inactive spec candle that placed candles are made from, so it is
        /// skipped and only placed candles are returned.
        /// </summary>
        static Transform[] Candles() => Find(D + "Game/Tool/Candles").Cast<Transform>().Skip(1).ToArray();

        // a plate, Next, a candle, drag it aside to (-5,2), another candle
        static void PlaceTwoCandles()
        {
            // Item 1 of the plate bar is the second plate, which gives the mold the "plate2" url
            // checked later. Item 0 of the candle bar gives "candles1".
            Tap(Item(1).position);
            Next();
            Tap(Item(0).position);
            // The new candle comes in at (-3,2) and is moved to (-5,2), so the second candle, also
            // arriving at (-3,2), does not land on it.
            DragHold(new Vector3(-3, 2), new Vector3(-5, 2), 0.1f);
            Tap(Item(0).position);
        }

        [Fact]
        public void Step20FlowersResetPlateThenCandlesALockedOneOpensTheShopResetClearsTheCandles()
        {
            Decoration();
            EnterStep("20");
            Run(0.1f);
            Tap(D + "Canvas/decoSortBox/sortParent/Flower");
            Tap(Item(0).position);
            // Picking the flower item ticks the petals ingredient before any petal is placed.
            Assert.True(Ticked(MenuUI.Ingredient.dry_flower_petals_50g));
            var petals = Find(D + "Game/Tool/Decorations/sprinkles");
            Tap(new Vector3(0, -2.5f));
            Run(0.5f);
            // One tap on the cake drops ten petals into the sprinkles container within half a
            // second.
            Assert.Equal(10, petals.childCount);
            Assert.True(Engine.RunUntil(() => Find("Canvas/ShopCanvas/Reset").gameObject.activeSelf, 1));
            Tap("Canvas/ShopCanvas/Reset");
            Run(0.1f);
            Assert.Equal(0, petals.childCount);
            // After Reset, with nothing placed, Next stays hidden.
            Assert.False(NextShown());

            Tap(D + "Canvas/decoSortBox/sortParent/Plate");
            PlaceTwoCandles();
            Assert.Equal("cake1/deco/plate2.png", Get<DynamicAsset>(D + "Game/Tool/Mold/plate").url);
            // After the plate is chosen and Next is pressed, the candle bar shows and the
            // plate/flower bar hides, while Step20 is still the active step.
            Assert.True(Find(D + "Canvas/candleSortBox").gameObject.activeSelf && !Find(D + "Canvas/decoSortBox").gameObject.activeSelf);
            var candles = Candles();
            Assert.Equal(2, candles.Length);
            Assert.Equal("cake1/deco/candles1.png", candles[0].GetComponent<DynamicAsset>().url);
            At(new Vector3(-5, 2), candles[0].position);
            At(new Vector3(-3, 2), candles[1].position);
            // Item 5 is a locked candle. Tapping it opens the shop popup and adds no candle, so
            // the count stays at 2.
            Tap(Item(5).position);
            Run(0.4f);
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Assert.Equal(2, Candles().Length);
            Tap("Canvas/ShopCanvas/Reset");
            Run(0.1f);
            Assert.Empty(Candles());
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// A candle counts as lit only if its fire sprite is both enabled and not fully
        /// transparent.
        /// </summary>
        static bool Lit(Transform candle) => candle.Find("fire").GetComponent<SpriteRenderer>().enabled && candle.Find("fire").GetComponent<SpriteRenderer>().color.a > 0;

        [Fact]
        public void Step21LighterLightsEachCandleStep22BlowingPutsThemOutThenTheCakeIsCapturedForStepEat()
        {
            Decoration();
            EnterStep("20");
            PlaceTwoCandles();
            Next();
            var gun = Find(D + "firegun");
            Run(1.1f);
            // The lighter slides in from (10,3) to (2,3).
            At(new Vector3(2, 3), gun.position);
            var candles = Candles();
            // the flame (1 above the lighter) onto the candles' fires at (-2.89,2.55) then (-4.89,2.55)
            DragHold(gun.position, new Vector3(-2.89f, 1.55f), 0.1f);
            // The candle still at (-3,2) was placed second, so index 1 is lit first.
            Assert.True(Lit(candles[1]) && !Lit(candles[0]));
            DragHold(gun.position, new Vector3(-4.89f, 1.55f), 0.1f);
            Assert.True(Lit(candles[0]));
            Next();

            // A steady microphone level of 0.5 stands for blowing.
            Engine.microphoneLevel = 0.5f;
            Run(14);
            // After 14 seconds the scene is dark and both candles still burn; three seconds later
            // both are out and recording has stopped.
            Assert.True(Find(D + "dark").gameObject.activeSelf && Lit(candles[0]) && Lit(candles[1]));
            Run(3);
            Assert.False(Lit(candles[0]) || Lit(candles[1]));
            Assert.False(Microphone.IsRecording(null));
            Next();
            Assert.NotNull(ActiveStep("Eat"));
            // The capture taken on leaving the decoration fills the Base painter, and its red
            // center pixel comes from the ice base.
            Assert.Equal(new Color(1, 0, 0, 1), Get<RenderTexturePainter>(S + "StepEat/Base").texture.GetPixel(16, 16));
            Assert.Empty(Engine.errors);
        }

        // taps over the cake until the item that can be eaten now is eaten
        static void EatOne() { foreach (var x in new[] { -0.5f, 0.5f }) foreach (var y in new[] { -3f, -2f }) Tap(new Vector3(x, y)); Run(0.1f); }

        /// <summary>
        /// Reads the alpha of the painter texture's pixel at (16,16): 0 means that spot has been
        /// erased, 1 means it still shows.
        /// </summary>
        static float Shown(string item) => Get<RenderTexturePainter>(S + "StepEat/" + item).texture.GetPixel(16, 16).a;

        [Fact]
        public void StepEatFoodTapsEatEachItemThenEatAgainRestoresThemAndNextGoesToTheMap()
        {
            // A do-nothing Map scene is registered so that the final Next can load it.
            Engine.RegisterScene("Map", () => { });
            Decoration();
            EnterStep("Eat");
            Run(0.1f);
            // Items are eaten in eatItems order, Base then Deco, so the first round of taps erases
            // only Base.
            EatOne();
            Assert.Equal(0, Shown("Base"));
            Assert.Equal(1, Shown("Deco"));
            var again = Find(S + "StepEat/eatAgain");
            Assert.False(again.gameObject.activeSelf);
            EatOne();
            Assert.Equal(0, Shown("Deco"));
            // eatAgain appears only after the last item is gone, and only after the one-second
            // wait.
            Run(1);
            Assert.True(again.gameObject.activeSelf);
            Tap(again.position);
            Assert.False(again.gameObject.activeSelf);
            // Eat again hides the button and restores both painters to fully shown.
            Assert.Equal(1, Shown("Base"));
            Assert.Equal(1, Shown("Deco"));
            EatOne();
            Assert.Equal(0, Shown("Base"));
            Next();
            Run(0.1f);
            // Once an item has been eaten, Next leaves the step for the Map scene.
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.errors);
        }
    }
}
