/*
 * Plays the cake-module framework through a built scene and checks what reaches a step.
 * BuildRecorder makes a MirrorCake module with a Recorder step (StepR) and a Step2, then enters
 * StepR and runs long enough for the Recorder's Start to wire its touch and drag. Each test then
 * drives taps, drags, HUD calls or GoStep, and checks the Recorder's log, which objects are active
 * and that Engine.errors stayed empty. The Step1 theory repeats one flow over four cake modules,
 * so it reaches the generic BuildModule by reflection. The scene, UIManager.instance,
 * ModuleManager.Instance and the log are the state the steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // the framework that every cake runs on: the module, its HUD, Step1, and StepBase
    public class ModuleTests : GameTest
    {
        // a step of the game's own kind that records what reaches it
        class Recorder : StepBase
        {
            /// <summary>
            /// Each hook adds one entry in call order, so a test can compare the whole list to
            /// prove which events arrived and how often.
            /// </summary>
            public readonly List<string> log = new List<string>();
            protected override void Start()
            {
                // base.Start runs before Cup and Spoon are enabled, so StepBase's own setup is in
                // place first.
                base.Start();
                EnableTouchAndCollider(transform.Find("Cup").gameObject);
                EnableDragAndCollider(transform.Find("Spoon").gameObject);
                // Spoon gets drag actions as well as a drag handler; the begin, drag and end
                // overrides below are what put "begin Spoon", "drag" and "end Spoon" into log.
                AddDragActions(transform.Find("Spoon").gameObject);
            }
            public void OnClickSingle(GameObject go) => log.Add("tap " + go.name);
            protected override void OnBeginDragAction(SpriteDrag drag) => log.Add("begin " + drag.name);
            /// <summary>
            /// Drag can fire on every frame of a hold, so it is logged only once; the expected
            /// lists then hold a single "drag" whatever the frame count.
            /// </summary>
            protected override void OnDragAction(SpriteDrag drag) { if (!log.Contains("drag")) log.Add("drag"); }
            protected override void OnEndDragAction(SpriteDrag drag) => log.Add("end " + drag.name);
            public override void OnResetButtonClick() => log.Add("reset");
            /// <summary>
            /// The handler is added before the button shows, so the first Next press can log
            /// "next".
            /// </summary>
            public void ShowNext() { _nextButtonClick += () => log.Add("next"); ShowNextButton(); }
            public void ShowReset() => ShowResetButton();
            public Transform Go(string step, bool copy) => GoStep(step, copy);
            /// <summary>
            /// LockItemWiresAHandleOfTheTypeAsked shows the effect: at index 9 a tap on Cup opens
            /// an IapPopUp and never reaches OnClickItem, while at index 0 it logs "item Cup".
            /// </summary>
            public void Lock(string item, int idx) => LockItem(transform.Find(item).gameObject, ItemType.eMirrorCakeDecoCandles, idx, typeof(SpriteTouchClickHandle));
            protected override void OnClickItem(GameObject go) => log.Add("item " + go.name);
        }

        /// <summary>
        /// StepR holds Cup at (-3,0), Spoon at (3,0) and Jar at (0,2) with url jar1.png. The
        /// Recorder is added after the scene is built, so its Start runs once EnterStep("R")
        /// activates the step; the 0.1 s run lets that happen before a test acts.
        /// </summary>
        Recorder BuildRecorder()
        {
            BuildModule<MirrorCake.MirrorCake>();
            Build(@"
Module/Steps/StepR -
Module/Steps/StepR/Cup SpriteTouch BoxCollider2D @-3,0
Module/Steps/StepR/Spoon SpriteDrag BoxCollider2D @3,0
Module/Steps/StepR/Jar GameObjectCache DynamicAsset SpriteRenderer @0,2 url=jar1.png
Module/Steps/Step2 -");
            var r = Find("Module/Steps/StepR").gameObject.AddComponent<Recorder>();
            EnterStep("R");
            Run(0.1f);
            return r;
        }

        [Fact]
        public void ACakeModuleStartsItsFirstStep()
        {
            Build("Module/Steps/Step1 -");
            var module = BuildModule<UnicornBirthdayCake.UnicornBirthdayCake>();
            // goStartStep is set before any frame runs, so the HUD's own start opens Step1.
            Get<ModuleUI>("HUD").goStartStep = Find("Module/Steps/Step1").gameObject;
            UIManager.instance.playCount = 3;
            // One 0.1 s run is enough: the start also records the module id, raises playCount from
            // 3 to 4 and plays the Pop Folk 2 track.
            Run(0.1f);
            Assert.True(Find("Module/Steps/Step1").gameObject.activeSelf);
            Assert.Equal("food1.0_core_unicornbirthdaycake", ModuleManager.Instance.currentModule);
            Assert.Equal(4, UIManager.instance.playCount);
            Assert.True(Playing("Music/Pop Folk 2"));
            Assert.Empty(Engine.errors);
        }

        [Theory]
        [InlineData(typeof(MirrorCake.MirrorCake), typeof(MirrorCake.Step1))]
        [InlineData(typeof(RainbowShortcake.RainbowShortcake), typeof(RainbowShortcake.Step1))]
        [InlineData(typeof(StrawberryWatermelonCake.StrawberryWatermelonCake), typeof(StrawberryWatermelonCake.Step1))]
        [InlineData(typeof(UnicornBirthdayCake.UnicornBirthdayCake), typeof(UnicornBirthdayCake.Step1))]
        public void Step1IngredientsCircleThenPlayOpensACopyOfStep2(Type module, Type step1)
        {
            // BuildModule is generic and non-public, and the module arrives as a runtime Type, so
            // MakeGenericMethod closes it over that type; "" is its single argument.
            typeof(GameTest).GetMethod(nameof(BuildModule), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .MakeGenericMethod(module).Invoke(this, new object[] { "" });
            Build($@"
Module/Steps/Step1 {step1.FullName} _ingredients=0,1,2 -
Module/Steps/Step1/cake
Module/Steps/Step1/0 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/1 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/2 CircleAngularAction @-10,0 enabled_=false
Module/Steps/Step1/playBtn RectTransform Image Button sizeDelta=1:1 -
Module/Steps/Step2 -");
            var step = Find("Module/Steps/Step1");
            // step1 is only a Type here, so the play button's click reaches OnPlayBtn through
            // reflection on the step's component.
            Engine.Wire(step.Find("playBtn").GetComponent<Button>().onClick, (UnityAction)(() => step1.GetMethod("OnPlayBtn").Invoke(step.GetComponent(step1), null)));
            Transform[] items = { step.Find("0"), step.Find("1"), step.Find("2") };
            EnterStep("1");
            Run(0.1f);
            // After 0.1 s the first ingredient has moved but the second still waits at x -10, so
            // the ingredients start one after another.
            Assert.True(items[0].position.x > -10);
            Assert.Equal(-10, items[1].position.x);
            // Within 10 s the third ingredient is circling. The play button is still hidden at
            // that point and shows later.
            Assert.True(Engine.RunUntil(() => items[2].GetComponent<CircleAngularAction>().enabled, 10));
            Assert.False(step.Find("playBtn").gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => step.Find("playBtn").gameObject.activeSelf, 10));
            // All three ingredients end 2.5 units from Step1's centre, checked to two decimals.
            Assert.All(items, i => Assert.Equal(2.5f, i.localPosition.magnitude, 2));

            // Play leaves Step1 and activates a clone of Step2, while the Step2 template stays
            // inactive.
            Tap(step.Find("playBtn").position);
            Assert.False(step.gameObject.activeSelf);
            Assert.Equal("Step2(Clone)", ActiveStep("2").name);
            Assert.False(Find("Module/Steps/Step2").gameObject.activeSelf);
            // After 1.1 s every ingredient has shrunk to zero scale at a point half a unit right
            // of and below MenuBtn.
            Run(1.1f);
            Vector3 menu = Find("Canvas/ShopCanvas/MenuBtn").position + new Vector3(0.5f, -0.5f);
            Assert.All(items, i => { Near(Vector3.zero, i.localScale); Near(menu, i.position); });
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void NextAndResetButtonsReachTheActiveStepOnce()
        {
            var step = BuildRecorder();
            var next = Find("Canvas/ShopCanvas/Next");
            step.ShowNext();
            // After 0.6 s the Next button no longer takes raycasts and sits at local x 110.
            Next();
            Run(0.6f);
            Assert.Equal(new[] { "next" }, step.log);
            Assert.False(next.GetComponent<Image>().raycastTarget);
            Assert.Equal(110, next.localPosition.x);
            // A second EVENT_CLICK_NEXT_BTN leaves one entry, so the step heard Next only once.
            Messenger.DispatchEvent(ModuleUI.EVENT_CLICK_NEXT_BTN);
            Assert.Single(step.log);

            step.ShowReset();
            Assert.True(Find("Canvas/ShopCanvas/Reset").gameObject.activeSelf);
            Tap(Find("Canvas/ShopCanvas/Reset").position);
            Assert.Equal("reset", step.log[1]);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void LockItemWiresAHandleOfTheTypeAsked()
        {
            // The IapPopUp prefab is registered first, so a tap on a locked item has a popup to
            // open under ShopCanvas.
            Engine.Prefab("IapPopUp", go => { go.AddComponent<RectTransform>(); go.AddComponent<IapPopUp>(); });
            var step = BuildRecorder();
            step.Lock("Cup", 9);
            Tap("Module/Steps/StepR/Cup");
            Assert.DoesNotContain("item Cup", step.log);
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            step.Lock("Cup", 0);
            Tap("Module/Steps/StepR/Cup");
            Assert.Contains("item Cup", step.log);
        }

        [Fact]
        public void HomeLoadsTheMapAndMenuShowsTheMenu()
        {
            BuildRecorder();
            bool map = false;
            // The callback flags the moment the Map scene loads.
            Engine.RegisterScene("Map", () => map = true);
            var ui = Get<ModuleUI>("HUD");
            ui.OnMenuBtnClick();
            // The menu needs 0.6 s before Menu/bg is active. Home then switches to the Map scene
            // within 0.05 s.
            Run(0.6f);
            Assert.True(Find("Menu/bg").gameObject.activeSelf);
            ui.OnHomeBtnClick();
            Run(0.05f);
            Assert.True(map);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GoStepHandsOnWithAndWithoutACopy()
        {
            var step = BuildRecorder();
            var two = Find("Module/Steps/Step2");
            // Without a copy, GoStep returns the Step2 object itself, activates it and deactivates
            // the calling step.
            Assert.Same(two, step.Go("2", false));
            Assert.True(two.gameObject.activeSelf);
            Assert.False(step.gameObject.activeSelf);

            // Both steps are set back to their starting state, so the copy case begins from the
            // same layout.
            two.gameObject.SetActive(false);
            step.gameObject.SetActive(true);
            // With a copy, the result is a new sibling under Module/Steps. It is active, and both
            // the template and the caller stay off.
            var copy = step.Go("2", true);
            Assert.NotSame(two, copy);
            Assert.Same(Find("Module/Steps"), copy.parent);
            Assert.True(copy.gameObject.activeSelf);
            Assert.False(two.gameObject.activeSelf);
            Assert.False(step.gameObject.activeSelf);
        }

        [Fact]
        public void AStepEnabledAgainGetsItsObjectsBack()
        {
            var step = BuildRecorder();
            var jar = step.transform.Find("Jar");
            // Jar carries GameObjectCache. It is moved, given a new url and hidden, and then the
            // step is switched off and on. Jar comes back at (0,2), active, with jar1.png.
            jar.position = new Vector3(5, 5);
            jar.GetComponent<DynamicAsset>().url = "jar2.png";
            jar.gameObject.SetActive(false);
            step.gameObject.SetActive(false);
            step.gameObject.SetActive(true);
            Near(new Vector3(0, 2), jar.position);
            Assert.True(jar.gameObject.activeSelf);
            Assert.Equal("jar1.png", jar.GetComponent<DynamicAsset>().url);
        }

        [Fact]
        public void TapsAndDragsReachTheStepUnlessTheScreenIsLocked()
        {
            var step = BuildRecorder();
            Tap("Module/Steps/StepR/Cup");
            Drag("Module/Steps/StepR/Spoon", new Vector3(0, -3));
            // A tap and a drag arrive in order, and the drag leaves Spoon at (0,-3).
            Assert.Equal(new[] { "tap Cup", "begin Spoon", "drag", "end Spoon" }, step.log);
            Near(new Vector3(0, -3), step.transform.Find("Spoon").position);

            // LockScreen(2) blocks taps and drags: log stays at four entries and Spoon does not
            // move. After 2 s a tap gets through again.
            UIManager.instance.LockScreen(2);
            Tap("Module/Steps/StepR/Cup");
            Drag("Module/Steps/StepR/Spoon", new Vector3(3, 0));
            Assert.Equal(4, step.log.Count);
            Near(new Vector3(0, -3), step.transform.Find("Spoon").position);
            Run(2);
            Tap("Module/Steps/StepR/Cup");
            Assert.Equal("tap Cup", step.log[4]);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void ADragTurnedOffWhileHeldEndsOnceButAStepLeftMidDragRaisesNothing()
        {
            var step = BuildRecorder();
            var spoon = step.transform.Find("Spoon");
            Engine.PointerDown(spoon.position);
            Run(0.1f);
            // Disabling SpriteDrag in the middle of a hold still gives one "end Spoon" on release.
            spoon.GetComponent<SpriteDrag>().enabled = false;
            Engine.PointerUp();
            Run(0.1f);
            Assert.Equal(new[] { "begin Spoon", "drag", "end Spoon" }, step.log);

            spoon.GetComponent<SpriteDrag>().enabled = true;
            Engine.PointerDown(spoon.position);
            Run(0.1f);
            // Leaving the step by GoStep during a hold means the release adds nothing. There is no
            // second "drag" entry because Recorder logs "drag" only once.
            step.Go("2", false);
            Engine.PointerUp();
            Run(0.1f);
            Assert.Equal(new[] { "begin Spoon", "drag", "end Spoon", "begin Spoon" }, step.log);
        }
    }
}
