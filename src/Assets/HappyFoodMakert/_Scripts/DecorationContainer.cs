/*
 * Restacks child transforms along z so that each later sibling sits 0.001 below the one before;
 * for example, child 2 ends at parent z minus 0.002.
 */
using UnityEngine;

public class DecorationContainer : MonoBehaviour {

	void Start () {
	
	}

	public void RefreshChildZPosition(){

		for (int i = 0; i < this.transform.childCount; i++)
        {
			var t = this.transform.GetChild(i);
            var tmp_position = t.position;
            tmp_position.z = this.transform.position.z - i * 0.001f;
            t.position = tmp_position;
        }
	}
}
