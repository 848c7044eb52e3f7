/*
 * Asks whether to add another cake layer. Start plays the two question voice-overs, passing 2.8f
 * for the second where the first passes 0f. Each button advances cakeCounter, stops both clips and
 * leaves: OnMakeBtn goes to step 2 to build a new layer, and OnSkipBtn goes to step 20.
 */
using DG.Tweening;
using UnityEngine;

namespace RainbowShortcake
{
    public class Step19 : StepBaseRainbowShortcake
    {


        public Step19():base()
        {

        }



        void Start()
        {
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Do you want to make one more layer.mp3"), 1, 0f);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("or press the skip button.mp3"), 1, 2.8f);

		}

		
        void Update()
        {

        }



    
	
        
        public void OnMakeBtn()
        {
            // Both buttons increment the counter before leaving, as step 18 does when it goes
            // straight to step 20.
            gameInstance.cakeCounter++;
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"), 1, 0f);
            GoStep(2, true, false);
			
			AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Do you want to make one more layer.mp3"));
            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetVoiceOverPath("or press the skip button.mp3"));
		}
		
		public void OnSkipBtn()
        {
		gameInstance.cakeCounter++;
		
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"), 1, 0f);
		GoStep(20, false, false);

            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Do you want to make one more layer.mp3"));
            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetVoiceOverPath("or press the skip button.mp3"));
        }

    }
}
