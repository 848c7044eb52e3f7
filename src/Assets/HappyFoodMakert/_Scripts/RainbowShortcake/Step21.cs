/*
 * Lets the player light the placed candles with a draggable fire gun, once Step20 enables this
 * step. The gun slides in and becomes draggable when the move ends. It shows its flame with a
 * looping sound only while dragged. OnFire lights each flame the gun reaches, and once Step20
 * reports every candle lit, the gun leaves and Next appears.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
	public class Step21 : StepBaseRainbowShortcake
    {
        public GameObject firegun;
        public GameObject fire;

        protected override void Start()
        {
            base.Start();
            // Clears the shared DragAndScale flag that Step20 set, while the gun gets its own drag
            // actions.
            DragAndScale.usefull = false;
            AddDragActions(firegun);


			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			// Dragging is enabled only after the slide to x = 2 finishes.
			firegun.transform.DOMoveX(2, enterTime).OnComplete(() =>
			{
                EnableDragAndCollider(firegun);
            });
        }

        private void Update()
        {
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {

        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            fire.SetActive(true);
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Fire loop"));
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            fire.SetActive(false);
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
        }

        /// <summary>
        /// Takes the touched flame from the ColliderEvent target. Particle flames play their
        /// system, while sprite flames get an endlessly repeating scale tween to 0.5 and start any
        /// TextureSwitch.
        /// </summary>
        public void OnFire(GameObject fire)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Lighter.mp3"));

            GameObject candlefire = fire.GetComponent<ColliderEvent>().colliderTarget.transform.gameObject;
            candlefire.GetComponent<SpriteRenderer>().enabled = true;
            Transform particle = candlefire.transform.Find("FireParticle2D");
            if (particle != null)
            {
                particle.GetComponent<Particle2DSystem>().Play();
            }
            else
            {
                candlefire.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 1).SetLoops(-1);

                TextureSwitch ts = candlefire.GetComponent<TextureSwitch>();
                if (ts != null)
                {
                    ts.Play();
                }
            }

            if (GetComponent<Step20>().AllCandlesOnFire())
            {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
                DisableDragAndCollider(firegun);
                ExitScene(firegun, StepBase.Direction.Right);
                ShowNextButton();
            }
        }



    }
}
