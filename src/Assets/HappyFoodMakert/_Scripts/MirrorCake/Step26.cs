/*
 * Runs the candle-lighting stage, which Step25 enables on the same object. It slides the lighter
 * in, and while the lighter is dragged it shows its flame and plays a fire loop. OnFire receives
 * the flame object whose ColliderEvent names the candle flame it touched, then lights that candle
 * either through particles or through a looping scale with a texture switch. After each lighting
 * it asks Step25 whether all candles are lit. If they are, the lighter leaves and the Next button
 * appears.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace MirrorCake
{
    public class Step26 : StepBaseMirrorCake
    {
        public GameObject firegun;
        public GameObject fire;

        protected override void Start()
        {
            base.Start();

            DragAndScale.usefull = false;

            AddDragActions(firegun);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // Dragging is switched on only once the lighter has slid in to x = 2.
            firegun.transform.DOMoveX(2, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(firegun);
            });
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
            // The flame is visible only while the lighter is being dragged.
            fire.SetActive(true);

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Fire loop"), 1f, true, false, true);
        }

        protected override void OnDragAction(SpriteDrag drag)
        {

        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            fire.SetActive(false);
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
        }

        public void OnFire(GameObject fire)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Lighter.mp3"));

            // colliderTarget is the candle's fire object that the flame touched, and its hidden
            // sprite is turned on.
            GameObject candlefire = fire.GetComponent<ColliderEvent>().colliderTarget.transform.gameObject;

            candlefire.GetComponent<SpriteRenderer>().enabled = true;
            Transform candePar = candlefire.transform.Find("FireParticle2D");
            if (candePar != null)
            {
                candePar.GetComponent<Particle2DSystem>().Play();
            }
            else
            {
                // Flames without particles pulse by scaling to 0.5 over one second, restarting
                // without end.
                candlefire.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 1).SetLoops(-1);
                TextureSwitch textSwitch = candlefire.GetComponent<TextureSwitch>();
                if (textSwitch != null)
                {
                    textSwitch.Play();
                }

            }

            // Relies on Step25 sitting on the same GameObject.
            if (GetComponent<Step25>().AllCandlesOnFire())
            {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
                DisableDragAndCollider(firegun);
                ExitScene(firegun, StepBase.Direction.Right);
                ShowNextButton();
            }

        }

    }

}
