/*
 * Final stacking step. Start rebuilds earlier layers by cloning the cake template once per
 * previous layer. Each clone is raised one unit, has its sprites' sorting orders shifted, and
 * takes its textures, cream and fruit from gameInstance's per-layer arrays. The player first drags
 * the mold away, then drags the current mix onto the top of the stack. After that, the next button
 * leads to step 11.
 */
using UnityEngine;
using DG.Tweening;

namespace RainbowShortcake
{
    public class Step10 : StepBaseRainbowShortcake
    {
        public GameObject mold;
        public GameObject mix;
        public GameObject plate;

        public GameObject cake;

        protected override void Start()
        {
            base.Start();
            string url = gameInstance.modulePath + "6_9/cake";
            string type = ".png";
            // The mix texture comes from mixColorIndex[cakeCounter], so that array must be longer
            // than cakeCounter.
            mix.GetComponent<DynamicAsset>().url = url + gameInstance.mixColorIndex[gameInstance.cakeCounter] + type;

            GameObject p = null;
            Transform sugarTransform = null;
            // For example, with cakeCounter 2 there are two clones: layer 0 at the template's y,
            // with sorting orders +0, and layer 1 at y+1, with orders +6.
            for (int i = 0; i < gameInstance.cakeCounter; i++)
            {
                p = Instantiate(cake);
                p.transform.parent = cake.transform.parent;
                p.transform.position = cake.transform.position + new Vector3(0, 1f * i, 0);
                p.transform.localScale = Vector3.one;
                SpriteRenderer[] tmpSpriteArray = p.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer renderer in tmpSpriteArray)
                {
                    // Shifts each layer by 6, so a later layer's sprites sort after the same
                    // sprites of the layers beneath.
                    renderer.sortingOrder = (renderer.sortingOrder) + (6 * i);
                }
                p.GetComponent<DynamicAsset>().url = url + gameInstance.mixColorIndex[i] + type;
                sugarTransform = p.transform.Find("SugarInBowl");
                // The clone's SugarInBowl child shows the cream chosen for that layer.
                sugarTransform.GetComponent<DynamicAsset>().url = gameInstance.modulePath + "11_13/cream/cream" + gameInstance.mixColor2Index[i] + ".png";
                // change fruit
                Transform fruitGrp = p.transform.Find("fruits/fruit"+gameInstance.fruit[i]);
                tmpSpriteArray = fruitGrp.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer renderer in tmpSpriteArray)
                {
                    renderer.sortingOrder = (renderer.sortingOrder) + (6 * i);
                    
                }
                // Only the fruit group named by fruit[i] is switched on. The clone needs a
                // matching fruits/fruitN child, or Find returns null.
                fruitGrp.gameObject.SetActive(true);
            }
            cake.SetActive(false);
            // cake now points at the topmost clone, so later positions target the top layer. With
            // cakeCounter 0 it stays the hidden template, and its position is still used.
            if (p != null)
                cake = p;

            AddDragActions(mold);
            AddDragActions(mix);
            EnableDragAndCollider(mix);
            // A finger hint points from the mold to one unit above the cake.
            FingerScript.doJumpFinger(finger.transform, mold.transform.position,
                cake.transform.position + new Vector3(0, 1, 0), 1.4f);
        }

        // Update is called once per frame
        void Update()
        {
        }

        protected override void OnPrevBeginDragAction(SpriteDrag drag)
        {
            switch (drag.gameObject.name)
            {
                case "Mold":
                    break;
                case "MixInMold":
                    break;
            }
        }

        protected override void OnBeginDragAction(SpriteDrag drag)
        {
            switch (drag.gameObject.name)
            {
                case "Mold":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit.mp3"));
                    break;
                case "MixInMold":
                    // Raises the dragged mix's sorting order to 101 while it is being dragged.
                    drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 101;
                    break;
            }
        }

        protected override void OnDragAction(SpriteDrag drag)
        {
            switch (drag.gameObject.name)
            {
                case "Mold":
                    break;
                case "MixInMold":
                    break;
            }
        }

        protected override void OnEndDragAction(SpriteDrag drag)
        {
            FingerScript.HideFinger(finger);
            switch (drag.gameObject.name)
            {
                case "Mold":
                    // Once the mold has been dragged, it exits downward and the mix becomes the
                    // next draggable item.
                    this.ExitScene(mold, StepBase.Direction.Bottom);
                    EnableDragAndCollider(mix);
                    FingerScript.doJumpFinger(finger.transform, mix.transform.position,
                        plate.transform.position, 1.4f);
                    break;
                case "MixInMold":
                    // The mix lands one unit above the top clone when layers exist. For example,
                    // with cakeCounter 2 the top clone is at y+1, so the mix ends at y+2. With no
                    // layers it lands on the template's position.
                    float per = (float)(gameInstance.cakeCounter > 0 ? 1 : 0);
                    mix.transform.DOMove(cake.transform.position + new Vector3(0, per, 0), 1).OnComplete(() =>
                      {
                          mix.transform.localScale = Vector3.one;
                          AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"));
                          AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
								ShowNextButton();
                      });
                    break;
            }
        }

        protected override void OnNextButtonClick()
        {
            this.GoStep(11, true, true);
        }

    }
}
