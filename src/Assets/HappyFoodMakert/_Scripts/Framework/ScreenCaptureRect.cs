/*
 * Builds a texture in software. For each pixel of outPutPainter's canvas it finds the world point
 * at that pixel's centre, composites the target sprites there, and hands the result to
 * SetSourceTexture. Renderers are collected on every call and ordered back to front.
 * TransparentPercent reuses Sample on a 32 by 32 grid over a target's world bounding box; the
 * value stored when a target is added is the baseline that GetErasePercent compares against later.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 截图：把目标物体显示的样子（画布所在的那块屏幕）截到 outPutPainter 的画布上。
// 目标加入时记下它透明的比例，之后能算出它被擦掉（吃掉）了多少
public class ScreenCaptureRect : MonoBehaviour
{
    public RenderTexturePainter outPutPainter;

    // 算透明比例时每边取的点数
    private const int checkSize = 32;

    /// <summary>
    /// Adding a target again lists it twice, so its renderers are composited twice in Capture.
    /// </summary>
    private List<Transform> m_Targets = new List<Transform>();
    /// <summary>
    /// Baselines survive ClearAllCaptureTarget, so a target added again keeps its first baseline
    /// until ClearAllTransparentPercent runs.
    /// </summary>
    private Dictionary<Transform, float> m_TransparentPercents = new Dictionary<Transform, float>();

    public void AddCaptureTarget(Transform target)
    {
        m_Targets.Add(target);
        if (!m_TransparentPercents.ContainsKey(target))
        {
            m_TransparentPercents[target] = TransparentPercent(target);
        }
    }

    public void ClearAllCaptureTarget()
    {
        m_Targets.Clear();
    }

    public void ClearAllTransparentPercent()
    {
        m_TransparentPercents.Clear();
    }

    public void Capture()
    {
        Texture2D canvas = outPutPainter.texture;
        Transform output = outPutPainter.transform;
        Sprite sp = outPutPainter.GetComponent<SpriteRenderer>().sprite;
        List<SpriteRenderer> renderers = Renderers(m_Targets);
        // A fresh texture is built on every call, costing width × height samples times the number
        // of renderers.
        Texture2D shot = new Texture2D(canvas.width, canvas.height);
        for (int y = 0; y < canvas.height; y++)
        {
            for (int x = 0; x < canvas.width; x++)
            {
                // With pivot (50, 50) and 100 pixels per unit, canvas pixel (0, 0) samples local
                // point (−0.495, −0.495) on the output sprite.
                Vector3 world = output.TransformPoint(new Vector3((x + 0.5f - sp.pivot.x) / sp.pixelsPerUnit, (y + 0.5f - sp.pivot.y) / sp.pixelsPerUnit, 0));
                shot.SetPixel(x, y, Sample(renderers, world));
            }
        }
        // Apply uploads the SetPixel writes; without it they would not be shown.
        shot.Apply();
        outPutPainter.SetSourceTexture(shot);
    }

    // 目标比加入时多透明了多少：0 没变，1 全透明
    public float GetErasePercent(Transform target)
    {
        // The dictionary indexer throws KeyNotFoundException for a target that was never added or
        // whose baseline was cleared.
        float start = m_TransparentPercents[target];
        // Newly transparent area is rescaled to the part that was opaque at the start: start 0.25
        // and now 0.625 gives (0.625 − 0.25) / 0.75 = 0.5. A target that started fully transparent
        // reports 1.
        return start >= 1 ? 1 : (TransparentPercent(target) - start) / (1 - start);
    }

    // 目标所占的矩形里透明的比例
    private float TransparentPercent(Transform target)
    {
        List<SpriteRenderer> renderers = Renderers(new List<Transform> { target });
        if (renderers.Count == 0)
        {
            // No visible sprite counts as fully transparent.
            return 1;
        }
        // The box is the union of each sprite's four bounds corners transformed to world space, so
        // rotated sprites are fully enclosed.
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue);
        foreach (SpriteRenderer r in renderers)
        {
            Bounds b = r.sprite.bounds;
            foreach (Vector3 corner in new[] { b.min, b.max, new Vector3(b.min.x, b.max.y), new Vector3(b.max.x, b.min.y) })
            {
                Vector3 p = r.transform.TransformPoint(corner);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
        }
        int transparent = 0;
        for (int j = 0; j < checkSize; j++)
        {
            for (int i = 0; i < checkSize; i++)
            {
                Vector3 world = new Vector3(min.x + (i + 0.5f) * (max.x - min.x) / checkSize, min.y + (j + 0.5f) * (max.y - min.y) / checkSize);
                // Cells are tested at their centres; empty parts of the box around the sprite
                // count as transparent, so the baseline is rarely 0.
                if (Sample(renderers, world).a <= 0)
                {
                    transparent++;
                }
            }
        }
        return (float)transparent / (checkSize * checkSize);
    }

    // 目标下显示着的图，从后往前画
    private static List<SpriteRenderer> Renderers(List<Transform> targets)
    {
        // Only enabled renderers with a sprite count, and inactive children are left out by
        // GetComponentsInChildren's default. Lower sortingOrder comes first, and within one order
        // a larger z comes first.
        return targets.SelectMany(t => t.GetComponentsInChildren<SpriteRenderer>())
            .Where(r => r.enabled && r.sprite != null)
            .OrderBy(r => r.sortingOrder).ThenByDescending(r => r.transform.position.z).ToList();
    }

    // 世界坐标这一点看到的颜色
    private static Color Sample(List<SpriteRenderer> renderers, Vector3 world)
    {
        Color c = Color.clear;
        foreach (SpriteRenderer r in renderers)
        {
            Sprite sp = r.sprite;
            Vector3 local = r.transform.InverseTransformPoint(world);
            // A world point maps to sprite pixels as local units times pixels per unit plus the
            // pivot; points outside the sprite rect add nothing.
            float px = local.x * sp.pixelsPerUnit + sp.pivot.x, py = local.y * sp.pixelsPerUnit + sp.pivot.y;
            if (px < 0 || py < 0 || px >= sp.rect.width || py >= sp.rect.height)
            {
                continue;
            }
            // The nearest pixel is taken by truncation, offset by the rect origin for atlas
            // sprites.
            Color s = sp.texture.GetPixel((int)sp.rect.x + (int)px, (int)sp.rect.y + (int)py);
            // The renderer tint multiplies both alpha and colour.
            float a = s.a * r.color.a;
            if (a <= 0)
            {
                continue;
            }
            // Source-over blending: the new alpha is a + old alpha × (1 − a), so two layers at 0.5
            // give 0.75. Colours are weighted by their alphas and divided by outA, so c holds
            // straight colour, not premultiplied colour.
            float outA = a + c.a * (1 - a);
            c = new Color((s.r * r.color.r * a + c.r * c.a * (1 - a)) / outA,
                          (s.g * r.color.g * a + c.g * c.a * (1 - a)) / outA,
                          (s.b * r.color.b * a + c.b * c.a * (1 - a)) / outA, outA);
        }
        return c;
    }
}
