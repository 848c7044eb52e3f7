using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

namespace RainbowShortcake
{
    public class Step8 : StepBaseRainbowShortcake
    {
        public GameObject box;
        public GameObject sugarInPot;
        public GameObject pourFlour;


        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Slowly pour the cake mixture into the mold.mp3"));
            // Both URLs come from the same color-index string. The icon uses the shared
            // bowl_coloring_mix folder with a "_3" suffix, and the pot uses this step's mod
            // folder.
            box.transform.Find("Icon").GetComponent<DynamicAsset>().url = gameInstance.modulePath + "4_5/bowl_coloring_mix/" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + "_3.png";
            sugarInPot.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mod/mod_batter" + gameInstance.mixColorIndex[gameInstance.cakeCounter] + ".png";
            box.transform.DOLocalMoveX(2, enterTime).OnComplete(()=>{
                this.EnableTouchAndCollider(box);
            });

        }
        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("OnClickSingle: " + go.name);
            switch (go.name)
            {
				case ("box"):
                    FingerScript.HideFinger(finger);
                    DisableTouchAndCollider(go);
                    SugarBoxAction(go);
                    // The sequence has already started when the lock is applied. It is released in
                    // the sequence's final callback.
                    UIManager.instance.LockScreen();
                    break;
				default:
					break;
            }
        }
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
        }

        void SugarBoxAction(GameObject go)
        {
            // Twelve tints, one per color index, in RGB with each channel divided by 255. Alpha
            // defaults to 1.
            Color[] flourColor = new[] {
				new Color(200/255f, 222/255f, 100/255f),
				new Color(230/255f, 200/255f, 90/255f),
				new Color(220/255f, 146/255f, 72/255f),
				new Color(220/255f, 100/255f, 79/255f),
				new Color(220/255f, 100/255f, 101/255f),
				new Color(220/255f, 100/255f, 150/255f),
				new Color(220/255f, 100/255f, 200/255f),
				new Color(200/255f, 100/255f, 220/255f),
				new Color(130/255f, 100/255f, 219/255f),
                new Color(175/255f, 236/255f, 1),
                new Color(187/255f, 1, 232/255f),
                new Color(187/255f, 1, 187/255f),
            };
            // The index string is 1-based: "1" maps to entry 0 and "12" to entry 11. It must parse
            // to a value from 1 to 12 to land inside the table.
            int i = int.Parse(gameInstance.mixColorIndex[gameInstance.cakeCounter]) - 1;
            // Alpha is zeroed immediately, so the pot shows no batter until the 2-second fade that
            // starts when the tilt completes.
            sugarInPot.GetComponent<SpriteRenderer>().DOFade(0,0);
            var s = DOTween.Sequence();
            // Timeline: from 0 to 0.5 s the box tilts to 45°, then particles and fade start. The
            // pour lasts until 2.5 s, when emission stops. The box holds until 3.0 s, rotates back
            // by 3.5 s, and the final callback runs.
            s.Append(go.transform.DORotate(new Vector3(0, 0, 45), 0.5f).OnComplete(()=>{
                pourFlour.GetComponent<Particle2DSystem>().configValues.startColor = flourColor[i];
                pourFlour.GetComponent<Particle2DSystem>().configValues.endColor = flourColor[i];
                pourFlour.GetComponent<Particle2DSystem>().Play();
                sugarInPot.GetComponent<SpriteRenderer>().DOFade(1, 2);
                sugarInPot.GetComponent<SpriteRenderer>().enabled = true;
            }));
            s.AppendInterval(2);
            s.AppendCallback(()=>{
                pourFlour.GetComponent<Particle2DSystem>().Stop(false);
            });
            s.AppendInterval(0.5f);

            s.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            s.AppendCallback(()=>{
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"));
                // The rotation is snapped exactly to identity before the box exits to the right.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);

                ShowNextButton();
                UIManager.instance.UnlockScreen();
            });
            
        }

        protected override void OnNextButtonClick()
        {
            GoStep(9, true, true);
        }
    }
}
