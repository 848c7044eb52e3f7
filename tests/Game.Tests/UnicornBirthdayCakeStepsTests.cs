/*
 * Drives the unicorn cake module's steps one by one. Each step's scene is built from text lines,
 * the step is entered, and pointer input is fed through the engine. The checks cover positions,
 * asset urls, alpha values, ticked ingredients and which step is active at the end. Scene builds
 * the module once per fact and adds a step with its successor; Enter stores the active step in the
 * step field, and T, C, DragTo and TapOn resolve paths under it. So Enter must come first, and
 * step must be set again when control moves to another step. Most facts end with HandedOn, which
 * checks the successor is active and the engine logged no errors.
 */
using System.Linq;
using UnicornBirthdayCake;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Ing = MenuUI.Ingredient;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each fact, so the cake and step fields start null in every
    /// fact and only carry state between helper calls inside one fact.
    /// </summary>
    public class UnicornBirthdayCakeStepsTests : GameTest
    {
        /// <summary>
        /// The root that T, C, DragTo and TapOn search under; Enter sets it, and the Step11 fact
        /// also assigns it directly when control passes between Step11 and Step11_1.
        /// </summary>
        Transform step;
        /// <summary>
        /// Built by the first Scene call of a fact; later Scene calls add their steps to this same
        /// module, and the Step11 fact reads its cakeCounter.
        /// </summary>
        UnicornBirthdayCake.UnicornBirthdayCake cake;

        // the cake scene with StepN (its component line, then its objects' lines relative to it), inactive as the
        // scene holds it, and the successor as a bare object
        void Scene(string n, string head, string lines, string next)
        {
            // The ?? keeps a second Scene call in one fact (DecoScene, Step11 with Step11_1) from
            // building a second module; the urls asserted in the step facts begin with this same
            // prefix.
            cake = cake ?? BuildModule<UnicornBirthdayCake.UnicornBirthdayCake>("unicorn/");
            // Each of the lines is trimmed, blank ones are dropped and the rest are prefixed with
            // the step path, so child lines are written relative to the step; the verbatim strings
            // begin with a newline, which the Where removes. For example "bowl/milkInBowl" with n
            // "2" becomes "Module/Steps/Step2/bowl/milkInBowl".
            Build($"Module/Steps/Step{n} {head} -\n" + string.Join("\n", lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(l => $"Module/Steps/Step{n}/" + l))
                + (next == null ? "" : "\nModule/Steps/Step" + next + " -"), "UnicornBirthdayCake");
        }

        /// <summary>
        /// copy is passed through to EnterStep; HandedOn's own copy flag is what tells apart an
        /// active "(Clone)" from the scene object itself.
        /// </summary>
        Transform Enter(string n, bool copy = true) => step = EnterStep(n, copy);
        /// <summary>
        /// Returns null for a missing path, so a following Active or position read fails there
        /// rather than here.
        /// </summary>
        Transform T(string path) => step.Find(path);
        /// <summary>
        /// A missing path throws on the GetComponent call, since Find returned null.
        /// </summary>
        X C<X>(string path) => step.Find(path).GetComponent<X>();
        /// <summary>
        /// Starts at the transform's current world position, so the object must already have slid
        /// to where the step placed it.
        /// </summary>
        void DragTo(string path, Vector3 to) => Engine.Drag(T(path).position, to, 10);
        void TapOn(string path) => Engine.Tap(T(path).position);
        static bool Active(Transform t) => t.gameObject.activeSelf;
        /// <summary>
        /// Inclusive tolerance of 0.01 either way; expected 2.42 accepts 2.41 to 2.43.
        /// </summary>
        static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.01f, expected + 0.01f);

        // presses at a point, moves to another and holds there
        static void HoldAt(Vector3 from, Vector3 to, float seconds)
        {
            // One tick after the press lets it register before the move; Run keeps the pointer at
            // to for the whole hold, and passing the same point for from and to holds the tool
            // still.
            Engine.PointerDown(from); Engine.Tick();
            Engine.PointerMove(to); Run(seconds);
            Engine.PointerUp(); Engine.Tick();
        }

        // the scene joins pressing and releasing the tool to the step's spoon begin/end
        void WireSpoon(string tool, UnityAction begin, UnityAction end)
        {
            // Each call adds another handler, and the lambdas drop the drag argument, so the
            // step's begin and end run with no parameters.
            C<SpriteDrag>(tool).OnBeginDragAction += _ => begin();
            C<SpriteDrag>(tool).OnEndDragAction += _ => end();
        }


        /// <summary>
        /// Paths are full scene paths, not step-relative, so this can run before Enter; each
        /// renderer gets a white 64-pixel sprite, which keeps pixel (32, 32) read later inside the
        /// image.
        /// </summary>
        static void Paint(params string[] paths)
        {
            foreach (var p in paths) Get<SpriteRenderer>(p).sprite = Solid(Color.white, 64);
        }

        // grabs the tool, then sweeps it in rows so that the point it draws at (the pointer less the pen's offset
        // in screen pixels) covers the 4x4 art at center
        static void Scribble(Vector3 grab, Vector2 offsetPixels, Vector3 center)
        {
            // Pixels become world units at 15.36 per 1024, 0.015 each; the Step13 offset (135.5,
            // 180) gives a shift of (2.0325, 2.7), and the Step14 offset (100, 120) gives (1.5,
            // 1.8).
            var shift = (Vector3)(offsetPixels * (15.36f / 1024));
            Engine.PointerDown(grab); Engine.Tick();
            // Four rows at y = -1.5, -0.5, 0.5 and 1.5, each with 17 points 0.25 apart across a
            // width of 4, with a tick after every move so the tool follows.
            for (float y = -1.5f; y < 2; y++)
                for (float x = -2; x <= 2; x += 0.25f) { Engine.PointerMove(center + shift + new Vector3(y % 2 == 0 ? x : -x, y)); Engine.Tick(); }
            Engine.PointerUp(); Engine.Tick();
        }

        // the decoration object (Step16, Step17 and Step18 on it) and StepEat's layers that it captures into
        void DecoScene()
        {
            // The popup prefab gets a button for btnAllLevel; the Step16 fact later finds an
            // IapPopUp under the shop canvas after tapping a locked item.
            Engine.Prefab("IapPopUp", go => { go.AddComponent<IapPopUp>().btnAllLevel = new GameObject("All").AddComponent<UnityEngine.UI.Button>(); });
            // TrimEnd strips the trailing digit for the folder name, so "candles3" registers at
            // "ui/decoration/icon/candles/candles3" and "candy1" at
            // "ui/decoration/icon/candy/candy1".
            foreach (var icon in new[] { "candles1", "candles2", "candles3", "candles4", "candles5", "candles6", "candy1" })
                Engine.Register("ui/decoration/icon/" + icon.TrimEnd('1', '2', '3', '4', '5', '6') + "/" + icon, Solid(Color.white, 64));
            // StepEat is built before Step16, whose head points its eat-step painters at StepEat's
            // Base and Top by absolute path.
            Scene("Eat", "", @"
Base SpriteRenderer RenderTexturePainter isErase=true
Top SpriteRenderer RenderTexturePainter isErase=true", null);
            // One object carries Step16, Step17 and Step18 together, and its head line fills their
            // fields from paths relative to it or absolute ones.
            Scene("16", "Step16 Step17 Step18 AudioSource itemsParent=scrollRect/itemsParent eatStepBasePainter=/Module/Steps/StepEat/Base "
                + "eatStepDecorationPainter=/Module/Steps/StepEat/Top eatStepKnifeForkPainter=/Module/Steps/StepEat/Top eatStepCandlesPainter=/Module/Steps/StepEat/Top "
                + "decorationCapture=Capture iceBase=Game/Cake candlesBase=Game/Tool/Candles knifeForkBase=Game/Tool decorationBase=Game/Tool/Decorations fire=firegun/fire", @"
Canvas/DragRect RectTransform sizeDelta=14:10
candleSortBox/candleSortParent
candleSortBox/candleSortParent/Candles RectTransform Image Toggle @-7,4 sizeDelta=1:1
candleSortBox/candleSortParent/Candy RectTransform Image Toggle @-7,3 sizeDelta=1:1
itemBox
decoSortBox
drawSprinkles DrawSprinkle
scrollRect RectTransform @0,-5 sizeDelta=12:1.5
scrollRect/itemsParent RectTransform GridLayoutGroup cellSize=1:1
scrollItem RectTransform Image Button sizeDelta=0.9:0.9 -
scrollItem/Icon RectTransform Image sizeDelta=0.9:0.9
Capture ScreenCaptureRect
Game/Cake SpriteRenderer @0,-1
Game/Tool/Decorations/syrup DynamicAsset url=deco/syrup/syrup1.png
Game/Tool/Decorations/sprinkles
Game/Tool/Decorations/Deco
Game/Tool/Decorations/candy DynamicAsset DragAndScale BoxCollider2D url=deco/candy/candy1.png -
Game/Tool/Candles/candles SpriteRenderer DynamicAsset DragAndScale BoxCollider2D url=deco/candles/candles1.png -
Game/Tool/Candles/candles/fire SpriteRenderer CapsuleCollider2D enabled=false enabled_=false
Game/Tool/Candles/candles/fire/FireParticle2D Particle2DSystem
Game/Tool/Candles/candles/normal
firegun SpriteDrag BoxCollider2D @10,3
firegun/fire ColliderEvent BoxCollider2D @-1,0 -
dark -
dark2 RectTransform Image raycastTarget=false -
hint -", null);
            // Only Step16 runs on entry; the Step16To18 fact reaches the lighting and blowing
            // phases through Next.
            Get<Step17>("Module/Steps/Step16").enabled = Get<Step18>("Module/Steps/Step16").enabled = false;
            // The cake and both eat layers get opaque sprites, so the capture into StepEat has
            // pixels to check afterwards.
            Paint("Module/Steps/Step16/Game/Cake", "Module/Steps/StepEat/Base", "Module/Steps/StepEat/Top");
            var fire = Get<ColliderEvent>("Module/Steps/Step16/firegun/fire");
            // Step17 is disabled here, so the firegun's fire collider reaches its OnFire only
            // through this wiring.
            Engine.Wire(fire.onColliderEnter, (UnityAction<GameObject>)Find("Module/Steps/Step16").GetComponent<Step17>().OnFire);
            // The object itself is entered, matching the copy: false that HandedOn later expects
            // for StepEat.
            Enter("16", copy: false);
        }

        // the scroll list's items laid out in a row as the grid layout places them, once the list has scrolled in
        Transform[] Items()
        {
            // Two seconds let the list scroll in and fill before its children are read.
            Run(2);
            var items = T("scrollRect/itemsParent").Cast<Transform>().ToArray();
            // Each item is placed one unit apart, as the 1:1 cell size lays them out: item 0 at x
            // 0.5 and item 5 at x 5.5.
            for (int i = 0; i < items.Length; i++) items[i].localPosition = new Vector3(0.5f + i, 0);
            return items;
        }

        /// <summary>
        /// Only spawned clones count; the "candles" template under Candles is left out by its name.
        /// </summary>
        Transform[] Candles() => T("Game/Tool/Candles").Cast<Transform>().Where(t => t.name == "candles(Clone)").ToArray();

        // the step handed on to "StepN": a copy of it (or the object itself) is active, no frame threw
        void HandedOn(string n, bool copy = true)
        {
            // ActiveStep is asserted non-null first, so a missing handoff fails here and not as a
            // null dereference on the next line.
            Assert.NotNull(ActiveStep(n));
            Assert.Equal("Step" + n + (copy ? "(Clone)" : ""), ActiveStep(n).name);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step2MilkTapYeastAndSaltDragsThenStep2_1()
        {
            // The head maps Step2's sugarSpoon field to the yeastSpoon object; the tools start off
            // to the side and slide in, which the Near checks after 2.1 seconds confirm.
            Scene("2", "Step2 sugarSpoon=yeastSpoon", @"
bowl
bowl/milkInBowl SpriteRenderer -
bowl/sugarInBowl -
bowl/saltInBowl -
MilkBox SpriteDrag SpriteTouch BoxCollider2D @-10,-3
MilkBox/milkInBox -
sugar1 @10,-3
yeastSpoon SpriteDrag BoxCollider2D @10,-3
yeastSpoon/sugarInSpoon -
Salt SpriteDrag BoxCollider2D @12,-3
Salt/PourSalt Particle2DSystem", "2_1");
            Enter("2");
            Run(2.1f);
            Near(-2.42f, T("MilkBox").localPosition.x);
            Near(0.51f, T("yeastSpoon").localPosition.x);
            Near(2.42f, T("Salt").localPosition.x);
            // The milk box must be dragged over the bowl and left to settle before the tap pours
            // it.
            DragTo("MilkBox", new Vector3(0, 2));
            Run(1.1f);
            TapOn("MilkBox");
            Run(2);
            Assert.True(Active(T("bowl/milkInBowl")) && Ticked(Ing.milk_500ml));
            DragTo("yeastSpoon", new Vector3(0, 2));
            Run(2);
            Assert.True(Active(T("bowl/sugarInBowl")) && Ticked(Ing.yeast2drops));
            // The bowl's salt is found before the drag so its activeSelf can be read after the
            // five-second pour.
            var salt = T("bowl/saltInBowl");
            DragTo("Salt", new Vector3(0, 2));
            Run(5);
            Assert.True(Active(salt) && Ticked(Ing.salt5g));
            HandedOn("2_1");
            // Handing on leaves no active Step2.
            Assert.Null(ActiveStep("2"));
        }

        // the butter keeps its start (GameObjectCache), which the step restores when it is reset (enabled again)
        void Step2_1Scene() => Scene("2_1", "Step2_1 stepPath=1_3/", @"
bowl
bowl/sugarInBowl SpriteRenderer
bowl/eggInBowl -
bowl/eggInBowl2 -
bowl/eggInBowl3 -
bowl/ButterInBowl1 -
bowl/ButterInBowl2 -
bowl/ButterInBowl3 -
bowl/ButterInBowl4 -
pourFlour Particle2DSystem
sugar SpriteDrag BoxCollider2D @-10,-3
Butter SpriteDrag SpriteTouch BoxCollider2D DynamicAsset GameObjectCache @10,-3
Egg1 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @10,-1
Egg2 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @10,-2.5
Egg3 SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer @10,-4", "3");

        [Fact]
        public void Step2_1SugarDragButterCutsThreeEggsThenStep3()
        {
            Step2_1Scene();
            Enter("2_1");
            Run(2.1f);
            Near(-2.42f, T("sugar").localPosition.x);
            Near(0, T("Butter").localPosition.x);
            Near(2.91f, T("Egg3").localPosition.x);
            DragTo("sugar", new Vector3(0, 2));
            Run(4.5f);
            Assert.True(Ticked(Ing.sugar5g));
            DragTo("Butter", new Vector3(0, -1));
            Run(1.2f);
            // Each tap cuts one piece: tap i switches the butter art to butter i and shows
            // ButterInBowl i, and after the fourth tap the butter itself is hidden.
            for (int i = 1; i <= 4; i++)
            {
                TapOn("Butter");
                Assert.Equal("unicorn/1_3/butter" + i + ".png", C<DynamicAsset>("Butter").url);
                Assert.True(Active(T("bowl/ButterInBowl" + i)));
            }
            Assert.False(Active(T("Butter")));
            Assert.True(Ticked(Ing.butter50g));
            // The first three entries are the eggs and the last three their bowl targets, so egg i
            // pairs with eggs[i + 3].
            var eggs = new[] { T("Egg1"), T("Egg2"), T("Egg3"), T("bowl/eggInBowl"), T("bowl/eggInBowl2"), T("bowl/eggInBowl3") };
            for (int i = 0; i < 3; i++)
            {
                Engine.Drag(eggs[i].position, new Vector3(0, 1), 10);
                Run(4.5f);
                Assert.True(Active(eggs[i + 3]));
                // Every egg ends on the same art, egg3.png, once it has been cracked.
                Assert.Equal("unicorn/1_3/egg3.png", eggs[i].GetComponent<DynamicAsset>().url);
            }
            Run(1);
            Assert.True(Ticked(Ing.egg3));
            HandedOn("3");
        }

        [Fact]
        public void Step2_1ResetAndPlayedAgainAfterTheButterWasCutCutsItFromTheFirstPiece()
        {
            Step2_1Scene();
            // The scene object itself is entered so that the second Enter reuses the same object
            // whose butter was already cut.
            Enter("2_1", copy: false);
            Run(2.1f);
            DragTo("sugar", new Vector3(0, 2));
            Run(4.5f);
            DragTo("Butter", new Vector3(0, -1));
            Run(1.2f);
            for (int i = 1; i <= 4; i++) TapOn("Butter");
            step.gameObject.SetActive(false); // the step is reset and played again
            Enter("2_1", copy: false);
            Run(2.1f);
            TapOn("Butter");
            // After the reset the first tap shows butter1 again, not a fifth piece, so the cut
            // count starts from zero.
            Assert.Equal("unicorn/1_3/butter1.png", C<DynamicAsset>("Butter").url);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step3ScoopOntoSieveThenShakeItThenNextStep5()
        {
            Scene("3", "Step3", @"
bowl @0,-1
bowl/flourInBowl SpriteRenderer -
Griddle EllipseLinearAction SpriteTouch BoxCollider2D @10,1 enabled_=false
Griddle/ShakeFlour Particle2DSystem
Griddle/flourInGriddle SpriteRenderer -
flourOutGriddle -
flourBag @10,-3
Scoop SpriteDrag BoxCollider2D @12,-3
Scoop/flourInScoop -", "5");
            Enter("3");
            Run(2.1f);
            // The griddle slides in to world x 0.35, and the scoop is then dragged to that same x.
            Near(0.35f, T("Griddle").position.x);
            Near(3, T("Scoop").localPosition.x);
            DragTo("Scoop", new Vector3(0.35f, 1));
            Run(3.2f);
            Assert.True(Active(T("Griddle/flourInGriddle")));
            TapOn("Griddle");
            // Tapping the griddle starts both its elliptical shaking motion and the flour
            // particles at once.
            Assert.True(C<EllipseLinearAction>("Griddle").enabled && C<Particle2DSystem>("Griddle/ShakeFlour").isPlaying);
            Run(6.2f);
            // After 6.2 seconds of shaking the flour in the bowl is fully opaque.
            Near(1, C<SpriteRenderer>("bowl/flourInBowl").color.a);
            Assert.True(Ticked(Ing.flour1kg));
            Next();
            HandedOn("5");
        }

        [Fact]
        public void Step5HoldTheBlenderSixteenSecondsForFourStarsThenNextStep6()
        {
            Scene("5", "Step5 stepPath=1_5/", @"
bowl
bowl/flour SpriteRenderer
mixtureInBowl SpriteRenderer DynamicAsset -
Spoon1 SpriteDrag BoxCollider2D @10,-3
Spoon1/Spoon1_Normal Animator
Spoon1/Spoon1_Working -
Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,1
Progress -
Progress/Star1 -
Progress/Star2 -
Progress/Star3 -
Progress/Star4 -", "6");
            // Enter returns the step transform, and its Step5 supplies the spoon callbacks the
            // scene would otherwise wire.
            var s = Enter("5").GetComponent<Step5>();
            WireSpoon("Spoon2", s.OnManualSpoonBegin, s.OnManualSpoonEnd);
            Run(2.1f);
            Near(2, T("Spoon1").localPosition.x);
            Near(2, T("Spoon2").localPosition.x);
            // The hold leads to two stars after about 8 seconds and four after about 16, and the
            // bowl's dry flour is hidden once mixing has begun.
            HoldAt(T("Spoon2").position, new Vector3(0.7f, 1.75f), 8.1f);
            Assert.Equal("unicorn/1_5/blender1_1.png", C<DynamicAsset>("Spoon2").url);
            Assert.True(Active(T("Progress/Star2")) && !Active(T("Progress/Star3")) && !C<SpriteRenderer>("bowl/flour").enabled);
            // The second hold stays at the blender's current position, so only the elapsed time
            // moves the progress on.
            HoldAt(T("Spoon2").position, T("Spoon2").position, 8.1f);
            Assert.True(Active(T("Progress/Star4")));
            Assert.Equal("unicorn/1_5/mixture7.png", C<DynamicAsset>("mixtureInBowl").url);
            Next();
            HandedOn("6");
        }

        [Fact]
        public void Step6TapTheSprinklesBoxThenNextStep7()
        {
            Scene("6", "Step6", @"
box SpriteTouch BoxCollider2D @10,-2
bowl/sugarInPot SpriteRenderer
pourFlour Particle2DSystem", "7");
            Enter("6");
            Run(1.1f);
            Near(2, T("box").localPosition.x);
            TapOn("box");
            Run(1.5f);
            // Midway through the pour the sprinkles are still partly transparent and the particles
            // are playing.
            Assert.True(C<SpriteRenderer>("bowl/sugarInPot").color.a < 1 && C<Particle2DSystem>("pourFlour").isPlaying);
            Run(2.2f);
            Near(1, C<SpriteRenderer>("bowl/sugarInPot").color.a);
            Assert.True(Ticked(Ing.rainbow_sprinkles100g));
            Next();
            HandedOn("7");
        }

        [Fact]
        public void Step7StirWithTheStickSixteenSecondsThenNextStep8()
        {
            Scene("7", "Step7 stepPath=2_7/", @"
bowl
bowl/batter SpriteRenderer
mixtureInBowl SpriteRenderer DynamicAsset -
Spoon2 SpriteDrag BoxCollider2D DynamicAsset @10,1
Progress -
Progress/Star1 -
Progress/Star2 -
Progress/Star3 -
Progress/Star4 -", "8");
            var s = Enter("7").GetComponent<Step7>();
            WireSpoon("Spoon2", s.OnManualSpoonBegin, s.OnManualSpoonEnd);
            Run(2.1f);
            Near(2, T("Spoon2").localPosition.x);
            // A one-second hold already switches to the stick art and shows the progress, and the
            // finished mixture stays hidden.
            HoldAt(T("Spoon2").position, new Vector3(0.7f, 1.75f), 1);
            Assert.Equal("unicorn/2_7/stick1.png", C<DynamicAsset>("Spoon2").url);
            Assert.True(Active(T("Progress")) && !Active(T("mixtureInBowl")));
            // Together with the first hold this makes 16.2 seconds, enough for the fourth star,
            // after which the mix shows mix2.png.
            HoldAt(T("Spoon2").position, T("Spoon2").position, 15.2f);
            Assert.Equal("unicorn/2_7/stick1.png", C<DynamicAsset>("Spoon2").url);
            Assert.True(Active(T("Progress/Star4")) && !C<SpriteRenderer>("bowl/batter").enabled);
            Assert.Equal("unicorn/2_7/mix2.png", C<DynamicAsset>("mixtureInBowl").url);
            Next();
            HandedOn("8");
        }

        // three moulds, the colour bottle (its spray button wired as the scene does) and the butter
        void Step8Scene() => Scene("8", "Step8 stepPath=6_8/ bowls=Bowl0,Bowl1,Bowl2", @"
UICanvas
Layer Native2DLayerScaler referenceCanvas=/Module/Steps/Step8/UICanvas
Bowl0 @-3,-1
Bowl0/ButterInBowl1 TextureSwitch SpriteRenderer DynamicAsset -
Bowl1 @0,-1
Bowl1/ButterInBowl1 TextureSwitch SpriteRenderer DynamicAsset -
Bowl2 @3,-1
Bowl2/ButterInBowl1 TextureSwitch SpriteRenderer DynamicAsset -
Spray RectTransform Image Button @-6,4 sizeDelta=1:1
ColorBottle SpriteDrag SpriteTouch BoxCollider2D DynamicAsset @10,-4
ColorBottle/colorBottleCap
ColorBottle/colorInBottle SpriteRenderer -
Butter SpriteDrag SpriteTouch BoxCollider2D @-10,-4", "9");

        [Fact]
        public void Step8ButterDraggedThenCutIntoThreeMouldsThenNextStep9()
        {
            Step8Scene();
            Enter("8");
            Run(1.1f);
            Near(-1.5f, T("Butter").localPosition.x);
            Near(1.5f, T("ColorBottle").localPosition.x);
            DragTo("Butter", new Vector3(-3, 0));
            Run(1.1f);
            // Choosing the butter sends the colour bottle away to x greater than 7.68.
            Assert.True(T("ColorBottle").position.x > 7.68f);
            // The butter lands exactly at (-3, 1), above Bowl0, after being dropped at (-3, 0).
            Assert.Equal(new Vector3(-3, 1), T("Butter").position);
            // Each tap cuts into the next mould in bowls order, one second apart.
            for (int i = 0; i < 3; i++)
            {
                TapOn("Butter");
                Run(1.1f);
                Assert.True(Active(T("Bowl" + i + "/ButterInBowl1")));
            }
            Assert.True(Ticked(Ing.butter50g));
            Next();
            HandedOn("9");
        }

        [Fact]
        public void Step9TapTheBoxOverThreePotsThenNextStep10()
        {
            Scene("9", "Step9 sugarInPots=Pot0,Pot1,Pot2", @"
Pot0 SpriteRenderer @-3,-1
Pot1 SpriteRenderer @0,-1
Pot2 SpriteRenderer @3,-1
box SpriteTouch BoxCollider2D @10,1
pourFlour Particle2DSystem", "10");
            Enter("9");
            Run(1.1f);
            for (int i = 0; i < 3; i++)
            {
                // The box is placed one unit right of each pot: x = i * 3 - 2 gives -2, 1 and 4
                // for the pots at -3, 0 and 3.
                Near(i * 3 - 2, T("box").position.x);
                TapOn("box");
                Run(4.6f);
                Near(1, C<SpriteRenderer>("Pot" + i).color.a);
            }
            Next();
            HandedOn("10");
        }

        [Fact]
        public void Step10TemperatureThenTimerKnobBakesThenNextStep11()
        {
            Scene("10", "Step10 stepPath=6_9/ mixInMold=mold/Mix", @"
mold @0,-6
mold/Mix DynamicAsset
machineDoor @3,0
machineDoor/Fire -
machinePanel @0,3 -
machinePanel/MachineTempBtn SpriteTouch BoxCollider2D @-1,0
machinePanel/MachineTimeBtn SpriteTouch BoxCollider2D @1,0
machineTemp
machineTime", "11");
            Enter("10");
            Run(2.6f);
            // The mould rises from y -6 to about 0.1 before the panel is usable.
            Near(0.1f, T("mold").position.y);
            TapOn("machinePanel/MachineTempBtn");
            Run(1.1f);
            Near(-0.65f, T("machineDoor").localPosition.x);
            TapOn("machinePanel/MachineTimeBtn");
            Run(3.1f);
            // After the timer knob the oven fire shows and the panel hides.
            Assert.True(Active(T("machineDoor/Fire")) && !Active(T("machinePanel")));
            Run(4.1f);
            Assert.Equal("unicorn/6_9/cake_bake1.png", C<DynamicAsset>("mold/Mix").url);
            // Waits for Next to show, failing if that does not happen within the limit passed to
            // RunUntil.
            Assert.True(Engine.RunUntil(NextShown, 20));
            Assert.False(Active(T("machineDoor/Fire")));
            // Once baked, the fire goes out and the mould returns to its start at y -6.
            Near(-6, T("mold").position.y);
            Next();
            HandedOn("11");
        }

        [Fact]
        public void Step11And11_1StackAndFillThreeLayersThenStep12()
        {
            Scene("11", "Step11 Native2DLayerScaler stepPath=6_9/ referenceCanvas=UICanvas mix=Mold/MixInMold", @"
UICanvas
plate @0,-2
cake @0,-2
cake/Sponge SpriteRenderer
Mold SpriteDrag BoxCollider2D @-4,-2
Mold/MixInMold SpriteDrag BoxCollider2D DynamicAsset SpriteRenderer", null);
            Scene("11_1", "Step11_1 Native2DLayerScaler referenceCanvas=UICanvas", @"
UICanvas
bowl
hint SpriteRenderer -
cake @0,-2
cake/SugarInBowl SpriteRenderer BoxCollider2D -
sugar1 @10,-4
SugarSpoon SpriteDrag BoxCollider2D @12,-4
SugarSpoon/sugarInSpoon SpriteRenderer -", "12");
            foreach (var n in new[] { "11", "11_1" }) Find($"Module/Steps/Step{n}/UICanvas").localScale = Vector3.one * 0.01f;
            Enter("11");
            // Each pass fills one layer: Step11 pours the mould into a new cake layer, then
            // Step11_1 spreads sugar on it and hands back.
            for (int layer = 0; layer < 3; layer++)
            {
                Run(0.1f);
                // At the start of pass n there are n cake clones under Step11.
                Assert.Equal(layer, step.Cast<Transform>().Count(t => t.name == "cake(Clone)"));
                DragTo("Mold/MixInMold", new Vector3(0, -1));
                Assert.Equal("unicorn/6_9/cake.png", C<DynamicAsset>("Mold/MixInMold").url);
                Run(1.1f);
                // Control has moved to Step11_1, so step is set again for T and C to find its
                // objects.
                step = ActiveStep("11_1");
                var s = step.GetComponent<Step11_1>();
                WireSpoon("SugarSpoon", s.OnManualSpoonBegin, s.OnManualSpoonEnd);
                Run(2.1f);
                var layers = step.Cast<Transform>().Where(t => t.name == "cake(Clone)").ToList();
                Assert.Equal(layer + 1, layers.Count);
                // Layer n stands at y n - 2, so the three layers sit at -2, -1 and 0.
                Near(layer - 2, layers[layer].position.y);
                HoldAt(T("SugarSpoon").position, layers[layer].position, 5.1f);
                Assert.True(layers[layer].Find("SugarInBowl").GetComponent<SpriteRenderer>().color.a >= 1);
                // the spoon stops itself when full: hint off, the pouring loop stopped, and no Next again after this one
                Assert.False(Active(T("hint")));
                Assert.False(Playing("Sounds/Pouring sauce"));
                Next();
                // Each Next after filling raises the module's cakeCounter by one, so it equals the
                // number of layers done.
                Assert.Equal(layer + 1, cake.cakeCounter);
                Run(1);
                Assert.False(NextShown());
                // Control goes back to Step11 for the next layer; after the third layer the module
                // hands on to Step12.
                step = ActiveStep("11");
            }
            HandedOn("12");
        }

        [Fact]
        public void Step12DrizzleWithTheStickFiveSecondsThenNextStep13()
        {
            Scene("12", "Step12 sugarInCake=Sauce", @"
Sauce SpriteRenderer
stick SpriteDrag BoxCollider2D @10,-3
stick/SugarInSpoon SpriteRenderer", "13");
            Enter("12");
            Run(1.1f);
            Near(1.78f, T("stick").position.x);
            HoldAt(T("stick").position, new Vector3(0, 1), 2.5f);
            // After 2.5 of the five seconds the sauce is about half visible, and Next is not shown
            // yet.
            Assert.InRange(C<SpriteRenderer>("Sauce").color.a, 0.45f, 0.55f);
            Assert.False(NextShown());
            // Moving to another point keeps the drizzle going, so the hold time adds up across
            // both holds.
            HoldAt(T("stick").position, new Vector3(1, 1), 2.6f);
            Near(1, C<SpriteRenderer>("Sauce").color.a);
            // When the sauce is full the stick's drag is turned off.
            Assert.False(C<SpriteDrag>("stick").enabled);
            Next();
            HandedOn("13");
        }

        [Fact]
        public void Step13FrostingPenPaintsFortyPercentThenNextStep14()
        {
            Scene("13", "Step13 frosting=Frosting checker=Frosting", @"
Frosting SpriteRenderer RenderTexturePainter PaintCompleteChecker
pen SpriteDrag BoxCollider2D @10,3
hint SpriteRenderer -", "14");
            Paint("Module/Steps/Step13/Frosting");
            Enter("13");
            Run(1.1f);
            // The pen slides to exactly (0.5, 0.5).
            Assert.Equal(new Vector3(0.5f, 0.5f), T("pen").position);
            // The painter's canvas starts clear at its centre even though the frosting sprite was
            // painted white.
            Assert.Equal(0, C<RenderTexturePainter>("Frosting").texture.GetPixel(32, 32).a);
            Scribble(T("pen").position, new Vector2(135.5f, 180), Vector3.zero);
            Assert.True(C<PaintCompleteChecker>("Frosting").Progress >= 0.4f);
            // The sweep reaches pixel (2, 62), near a corner of the 64-pixel canvas.
            Assert.Equal(1, C<RenderTexturePainter>("Frosting").texture.GetPixel(2, 62).a);
            Assert.True(Ticked(Ing.frosting_pen10g));
            Next();
            // Step14 is handed on as the scene object itself, not a clone.
            HandedOn("14", copy: false);
        }

        [Fact]
        public void Step14ThreeBottlesPaintThreeLayersThenNextStep15()
        {
            Scene("14", "Step14 colorBottle=Bottle0,Bottle1,Bottle2 hatInCone=Layer0,Layer1,Layer2 checker=Layer0,Layer1,Layer2 hint=Hint0,Hint1,Hint2", @"
Layer0 SpriteRenderer RenderTexturePainter PaintCompleteChecker @-3,0
Layer1 SpriteRenderer RenderTexturePainter PaintCompleteChecker @0,0
Layer2 SpriteRenderer RenderTexturePainter PaintCompleteChecker @3,0
Hint0 -
Hint1 -
Hint2 -
Bottle0 SpriteDrag BoxCollider2D @-10,-4
Bottle1 SpriteDrag BoxCollider2D @10,-4
Bottle2 SpriteDrag BoxCollider2D @12,-4", "15");
            Paint("Module/Steps/Step14/Layer0", "Module/Steps/Step14/Layer1", "Module/Steps/Step14/Layer2");
            Enter("14", copy: false);
            Run(1.1f);
            Near(0, T("Bottle1").localPosition.x);
            Near(2, T("Bottle2").localPosition.x);
            Run(2);
            for (int i = 0; i < 3; i++)
            {
                // Each bottle in turn is brought to (1, 1) before it is used.
                Assert.Equal(new Vector3(1, 1), T("Bottle" + i).position);
                Scribble(T("Bottle" + i).position, new Vector2(100, 120), T("Layer" + i).position);
                // Each layer needs 0.7 coverage here, compared with 0.4 for the Step13 frosting,
                // and its hint is hidden once done.
                Assert.True(C<PaintCompleteChecker>("Layer" + i).Progress >= 0.7f && !Active(T("Hint" + i)));
                Assert.Equal(1, C<RenderTexturePainter>("Layer" + i).texture.GetPixel(0, 0).a);
                // the layer is seen: a renderer under the painter, not faded out, shows the painted canvas
                var shown = T("Layer" + i).GetComponentsInChildren<SpriteRenderer>().Single(r => r.enabled && r.color.a > 0);
                Assert.Same(C<RenderTexturePainter>("Layer" + i).texture, shown.sprite.texture);
                Assert.Equal(Color.white, shown.sprite.texture.GetPixel(32, 32));
                // A finished bottle can no longer be dragged.
                Assert.False(C<SpriteDrag>("Bottle" + i).enabled);
                Run(1.1f);
            }
            Assert.True(Ticked(Ing.frosting_pen10g));
            Next();
            HandedOn("15", copy: false);
        }

        [Fact]
        public void Step15EarsThenHornOntoTheCakeThenNextStep16()
        {
            // The head gives the step three plates and takes the left ear, right ear and horn from
            // each plate's ColorInBottle.
            Scene("15", "Step15 stepPath=7_15/ plate=Plate0,Plate1,Plate2 leftEar=Plate0/ColorInBottle rightEar=Plate1/ColorInBottle corner=Plate2/ColorInBottle", @"
UICanvas
Layer Native2DLayerScaler referenceCanvas=/Module/Steps/Step15/UICanvas
cake @0,-1
Plate0 @-10,-4
Plate0/ColorInBottle SpriteDrag BoxCollider2D DynamicAsset
Plate1 @10,-4
Plate1/ColorInBottle SpriteDrag BoxCollider2D DynamicAsset
Plate2 @12,-4
Plate2/ColorInBottle SpriteDrag BoxCollider2D DynamicAsset", "16");
            Find("Module/Steps/Step15/UICanvas").localScale = Vector3.one * 0.01f;
            Enter("15", copy: false);
            Run(1.1f);
            var parts = Enumerable.Range(0, 3).Select(i => T("Plate" + i + "/ColorInBottle")).ToArray();
            // The three parts slide in to x -2.5, 0 and 2.5.
            Assert.Equal(new[] { -2.5f, 0, 2.5f }, parts.Select(p => p.position.x));
            // Targets are the ears at (-1, 2.8) and (1, 2.8) and the horn at (0, 3.3); the url
            // list gives ear0, ear1 and corner in the same order.
            var to = new[] { new Vector3(-1, 2.8f), new Vector3(1, 2.8f), new Vector3(0, 3.3f) };
            var url = new[] { "ear0", "ear1", "corner" };
            for (int i = 0; i < 3; i++)
            {
                // The url changes as soon as the drag ends, before the part settles at its target.
                Engine.Drag(parts[i].position, Vector3.zero, 10);
                Assert.Equal("unicorn/7_15/" + url[i] + ".png", parts[i].GetComponent<DynamicAsset>().url);
                Run(1.1f);
                Near(to[i], parts[i].position);
                // A placed part is moved under the step itself.
                Assert.Equal(step, parts[i].parent);
            }
            Assert.True(Ticked(Ing.confectioners_suga100g));
            Next();
            HandedOn("16", copy: false);
        }

        [Fact]
        public void Step16CandlesPlacedALockedOneOpensTheShopResetClearsTheDecoration()
        {
            DecoScene();
            var items = Items();
            // The candles list shows six items, as many as candle icons were registered.
            Assert.Equal(6, items.Length);
            Engine.Tap(items[0].position);
            var candle = Assert.Single(Candles());
            // Tapping item 0 spawns one candle using candles1 art.
            Assert.Equal("deco/candles/candles1.png", candle.GetComponent<DynamicAsset>().url);
            Run(0.6f);
            Assert.True(NextShown() && Active(Find("Canvas/ShopCanvas/Reset")));
            // Item 5 spawns no candle and opens the shop popup instead.
            Engine.Tap(items[5].position);
            Assert.Single(Candles());
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Engine.Drag(candle.position, new Vector3(2, 0), 10);
            Near(new Vector3(2, 0), candle.position);
            // Switching to the Candy toggle refills the list, so Items is called again to lay out
            // the new items.
            Tap("Module/Steps/Step16/candleSortBox/candleSortParent/Candy");
            Engine.Tap(Items()[0].position);
            var deco = Assert.Single(T("Game/Tool/Decorations/Deco").Cast<Transform>());
            Assert.Equal("deco/candy/candy1.png", deco.GetComponent<DynamicAsset>().url);
            // Reset removes the placed decorations and sets the syrup back to syrup0, and Next and
            // Reset are hidden again.
            Tap("Canvas/ShopCanvas/Reset");
            Run(0.1f);
            Assert.Empty(T("Game/Tool/Decorations/Deco").Cast<Transform>());
            Assert.Equal("deco/syrup/syrup0.png", C<DynamicAsset>("Game/Tool/Decorations/syrup").url);
            Assert.False(NextShown() || Active(Find("Canvas/ShopCanvas/Reset")));
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void Step16To18LightTheCandlesBlowThemOutThenCaptureAndEat()
        {
            DecoScene();
            var items = Items();
            Engine.Tap(items[0].position);
            // The drag starts at the origin, where the first candle is expected to be, and moves
            // it to (-2, 0) before a second candle is added.
            Engine.Drag(new Vector3(0, 0), new Vector3(-2, 0), 10);
            Engine.Tap(items[1].position);
            var fires = Candles().Select(c => c.Find("fire")).ToArray();
            Assert.Equal(2, fires.Length);
            Next();
            Run(1.1f);
            // The first Next hides the sort and item boxes and slides the firegun in to x 2.
            Assert.False(Active(T("candleSortBox")) || Active(T("itemBox")));
            Near(2, T("firegun").position.x);
            Engine.PointerDown(T("firegun").position); Engine.Tick();
            Assert.True(Active(T("firegun/fire")));
            foreach (var f in fires)
            {
                Assert.True(C<SpriteDrag>("firegun").enabled);
                // The gun's fire child sits one unit left of the gun, so the pointer goes one unit
                // right of each candle flame to touch it.
                Engine.PointerMove(f.position + new Vector3(1, 0)); Run(0.1f);
                Assert.True(f.GetComponent<SpriteRenderer>().enabled && f.Find("FireParticle2D").GetComponent<Particle2DSystem>().isPlaying);
            }
            Engine.PointerUp(); Engine.Tick();
            // Once released after lighting, the firegun can no longer be dragged.
            Assert.False(C<SpriteDrag>("firegun").enabled);
            Next();
            // A full microphone level keeps the blowing going: after 14 seconds the room is dark
            // and the flames still burn, and by 17 seconds all are out and the dark is gone.
            Engine.microphoneLevel = 1;
            Run(14);
            Assert.True(Active(T("dark")) && fires.All(Active));
            Run(3);
            Assert.False(fires.Any(Active) || Active(T("dark")));
            Next();
            HandedOn("Eat", copy: false);
            // After capture the Base painter is opaque at (32, 40) and clear at (32, 60).
            Assert.Equal(1, Get<RenderTexturePainter>("Module/Steps/StepEat/Base").texture.GetPixel(32, 40).a);
            Assert.Equal(0, Get<RenderTexturePainter>("Module/Steps/StepEat/Base").texture.GetPixel(32, 60).a);
        }

        [Fact]
        public void StepEatTapsEatEachLayerInTurnEatAgainRestoresNextGoesToTheMap()
        {
            // The Map scene is registered so the final Next has a scene to load.
            Engine.RegisterScene("Map", () => { });
            Scene("Eat", "StepEatFood eatItems=Base,Top screenCaptureRect=Capture", @"
Capture ScreenCaptureRect
Base SpriteRenderer RenderTexturePainter TapEat isErase=true screenCaptureRect=/Module/Steps/StepEat/Capture
Top SpriteRenderer RenderTexturePainter TapEat isErase=true screenCaptureRect=/Module/Steps/StepEat/Capture @0,0.5
eatAgain RectTransform Image Button @5,3 sizeDelta=2:1 -
tapEat RectTransform -", null);
            Paint("Module/Steps/StepEat/Base", "Module/Steps/StepEat/Top");
            var s = Enter("Eat", copy: false).GetComponent<StepEatFood>();
            // The eat-again button is wired to the step, as the scene would do.
            Engine.Wire(Get<UnityEngine.UI.Button>("Module/Steps/StepEat/eatAgain").onClick, (UnityAction)s.OnClickEatAgain);
            Run(0.1f);
            var layers = new[] { C<RenderTexturePainter>("Base"), C<RenderTexturePainter>("Top") };
            // Base is eaten first; once its TapEat is off, Top becomes edible.
            Eat(() => !C<TapEat>("Base").enableEat);
            Run(0.1f);
            Assert.True(C<TapEat>("Top").enableEat);
            Assert.Equal(0, layers[0].texture.GetPixel(32, 32).a);
            Assert.Equal(1, layers[1].texture.GetPixel(32, 32).a);
            // Eating Top to the end shows the eat-again button.
            Eat(() => Active(T("eatAgain")));
            Assert.All(layers, l => Assert.Equal(0, l.texture.GetPixel(32, 32).a));
            Run(1);
            Assert.True(NextShown());
            TapOn("eatAgain");
            Assert.False(Active(T("eatAgain")));
            // Eating again restores both layers to opaque and makes Base edible again.
            Assert.All(layers, l => Assert.Equal(1, l.texture.GetPixel(32, 32).a));
            Assert.True(C<TapEat>("Base").enableEat);
            Next();
            Run(0.1f);
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.errors);
        }

        // the child taps over the cake, row by row, until done
        static void Eat(System.Func<bool> done)
        {
            // Up to three passes over a grid of 9 rows (y from -1.75 to 2.25) by 8 columns (x from
            // -1.75 to 1.75), 72 taps a pass; done is checked before each tap, and the final
            // assert fails if every pass ran without finishing.
            for (int pass = 0; pass < 3; pass++)
                for (float y = -1.75f; y < 2.5f; y += 0.5f)
                    for (float x = -1.75f; x < 2; x += 0.5f)
                    {
                        if (done()) return;
                        Engine.Tap(new Vector3(x, y));
                    }
            Assert.True(done());
        }

        [Fact]
        public void Step8ColourBottleDraggedThenSprayedIntoThreeMouldsThenNextStep9()
        {
            Step8Scene();
            // The canvas is scaled down before entry, as in the Step11 and Step15 facts.
            Find("Module/Steps/Step8/UICanvas").localScale = Vector3.one * 0.01f;
            // The spray button is wired to Step8's colour-bottle action.
            Engine.Wire(Get<UnityEngine.UI.Button>("Module/Steps/Step8/Spray").onClick, (UnityAction)Get<Step8>("Module/Steps/Step8").OnColorBottleAction);
            Enter("8");
            Run(1.1f);
            DragTo("ColorBottle", new Vector3(-3, 0));
            Run(1.1f);
            // Choosing the bottle sends the butter 7.68 to the right of its resting x of -1.5.
            Near(-1.5f + 7.68f, T("Butter").position.x);
            Near(new Vector3(-1.5f, -1), T("ColorBottle").position);
            // The bottle's x after each spray is 1.15, then 3, then 3 moved 7.68 to the right once
            // the last mould is done.
            var x = new[] { 1.15f, 3, 3 };
            for (int i = 0; i < 3; i++)
            {
                TapOn("Spray");
                Run(4.1f);
                Assert.Equal("unicorn/6_8/butter3.png", C<DynamicAsset>("Bowl" + i + "/ButterInBowl1").url);
                Near(1, C<SpriteRenderer>("Bowl" + i + "/ButterInBowl1").color.a);
                Near(x[i] + (i == 2 ? 7.68f : 0), T("ColorBottle").position.x);
            }
            Assert.True(Ticked(Ing.butter50g));
            Next();
            HandedOn("9");
        }
    }
}
