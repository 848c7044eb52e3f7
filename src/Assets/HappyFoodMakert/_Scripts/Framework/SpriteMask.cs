using UnityEngine;

// 遮罩（不是 Unity 的 SpriteMask）：只显示 maskSize（物体本地坐标）这块，
// 把它在世界里的范围 (xMin, yMin, xMax, yMax) 交给 maskMaterials 的 _ClipRect
public class SpriteMask : MonoBehaviour
{
    public Rect maskSize;

    public Material[] maskMaterials = new Material[1];

    void LateUpdate()
    {
        Vector3 a = transform.TransformPoint(new Vector3(maskSize.xMin, maskSize.yMin, 0));
        Vector3 b = transform.TransformPoint(new Vector3(maskSize.xMax, maskSize.yMax, 0));
        Vector4 rect = new Vector4(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        foreach (Material mat in maskMaterials)
        {
            if (mat != null)
            {
                mat.SetVector("_ClipRect", rect);
            }
        }
    }
}
