/*
 * Drives the Home and Map screens through scene loads, taps and simulated time, and checks
 * GameData persistence, sprinkle drops, BaseView preloading and the MoreGame button pulse. The
 * constructor registers Home, Map and one scene for each cake. Each scene is built from text
 * lines, and its buttons are wired to handlers, so loading a scene by name recreates it. The tests
 * read back the sounds under AudioManager, the active scene, and the module names ModuleManager
 * reports. GameData is checked across an engine reset, which keeps the files under dataPath so
 * that values saved before it must be read back after it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Home and Map screens, GameData, DrawSprinkle, BaseView and MoreGameAnim.</summary>
    public class ScreensTests : GameTest
    {
        /// <summary>
        /// Per cake: its scene name, the module type its scene builds, the seconds between tapping
        /// it and its scene loading, and the voice line it plays.
        /// </summary>
        static readonly (string name, System.Type module, float delay, string vo)[] cakes =
        {
            ("MirrorCake", typeof(MirrorCake.MirrorCake), 1.41f, "Vo/Mirror cake"),
            ("RainbowShortcake", typeof(RainbowShortcake.RainbowShortcake), 1.73f, "Vo/Rainbow shortcake"),
            ("StrawberryWatermelonCake", typeof(StrawberryWatermelonCake.StrawberryWatermelonCake), 2.4f, "Vo/Strawberry watermelon cake"),
            ("UnicornBirthdayCake", typeof(UnicornBirthdayCake.UnicornBirthdayCake), 2.2f, "Vo/Unicorn birthday cake"),
        };

        /// <summary>
        /// Scenes are registered for each test, and again after an Engine.Reset, because the reset
        /// drops them.
        /// </summary>
        public ScreensTests() => RegisterScenes();

        // what the scenes and the popup prefabs hold, buttons wired as in the inspector
        void RegisterScenes()
        {
            // Shop and rate-us popups are built from these prefabs, so the tests can look for them
            // under the canvas.
            Engine.Prefab("IapPopUp", go => { go.AddComponent<RectTransform>(); go.AddComponent<IapPopUp>(); });
            Engine.Prefab("Prefabs/RateUsPopUp", go => { go.AddComponent<RectTransform>(); go.AddComponent<RateUsPopUp>(); });
            Engine.RegisterScene("Home", () =>
            {
                // Home's buttons are laid out 4 units apart along y = -4 so that each tap hits one
                // button.
                Build(@"
Canvas RectTransform
Canvas/ShopCanvas RectTransform
Home Home
Home/exitBox ExitBox -
Home/exitBox/bg
Home/btnPlay RectTransform Image Button @0,-2 sizeDelta=2:1
Home/btnPlay/Particle Particle2DUGUI
Home/Loading loading -
Home/Store RectTransform Image Button @-4,-4 sizeDelta=1:1
Home/Rate RectTransform Image Button @0,-4 sizeDelta=1:1
Home/Privacy RectTransform Image Button @4,-4 sizeDelta=1:1");
                var home = Get<Home>("Home");
                Wire("Home/btnPlay", home.PlayAction);
                Wire("Home/Store", home.OnClickStore);
                Wire("Home/Rate", home.OnClickRateus);
                Wire("Home/Privacy", home.OnClickPrivacy);
            });
            Engine.RegisterScene("Map", () =>
            {
                Build(@"
Canvas RectTransform
Canvas/ShopCanvas RectTransform
Map Map
Map/scrollRect RectTransform sizeDelta=15:4
Map/scrollRect/content RectTransform sizeDelta=30:4
Map/scrollRect/content/itemsParent
Map/Loading loading -
Map/particleObj Particle2DSystem
Map/HomeButton RectTransform Image Button @-7,5 sizeDelta=1:1");
                // Cakes sit 3 units apart starting at x -13.5 (-13.5, -10.5, -7.5, -4.5), each
                // with a Particle that starts inactive.
                for (int i = 0; i < cakes.Length; i++)
                    Build($"Map/scrollRect/content/itemsParent/{cakes[i].name} RectTransform Image Button @{i * 3 - 13.5f},0 sizeDelta=2:2\nMap/scrollRect/content/itemsParent/{cakes[i].name}/Particle Particle2DUGUI -");
                Wire("Map/HomeButton", Get<Map>("Map").OnClickHomeBtn);
            });
            // A cake scene only needs its module and a HUD naming the scene, so that the module
            // name and the Home button can be checked.
            foreach (var cake in cakes)
                Engine.RegisterScene(cake.name, () => Build($"Module {cake.module.FullName}\nHUD ModuleUI sceneName={cake.name}"));
        }

        static void Wire(string button, UnityAction click) => Engine.Wire(Get<Button>(button).onClick, click);
        /// <summary>
        /// Names of the sounds playing under AudioManager, in child order.
        /// </summary>
        static string[] Sounds() => AudioManager.Instance.GetComponentsInChildren<AudioSource>().Select(s => s.name).ToArray();
        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void HomePlaysItsMusicAndFromTheSecondLaunchEntersTheHomeModule()
        {
            Engine.LoadScene("Home");
            Engine.Tick();
            Assert.Equal(new[] { "Music/Birthday", "Vo/Birthday Cake Design Party" }, Sounds());
            // On the first launch, Home sets no module.
            Assert.Equal("", ModuleManager.Instance.currentModule);

            // Resets the engine over the same data path and registers the scenes again, so the
            // next Home load runs as a second launch with the first launch's saved data.
            Engine.Reset(dataPath);
            RegisterScenes();
            Engine.LoadScene("Home");
            Engine.Tick();
            Assert.Equal("food1.0_home", ModuleManager.Instance.currentModule);
            Assert.Equal(new[] { "Music/Birthday", "Vo/Birthday Cake Design Party" }, Sounds());
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void PlayShowsLoadingAndTheMapLoadsAfterItsDelay()
        {
            Engine.LoadScene("Home");
            Engine.Tick();
            var loading = Find("Home/Loading").gameObject;
            // Play sounds at once, but the scene change waits.
            Tap("Home/btnPlay");
            Assert.Contains("UI/start", Sounds());
            Assert.Contains("Sounds/Click button", Sounds());
            // At 1.1 seconds the game is still on Home with the loading cover hidden. By 1.2
            // seconds Map has loaded and the cover is active.
            Run(1.1f);
            Assert.Equal("Home", Scene);
            Assert.False(loading.activeSelf);
            Run(0.1f);
            Assert.Equal("Map", Scene);
            Assert.True(loading.activeSelf);
            Engine.Tick();
            // Arriving from Home by Play leaves preScene empty. The Home button on Map, tested
            // below, sets it to "Map".
            Assert.Equal("", UIManager.instance.preScene);
            Assert.Equal("food1.0_select", ModuleManager.Instance.currentModule);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void HomeButtonsOpenTheExitBoxShopRateUsAndPrivacy()
        {
            Engine.LoadScene("Home");
            Engine.Tick();
            // Escape opens the exit box, whose background has scaled to full size by 0.6 seconds.
            Engine.KeyDown(KeyCode.Escape);
            Run(0.6f);
            Assert.True(Find("Home/exitBox").gameObject.activeSelf);
            Assert.True(Vector3.one == Find("Home/exitBox/bg").localScale);

            Tap("Home/Store");
            Assert.NotNull(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>());
            Tap("Home/Rate");
            Assert.NotNull(Find("Canvas").GetComponentInChildren<RateUsPopUp>());
            // Rate opens the in-game popup without opening any url. Privacy opens exactly one.
            Assert.Empty(Engine.openedUrls);
            Tap("Home/Privacy");
            Assert.Equal(new[] { "https://www.studio.example/privacy/" }, Engine.openedUrls);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void MapEntersSelectScrollsTheCakesInAndSpeaks()
        {
            Engine.LoadScene("Map");
            Engine.Tick();
            Assert.Equal("food1.0_select", ModuleManager.Instance.currentModule);
            Assert.Equal(new[] { "Vo/There are 4 choices of birthday cakes", "Music/Birthday" }, Sounds());
            var content = Find("Map/scrollRect/content");
            // The content starts left of the view and scrolls in: between -7.5 and -7 at 0.6
            // seconds, and at 7.5 after 5.6 seconds.
            Run(0.6f);
            Assert.InRange(content.position.x, -7.5f, -7f);
            Run(5f);
            Assert.Equal(7.5f, content.position.x, 3);
            Assert.True(Get<Particle2DSystem>("Map/particleObj").isPlaying);
            Assert.Null(Find("Canvas").GetComponentInChildren<RateUsPopUp>());

            Tap("Map/HomeButton");
            Assert.Equal("Home", Scene);
            Assert.Equal("Map", UIManager.instance.preScene);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void EachCakeLoadsItsSceneAfterItsDelayAndEverySecondPlayOffersRateUs()
        {
            Engine.LoadScene("Map");
            // Each pass taps the next cake from the Map, checks the delay before its scene loads,
            // and goes back to the Map from the cake's HUD.
            for (int i = 0; i < cakes.Length; i++)
            {
                var (name, _, delay, vo) = cakes[i];
                // Waits for the map's scroll-in to finish before tapping.
                Run(5.6f);
                // The rate-us popup is shown only on the Map reached after the second cake (i ==
                // 2), not before it and not after the third.
                Assert.Equal(i == 2, Find("Canvas").GetComponentInChildren<RateUsPopUp>() != null);
                var loading = Find("Map/Loading").gameObject;
                Tap("Map/scrollRect/content/itemsParent/" + name);
                Assert.Equal(new[] { "Sounds/Magic effect", vo }, Sounds().TakeLast(2));
                Assert.True(Find("Map/scrollRect/content/itemsParent/" + name + "/Particle").gameObject.activeSelf);
                // For MirrorCake (1.41 seconds) the scene is still Map at 1.35 seconds and
                // MirrorCake at 1.45 seconds.
                Run(delay - 0.06f);
                Assert.Equal("Map", Scene);
                Run(0.1f);
                Assert.Equal(name, Scene);
                Assert.True(loading.activeSelf);
                Engine.Tick();
                // Each cake played adds one to playCount.
                Assert.Equal(i + 1, UIManager.instance.playCount);
                Assert.Equal("food1.0_core_" + name.ToLower(), ModuleManager.Instance.currentModule);
                // The HUD's Home button leads back to the Map for the next pass.
                Get<ModuleUI>("HUD").OnHomeBtnClick();
            }
            // a second cake tapped during the first one's delay is ignored: the screen is locked
            Run(1f);
            // StrawberryWatermelonCake waits 2.4 seconds, so the MirrorCake tap 0.3 seconds later
            // falls inside its delay.
            Tap("Map/scrollRect/content/itemsParent/StrawberryWatermelonCake");
            Run(0.3f);
            Tap("Map/scrollRect/content/itemsParent/MirrorCake");
            Run(6f);
            Assert.Equal("StrawberryWatermelonCake", Scene);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void GameDataKeepsSavePathsSurprisesAndFlashlight()
        {
            var data = GameData.instance;
            // Twelve requests for a photo path, to show that the paths wrap: the eleventh is the
            // same as the first.
            var photos = Enumerable.Range(0, 12).Select(_ => data.getPhotoSavePath()).ToList();
            Assert.Equal(Path.Combine(dataPath, "Photo0.png"), photos[0]);
            Assert.Equal(photos[0], photos[10]);
            foreach (var p in photos.Take(3)) File.WriteAllText(p, "");
            // Listing returns only photos that exist on disk, in the order asserted here.
            Assert.Equal(new[] { photos[1], photos[0], photos[2] }, data.listAllPhoto());

            var faces = Enumerable.Range(0, 6).Select(i => data.getNewFaceSavePath(i)).ToList();
            // Face paths also wrap: index 5 gets the same face file as index 0.
            Assert.Equal(faces[0].face, faces[5].face);
            foreach (var f in new[] { faces[5], faces[1] })
                foreach (var p in new[] { f.ear, f.eye, f.face, f.nose, f.faceIcon }) File.WriteAllText(p, "");
            var listed = data.listAllNewFace();
            Assert.Equal(new[] { faces[5].faceIcon, faces[1].faceIcon }, listed.Select(f => f.faceIcon));
            // Only the two saved face sets are listed, each with the type index it was saved
            // under, in the order asserted here.
            Assert.Equal(new[] { 5, 1 }, listed.Select(f => f.typeIndex));

            data.unlockSuprise(3);
            Assert.True(data.isSupriseUnlocked(3));
            Assert.False(data.isSupriseUnlocked(2));
            data.setSurpriseIndex(5);
            Assert.False(data.unlockedAllSurprise());
            // Setting index 9 is read back as 7, and only at that value does unlockedAllSurprise
            // report true; at 5 it does not.
            data.setSurpriseIndex(9);
            Assert.Equal(7, data.getSurpriseIndex());
            Assert.True(data.unlockedAllSurprise());

            // each surprise keeps its own record, exact, also where the decimal separator is a comma
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Switches to a culture that writes a comma as the decimal separator, and restores the
            // original in finally, so that the saved floats must come back exactly.
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                data.setSupriseEffectInfo(new SupriseEffectInfo { pos = new Vector3(1.5f, -2, 0), scale = Vector3.one, rotate = new Vector3(0, 0, 30), customHeadPath = "head.png", effectPath = "fx/1", oriEffectPath = "fx/0" }, 0);
                data.setSupriseEffectInfo(new SupriseEffectInfo { pos = new Vector3(0.125f, 2.375f, 0), scale = Vector3.one * 0.875f, rotate = new Vector3(0, 0, 12.34f), customHeadPath = "head1.png", effectPath = "fx/2", oriEffectPath = "fx/0" }, 1);
                data.setFlashLightState(GameData.FlashlightState.eAuto);
                // Resetting the engine over dataPath drops the in-memory state, so the reads below
                // come from what was saved.
                Engine.Reset(dataPath);
                var info = data.getSupriseEffectInfo(0);
                // Fractions such as 12.34 and 0.875 must come back unchanged for each of the two
                // slots.
                Assert.Equal((new Vector3(1.5f, -2, 0), Vector3.one, new Vector3(0, 0, 30)), (info.pos, info.scale, info.rotate));
                Assert.Equal(("head.png", "fx/1", "fx/0"), (info.customHeadPath, info.effectPath, info.oriEffectPath));
                info = data.getSupriseEffectInfo(1);
                Assert.Equal((new Vector3(0.125f, 2.375f, 0), Vector3.one * 0.875f, new Vector3(0, 0, 12.34f)), (info.pos, info.scale, info.rotate));
                Assert.Equal(("head1.png", "fx/2"), (info.customHeadPath, info.effectPath));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Equal(GameData.FlashlightState.eAuto, data.getFlashLightState());
            data.setFlashLightOpened(true);
            Assert.True(data.flashLightOpened());
        }

        [Fact]
        public void SprinklesDropIntoTheContainerInZOrderButNotUnderTheUI()
        {
            // The prefab carries a SpriteRenderer and DropItem, the two components the asserts
            // below read from each drop.
            var prefab = Engine.Prefab("Sprinkle", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<DropItem>(); });
            var sprites = new[] { 1, 2 }.Select(k => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one / 2)).ToArray();
            for (int k = 0; k < 2; k++) Engine.Register("Image/decoration/sprinkles/sprinkles2_" + (k + 1), sprites[k]);
            Build(@"
Sprinkles DrawSprinkle PolygonCollider2D @0,-1 points=-3:-2,3:-2,3:2,-3:2
Sprinkles/container DecorationContainer @0,0,-1
Button RectTransform Image @5,4 sizeDelta=2:2");
            var draw = Get<DrawSprinkle>("Sprinkles");
            draw.dropSprinklePrefab = prefab.transform;
            var container = Find("Sprinkles/container");
            // With the default displayIndex, a tap drops nothing.
            Tap(new Vector3(1, -1));
            Assert.Equal(0, container.childCount);

            // Index 2 selects the sprinkles2_1 and sprinkles2_2 sprites registered above.
            draw.displayIndex = 2;
            Tap(new Vector3(1, -1));
            Run(0.5f);
            // One tap gives ten drops within 0.5 seconds.
            Assert.Equal(10, container.childCount);
            Assert.Contains("Sounds/Shake sprinkles", Sounds());
            for (int i = 0; i < 10; i++)
            {
                var drop = container.GetChild(i);
                // Each drop is 0.001 further forward than the one before it, starting at the
                // container's z of -1. The fourth drop, for example, is at z -1.003. Every drop
                // lands at the tapped y.
                Assert.Equal(-1 - i * 0.001f, drop.position.z, 4);
                Assert.Equal(-1f, drop.position.y, 3);
                Assert.Contains(drop.GetComponent<SpriteRenderer>().sprite, sprites);
            }
            // A tap that lands on the UI button drops no sprinkles.
            Tap("Button");
            Assert.Equal(10, container.childCount);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void BaseViewPreloadsItsResourcesThenTellsIt()
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one / 2);
            var tex = new Texture2D(8, 8);
            // A Sprites asset is a folder path, and each sprite in it is keyed by folder plus the
            // sprite's name ("Image/pack/a").
            var packed = Sprite.Create(new Texture2D(4, 4) { name = "a" }, new Rect(0, 0, 4, 4), Vector2.one / 2);
            Engine.Register("Image/bg", sprite);
            Engine.Register("Image/tex", tex);
            Engine.Register("Image/pack/a", packed);
            var view = new GameObject("View").AddComponent<BaseView>();
            view.preLoadTextures = new[]
            {
                new BasePageManager.Asset { path = "Image/bg" },
                new BasePageManager.Asset { path = "Image/tex", type = BasePageManager.AssetType.Texture2D },
                new BasePageManager.Asset { path = "Image/pack", type = BasePageManager.AssetType.Sprites },
            };
            int told = 0;
            view.OnPreloaded += () => told++;
            view.StartPreLoad();
            // Preloading runs over frames: it is not done on the call, but is done within 0.2
            // seconds, and it raises OnPreloaded once.
            Assert.False(view.isPreloaded);
            Run(0.2f);
            Assert.True(view.isPreloaded);
            Assert.Equal(1, told);
            Assert.Same(sprite, view.loadedSprite["Image/bg"]);
            Assert.Same(tex, view.loadedTexture2D["Image/tex"]);
            Assert.Same(packed, view.loadedSprite["Image/pack/a"]);
            Assert.Empty(Engine.errors);

            // its assets outlive it: the next page that loads them gets them live
            Object.Destroy(view.gameObject);
            // Gives the destroyed view a frame to go away before a new view loads the same assets.
            Run(0.1f);
            var next = new GameObject("Next").AddComponent<BaseView>();
            next.preLoadTextures = view.preLoadTextures;
            next.StartPreLoad();
            Run(0.2f);
            // The assets loaded by the first view are still live after it is destroyed, and so is
            // the sprite's texture.
            Assert.True(next.loadedSprite["Image/bg"] && next.loadedSprite["Image/pack/a"] && next.loadedTexture2D["Image/tex"] && sprite.texture);
            // a StreamingAssets sprite comes from the player's own place (the stand-in is an Android player)
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "assets"));
            // Writes a few bytes as star.png under assets in Application.dataPath, the place where
            // a StreamingAssets path is looked up here.
            File.WriteAllBytes(Path.Combine(Application.dataPath, "assets", "star.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            var streamed = new GameObject("Streamed").AddComponent<BaseView>();
            // A StreamingAssets entry yields both a sprite and a texture, each keyed by its path.
            streamed.preLoadTextures = new[] { new BasePageManager.Asset { folder = BasePageManager.AssetPath.StreamingAssets, path = "star.png" } };
            streamed.StartPreLoad();
            Run(0.2f);
            Assert.True(streamed.isPreloaded);
            Assert.True(streamed.loadedSprite["star.png"] && streamed.loadedTexture2D["star.png"]);
        }

        [Fact]
        public void MoreGameTapPlaysTheButtonSoundAndPulses()
        {
            Build("More MoreGameAnim BoxCollider2D @3,2");
            var more = Find("More");
            // A tap away from the collider at (3,2) plays nothing.
            Tap(new Vector3(-3, 2));
            Assert.Empty(Sounds());
            Tap("More");
            Assert.Equal(new[] { "UI/button_common" }, Sounds());
            float peak = 0;
            // Samples the scale over 25 ticks: it peaks at 1.07 and ends back at one.
            for (int i = 0; i < 25; i++) { Engine.Tick(); peak = Mathf.Max(peak, more.localScale.x); }
            Assert.Equal(1.07f, peak, 2);
            Assert.True(Vector3.one == more.localScale);
            Assert.Empty(Engine.errors);
        }
    }
}
