/*
 * Checks the shop popup, the rate-us popup with its follow-up confirm popup, and the locks on
 * items by tapping their buttons through Engine and advancing time with Run. The constructor
 * registers builders that recreate each popup's buttons and wire their clicks, then builds a
 * Canvas with a ShopCanvas child and a Home object, so every test starts from that scene. Tests
 * open popups through Home or a lock handle. They read results from UnlockManager, IapManagerBase,
 * PlayerPrefs and the request counters on PluginManager.Instance. Dispose fails any test during
 * which the engine logged an error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop, the rate-us and confirm popups, and the item locks.</summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Each Prefab call registers a builder for one prefab path. Btn puts every button at y =
        /// -2 and spaces them along x, here 2 units apart from -6 to 6. Each button is 1 by 1, so a
        /// tap at one button's position lands on that button and no other.
        /// </summary>
        public ShopTests()
        {
            // the popups as the prefabs hold them, buttons wired as in the inspector
            Engine.Prefab("IapPopUp", go =>
            {
                go.AddComponent<RectTransform>();
                var shop = go.AddComponent<IapPopUp>();
                shop.btnFullVersion = Btn(go, "btnFullVersion", -6, shop.OnClickGetFullVersion);
                shop.btnAllLevel = Btn(go, "btnAllLevel", -4, shop.OnClickGetAllLevel);
                shop.btnAllContent = Btn(go, "btnAllContent", -2, shop.OnClickGetAllContent);
                shop.btnNoAds = Btn(go, "btnNoAds", 0, shop.OnClickGetNoAds);
                shop.btnRestore = Btn(go, "btnRestore", 2, shop.OnClickRestore);
                shop.btnVideo = Btn(go, "btnVideo", 4, shop.OnClickVideo);
                // btnStore is kept in no field; TheStoreButtonReopensTheFullShop finds it by this
                // name.
                Btn(go, "btnStore", 6, shop.OnClickStore);
            });
            // A BlockLayer on a root object is what BlockLayers counts while a store request is
            // pending.
            Engine.Prefab("BlockLayer", go => go.AddComponent<BlockLayer>());
            Engine.Prefab("Prefabs/LockGame", go => go.AddComponent<RectTransform>());
            Engine.Prefab("Prefabs/RateUsPopUp", go =>
            {
                go.AddComponent<RectTransform>();
                var rate = go.AddComponent<RateUsPopUp>();
                // The rate-us popup keeps Images rather than Buttons, so each button is built
                // first and then its Image is taken.
                rate.btnRateus = Btn(go, "btnRateus", -2, rate.OnClickRateUs).GetComponent<Image>();
                rate.btnNotNow = Btn(go, "btnNotNow", 0, rate.OnClickWhy).GetComponent<Image>();
                rate.btnClose = Btn(go, "btnClose", 2, rate.Close).GetComponent<Image>();
            });
            Engine.Prefab("Prefabs/ReteUsSecondPopUp", go =>
            {
                go.AddComponent<RectTransform>();
                var confirm = go.AddComponent<ConfirmPopUpController>();
                confirm.mask = Ui(go.transform, "mask", 0, 0).AddComponent<Image>();
                // With raycastTarget off, the mask Image catches no taps, so presses reach the yes
                // and no buttons in the container.
                confirm.mask.raycastTarget = false;
                confirm.container = (RectTransform)Ui(go.transform, "container", 0, 0).transform;
                // The text sits at y = 2, clear of btnYes and btnNo, which Btn places at y = -2
                // inside the container.
                confirm.txtInfo = Ui(confirm.container, "txtInfo", 0, 2).AddComponent<Text>();
                Btn(confirm.container.gameObject, "btnYes", -1, confirm.OnClickYES);
                Btn(confirm.container.gameObject, "btnNo", 1, confirm.OnClickNO);
            });
            // The tests open popups into this scene: the Canvas, its ShopCanvas child, and the
            // object that Get<Home>("Home") reads.
            Build("Canvas\nCanvas/ShopCanvas\nHome Home");
        }

        public override void Dispose()
        {
            // The errors are copied before base.Dispose runs, and the assertion comes after it, so
            // teardown happens even when the assertion throws.
            var errors = Engine.errors.ToList();
            base.Dispose();
            Assert.Empty(errors);
        }

        /// <summary>
        /// SetParent with worldPositionStays false makes (x, y) a position relative to the parent,
        /// and the 1 by 1 size is the area a tap must hit.
        /// </summary>
        static GameObject Ui(Transform parent, string name, float x, float y)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(1, 1);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        static Button Btn(GameObject parent, string name, float x, UnityAction click)
        {
            var go = Ui(parent.transform, name, x, -2);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            Engine.Wire(button.onClick, click);
            return button;
        }

        static PluginManager Store => PluginManager.Instance;
        static void Press(Component button) => Engine.Tap(button.transform.position);
        /// <summary>
        /// A bought button counts as grey only when it is disabled and its Image is gray; either
        /// one alone does not count.
        /// </summary>
        static bool Grey(Button b) => !b.enabled && b.GetComponent<Image>().color == Color.gray;
        static int BlockLayers() => Roots().Count(r => r.GetComponent<BlockLayer>() != null);

        /// <summary>
        /// The 0.4 s run lets the popup finish opening before it is looked up under ShopCanvas.
        /// </summary>
        static IapPopUp OpenStore()
        {
            Get<Home>("Home").OnClickStore();
            Run(0.4f);
            return Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>();
        }

        /// <summary>
        /// The item sits at (0, 3), clear of the popup buttons at y = -2. OnClick appends the
        /// clicked object to clicks, which shows whether a click got past the lock. Each lock is a
        /// video lock on the given item type and index.
        /// </summary>
        static ButtonClickHandle LockedItem(ItemType type, int idx, List<GameObject> clicks)
        {
            var item = Ui(Find("Canvas"), idx.ToString(), 0, 3);
            item.AddComponent<Image>();
            item.AddComponent<Button>();
            var handle = item.AddComponent<ButtonClickHandle>();
            handle.popCanvas = Find("Canvas/ShopCanvas");
            handle.OnClick = clicks.Add;
            handle.InitLock(type, idx, false, LockType.eVideoLock);
            return handle;
        }

        /// <summary>
        /// Saving all-content must grey that one button and leave full version, all level and no
        /// ads pressable.
        /// </summary>
        [Fact]
        public void ShopButtonsShowWhatIsBought()
        {
            UnlockManager.instance.SaveUnlockAllContent();
            Run(0.1f);
            var shop = OpenStore();
            Assert.Equal(IapPopUp.IapShopType.All, shop.shopType);
            Assert.True(Grey(shop.btnAllContent));
            Assert.False(Grey(shop.btnFullVersion) || Grey(shop.btnAllLevel) || Grey(shop.btnNoAds));
        }

        /// <summary>
        /// Each purchase press shows one block layer, and it is gone 0.6 s later. The store records
        /// the requests in press order, but without a reported purchase nothing is unlocked, no
        /// button greys and no alert appears. Restore only counts a request.
        /// </summary>
        [Fact]
        public void BuyingUnpaidAsksTheStoreAndUnlocksNothing()
        {
            var shop = OpenStore();
            foreach (var b in new[] { shop.btnFullVersion, shop.btnAllContent, shop.btnAllLevel, shop.btnNoAds })
            {
                Press(b);
                Assert.Equal(1, BlockLayers());
                Run(0.6f);
                Assert.Equal(0, BlockLayers());
            }
            Assert.Equal(new[] { UnlockManager.full_version, UnlockManager.all_content, UnlockManager.all_level, UnlockManager.no_ads }, Store.purchaseRequests);
            Assert.False(UnlockManager.instance.GetUnlockFullVersion() || UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockAllLevel());
            Assert.False(Store.IsAdRemovedByIAP || IapManagerBase.instance.CheckADRights());
            Assert.False(Grey(shop.btnFullVersion) || Grey(shop.btnAllContent) || Grey(shop.btnAllLevel) || Grey(shop.btnNoAds));
            Assert.Empty(Store.internalSDk.alerts);

            Press(shop.btnRestore);
            Assert.Equal(1, Store.restoreRequests);
            Assert.False(UnlockManager.instance.GetUnlockFullVersion() || UnlockManager.instance.GetUnlockAllContent());
            Assert.True(shop != null && shop.enabled);
        }

        /// <summary>
        /// Reporting the full-version purchase must save it, grant ad rights, and fire each unlock
        /// event exactly once. After that all four purchase buttons are grey, and a second press
        /// sends no second request.
        /// </summary>
        [Fact]
        public void AReportedPurchaseIsSavedAnnouncedAndGreysTheButtons()
        {
            int content = 0, level = 0;
            Messenger.AddListener("event_unlock_content", () => content++);
            Messenger.AddListener("event_unlock_level", () => level++);
            var shop = OpenStore();
            Press(shop.btnFullVersion);
            Store.ReportPurchase(UnlockManager.full_version);

            Assert.True(UnlockManager.instance.GetUnlockFullVersion());
            Assert.True(IapManagerBase.instance.CheckADRights());
            Assert.Equal((1, 1), (content, level));
            Assert.True(Grey(shop.btnFullVersion) && Grey(shop.btnAllLevel) && Grey(shop.btnAllContent) && Grey(shop.btnNoAds));
            Press(shop.btnFullVersion);
            Assert.Single(Store.purchaseRequests);
        }

        /// <summary>
        /// Index 1 of this type has no lock, so its click goes straight through. Index 6 is locked,
        /// so its press opens the shop instead. Pressing video there counts one reward-ad request,
        /// but with no ad watched the shop stays open and the item stays locked.
        /// </summary>
        [Fact]
        public void ALockedItemOpensTheShopAndStaysLockedWithoutAnAd()
        {
            var clicks = new List<GameObject>();
            var free = LockedItem(ItemType.eMirrorCakeFoodColor, 1, clicks);
            Assert.Null(free.transform.Find("[LOCK]"));
            Press(free);
            Assert.Equal(new[] { free.gameObject }, clicks);
            // Both items are placed at (0, 3), so the first one is removed to let the next press
            // reach the locked one.
            Object.DestroyImmediate(free.gameObject);

            var locked = LockedItem(ItemType.eMirrorCakeFoodColor, 6, clicks);
            Assert.NotNull(locked.transform.Find("[LOCK]"));
            Press(locked);
            Run(0.4f);
            Assert.Single(clicks);
            var shop = Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>();
            Assert.NotNull(shop);

            Press(shop.btnVideo);
            Assert.Equal(1, Store.rewardAdRequests);
            Run(0.5f);
            Assert.True(shop != null);
            Assert.False(IapManagerBase.instance.CheckRights(ItemType.eMirrorCakeFoodColor, 6));
            Assert.NotNull(locked.transform.Find("[LOCK]"));
        }

        /// <summary>
        /// WatchNextRewardAd makes only the next ad count as watched. That ad closes the shop,
        /// leaves the audio volume as it was, and unlocks item 6. Item 7's ad is not watched, so it
        /// stays locked, and clicks stays empty because no locked item passed its click on.
        /// </summary>
        [Fact]
        public void AWatchedRewardAdUnlocksTheItemAndNotTheNext()
        {
            var clicks = new List<GameObject>();
            var locked = LockedItem(ItemType.eMirrorCakeFoodColor, 6, clicks);
            Press(locked);
            Run(0.4f);
            var shop = Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>();
            float volume = AudioManager.Instance.volume;
            Store.WatchNextRewardAd();
            Press(shop.btnVideo);
            Run(0.5f);
            Assert.True(shop == null);
            Assert.Equal(volume, AudioManager.Instance.volume);
            Assert.True(IapManagerBase.instance.CheckRights(ItemType.eMirrorCakeFoodColor, 6));
            Assert.Null(locked.transform.Find("[LOCK]"));

            var next = LockedItem(ItemType.eMirrorCakeFoodColor, 7, clicks);
            Press(next);
            Run(0.4f);
            Press(Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>().btnVideo);
            Run(0.5f);
            Assert.False(IapManagerBase.instance.CheckRights(ItemType.eMirrorCakeFoodColor, 7));
            Assert.NotNull(next.transform.Find("[LOCK]"));
            Assert.Empty(clicks);
        }

        /// <summary>
        /// Index 0 is open and index 9 is closed. Buying all levels does not open index 9, but a
        /// saved video unlock opens exactly that type and index and no neighbour or other type.
        /// </summary>
        [Fact]
        public void CheckRightsOpensOnlyForAVideoOrAPurchase()
        {
            var rights = IapManagerBase.instance;
            Assert.True(rights.CheckRights(ItemType.eUnicornBirthdayCakeDecoCandles, 0));
            Assert.False(rights.CheckRights(ItemType.eUnicornBirthdayCakeDecoCandles, 9));
            UnlockManager.instance.SaveUnlockAllLevel();
            Assert.False(rights.CheckRights(ItemType.eUnicornBirthdayCakeDecoCandles, 9));
            UnlockManager.instance.SaveUnlockVideo(ItemType.eUnicornBirthdayCakeDecoCandles, 9);
            Assert.True(rights.CheckRights(ItemType.eUnicornBirthdayCakeDecoCandles, 9));
            Assert.False(rights.CheckRights(ItemType.eUnicornBirthdayCakeDecoCandles, 10));
            Assert.False(rights.CheckRights(ItemType.eMirrorCakeDecoCandles, 9));
        }

        /// <summary>
        /// A purchase reported while the shop is open removes the lock at once. After the shop
        /// closes, the item passes its click on.
        /// </summary>
        [Fact]
        public void AFullVersionPurchaseLiftsTheLock()
        {
            var clicks = new List<GameObject>();
            var locked = LockedItem(ItemType.eRainbowShortcakeFoodJam, 7, clicks);
            Press(locked);
            Run(0.4f);
            Store.ReportPurchase(UnlockManager.full_version);
            Run(0.1f);
            Assert.Null(locked.transform.Find("[LOCK]"));
            Assert.True(IapManagerBase.instance.CheckRights(ItemType.eRainbowShortcakeFoodJam, 7));
            Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>().Close();
            Run(0.4f);
            Press(locked);
            Assert.Equal(new[] { locked.gameObject }, clicks);
        }

        /// <summary>
        /// A scroll item with the true flag opens the Full_Decora shop, which hides the all-level
        /// button. Its store button must destroy that popup and open the All shop, with all-level
        /// and all-content shown. The new shop is searched for under the whole Canvas.
        /// </summary>
        [Fact]
        public void TheStoreButtonReopensTheFullShop()
        {
            var item = Ui(Find("Canvas"), "0", 0, 3);
            item.AddComponent<Button>();
            var handle = item.AddComponent<ScrollRectItemClickHandle>();
            handle.popCanvas = Find("Canvas/ShopCanvas");
            handle.InitLock(ItemType.eMirrorCakeDecoMold, 5, true, LockType.eVideoLock);
            handle.Click();
            Run(0.4f);
            var deco = Find("Canvas/ShopCanvas").GetComponentInChildren<IapPopUp>();
            Assert.Equal(IapPopUp.IapShopType.Full_Decora, deco.shopType);
            Assert.False(deco.btnAllLevel.gameObject.activeSelf);

            Press(deco.transform.Find("btnStore"));
            Run(0.5f);
            Assert.True(deco == null);
            var full = Find("Canvas").GetComponentInChildren<IapPopUp>();
            Assert.Equal(IapPopUp.IapShopType.All, full.shopType);
            Assert.True(full.btnAllLevel.gameObject.activeSelf && full.btnAllContent.gameObject.activeSelf);
        }

        /// <summary>
        /// Rating sets rate_used to 1, sends one rate request, and the popup is gone 0.4 s later.
        /// </summary>
        [Fact]
        public void RateUsRecordsTheRatingAndAsksForTheStorePage()
        {
            Get<Home>("Home").OnClickRateus();
            Run(0.4f);
            var rate = Find("Canvas").GetComponentInChildren<RateUsPopUp>();
            Press(rate.btnRateus);
            Assert.Equal(1, PlayerPrefs.GetInt("rate_used"));
            Assert.Equal(1, Store.internalSDk.rateUsRequests);
            Run(0.4f);
            Assert.True(rate == null);
        }

        /// <summary>
        /// The level count is set to 3 first, so a reset to 0 on the No path shows up. Not now
        /// replaces the rate popup with the confirm popup. The 1.3 s wait lets the confirm popup
        /// finish opening, as ConfirmAnswersAfterClosingAndGoes shows with the container reaching
        /// full scale.
        /// </summary>
        ConfirmPopUpController WhyFromRateUs()
        {
            PlayerPrefs.SetInt("lv_complete_count", 3);
            Get<Home>("Home").OnClickRateus();
            Run(0.4f);
            var rate = Find("Canvas").GetComponentInChildren<RateUsPopUp>();
            Press(rate.btnNotNow);
            Run(0.4f);
            Assert.True(rate == null);
            var confirm = Find("Canvas").GetComponentInChildren<ConfirmPopUpController>();
            Assert.Equal("Your suggestion and comments will be taken into consideration for our next app.", confirm.txtInfo.text);
            Run(1.3f);
            return confirm;
        }

        /// <summary>
        /// Yes after Not now records the rating as the rate button would, and leaves the level
        /// count at 3.
        /// </summary>
        [Fact]
        public void WhyThenYesRecordsTheRating()
        {
            var confirm = WhyFromRateUs();
            Press(confirm.transform.Find("container/btnYes"));
            Run(1.4f);
            Assert.Equal(1, PlayerPrefs.GetInt("rate_used"));
            Assert.Equal(1, Store.internalSDk.rateUsRequests);
            Assert.Equal(3, PlayerPrefs.GetInt("lv_complete_count"));
        }

        /// <summary>
        /// No resets the level count to 0 and records no rating.
        /// </summary>
        [Fact]
        public void WhyThenNoResetsTheLevelCount()
        {
            var confirm = WhyFromRateUs();
            Press(confirm.transform.Find("container/btnNo"));
            Run(1.4f);
            Assert.Equal(0, PlayerPrefs.GetInt("lv_complete_count"));
            Assert.Equal(0, PlayerPrefs.GetInt("rate_used"));
            Assert.Equal(0, Store.internalSDk.rateUsRequests);
        }

        /// <summary>
        /// For each answer, a fresh confirm popup is checked. After 1 s the callback has not fired
        /// and the popup still exists; by 1.4 s the callback has received exactly that answer and
        /// the popup is destroyed.
        /// </summary>
        [Fact]
        public void ConfirmAnswersAfterClosingAndGoes()
        {
            foreach (bool yes in new[] { true, false })
            {
                var answers = new List<bool>();
                var confirm = BasePopUp.Show<ConfirmPopUpController>("Prefabs/ReteUsSecondPopUp");
                confirm.Show("Sure?", answers.Add);
                Assert.Equal("Sure?", confirm.txtInfo.text);
                Run(1.3f);
                Assert.Equal(Vector3.one, confirm.container.localScale);
                Press(confirm.transform.Find(yes ? "container/btnYes" : "container/btnNo"));
                Run(1f);
                Assert.Empty(answers);
                Assert.True(confirm != null);
                Run(0.4f);
                Assert.Equal(new[] { yes }, answers);
                Assert.True(confirm == null);
            }
        }
    }
}
