// 可上锁的物品种类
public enum ItemType
{
    /// <summary>
    /// Members take implicit values from 0 in this order, so inserting one shifts every later
    /// value. ClickHandle puts the member name into its video-unlock key.
    /// </summary>
    eMirrorCakeDecoCandles,
    eMirrorCakeDecoMold,
    eMirrorCakeDecoSparklingCandles,
    eMirrorCakeFoodColor,
    eRainbowShortcakeDecoCandles,
    eRainbowShortcakeDecoCandy,
    eRainbowShortcakeDecoFruit,
    eRainbowShortcakeDecoSparklingCandles,
    eRainbowShortcakeDecoSprinkles,
    eRainbowShortcakeFoodColor,
    eRainbowShortcakeFoodFruit,
    eRainbowShortcakeFoodJam,
    eRainbowShortcakeFoodSprinkles,
    /// <summary>
    /// Its first four indices are free in IapManagerBase's table.
    /// </summary>
    eShop,
    eStrawberryWatermelonCakeDecoCandles,
    eStrawberryWatermelonCakeDecoFlower,
    eStrawberryWatermelonCakeDecoPlate,
    eStrawberryWatermelonCakeDecoSparklingCandles,
    eStrawberryWatermelonCakeDecoSprinkles,
    eStrawberryWatermelonCakeFoodSprinkles,
    eUnicornBirthdayCakeDecoCandles,
    eUnicornBirthdayCakeDecoSparklingCandles,
    eUnicornBirthdayCakeFoodSprinkles
}
