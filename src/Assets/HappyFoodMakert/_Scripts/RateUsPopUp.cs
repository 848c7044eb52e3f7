/*
 * Handles the rate-us popup's buttons, where clicks play a sound and then either record the rating
 * and open the SDK rating flow, or close and open a follow-up confirm popup. Close simply defers
 * to the base popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RateUsPopUp : BasePopUp
{
    public Image bg;
    public Image btnRateus;
    public Image btnNotNow;
    public Image btnClose;

    protected override void OnStart()
    {
        base.OnStart();
    }

    public void OnClickRateUs()
    {
        // Clicks are ignored while this component is disabled.
        if (base.enabled)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
            base.Close();
        }
    }

    public override void Close()
    {
        base.Close();
    }

    public void OnClickWhy()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"), 1, 0, true);
        // The listener is added before Close, so the follow-up popup is shown only once this
        // popup's close event fires.
        onCloseEvent.AddListener(() =>
            {
                ConfirmPopUpController p = BasePopUp.Show<ConfirmPopUpController>("Prefabs/ReteUsSecondPopUp");
                p.Show("Your suggestion and comments will be taken into consideration for our next app.",(obj)=>
                    {
                        // Declining resets the level-complete count instead of recording a rating.
                        if(obj)
                        {
                            UnlockManager.instance.SaveRateused();
                            PluginManager.Instance.internalSDk.rateUs();
                        }else
                            UnlockManager.instance.ResetLvCompleteCount();
                    });
            });
        base.Close();
    }
}
