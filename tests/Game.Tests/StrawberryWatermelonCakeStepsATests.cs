/*
 * Drives the cake module's steps from Step2 to Step11, one step per test, with simulated drags,
 * taps and holds. Each test checks tool positions, swapped sprite urls, shown objects, ticked
 * ingredients, and which step becomes active next. Scene builds the module and one step's
 * hierarchy from a line list, plus a line for the step it hands on to. Some tests first connect
 * tool drag or tap events to step handlers with Wire, and only then call EnterStep, sometimes as a
 * copy. Ends waits for the next step to become active and requires that no engine errors were
 * logged.
 */
using StrawberryWatermelonCake;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using MI = MenuUI.Ingredient;

namespace Game.Tests
{
    public class StrawberryWatermelonCakeStepsATests : GameTest
    {
        /// <summary>
        /// Every step object lives under this path, so "~" expands to S + "Step" + step name.
        /// </summary>
        const string S = "Module/Steps/";

        // the module and one step's scene (lines "~/..." under StepN), with the step it hands on to
        Transform Scene(string step, string lines, string next)
        {
            // The module is built with the url root "cake/", which is where most DynamicAsset urls
            // asserted below start; for example, Step2_1 with stepPath=1_3/ yields
            // "cake/1_3/butter4.png".
            BuildModule<StrawberryWatermelonCake.StrawberryWatermelonCake>("cake/");
            // For step "2", "~/bowl" becomes "Module/Steps/Step2/bowl", and a line
            // "Module/Steps/Step2_1 -" is added for the step that follows, which Ends later waits
            // on.
            Build(lines.Replace("~", S + "Step" + step) + "\n" + S + "Step" + next + " -", "StrawberryWatermelonCake");
            return Find(S + "Step" + step);
        }

        // what the scene wires in the inspector: a tool's drag begin/end raise the step's handlers (copies keep it)
        public class Relay : MonoBehaviour
        {
            /// <summary>
            /// The begin and end events are raised from SpriteDrag callbacks, and tap is raised
            /// only by OnClickSingle.
            /// </summary>
            public UnityEvent begin = new UnityEvent(), end = new UnityEvent(), tap = new UnityEvent();
            void Start()
            {
                // Start looks up SpriteDrag on the same object, so Relay only goes on tools that
                // carry a SpriteDrag.
                var d = GetComponent<SpriteDrag>();
                d.OnBeginDragAction += _ => begin.Invoke();
                d.OnEndDragAction += _ => end.Invoke();
            }
            /// <summary>
            /// Step5SpraysBothPansWithTheWiredBottleThenNext connects OnColorBottleAction to the
            /// tap event.
            /// </summary>
            void OnClickSingle(GameObject go) => tap.Invoke();
        }

        /// <summary>
        /// Wire must run on the template before EnterStep, as the Step3 and Step11 tests do,
        /// because they then reassign step to the object EnterStep returns.
        /// </summary>
        static Relay Wire(Transform tool, UnityAction begin = null, UnityAction end = null)
        {
            var r = tool.gameObject.AddComponent<Relay>();
            if (begin != null) Engine.Wire(r.begin, begin);
            if (end != null) Engine.Wire(r.end, end);
            return r;
        }

        // presses a tool, brings it to a point and keeps it there
        static void Stir(Transform tool, Vector3 to, float seconds)
        {
            // The tick after pressing lets the drag begin before the pointer moves. The pointer
            // then stays at the target for the given seconds before it is released.
            Engine.PointerDown(tool.position); Engine.Tick();
            Engine.PointerMove(to); Run(seconds);
            Engine.PointerUp(); Engine.Tick();
        }

        // drags an object from its place to a point
        static void DragTo(Transform what, Vector3 to) => Engine.Drag(what.position, to);

        /// <summary>
        /// The default limit is 20 s of game time, and the failure message names the step that
        /// never appeared.
        /// </summary>
        static void Ends(string next, float max = 20)
        {
            Assert.True(Engine.RunUntil(() => ActiveStep(next) != null, max), "no Step" + next);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step2PoursMilkSpoonsYeastShakesSaltThenStep2_1()
        {
            // sugarSpoon=yeastSpoon points the step's sugarSpoon field at the yeastSpoon object.
            // The tools start off screen at x 10 to 12.
            Scene("2", @"
~ Step2 sugarSpoon=yeastSpoon -
~/bowl @0,-2
~/sugar1 @10,1
~/yeastSpoon SpriteDrag BoxCollider2D @10,0
~/yeastSpoon/sugarInSpoon -
~/sugarInBowl @0,-2 -
~/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,0
~/MilkBox/milkInBox -
~/milkInBowl SpriteRenderer @0,-2 -
~/Salt SpriteDrag BoxCollider2D @12,2
~/Salt/PourSalt Particle2DSystem
~/saltInBowl @0,-2 -", "2_1");
            var step = EnterStep("2", copy: true);
            Run(2.1f);
            // After 2.1 s the milk box, spoon and salt have slid in to local x -2.42, 0.51 and
            // 2.42.
            Assert.Equal(-2.42f, step.Find("MilkBox").localPosition.x, 2);
            Assert.Equal(0.51f, step.Find("yeastSpoon").localPosition.x, 2);
            Assert.Equal(2.42f, step.Find("Salt").localPosition.x, 2);
            // The milk box must be dragged to the bowl and left to settle for 1.1 s before a tap
            // pours it; the spoon and the salt need only the drag.
            DragTo(step.Find("MilkBox"), new Vector3(0, 0));
            Run(1.1f);
            Tap(step.Find("MilkBox").position);
            Run(2);
            Assert.True(step.Find("milkInBowl").gameObject.activeSelf);
            Assert.True(Ticked(MI.milk_500ml));
            DragTo(step.Find("yeastSpoon"), new Vector3(0, 0));
            Run(2);
            Assert.True(step.Find("sugarInBowl").gameObject.activeSelf);
            Assert.True(Ticked(MI.yeast2drops));
            DragTo(step.Find("Salt"), new Vector3(0, 0));
            Run(3.2f);
            Assert.True(step.Find("saltInBowl").gameObject.activeSelf);
            Ends("2_1");
            Assert.True(Ticked(MI.salt5g));
            // The next step arrives as a clone of the Step2_1 object.
            Assert.Equal("Step2_1(Clone)", ActiveStep("2_1").name);
        }

        [Fact]
        public void Step2_1PoursSugarCutsButterCracksEggsThenStep2_2()
        {
            // Step2_1 reads its sprites from stepPath 1_3/.
            Scene("2_1", @"
~ Step2_1 stepPath=1_3/ -
~/bowl @0,-2
~/bowl/ButterInBowl1 -
~/bowl/ButterInBowl2 -
~/bowl/ButterInBowl3 -
~/bowl/ButterInBowl4 -
~/sugar SpriteDrag BoxCollider2D @-10,2
~/sugarInBowl SpriteRenderer -
~/pourFlour Particle2DSystem
~/Butter SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,2
~/Egg1 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @12,1
~/Egg2 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @12,0
~/Egg3 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @12,-1
~/eggInBowl -
~/eggInBowl2 -
~/eggInBowl3 -", "2_2");
            var step = EnterStep("2_1", copy: true);
            Run(2.1f);
            Assert.Equal(-2.42f, step.Find("sugar").localPosition.x, 2);
            Assert.Equal(2.91f, step.Find("Egg3").localPosition.x, 2);
            DragTo(step.Find("sugar"), Vector3.zero);
            Run(2);
            // Dragging the sugar starts the pourFlour particles, and the sugar is ticked about 4.5
            // s after the drag.
            Assert.True(step.Find("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(2.5f);
            Assert.True(Ticked(MI.sugar5g));
            var butter = step.Find("Butter");
            DragTo(butter, Vector3.zero);
            Run(1.1f);
            // The dragged butter snaps to exactly (0, 0).
            Assert.Equal(new Vector3(0, 0), butter.position);
            // After three taps the butter shows butter4.png and ButterInBowl3 is shown, so each
            // tap moves the butter sprite one ahead of the bowl piece. The fourth tap hides the
            // butter and ticks it.
            for (int i = 0; i < 3; i++) Tap(butter.position);
            Assert.Equal("cake/1_3/butter4.png", butter.GetComponent<DynamicAsset>().url);
            Assert.True(step.Find("bowl/ButterInBowl3").gameObject.activeSelf);
            Tap(butter.position);
            Assert.False(butter.gameObject.activeSelf);
            Assert.True(Ticked(MI.butter50g));
            // Each egg takes about 4 s from drag to its cracked sprite egg3.png; the third egg's
            // piece in the bowl shows last.
            foreach (var egg in new[] { "Egg1", "Egg2", "Egg3" })
            {
                DragTo(step.Find(egg), Vector3.zero);
                Run(4.1f);
                Assert.Equal("cake/1_3/egg3.png", step.Find(egg).GetComponent<DynamicAsset>().url);
            }
            Assert.True(step.Find("eggInBowl3").gameObject.activeSelf);
            Ends("2_2");
            Assert.True(Ticked(MI.egg3));
        }

        [Fact]
        public void Step2_2ScoopsFlourSiftsItThenNextStep3()
        {
            // The Griddle's EllipseLinearAction starts disabled and is switched on only when
            // shaking begins.
            Scene("2_2", @"
~ Step2_2 -
~/bowl @0,-2
~/Griddle EllipseLinearAction SpriteTouch BoxCollider2D @-10,1 enabled_=false
~/Griddle/ShakeFlour Particle2DSystem
~/flourBag @10,2
~/Scoop SpriteDrag BoxCollider2D @10,-1
~/Scoop/flourInScoop -
~/flourInBowl SpriteRenderer -
~/flourInGriddle SpriteRenderer -
~/flourOutGriddle -", "3");
            var step = EnterStep("2_2", copy: true);
            Run(2.1f);
            var griddle = step.Find("Griddle");
            // The griddle slides in from x -10 to world x 0.35, and the scoop reaches local x 3.
            Assert.Equal(0.35f, griddle.position.x, 2);
            Assert.Equal(3f, step.Find("Scoop").localPosition.x, 2);
            DragTo(step.Find("Scoop"), griddle.position);
            Run(3.1f);
            Assert.True(step.Find("flourInGriddle").gameObject.activeSelf);
            // A tap on the griddle after the flour is in starts the shaking and the particles. The
            // flour in the bowl then fades in to full alpha over about 4 s.
            Tap(griddle.position);
            Run(1);
            Assert.True(griddle.GetComponent<EllipseLinearAction>().enabled);
            Assert.True(griddle.Find("ShakeFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(4.1f);
            Assert.Equal(1f, step.Find("flourInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            Next(2);
            Assert.True(Ticked(MI.flour1kg));
            Ends("3");
            Assert.Equal("Step3(Clone)", ActiveStep("3").name);
        }

        /// <summary>
        /// Both Step3 tests share this scene: Spoon1 is the mixer, with its normal and working
        /// looks, Spoon2 is the hand whisk, and four Progress stars track mixing.
        /// </summary>
        const string Step3Scene = @"
~ Step3 stepPath=3/ -
~/bowl @0,-2
~/bowl/flour SpriteRenderer
~/mixtureInBowl SpriteRenderer DynamicAsset @0,-2 -
~/Spoon1 SpriteDrag BoxCollider2D @10,2
~/Spoon1/Spoon1_Normal
~/Spoon1/Spoon1_Working Animator -
~/Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,-1
~/Progress -
~/Progress/Star1 -
~/Progress/Star2 -
~/Progress/Star3 -
~/Progress/Star4 -";

        [Fact]
        public void Step3WhisksTheBatterThenNextStep5()
        {
            var step = Scene("3", Step3Scene, "5");
            var s3 = step.GetComponent<Step3>();
            // Only the whisk's drag is connected to the manual handlers here, so only whisking
            // advances the batter in this test.
            Wire(step.Find("Spoon2"), s3.OnManualSpoonBegin, s3.OnManualSpoonEnd);
            step = EnterStep("3", copy: true);
            Run(2.1f);
            Assert.Equal(2f, step.Find("Spoon1").localPosition.x, 2);
            Assert.Equal(2f, step.Find("Spoon2").localPosition.x, 2);
            var spoon2 = step.Find("Spoon2");
            // Each 8.1 s of whisking advances the batter. The first sends the mixer to x 6, shows
            // mixture3.png, hides the dry flour and lights Star2. The second reaches mixture7.png
            // and Star4.
            Stir(spoon2, new Vector3(0.7f, -0.5f), 8.1f);
            Assert.Equal(6f, step.Find("Spoon1").localPosition.x, 2);
            Assert.Equal("cake/3/blender1_1.png", spoon2.GetComponent<DynamicAsset>().url);
            Assert.Equal("cake/3/mixture3.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Assert.False(step.Find("bowl/flour").GetComponent<SpriteRenderer>().enabled);
            Assert.True(step.Find("Progress/Star2").gameObject.activeSelf);
            Stir(spoon2, new Vector3(0.7f, -0.5f), 8.1f);
            Assert.Equal("cake/3/mixture7.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Assert.True(step.Find("Progress/Star4").gameObject.activeSelf);
            Next(2);
            Ends("5");
            // Unlike Step2_1 and Step11, Step5 arrives under its own name, not as a clone.
            Assert.Equal("Step5", ActiveStep("5").name);
        }

        // the electric mixer: it works only while held (mixing pauses when let go) and the whisk is sent away
        [Fact]
        public void Step3MixerMixesWhileHeldThenNextStep5()
        {
            var step = Scene("3", Step3Scene, "5");
            var s3 = step.GetComponent<Step3>();
            Wire(step.Find("Spoon1"), s3.OnMachineMixBegin, s3.OnMachineMixEnd);
            step = EnterStep("3", copy: true);
            Run(2.1f);
            var spoon1 = step.Find("Spoon1");
            // While held, the mixer shows its working look. Releasing it restores the normal look,
            // leaves exactly the start and stop triggers on the animator, and sends the whisk away
            // to x 6.
            Engine.PointerDown(spoon1.position); Engine.Tick();
            Assert.True(spoon1.Find("Spoon1_Working").gameObject.activeSelf);
            Assert.False(spoon1.Find("Spoon1_Normal").gameObject.activeSelf);
            Engine.PointerMove(new Vector3(0.7f, -0.5f)); Run(4.1f);
            Engine.PointerUp(); Engine.Tick();
            Assert.True(spoon1.Find("Spoon1_Normal").gameObject.activeSelf);
            Assert.Equal(new[] { "Spooning1Start", "Spooning1Stop" }, spoon1.Find("Spoon1_Working").GetComponent<Animator>().triggers);
            Assert.Equal(6f, step.Find("Spoon2").localPosition.x, 2);
            // Five seconds with nothing held leave the batter at mixture1.png, so mixing did not
            // go on after release. A further 12.1 s held reaches mixture7.png, 16.2 s in total,
            // the same as two whisk rounds.
            Run(5);
            Assert.Equal("cake/3/mixture1.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Stir(spoon1, new Vector3(0.7f, -0.5f), 12.1f);
            Assert.Equal("cake/3/mixture7.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Next(2);
            Ends("5");
        }

        /// <summary>
        /// Both Step5 tests share the two pans, each with a butter layer that starts hidden, the
        /// butter, the bottle with its cap, and a Layer scaled against UICanvas.
        /// </summary>
        const string Pans = @"
~/Pan1 @-2,-2
~/Pan1/ButterInBowl1 SpriteRenderer DynamicAsset TextureSwitch -
~/Pan2 @2,-2
~/Pan2/ButterInBowl1 SpriteRenderer DynamicAsset TextureSwitch -
~/Layer Native2DLayerScaler referenceCanvas=/UICanvas
~/Butter SpriteDrag SpriteTouch BoxCollider2D @-10,0
~/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,0
~/ColorBottle/colorInBottle SpriteRenderer -
~/ColorBottle/colorBottleCap SpriteTouch BoxCollider2D @0,1
UICanvas";

        [Fact]
        public void Step5GreasesBothPansWithButterThenNextStep6()
        {
            var step = Scene("5", "~ Step5 stepPath=5/ bowls=Pan1,Pan2 -" + Pans, "6");
            EnterStep("5");
            Run(1.1f);
            var butter = step.Find("Butter");
            // The butter and the bottle slide in to local x -1.5 and 1.5. Dragging the butter
            // sends the bottle 7.68 further right and sets the butter over Pan1 at (-2, 0).
            Assert.Equal(-1.5f, butter.localPosition.x, 2);
            Assert.Equal(1.5f, step.Find("ColorBottle").localPosition.x, 2);
            DragTo(butter, Vector3.zero);
            Run(1.1f);
            Assert.Equal(1.5f + 7.68f, step.Find("ColorBottle").localPosition.x, 2);
            Assert.Equal(new Vector3(-2, 0), butter.position);
            Tap(butter.position);
            Assert.True(step.Find("Pan1/ButterInBowl1").gameObject.activeSelf);
            // Greasing the first pan does not yet tick the butter; it is ticked only when the
            // butter has moved to x 2 and the second pan is done.
            Assert.False(Ticked(MI.butter50g));
            Run(1.1f);
            Assert.Equal(2f, butter.position.x, 2);
            Tap(butter.position);
            Assert.True(step.Find("Pan2/ButterInBowl1").gameObject.activeSelf);
            Assert.True(Ticked(MI.butter50g));
            Next(2);
            Ends("6");
            Assert.Equal("Step6", ActiveStep("6").name);
        }

        [Fact]
        public void Step5SpraysBothPansWithTheWiredBottleThenNext()
        {
            var step = Scene("5", "~ Step5 stepPath=5/ bowls=Pan1,Pan2 -" + Pans, "6");
            var bottle = step.Find("ColorBottle");
            // Only this test connects the bottle's tap to OnColorBottleAction; the butter test
            // leaves it unconnected.
            Engine.Wire(Wire(bottle).tap, (UnityAction)step.GetComponent<Step5>().OnColorBottleAction);
            Find("UICanvas").localScale = Vector3.one * 0.01f;
            EnterStep("5");
            Run(1.1f);
            DragTo(bottle, Vector3.zero);
            Run(1.1f);
            // The dragged bottle settles at (-0.5, -2). Each tap sprays one pan over about 3 s:
            // Pan1 turns to plate2_butter.png at full alpha, then Pan2's layer shows and the
            // butter is ticked.
            Assert.Equal(new Vector3(-0.5f, -2), bottle.position);
            Tap(bottle.position);
            Run(3.1f);
            Assert.Equal("cake/5/plate2_butter.png", step.Find("Pan1/ButterInBowl1").GetComponent<DynamicAsset>().url);
            Assert.Equal(1f, step.Find("Pan1/ButterInBowl1").GetComponent<SpriteRenderer>().color.a, 2);
            Run(1.1f);
            Tap(bottle.position);
            Run(3.1f);
            Assert.True(step.Find("Pan2/ButterInBowl1").gameObject.activeSelf);
            Assert.True(Ticked(MI.butter50g));
            Next(2);
            Ends("6");
        }

        [Fact]
        public void Step6PoursIntoBothPansThenNextStep7()
        {
            var step = Scene("6", @"
~ Step6 sugarInPots=Pot1,Pot2 -
~/Pot1 SpriteRenderer @-2,-2
~/Pot2 SpriteRenderer @2,-2
~/box SpriteTouch BoxCollider2D @10,1
~/pourFlour Particle2DSystem", "7");
            // The module's mixColorIndex is set before entering the step.
            Get<StrawberryWatermelonCake.StrawberryWatermelonCake>("Module").mixColorIndex = new[] { "2" };
            EnterStep("6");
            Run(1.1f);
            var box = step.Find("box");
            // The box starts at x -1. Each tap pours into one pot for about 3.6 s, and after Pot1
            // reaches full alpha the box has moved to x 3 for Pot2.
            Assert.Equal(-1f, box.position.x, 2);
            Tap(box.position);
            Run(1);
            Assert.True(step.Find("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(3.6f);
            Assert.Equal(1f, step.Find("Pot1").GetComponent<SpriteRenderer>().color.a, 2);
            Assert.Equal(3f, box.position.x, 2);
            Tap(box.position);
            Run(3.6f);
            Assert.Equal(1f, step.Find("Pot2").GetComponent<SpriteRenderer>().color.a, 2);
            Next(2);
            Ends("7");
            Assert.Equal("Step7", ActiveStep("7").name);
        }

        [Fact]
        public void Step7SetsTemperatureAndTimerBakesThenNextStep8()
        {
            var step = Scene("7", @"
~ Step7 stepPath=7/ mixInMold=mold/Mix1,mold/Mix2 -
~/mold @0,-3
~/mold/Mix1 DynamicAsset
~/mold/Mix2 DynamicAsset
~/machineDoor @3,0
~/machineDoor/Fire -
~/machinePanel @0,3 -
~/machinePanel/MachineTempBtn SpriteTouch BoxCollider2D @-1,0
~/machinePanel/MachineTimeBtn SpriteTouch BoxCollider2D @1,0
~/machinePanel/machineTemp
~/machinePanel/machineTime", "8");
            EnterStep("7");
            Run(2.6f);
            // The mold rises to y 0.1 in 2.6 s. The temperature button slides the door to local x
            // -0.65, and the time button then turns the dial to 210 degrees, hides the panel and
            // lights the fire.
            Assert.Equal(0.1f, step.Find("mold").position.y, 2);
            Tap(step.Find("machinePanel/MachineTempBtn").position);
            Run(1.1f);
            Assert.Equal(-0.65f, step.Find("machineDoor").localPosition.x, 2);
            Tap(step.Find("machinePanel/MachineTimeBtn").position);
            Run(3.1f);
            Assert.Equal(210f, step.Find("machinePanel/machineTemp").eulerAngles.z, 1);
            Assert.False(step.Find("machinePanel").gameObject.activeSelf);
            Assert.True(step.Find("machineDoor/Fire").gameObject.activeSelf);
            // Mix2 shows cake2 after 8.1 s of baking, and Mix1 shows cake3 once baking ends. After
            // that the fire is out, the mold is back at y -3 and the door is back at x 3.
            Run(8.1f);
            Assert.Equal("cake/7/plate3_cake2.png", step.Find("mold/Mix2").GetComponent<DynamicAsset>().url);
            Next(12);
            Assert.Equal("cake/7/plate3_cake3.png", step.Find("mold/Mix1").GetComponent<DynamicAsset>().url);
            Assert.False(step.Find("machineDoor/Fire").gameObject.activeSelf);
            Assert.Equal(-3f, step.Find("mold").position.y, 2);
            Assert.Equal(3f, step.Find("machineDoor").position.x, 2);
            Ends("8");
        }

        [Fact]
        public void Step8DragsTheCakeOutOfTheMoldOntoThePlateThenNextStep9()
        {
            var step = Scene("8", @"
~ Step8 mix=MixInMold -
~/Mold SpriteDrag BoxCollider2D @0,0
~/MixInMold SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @0,0,-1
~/plate @3,-2
~/cake @3,-1.5", "9");
            EnterStep("8");
            Run(0.1f);
            var mix = step.Find("MixInMold");
            // the mold is dragged first (as the finger shows) and goes down; then the cake in it
            DragTo(step.Find("Mold"), new Vector3(3, -0.5f));
            Run(1.1f);
            // Mold and cake share (0, 0), with the cake at z -1. Dragging the mold still moves
            // only the mold, which drops to y -11.86 and leaves the cake where it was.
            Assert.Equal(-11.86f, step.Find("Mold").position.y, 2);
            Assert.Equal(new Vector3(0, 0, -1), mix.position);
            DragTo(mix, new Vector3(2, -1));
            Run(1.1f);
            // The cake dragged near the plate snaps to the cake mark at (3, -1.5). It swaps to a
            // sprite from the cake2 root and draws at sorting order 101.
            Assert.Equal(new Vector3(3, -1.5f), mix.position);
            Assert.Equal("cake2/5_8/plate1_cake.png", mix.GetComponent<DynamicAsset>().url);
            Assert.Equal(101, mix.GetComponent<SpriteRenderer>().sortingOrder);
            Next(1);
            Ends("9");
        }

        [Fact]
        public void Step9MakesTheRoseCreamThenNextStep10()
        {
            var step = Scene("9", @"
~ Step9 -
~/bowl @0,-2
~/bowl/ColorInLittleBowl @0,0.5 -
~/bowl/ColorInLittleBowl2 @0,0.3 -
~/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,1
~/MilkBox/milkInBox -
~/milkInBowl SpriteRenderer @0,-2 -
~/sugar SpriteDrag BoxCollider2D @-10,-1
~/sugarInBowl SpriteRenderer @0,-2 -
~/sugarInBowl2 SpriteRenderer @0,-2
~/pourFlour Particle2DSystem
~/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,1
~/ColorBottle/colorInBottle -
~/SugarBox SpriteDrag BoxCollider2D @10,-1
~/SugarBox/Cap SpriteTouch BoxCollider2D @0,1,-1
~/SugarSpoon SpriteDrag BoxCollider2D @10,3
~/SugarSpoon/sugarInSpoon TextureSwitch -
~/Layer Native2DLayerScaler referenceCanvas=/UICanvas
UICanvas", "10");
            // UICanvas is scaled to 0.01 before the step is entered, as in the Step5 spray test.
            Find("UICanvas").localScale = Vector3.one * 0.01f;
            EnterStep("9");
            Run(2.1f);
            // The milk box and the sugar box slide in to local x -2.71 and 2.76.
            Assert.Equal(-2.71f, step.Find("MilkBox").localPosition.x, 2);
            Assert.Equal(2.76f, step.Find("SugarBox").localPosition.x, 2);
            DragTo(step.Find("MilkBox"), Vector3.zero);
            Run(1.1f);
            Tap(step.Find("MilkBox").position);
            Run(1.6f);
            Assert.Equal(1f, step.Find("milkInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            Assert.True(Ticked(MI.cream300ml));
            DragTo(step.Find("sugar"), Vector3.zero);
            Run(4.1f);
            Assert.True(Ticked(MI.icing_sugar_5g));
            var bottle = step.Find("ColorBottle");
            DragTo(bottle, Vector3.zero);
            Run(1.1f);
            // The bottle dragged to the bowl settles at (1, 0.5), and one tap shows both color
            // layers in the small bowl and ticks the vanilla.
            Assert.Equal(new Vector3(1, 0.5f), bottle.position);
            Tap(bottle.position);
            Run(4.1f);
            Assert.True(step.Find("bowl/ColorInLittleBowl").gameObject.activeSelf);
            Assert.True(step.Find("bowl/ColorInLittleBowl2").gameObject.activeSelf);
            Assert.True(Ticked(MI.vanilla2drops));
            DragTo(step.Find("SugarBox"), new Vector3(1, 0));
            Run(1.1f);
            // The sugar box settles at (2.18, -0.16). Its cap must be tapped open before the
            // spoon, dragged to (0, -1), comes out holding sugar.
            Assert.Equal(new Vector3(2.18f, -0.16f), step.Find("SugarBox").position);
            Tap(step.Find("SugarBox/Cap").position);
            Run(1.1f);
            DragTo(step.Find("SugarSpoon"), new Vector3(0, -1));
            Assert.True(step.Find("SugarSpoon/sugarInSpoon").gameObject.activeSelf);
            Next(3);
            // The spoonful shows in the bowl and the rose jam is ticked only after the Next(3)
            // call.
            Assert.True(step.Find("sugarInBowl").gameObject.activeSelf);
            Assert.True(Ticked(MI.rose_jam_50g));
            Ends("10");
        }

        [Fact]
        public void Step10TurnsTheBlenderOnMixesThenNextStep11()
        {
            var step = Scene("10", @"
~ Step10 stepPath=10/ -
~/bowl @0,-6
~/bowl/flour SpriteRenderer
~/bowl/BowlFront SpriteRenderer
~/mixtureInBowl SpriteRenderer DynamicAsset -
~/spoon1 @2,1
~/spoon1/TurnButton SpriteTouch BoxCollider2D DynamicAsset @0,-1
~/spoon1/Spoon
~/spoon1/Spoon1_Working Animator - enabled_=false
~/Progress -
~/Progress/Star1 -
~/Progress/Star2 -
~/Progress/Star3 -
~/Progress/Star4 -", "11");
            EnterStep("10");
            Run(2.1f);
            // The bowl slides up from y -6 to (0.62, -2.15).
            Assert.Equal(new Vector3(0.62f, -2.15f), step.Find("bowl").position);
            var button = step.Find("spoon1/TurnButton");
            // A tap starts the blender: the button turns to its off sprite and the working
            // animator is enabled.
            Tap(button.position);
            Assert.Equal("cake/10/blender_btn_off.png", button.GetComponent<DynamicAsset>().url);
            Assert.True(step.Find("spoon1/Spoon1_Working").GetComponent<Animator>().enabled);
            Run(3.5f);
            Tap(button.position); // a second tap while it mixes starts no second mixing
            Run(3.1f);
            // About 6.6 s after the start the bowl shows mix2, the dry flour is hidden and Star2
            // is lit. After 5.6 s more it shows mix4, the button is back on, and Progress is
            // hidden.
            Assert.Equal("cake/10/blender_bowl_mix2.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Assert.False(step.Find("bowl/flour").GetComponent<SpriteRenderer>().enabled);
            Assert.True(step.Find("bowl/BowlFront").GetComponent<SpriteRenderer>().enabled);
            Assert.True(step.Find("Progress/Star2").gameObject.activeSelf);
            Run(5.6f);
            Assert.Equal("cake/10/blender_bowl_mix4.png", step.Find("mixtureInBowl").GetComponent<DynamicAsset>().url);
            Assert.Equal("cake/10/blender_btn_on.png", button.GetComponent<DynamicAsset>().url);
            Assert.False(step.Find("Progress").gameObject.activeSelf);
            Next(5);
            Ends("11");
            Assert.Equal("Step11(Clone)", ActiveStep("11").name);
        }

        [Fact]
        public void Step11SpoonsTheCreamIntoTheBowlThenNextStep12()
        {
            var step = Scene("11", @"
~ Step11 -
~/bowl @0,-2
~/sugar1 @10,0
~/SugarSpoon SpriteDrag BoxCollider2D @10,1
~/SugarSpoon/sugarInSpoon -
~/sugarInBowl SpriteRenderer @0,-2 -
~/hint SpriteRenderer -
~/cake @0,-2", "12");
            var s11 = step.GetComponent<Step11>();
            // The spoon's drag is connected before EnterStep so that the copy entered carries the
            // connected relay.
            Wire(step.Find("SugarSpoon"), s11.OnManualSpoonBegin, s11.OnManualSpoonEnd);
            step = EnterStep("11", copy: true);
            Run(2.1f);
            var spoon = step.Find("SugarSpoon");
            // The cream jar slides in to local x 2.18 and the spoon to 3.2.
            Assert.Equal(2.18f, step.Find("sugar1").localPosition.x, 2);
            Assert.Equal(3.2f, spoon.localPosition.x, 2);
            // Stirring 2.6 s fills the spoon and brings the bowl cream to alpha 0.5. A further 4 s
            // brings it to 1, sends the spoon off to world x 7.68, and starts the one particle
            // system under the cake.
            Stir(spoon, new Vector3(0, -0.5f), 2.6f);
            Assert.True(spoon.Find("sugarInSpoon").gameObject.activeSelf);
            Assert.Equal(0.5f, step.Find("sugarInBowl").GetComponent<SpriteRenderer>().color.a, 1);
            Stir(spoon, new Vector3(0, -0.5f), 4f);
            Assert.Equal(1f, step.Find("sugarInBowl").GetComponent<SpriteRenderer>().color.a, 1);
            Assert.Equal(7.68f, spoon.position.x, 1);
            var ok = step.Find("cake").GetComponentsInChildren<Particle2DSystem>();
            Assert.Single(ok);
            Assert.True(ok[0].isPlaying);
            Next(2);
            Ends("12");
            Assert.Equal("Step12(Clone)", ActiveStep("12").name);
        }
    }
}
