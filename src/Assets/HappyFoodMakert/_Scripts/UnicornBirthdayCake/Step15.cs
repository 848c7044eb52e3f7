/*
 * Places three decorations on a cake in a fixed order: left ear, then right ear, then corner.
 * Three plates slide in, and each plate's "ColorInBottle" child is registered for dragging. Only
 * the left ear is enabled at first. When each piece is dropped, it flies to a spot above the cake
 * scaled to the canvas, and the next piece is enabled with a finger hint. Placing the corner shows
 * the next button.
 */
using UnityEngine;
using DG.Tweening;


namespace UnicornBirthdayCake {
    public class Step15 : StepBaseUnicornBirthdayCake {
        public GameObject[] plate;
        public GameObject leftEar;
        public GameObject rightEar;
        public GameObject corner;
        public GameObject cake;

        private int index;
        protected override void Start() {
            base.Start();
            // The chain starts only after plate[0] arrives, by enabling the left ear and guiding
            // the finger toward the cake.
            plate[0].transform.DOLocalMoveX(-2.5f, enterTime).OnComplete(() => {
                EnableDragAndCollider(leftEar);
                FingerScript.doMoveFinger(finger.transform, leftEar.transform.position, cake.transform.position);
            });
            plate[1].transform.DOLocalMoveX(0, enterTime);
            plate[2].transform.DOLocalMoveX(2.5f, enterTime);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0, true);

            for (int i = 0; i < plate.Length; i++) {
                // add drag event
                AddDragActions(plate[i].transform.Find("ColorInBottle").gameObject);
            }
        }

        void Update() {
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag) {
        }

        protected override void OnBeginDragAction(SpriteDrag drag) {
            FingerScript.HideFinger(finger);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Drag corn.mp3"), 1, 0, true);
            // The piece is matched by object identity, and its image is switched to the
            // dragged-state file under this step's path.
            if (drag.gameObject == leftEar) {
                drag.gameObject.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "ear0.png";
            } else if (drag.gameObject == rightEar) {
                drag.gameObject.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "ear1.png";
            } else if (drag.gameObject == corner) {
                drag.gameObject.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "corner.png";
            }
        }

        protected override void OnDragAction(SpriteDrag drag) {
        }

        protected override void OnEndDragAction(SpriteDrag drag) {
            // The piece is disabled at once, so it cannot be dragged again while flying to the
            // cake.
            DisableDragAndCollider(drag.gameObject);
            FingerScript.HideFinger(finger);
            // The parent is sent out before reparenting, so the piece stays on screen instead of
            // leaving with it.
            ExitScene(drag.transform.parent.gameObject, StepBase.Direction.Left);
            drag.transform.parent = transform;
            // Worked example: a canvas local scale of 0.01 gives designSize 1, so the left ear
            // lands at cake + (-1, 3.8, 0) and the corner at cake + (0, 4.3, 0).
            Vector3 designSize = GetComponentInChildren<Native2DLayerScaler>().referenceCanvas.transform.localScale * 100;
            // Each landing callback enables the next piece. A dragged object that is none of the
            // three is only disabled and sent out, and gets no tween.
            if (drag.gameObject == leftEar) {
                drag.gameObject.transform.DOMove(cake.transform.position + new Vector3(-1f * designSize.x, 3.8f * designSize.y, 0), enterTime).OnComplete(() => {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid hit.mp3"), 1, 0, true);
                    EnableDragAndCollider(rightEar);
                    FingerScript.doMoveFinger(finger.transform, rightEar.transform.position, cake.transform.position);
                });
            } else if (drag.gameObject == rightEar) {
                drag.gameObject.transform.DOMove(cake.transform.position + new Vector3(1f * designSize.x, 3.8f * designSize.y, 0), enterTime).OnComplete(() => {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid hit.mp3"), 1, 0, true);
                    EnableDragAndCollider(corner);
                    FingerScript.doMoveFinger(finger.transform, corner.transform.position, cake.transform.position);
                });
            } else if (drag.gameObject == corner) {
                // The corner is the last piece, so its landing plays the voice-over and particles,
                // shows the next button and records the menu item.
                drag.gameObject.transform.DOMove(cake.transform.position + new Vector3(0, 4.3f * designSize.y, 0), enterTime).OnComplete(() => {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid hit.mp3"), 1, 0, true);
                    string[] voices = {"Great.mp3", "Good.mp3", "Kids Laughing 2.mp3"};
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices), 1, 0, true);
                    PlayOKParticles(cake.transform, new Vector3(0, 1, 0));
                    ShowNextButton();
                    SetMenuItem(MenuUI.Ingredient.confectioners_suga100g);
                });
            }
        }

        protected override void OnNextButtonClick() {
            GoStep(16);
        }
    }

}
