/*
 * Runs one cake-making step in which the player adds milk, then a spoonful from a spoon, then salt
 * to a bowl, each one played as a DOTween animation. Comeout slides the tools in and arms only the
 * milk box. Each finished animation enables the next tool's drag, so the order is milk, then
 * spoon, then salt. The drag and click handlers pick their action by the GameObject's name, so
 * renaming a scene object silently disables its case. The counter times is shared by ResetOriData
 * and DropMilk, and the salt animation's end moves on to step "2_1".
 */
using UnityEngine;
using DG.Tweening;
namespace StrawberryWatermelonCake{
    public class Step2 : StepBaseStrawberryWatermelonCake {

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
        /// Counts DropMilk ticks; maxTimes ticks make the bowl's milk fully opaque.
        /// </summary>
        int times = 0;
        const int maxTimes = 30;
        // Use this for initialization
        protected override void Start () {
            base.Start();
            stepPath = "1_3/";
            // Only the spoon gets a begin-drag callback; the milk box and salt react when their
            // drag ends.
            sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            salt.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            butterToPos = new Vector3(milkInBowl.transform.position.x+1,milkInBowl.transform.position.y+2,0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Firstly, let's add 300-milliliter milk.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("5-gram salt and 10-gram yeast into the bowl.mp3"), 1f, 3.6f);
            UIManager.instance.LockScreen(2);
            // Only the milk box becomes draggable, and only once its slide-in completes, so the
            // first action cannot start mid-animation.
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(()=>{
                EnableDragAndCollider(milkBox);
                FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero),bowl.transform.position+new Vector3(0,2,0),1.4f);
            });
            salt.transform.DOLocalMoveX(2.42f, enterTime);
            sugar1.transform.DOLocalMoveX(0.33f, enterTime);
            sugarSpoon.transform.DOLocalMoveX(0.51f, enterTime);

        }

        /// <summary>
        /// Returns the step to its idle state: all three tools are undraggable and the pour counter
        /// is cleared.
        /// </summary>
        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(salt);
            DisableDragAndCollider(sugarSpoon);
            times = 0;
            // With times just reset to 0, w equals y (-1.055), giving the initial rectangle pushed
            // into the milk material's _Rect.
            Vector4 vec4 = new Vector4(-1.82f,-1.055f,3.64f,-1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: "+vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
        }
        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// A tap on the milk box is only possible after milkBoxAction re-enables touch, so pouring
        /// always follows the drag to the bowl.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "MilkBox":
                    pouringMilk();
                    // Touch is removed at once so repeated taps cannot start a second pour
                    // sequence or a second InvokeRepeating.
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(finger);
                    break;
            }
        }

        /// <summary>
        /// Starting to drag the spoon shows its filling right away, before the drop triggers
        /// sugarSpoonAction.
        /// </summary>
        void OnDragBeginAction(SpriteDrag spriteDrag){
            Debug.Log("OnDragEndAction: "+spriteDrag.gameObject.name);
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
            }

        }
        /// <summary>
        /// Dropping anywhere triggers the action; the tool then animates itself to the bowl, and
        /// dragging is disabled so it cannot be re-dropped.
        /// </summary>
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: "+spriteDrag.gameObject.name);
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
                    saltAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    break;
            }
        }

        /// <summary>
        /// Parks the box 1 unit right and 1.5 above the milk in the bowl, then asks for a tap by
        /// enabling touch and bouncing the finger on it.
        /// </summary>
        void milkBoxAction(){
            milkBox.transform.DOMove(new Vector3(milkInBowl.transform.position.x+1, milkInBowl.transform.position.y+1.5f,0),1).OnComplete(()=>{
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }



        void DropMilk(){
            times++;
            Vector4 vec4 = new Vector4(-1.82f,-1.055f,3.64f,-1.055f + 0.07033333f * times);
            Debug.Log("vec4.w: "+vec4.w);
            // The fade is instant (duration 0) and the alpha grows linearly: at times 15 it is
            // 15/30 = 0.5, and at times 30 it is 1.
            milkInBowl.GetComponent<SpriteRenderer>().DOFade(times*1.0f/maxTimes,0);
            // Stopping at maxTimes keeps the alpha from passing 1 and plays the praise voice once.
            if (times >= maxTimes){
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
            }
        }

        //倒牛奶
        void pouringMilk(){
            // The box tilts 60 degrees in 0.5 s, starts the stream and the fade-in ticks, holds
            // for 1 s, then snaps upright and slides off to x = 10.
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));
            Sequence seq = DOTween.Sequence();
            seq.Append(milkBox.transform.DORotate(new Vector3(0,0,60), 0.5f));
            seq.AppendCallback(()=>{
                milkInBox.SetActive(true);
                // Ticks every 1/30 s from delay 0, so the 30 ticks to full opacity take about one
                // second, the same as the 1 s interval that follows.
                InvokeRepeating("DropMilk", 0, 1.0f/30f);
            });
            seq.AppendInterval(1);
            seq.AppendCallback(()=>{
                milkBox.transform.DORotate(new Vector3(0,0,0), 0);
                milkBox.transform.DOMoveX(10,1);
                milkInBox.SetActive(false);

                milkInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.milk_500ml);
                // Enabling the spoon here is what unlocks the second ingredient.
                EnableDragAndCollider(sugarSpoon);
                FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero),bowl.transform.position+new Vector3(0,2,0),1.4f);
            });
        }


        void sugarSpoonAction()
        {
            sugarInSpoon.SetActive(true);
            Sequence seq = DOTween.Sequence();
            // The spoon's target x is offset by half its collider width minus 0.3, and it stops 3
            // units above the bowl's filling, so the spoon's contents sit over the bowl.
            seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x/2f - 0.3f,sugarInBowl.transform.position.y+3,0),1));
            seq.AppendCallback(()=>{
                sugarInSpoonAction(sugarSpoon);
            });
        }

        //糖从勺子中流入碗中
        void sugarInSpoonAction(GameObject pSugarSpoon)
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour flour.mp3"));
            // Drops the spoon's contents down to 0.5 above the bowl's filling with an ease-in,
            // then swaps it for the filled-bowl sprite.
            sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y+0.5f,0), 0.5f).SetEase(Ease.InSine).OnComplete(()=>{
                sugarSpoon.SetActive(false);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Kids Laughing 2.mp3"));
                ExitScene(sugar1,StepBase.Direction.Right);
                sugarInSpoon.SetActive(false);
                sugarInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.yeast2drops);
                // The salt becomes draggable only now, after the spoonful has landed.
                EnableDragAndCollider(salt);
            });
        }
        //Salt
        void saltAction(){
            // Moves the shaker 3 units above the salt target over 1 s and flips it 180 degrees
            // over 1 s. It shakes for 1 s while the particles play, then waits 0.5 s and leaves.
            Sequence seq = DOTween.Sequence();
            seq.Append(salt.transform.DOMove(new Vector3(saltInBowl.transform.position.x, saltInBowl.transform.position.y+3,0),1));
            seq.Append(salt.transform.DORotate(new Vector3(0,0,180),1));
            seq.AppendCallback(()=>{
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Play();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Salt shaker.mp3"));
            });
            // The shake is horizontal only, with a 0.5 unit amplitude and 6 vibrations.
            seq.Append(salt.transform.DOShakePosition(1, new Vector3(0.5f,0,0), 6));
            seq.AppendCallback(()=>{
                saltInBowl.SetActive(true);
                salt.transform.Find("PourSalt").GetComponent<Particle2DSystem>().Stop(false);
                // The particle system is stopped and its object deactivated, so it stays hidden
                // even if the shaker is reused.
                salt.transform.Find("PourSalt").gameObject.SetActive(false);
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(()=>{
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
                salt.transform.DORotate(new Vector3(0,0,0),0);
                salt.transform.DOMoveX(10,1).OnComplete(()=>{
                    SetMenuItem(MenuUI.Ingredient.salt5g);
                    // The next step loads only after the shaker has fully slid out, so the menu
                    // update and the scene change happen last.
                    GoStep("2_1", true, true);
                });
            });
        }
    }

}
