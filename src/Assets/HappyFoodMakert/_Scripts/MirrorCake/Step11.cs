/*
 * Runs the cream step as a chain in which each finished action unlocks the next: drag the milk
 * box, tap it to pour, drag the sugar, drag the colour bottle, then tap it to add two drops. Start
 * subscribes the drag handlers, and OnClickSingle takes taps. Each stage ends by enabling dragging
 * or touch on the next tool and moving the finger hint. Milk is poured by a repeating Invoke of
 * DropMilk that counts up the shared field times. The colour stage tweens a clone and the original
 * drop sprite into two little-bowl children of bowl, then shows the next button, which leads to
 * step 12.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;


namespace MirrorCake
{
    public class Step11 : StepBaseMirrorCake
    {
        public GameObject bowl;
        public GameObject sugar;
        public GameObject sugarInBowl;
        public GameObject milkBox;
        public GameObject milkInBox;
        public GameObject milkInBowl;
        public GameObject pourFlour;
        public GameObject colorBottle;
        public GameObject colorInBottle;
        /// <summary>
        /// Holds where colorInBottle sits before its drop animation, so it can be moved back once
        /// the drop has landed.
        /// </summary>
        Vector3 colorInBottleOriPos = Vector3.zero;

        int times;
        /// <summary>
        /// Number of DropMilk ticks in one pour; at one tick every 1/30 s the fill takes about one
        /// second.
        /// </summary>
        const int maxTimes = 30;

        protected override void Start()
        {
            base.Start();

            // Asset URLs built in this step are read from the "1_3/" folder.
            this.stepPath = "1_3/";

            // The milk box reacts only to the end of a drag, while the sugar and the colour bottle
            // also hide the hint when a drag begins.
            milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
            colorBottle.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            colorBottle.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        }

        protected override void Comeout()
        {
            UIManager.instance.LockScreen(2);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("To make the fresh cream.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("vallina extract into the measuring bowl.mp3"),1f,4.6f);
            UIManager.instance.LockScreen(2);
            // Only the milk box becomes draggable after sliding in; the sugar and the bottle slide
            // in with it but stay locked until their turn.
            milkBox.transform.DOLocalMoveX(-2.42f, enterTime).OnComplete(()=> {
                EnableDragAndCollider(milkBox);
                FingerScript.doJumpFinger(this.finger.transform, milkBox.transform.TransformPoint(Vector3.zero), bowl.transform.position + new Vector3(0, 2, 0), 1.4f);
            });
            sugar.transform.DOLocalMoveX(0.33f, enterTime);
            colorBottle.transform.DOLocalMoveX(2.42f, enterTime);

        }
        protected override void ResetOriData(GameObject go) {
            base.ResetOriData(go);

            DisableDragAndCollider(milkBox);
            DisableDragAndCollider(milkBox);
            times = 0;

            // With times reset to 0, w is -1.055, and each tick would add 0.0703333, so 10 ticks
            // would give w = -0.3516667; the vector is written to the "_Rect" property of the bowl
            // milk's first material.
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.7033333f / 10 * times);
            Debug.Log("vec4.w: " + vec4.w);
            milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect",vec4);


        }
        // Update is called once per frame
        void Update()
        {

        }

        public void OnClickSingle(GameObject go) {
            switch (go.name)
            {
                case "MilkBox":
                    // A tap on the parked milk box starts pouring and disables further touches on
                    // it, so it pours only once.
                    pouringMilk();  //开始滴牛奶
                    DisableTouchAndCollider(go);
                    FingerScript.HideFinger(this.finger);

                    break;
                case "ColorBottle":
                    OnColorBottleAction();
                    break;
            }
        }

        void OnDragBeginAction(SpriteDrag spriteDrag)
        {

            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            FingerScript.HideFinger(this.finger);
            switch (spriteDrag.gameObject.name)
            {
                case "sugar":

                    break;
                default:
                    break;
            }

        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {

            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                // Dropping the milk box anywhere moves it to a fixed pouring spot; pouring waits
                // for a tap there.
                case "MilkBox":
                    milkBoxAction();
                    DisableDragAndCollider(spriteDrag.gameObject);
                    FingerScript.HideFinger(this.finger);
                    break;
                case "sugar":
                    {
                        DisableDragAndCollider(spriteDrag.gameObject);
                        SugarBoxAction(spriteDrag.gameObject);
                        break;
                    }
                case "ColorBottle":
                    {
                        DisableDragAndCollider(spriteDrag.gameObject);
                        OnColorBtnAction(colorBottle);
                        break;
                    }
                default:
                    break;
            }
        }

        private void milkBoxAction() {
            // Parks the box at a fixed world point beside the bowl and only then accepts a tap,
            // with a tap hint.
            milkBox.transform.DOMove(new Vector3(-1.68f, -0.1f, 0), 1).OnComplete(()=> {
                EnableTouchAndCollider(milkBox);
                FingerScript.doUpdownFinger(this.finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
            });
        }

        private void DropMilk() {
            times++;
            Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.7033333f / 10 * times);
            Debug.Log("vec4.w: " + vec4.w);
            // The bowl milk fades in linearly with the tick count; tick 15 of 30 sets alpha 0.5.
            milkInBowl.GetComponent<SpriteRenderer>().DOFade((times * 1f)/maxTimes,0);
            if (times >= maxTimes)
            {
                // Cancels by method name, stopping the InvokeRepeating started in pouringMilk once
                // 30 ticks have run.
                CancelInvoke("DropMilk");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
            }
        }

        private void pouringMilk() {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));

            Sequence seq1 = DOTween.Sequence();
            seq1.Append(milkBox.transform.DORotate(new Vector3(0, 0, -60), 0.5f));
            seq1.AppendCallback(() =>
            {
                milkInBox.SetActive(true);
                // Starts the ticks at once, 30 per second, when the box reaches its 60-degree
                // tilt.
                InvokeRepeating("DropMilk", 0, 1f / 30);
            });
            // The box stays tilted for one second, roughly the 30 ticks, before the callback below
            // rights it and sends it off-screen.
            seq1.AppendInterval(1f);
            seq1.AppendCallback(() =>
            {
                milkBox.transform.DORotate(new Vector3(0, 0, 0), 0);
                milkBox.transform.DOMoveX(10,1);
                milkInBox.SetActive(false);
                milkInBowl.SetActive(true);
                SetMenuItem(MenuUI.Ingredient.cream300ml);

                // The sugar becomes draggable only after the milk has been poured and recorded on
                // the menu.
                EnableDragAndCollider(sugar);

            });
        }

        private void SugarBoxAction(GameObject go)
        {
            // Hides the sugar layer at once so it can fade in while the particles pour.
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(0, 0);
            Sequence seq1 = DOTween.Sequence();
            seq1.Append(go.transform.DOMove(new Vector3(bowl.transform.position.x + 1.2f,bowl.transform.position.y + 2,0), 0.5f));
            // Moves 1.2 units right of and 2 units above the bowl, tilts 90 degrees, then starts
            // the particles and a 2-second fade-in of the sugar layer.
            seq1.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f).OnComplete(()=> {
            pourFlour.GetComponent<Particle2DSystem>().Play();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour corn kernal.mp3"));
            sugarInBowl.GetComponent<SpriteRenderer>().DOFade(1, 2);
            sugarInBowl.GetComponent<SpriteRenderer>().enabled = true;
            }));
            // Particles run for about 2 s, the length of the fade, and the container pauses 0.5 s
            // before turning back upright.
            seq1.AppendInterval(2);
            seq1.AppendCallback(()=> {pourFlour.GetComponent<Particle2DSystem>().Stop();});
            seq1.AppendInterval(0.5f);
            seq1.Append(go.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            seq1.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good.mp3"));
                go.transform.rotation = Quaternion.Euler(Vector3.zero);
                ExitScene(go, Direction.Right);
                SetMenuItem(MenuUI.Ingredient.icing_sugar_5g);
                EnableDragAndCollider(colorBottle);
                // The hint points 2 units straight down from the colour bottle, where it should be
                // dragged.
                FingerScript.doJumpFinger(this.finger.transform, colorBottle.transform.position, new Vector3(colorBottle.transform.position.x,colorBottle.transform.position.y - 2,0), 1.4f);
                // Ends the sugar stage by unlocking the screen, after the colour bottle has been
                // made draggable.
                UIManager.instance.UnlockScreen();

            });
        }
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen(-1);
            DisableTouchAndCollider(colorBottle);
            colorBottle.SetActive(true);
            //重置颜色瓶子的图片以及位置
            colorBottle.transform.position = colorBtnObj.transform.position;
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();
            
            // Touch comes back only after the bottle reaches (1, 0.5); the tap then goes to
            // OnClickSingle's "ColorBottle" case.
            colorBottle.transform.DOMove(new Vector3(1.0f, 0.5f, 0), 1).OnComplete(()=> {
                UIManager.instance.UnlockScreen();
                EnableTouchAndCollider(colorBottle);
                FingerScript.doUpdownFinger(this.finger.transform, colorBottle.transform.TransformPoint(Vector3.zero));
            });
           string[] soundStr = {   "Great choice.mp3" ,
                                    "Great.mp3",
                                    "Nice.mp3",
                                    "Fabulous.mp3",
                                    "Good.mp3",
                                    "Yummy.mp3",
                                    "Beautiful.mp3"};
           // Passes the whole list of praise clips to GetVoiceOverPath's array overload.
           AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(soundStr));
           AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        }
        public void OnColorBottleAction()
        {
            //颜色瓶子不能滑动
            Debug.Log("OnColorBottleAction");
            DisableTouchAndCollider(colorBottle);
            FingerScript.HideFinger(this.finger);

            UIManager.instance.LockScreen(-1);
            colorBottle.transform.DORotate(new Vector3(0, 0, 60), 0.5f).OnStart(() =>
            {

            }).OnComplete(() =>
            {
                // The first drop is a clone of colorInBottle, so the original can make the second
                // drop afterwards.
                GameObject colorInBottle2 = Instantiate(colorInBottle);
                colorInBottleOriPos = colorInBottle.transform.position;
                Sequence seq1 = DOTween.Sequence();
                // Both targets are looked up by child name under bowl, so the scene must contain
                // "ColorInLittleBowl2" and "ColorInLittleBowl".
                GameObject colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                colorInBottle2.transform.position = colorInBottleOriPos;
                // The clone falls to the second little bowl over 1.5 s, then hides and reveals
                // that bowl's colour; the original then falls to 0.5 units above the first little
                // bowl over 1 s.
                seq1.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position,1.5f).OnStart(()=>{
                    colorInBottle2.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"),1f,1f);
                }).OnComplete(()=>{

                    colorInBottle2.SetActive(false);
                    colorInBowl2.SetActive(true);
                
                }));
                GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
               
                seq1.Append(colorInBottle.transform.DOMove(colorInBowl.transform.position + new Vector3(0,0.5f,0),1).OnStart(()=> {
                    colorInBottle.SetActive(true);
                 }).OnComplete(()=>{
                   
                    colorInBottle.SetActive(false);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
                    colorInBowl.SetActive(true);
                    // Puts the original drop back where it started, which the next pour needs.
                    colorInBottle.transform.position = colorInBottleOriPos;
                    colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);
                    // Only once the bottle has slid out does the step record the ingredient, show
                    // the next button, unlock the screen and re-enable touch on the bottle.
                    colorBottle.transform.DOMoveX(10,1).OnComplete(()=>{
                        SetMenuItem(MenuUI.Ingredient.vanilla2drops);
                        ShowNextButton();
                        UIManager.instance.UnlockScreen();
                        EnableTouchAndCollider(colorBottle);
                    });

                }));

            });
        }


        protected override void OnNextButtonClick()
        {
            GoStep(12);
        }
    }
    
}
