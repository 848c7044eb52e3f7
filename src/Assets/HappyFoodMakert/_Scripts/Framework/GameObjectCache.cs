/*
 * Snapshots a GameObject's world position, active flag, DynamicAsset url and SpriteRenderer
 * sorting so they can be put back later. CacheData must run before ResetData.
 */
using UnityEngine;

public class GameObjectCache : MonoBehaviour {

	public Vector3 _postion = Vector3.zero;
	public int _sortingOrder;
	public string _sortingLayerName = "Default";
	public bool _active;
    public string _url = string.Empty;

	public void CacheData() {
		_postion = gameObject.transform.position;
		_active = gameObject.activeSelf;
		// Components that are absent are skipped, so their cached fields keep their defaults.
		DynamicAsset dynamicAsset = gameObject.GetComponent<DynamicAsset>();
		if(dynamicAsset != null) {
			_url = dynamicAsset.url;
		}

		SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(spriteRenderer != null) {
			_sortingOrder = spriteRenderer.sortingOrder;
			_sortingLayerName = spriteRenderer.sortingLayerName;
		}
	}

	public void ResetData() {
		gameObject.transform.position = _postion;
		// Restoring without a prior CacheData moves the object to the origin and deactivates it,
		// because _active defaults to false.
		gameObject.SetActive(_active);

		DynamicAsset dynamicAsset = gameObject.GetComponent<DynamicAsset>();
		if(dynamicAsset != null) {
			dynamicAsset.url = _url;
		}

		SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(spriteRenderer != null) {
			spriteRenderer.sortingOrder = _sortingOrder;
			spriteRenderer.sortingLayerName = _sortingLayerName;
		}
	}
}
