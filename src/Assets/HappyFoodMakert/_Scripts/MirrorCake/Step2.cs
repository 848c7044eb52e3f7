/*
 * Runs an ingredient-adding step. The milk box, salt shaker, spoon and its source slide into view,
 * and the player adds milk, then the spoon's contents, then salt to a bowl, before the game moves
 * on to step "2_1". The order is enforced by enabling drag on one tool at a time: Comeout enables
 * the milk box, the end of pouringMilk enables the spoon, and the end of sugarInSpoonAction
 * enables the salt. The milk box takes two gestures: dropping it moves it beside the bowl and
 * turns on touch, and tapping it through OnClickSingle pours. Drag and tap callbacks are routed by
 * GameObject name, so the scene objects must be named "MilkBox", "yeastSpoon" and "Salt" for the
 * cases to match.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MirrorCake
{
    public class Step2 : StepBaseMirrorCake
    {
        public GameObject bowl;
       
        public GameObject sugar1;

        public GameObject sugarSpoon;
        public GameObject sugarInSpoon;
        public GameObject sugarInBowl;

        public GameObject eggInBowl;
        public GameObject eggInBowl2;


        public GameObject milkBox;
        public GameObject milkInBox;
        public GameObject milkInBowl;


        public GameObject salt;
        public GameObject saltInBowl;


        Vector3 butterToPos;
        /// <summary>
        /// Counts DropMilk ticks since the last reset, and sets the bowl milk's alpha as times /
        /// maxTimes.
        /// </summary>
        int times = 0;
        /// <summary>
        /// Tick count at which the milk is fully opaque and the repeating DropMilk call is
        /// cancelled; at one tick every 1/30 s this takes about one second, which matches the 1 s
        /// interval in pouringMilk.
        /// </summary>
        const int maxTimes = 30;
        /// <summary>
        /// Hooks the drag callbacks. Only the spoon gets a begin-drag handler, so the milk box and
        /// salt react only when they are released.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            stepPath = "1_3/";
            
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction+= OnDragEndAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction+= OnDragBeginAction;

            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        /// <summary>
        /// All four tools slide to their x positions over enterTime, but only the milk box becomes
        /// draggable, once its own slide completes, with the finger hint jumping from it to 2 units
        /// above the bowl.
        /// </summary>
        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            butterToPos = new Vector3(milkInBowl.transform.position.x + 1, milkInBowl.transform.position.y + 2, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3", true), 1, 0, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Firstly, let's add 300-milliliter milk.mp3", true), 1, 0, true);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("5-gram salt and 10-gram yeast into the bowl.mp3", true), 1, 3.6f, true);
            UIManager.instance.LockScreen(2);
            
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(() =>
            {
                EnableDragAndCollider(milkBox);
                FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);
            });
            salt.transform.DOLocalMoveX(2.42f, enterTime);

            sugar1.transform.DOLocalMoveX(0.33f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(0.51f, enterTime);

        }

        /// <summary>
        /// Returns the step to its starting state: all three tools lose drag and the pour counter
        /// is cleared. The _Rect w value is -1.055 + 0.07033333 * times, which is -1.055 at times =
        /// 0 and would be 1.055 at times = 30.
        /// </summary>
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(salt);
            DisableDragAndCollider(sugarSpoon);

            times = 0;
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
        }


        void Update()
        {

        }
        /// <summary>
        /// Tap handler for the milk box, which only has touch once milkBoxAction has placed it
        /// beside the bowl. Touch is turned off right after the pour starts.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "MilkBox":
                    pouringMilk();
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(finger);
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Runs when a drag starts. For "yeastSpoon" it shows the portion held in the spoon as soon
        /// as it is picked up; the "Salt" case runs the whole salt pour and turns off dragging.
        /// </summary>
        private void OnDragBeginAction(SpriteDrag spriteDrag)
        {

            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "yeastSpoon":
                   
                    sugarInSpoon.SetActive(true);
                    break;
                 case "Salt":
                    saltAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes a released drag by object name to its action. Each case turns off dragging on the
        /// dropped object. The finger hint is hidden for the milk box and the spoon, but not for
        /// the salt.
        /// </summary>
        private void OnDragEndAction(SpriteDrag spriteDrag)
        {
            
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                
                
                case "MilkBox":                 
                    milkBoxAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
               
                case "yeastSpoon":               
                    sugarSpoonAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(finger);
                    break;
                case "Salt":
                   
                    DisableDragAndCollider(spriteDrag.gameObject);
                    saltAction();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the dropped box to 1 unit right of and 1.5 units above the bowl milk over one
        /// second. Touch is enabled only when the move completes, so the pouring tap can only come
        /// after the box is in place; an up-down finger hint then marks it.
        /// </summary>
        private void milkBoxAction()
        {          


            milkBox.transform.DOMove(new Vector3(milkInBowl.transform.position.x+1, milkInBowl.transform.position.y + 1.5f, 0), 1).OnComplete(() =>
            {
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }
        /// <summary>
        /// One pour tick. It sets the bowl milk's alpha instantly (duration 0) to times / maxTimes;
        /// for example, tick 15 gives 15 / 30 = 0.5. The * 1.0f keeps the division from being
        /// integer division, which would give 0 until the last tick.
        /// </summary>
        private void DropMilk()
        {
            times++;
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: " + vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().DOFade((times*1.0f/ maxTimes), 0);
            // At tick 30 the alpha is 1, so the repeat is cancelled and the praise voice-over
            // plays.
            if (times >= maxTimes)
            {
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3", true), 1, 0, true);
            }
        }
        /// <summary>
        /// Fixed pouring timeline: tilt the box 60 degrees in 0.5 s, show the stream and start
        /// DropMilk every 1/30 s, and wait 1 s. Then snap the box upright, slide it to x = 10, swap
        /// the stream for the milk in the bowl, record the menu item and pass control to the spoon
        /// by enabling its drag.
        /// </summary>
        private void pouringMilk()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3", true), 1, 0, true);
            Sequence s = DOTween.Sequence();
            s.Append(milkBox.transform.DORotate(new Vector3(0, 0, 60), 0.5f));
            s.AppendCallback(() =>
            {
                milkInBox.SetActive(true);
                // Delay 0 fires the first tick at once, so the fade starts together with the
                // stream.
                InvokeRepeating("DropMilk", 0, 1f / 30);
            });
            s.AppendInterval(1);
            s.AppendCallback(() => {
                milkBox.transform.DORotate(new Vector3(0, 0, 0), 0);
                milkBox.transform.DOMoveX(10, 1);

                milkInBox.SetActive(false);
                milkInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.milk_500ml);
                EnableDragAndCollider(sugarSpoon);
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);
            });
            
        }

        /// <summary>
        /// Shows the spoon's portion and moves the spoon over one second. Its x is sugarInBowl's x
        /// plus half its BoxCollider2D width minus 0.3, and its y is 3 units above sugarInBowl.
        /// When the move ends, the portion drops.
        /// </summary>
        private void sugarSpoonAction()
        {
            sugarInSpoon.SetActive(true);
            Sequence s = DOTween.Sequence();
            s.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, sugarInBowl.transform.position.y + 3, 0), 1));
            s.AppendCallback(() => {
                sugarInSpoonAction(sugarSpoon);
            });
        }
        /// <summary>
        /// Drops the spoon portion straight down, keeping its x, to 0.5 above sugarInBowl at linear
        /// speed in 0.5 s. On arrival the spoon and the falling portion are hidden, sugar1 exits to
        /// the right, the bowl portion appears, the menu item is set and the salt becomes the
        /// draggable tool.
        /// </summary>
        private void sugarInSpoonAction(GameObject pSugarSpoon)
        {       
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3", true), 1, 0, true);
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(()=> {
                sugarSpoon.SetActive(false);                

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3", true), 1, 0, true);

                ExitScene(sugar1, Direction.Right);
                sugarInSpoon.SetActive(false);
                sugarInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.yeast2drops);
                EnableDragAndCollider(salt);
            });
        }

        /// <summary>
        /// Salt timeline: move 3 units above saltInBowl (1 s), turn upside down (1 s), and start
        /// the PourSalt particles and sound. Next, shake on x with strength 0.5 and 6 vibrations
        /// for 1 s. Then show the salt in the bowl and stop and deactivate the particle child.
        /// After a 0.5 s pause the shaker is set upright and slides off to x = 10.
        /// </summary>
        private void saltAction()
        {           
            Sequence s = DOTween.Sequence();
            s.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x, saltInBowl.transform.position.y + 3, 0), 1));
            s.Append(salt.transform.DORotate(new Vector3(0, 0, 180), 1));
            s.AppendCallback(() => {
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3", true), 1, 0, true);
            });
            s.Append(salt.transform.DOShakePosition(1, new Vector3(0.5f, 0, 0), 6));
            s.AppendCallback(() => {
                saltInBowl.SetActive(true);
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop();
                salt.transform.Find("PourSalt").gameObject.SetActive(false);
            });
            s.AppendInterval(0.5f);            
            s.AppendCallback(() => {

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3", true), 1, 0, true);
                salt.transform.DORotate(new Vector3(0, 0, 0), 0);
                // The menu item and the change to step "2_1" wait for this slide to complete, so
                // the shaker has left before the step changes.
                salt.transform.DOMoveX(10, 1).OnComplete(() =>
                {
                    SetMenuItem(MenuUI.Ingredient.salt5g);
                    GoStep("2_1", true, true);
                });
            });
        }
    }
}
