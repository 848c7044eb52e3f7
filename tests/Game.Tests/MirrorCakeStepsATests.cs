/*
 * Tests for the MirrorCake steps. Each test builds the module and one step's objects through the
 * base class, enters the step the way a sibling step would, and drives taps, drags and holds
 * through Engine. It then checks positions, asset urls, ticked ingredients and the hand-on to the
 * next step. Scene must run before Enter, because Enter looks under Module/Steps and fills s. The
 * helpers T, P, Url and On resolve names under s. Relay turns a tool's drag and tap into
 * UnityEvents, so step handlers can be wired the way the inspector would wire them.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using MC = MirrorCake;
using Ing = MenuUI.Ingredient;

namespace Game.Tests
{
    /// <summary>MirrorCake Step2 to Step13: each reached as its predecessor hands on, played with injected input.</summary>
    public class MirrorCakeStepsATests : GameTest
    {
        // a scene object's tap, drag begin and drag end, relayed to listeners wired as in the inspector
        public class Relay : MonoBehaviour
        {
            /// <summary>
            /// Listeners are added by Wire through Engine.Wire. An event with no listener does
            /// nothing when it is invoked.
            /// </summary>
            public UnityEvent tap = new UnityEvent(), begin = new UnityEvent(), end = new UnityEvent();
            /// <summary>
            /// Subscribes only if a SpriteDrag is present, so the begin and end events of an object
            /// without one never fire. The drag argument is dropped; listeners take no parameters.
            /// </summary>
            void Start()
            {
                var d = GetComponent<SpriteDrag>();
                if (d != null) { d.OnBeginDragAction += _ => begin.Invoke(); d.OnEndDragAction += _ => end.Invoke(); }
            }
            /// <summary>
            /// Compares the clicked object with its own, so a tap on one relayed tool never fires
            /// the tap event of another.
            /// </summary>
            void OnClickSingle(GameObject go) { if (go == gameObject) tap.Invoke(); }
        }

        /// <summary>
        /// The module built by Scene. Tests read and change its mold selection.
        /// </summary>
        MC.MirrorCake m;
        /// <summary>
        /// The step object captured by the last Enter. Every name-based helper below resolves under
        /// it, so they fail with a null reference before Enter.
        /// </summary>
        Transform s;

        // the canvas is scaled to the camera (100 pixels a unit)
        void Scene(string lines)
        {
            // With "m/" as the module path, the asserted urls start with it. For example,
            // stepPath=2/ gives "m/2/butter5.png".
            m = BuildModule<MC.MirrorCake>("m/");
            // Scales the canvas by 0.01, so a button placed at @0,-300 sits at world y -3.
            Find("Canvas").localScale = Vector3.one * 0.01f;
            // Selects mould "3", which is why the later urls read "3_down.png" or "3batter.png"
            // until Step6 picks another.
            m.mold[0] = "3";
            // Built after the module, so lines under Module/Steps reuse its existing Steps object.
            Build(lines);
        }
        /// <summary>
        /// Enters the step, then asserts that an active StepN or StepN(Clone) exists under
        /// Module/Steps.
        /// </summary>
        void Enter(string n, bool copy = false) { EnterStep(n, copy); s = ActiveStep(n); Assert.NotNull(s); }
        Transform T(string name) => s.Find(name);
        Vector3 P(string name) => T(name).position;
        /// <summary>
        /// Drags from the object's current world position to the world point (x, y, 0).
        /// </summary>
        void DragTo(string name, float x, float y) => Engine.Drag(P(name), new Vector3(x, y));
        void TapOn(string name) => Tap(P(name));
        string Url(string name) => T(name).GetComponent<DynamicAsset>().url;
        bool On(string name) => T(name).gameObject.activeSelf;
        /// <summary>
        /// Fails the test if the condition is still false after max seconds of engine time.
        /// </summary>
        static void Until(System.Func<bool> c, float max = 10) => Assert.True(Engine.RunUntil(c, max));
        // press the tool, move it to a point and keep stirring there
        void Stir(string name, float x, float y, float seconds)
        {
            // The tick after the press lets the drag begin before the pointer moves.
            Engine.PointerDown(P(name)); Engine.Tick();
            // The pointer stays down at the target while time runs, so a stir accumulates for the
            // whole number of seconds.
            Engine.PointerMove(new Vector3(x, y)); Run(seconds);
            // The tick after release lets the end handlers run before the caller asserts.
            Engine.PointerUp(); Engine.Tick();
        }
        /// <summary>
        /// Attaches a Relay to the object and wires only the actions given. Step7 passes just a tap
        /// action, for example.
        /// </summary>
        static void Wire(string path, UnityAction begin, UnityAction end = null, UnityAction tap = null)
        {
            var r = Find(path).gameObject.AddComponent<Relay>();
            // Pairs each relay event with its action, skipping null actions.
            foreach (var (e, a) in new[] { (r.begin, begin), (r.end, end), (r.tap, tap) }) if (a != null) Engine.Wire(e, a);
        }
        /// <summary>
        /// Checks the hand-on: the next step is active, it is a clone exactly when copy is true,
        /// and the engine logged no errors.
        /// </summary>
        void HandedOn(string next, bool copy)
        {
            var n = ActiveStep(next);
            Assert.NotNull(n);
            Assert.Equal(copy, n.name.EndsWith("(Clone)"));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step2MilkYeastSaltThenCopyOfStep2_1()
        {
            // Step2 starts inactive, so nothing in it runs until it is entered. Step2_1 is the
            // inactive sibling it hands on to. The sugarSpoon field is set to the yeastSpoon child
            // by relative path.
            Scene(@"
Module/Steps/Step2 MirrorCake.Step2 sugarSpoon=yeastSpoon -
Module/Steps/Step2/bowl @0,-2
Module/Steps/Step2/sugar1 @8,3
Module/Steps/Step2/yeastSpoon SpriteDrag BoxCollider2D @8,1
Module/Steps/Step2/yeastSpoon/sugarInSpoon -
Module/Steps/Step2/sugarInBowl -
Module/Steps/Step2/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-8,1
Module/Steps/Step2/milkInBox -
Module/Steps/Step2/milkInBowl SpriteRenderer @0,-2 -
Module/Steps/Step2/Salt SpriteDrag BoxCollider2D @8,-2
Module/Steps/Step2/Salt/PourSalt Particle2DSystem
Module/Steps/Step2/saltInBowl -
Module/Steps/Step2_1 -");
            // Entered as a copy, so s is the Step2(Clone).
            Enter("2", copy: true);
            // After 2.1 s the tools have slid in from ±8: the milk box to -2.42, the salt to 2.42
            // and the spoon to 0.51.
            Run(2.1f);
            Assert.Equal(-2.42f, T("MilkBox").localPosition.x, 2);
            Assert.Equal(2.42f, T("Salt").localPosition.x, 2);
            Assert.Equal(0.51f, T("yeastSpoon").localPosition.x, 2);
            DragTo("MilkBox", 0, 1);
            Run(1.1f);
            // The box is not left where it was dropped at (0,1); the step places it at its pouring
            // spot (1,-0.5).
            Assert.Equal(new Vector3(1, -0.5f), P("MilkBox"));
            TapOn("MilkBox");
            Run(1.7f);
            Assert.True(On("milkInBowl") && Ticked(Ing.milk_500ml));
            Assert.Equal(1f, T("milkInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            DragTo("yeastSpoon", 0, 1);
            // The sugar in the spoon shows as soon as the drag ends, before any time runs.
            Assert.True(On("yeastSpoon/sugarInSpoon"));
            Run(1.7f);
            // The spoon itself is gone once its sugar reaches the bowl.
            Assert.True(On("sugarInBowl") && !On("yeastSpoon") && Ticked(Ing.yeast2drops));
            DragTo("Salt", 0, 1);
            Run(2.6f);
            Assert.True(T("Salt/PourSalt").GetComponent<Particle2DSystem>().isPlaying);
            Run(1f);
            Assert.True(On("saltInBowl"));
            Run(1.5f);
            Assert.True(Ticked(Ing.salt5g));
            // Null means neither Step2 nor its clone is still active after the last ingredient.
            Assert.Null(ActiveStep("2"));
            HandedOn("2_1", copy: true);
        }

        [Fact]
        public void Step2_1SugarButterThreeEggsThenCopyOfStep3()
        {
            // stepPath=2/ with the module path gives the "m/2/..." urls. The four ButterInBowl
            // objects are revealed one per tap.
            Scene(@"
Module/Steps/Step2_1 MirrorCake.Step2_1 stepPath=2/ -
Module/Steps/Step2_1/bowl @0,-2
Module/Steps/Step2_1/bowl/ButterInBowl1 -
Module/Steps/Step2_1/bowl/ButterInBowl2 -
Module/Steps/Step2_1/bowl/ButterInBowl3 -
Module/Steps/Step2_1/bowl/ButterInBowl4 -
Module/Steps/Step2_1/Egg1 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @8,-2
Module/Steps/Step2_1/Egg2 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @8,0
Module/Steps/Step2_1/Egg3 SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset @8,2
Module/Steps/Step2_1/sugar SpriteDrag BoxCollider2D @-8,2
Module/Steps/Step2_1/sugarInBowl SpriteRenderer enabled=false
Module/Steps/Step2_1/eggInBowl -
Module/Steps/Step2_1/eggInBowl2 -
Module/Steps/Step2_1/eggInBowl3 -
Module/Steps/Step2_1/Butter SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @-8,3
Module/Steps/Step2_1/pourFlour Particle2DSystem
Module/Steps/Step3 -");
            // Entered as a copy, as Step2 hands on.
            Enter("2_1", copy: true);
            Run(2.1f);
            Assert.Equal(-2.42f, T("sugar").localPosition.x, 2);
            Assert.Equal(2.91f, T("Egg3").localPosition.x, 2);
            DragTo("sugar", 0, 0);
            Run(1.5f);
            Assert.True(T("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            Run(2.7f);
            // The sugar renderer starts disabled via enabled=false, so this checks the step turned
            // it on.
            Assert.True(T("sugarInBowl").GetComponent<SpriteRenderer>().enabled && Ticked(Ing.sugar5g));
            DragTo("Butter", 0, 0);
            Run(1.1f);
            // Each of the four taps shows the next butter piece in order. The fourth hides the
            // butter and ticks it.
            for (int i = 1; i <= 4; i++) { TapOn("Butter"); Assert.True(On("bowl/ButterInBowl" + i)); }
            Assert.True(!On("Butter") && Ticked(Ing.butter50g));
            // Transform.Find also finds inactive children, so the hidden butter's url can still be
            // read.
            Assert.Equal("m/2/butter5.png", Url("Butter"));
            // The eggs are cracked out of order: Egg1 and Egg3 end as the cracked shell url, and
            // Egg2 is not checked.
            foreach (var egg in new[] { "Egg1", "Egg3", "Egg2" })
            {
                DragTo(egg, 0, 0);
                Run(4.1f);
                if (egg != "Egg2") Assert.Equal("m/2/egg3.png", Url(egg));
            }
            Assert.True(On("eggInBowl") && On("eggInBowl3"));
            Run(1f);
            Assert.True(Ticked(Ing.egg3));
            HandedOn("3", copy: true);
        }

        [Fact]
        public void Step3ScoopFlourOntoSieveShakeThenCopyOfStep5()
        {
            // The Griddle's enabled_ field is set false. The later assertion reads
            // EllipseLinearAction's enabled after the tap.
            Scene(@"
Module/Steps/Step3 MirrorCake.Step3 -
Module/Steps/Step3/Griddle EllipseLinearAction SpriteTouch BoxCollider2D @-8,1 enabled_=false
Module/Steps/Step3/Griddle/ShakeFlour Particle2DSystem
Module/Steps/Step3/Griddle/flourInGriddle SpriteRenderer -
Module/Steps/Step3/flourBag @8,3
Module/Steps/Step3/Scoop SpriteDrag BoxCollider2D @8,-1
Module/Steps/Step3/Scoop/flourInScoop -
Module/Steps/Step3/bowl @0,-2
Module/Steps/Step3/flourInBowl SpriteRenderer -
Module/Steps/Step3/flourOutGriddle -
Module/Steps/Step5 -");
            Enter("3", copy: true);
            Run(2.1f);
            // World x of the griddle once it has slid in from -8.
            Assert.Equal(0.35f, P("Griddle").x, 2);
            Assert.Equal(3f, T("Scoop").localPosition.x, 2);
            DragTo("Scoop", 0, 2);
            Assert.True(On("Scoop/flourInScoop"));
            // After 3.2 s the flour has moved from the scoop into the griddle.
            Run(3.2f);
            Assert.True(On("Griddle/flourInGriddle") && !On("Scoop/flourInScoop"));
            TapOn("Griddle");
            Run(1f);
            Assert.True(T("Griddle").GetComponent<EllipseLinearAction>().enabled);
            // The shake starts the griddle's particles and shows the flour in the bowl right away.
            Assert.True(T("Griddle/ShakeFlour").GetComponent<Particle2DSystem>().isPlaying && On("flourInBowl"));
            Run(4.1f);
            Assert.Equal(1f, T("flourInBowl").GetComponent<SpriteRenderer>().color.a, 2);
            // The flour is ticked only once Next has been tapped.
            Next();
            Assert.True(Ticked(Ing.flour1kg));
            HandedOn("5", copy: true);
        }

        /// <summary>
        /// Shared by the manual whisk test and the electric mixer test. Each wires a different
        /// tool. Progress and its four stars start hidden.
        /// </summary>
        const string Step5Scene = @"
Module/Steps/Step5 MirrorCake.Step5 stepPath=5/ -
Module/Steps/Step5/bowl @0,-2
Module/Steps/Step5/bowl/batter SpriteRenderer
Module/Steps/Step5/Spoon1 SpriteDrag SpriteTouch BoxCollider2D @8,3
Module/Steps/Step5/Spoon1/Spoon1_Normal
Module/Steps/Step5/Spoon1/Spoon1_Working Animator -
Module/Steps/Step5/Spoon2 SpriteDrag BoxCollider2D DynamicAsset @8,-1
Module/Steps/Step5/mixtureInBowl SpriteRenderer DynamicAsset -
Module/Steps/Step5/Progress -
Module/Steps/Step5/Progress/Star1 -
Module/Steps/Step5/Progress/Star2 -
Module/Steps/Step5/Progress/Star3 -
Module/Steps/Step5/Progress/Star4 -
Module/Steps/Step6 -";

        [Fact]
        public void Step5StirWithTheWhiskWhileHeldThenStep6()
        {
            Scene(Step5Scene);
            var step = Get<MC.Step5>("Module/Steps/Step5");
            // The whisk's drag begin and end drive the manual stirring handlers.
            Wire("Module/Steps/Step5/Spoon2", step.OnManualSpoonBegin, step.OnManualSpoonEnd);
            Enter("5", copy: true);
            Run(2.1f);
            Assert.Equal(2f, T("Spoon1").localPosition.x, 2);
            Assert.Equal(2f, T("Spoon2").localPosition.x, 2);
            var spoon1 = P("Spoon1");
            // Nine seconds of held stirring shows two stars but not the third.
            Stir("Spoon2", 0.7f, -0.25f, 9f);
            Assert.True(On("Progress") && On("Progress/Star2") && !On("Progress/Star3"));
            // The mixer moves 4 units right, out of the way while the whisk is used.
            Assert.Equal(spoon1.x + 4, P("Spoon1").x, 2);
            Assert.False(T("bowl/batter").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal("m/5/mixture3.png", Url("mixtureInBowl"));
            Assert.Equal("m/5/blender1_1.png", Url("Spoon2"));
            // Five seconds without holding adds no star, so progress only grows while the whisk is
            // held.
            Run(5f);
            Assert.False(On("Progress/Star3"));
            // Another 8 s, 17 s held in all, reaches the fourth star and the last mixture frame.
            Stir("Spoon2", 0.7f, -0.25f, 8f);
            Assert.True(On("Progress/Star4"));
            Assert.Equal("m/5/mixture7.png", Url("mixtureInBowl"));
            Next();
            HandedOn("6", copy: false);
        }

        [Fact]
        public void Step6ChoosesAFreeMouldLockedOneOpensTheShopThenStep7()
        {
            // The shop popup prefab carries an IapPopUp with a btnAllLevel button, so opening the
            // shop can instantiate it.
            Engine.Prefab("IapPopUp", go =>
            {
                var b = new GameObject("btnAllLevel");
                b.transform.SetParent(go.transform, false);
                go.AddComponent<IapPopUp>().btnAllLevel = b.AddComponent<UnityEngine.UI.Button>();
            });
            // Step7's objects are included because this test follows the hand-on into Step7 and
            // checks its bowl url.
            Scene(Step7Scene + @"
Module/Steps/Step6 MirrorCake.Step6 stepPath=6/ -
Module/Steps/Step6/scrollRect RectTransform @0,300 sizeDelta=1000:100
Module/Steps/Step6/scrollRect/itemsParent RectTransform GridLayoutGroup
Module/Steps/Step6/scrollItem RectTransform Image Button -
Module/Steps/Step6/scrollItem/Icon RectTransform DynamicAsset
Module/Steps/Step6/scrollItem/Background/Checkmark -");
            Enter("6");
            // By now four items have been made from the scrollItem template under itemsParent.
            Run(0.6f);
            // the grid's layout (not done by the stand-in): cells side by side from the left edge
            var items = T("scrollRect/itemsParent");
            Assert.Equal(4, items.childCount);
            // Lays the four cells out by hand at local x 50, 150, 250 and 350.
            for (int i = 0; i < 4; i++) items.GetChild(i).localPosition = new Vector3(50 + 100 * i, 0);
            Run(2.5f);
            // After 2.5 s the list has moved to x -500.
            Assert.Equal(-500f, items.position.x, 1);
            Assert.Equal("m/6/1.png", items.Find("0/Icon").GetComponent<DynamicAsset>().url);
            // Tapping item 1 selects mould "2"; item index 1 maps to mould "2".
            Tap(items.Find("1").position);
            Assert.Equal("2", m.mold[0]);
            // Tapping item 2 opens the shop popup under ShopCanvas and leaves the selection at
            // "2".
            Tap(items.Find("2").position);
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Assert.Equal("2", m.mold[0]);
            Next();
            HandedOn("7", copy: false);
            Run(0.1f);
            // Step7 now shows the mould chosen in Step6, "2_down" instead of "3_down".
            Assert.Equal("m/7/2_down.png", Get<DynamicAsset>("Module/Steps/Step7/bowl").url);
        }

        /// <summary>
        /// The scaler's referenceCanvas is an absolute path. The TextureSwitch path starts as three
        /// placeholder strings, which the step rewrites with mould urls.
        /// </summary>
        const string Step7Scene = @"
Module/Steps/Step7 MirrorCake.Step7 Native2DLayerScaler stepPath=7/ referenceCanvas=/Canvas -
Module/Steps/Step7/bowl DynamicAsset @0,-2
Module/Steps/Step7/bowl/Front DynamicAsset
Module/Steps/Step7/bowl/ButterInBowl1 SpriteRenderer DynamicAsset TextureSwitch -
Module/Steps/Step7/butterInBowl DynamicAsset TextureSwitch @0,-2 path=a,b,c
Module/Steps/Step7/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @8,0
Module/Steps/Step7/ColorBottle/colorBottleCap
Module/Steps/Step7/ColorBottle/colorInBottle SpriteRenderer -
Module/Steps/Step7/Butter SpriteDrag SpriteTouch BoxCollider2D @-8,0
Module/Steps/Step8 -";

        [Fact]
        public void Step7SprayGreasesTheChosenMouldThenStep8()
        {
            Scene(Step7Scene);
            // Only the tap is relayed, to the bottle's spray handler; drags are handled by the
            // bottle's own SpriteDrag.
            Wire("Module/Steps/Step7/ColorBottle", null, tap: Get<MC.Step7>("Module/Steps/Step7").OnColorBottleAction);
            Enter("7");
            Run(1.2f);
            Assert.Equal("m/7/3_down.png", Url("bowl"));
            Assert.Equal("m/7/3_up.png", Url("bowl/Front"));
            Assert.Equal("m/7/3batter.png", T("butterInBowl").GetComponent<TextureSwitch>().path[2]);
            Assert.Equal(1.5f, T("ColorBottle").localPosition.x, 2);
            Assert.Equal(-1.5f, T("Butter").localPosition.x, 2);
            DragTo("ColorBottle", 0, 0);
            Run(1.2f);
            // Once the bottle is at its spot (2.4,-1.5), the butter has left the screen.
            Assert.Equal(new Vector3(2.4f, -1.5f), P("ColorBottle"));
            Assert.True(P("Butter").x > 5);
            Assert.Equal("m/7/butter3.png", Url("butterInBowl"));
            TapOn("ColorBottle");
            // One tap both shows the colour in the bottle and greases the mould.
            Assert.True(On("ColorBottle/colorInBottle") && On("bowl/ButterInBowl1"));
            Assert.Equal("m/7/3batter.png", Url("bowl/ButterInBowl1"));
            Next();
            // The grease layer is fully opaque only after Next.
            Assert.Equal(1f, T("bowl/ButterInBowl1").GetComponent<SpriteRenderer>().color.a, 2);
            Assert.True(Ticked(Ing.butter50g));
            HandedOn("8", copy: false);
        }

        [Fact]
        public void Step8TapTheBoxPowderIntoTheBatterThenStep9()
        {
            Scene(@"
Module/Steps/Step8 MirrorCake.Step8 stepPath=8/ -
Module/Steps/Step8/box SpriteTouch BoxCollider2D @8,1
Module/Steps/Step8/box/Icon SpriteRenderer
Module/Steps/Step8/sugarInPot SpriteRenderer DynamicAsset enabled=false
Module/Steps/Step8/pourFlour Particle2DSystem
Module/Steps/Step8/bowl DynamicAsset @0,-2
Module/Steps/Step8/bowl/Front DynamicAsset
Module/Steps/Step8/butterInBowl DynamicAsset
Module/Steps/Step9 -");
            Enter("8");
            Run(1.1f);
            // The box slides in from 8 to local x 2 within 1.1 s.
            Assert.Equal(2f, T("box").localPosition.x, 2);
            Assert.Equal("m/8/3_down.png", Url("bowl"));
            Assert.Equal("m/8/3batter.png", Url("butterInBowl"));
            Assert.Equal("m/8/3batter_0.png", Url("sugarInPot"));
            TapOn("box");
            Run(1f);
            Assert.True(T("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            // Tapping the box starts the pour and turns on the powder's renderer, which started
            // disabled.
            Assert.True(T("sugarInPot").GetComponent<SpriteRenderer>().enabled);
            Run(2.2f);
            // After 2.2 s more the box icon is hidden and the pour has stopped.
            Assert.False(On("box/Icon") || T("pourFlour").GetComponent<Particle2DSystem>().isPlaying);
            Next();
            Assert.Equal(1f, T("sugarInPot").GetComponent<SpriteRenderer>().color.a, 2);
            HandedOn("9", copy: false);
        }

        [Fact]
        public void Step9TemperatureThenTimerBakesTheMouldThenStep10()
        {
            Scene(@"
Module/Steps/Step9 MirrorCake.Step9 stepPath=9/ -
Module/Steps/Step9/mold DynamicAsset @0,4
Module/Steps/Step9/mold/Front DynamicAsset
Module/Steps/Step9/mold/mixInMold DynamicAsset
Module/Steps/Step9/machineDoor @2,0
Module/Steps/Step9/machineDoor/Fire -
Module/Steps/Step9/machinePanel -
Module/Steps/Step9/machinePanel/MachineTimeBtn SpriteTouch BoxCollider2D @-1,-3
Module/Steps/Step9/machinePanel/MachineTempBtn SpriteTouch BoxCollider2D @1,-3
Module/Steps/Step9/machineTime
Module/Steps/Step9/machineTemp
Module/Steps/Step10 -");
            Enter("9");
            // Waits for the panel to appear and finish scaling to one before tapping its buttons.
            Until(() => On("machinePanel") && T("machinePanel").localScale == Vector3.one);
            Assert.Equal("m/9/3_down.png", Url("mold"));
            Assert.Equal("m/9/3batter_0.png", Url("mold/mixInMold"));
            Assert.Equal(0.58f, P("mold").y, 2);
            // Temperature is tapped before the timer; the timer tap starts baking.
            TapOn("machinePanel/MachineTempBtn");
            Run(1.1f);
            TapOn("machinePanel/MachineTimeBtn");
            Run(3.2f);
            Assert.True(!On("machinePanel") && On("machineDoor/Fire"));
            // The temperature dial ends turned to 210 degrees.
            Assert.Equal(210f, T("machineTemp").eulerAngles.z, 1);
            Run(9);
            // The batter art advances while baking: frame 2 after 9 s, frame 4 after 8.5 s more,
            // when the fire goes out.
            Assert.Equal("m/9/3batter_2.png", Url("mold/mixInMold"));
            Run(8.5f);
            Assert.False(On("machineDoor/Fire"));
            Assert.Equal("m/9/3batter_4.png", Url("mold/mixInMold"));
            Next();
            // After Next the mould rises to y 4 and plays a particle effect under it.
            Assert.Equal(4f, P("mold").y, 2);
            Assert.True(T("mold").GetComponentInChildren<Particle2DSystem>(true).isPlaying);
            HandedOn("10", copy: false);
        }

        [Fact]
        public void Step10DragTheCakeOutOfTheMouldOntoThePlateThenStep11()
        {
            // stepPath=10a/ gives the mould urls, while the cake later switches to an "m/10/" url.
            // The mix field is set to the MixInMold child.
            Scene(@"
Module/Steps/Step10 MirrorCake.Step10 stepPath=10a/ mix=MixInMold -
Module/Steps/Step10/Mold SpriteDrag BoxCollider2D DynamicAsset enabled_=false
Module/Steps/Step10/Mold/Front DynamicAsset
Module/Steps/Step10/MixInMold SpriteDrag BoxCollider2D SpriteRenderer DynamicAsset enabled_=false
Module/Steps/Step10/plate @0,-3
Module/Steps/Step11 -");
            Enter("10");
            Run(0.1f);
            Assert.Equal("m/10a/3_down.png", Url("Mold"));
            Assert.Equal("m/10a/3batter_1.png", Url("MixInMold"));
            // the mould comes off first and leaves downward; then the cake goes onto the plate
            DragTo("Mold", 0, -1);
            Run(1.1f);
            // The mould drops from the drop point y -1 by a further 11.36.
            Assert.Equal(-1 - 11.36f, P("Mold").y, 2);
            // The cake stays at the origin once the mould is off.
            Assert.Equal(Vector3.zero, P("MixInMold"));
            DragTo("MixInMold", 3, 0);
            // The url switches as soon as the cake is dropped, before any time runs.
            Assert.Equal("m/10/3.png", Url("MixInMold"));
            Next();
            // Next settles the cake on the plate at (0,-2.3).
            Assert.Equal(new Vector3(0, -2.3f), P("MixInMold"));
            HandedOn("11", copy: false);
        }

        [Fact]
        public void Step11MilkIcingSugarVanillaMakeTheCreamThenStep12()
        {
            // No stepPath is set, and no url is asserted here.
            Scene(@"
Module/Steps/Step11 MirrorCake.Step11 -
Module/Steps/Step11/bowl @0,-2
Module/Steps/Step11/bowl/ColorInLittleBowl -
Module/Steps/Step11/bowl/ColorInLittleBowl2 -
Module/Steps/Step11/sugar SpriteDrag BoxCollider2D @8,2
Module/Steps/Step11/sugarInBowl SpriteRenderer enabled=false
Module/Steps/Step11/MilkBox SpriteDrag SpriteTouch BoxCollider2D @-8,2
Module/Steps/Step11/milkInBox -
Module/Steps/Step11/milkInBowl SpriteRenderer -
Module/Steps/Step11/pourFlour Particle2DSystem
Module/Steps/Step11/ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @8,-1
Module/Steps/Step11/colorInBottle SpriteRenderer -
Module/Steps/Step12 -");
            Enter("11");
            Run(2.1f);
            Assert.Equal(-2.42f, T("MilkBox").localPosition.x, 2);
            Assert.Equal(0.33f, T("sugar").localPosition.x, 2);
            Assert.Equal(2.42f, T("ColorBottle").localPosition.x, 2);
            DragTo("MilkBox", 0, 0);
            Run(1.1f);
            TapOn("MilkBox");
            Run(1.7f);
            // The milk pour ticks cream, not milk, in this step.
            Assert.True(On("milkInBowl") && Ticked(Ing.cream300ml));
            DragTo("sugar", 0, 0);
            Run(4.2f);
            Assert.True(T("sugarInBowl").GetComponent<SpriteRenderer>().enabled && Ticked(Ing.icing_sugar_5g));
            DragTo("ColorBottle", 0, 0);
            Run(1.1f);
            // The bottle is moved from the drop point (0,0) to its pouring spot (1,0.5).
            Assert.Equal(new Vector3(1, 0.5f), P("ColorBottle"));
            TapOn("ColorBottle");
            Next();
            // Both colour layers and the vanilla tick are checked only after Next.
            Assert.True(On("bowl/ColorInLittleBowl") && On("bowl/ColorInLittleBowl2") && Ticked(Ing.vanilla2drops));
            HandedOn("12", copy: false);
        }

        [Fact]
        public void Step12TheMixerButtonWhipsTheCreamThenStep13()
        {
            // The bowl starts off screen at x 8. The turn button swaps the idle spoon for the
            // working mixer.
            Scene(@"
Module/Steps/Step12 MirrorCake.Step12 stepPath=12/ -
Module/Steps/Step12/bowl @8,-2
Module/Steps/Step12/bowl/cream SpriteRenderer
Module/Steps/Step12/bowl/BowlFront SpriteRenderer
Module/Steps/Step12/spoon1 @0,1
Module/Steps/Step12/spoon1/TurnButton SpriteTouch BoxCollider2D DynamicAsset
Module/Steps/Step12/spoon1/Spoon
Module/Steps/Step12/spoon1/Spoon1_Working Animator -
Module/Steps/Step12/mixtureInBowl SpriteRenderer DynamicAsset -
Module/Steps/Step12/Progress -
Module/Steps/Step12/Progress/Star1 -
Module/Steps/Step12/Progress/Star2 -
Module/Steps/Step12/Progress/Star3 -
Module/Steps/Step12/Progress/Star4 -
Module/Steps/Step13 -");
            Enter("12");
            Run(2.1f);
            // World x of the bowl after its slide-in.
            Assert.Equal(0.62f, P("bowl").x, 2);
            TapOn("spoon1/TurnButton");
            Assert.True(On("spoon1/Spoon1_Working") && !On("spoon1/Spoon") && On("Progress"));
            // While the mixer runs, the button shows its "off" art.
            Assert.Equal("m/12/blender_btn_off.png", Url("spoon1/TurnButton"));
            Run(3.1f);
            Assert.True(On("Progress/Star1") && On("mixtureInBowl"));
            // Once mixing shows, the plain cream is hidden and the bowl front stays drawn.
            Assert.False(T("bowl/cream").GetComponent<SpriteRenderer>().enabled);
            Assert.True(T("bowl/BowlFront").GetComponent<SpriteRenderer>().enabled);
            // 9.1 s more reaches the fourth mixture frame without further input.
            Run(9.1f);
            Assert.Equal("m/12/blender_bowl_mix4.png", Url("mixtureInBowl"));
            Next();
            Assert.True(On("spoon1/Spoon") && !On("Progress"));
            // Next puts the idle spoon back, hides the stars and moves the bowl to the origin.
            Assert.Equal(Vector3.zero, P("bowl"));
            HandedOn("13", copy: false);
        }

        [Fact]
        public void Step13SpreadTheCreamWithTheSpoonThenStep14()
        {
            // The cake shows the art chosen in Step10, "m/10/3.png", since the same mould is still
            // selected.
            Scene(@"
Module/Steps/Step13 MirrorCake.Step13 stepPath=13/ -
Module/Steps/Step13/bowl @0,-2
Module/Steps/Step13/sugar1 @8,2
Module/Steps/Step13/SugarSpoon SpriteDrag BoxCollider2D @8,0
Module/Steps/Step13/SugarSpoon/sugarInSpoon SpriteRenderer -
Module/Steps/Step13/sugarInBowl SpriteRenderer DynamicAsset -
Module/Steps/Step13/hint SpriteRenderer -
Module/Steps/Step13/cake DynamicAsset @0,-2
Module/Steps/Step14 -");
            var step = Get<MC.Step13>("Module/Steps/Step13");
            // The spoon's drag begin and end drive the spreading handlers.
            Wire("Module/Steps/Step13/SugarSpoon", step.OnManualSpoonBegin, step.OnManualSpoonEnd);
            Enter("13");
            Run(2.1f);
            Assert.Equal("m/10/3.png", Url("cake"));
            Assert.Equal("m/13/3cream_1.png", Url("sugarInBowl"));
            Assert.Equal(2.38f, T("SugarSpoon").localPosition.x, 2);
            // 2.5 s of spreading shows the cream at half opacity and hides the hint.
            Stir("SugarSpoon", 0, -1, 2.5f);
            Assert.True(On("sugarInBowl") && !On("hint"));
            Assert.Equal(0.5f, T("sugarInBowl").GetComponent<SpriteRenderer>().color.a, 1);
            // 4 s more, then Next, brings the cream to full opacity and moves the spoon away.
            Stir("SugarSpoon", 0, -1, 4f);
            Next();
            Assert.Equal(1f, T("sugarInBowl").GetComponent<SpriteRenderer>().color.a, 1);
            Assert.True(P("SugarSpoon").x > 5);
            // Exactly one particle system, counting inactive ones, ends up under the cake.
            Assert.Single(T("cake").GetComponentsInChildren<Particle2DSystem>(true));
            HandedOn("14", copy: false);
        }

        [Fact]
        public void Step5TheElectricMixerRunsWhileHeld()
        {
            Scene(Step5Scene);
            var step = Get<MC.Step5>("Module/Steps/Step5");
            // Here the mixer's drag begin and end are wired, instead of the whisk's.
            Wire("Module/Steps/Step5/Spoon1", step.OnMachineMixBegin, step.OnMachineMixEnd);
            Enter("5", copy: true);
            Run(2.1f);
            Stir("Spoon1", 0.7f, -0.25f, 5f);
            // One hold fires the animator's start trigger and, on release, its stop trigger, in
            // that order.
            Assert.Equal(new[] { "Spooning1Start", "Spooning1Stop" }, T("Spoon1").GetComponentInChildren<Animator>(true).triggers);
            // After release the mixer shows its idle art again. Five seconds held earned the first
            // star, and the whisk moved away.
            Assert.True(On("Spoon1/Spoon1_Normal") && !On("Spoon1/Spoon1_Working") && On("Progress/Star1"));
            Assert.True(P("Spoon2").x > 5);
            // 12 s more, 17 s held in all, reaches the fourth star, as with the whisk.
            Stir("Spoon1", 0.7f, -0.25f, 12f);
            Assert.True(On("Progress/Star4"));
            Next();
            HandedOn("6", copy: false);
        }

        [Fact]
        public void Step7ButterIsCutIntoTheMould()
        {
            Scene(Step7Scene);
            Enter("7");
            Run(1.2f);
            DragTo("Butter", 0, 0);
            Run(1.2f);
            // Unlike the bottle, the butter stays exactly where it was dropped.
            Assert.Equal(Vector3.zero, P("Butter"));
            Assert.True(P("ColorBottle").x > 5);
            TapOn("Butter");
            // A single tap cuts the butter into the mould, hides it and ticks it, with no time run
            // in between.
            Assert.True(On("bowl/ButterInBowl1") && !On("Butter") && Ticked(Ing.butter50g));
            Next();
            HandedOn("8", copy: false);
        }
    }
}
