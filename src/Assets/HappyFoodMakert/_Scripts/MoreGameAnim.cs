/*
 * Plays a click sound and a short scale pulse when a single-pointer press lands on this object's
 * 2D collider rather than on UI. The hit test casts a zero-length ray at the pointer's world
 * position.
 */
using UnityEngine;
using DG.Tweening;

public class MoreGameAnim : MonoBehaviour {
    /// <summary>
    /// Captured from localScale.x on the first click, where 0 means not yet captured. Each pulse
    /// therefore returns to the original size even after an interrupted one.
    /// </summary>
    private float _baseScale;

	public float changeScale=0.07f;

    public float during = 0.4f;

    void Update () {
        if (Input.touchCount < 2 && Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI() && IsInputHitMoregame()) {
			AudioManager.Instance.PlaySoundEffect ("UI/button_common");
            if (_baseScale == 0) {
                _baseScale = transform.localScale.x;
            }
            // Killing the running pulse stops rapid clicks from stacking scale offsets.
            transform.DOKill();
			
            Sequence sq = DOTween.Sequence();
			
            // With base 1 and changeScale 0.07, the object grows to 1.07 over 0.2s, then returns
            // to (1, 1, 1).
            sq.Append(transform.DOScale(_baseScale * (1 + changeScale), during / 2));
            sq.Append(transform.DOScale(new Vector3(_baseScale, _baseScale, 1), during / 2));
            sq.Play();
        }
	}

    private bool IsInputHitMoregame() {
        RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, LayerMask.NameToLayer("Everything"));

        foreach (RaycastHit2D hit in hits) {
            if (hit && hit.collider.gameObject == gameObject) {
                return true;
            }
        }

        return false;
    }
}
