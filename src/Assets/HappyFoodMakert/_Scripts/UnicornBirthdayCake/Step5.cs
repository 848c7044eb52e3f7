/*
 * Runs the mixing step: the player picks one of two tools, and keeping that tool running advances
 * the batter through four visual stages. Start slides both spoons in and subscribes the same drag
 * handlers to each. Starting a drag on one spoon sends the other off screen and shows the progress
 * stars. The public begin and end methods start or cancel a repeating mix call every deltaTime
 * seconds, which mirrors the batter sprites and steps through the stages. Each stage runs once,
 * guarded by nextStep, and the last one reveals the next button.
 */
using UnityEngine;
using DG.Tweening;

namespace UnicornBirthdayCake{
	public class Step5 : StepBaseUnicornBirthdayCake {

		public GameObject bowl;
		public GameObject spoon1;
		public GameObject spoon2;
		
		public GameObject mixtureInBowl;
		
		
		/// <summary>
		/// The hint finger's target, 0.7 right of and 1.75 above the bowl's position.
		/// </summary>
		private Vector3 spoonToPos;

		/// <summary>
		/// Mixing time in seconds, summed from every mix tick. It is never reset, so stopping and
		/// restarting mixing resumes progress instead of starting over.
		/// </summary>
		private float time = 0f;
		/// <summary>
		/// Both the InvokeRepeating interval and the amount each tick adds to time.
		/// </summary>
		private float deltaTime = 0.1f;
		/// <summary>
		/// The next stage still to run, from 1 to 4. A value of 5 means mixing is complete and
		/// every later tick changes nothing.
		/// </summary>
		private int nextStep = 1;
		/// <summary>
		/// Flipped on every tick and used as the x scale when the sprites are mirrored.
		/// </summary>
		private int xSign = 1;
		
		// Use this for initialization
		protected override void Start () {
			base.Start();
			spoonToPos = new Vector3(bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1f + 0.75f, 0);
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Try automatic food mixer to mix your food even quicker.mp3"));
			
			UIManager.instance.LockScreen(2f);
			
			spoon1.transform.DOLocalMoveX(2f, enterTime).OnComplete(()=>{
				EnableDragAndCollider(spoon1);
				FingerScript.doJumpFinger(finger.transform,spoon1.transform.position,spoonToPos,1.4f);
			});
			
			spoon2.transform.DOLocalMoveX(2f, enterTime).OnComplete(()=>{
				EnableDragAndCollider(spoon2);
			});
			
			// Both spoons share the same handlers, which tell them apart by the names "Spoon1" and
			// "Spoon2".
			spoon1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			spoon1.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
			spoon1.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
			
			spoon2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			spoon2.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
			spoon2.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
		}
		
		bool lockItem(GameObject go, ItemType type, int idx)
		{
			var click = go.transform.GetComponent<SpriteTouchClickHandle>();
			if (click == null)
			{
				click = go.AddComponent<SpriteTouchClickHandle>();
			}
			// Show pop up parent
			var popCon = GameObject.Find ("Canvas/ShopCanvas").transform;
			click.popCanvas = popCon.transform;
			
			click.OnClick = OnClickSingle;
			
			bool isLock = click.InitLock(type, idx);
			if (isLock)
			{
				click.ShowLock("Prefabs/LockGame");
				click.SetLockPostion(Vector3.zero);
				
				return true;
			}
			
			return false;
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		
		public void OnManualSpoonBegin() 
		{
			Debug.Log("OnManualSpoonBegin");
			
			// The manual blender swaps to its running sprite. OnManualSpoonEnd restores it.
			spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender1_2.png";
			
			AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"),1f,true,false,true);
			
			// The first tick runs immediately, then one every 0.1 seconds until CancelInvoke.
			InvokeRepeating("mix",0,deltaTime);
		}
		
		public void OnManualSpoonEnd()
		{
			Debug.Log("OnManualSpoonEnd");
			
			spoon2.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "blender1_1.png";
			
			AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
			
			// Stops the ticks but keeps time and nextStep, so the stage progress persists.
			CancelInvoke("mix");
		}
		
		public void OnMachineMixBegin() 
		{
			Debug.Log("OnManualSpoonBegin");
			
			// Machine mixing swaps spoon1's normal child for its working child and starts its
			// animation. OnMachineMixEnd reverses each change.
			spoon1.transform.Find("Spoon1_Normal").gameObject.SetActive(false);
			spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
			
			spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Start");

			AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"),1f,true,false,true);
			
			InvokeRepeating("mix",0,deltaTime);
		}
		
		public void OnMachineMixEnd()
		{
			Debug.Log("OnManualSpoonEnd");
			
			spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Stop");
			spoon1.transform.Find("Spoon1_Normal").gameObject.SetActive(true);
			spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);
			

			AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
			
			CancelInvoke("mix");
		}
		
		/// <summary>
		/// Hides the hint on any tap. Tapping Spoon1 switches it from tap input to drag input.
		/// </summary>
		public void OnClickSingle(GameObject go){
			
			FingerScript.HideFinger(finger);
			switch(go.name)
			{
			case "Spoon1":
				DisableTouchAndCollider(spoon1);
				
				EnableDragAndCollider(spoon1);
				break;
			case "Spoon2":
				break;
			}

		}
		
		/// <summary>
		/// Whichever spoon is dragged first decides the tool: its handler slides the other spoon 4
		/// units right, out of play.
		/// </summary>
		private void OnDragBeginAction(SpriteDrag spriteDrag)
		{
			FingerScript.HideFinger(finger);
			
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Popcorn box open.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));
			
			// The progress panel with its stars appears only once a tool is picked.
			transform.Find("Progress").gameObject.SetActive(true);
			
			switch(spriteDrag.gameObject.name)
			{
			case "Spoon1":
				spoon1Action();
				break;
			case "Spoon2":
				spoon2Action();
				break;
			}
		}
		protected override void OnDragAction(SpriteDrag spriteDrag) {
			FingerScript.HideFinger(finger);
			
			switch(spriteDrag.gameObject.name)
			{
			case "Spoon1":
				break;
			case "Spoon2":
				break;
			}
		}
		
		private void OnDragEndAction(SpriteDrag spriteDrag)
		{
			FingerScript.HideFinger(finger);
			switch(spriteDrag.gameObject.name)
			{
			case "Spoon1":
				break;
			case "Spoon2":
				break;
			}
		}
		
		void spoon1Action(){
			// Clears any rotation on spoon1 before it is used.
			spoon1.transform.rotation = Quaternion.Euler(Vector3.zero);
			spoon2.transform.DOBlendableMoveBy(new Vector3(4f,0,0),1f);
		}
		
		void spoon2Action(){
			spoon1.transform.DOBlendableMoveBy(new Vector3(4f,0,0),1f);
		}
		
		/// <summary>
		/// Per-tick driver for mixing. It mirrors the batter for a stirring look and checks which
		/// four-second band time is in to pick a stage.
		/// </summary>
		void mix(){
			xSign = -xSign;
			time += deltaTime;
			Debug.Log("mix time: " + time);
			// The mirror applies only on every third tick. Because xSign flips every tick, the
			// applied sign alternates: tick 3 applies -1 and tick 6 applies +1, so the sprites
			// flip about every 0.3 seconds.
			if( (int)(time/deltaTime) % 3 == 0)
			{
				
				// Scale is set to exactly (±1, 1, 1), replacing any other local scale on the
				// mixture or the bowl's sprite children.
				mixtureInBowl.transform.localScale = new Vector3(xSign,1,1);
				for(int i =0;i<bowl.transform.childCount;i++)
				{
					var child = bowl.transform.GetChild(i).gameObject;
					if(child.GetComponent<SpriteRenderer>() != null )
					{
						child.transform.localScale = new Vector3(xSign,1,1);
					}
					
				}
			}
			
			// The integer part of time/4 is the stage band. For example, time 4.3 gives 1, 8.1
			// gives 2, and 16.0 gives 4. Time grows by 0.1 per tick, so every band is reached in
			// order and nextStep lets each stage fire once.
			if( (int)(time/4f) == 1)
			{
				if(nextStep == 1)
				{
					nextStep = 2;
					
					// The first stage hides every sprite child of the bowl and shows the single
					// combined mixture sprite in their place.
					for(int i =0;i<bowl.transform.childCount;i++)
					{
						var child = bowl.transform.GetChild(i).gameObject;
						if(child.GetComponent<SpriteRenderer>() != null )
						{
							child.GetComponent<SpriteRenderer>().enabled = false;
						}
						
					}
					
					mixtureInBowl.SetActive(true);
					mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
					
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mixture1.png";
					
					transform.Find("Progress/Star1").gameObject.SetActive(true);
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
				}
			}
			else if( (int)(time/4f) == 2)
			{
				if(nextStep == 2)
				{
					nextStep = 3;
					
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mixture3.png";
					
					transform.Find("Progress/Star2").gameObject.SetActive(true);
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its even.mp3"));
				}
				
				
			}
			else if( (int)(time/4f) == 3)
			{
				if(nextStep == 3)
				{
					nextStep = 4;
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mixture5.png";
					
					transform.Find("Progress/Star3").gameObject.SetActive(true);
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
				}
			}
			else if( (int)(time/4f) == 4)
			{
				if(nextStep == 4)
				{
					// Reached after about 16 seconds of total mixing, when the final texture,
					// fourth star and completion effects all fire together.
					mixtureInBowl.GetComponent<DynamicAsset>().url = gameInstance.modulePath + stepPath + "mixture7.png";
					
					transform.Find("Progress/Star4").gameObject.SetActive(true);
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
					ShowNextButton();
					
					// Hides the progress panel through the scheduler instead of immediately, so it
					// remains visible for a moment after the last star.
					ScheduleManager.Schedule(()=>{
						transform.Find("Progress").gameObject.SetActive(false);
					},0.1f,false,1f);
					
					DisableDragAndCollider(spoon1);
					ExitScene(spoon1, Direction.Right);
					
					DisableDragAndCollider(spoon2);
					ExitScene(spoon2, Direction.Right);
					
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
					
					AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
					// Setting 5 means no branch matches again. Ticks still add time until mixing
					// is stopped, but nothing further changes.
					nextStep = 5;
				}
			}
		}

		protected override void OnNextButtonClick() {
			// Continues to step 6.
			GoStep(6, true, true);
		}
		
		void spooning1(){
			spoon1.transform.Find("Spoon1_Normal").gameObject.SetActive(false);
			spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
			
			spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Start");
			Sequence s = DOTween.Sequence();
			
			s.AppendInterval(16f);
			s.AppendCallback(()=>{
				spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Stop");
				spoon1.transform.Find("Spoon1_Normal").gameObject.SetActive(true);
				spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);
				

				AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
				spoon1.transform.DOBlendableMoveBy(new Vector3(8f,0,0),1f);
			});
			
			mix();
		}
		
		void spooning2(){
			spoon2.GetComponent<EllipseLinearAction>().enabled = true;
			
			Sequence s = DOTween.Sequence();
			s.AppendInterval(17f);
			s.AppendCallback(()=>{
				spoon2.GetComponent<EllipseLinearAction>().enabled = false;
				AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
				
				spoon2.GetComponent<DynamicAsset>().url = "pie/1-4/blende2.png";
				spoon2.transform.DOBlendableMoveBy(new Vector3(8f,0,0),1f);
			});
			
			mix();
		}
}
}
