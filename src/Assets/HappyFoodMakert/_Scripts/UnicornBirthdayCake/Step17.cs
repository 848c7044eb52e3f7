/*
 * Runs the lighting stage. A lighter slides in, and while it is dragged a flame child is shown and
 * a fire loop plays. OnFire receives an object whose ColliderEvent target is a candle flame,
 * reveals and animates that flame, then asks Step16 whether every candle is lit. Once they all
 * are, the lighter exits to the right and the next button appears.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
namespace UnicornBirthdayCake {
    public class Step17 : StepBaseUnicornBirthdayCake {


        public GameObject firegun = null;
        public GameObject fire;



        protected override void Start()
        {
            base.Start();
            // Clears the DragAndScale flag that Step16 set to true in its Start.
            DragAndScale.usefull = false;
            //拖动函数

            AddDragActions(firegun);

            //搬入点火设备
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

            // Slides the lighter to world x = 2 over enterTime, and only then enables dragging and
            // its collider.
            firegun.transform.DOMoveX(2, enterTime).OnComplete(() => {
                EnableDragAndCollider(firegun);
            });
        }
        void Update() {

        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag) {
        }

        protected override void OnBeginDragAction(SpriteDrag drag) {
            fire.SetActive(true);
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Fire loop"));
        }

        protected override void OnDragAction(SpriteDrag drag) {

        }

        protected override void OnEndDragAction(SpriteDrag drag) {
            fire.SetActive(false);
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
        }

        /// <summary>
        /// Flames with a FireParticle2D child play their particles. Other flames loop a scale tween
        /// towards 0.5 with no end and start a TextureSwitch if they have one.
        /// </summary>
        public void OnFire(GameObject fire) {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Lighter.mp3"));
            GameObject fireObj = fire.GetComponent<ColliderEvent>().colliderTarget.transform.gameObject;
            fireObj.GetComponent<SpriteRenderer>().enabled = true;
            Transform particle = fireObj.transform.Find("FireParticle2D");
            if (particle != null) {
                particle.GetComponent<Particle2DSystem>().Play();
            } else {
                fireObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 1).SetLoops(-1);
                TextureSwitch ts = fireObj.GetComponent<TextureSwitch>();
                if (ts != null) {
                    ts.Play();
                }
            }

            if (GetComponent<Step16>().AllCandlesOnFire()) {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
                DisableDragAndCollider(firegun);
                ExitScene(firegun, Direction.Right);
                ShowNextButton();
            }
        }
    }
}
