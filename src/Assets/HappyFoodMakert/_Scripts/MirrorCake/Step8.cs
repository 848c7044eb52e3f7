/*
 * Runs a single-tap scene step. On start it points the bowl, its front layer and the two batter
 * sprites at images chosen by the current cake's mold, then slides the sugar box in and makes it
 * tappable. Tapping the box locks the screen and plays one timed sequence: the box tips, particles
 * pour, the batter sprite fades in, and the box rights itself and leaves. Only at the end of that
 * sequence is the screen unlocked and the next button shown, which leads to step 9.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step8 : StepBaseMirrorCake
    {
        public GameObject box; //糖粉的盒子
        public GameObject sugarInPot; //搅拌盆里的小人
        public GameObject pourFlour; //加面粉
        public GameObject bowl; //桶
        public GameObject butterInBowl; //桶里的固定小人

        protected override void Start()
        {
            base.Start();
            // Image paths are modulePath + stepPath + the mold name at index cakeCounter + a
            // suffix, so cakeCounter must be a valid index into mold; the bowl uses the _down
            // image for its back layer and its Front child uses _up.
            bowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_down.png";
            bowl.transform.Find("Front").GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "_up.png";
            butterInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter.png";
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // sugarInPot starts on batter_0; SugarBoxAction zeroes its alpha before its renderer
            // is switched on.
            sugarInPot.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + gameInstance.mold[gameInstance.cakeCounter] + "batter_0.png";

            //进入场景后，使用box开启主角
            box.transform.DOLocalMoveX(2, enterTime).OnComplete(() => { EnableTouchAndCollider(box); });
        }

        // Update is called once per frame
        private void Update()
        {
        }

        // 点击事件
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("OnClickSingle: " + go.name);
            // Only an object named exactly "box" is handled; any other name falls through and does
            // nothing.
            switch (go.name)
            {
                case "box":
                    FingerScript.HideFinger(finger);
                    // Disabling touch first keeps a second tap from starting the sequence again
                    // while it runs; the screen stays locked until the last callback of
                    // SugarBoxAction unlocks it.
                    DisableTouchAndCollider(go);
                    SugarBoxAction(go);
                    UIManager.instance.LockScreen();
                    break;
            }
        }

        // 拖曳事件开始
        protected override void OnBeginDragAction(SpriteDrag drag)
        {
        }

        // 拖曳事件结束
        protected override void OnEndDragAction(SpriteDrag drag)
        {
        }

        /// <summary>
        /// 糖粉盒子的动画
        /// </summary>
        /// <param name="go">糖粉盒子</param>
        private void SugarBoxAction(GameObject go)
        {
            var flourColors = new[]
            {
                new Color(253 / 255f, 222 / 255f, 54 / 255f)
                , new Color(1, 172 / 255f, 43 / 255f)
                , new Color(230 / 255f, 106 / 255f, 72 / 255f)
                , new Color(1, 53 / 255f, 79 / 255f)
                , new Color(1, 49 / 255f, 201 / 255f)
                , new Color(63 / 255f, 1, 104 / 255f)
                , new Color(74 / 255f, 68 / 255f, 1)
                , new Color(62 / 255f, 227 / 255f, 1)
                , new Color(51 / 255f, 1, 219 / 255f)
                , new Color(63 / 255f, 1, 104 / 255f)
            };
            int colorIndex = int.Parse(gameInstance.mixColorIndex[gameInstance.cakeCounter]);
            // A zero-length fade makes the batter sprite fully transparent, so enabling its
            // renderer during the pour shows nothing until the 2-second fade-in starts.
            sugarInPot.GetComponent<SpriteRenderer>().DOFade(0, 0);
            var seq = DOTween.Sequence();
            // Timeline: 0–0.5 s tilt to 45° and start the pour; 0.5–1 s wait; at 1 s start the 2 s
            // fades; 1–3 s wait; at 3 s hide the icon and stop the pour; 3–3.5 s wait; 3.5–4 s
            // tilt back; at about 4 s finish.
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 45), 0.5f).OnComplete(() =>
            {
                // The start and end colors are set to the same fixed tone each time, so the poured
                // stream keeps one color over its life.
                pourFlour.GetComponent<Particle2DSystem>().configValues.startColor =
                    new Color(240f / 255, 210f / 255, 130f / 255);
                pourFlour.GetComponent<Particle2DSystem>().configValues.endColor =
                    new Color(240f / 255, 210f / 255, 130f / 255);
                pourFlour.GetComponent<Particle2DSystem>().Play();
                sugarInPot.GetComponent<SpriteRenderer>().enabled = true;
            }));
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                // These fades are started from a callback and are not part of the sequence; the
                // 2-second interval that follows is what keeps the next callback from running
                // before they end.
                sugarInPot.GetComponent<SpriteRenderer>().DOFade(1, 2);
                box.transform.Find("Icon").GetComponent<SpriteRenderer>().DOFade(0.5f, 2);
            });
            seq.AppendInterval(2);
            seq.AppendCallback(() =>
            {
                // The icon has only faded to half alpha at this point and is switched off
                // outright.
                box.transform.Find("Icon").gameObject.SetActive(false);
                pourFlour.GetComponent<Particle2DSystem>().Stop();
            });
            seq.AppendInterval(0.5f);
            seq.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
                // The rotation is set directly after the tween so the box leaves at exactly zero
                // rotation.
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                ShowNextButton();
                // Pairs with the LockScreen call in OnClickSingle.
                UIManager.instance.UnlockScreen();
            });
        }

        protected override void OnNextButtonClick()
        {
			GoStep(9);
        }
    }
}
