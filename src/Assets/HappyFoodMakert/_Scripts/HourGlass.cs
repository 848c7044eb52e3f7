/*
 * Animates an hourglass. OnStart tweens both halves to their targets over totalTime with DOTween.
 * Update swaps the sand sprite every 0.2 seconds until the tween's completion hides the sand and
 * sets isFinished.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HourGlass : MonoBehaviour {

	public Transform up;
	public Transform upPos;
	public Transform down;
	public Transform downPos;

	public Image sand;

	public float totalTime;

	private bool _isStart;
	private int _step;

	public bool isFinished;

	private float timePass = 0.0f;
	
	// Use this for initialization
	void Start () {
	
	}

	public void OnStart() {
		sand.gameObject.SetActive(true);
		up.DOMove(upPos.position, totalTime);
		down.DOMove(downPos.position, totalTime).OnComplete(()=>{
			sand.gameObject.SetActive(false);
			_isStart = false;
			isFinished = true;
		});
		_isStart = true;
	}

	public int GetPassedTime() {
		return (int)timePass;
	}

	// Update is called once per frame
	void Update () {
		if(!isFinished && _isStart) {
			timePass += Time.deltaTime;
			// _step starts at 0, so the first frame loads hourglass_s1. After that the sprite
			// alternates between s0 and s1 at each 0.2-second step.
			if(timePass >= _step * 0.2) {
				_step += 1;
				sand.overrideSprite = Resources.Load ("hourglass/hourglass_s"+_step % 2, typeof(Sprite)) as Sprite;
			}
		}
	}
}
