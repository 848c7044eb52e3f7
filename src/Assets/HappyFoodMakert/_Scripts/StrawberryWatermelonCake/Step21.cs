/*
 * Runs the candle-lighting stage, which Step20 enables on its second Next press. The lighter
 * slides in and only becomes draggable once it arrives; while it is dragged its flame shows and a
 * fire loop plays. Each OnFire call lights the candle flame the lighter touched. When Step20
 * reports every candle lit, the sound stops, the lighter leaves and Next appears.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace StrawberryWatermelonCake {
	public class Step21 : StepBaseStrawberryWatermelonCake {

		public GameObject firegun;
		public GameObject fire;
		protected override void Start () {			
			base.Start();
			// Turns off DragAndScale globally, so candles placed in Step20 are no longer moved
			// during lighting.
			DragAndScale.usefull = false;

			//add drag action
			AddDragActions(firegun);
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			firegun.transform.DOMoveX(2, enterTime).OnComplete(()=>
			{
				EnableDragAndCollider(firegun);
			});
		}
		
		void Update () {		
		}

		protected override void OnPrevBeginDragAction(SpriteDrag drag){
		}

		protected override void OnBeginDragAction (SpriteDrag drag)
		{
			fire.SetActive(true);
			AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Fire loop"));
		}

		protected override void OnDragAction(SpriteDrag drag){			
		}

		protected override void OnEndDragAction (SpriteDrag drag)
		{
			fire.SetActive(false);
			AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
		}
		/// <summary>
		/// colliderTarget is the candle's "fire" child, whose capsule collider Step20 enabled. The
		/// fire parameter hides the field of the same name. Flames with particles play them; others
		/// get an endless scale loop and start their TextureSwitch if it has one.
		/// </summary>
		public void OnFire(GameObject fire){
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Lighter.mp3"));
			GameObject candlefire = fire.GetComponent<ColliderEvent>().colliderTarget.transform.gameObject;
			candlefire.GetComponent<SpriteRenderer>().enabled = true;
			var fireparticle2D = candlefire.transform.Find("FireParticle2D");
			if (fireparticle2D != null)
            {
				fireparticle2D.GetComponent<Particle2DSystem>().Play();
			} else
            {
				candlefire.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 1).SetLoops(-1);

				TextureSwitch script = candlefire.GetComponent<TextureSwitch>();
				if(script != null)
				{
					script.Play();
				}
			}

			// Lighting is checked after every hit, so the stage ends on the hit that lights the
			// last candle.
			if(GetComponent<Step20>().AllCandlesOnFire())
			{
				AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Fire loop"));
				DisableDragAndCollider(firegun);
				ExitScene(firegun, StepBase.Direction.Right);
				ShowNextButton();
			}
		}
	}
}
