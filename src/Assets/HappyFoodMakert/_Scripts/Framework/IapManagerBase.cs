/*
 * Decides whether an item may be used. The first indices of each type are free. Any other index
 * needs the full version, the unlock-all-content right, or a video unlock saved for that type and
 * index, as read from UnlockManager. CheckADRights separately decides whether ads are removed.
 */
using System.Collections.Generic;

// 物品使用权：免费的、购买解锁的（完整版、全部内容）、看视频解锁的
public class IapManagerBase
{
    private static IapManagerBase m_Instance;

    // 每种物品前几个免费（序号是调用处传入的 idx），其余要解锁
    private static readonly Dictionary<ItemType, int> freeCount = new Dictionary<ItemType, int>
    {
        { ItemType.eShop, 4 },
        { ItemType.eMirrorCakeDecoCandles, 5 },
        { ItemType.eMirrorCakeDecoMold, 2 },
        { ItemType.eMirrorCakeDecoSparklingCandles, 3 },
        { ItemType.eMirrorCakeFoodColor, 4 },
        { ItemType.eRainbowShortcakeDecoCandles, 5 },
        { ItemType.eRainbowShortcakeDecoCandy, 3 },
        { ItemType.eRainbowShortcakeDecoFruit, 3 },
        { ItemType.eRainbowShortcakeDecoSparklingCandles, 3 },
        { ItemType.eRainbowShortcakeDecoSprinkles, 3 },
        { ItemType.eRainbowShortcakeFoodColor, 4 },
        { ItemType.eRainbowShortcakeFoodFruit, 3 },
        { ItemType.eRainbowShortcakeFoodJam, 4 },
        { ItemType.eRainbowShortcakeFoodSprinkles, 5 },
        { ItemType.eStrawberryWatermelonCakeDecoCandles, 5 },
        { ItemType.eStrawberryWatermelonCakeDecoFlower, 3 },
        { ItemType.eStrawberryWatermelonCakeDecoPlate, 3 },
        { ItemType.eStrawberryWatermelonCakeDecoSparklingCandles, 3 },
        { ItemType.eStrawberryWatermelonCakeDecoSprinkles, 5 },
        { ItemType.eStrawberryWatermelonCakeFoodSprinkles, 5 },
        { ItemType.eUnicornBirthdayCakeDecoCandles, 5 },
        { ItemType.eUnicornBirthdayCakeDecoSparklingCandles, 3 },
        { ItemType.eUnicornBirthdayCakeFoodSprinkles, 5 },
    };

    public static IapManagerBase instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new IapManagerBase();
            }
            return m_Instance;
        }
    }

    public bool CheckRights(ItemType type, int idx)
    {
        int free;
        if (freeCount.TryGetValue(type, out free) && idx < free)
        {
            return true;
        }
        UnlockManager unlock = UnlockManager.instance;
        // Checked in order and stops at the first right found.
        return unlock.GetUnlockFullVersion() || unlock.GetUnlockAllContent() || unlock.GetUnlockVideo(type, idx);
    }

    // 去广告：完整版或买了去广告
    public bool CheckADRights()
    {
        // Ads are also counted as removed when the full version is unlocked.
        return UnlockManager.instance.GetUnlockFullVersion() || PluginManager.Instance.IsAdRemovedByIAP;
    }
}
