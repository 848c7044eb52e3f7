/*
 * Lazily created singleton that reads and writes unlock flags as PlayerPrefs integers, where 1
 * means unlocked. Full version, all levels and all content each have a fixed key. Video unlocks
 * use one key per item type and index.
 */
using UnityEngine;

// 已购买/已解锁的内容，保存在 PlayerPrefs
public class UnlockManager
{
    private static UnlockManager m_Instance;

    // 商品 id
    public const string full_version = "full_version";
    public const string all_content = "all_content";
    public const string all_level = "all_level";
    public const string no_ads = "no_ads";

    private const string KEY_FULL_VERSION = "unlock_full_version";
    private const string KEY_ALL_LEVEL = "unlock_all_level";
    private const string KEY_ALL_CONTENT = "unlock_all_content";
    /// <summary>
    /// Prefix; the item type's enum name and the index follow, joined by an underscore.
    /// </summary>
    private const string KEY_VIDEO = "unlock_video_";
    private const string KEY_RATE_USED = "rate_used";
    private const string KEY_LV_COMPLETE_COUNT = "lv_complete_count";

    public static UnlockManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new UnlockManager();
            }
            return m_Instance;
        }
    }

    public bool GetUnlockFullVersion()
    {
        // GetInt returns 0 for an unset key, so a fresh install reads as locked.
        return PlayerPrefs.GetInt(KEY_FULL_VERSION) == 1;
    }

    public bool GetUnlockAllLevel()
    {
        return PlayerPrefs.GetInt(KEY_ALL_LEVEL) == 1;
    }

    public bool GetUnlockAllContent()
    {
        return PlayerPrefs.GetInt(KEY_ALL_CONTENT) == 1;
    }

    public void SaveUnlockFullVersion()
    {
        // SetInt changes PlayerPrefs in memory; the value reaches disk on PlayerPrefs.Save or a
        // normal application quit.
        PlayerPrefs.SetInt(KEY_FULL_VERSION, 1);
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(KEY_ALL_LEVEL, 1);
    }

    public void SaveUnlockAllContent()
    {
        PlayerPrefs.SetInt(KEY_ALL_CONTENT, 1);
    }

    // 看视频解锁的单个物品
    public bool GetUnlockVideo(ItemType type, int idx)
    {
        // Uses the same key format as SaveUnlockVideo, so the two must change together.
        return PlayerPrefs.GetInt(KEY_VIDEO + type + "_" + idx) == 1;
    }

    public void SaveUnlockVideo(ItemType type, int idx)
    {
        PlayerPrefs.SetInt(KEY_VIDEO + type + "_" + idx, 1);
    }

    public void SaveRateused()
    {
        PlayerPrefs.SetInt(KEY_RATE_USED, 1);
    }

    public void ResetLvCompleteCount()
    {
        // Sets the count to 0 rather than deleting the key.
        PlayerPrefs.SetInt(KEY_LV_COMPLETE_COUNT, 0);
    }
}
