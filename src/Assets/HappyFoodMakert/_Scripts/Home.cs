/*
 * Home screen controller. On start it routes returning players into the home module and resets
 * audio to the menu music and voice-over. Its button handlers open the store, the rating popup or
 * the privacy page, or leave for the Map scene, and Escape opens the exit box.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
    public ExitBox exitBox;
    public GameObject btnPlay;
    public loading Loading;

    string iosPrivacyUrl = "https://www.studio.example/privacy/";
    string androidPrivacyUrl = "https://www.studio.example/privacy/";

    void Start()
    {
        Unity.Logout.Log("Home.Start");
        // A missing key reads as 0, so only the first launch skips EnterModule and sets the flag
        // for later starts.
        int first = PlayerPrefs.GetInt("not_first_enter");
        if (first == 1)
        {
            ModuleManager.Instance.EnterModule("food1.0_home", false);
        }
        else
        {
            PlayerPrefs.SetInt("not_first_enter", 1);
        }
        // Stops whatever was playing before the menu music starts.
        AudioManager.Instance.StopAll(false);
        AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Birthday.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Birthday Cake Design Party.mp3"));

        if (!IapManagerBase.instance.CheckADRights())
        {
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        { 
            exitBox.Show();
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks PlayAction; preScene records that Map
    /// was entered from Home.
    /// </summary>
    void GoToMapScene()
    {
        Loading.gameObject.SetActive(true);
        UIManager.instance.preScene = "Home";
        Loading.GoToScene("Map");
    }

    public void PlayAction()
    {
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
        // The 1.2 s delay gives the button particles and sounds time to play before the loading
        // screen appears.
        Invoke("GoToMapScene", 1.2f);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetUISoundPath("start.mp3"));
    }

    public void OnClickStore()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
        // The store UI is parented under Canvas/ShopCanvas, which must exist in the scene.
        var mainShopParent = GameObject.Find("Canvas/ShopCanvas").transform;
        UIManager.ShowMainStoreUI(mainShopParent);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp>("Prefabs/RateUsPopUp");
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
    }

    public void OnClickPrivacy()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
        // The privacy page comes from androidPrivacyUrl on every platform.
        Application.OpenURL(androidPrivacyUrl);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
    }
}
