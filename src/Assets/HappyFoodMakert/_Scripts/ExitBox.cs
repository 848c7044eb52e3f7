/*
 * Quit-confirmation box: Show pops bg in from zero scale, No shrinks it and then hides the object,
 * and Yes quits the application.
 */
using UnityEngine;
using DG.Tweening;

public  class ExitBox : MonoBehaviour {
	public Transform bg;

	public void Show(){
		gameObject.SetActive (true);
		bg.localScale = Vector3.zero;
		bg.DOScale (Vector3.one, 0.5f);
	}

	public void OnNoClick(){
		bg.DOScale (Vector3.zero, 0.5f).OnComplete(()=>{
			gameObject.SetActive(false);
		});
	}

	public void OnYesClick(){
		Application.Quit ();
	}


	void Start () {
		
	}
	
	void Update () {
	
	}
}
