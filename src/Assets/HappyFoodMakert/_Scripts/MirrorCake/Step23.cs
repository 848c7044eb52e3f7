/*
 * Runs a drag-to-pour step: dragging the stick fades out the poured jam sprite while the
 * flower-jam layer on the cake fades in, then the step ends. Start builds each sprite URL and the
 * mask size from the current cake's mold and colour indices, then slides the stick in and enables
 * dragging. OnDragAction adds frame time to a five-second counter that drives both fades and the
 * finish. When the counter is full, the stick is retracted and the Next button leads to step 25.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using System;
using DG.Tweening;

using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace MirrorCake
{
    public class Step23 : StepBaseMirrorCake
    {

        /// <summary>
        /// Drag time builds up across separate drags, because nothing here sets it back to zero.
        /// </summary>
        float time = 0; //0<time<5
        const float maxTime = 5;

        public GameObject stick;
        public GameObject dough;

        public GameObject[] sugarInCake;

        /// <summary>
        /// Counts drag frames so that the dough's horizontal flip can be timed.
        /// </summary>
        int couter = 0;
        int xSign = 1;

        bool playingMusic;

        protected override void Start()
        {
            base.Start();

            // Example: with mold "2" and colour index 5, the path ends in "2/jam5_3.png".
            sugarInCake[0].GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_3.png";
            sugarInCake[1].GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/flower_jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + ".png";
            dough.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "/jam" + gameInstance.mixColor2Index[gameInstance.cakeCounter] + "_1.png";

            // The same material is used for both the flower jam's sprite renderer and its mask.
            Material mat = Resources.Load<Material>("image/cake3/22_23/" + gameInstance.mold[gameInstance.cakeCounter] + "/MoldMat");
            sugarInCake[1].GetComponent<SpriteRenderer>().material = mat;

            SpriteMask sugarMask = sugarInCake[1].GetComponent<SpriteMask>();
            Rect[] rects = new Rect[4] { new Rect(-2.38f, -1.57f, 4.76f, 3.14f), new Rect(-2.285f, -1.52f, 4.57f, 3.04f), new Rect(-2.085f, -1.39f, 4.17f, 2.78f), new Rect(-2.125f, -1.425f, 4.25f, 2.85f) };
            // The mold id is parsed as an integer and used, minus one, as the index into the
            // rects, so mold "3" picks the third size. Only mold values 1 to 4 fit the array.
            sugarMask.maskSize = rects[int.Parse(gameInstance.mold[gameInstance.cakeCounter]) - 1];
            sugarMask.maskMaterials[0] = mat;


            AddDragActions(stick);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Dragging is switched on only once the slide-in has finished. The finger hint then
            // bounces between the stick and a point one unit above it.
            stick.transform.DOMoveX(1.78f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(stick);
                FingerScript.doJumpFinger(finger.transform, stick.transform.position, stick.transform.position + new Vector3(0, 1, 0), 1.4f);
            });

        }

        protected override void Comeout()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {

        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            FingerScript.HideFinger(finger);

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"), 1f, true, false, true);
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
            time += Time.deltaTime;
            // jamTime is computed but is not used in this method.
            int jamTime =  (int)(time / (maxTime / 6));

            couter++;
            // Every 30 drag frames, xSign flips the dough between normal and mirrored scale, which
            // makes it wobble.
            if (couter % 30 == 0)
            {
                xSign = -xSign;
                dough.transform.localScale = new Vector3(xSign, 1, 1);
            }

            // A zero-duration fade sets alpha at once. Example: at time 2.5, the dough is at 0.5
            // alpha and the flower jam is at 0.5.
            dough.GetComponent<SpriteRenderer>().DOFade(1 - time / maxTime, 0);
            sugarInCake[1].GetComponent<SpriteRenderer>().DOFade(time / maxTime, 0);

            if (time >= maxTime)
            {
                // playingMusic makes the sound stop and the voice-over run only once, even if
                // OnDragAction is called again after time passes maxTime.
                if (!playingMusic)
                {
                    playingMusic = true;
                    AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
                }

                DisableDragAndCollider(drag.gameObject);
                StopTouchSugarParticles(drag.gameObject.transform);

                drag.gameObject.transform.localScale = Vector3.one;

                ExitScene(stick, StepBase.Direction.Right);
                ShowNextButton();


                PlayOKParticles(sugarInCake[0].transform, Vector3.zero);
            }
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            // Releasing the stick stops the particles and the pouring sound but keeps the time
            // already built up.
            StopTouchSugarParticles(drag.gameObject.transform);
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
        }


        protected override void OnNextButtonClick()
        {
            GoStep(25);
        }
    }
}
