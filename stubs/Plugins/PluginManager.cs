// Store, ads and device stand-in (not the SDK): billing, reward ads, the rate-us page, the alert dialog and
// the runtime permission. It answers unpaid: a purchase request begins and ends without a purchase, a restore
// finds none, no reward ad is ever ready. What the game asks for is recorded for the host to see; only the
// host's own calls can report a purchase (ReportPurchase) or have a reward ad watched (WatchNextRewardAd).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum SkuType { UnManaged }

public enum AdType { AdTypeRewardedAds }

public class PluginManager : MonoBehaviour
{
    static PluginManager m_Instance;

    public static PluginManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("PluginManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<PluginManager>();
            }
            return m_Instance;
        }
    }

    public static bool netAvailable = true;

    public InternalSDK internalSDk = new InternalSDK();
    public Permission permissiom = new Permission();

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;
    public Action<bool, string> OnPermissionAction;

    /// <summary>Product ids asked for with PurchaseById, in order.</summary>
    public readonly List<string> purchaseRequests = new List<string>();
    public int restoreRequests;
    public int rewardAdRequests;

    // the SDK keeps it on the device
    public bool IsAdRemovedByIAP
    {
        get { return PlayerPrefs.GetInt("sdk_ad_removed_by_iap") == 1; }
        set { PlayerPrefs.SetInt("sdk_ad_removed_by_iap", value ? 1 : 0); }
    }

    public void PurchaseById(string productId, SkuType type)
    {
        purchaseRequests.Add(productId);
        if (OnStartIapEvent != null) OnStartIapEvent();
        if (OnEndIapEvent != null) OnEndIapEvent();
    }

    public void RestoreAllPurchases()
    {
        restoreRequests++;
        if (OnRestoreQuerySuccessEvent != null) OnRestoreQuerySuccessEvent(new string[0]);
    }

    bool m_RewardAdWatched;
    Action<string, int, bool> m_OnReward;

    // no reward ad is ever ready, unless the host had the next one watched: it plays and its reward comes next frame
    public bool ShowRewardAdOrShowCrossIfRewardNotReady(Action<string, int, bool> onReward)
    {
        rewardAdRequests++;
        if (!m_RewardAdWatched) return false;
        m_RewardAdWatched = false;
        m_OnReward = onReward;
        return true;
    }

    void Update()
    {
        if (m_OnReward == null) return;
        Action<string, int, bool> onReward = m_OnReward;
        m_OnReward = null;
        onReward("reward", 1, false);
    }

    /// <summary>For the host only (a test): the store reports a purchase of the product.</summary>
    public void ReportPurchase(string productId)
    {
        if (OnPurchaseSuccessEvent != null) OnPurchaseSuccessEvent(productId);
    }

    /// <summary>For the host only (a test): the next reward ad asked for is ready and watched to the end.</summary>
    public void WatchNextRewardAd()
    {
        m_RewardAdWatched = true;
    }

    public class InternalSDK
    {
        /// <summary>Messages shown in the device's alert dialog, in order.</summary>
        public readonly List<string> alerts = new List<string>();
        /// <summary>How often the store's rating page was asked for.</summary>
        public int rateUsRequests;

        public void popAlertDialog(string message) { alerts.Add(message); }
        public void rateUs() { rateUsRequests++; }
    }

    // the device grants every permission
    public class Permission
    {
        public void requestRuntimePermissions(int requestCode, long permissions)
        {
            if (Instance.OnPermissionAction != null) Instance.OnPermissionAction(true, requestCode.ToString());
        }
    }
}
