/*
 * Runs a stirring step for the current cake's colour. The bowl's two colour layers get mix image
 * paths chosen by gameInstance.mixColorIndex[gameInstance.cakeCounter], and the spoon slides in
 * and becomes draggable. OnManualSpoonBegin and OnManualSpoonEnd start and stop a repeating mix
 * tick every deltaTime seconds, together with the mixing sound. Each tick adds to the shared time
 * total, jiggles the bowl art by mirroring it, and moves the mixture through four images and four
 * progress stars at 4, 8, 12 and 16 seconds of stirring. At the last stage the spoon leaves, the
 * tick is cancelled and the next button leads to step 21.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step20 : StepBaseMirrorCake
    {
        public GameObject bowl;
        public GameObject spoon2;
        public GameObject mixtureInBowl;

        /// <summary>
        /// Target of the finger hint: 0.7 right of and 1.75 above the bowl.
        /// </summary>
        Vector3 spoonToPos;

        /// <summary>
        /// Total stirring seconds. Nothing here resets it, so separate stirring sessions add up
        /// towards the 16 s needed.
        /// </summary>
        float time = 0;
        /// <summary>
        /// Interval of the repeating mix call, and the amount each tick adds to time.
        /// </summary>
        private float deltaTime = 0.1f;

        /// <summary>
        /// Next stage (1 to 4) that mix may fire. Each stage advances it so its effects run once; 5
        /// means stirring is finished.
        /// </summary>
        int nextStep = 1;
        /// <summary>
        /// Horizontal scale sign. It flips on every tick but is applied only on every third tick.
        /// </summary>
        int xSign = 1;
        /// <summary>
        /// Sets the colour layer images, computes the hint target, locks the screen and slides the
        /// spoon to local x 2. Drag and the finger hint begin only when that slide completes.
        /// </summary>
        protected override void Start()
        {            
            base.Start();
            bowl.transform.Find("ColorInLittleBowl").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_1.png";
            bowl.transform.Find("ColorInLittleBowl2").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_1.png";
            spoonToPos = new Vector3(bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1 + 0.75f, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3", true), 1, 0, true);
            UIManager.instance.LockScreen(2);
            spoon2.transform.DOLocalMoveX(2f, enterTime).OnComplete(()=> {
                FingerScript.doJumpFinger(finger.transform, spoon2.transform.position, spoonToPos, 1.4f);
                EnableDragAndCollider(spoon2);
            });

            spoon2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            spoon2.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
            spoon2.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        void Update()
        {

        }

        /// <summary>
        /// Starts stirring: swaps the spoon image to stick0.png, loops the mixing sound and calls
        /// mix at once and then every 0.1 s. Each call schedules its own repeating mix, so it is
        /// meant to pair with OnManualSpoonEnd, whose CancelInvoke removes all of them.
        /// </summary>
        public void OnManualSpoonBegin()
        {            
            Debug.Log("OnManualSpoonBegin");
            spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "stick0.png";
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3", true), 1, true, false, true);
            InvokeRepeating("mix", 0, deltaTime);
        }
        /// <summary>
        /// Pauses stirring: restores stick1.png, stops the loop sound and cancels pending mix
        /// calls. time is kept, so the next begin picks up the progress where it stopped.
        /// </summary>
        public void OnManualSpoonEnd()
        {            
            Debug.Log("OnManualSpoonEnd");
            spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "stick1.png";
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3", true));
            CancelInvoke("mix");
        }

        /// <summary>
        /// Any drag start hides the hint and shows the Progress star panel; the name cases add
        /// nothing.
        /// </summary>
        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            transform.Find("Progress").gameObject.SetActive(true);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    
                    break;
                case "Spoon2":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// While the spoon moves this only keeps the finger hint hidden; no name case has its own
        /// behaviour.
        /// </summary>
        protected override void OnDragAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":

                    break;
                case "Spoon2":
                    break;
                default:
                    break;
            }
        }

        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":

                    break;
                case "Spoon2":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// One stirring tick. The tick count is time / deltaTime truncated, and when it is a
        /// multiple of 3 the mixture and every bowl child with a SpriteRenderer take x scale xSign.
        /// Because xSign flips on every tick, tick 3 applies -1 and tick 6 applies +1, so the art
        /// mirrors back and forth every 0.3 s.
        /// </summary>
        private void mix()
        {
            xSign = -xSign;
            time += deltaTime;
            Debug.Log("mix time: " + time);

            if ((int)(time/deltaTime) % 3 == 0)
            {
                mixtureInBowl.transform.localScale = new Vector3(xSign, 1, 1);
                for (int i = 0; i < bowl.transform.childCount; i++)
                {
                    GameObject child = bowl.transform.GetChild(i).gameObject;
                    if (child.GetComponent<SpriteRenderer>() != null)
                    {
                        child.transform.localScale = new Vector3(xSign, 1, 1);
                    }
                }
            }

           
            // The stage is the number of whole 4 s spans stirred; for example, time 8.3 gives
            // (int)(8.3 / 4) = 2. Every tick in a 4 s window lands in the same case, so the
            // nextStep check makes each stage fire only once.
            switch ((int)(time/4))
            {
                case 1:
                    if (nextStep == 1)
                    {
                        nextStep = 2;
                        for (int i = 0; i < bowl.transform.childCount; i++)
                        {
                            GameObject child = bowl.transform.GetChild(i).gameObject;
                            if(child.GetComponent<SpriteRenderer>() != null)
                            {
                                child.GetComponent<SpriteRenderer>().enabled = false;
                            }
                        }
                        mixtureInBowl.SetActive(true);
                        // The mixture's renderer is turned on after the loop that hides the bowl
                        // child sprites, so the mixture stays visible whether or not it is one of
                        // those children.
                        mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_2.png";
                        transform.Find("Progress/Star1").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3", true), 1 , 0, true);                        
                    }
                    break;
                case 2:
                    if (nextStep == 2)
                    {
                        nextStep = 3;
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_3.png";
                        transform.Find("Progress/Star2").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3", true), 1, 0, true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its even.mp3", true), 1, 0, true);
                    }
                    break;
                case 3:
                    if (nextStep == 3)
                    {
                        nextStep = 4;
                        // Stage 3 keeps the _3 image; only the star and the sound mark it.
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_3.png";
                        transform.Find("Progress/Star3").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3", true), 1, 0, true);
                    }
                    break;
                case 4:
                    // Final stage: shows the next button, hides the progress panel after 0.1 s,
                    // removes the spoon, stops the sound and the repeating tick, and sets nextStep
                    // to 5 so that no case matches again.
                    if (nextStep == 4)
                    {                   
                        mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "cup_mix/mix" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_4.png";
                        transform.Find("Progress/Star4").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3", true), 1, 0, true);
                        
                        ShowNextButton();

                        ScheduleManager.Schedule(() =>
                        {
                            transform.Find("Progress").gameObject.SetActive(false);
                        }, 0.1f, false, 1);

                        DisableDragAndCollider(spoon2);
                        ExitScene(spoon2, Direction.Right);

                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3", true), 1, 0, true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3", true), 1, 0, true);
                        AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3", true));
                        CancelInvoke("mix");
                        nextStep = 5;
                    }
                    break;
                default:
                    break;
            }
            
        }

        protected override void OnNextButtonClick()
        {
            GoStep(21, true, true);
        }

        /// <summary>
        /// Automatic stirring: enables EllipseLinearAction on the spoon for 17 s, then turns it
        /// off, stops the sound, sets the spoon image to a fixed path and moves the spoon 8 units
        /// right over 1 s. It calls mix only once, so on its own it adds a single 0.1 s tick to
        /// time.
        /// </summary>
        private void spooning2()
        {
            spoon2.GetComponent<EllipseLinearAction>().enabled = true;
            Sequence s = DOTween.Sequence();
            s.AppendInterval(17);
            s.AppendCallback(() => {
                spoon2.GetComponent<EllipseLinearAction>().enabled = false;
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3", true));
                spoon2.GetComponent<DynamicAsset>().url = "pie/1-4/blende2.png";
                spoon2.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), 1);
            });
            mix();
        }
    }
}
