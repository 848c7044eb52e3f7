/*
 * At start it copies the reference canvas scale times 100 onto this object, only once, so later
 * changes to the canvas scale are not followed.
 */
using UnityEngine;

// 2D 场景层跟随 UI 画布缩放：画布缩放 ×100（100 像素/单位）即本层缩放
public class Native2DLayerScaler : MonoBehaviour
{
    public Transform referenceCanvas;

    void Start()
    {
        if (referenceCanvas != null)
        {
            transform.localScale = referenceCanvas.transform.localScale * 100f;
        }
    }
}
