/*
 * Plays the RainbowShortcake steps from Step2 to Step12, one test per step. Module builds the
 * module with asset prefix "rainbow/", Scene builds a step layout in which "S/" stands for
 * Module/Steps/, and EnterStep starts it, optionally as a copy. Timed Run calls let slides and
 * pours finish, while drags and taps act as the child. Each test checks landing positions, the
 * asset urls chosen, the ingredients ticked, and the hand-over to the next step, either as the
 * original or as a "(Clone)". The module fields mixColorIndex, mixColor2Index, cakeCounter and
 * fruit carry choices between steps, so tests that start mid-game preset them. The scene strings
 * and helpers are internal and static, so other classes in the test assembly can reach them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Rainbow = RainbowShortcake.RainbowShortcake;
using Ing = MenuUI.Ingredient;

namespace Game.Tests
{
    // RainbowShortcake Step2 to Step12: each step entered as its predecessor enters it, played with the child's input
    public class RainbowShortcakeStepsATests : GameTest
    {
        /// <summary>
        /// Every url asserted below starts with this "rainbow/" prefix.
        /// </summary>
        Rainbow Module() => BuildModule<Rainbow>("rainbow/");
        /// <summary>
        /// The "S/" shorthand is expanded before the lines reach Build, and "RainbowShortcake" is
        /// passed along with them.
        /// </summary>
        void Scene(string lines) => Build(lines.Replace("S/", "Module/Steps/"), "RainbowShortcake");
        /// <summary>
        /// ActiveStep finds whichever copy of the step is in play, so lookups follow a step after
        /// it has been cloned. Once the step has handed on, ActiveStep returns null and In throws.
        /// </summary>
        internal static Transform In(string step, string child) => ActiveStep(step).Find(child);
        internal static void DragTo(string step, string child, Vector3 to) => Engine.Drag(In(step, child).position, to);
        internal static void TapOn(string step, string child) => Engine.Tap(In(step, child).position);
        /// <summary>
        /// X reads localPosition, so each asserted x is relative to the item's parent: the step, or
        /// Mold for "Mold/MixInMold".
        /// </summary>
        internal static float X(string step, string child) => In(step, child).localPosition.x;

        // the scene joins the spoon's drag begin and end to the step's OnManualSpoonBegin and OnManualSpoonEnd
        internal static void JoinSpoon(string step, string spoon, System.Action begin, System.Action end)
        {
            // Handlers are added with +=, so joining twice would call begin and end twice; the
            // SpriteDrag argument is dropped.
            var drag = In(step, spoon).GetComponent<SpriteDrag>();
            drag.OnBeginDragAction += _ => begin();
            drag.OnEndDragAction += _ => end();
        }

        /// <summary>
        /// sugarSpoon=yeastSpoon points the step's sugar-spoon setting at the yeastSpoon child.
        /// Items start off screen at x ±10 and slide in.
        /// </summary>
        internal const string Step2Scene = @"
S/Step2 Step2 sugarSpoon=yeastSpoon -
S/Step2/bowl @0,-2
S/Step2/milkInBowl SpriteRenderer @0,-2 -
S/Step2/sugarInBowl @0,-2 -
S/Step2/saltInBowl @0,-2 -
S/Step2/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,2
S/Step2/MilkBox/milkInBox -
S/Step2/sugar1 @10,-4
S/Step2/yeastSpoon SpriteDrag BoxCollider2D @10,-2
S/Step2/yeastSpoon/sugarInSpoon -
S/Step2/Salt SpriteDrag BoxCollider2D @10,2
S/Step2/Salt/PourSalt Particle2DSystem
S/Step2_1 -";

        /// <summary>
        /// Milk, then yeast, then salt, each ticked in turn. After the salt the step hands over to
        /// a Step2_1 clone with no Next press.
        /// </summary>
        [Fact]
        public void Step2PoursMilkSpoonsYeastShakesSaltThenCopiesStep2_1()
        {
            Module();
            Scene(Step2Scene);
            EnterStep("2", copy: true);
            Run(2.1f);
            // After 2.1 s the three items have slid in to local x -2.42, 0.51 and 2.42.
            Assert.Equal(new[] { -2.42f, 0.51f, 2.42f }, new[] { X("2", "MilkBox"), X("2", "yeastSpoon"), X("2", "Salt") });
            DragTo("2", "MilkBox", new Vector3(0, 0));
            Run(1.1f);
            // The milk box, dropped at (0,0), snaps to (1,-0.5) beside the bowl. A tap then pours
            // until milkInBowl reaches alpha 1.
            Assert.Equal(new Vector3(1, -0.5f), In("2", "MilkBox").position);
            TapOn("2", "MilkBox");
            Run(2f);
            var milk = In("2", "milkInBowl");
            Assert.True(milk.gameObject.activeSelf && milk.GetComponent<SpriteRenderer>().color.a == 1f);
            Assert.True(Ticked(Ing.milk_500ml));
            DragTo("2", "yeastSpoon", new Vector3(0, 0));
            Run(2f);
            // The spoon dropped over the bowl empties into sugarInBowl and then hides.
            Assert.True(In("2", "sugarInBowl").gameObject.activeSelf && !In("2", "yeastSpoon").gameObject.activeSelf);
            Assert.True(Ticked(Ing.yeast2drops));
            DragTo("2", "Salt", new Vector3(0, 0));
            Run(2.5f);
            // The salt shakes as particles for a while; 3 s more lets it finish and tick salt.
            Assert.True(In("2", "Salt/PourSalt").GetComponent<Particle2DSystem>().isPlaying);
            Run(3f);
            Assert.True(Ticked(Ing.salt5g));
            // No Next is needed: Step2 moves on by itself, so ActiveStep("2") finds nothing
            // afterwards.
            Assert.Equal("Step2_1(Clone)", ActiveStep("2_1").name);
            Assert.Null(ActiveStep("2"));
            Assert.Empty(Engine.errors);
        }

        internal const string Step2_1Scene = @"
S/Step2_1 Step2_1 -
S/Step2_1/bowl @0,-2
S/Step2_1/bowl/ButterInBowl1 -
S/Step2_1/bowl/ButterInBowl2 -
S/Step2_1/bowl/ButterInBowl3 -
S/Step2_1/bowl/ButterInBowl4 -
S/Step2_1/sugar SpriteDrag BoxCollider2D @-10,2
S/Step2_1/sugarInBowl SpriteRenderer @0,-2 enabled=false
S/Step2_1/pourFlour Particle2DSystem
S/Step2_1/Butter SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,-4.5
S/Step2_1/Egg1 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @10,3
S/Step2_1/Egg2 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @10,1.5
S/Step2_1/Egg3 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @10,0
S/Step2_1/eggInBowl -
S/Step2_1/eggInBowl2 -
S/Step2_1/eggInBowl3 -
S/Step3 -";

        /// <summary>
        /// Sugar, then butter, then three eggs. After the last egg the step moves on to Step3 by
        /// itself.
        /// </summary>
        [Fact]
        public void Step2_1PoursSugarCutsButterCracksThreeEggsThenStep3()
        {
            Module();
            Scene(Step2_1Scene);
            EnterStep("2_1", copy: true);
            Run(2.1f);
            // Eggs land at different local x (2.33, 2.51, 2.9), so each slot is checked by name.
            Assert.Equal(new[] { -2.42f, 0f, 2.33f, 2.51f, 2.9f }, new[] { "sugar", "Butter", "Egg1", "Egg2", "Egg3" }.Select(n => X("2_1", n)));
            DragTo("2_1", "sugar", new Vector3(0, 0));
            Run(1.5f);
            // The sugar pours as particles. When they stop, sugarInBowl is fully shown and sugar
            // is ticked.
            Assert.True(In("2_1", "pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(3f);
            var sugar = In("2_1", "sugarInBowl").GetComponent<SpriteRenderer>();
            Assert.True(sugar.enabled && sugar.color.a == 1f && Ticked(Ing.sugar5g));
            Assert.False(In("2_1", "pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            DragTo("2_1", "Butter", new Vector3(0, -1));
            Run(1.1f);
            // Butter dropped at (0,-1) lands at (0,0) on the bowl.
            Assert.Equal(new Vector3(0, 0), In("2_1", "Butter").position);
            // The check comes right after each tap, so tap i reveals ButterInBowl i with no wait.
            // The fourth tap hides Butter, whose url has reached butter5.png.
            for (int i = 1; i <= 4; i++)
            {
                TapOn("2_1", "Butter");
                Assert.True(In("2_1", "bowl/ButterInBowl" + i).gameObject.activeSelf);
            }
            Assert.False(In("2_1", "Butter").gameObject.activeSelf);
            Assert.Equal("rainbow/1_3/butter5.png", In("2_1", "Butter").GetComponent<DynamicAsset>().url);
            Assert.True(Ticked(Ing.butter50g));
            // The eggs are dragged in the order Egg2, Egg1, Egg3, each given 4.2 s, and all three
            // bowl eggs still show.
            foreach (var egg in new[] { "Egg2", "Egg1", "Egg3" })
            {
                DragTo("2_1", egg, new Vector3(0, 0));
                Run(4.2f);
            }
            Assert.True(new[] { "eggInBowl", "eggInBowl2", "eggInBowl3" }.All(n => In("2_1", n).gameObject.activeSelf));
            Assert.Equal("rainbow/1_3/egg3.png", In("2_1", "Egg3").GetComponent<DynamicAsset>().url);
            // The extra second lets the last egg tick and Step3 open.
            Run(1f);
            Assert.True(Ticked(Ing.egg3));
            Assert.NotNull(ActiveStep("3"));
            Assert.Null(ActiveStep("2_1"));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// The Griddle's shaking action starts disabled. Tapping the Griddle is what enables it.
        /// </summary>
        internal const string Step3Scene = @"
S/Step3 Step3 -
S/Step3/bowl @0,-3
S/Step3/flourInBowl SpriteRenderer @0,-3 -
S/Step3/Griddle EllipseLinearAction SpriteTouch BoxCollider2D @-10,1 enabled_=false
S/Step3/Griddle/ShakeFlour Particle2DSystem
S/Step3/Griddle/flourInGriddle SpriteRenderer -
S/Step3/Griddle/flourOutGriddle -
S/Step3/flourBag @10,3
S/Step3/Scoop SpriteDrag BoxCollider2D @10,-1
S/Step3/Scoop/flourInScoop -
S/Step4 -";

        /// <summary>
        /// Flour goes from the bag to the sieve by scoop, is shaken into the bowl, and Next opens
        /// Step4.
        /// </summary>
        [Fact]
        public void Step3ScoopsFlourIntoTheSieveSiftsItThenStep4()
        {
            Module();
            Scene(Step3Scene);
            EnterStep("3");
            Run(2.1f);
            Assert.Equal(new[] { 0.35f, 2f, 3f }, new[] { "Griddle", "flourBag", "Scoop" }.Select(n => X("3", n)));
            // The press is checked on its own, because the scoop fills on pointer down, before any
            // move.
            Engine.PointerDown(In("3", "Scoop").position);
            Run(0.1f);
            Assert.True(In("3", "Scoop/flourInScoop").gameObject.activeSelf);
            // Releasing at the griddle's x 0.35 empties the scoop into flourInGriddle.
            Engine.PointerMove(new Vector3(0.35f, 1));
            Run(0.1f);
            Engine.PointerUp();
            Run(3.2f);
            Assert.True(In("3", "Griddle/flourInGriddle").gameObject.activeSelf && !In("3", "Scoop/flourInScoop").gameObject.activeSelf);
            TapOn("3", "Griddle");
            Run(1f);
            // After the tap the griddle moves along its ellipse and sheds flour.
            Assert.True(In("3", "Griddle").GetComponent<EllipseLinearAction>().enabled && In("3", "Griddle/ShakeFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(4.5f);
            // 4.5 s later the bowl's flour is fully shown and the shaking has stopped.
            Assert.Equal(1f, In("3", "flourInBowl").GetComponent<SpriteRenderer>().color.a);
            Assert.False(In("3", "Griddle/ShakeFlour").GetComponent<Particle2DSystem>().isPlaying);
            // Step3 does not hand on by itself: Next opens Step4, and flour is found ticked
            // afterwards.
            Next();
            Assert.True(Ticked(Ing.flour1kg));
            Assert.NotNull(ActiveStep("4"));
            Assert.Empty(Engine.errors);
        }

        // the colour items of Step4 and Step12: UI buttons named by colour number (1, 2 free; 3 locked)
        const string Items = @"
S/StepN/scrollRect RectTransform
S/StepN/scrollRect/itemsParent RectTransform
S/StepN/scrollRect/itemsParent/1 RectTransform Image Button @-4,-4 sizeDelta=1:1
S/StepN/scrollRect/itemsParent/2 RectTransform Image Button @-2,-4 sizeDelta=1:1
S/StepN/scrollRect/itemsParent/3 RectTransform Image Button @0,-4 sizeDelta=1:1
S/StepN/ColorBottle SpriteTouch BoxCollider2D RectTransform Image Button DynamicAsset @10,0 sizeDelta=1:1 -
S/StepN/ColorBottle/BottleCap @0,0.5";

        // the bottle is a button whose click the scene joins to the step's OnColorBottleAction
        static Transform WireBottle(string step, UnityEngine.Events.UnityAction action)
        {
            // The bottle is returned so the test can tap it by position.
            var bottle = In(step, "ColorBottle");
            Engine.Wire(bottle.GetComponent<UnityEngine.UI.Button>().onClick, action);
            return bottle;
        }

        /// <summary>
        /// This is static readonly, not const, because Items.Replace is a method call, which a
        /// const initializer cannot hold.
        /// </summary>
        internal static readonly string Step4Scene = @"
S/Step4 Step4 stepPath=4_5/ itemParent=scrollRect/itemsParent -
S/Step4/bowl @0,-2
S/Step4/bowl/ColorInLittleBowl DynamicAsset -
S/Step4/bowl/ColorInLittleBowl2 DynamicAsset @0.5,0 -
S/Step4/colorInBottle DynamicAsset @1,0.5 -" + Items.Replace("StepN", "Step4") + @"
S/Step5 -";

        /// <summary>
        /// Colour 2 is chosen, dripped and mixed in; Next stores the choice and copies Step5.
        /// </summary>
        [Fact]
        public void Step4PicksAColourDripsItAndWritesMixColorIndexThenCopiesStep5()
        {
            var m = Module();
            Scene(Step4Scene);
            EnterStep("4");
            // The bottle click is wired before the first frame, so the later tap reaches
            // OnColorBottleAction.
            var bottle = WireBottle("4", ActiveStep("4").GetComponent<RainbowShortcake.Step4>().OnColorBottleAction);
            Run(2f);
            TapOn("4", "scrollRect/itemsParent/2");
            Run(1.1f);
            // Picking colour 2 brings the bottle to (1,0.5) with coloring_bottle/2.png and
            // disables the picked item's Image.
            Assert.True(bottle.gameObject.activeSelf && bottle.position == new Vector3(1, 0.5f));
            Assert.False(In("4", "scrollRect/itemsParent/2").GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.Equal("rainbow/4_5/coloring_bottle/2.png", bottle.GetComponent<DynamicAsset>().url);
            Engine.Tap(bottle.position);
            Run(3.5f);
            // Tapping the bottle shows both drops in the bowl with coloring_bowl/2.png.
            var drops = In("4", "bowl/ColorInLittleBowl");
            Assert.True(drops.gameObject.activeSelf && In("4", "bowl/ColorInLittleBowl2").gameObject.activeSelf);
            Assert.Equal("rainbow/4_5/coloring_bowl/2.png", drops.GetComponent<DynamicAsset>().url);
            Next();
            Assert.True(Ticked(Ing.food_coloring2x3));
            // mixColorIndex[0] now holds "2" for the later steps. Step4 is no longer found under
            // Module/Steps once the Step5 clone is active.
            Assert.Equal("2", m.mixColorIndex[0]);
            Assert.Equal("Step5(Clone)", ActiveStep("5").name);
            Assert.Null(Find("Module/Steps/Step4"));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// colorInBowl lists the two colour layers the step works with, c1 and c2.
        /// </summary>
        internal const string Step5Scene = @"
S/Step5 Step5 stepPath=4_5/ colorInBowl=bowl/c1,bowl/c2 -
S/Step5/bowl @0,-2
S/Step5/bowl/c1 SpriteRenderer DynamicAsset
S/Step5/bowl/c2 SpriteRenderer DynamicAsset
S/Step5/mixtureInBowl SpriteRenderer DynamicAsset @0,-2 -
S/Step5/Spoon1 SpriteDrag BoxCollider2D @10,1.5
S/Step5/Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,-1
S/Step5/Progress -
S/Step5/Progress/Star1 -
S/Step5/Progress/Star2 -
S/Step5/Progress/Star3 -
S/Step5/Progress/Star4 -
S/Step7 -";

        /// <summary>
        /// Whisks the colour chosen in Step4 in four stages, with one continuous hold.
        /// </summary>
        [Fact]
        public void Step5WhisksTheChosenColourInFourStagesThenCopiesStep7()
        {
            var m = Module();
            // "3" stands in for the Step4 pick, so c2 shows coloring_bowl/3.png.
            m.mixColorIndex[0] = "3";
            Scene(Step5Scene);
            EnterStep("5", copy: true);
            var step = ActiveStep("5").GetComponent<RainbowShortcake.Step5>();
            // The spoon's begin and end are joined before any input, so the press below starts the
            // whisk.
            JoinSpoon("5", "Spoon2", step.OnManualSpoonBegin, step.OnManualSpoonEnd);
            Run(2.1f);
            Assert.Equal(new[] { 2f, 2f }, new[] { X("5", "Spoon1"), X("5", "Spoon2") });
            Assert.Equal("rainbow/4_5/coloring_bowl/3.png", In("5", "bowl/c2").GetComponent<DynamicAsset>().url);
            Engine.PointerDown(In("5", "Spoon2").position);
            Run(0.1f);
            Engine.PointerMove(new Vector3(0.7f, -0.2f));
            Run(1.1f);
            // Over the bowl, the progress bar shows, Spoon1 leaves to local x 6 and Spoon2 turns
            // into blender1_2.png.
            Assert.True(In("5", "Progress").gameObject.activeSelf);
            Assert.Equal(6f, X("5", "Spoon1"));
            Assert.Equal("rainbow/4_5/blender1_2.png", In("5", "Spoon2").GetComponent<DynamicAsset>().url);
            // The pointer stays down for 16.2 s, so the whole whisk runs within one drag.
            Run(16.2f);
            Engine.PointerUp();
            Run(0.2f);
            Assert.True(new[] { 1, 2, 3, 4 }.All(i => In("5", "Progress/Star" + i).gameObject.activeSelf));
            // After release all four stars are shown, Progress and c1 are hidden, and the mixture
            // uses bowl_coloring_mix/3_3.png (colour 3, last stage).
            Assert.False(In("5", "Progress").gameObject.activeSelf || In("5", "bowl/c1").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal("rainbow/4_5/bowl_coloring_mix/3_3.png", In("5", "mixtureInBowl").GetComponent<DynamicAsset>().url);
            Next();
            Assert.Equal("Step7(Clone)", ActiveStep("7").name);
            Assert.Null(ActiveStep("5"));
            Assert.Empty(Engine.errors);
        }

        internal const string Step7Scene = @"
S/Step7 Step7 -
S/Step7/bowl @0,-2
S/Step7/bowl/ButterInBowl1 SpriteRenderer DynamicAsset TextureSwitch -
S/Step7/butterInBowl DynamicAsset @0,-2
S/Step7/colorInBottle SpriteRenderer -
S/Step7/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,1.5
S/Step7/ColorBottle/colorBottleCap SpriteTouch BoxCollider2D @0,0.6
S/Step7/Butter SpriteDrag SpriteTouch BoxCollider2D @-10,-1
S/Step8 -";

        /// <summary>
        /// Butters the mould and sends the spray bottle away; Next opens Step8.
        /// </summary>
        [Fact]
        public void Step7ButtersTheMouldAndSendsTheSprayAwayThenStep8()
        {
            Module();
            Scene(Step7Scene);
            EnterStep("7", copy: true);
            Run(1.1f);
            // Butter slides in to local x -1.5 and the bottle to 1.5.
            Assert.Equal(new[] { -1.5f, 1.5f }, new[] { X("7", "Butter"), X("7", "ColorBottle") });
            DragTo("7", "Butter", new Vector3(0, 0));
            Run(1.1f);
            Assert.Equal(new Vector3(0, 0), In("7", "Butter").position);
            // Once Butter lands at (0,0), the bottle has left past x 7.68, and butterInBowl starts
            // at butter0.png.
            Assert.True(X("7", "ColorBottle") > 7.68f);
            Assert.Equal("rainbow/butter0.png", In("7", "butterInBowl").GetComponent<DynamicAsset>().url);
            TapOn("7", "Butter");
            // A single tap shows ButterInBowl1, hides Butter and ticks butter.
            Assert.True(In("7", "bowl/ButterInBowl1").gameObject.activeSelf && !In("7", "Butter").gameObject.activeSelf);
            Assert.True(Ticked(Ing.butter50g));
            Next();
            Assert.NotNull(ActiveStep("8"));
            Assert.Null(ActiveStep("7"));
            Assert.Empty(Engine.errors);
        }

        internal const string Step8Scene = @"
S/Step8 Step8 -
S/Step8/box SpriteTouch BoxCollider2D @10,1
S/Step8/box/Icon DynamicAsset
S/Step8/sugarInPot SpriteRenderer DynamicAsset @0,-2
S/Step8/pourFlour Particle2DSystem
S/Step9 -";

        /// <summary>
        /// Colour "3" drives the box icon (bowl_coloring_mix/3_3.png) and the batter in the pot
        /// (mod_batter3.png).
        /// </summary>
        [Fact]
        public void Step8PoursTheColouredBatterIntoTheMouldThenStep9()
        {
            var m = Module();
            m.mixColorIndex[0] = "3";
            Scene(Step8Scene);
            EnterStep("8");
            Run(1.1f);
            Assert.Equal(2f, X("8", "box"));
            Assert.Equal("rainbow/4_5/bowl_coloring_mix/3_3.png", In("8", "box/Icon").GetComponent<DynamicAsset>().url);
            Assert.Equal("rainbow/mod/mod_batter3.png", In("8", "sugarInPot").GetComponent<DynamicAsset>().url);
            TapOn("8", "box");
            Run(1f);
            var pour = In("8", "pourFlour").GetComponent<Particle2DSystem>();
            Assert.True(pour.isPlaying);
            // The pour's particles start in that colour's tint, (220,146,72)/255. After 2.2 s more
            // they stop and the pot is fully shown.
            Assert.Equal(new Color(220 / 255f, 146 / 255f, 72 / 255f), pour.configValues.startColor);
            Run(2.2f);
            Assert.False(pour.isPlaying);
            Assert.Equal(1f, In("8", "sugarInPot").GetComponent<SpriteRenderer>().color.a);
            Next();
            Assert.NotNull(ActiveStep("9"));
            Assert.Null(ActiveStep("8"));
            Assert.Empty(Engine.errors);
        }

        internal const string Step9Scene = @"
S/Step9 Step9 -
S/Step9/mold @0,-3
S/Step9/mold/mixInMold DynamicAsset
S/Step9/machineDoor @1,0.5
S/Step9/machineDoor/Fire -
S/Step9/machinePanel -
S/Step9/machinePanel/MachineTempBtn SpriteTouch BoxCollider2D @-1.5,3
S/Step9/machinePanel/MachineTimeBtn SpriteTouch BoxCollider2D @1.5,3
S/Step9/machineTemp
S/Step9/machineTime
S/Step10 -";

        /// <summary>
        /// Bakes the colour-3 batter, then returns the machine door and the mould; Next copies
        /// Step10.
        /// </summary>
        [Fact]
        public void Step9SetsTemperatureAndTimerBakesSixteenSecondsThenStep10()
        {
            var m = Module();
            m.mixColorIndex[0] = "3";
            Scene(Step9Scene);
            EnterStep("9");
            Run(2.6f);
            Assert.Equal("rainbow/mod/mod_batter3.png", In("9", "mold/mixInMold").GetComponent<DynamicAsset>().url);
            // After 2.6 s the mould has risen from y -3 to 0.58, into the oven.
            Assert.Equal(0.58f, In("9", "mold").position.y);
            TapOn("9", "machinePanel/MachineTempBtn");
            Run(1.1f);
            TapOn("9", "machinePanel/MachineTimeBtn");
            Run(3.5f);
            // Setting temperature and timer hides the panel, moves the door to local x -0.65 and
            // lights Fire.
            Assert.False(In("9", "machinePanel").gameObject.activeSelf);
            Assert.Equal(-0.65f, X("9", "machineDoor"));
            // eulerAngles.z lies in [0,360), so a dial turned to -150 reads 210; subtracting 360
            // gives back -150, checked to one decimal.
            Assert.Equal(-150f, In("9", "machineTemp").eulerAngles.z - 360, 1);
            Assert.True(In("9", "machineDoor/Fire").gameObject.activeSelf);
            // Within 17 s the batter has turned into cake3.png and Fire is out.
            Run(17f);
            Assert.Equal("rainbow/cake3.png", In("9", "mold/mixInMold").GetComponent<DynamicAsset>().url);
            Assert.False(In("9", "machineDoor/Fire").gameObject.activeSelf);
            Run(2.3f);
            // 2.3 s later the door is back at (1,0.5) and the mould at y -3.
            Assert.Equal(new Vector3(1, 0.5f), In("9", "machineDoor").position);
            Assert.Equal(-3f, In("9", "mold").position.y);
            Next();
            Assert.Equal("Step10(Clone)", ActiveStep("10").name);
            Assert.Null(Find("Module/Steps/Step9"));
            Assert.Empty(Engine.errors);
        }

        /// <summary>
        /// mix names the draggable batter inside the mould, which is the item the child moves onto
        /// the cake.
        /// </summary>
        internal const string Step10Scene = @"
S/Step10 Step10 mix=Mold/MixInMold -
S/Step10/Mold SpriteDrag BoxCollider2D @-3,0
S/Step10/Mold/MixInMold SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset
S/Step10/plate @2,-3
S/Step10/cake DynamicAsset @2,-2.5
S/Step10/cake/SugarInBowl SpriteRenderer DynamicAsset
S/Step10/cake/fruits/fruit1 SpriteRenderer -
S/Step10/cake/fruits/fruit2 SpriteRenderer -
S/Step11 -";

        /// <summary>
        /// Stacks the second layer on the first; Next copies Step11.
        /// </summary>
        [Fact]
        public void Step10StacksTheSecondLayerOnTheFirstThenCopiesStep11()
        {
            var m = Module();
            m.cakeCounter = 1;   // the layer arrays as the scene holds them, one entry per layer
            m.mixColorIndex = new[] { "2", "3" };
            m.mixColor2Index = new[] { "4", "1" };
            m.fruit = new[] { "2", "1" };
            Scene(Step10Scene);
            EnterStep("10");
            Run(0.1f);
            // The finished layer is a clone of cake, made at the template's place (2,-2.5), and
            // the template is hidden. Entry 0 of each array dresses the clone: cake2.png,
            // cream4.png and fruit2 shown.
            var layer = ActiveStep("10").Find("cake(Clone)");
            Assert.Equal(new Vector3(2, -2.5f), layer.position);
            Assert.Equal("rainbow/6_9/cake2.png", layer.GetComponent<DynamicAsset>().url);
            Assert.Equal("rainbow/11_13/cream/cream4.png", layer.Find("SugarInBowl").GetComponent<DynamicAsset>().url);
            Assert.True(layer.Find("fruits/fruit2").gameObject.activeSelf && !layer.Find("fruits/fruit1").gameObject.activeSelf);
            Assert.False(In("10", "cake").gameObject.activeSelf);
            // The mould holds entry 1, so its url is cake3.png.
            Assert.Equal("rainbow/6_9/cake3.png", In("10", "Mold/MixInMold").GetComponent<DynamicAsset>().url);
            DragTo("10", "Mold/MixInMold", new Vector3(2, -1));
            Run(1.1f);
            // Dropped at (2,-1), it lands at (2,-1.5), half a unit above the first layer.
            Assert.Equal(new Vector3(2, -1.5f), In("10", "Mold/MixInMold").position);
            Next();
            Assert.Equal("Step11(Clone)", ActiveStep("11").name);
            Assert.Null(Find("Module/Steps/Step10"));
            Assert.Empty(Engine.errors);
        }

        internal const string Step11Scene = @"
S/Step11 Step11 -
S/Step11/bowl @0,-2
S/Step11/bowl/ColorInLittleBowl -
S/Step11/bowl/ColorInLittleBowl2 @0.5,0 -
S/Step11/milkInBowl SpriteRenderer @0,-2 -
S/Step11/sugarInBowl SpriteRenderer @0,-2 enabled=false
S/Step11/pourFlour Particle2DSystem
S/Step11/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,2
S/Step11/MilkBox/milkInBox -
S/Step11/sugar SpriteDrag BoxCollider2D @10,2
S/Step11/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,-1
S/Step11/ColorBottle/colorInBottle -
S/Step12 -";

        /// <summary>
        /// Cream, then icing sugar, then vanilla; Next opens Step12.
        /// </summary>
        [Fact]
        public void Step11PoursCreamIcingSugarAndVanillaThenStep12()
        {
            Module();
            Scene(Step11Scene);
            EnterStep("11", copy: true);
            Run(2.1f);
            // After 2.1 s the items have slid in to local x -2.42, 0.33 and 2.42.
            Assert.Equal(new[] { -2.42f, 0.33f, 2.42f }, new[] { "MilkBox", "sugar", "ColorBottle" }.Select(n => X("11", n)));
            DragTo("11", "MilkBox", new Vector3(0, 0));
            Run(1.1f);
            TapOn("11", "MilkBox");
            Run(2f);
            Assert.Equal(1f, In("11", "milkInBowl").GetComponent<SpriteRenderer>().color.a);
            Assert.True(In("11", "milkInBowl").gameObject.activeSelf && Ticked(Ing.cream300ml));
            // The sugar needs about 4 s to pour and settle before sugarInBowl is enabled at full
            // alpha.
            DragTo("11", "sugar", new Vector3(0, 0));
            Run(4.2f);
            var sugar = In("11", "sugarInBowl").GetComponent<SpriteRenderer>();
            Assert.True(sugar.enabled && sugar.color.a == 1f && Ticked(Ing.icing_sugar_5g));
            // The bottle dropped at (1,0) lands at (1,0.5). A tap then drips both vanilla drops
            // into the bowl.
            DragTo("11", "ColorBottle", new Vector3(1, 0));
            Run(1.1f);
            Assert.Equal(new Vector3(1, 0.5f), In("11", "ColorBottle").position);
            TapOn("11", "ColorBottle");
            Run(3.2f);
            Assert.True(In("11", "bowl/ColorInLittleBowl").gameObject.activeSelf && In("11", "bowl/ColorInLittleBowl2").gameObject.activeSelf);
            // Vanilla is found ticked only after Next, which also opens Step12.
            Next();
            Assert.True(Ticked(Ing.vanilla2drops));
            Assert.NotNull(ActiveStep("12"));
            Assert.Null(ActiveStep("11"));
            Assert.Empty(Engine.errors);
        }

        internal static readonly string Step12Scene = @"
S/Step12 Step12 stepPath=11_13/ itemParent=scrollRect/itemsParent -
S/Step12/bowl @0,-2
S/Step12/bowl/ColorInLittleBowl SpriteRenderer DynamicAsset -
S/Step12/pourFlour Particle2DSystem" + Items.Replace("StepN", "Step12") + @"
S/Step13 -";

        /// <summary>
        /// Picks the cream colour, pours it, and on Next ticks colouring and opens Step13.
        /// </summary>
        [Fact]
        public void Step12PicksTheCreamColourAndWritesMixColor2IndexThenStep13()
        {
            var m = Module();
            Scene(Step12Scene);
            EnterStep("12");
            var bottle = WireBottle("12", ActiveStep("12").GetComponent<RainbowShortcake.Step12>().OnColorBottleAction);
            Run(2f);
            TapOn("12", "scrollRect/itemsParent/2");
            // This is checked before any wait, so mixColor2Index[0] is written at the moment of
            // the tap.
            Assert.Equal("2", m.mixColor2Index[0]);
            Run(1.1f);
            Assert.Equal(new Vector3(1, 0.5f), bottle.position);
            // Colour 2 brings the bottle as bottle_jam2.png and shows the cream preview
            // cream2_mix1.png.
            Assert.Equal("rainbow/11_13/bottle_jam/bottle_jam2.png", bottle.GetComponent<DynamicAsset>().url);
            Assert.Equal("rainbow/11_13/mix_cream/cream2_mix1.png", In("12", "bowl/ColorInLittleBowl").GetComponent<DynamicAsset>().url);
            Engine.Tap(bottle.position);
            Run(1f);
            var pour = In("12", "pourFlour").GetComponent<Particle2DSystem>();
            // Tapping the bottle starts a pour tinted (0,246,53)/255. Next then stops it.
            Assert.True(pour.isPlaying && pour.configValues.startColor == new Color(0, 246 / 255f, 53 / 255f));
            Assert.True(In("12", "bowl/ColorInLittleBowl").gameObject.activeSelf);
            Next();
            Assert.False(pour.isPlaying);
            Assert.True(Ticked(Ing.food_coloring2x3));
            Assert.NotNull(ActiveStep("13"));
            Assert.Null(ActiveStep("12"));
            Assert.Empty(Engine.errors);
        }
    }
}
