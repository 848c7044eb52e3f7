/*
 * Pours from a box into a row of pots, one pot for each tap. The counter field selects the current
 * pot. Each tap runs a timed tween sequence that tilts the box, plays the pour particles and fades
 * the pot's content in. Afterwards the box either moves over the next pot or, after the second
 * pour, leaves and shows Next. The screen stays locked from the tap until the sequence's last
 * callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace MirrorCake
{
    public class Step18 : StepBaseMirrorCake
    {
        public GameObject box;
        public GameObject[] sugarInPots;
        public GameObject pourFlour;

        /// <summary>
        /// Index of the pot being filled; it advances only in the final callback of each pour.
        /// </summary>
        int counter;

        protected override void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), loop: true);

            // The box parks 1 unit right of the first pot and becomes tappable when it arrives.
            box.transform.DOLocalMoveX(sugarInPots[counter].transform.position.x + 1f, enterTime).OnComplete(() =>
            {
                EnableTouchAndCollider(box);
            });
        }

        void Update()
        {
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="go"></param>
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("OnClickSingle: " + go.name);

            switch (go.name)
            {
                case "box":
                    FingerScript.HideFinger(finger);

                    SugarBoxAction( go );
                    UIManager.instance.LockScreen();

                    break;
            }
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
        }

        void SugarBoxAction( GameObject go )
        {
            // int.Parse throws FormatException if this slot, which Step19 writes, is not a numeric
            // string; this happens before any tween starts.
            var bodyIdx = int.Parse( gameInstance.mixColorIndex[gameInstance.cakeCounter] );
            // Makes the pot content invisible at once so that it can fade in during the pour.
            sugarInPots[counter].GetComponent<SpriteRenderer>().DOFade(0, 0 );

            Sequence seq = DOTween.Sequence();
            // Timeline: tilt 0 to 0.5 s, pour until 2.5 s, particles stop, wait until 3.0 s, tilt
            // back until 3.5 s. The tilt callback reads counter before it is incremented, so it
            // fades the same pot.
            seq.Append( go.transform.DORotate(new Vector3(0, 0, 45), 0.5f).OnComplete(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("pouring juice.mp3"));
                sugarInPots[counter].GetComponent<SpriteRenderer>().DOFade(1, 2);
                sugarInPots[counter].GetComponent<SpriteRenderer>().enabled = true;
            } ) );
            seq.AppendInterval( 2 );
            seq.AppendCallback(() =>
            {
                pourFlour.GetComponent<Particle2DSystem>().Stop( false );
            } );
            seq.AppendInterval( 0.5f );
            seq.Append( go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            seq.AppendCallback(() =>
            {
                go.transform.rotation = UnityEngine.Quaternion.Euler(Vector3.zero);
                counter++;

                // The step finishes after two pours, so sugarInPots needs at least two entries.
                if (counter >= 2)
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                    ExitScene(go, Direction.Right);
                    ShowNextButton();
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow you are very talented.mp3"));

                    go.transform.DOMoveX( sugarInPots[counter].transform.position.x + 1f, enterTime ).OnComplete(() =>
                        {
                            EnableTouchAndCollider(go);
                        } );
                }

                // The unlock runs in both branches, before the box has finished moving to the next
                // pot.
                UIManager.instance.UnlockScreen();
            } );
        }

        protected override void OnNextButtonClick()
        {
            GoStep(19, true, true);
        }
    }

}
