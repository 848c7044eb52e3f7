/*
 * A shop popup that sells unlocks through PluginManager and also offers a rewarded-video unlock
 * for a single item. OnStart subscribes to PluginManager's purchase-success, restore, and request
 * start/end events. OnDestroy removes those listeners together with the video listeners. In the
 * editor, each button handler unlocks at once; on a device it starts a store purchase or a restore
 * instead. Success events come back by product id to the same unlock methods, which save state
 * through UnlockManager, broadcast Messenger events and rerun InitBtns to grey out owned items.
 * shopType decides which buttons show and whether an unlock also closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IapPopUp : BasePopUp
{
	/// <summary>
	/// Set in Awake, so it refers to whichever popup instance woke most recently.
	/// </summary>
	public static IapPopUp Instance;
	public enum IapShopType
	{
		All,
		Full_Level,
		Full_Decora
	}
	/// <summary>
	/// With All, owned items are greyed out. With the two single-item types, one button is hidden
	/// and any unlock closes the popup.
	/// </summary>
	public IapShopType shopType = IapShopType.All;

	public Button btnFullVersion = null;
	public Button btnAllLevel = null;
	public Button btnAllContent = null;
	public Button btnNoAds = null;
	public Button btnRestore = null;
	public Button btnVideo = null;

	public Image bg;
	public Image bottomImg;
	public Image centerImg;
	public Image topImg;
	public Image miniMainShop;
	public Image miniLvAndDecoa;
	public Image miniPartTitle;

	/// <summary>
	/// Both of these are set by SetVideoUnlockCallback. OnClickVideo does nothing while m_videoId
	/// is null or empty.
	/// </summary>
	string m_videoId;
	System.Action callBack;
	string m_Alert = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";
	/// <summary>
	/// Holds the audio volume saved before a rewarded ad mutes the game, so the ad handlers and the
	/// close paths can restore it.
	/// </summary>
	float m_Vol = 1f;
	void Awake()
	{
		Instance = this;
	}

	protected override void OnStart()
	{
		base.OnStart();
		AddIapListener();
		// Captured on start so OnUnlocked and OnClickStore restore a real value even when no ad
		// has muted the sound.
		m_Vol = AudioManager.Instance.volume;
        InitBtns();
    }

    /// <summary>
    /// Safe to call repeatedly; each unlock method calls it again to refresh the buttons. The
    /// full-version check runs for every shopType, but only the All layout greys out the other
    /// buttons.
    /// </summary>
    void InitBtns()
    {
        bool fullVersion = UnlockManager.instance.GetUnlockFullVersion();
        if (fullVersion)
        {
            btnFullVersion.enabled = false;
            btnFullVersion.GetComponent<Image>().color = Color.gray;
            // Stops any DOTween animation still running on the button's transform, so it no longer
            // animates once owned.
            btnFullVersion.transform.DOKill();
        }
        if (shopType == IapShopType.All)        //this type is for main version
        {
            if (fullVersion || UnlockManager.instance.GetUnlockAllLevel())
            {
                btnAllLevel.enabled = false;
                btnAllLevel.GetComponent<Image>().color = Color.gray;
            }
            if (fullVersion || UnlockManager.instance.GetUnlockAllContent())
            {
                btnAllContent.enabled = false;
                btnAllContent.GetComponent<Image>().color = Color.gray;
            }
            if (fullVersion || PluginManager.Instance.IsAdRemovedByIAP)
            {
                btnNoAds.enabled = false;
                btnNoAds.GetComponent<Image>().color = Color.gray;
            }
        }
        else if (shopType == IapShopType.Full_Decora)
        { //this type is display when you want to buy single item about decoration 
            btnAllLevel.gameObject.SetActive(false);
        }
        else if (shopType == IapShopType.Full_Level)
        {  //this type is for when you want to buy single item about level
            btnAllContent.gameObject.SetActive(false);
        }
    }

    /////////////////////////////////////////////////////////////////
    /// Button Entry
    /////////////////////////////////////////////////////////////////

    public void OnClickGetFullVersion()
    {//Unlock Full Version
        // `enabled` here is this popup component's flag, not the button's. A disabled popup
        // ignores clicks even if a button is still interactive.
        if (enabled)
        {
            // In the editor the store is skipped and the unlock is applied directly.
            if (Application.isEditor)
            {
                UnlockedFullVersion();
                return;
            }
            // The checks run in order: full version owned, then network. This means an owner of
            // the full version never reaches the purchase call.
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.full_version, SkuType.UnManaged);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }

    }
    public void OnClickGetAllContent()
    {//Unlock All Content
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockAllContent();
                return;
            }
            // Three checks in order: full version owned, then this item owned, then network.
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (UnlockManager.instance.GetUnlockAllContent())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.all_content, SkuType.UnManaged);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }
    public void OnClickGetAllLevel()
    {//Unlock All Level
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockAllLevel();
                return;
            }
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (UnlockManager.instance.GetUnlockAllLevel())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.all_level, SkuType.UnManaged);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }
    public void OnClickGetNoAds()
    {
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockNoAds();
                return;
            }
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (PluginManager.Instance.IsAdRemovedByIAP)
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.no_ads, SkuType.UnManaged);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }
    public void OnClickRestore()
    {
        if (enabled)
        {
            // A restore is refused once the full version is owned, since the restore success
            // handler stops at the full version anyway.
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }
            if (PluginManager.netAvailable)
            {
                PluginManager.Instance.RestoreAllPurchases();
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    /// <summary>
    /// Registers the item for the video button. The callback is run once, after the popup closes
    /// following a video unlock.
    /// </summary>
    public void SetVideoUnlockCallback(string id, System.Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;
    }
    public void OnClickVideo()
    {
        if (enabled && !string.IsNullOrEmpty(m_videoId))
        {
            if (Application.isEditor)
            {
                OnUnlocked();
                return;
            }
            if (PluginManager.netAvailable)
            {
                // Volume is muted and the remove listener attached only when this call returns
                // true. A false return leaves audio and listeners unchanged.
                if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(OnAdsRewardHandler))
                {
                    m_Vol = AudioManager.Instance.volume;
                    AudioManager.Instance.volume = 0;
                    PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
                }
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
            }
        }
    }
    /// <summary>
    /// Unlocks whatever the values of itemName, amount and isSkipped. It detaches the listeners
    /// first so a later ad event cannot unlock again.
    /// </summary>
    void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        RemoveAllVideoListeners();
        OnUnlocked();
        AudioManager.Instance.volume = m_Vol;
    }
    /// <summary>
    /// Handles an ad closing along the removal path. For rewarded ads only, it detaches and
    /// restores volume without unlocking.
    /// </summary>
    void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.AdTypeRewardedAds)
        {
            RemoveAllVideoListeners();
            AudioManager.Instance.volume = m_Vol;
        }
    }
    void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }
    /// <summary>
    /// The close listener destroys the popup and then runs the callback once, clearing it
    /// afterwards so it cannot fire a second time.
    /// </summary>
    void OnUnlocked()
    {
        AudioManager.Instance.volume = m_Vol;
        this.onCloseEvent.AddListener(()=>
            {
                Destroy(this.gameObject);
                if (this.callBack != null)
                {
                    this.callBack();
                }
                this.callBack = null;
            });
        Close();
    }

    /// <summary>
    /// Closes this popup, and after it is destroyed loads a fresh IapPopUp from the "IapPopUp"
    /// path. The new one takes its shopType from that asset.
    /// </summary>
    public void OnClickStore()
    {
        if (enabled)
        {
            AudioManager.Instance.volume = m_Vol;
            this.onCloseEvent.AddListener(() =>
            {
                Destroy(this.gameObject);
                Show<IapPopUp>("IapPopUp");
            });
            Close();
        }
    }
	
    /////////////////////////////////////////////////////////////////
	/// IAP Event Handle
    /////////////////////////////////////////////////////////////////
    void AddIapListener()
	{
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
	}

	void RemoveIapListener()
	{
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

	
	/// <summary>
	/// Routes a purchased id to its unlock method. Ids matching none of the four products are
	/// ignored.
	/// </summary>
	void OnPurchaseSuccess(string iapId)
	{
		if (iapId.Equals(UnlockManager.full_version))
        {
			UnlockedFullVersion();
		}
        else if (iapId.Equals(UnlockManager.all_content))
        {
			UnlockAllContent();
		}
        else if (iapId.Equals(UnlockManager.all_level))
        {
			UnlockAllLevel();
		}
        else if (iapId.Equals(UnlockManager.no_ads))
        {
			UnlockNoAds();
		}
	}

	void OnPurchaseFailed(string iapId)
	{
		
	}
	
	void OnPurchaseCancelled(string iapId)
	{
		
	}

	void OnRestoreFailed(string iapId)
	{
	
	}

	/// <summary>
	/// Restored ids are handled in order, and the full version ends the loop. For example, with
	/// [all_level, full_version, no_ads] the code unlocks all levels, then the full version, and
	/// never reaches no_ads.
	/// </summary>
	void OnRestoreQuerySuccess(string[] iapIds)
	{
		if (iapIds!=null && iapIds.Length > 0) 
		{
			for (int i = 0; i < iapIds.Length; i++) 
			{
				string iapId = iapIds [i];
				if (iapId.Equals (UnlockManager.full_version)) 
				{
					UnlockedFullVersion ();
					break;
				}
				else {
					if (iapId.Equals (UnlockManager.all_content)) 
					{
						UnlockAllContent ();
					}
					else if (iapId.Equals (UnlockManager.all_level)) 
					{
						UnlockAllLevel ();
					}
					else if (iapId.Equals (UnlockManager.no_ads)) 
					{
						UnlockNoAds ();
					}
				}
			}
		}
	}

	void OnProductRequestBegin()
    {
        // Blocks input while a store request is in progress. OnProductRequestEnd removes the block
        // layer, passing 0.5f.
        BlockLayer.Show("BlockLayer");
    }

	void OnProductRequestEnd()
	{
		BlockLayer.Remove (0.5f);
	}

	void OnProductsNotReady()
	{
		
	}

	/// <summary>
	/// State is saved and events are sent only the first time. The full version also sets ad
	/// removal and sends both the content and the level events. The buttons are refreshed every
	/// time.
	/// </summary>
	void UnlockedFullVersion()
	{
		if (!UnlockManager.instance.GetUnlockFullVersion ())
        {
			UnlockManager.instance.SaveUnlockFullVersion ();

            PluginManager.Instance.IsAdRemovedByIAP = true;
			
            Messenger.DispatchEvent ("event_unlock_content");
			Messenger.DispatchEvent ("event_unlock_level");
		}
		InitBtns ();
        if (shopType != IapShopType.All)
            Close();
	}
	
    /// <summary>
    /// Follows the same pattern as UnlockedFullVersion: save and broadcast only if not already
    /// owned, then refresh, and close unless shopType is All.
    /// </summary>
    void UnlockAllContent()
	{
        if(!UnlockManager.instance.GetUnlockAllContent ())
        {
            UnlockManager.instance.SaveUnlockAllContent ();

            Messenger.DispatchEvent ("event_unlock_content");
		}
		InitBtns ();
		if (shopType != IapShopType.All)
			Close ();
	}

	void UnlockAllLevel()
	{
        if (!UnlockManager.instance.GetUnlockAllLevel ())
        {
            UnlockManager.instance.SaveUnlockAllLevel ();
            Messenger.DispatchEvent ("event_unlock_level");
		}
		InitBtns ();
		if (shopType != IapShopType.All)
			Close ();
	}

    /// <summary>
    /// Only sets the ad-removal flag and refreshes the buttons. It sends no Messenger event and
    /// never closes the popup.
    /// </summary>
    void UnlockNoAds()
	{
		PluginManager.Instance.IsAdRemovedByIAP = true;
		InitBtns ();
	}

	/// <summary>
	/// Detaching here stops PluginManager's events from calling back into a popup that has been
	/// destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
        RemoveIapListener();
        RemoveAllVideoListeners();
    }
}
