/*
 * Xunit tests that play the mirror-cake steps from step 14 through the eating step. Each test
 * builds a scene from a text description under Module/Steps/ and enters a step. It then advances
 * simulated time with Run and fakes taps, drags and held pointers, and checks positions, asset
 * URLs, visibility and an empty Engine.errors. State shared between steps lives on the MirrorCake
 * module that Cake returns (mold, mixColorIndex, mixColor2Index), and tests preset it before
 * EnterStep to steer the URLs a step builds. ColorScene, StirScene and Decoration each build a
 * scene that more than one test or step reuses.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using MirrorCake;

namespace Game.Tests
{
    public class MirrorCakeStepsBTests : GameTest
    {
        /// <summary>
        /// Prefix of every step object; each "~" in a scene description is replaced by it, so
        /// "~Step14/bowl" becomes "Module/Steps/Step14/bowl".
        /// </summary>
        const string S = "Module/Steps/";

        /// <summary>
        /// Builds the module first and then the described objects, and returns the module so a test
        /// can preset its shared fields before entering a step.
        /// </summary>
        MirrorCake.MirrorCake Cake(string lines)
        {
            var m = BuildModule<MirrorCake.MirrorCake>("m/");
            Build(lines.Replace("~", S));
            return m;
        }

        [Fact]
        public void Step14SieveIcingSugarThenStep15()
        {
            Cake(@"
~Step14 MirrorCake.Step14 stepPath=14/ griddle=Griddle flourBag=sugar -
~Step14/bowl @0,-2
~Step14/Griddle EllipseLinearAction SpriteTouch BoxCollider2D @9,0 enabled_=false
~Step14/Griddle/ShakeFlour Particle2DSystem
~Step14/Griddle/flourInGriddle SpriteRenderer
~Step14/Griddle/flourOutGriddle -
~Step14/flourInBowl SpriteRenderer -
~Step14/sugar SpriteDrag BoxCollider2D @6,-1
~Step14/pourFlour Particle2DSystem
~Step15 -");
            // Griddle starts at x 9 and sugar at x 6; after 3 seconds both have slid in, to 0.35
            // and 3 respectively.
            EnterStep("14");
            var g = Find(S + "Step14/Griddle");
            Run(3);
            Assert.Equal(0.35f, g.position.x, 2);
            Assert.Equal(3f, Find(S + "Step14/sugar").position.x, 2);
            // Dropping the sugar onto the griddle is what ticks the icing-sugar ingredient,
            // checked after 5 seconds.
            Drag(S + "Step14/sugar", g.position);
            Run(5);
            Assert.True(Ticked(MenuUI.Ingredient.icing_sugar_5g));
            // Tapping the griddle starts the shake: the ellipse motion is enabled, the flour
            // particles play and flour shows in the bowl.
            Tap(g.position);
            Run(1);
            Assert.True(g.GetComponent<EllipseLinearAction>().enabled);
            Assert.True(g.Find("ShakeFlour").GetComponent<Particle2DSystem>().isPlaying);
            Assert.True(Find(S + "Step14/flourInBowl").gameObject.activeSelf);
            Next();
            Assert.NotNull(ActiveStep("15"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step15PourWaterThenStep16()
        {
            Cake(@"
~Step15 MirrorCake.Step15 stepPath=15/ milkBox=WaterBox -
~Step15/bowl @0,-2
~Step15/WaterBox SpriteTouch BoxCollider2D DynamicAsset @9,0
~Step15/milkInBox SpriteRenderer TextureSwitch path=a,b -
~Step15/milkInBowl SpriteRenderer -
~Step16 -");
            // The box starts at x 9 and has reached x 1 after 2 seconds.
            EnterStep("15");
            var box = Find(S + "Step15/WaterBox");
            Run(2);
            Assert.Equal(1f, box.position.x, 2);
            Tap(box.position);
            Run(1);
            // The tap swaps the box art to its pouring frame under stepPath 15/, and Next swaps it
            // back to frame 0 while the milk in the bowl ends fully opaque.
            Assert.Equal("m/15/water1.png", box.GetComponent<DynamicAsset>().url);
            Assert.True(Find(S + "Step15/milkInBox").gameObject.activeSelf);
            Next();
            Assert.Equal("m/15/water0.png", box.GetComponent<DynamicAsset>().url);
            Assert.Equal(1f, Get<SpriteRenderer>(S + "Step15/milkInBowl").color.a, 2);
            Assert.NotNull(ActiveStep("16"));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// Adds a Progress object with Star1 to Star4 under the step, e.g. for "Step16" the lines
        /// "~Step16/Progress -" and "~Step16/Progress/Star1 -" through "~Step16/Progress/Star4 -";
        /// the stir tests expect Star4 shown when a stir is done.
        /// </summary>
        static string Stars(string step) =>
            $"~{step}/Progress -\n" + string.Concat(Enumerable.Range(1, 4).Select(i => $"~{step}/Progress/Star{i} -\n"));

        // holds a tool at a place (the child keeps the finger down), runs, then lets go
        static void HoldAt(Transform tool, Vector3 to, float seconds)
        {
            // Each phase runs 0.1 seconds around the hold, so the whole call advances time by
            // seconds + 0.2; the pointer goes down at the tool and up at the target.
            Engine.PointerDown(tool.position); Run(0.1f);
            Engine.PointerMove(to); Run(seconds);
            Engine.PointerUp(); Run(0.1f);
        }

        [Fact]
        public void Step16WhiskWithSpoonThenCopyOfStep18()
        {
            Cake(@"
~Step16 MirrorCake.Step16 stepPath=16/ spoon1=Spoon1 spoon2=Spoon2 -
~Step16/bowl BoxCollider2D ColliderEvent @-2,-1 size=3:2
~Step16/bowl/batter SpriteRenderer
~Step16/Spoon1 SpriteTouch SpriteDrag BoxCollider2D @10,1
~Step16/Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,-1
~Step16/mixtureInBowl SpriteRenderer DynamicAsset -
" + Stars("Step16") + @"
~Step18 -");
            var step = Get<Step16>(S + "Step16");
            // The scene sets up no listeners of its own, so the test wires the bowl's
            // collider-enter to start the spoon and the end of Spoon2's drag to stop it.
            Engine.Wire(Get<ColliderEvent>(S + "Step16/bowl").onColliderEnter, (UnityAction<GameObject>)(go => step.OnManualSpoonBegin()));
            Get<SpriteDrag>(S + "Step16/Spoon2").OnEndDragAction += _ => step.OnManualSpoonEnd();
            EnterStep("16");
            Run(2);
            // Spoon2 slides in from x 10 to x 2 in the first 2 seconds.
            Assert.Equal(2f, Find(S + "Step16/Spoon2").position.x, 2);
            // Holds the whisk over the bowl at (-2,-1) for 17 seconds, enough for the mix to
            // finish before the pointer is released.
            HoldAt(Find(S + "Step16/Spoon2"), new Vector3(-2, -1), 17);
            Assert.Equal("m/16/blender1_1.png", Get<DynamicAsset>(S + "Step16/Spoon2").url);   // the whisk stopped when done
            // Spoon1 is expected at 6 + 7.68 = 13.68.
            Assert.Equal(6f + 7.68f, Find(S + "Step16/Spoon1").position.x, 2);
            Assert.Equal("m/16/mixture_mix1_3.png", Get<DynamicAsset>(S + "Step16/mixtureInBowl").url);
            Assert.False(Get<SpriteRenderer>(S + "Step16/bowl/batter").enabled);
            Assert.True(Find(S + "Step16/Progress/Star4").gameObject.activeSelf);
            Next();
            // Step 18 is entered as a clone (Unity names instantiated copies "(Clone)") and the
            // step 16 object no longer exists after Next.
            Assert.Equal("Step18(Clone)", ActiveStep("18").name);
            Assert.Null(Find(S + "Step16"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step18PourIntoTwoCupsThenCopyOfStep19()
        {
            Cake(@"
~Step18 MirrorCake.Step18 sugarInPots=pot1,pot2 -
~Step18/box SpriteTouch BoxCollider2D @10,0
~Step18/pot1 SpriteRenderer @-3,-2
~Step18/pot2 SpriteRenderer @1,-2
~Step18/pourFlour Particle2DSystem
~Step19 -");
            // With copy: true, EnterStep hands back the cloned step's transform, and the
            // assertions find children through it.
            var step = EnterStep("18", copy: true);
            var box = step.Find("box");
            Run(1.5f);
            foreach (var pot in new[] { "pot1", "pot2" })
            {
                // The box stops one unit right of the pot it pours into: pot1 at -3 puts it at -2,
                // pot2 at 1 puts it at 2.
                Assert.Equal(step.Find(pot).position.x + 1, box.position.x, 2);
                Tap(box.position);
                Run(1.5f);
                Assert.True(step.Find("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
                Run(3);
                Assert.Equal(1f, step.Find(pot).GetComponent<SpriteRenderer>().color.a, 2);
            }
            Next();
            Assert.Equal("Step19(Clone)", ActiveStep("19").name);
            // Uses == rather than Assert.Null so that a destroyed object counts as null under
            // Unity's equality override.
            Assert.True(step == null);
            Assert.Empty(Engine.errors);
        }

        // Step19/Step21: the cups, the colour list (items "1".."3", locked from idx 4) and the bottle, a button as the scene has it
        static string ColorScene(string n) => $@"
~Step{n} MirrorCake.Step{n} stepPath={n}/ itemParent=scrollRect/Items itemsParent=scrollRect/Items -
~Step{n}/bowl @-4,-2
~Step{n}/bowl/ColorInLittleBowl SpriteRenderer DynamicAsset @-1,0 -
~Step{n}/bowl/ColorInLittleBowl2 SpriteRenderer DynamicAsset @1,0 -
~Step{n}/bowl2 @3,-2
~Step{n}/bowl2/Mixture DynamicAsset
~Step{n}/scrollRect RectTransform @0,4 sizeDelta=10:2
~Step{n}/scrollRect/Items RectTransform sizeDelta=3:1
~Step{n}/scrollRect/Items/1 RectTransform Image Button @-1,0 sizeDelta=1:1
~Step{n}/scrollRect/Items/2 RectTransform Image Button @0,0 sizeDelta=1:1
~Step{n}/scrollRect/Items/3 RectTransform Image Button @1,0 sizeDelta=1:1
~Step{n}/colorBottle RectTransform Image Button SpriteTouch BoxCollider2D DynamicAsset sizeDelta=1:2 -
~Step{n}/colorBottle/BottleCap
~Step{n}/colorInBottle DynamicAsset -";

        // picks colour "1" (index 0), taps the bottle, which pours into both cups
        static void PickColorAndPour(Transform step)
        {
            // After 3 seconds the item row has scrolled to x -3.5.
            Run(3);
            Assert.Equal(-3.5f, step.Find("scrollRect/Items").position.x, 2);
            // Tapping item "1" picks colour index 0 and hides that item's image.
            Tap(step.Find("scrollRect/Items/1").position);
            Assert.False(step.Find("scrollRect/Items/1").GetComponent<UnityEngine.UI.Image>().enabled);
            Run(1.5f);
            var bottle = step.Find("colorBottle");
            // The bottle moves to (1,0.5) within 1.5 seconds and shows the art for colour 0.
            Assert.Equal(new Vector3(1, 0.5f), bottle.position);
            Assert.EndsWith("food_coloring_bottle/coloring0.png", bottle.GetComponent<DynamicAsset>().url);
            Tap(bottle.position);
            // Three seconds after the bottle tap, both cups show frame 1 of colour 0.
            Run(3);
            foreach (var cup in new[] { "bowl/ColorInLittleBowl", "bowl/ColorInLittleBowl2" })
                Assert.EndsWith("cup_mix/mix0_1.png", step.Find(cup).GetComponent<DynamicAsset>().url);
        }

        [Fact]
        public void Step19ChooseColorPourIntoCupsThenCopyOfStep20()
        {
            var cake = Cake(ColorScene("19") + "\n~Step20 -");
            var step = EnterStep("19", copy: true);
            // The bottle button's click is wired here because the scene gives it no listener.
            Engine.Wire(step.Find("colorBottle").GetComponent<UnityEngine.UI.Button>().onClick, (UnityAction)step.GetComponent<Step19>().OnColorBottleAction);
            PickColorAndPour(step);
            // After pouring, bowl2 has moved right to 3 + 7.68 = 10.68 and the cups' bowl has
            // moved from -4 to 0.
            Assert.Equal(3 + 7.68f, step.Find("bowl2").position.x, 2);
            Assert.Equal(0f, step.Find("bowl").position.x, 2);
            Next();
            // Next ticks the food colouring and stores the picked index "0" in mixColorIndex[0],
            // where step 20 reads it.
            Assert.True(Ticked(MenuUI.Ingredient.food_coloring2x3));
            Assert.Equal("0", cake.mixColorIndex[0]);
            Assert.Equal("Step20(Clone)", ActiveStep("20").name);
            Assert.Empty(Engine.errors);
        }

        // Step20/Step21_1: stir the cup with the stick (the scene starts mixing when the stick reaches the cup)
        static string StirScene(string n) => $@"
~Step{n} MirrorCake.Step{n} stepPath={n}/ spoon2=Spoon2 -
~Step{n}/bowl BoxCollider2D ColliderEvent @-2,-1 size=3:2
~Step{n}/bowl/ColorInLittleBowl SpriteRenderer DynamicAsset
~Step{n}/bowl/ColorInLittleBowl2 SpriteRenderer DynamicAsset
~Step{n}/Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,0
~Step{n}/mixtureInBowl SpriteRenderer DynamicAsset -
" + Stars("Step" + n);

        /// <summary>
        /// begin runs when anything enters the bowl's collider, url is the cup-mix prefix of the
        /// preset colour, and end stands in for releasing the stick.
        /// </summary>
        static void Stir(Transform step, UnityAction begin, UnityAction end, string url)
        {
            Engine.Wire(step.Find("bowl").GetComponent<ColliderEvent>().onColliderEnter, (UnityAction<GameObject>)(go => begin()));
            Run(2);
            var stick = step.Find("Spoon2");
            // The stick arrives at local x 2 from x 10 after 2 seconds, and cup 2 already shows
            // frame 1 of the colour.
            Assert.Equal(2f, stick.localPosition.x, 2);
            Assert.Equal(url + "_1.png", step.Find("bowl/ColorInLittleBowl2").GetComponent<DynamicAsset>().url);
            // During the 17-second hold the stick keeps frame 0; only end() switches it to frame
            // 1.
            HoldAt(stick, step.Find("bowl").position, 17);
            Assert.EndsWith("stick0.png", stick.GetComponent<DynamicAsset>().url);
            end();
            Assert.EndsWith("stick1.png", stick.GetComponent<DynamicAsset>().url);
            // After the stir the bowl mixture shows frame 4, cup 1's sprite is off and the fourth
            // star is up.
            Assert.Equal(url + "_4.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Assert.False(step.Find("bowl/ColorInLittleBowl").GetComponent<SpriteRenderer>().enabled);
            Assert.True(step.Find("Progress/Star4").gameObject.activeSelf);
        }

        [Fact]
        public void Step20StirCupOfColourOneThenCopyOfStep21()
        {
            var cake = Cake(StirScene("20") + "~Step21 -");
            // Presetting colour "2" makes the URLs of step 20 use mix2.
            cake.mixColorIndex[0] = "2";
            var step = EnterStep("20", copy: true);
            var s20 = step.GetComponent<Step20>();
            Stir(step, s20.OnManualSpoonBegin, s20.OnManualSpoonEnd, "m/20/cup_mix/mix2");
            Next();
            Assert.Equal("Step21(Clone)", ActiveStep("21").name);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step21ChooseSecondColourThenStep21_1()
        {
            var cake = Cake(ColorScene("21") + "\n~Step21_1 -");
            // The first colour "2" decides the finished mixture shown in bowl2 (mix2_4) while the
            // second colour is picked.
            cake.mixColorIndex[0] = "2";
            var step = EnterStep("21", copy: true);
            Engine.Wire(step.Find("colorBottle").GetComponent<UnityEngine.UI.Button>().onClick, (UnityAction)step.GetComponent<Step21>().OnColorBottleAction);
            PickColorAndPour(step);
            Assert.Equal("m/21/cup_mix/mix2_4.png", step.Find("bowl2/Mixture").GetComponent<DynamicAsset>().url);
            // In this step bowl2 moves left instead, to 3 - 7.68 = -4.68.
            Assert.Equal(3 - 7.68f, step.Find("bowl2").position.x, 2);
            Next();
            Assert.True(Ticked(MenuUI.Ingredient.vanilla2drops));
            // The second pick goes into mixColor2Index and leaves the first colour at "2".
            Assert.Equal("0", cake.mixColor2Index[0]);
            Assert.Equal("2", cake.mixColorIndex[0]);
            // Step 21_1 is reached without a clone, so its name keeps no suffix.
            Assert.Equal("Step21_1", ActiveStep("21_1").name);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step21_1StirCupOfColourTwoThenStep22()
        {
            var cake = Cake(StirScene("21_1") + "~Step22 -");
            // Presetting the second colour "3" makes the stir use mix3.
            cake.mixColor2Index[0] = "3";
            var step = EnterStep("21_1");
            var s21 = step.GetComponent<Step21_1>();
            Stir(step, s21.OnManualSpoonBegin, s21.OnManualSpoonEnd, "m/21_1/cup_mix/mix3");
            Next();
            Assert.NotNull(ActiveStep("22"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step22PourBothGlazesOntoTheMouldsCakeThenStep23()
        {
            var cake = Cake(@"
~Step22 MirrorCake.Step22 stepPath=22/ sugarInCake=jam1,jam2 cup=Cup1,Cup2 fall=fall1,fall2 -
~Step22/bowl @0,-1
~Step22/butterInBowl DynamicAsset
~Step22/creamInCake DynamicAsset
~Step22/jam1 SpriteRenderer DynamicAsset TextureSwitch path=a,b,c enabled=false
~Step22/jam2 SpriteRenderer DynamicAsset enabled=false
~Step22/Cup1 SpriteDrag SpriteTouch BoxCollider2D @-5,-3
~Step22/Cup1/Mixture DynamicAsset
~Step22/Cup2 SpriteDrag SpriteTouch BoxCollider2D @5,-3
~Step22/Cup2/Mixture DynamicAsset
~Step22/fall1 DynamicAsset TextureSwitch path=a,b -
~Step22/fall2 DynamicAsset TextureSwitch path=a,b -
~Step23 -");
            // Mould "2" and colours "1" and "3" show up in the URLs checked below: mould folder 2,
            // fall_jam1 and jam3 for the second glaze.
            cake.mold[0] = "2"; cake.mixColorIndex[0] = "1"; cake.mixColor2Index[0] = "3";
            var step = EnterStep("22");
            Run(0.1f);
            // Reads the current asset URL of a child of the step.
            string Url(string o) => step.Find(o).GetComponent<DynamicAsset>().url;
            Assert.Equal("m/10/2.png", Url("butterInBowl"));
            Assert.Equal("m/13/2cream_1.png", Url("creamInCake"));
            Assert.Equal("m/18_21/cup_mix/mix3_4.png", Url("Cup2/Mixture"));
            Assert.Equal("m/22_23/fall_jam/fall_jam1_1.png", Url("fall1"));
            Assert.Equal("m/22_23/2/jam3_1.png", Url("jam2"));
            // The first glaze's frame list is built at entry; its third frame (path[2]) is jam1_3
            // for mould 2.
            Assert.Equal("m/22_23/2/jam1_3.png", step.Find("jam1").GetComponent<TextureSwitch>().path[2]);
            foreach (var (cup, jam) in new[] { ("Cup1", "jam1"), ("Cup2", "jam2") })
            {
                // Dropping a cup at the centre makes it settle at (0,0.5) within 1.1 seconds,
                // where a tap starts the pour.
                Drag(S + "Step22/" + cup, new Vector3(0, 0));
                Run(1.1f);
                Assert.Equal(new Vector3(0, 0.5f), step.Find(cup).position);
                Tap(step.Find(cup).position);
                Run(2);
                // cup.Substring(3) takes the digit after "Cup", so Cup1 shows fall1 and Cup2 shows
                // fall2 two seconds after the tap.
                Assert.True(step.Find("fall" + cup.Substring(3)).gameObject.activeSelf);
                Run(5);
                // Five seconds later the glaze under that cup is enabled and fully opaque.
                Assert.Equal(1f, step.Find(jam).GetComponent<SpriteRenderer>().color.a, 2);
                Assert.True(step.Find(jam).GetComponent<SpriteRenderer>().enabled);
            }
            Next();
            Assert.NotNull(ActiveStep("23"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step23RubTheGlazesTogetherThenStep25()
        {
            var cake = Cake(@"
~Step23 MirrorCake.Step23 stepPath=22_23/ sugarInCake=jam1,jam2 -
~Step23/stick SpriteDrag BoxCollider2D @9,-2
~Step23/dough SpriteRenderer DynamicAsset
~Step23/jam1 SpriteRenderer DynamicAsset
~Step23/jam2 SpriteRenderer DynamicAsset SpriteMask @0,1
~Step25 -");
            // Same mould and colours as step 22, so the glazes get jam1_3, flower_jam3 and jam3_1
            // under the mould-2 folder.
            cake.mold[0] = "2"; cake.mixColorIndex[0] = "1"; cake.mixColor2Index[0] = "3";
            var mat = new Material();
            // The step loads its masking material under this key; the test registers its own so it
            // can read the clip rectangle the step writes.
            Engine.Register("image/cake3/22_23/2/MoldMat", mat);
            var step = EnterStep("23");
            Run(1.1f);
            string Url(string o) => step.Find(o).GetComponent<DynamicAsset>().url;
            Assert.Equal("m/22_23/2/jam1_3.png", Url("jam1"));
            Assert.Equal("m/22_23/2/flower_jam3.png", Url("jam2"));
            Assert.Equal("m/22_23/2/jam3_1.png", Url("dough"));
            Assert.Same(mat, step.Find("jam2").GetComponent<SpriteRenderer>().material);
            Assert.Equal(new Vector4(-2.285f, -0.52f, 2.285f, 2.52f), mat.GetVector("_ClipRect"));
            var stick = step.Find("stick");
            // The stick slides in from x 9 to 1.78 within 1.1 seconds.
            Assert.Equal(1.78f, stick.position.x, 2);
            // Rubbing over the centre for 2.5 seconds fades the dough and the flower glaze to
            // about half (checked to one digit).
            HoldAt(stick, new Vector3(0, 0), 2.5f);
            Assert.Equal(0.5f, step.Find("dough").GetComponent<SpriteRenderer>().color.a, 1);
            Assert.Equal(0.5f, step.Find("jam2").GetComponent<SpriteRenderer>().color.a, 1);
            // Another 3 seconds at (1,0) fade the dough out completely.
            HoldAt(stick, new Vector3(1, 0), 3);
            Assert.Equal(0f, step.Find("dough").GetComponent<SpriteRenderer>().color.a, 2);
            Next();
            Assert.NotNull(ActiveStep("25"));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// Path prefixes of the decoration step and the eating step.
        /// </summary>
        const string D = S + "Step25/", E = S + "StepEat/";

        // the eating step: the base and the decoration are eaten; candles and knife and fork are only shown
        const string EatScene = @"
~StepEat MirrorCake.StepEatFood eatItems=Base,Deco -
~StepEat/Base SpriteRenderer RenderTexturePainter TapEat @0,-2 isErase=true brushSize=1 screenCaptureRect=/Module/Steps/StepEat/screenCaptureRect
~StepEat/Deco SpriteRenderer RenderTexturePainter TapEat @0,-2 isErase=true brushSize=1 screenCaptureRect=/Module/Steps/StepEat/screenCaptureRect
~StepEat/Candles SpriteRenderer RenderTexturePainter @0,-2 isErase=true
~StepEat/KnifeFork SpriteRenderer RenderTexturePainter @0,-2 isErase=true
~StepEat/screenCaptureRect ScreenCaptureRect
~StepEat/eatAgain RectTransform Image Button @0,4 sizeDelta=2:1 -
~StepEat/tapEat RectTransform -";

        static void EatItemsShow(Sprite sprite)
        {
            // GetComponentsInChildren(true) includes inactive children, so every renderer of the
            // eating step, hidden ones too, gets the given sprite.
            foreach (var sr in Find(E).GetComponentsInChildren<SpriteRenderer>(true)) sr.sprite = sprite;
            // The eat-again button has no listener in the scene, so the test wires it to the eat
            // step.
            Engine.Wire(Get<UnityEngine.UI.Button>(E + "eatAgain").onClick, (UnityAction)Get<StepEatFood>(E).OnClickEatAgain);
        }

        // the decoration object (Step25, with Step26 and Step27 off) at the cake (0,-2); bars and items on the top row;
        // candle icons 1-6 (the 6th locked), sparkling 1-4 (the 4th locked); a candle comes in at (-3,1)
        MirrorCake.MirrorCake Decoration()
        {
            // Registers icon sprites candles1 to candles6 and sparklingcandles1 to
            // sparklingcandles4 that the item bar loads.
            foreach (var (sort, n) in new[] { ("candles", 6), ("sparklingcandles", 4) })
                for (int i = 1; i <= n; i++) Engine.Register($"ui/decoration/icon/{sort}/{sort}{i}", Solid(Color.white));
            Engine.Prefab("Prefabs/LockGame", go => go.AddComponent<RectTransform>());
            // The shop popup prefab gets an IapPopUp with a button in btnAllLevel; the
            // locked-candle test looks for that component under Canvas/ShopCanvas.
            Engine.Prefab("IapPopUp", go => { go.AddComponent<RectTransform>(); go.AddComponent<IapPopUp>().btnAllLevel = new GameObject("b").AddComponent<UnityEngine.UI.Button>(); });
            var cake = Cake(@"
~Step25 MirrorCake.Step25 MirrorCake.Step26 MirrorCake.Step27 AudioSource stepPath=25/ icePaths=m/25/ice1.png, sugarInCake=Game/jam1,Game/jam2 fire=firegun/fire candlesBase=Game/Tool/Candles iceBase=Game/iceBase decorationBase=Game/Tool/Decorations eatStepBasePainter=/Module/Steps/StepEat/Base eatStepDecorationPainter=/Module/Steps/StepEat/Deco eatStepCandlesPainter=/Module/Steps/StepEat/Candles eatStepKnifeForkPainter=/Module/Steps/StepEat/KnifeFork -
~Step25/Canvas/DragRect RectTransform sizeDelta=14:10
~Step25/Canvas/decoSortBox -
~Step25/Canvas/candleSortBox/candleSortParent/Candles RectTransform Image Toggle @-6,5 sizeDelta=1:1
~Step25/Canvas/candleSortBox/candleSortParent/SparklingCandles RectTransform Image Toggle @-6,4 sizeDelta=1:1
~Step25/Canvas/itemBox/scrollRect RectTransform @0,4.5 sizeDelta=8:1
~Step25/Canvas/itemBox/scrollRect/itemsParent RectTransform GridLayoutGroup cellSize=1:1
~Step25/Canvas/itemBox/scrollItem RectTransform Image Button sizeDelta=1:1 -
~Step25/Canvas/itemBox/scrollItem/Icon RectTransform Image sizeDelta=1:1
~Step25/Game/jam1 DynamicAsset
~Step25/Game/jam2 DynamicAsset
~Step25/Game/iceBase SpriteRenderer @0,-2
~Step25/Game/knifeForkBase
~Step25/Game/drawSprinkles DrawSprinkle
~Step25/Game/Tool/Decorations/Ice1 SpriteRenderer DynamicAsset -
~Step25/Game/Tool/Decorations/Ice2 SpriteRenderer DynamicAsset -
~Step25/Game/Tool/Decorations/Deco
~Step25/Game/Tool/Decorations/sprinkles
~Step25/Game/Tool/Decorations/syrup SpriteRenderer DynamicAsset url=m/25/syrup/syrup1.png
~Step25/Game/Tool/Candles/candles SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=m/25/candles/candles0.png @-3,1 -
~Step25/Game/Tool/Candles/candles/fire SpriteRenderer CapsuleCollider2D enabled=false enabled_=false
~Step25/Game/Tool/Candles/candles/fire/FireParticle2D Particle2DSystem
~Step25/Game/Tool/Candles/sparklingcandles SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=m/25/sparkling/sparklingcandles0.png @-3,1 -
~Step25/Game/Tool/Candles/sparklingcandles/fire SpriteRenderer CapsuleCollider2D enabled=false enabled_=false
~Step25/decorationCapture ScreenCaptureRect
~Step25/firegun SpriteRenderer SpriteDrag BoxCollider2D @10,3
~Step25/firegun/fire ColliderEvent CircleCollider2D @0,1 -
~Step25/dark -
~Step25/dark2 RectTransform Image -
~Step25/hint -" + EatScene);
            var deco = Get<Step25>(D);
            // Step26 and Step27 sit on the same object as Step25 and are switched off so that only
            // the decoration step runs when step 25 is entered.
            deco.GetComponent<Step26>().enabled = deco.GetComponent<Step27>().enabled = false;
            // A solid red ice base lets the eat test check that this colour reaches the eating
            // step's base painter.
            Get<SpriteRenderer>(D + "Game/iceBase").sprite = Solid(new Color(1, 0, 0, 1));
            EatItemsShow(Solid(Color.white));
            // Wires the lighter flame's collider to Step26.OnFire, so a candle lights when the
            // flame touches its fire.
            Engine.Wire(Get<ColliderEvent>(D + "firegun/fire").onColliderEnter, (UnityAction<GameObject>)deco.GetComponent<Step26>().OnFire);
            // Mould "3" and colours "1" and "2" appear in the jam URLs the step 25 test asserts.
            cake.mold[0] = "3"; cake.mixColorIndex[0] = "1"; cake.mixColor2Index[0] = "2";
            EnterStep("25");
            return cake;
        }

        // the items of the bar, laid out in a row as the grid lays them out, once the bar has scrolled in
        static Transform Item(int i)
        {
            // Each call first runs 1.6 seconds, so repeated calls in one test advance time as
            // well.
            Run(1.6f);
            var items = Find(D + "Canvas/itemBox/scrollRect/itemsParent").Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            // Places the active items at local x 0.5, 1.5, 2.5 and so on; Item(2), for example,
            // sits at 2.5.
            for (int j = 0; j < items.Count; j++) items[j].localPosition = new Vector3(0.5f + j, 0);
            return items[i];
        }

        /// <summary>
        /// Active children of the Candles holder in hierarchy order, so the first candle placed is
        /// index 0.
        /// </summary>
        static Transform[] Candles() => Find(D + "Game/Tool/Candles").Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();

        [Fact]
        public void Step25ChooseCandlesALockedOneOpensTheShopResetClearsTheDecoration()
        {
            Decoration();
            Run(0.1f);
            Assert.Equal("m/25/3/jam1_3.png", Get<DynamicAsset>(D + "Game/jam1").url);
            Assert.Equal("m/25/3/flower_jam2.png", Get<DynamicAsset>(D + "Game/jam2").url);
            Assert.True(Find(D + "Game/Tool/Decorations/Ice1").gameObject.activeSelf);
            Assert.False(Find(D + "Game/Tool/Decorations/Ice2").gameObject.activeSelf);
            // The third icon gives candles3, and its fire sits at (0.11,0.55) from the candle's
            // (-3,1), i.e. (-2.89,1.55).
            Tap(Item(2).position);
            var candle = Assert.Single(Candles());
            Assert.Equal("m/25/candles/candles3.png", candle.GetComponent<DynamicAsset>().url);
            Assert.Equal(new Vector3(-2.89f, 1.55f), candle.Find("fire").position);
            // The sixth icon is locked: tapping it opens the shop popup and adds no candle.
            Tap(Item(5).position);
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Assert.Single(Candles());
            // Switching to sparkling candles and picking the first icon adds sparklingcandles1 as
            // the second active candle.
            Tap(D + "Canvas/candleSortBox/candleSortParent/SparklingCandles");
            Tap(Item(0).position);
            Assert.Equal("m/25/sparkling/sparklingcandles1.png", Candles()[1].GetComponent<DynamicAsset>().url);
            // Reset sets the syrup back from frame 1 to frame 0, removes every candle and hides
            // both the reset button and Next.
            Tap("Canvas/ShopCanvas/Reset");
            Run(0.1f);
            Assert.Equal("m/25/syrup/syrup0.png", Get<DynamicAsset>(D + "Game/Tool/Decorations/syrup").url);
            Assert.Empty(Candles());
            Assert.False(Find("Canvas/ShopCanvas/Reset").gameObject.activeSelf);
            Assert.False(NextShown());
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// A candle counts as lit only when its fire object is active and its sprite is enabled.
        /// </summary>
        static bool Lit(Transform candle) => candle.Find("fire").gameObject.activeSelf && candle.Find("fire").GetComponent<SpriteRenderer>().enabled;

        [Fact]
        public void Step26LighterLightsTheCandlesStep27BlowingPutsThemOutThenStepEat()
        {
            Decoration();
            Tap(Item(0).position);
            // Drags the first candle from (-3,1) to (-5,1) so the second candle, which also
            // arrives at (-3,1), stands apart.
            HoldAt(Candles()[0], new Vector3(-5, 1), 0.1f);
            Tap(Item(1).position);
            var candles = Candles();
            Assert.Equal(-5f, candles[0].position.x, 2);
            Next();
            var gun = Find(D + "firegun");
            Run(1.1f);
            // Next hands over to the lighter step, whose gun slides from (10,3) to (2,3).
            Assert.Equal(new Vector3(2, 3), gun.position);
            // the flame (1 above the lighter) onto each candle's fire, at (0.11,0.55) from the candle
            HoldAt(gun, new Vector3(-2.89f, 0.55f), 0.1f);
            Assert.True(Lit(candles[1]) && !Lit(candles[0]));
            Assert.True(candles[1].Find("fire/FireParticle2D").GetComponent<Particle2DSystem>().isPlaying);
            // candles[0] now stands at x -5, so its fire is at -4.89, and lighting it also takes
            // the flame to y 1.55.
            HoldAt(gun, new Vector3(-4.89f, 0.55f), 0.1f);
            Assert.True(Lit(candles[0]));
            Next();
            // Next moves to the blowing step; the room goes dark after 14 seconds and the hint
            // appears 2 seconds later, with both candles still lit.
            Run(14);
            Assert.True(Find(D + "dark").gameObject.activeSelf);
            Run(2);
            Assert.True(Find(D + "hint").gameObject.activeSelf && Lit(candles[0]) && Lit(candles[1]));
            // A microphone level of 0.5 counts as blowing: within 2 seconds both candles are out,
            // the hint is hidden and recording has stopped.
            Engine.microphoneLevel = 0.5f;
            Run(2);
            Assert.False(Lit(candles[0]) || Lit(candles[1]));
            Assert.False(Find(D + "hint").gameObject.activeSelf || Microphone.IsRecording(null));
            Next();
            Assert.NotNull(ActiveStep("Eat"));
            Assert.False(Find(D.TrimEnd('/')).gameObject.activeSelf);
            // The eat step's base painter now holds the red of the ice base set in Decoration,
            // sampled at pixel (16,16).
            Assert.Equal(new Color(1, 0, 0, 1), Get<RenderTexturePainter>(E + "Base").texture.GetPixel(16, 16));
            Assert.Empty(Engine.errors);
        }

        // bites over the quarters of the cake (2x2 at (0,-2)) until the item is eaten
        static void Bite(string item)
        {
            // The four points are the centres of the quarters of a 2x2 cake centred at (0,-2);
            // tapping stops as soon as the item no longer allows eating.
            foreach (var (x, y) in new[] { (-0.5f, -2.5f), (0.5f, -2.5f), (-0.5f, -1.5f), (0.5f, -1.5f) })
                if (Get<TapEat>(E + item).enableEat) Tap(new Vector3(x, y));
            Run(0.1f);
        }

        // the share of the item left
        static float Left(string item) => Get<RenderTexturePainter>(E + item).texture.GetPixels().Average(c => c.a);

        [Fact]
        public void StepEatFoodEatsEachItemInTurnEatAgainRestoresThemNextGoesToTheMap()
        {
            // Registers an empty Map scene so that Next after eating has a scene to load.
            Engine.RegisterScene("Map", () => { });
            Cake(EatScene);
            EatItemsShow(Solid(Color.white));
            EnterStep("Eat");
            Run(0.1f);
            // Only the base can be eaten first; the decoration stays whole and eat-again stays
            // hidden.
            Bite("Base");
            Assert.Equal(0f, Left("Base"));
            Assert.Equal(1f, Left("Deco"));
            Assert.False(Find(E + "eatAgain").gameObject.activeSelf);
            Bite("Deco");
            Assert.Equal(0f, Left("Deco"));
            // Once both items are eaten, the eat-again button appears within a second.
            Run(1);
            Assert.True(Find(E + "eatAgain").gameObject.activeSelf);
            // Eat-again hides the button and restores both items to full alpha, and the base can
            // then be eaten again.
            Tap(E + "eatAgain");
            Assert.False(Find(E + "eatAgain").gameObject.activeSelf);
            Assert.Equal(1f, Left("Base"));
            Assert.Equal(1f, Left("Deco"));
            Run(0.1f);
            Bite("Base");
            Assert.Equal(0f, Left("Base"));
            Assert.Equal(1f, Left("Deco"));
            // Next from the eating step loads the Map scene.
            Next();
            Run(0.1f);
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.errors);
        }
    }
}
