/*
 * Samples a 20 by 20 grid over the sprite's rectangle once and keeps only the opaque cells as
 * local-space points. A point counts as covered when a brush segment passes within brushSize of
 * it. Drawing joins each call to the previous one while a stroke is open, and EndDraw closes the
 * stroke. Progress is covered points divided by sampled points. Init runs lazily from Awake,
 * Progress and Drawing, so any of them may come first.
 */
using System.Collections.Generic;
using UnityEngine;

// 画满了多少：在物体的图上不透明的地方按格子取点，笔刷经过的点算画到了（Progress 0~1）
public class PaintCompleteChecker : MonoBehaviour
{
    // 笔刷半径（世界单位），和画笔的一样
    public float brushSize = 0.5f;

    // 每边取的点数
    private const int gridSize = 20;

    /// <summary>
    /// Local positions in sprite units with the pivot at the origin; null means Init has not run
    /// yet.
    /// </summary>
    private List<Vector3> m_Points;
    private bool[] m_Painted;
    private int m_PaintedCount;
    private bool m_Drawing;
    private Vector3 m_LastPos;

    public float Progress
    {
        get
        {
            Init();
            // A fully transparent sprite yields no points, so Progress reports 0 instead of
            // dividing by zero.
            return m_Points.Count == 0 ? 0 : (float)m_PaintedCount / m_Points.Count;
        }
    }

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (m_Points != null)
        {
            return;
        }
        m_Points = new List<Vector3>();
        Sprite sp = GetComponent<SpriteRenderer>().sprite;
        for (int j = 0; j < gridSize; j++)
        {
            for (int i = 0; i < gridSize; i++)
            {
                // These are cell centres: for a 200 pixel wide sprite, i = 0 gives px = 5 and i =
                // 19 gives px = 195.
                float px = (i + 0.5f) * sp.rect.width / gridSize, py = (j + 0.5f) * sp.rect.height / gridSize;
                // GetPixel needs a readable texture. The sprite's rect offset is added so a sprite
                // packed in an atlas reads its own region.
                if (sp.texture.GetPixel((int)(sp.rect.x + px), (int)(sp.rect.y + py)).a > 0)
                {
                    m_Points.Add(new Vector3((px - sp.pivot.x) / sp.pixelsPerUnit, (py - sp.pivot.y) / sp.pixelsPerUnit, 0));
                }
            }
        }
        m_Painted = new bool[m_Points.Count];
    }

    // screenPos：屏幕坐标；同一笔里和上一点连成线
    public void Drawing(Vector3 screenPos, Camera camera = null)
    {
        Init();
        Vector3 pos = (camera != null ? camera : Camera.main).ScreenToWorldPoint(screenPos);
        pos.z = 0;
        // The first call of a stroke uses a zero-length segment, so only a round dab is tested.
        Vector3 from = m_Drawing ? m_LastPos : pos;
        for (int i = 0; i < m_Points.Count; i++)
        {
            // Covered points are skipped, so m_PaintedCount never exceeds the point count.
            if (m_Painted[i])
            {
                continue;
            }
            // Points are converted to world space on each call, so moving or scaling the object
            // after Init is taken into account; z is flattened to compare in 2D.
            Vector3 p = transform.TransformPoint(m_Points[i]);
            p.z = 0;
            if (DistanceToLine(p, from, pos) <= brushSize)
            {
                m_Painted[i] = true;
                m_PaintedCount++;
            }
        }
        m_Drawing = true;
        m_LastPos = pos;
    }

    // 一笔结束
    public void EndDraw()
    {
        m_Drawing = false;
    }

    private static float DistanceToLine(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float len2 = ab.x * ab.x + ab.y * ab.y;
        // t is the projection of p onto ab, clamped to the segment. For a=(0,0), b=(2,0), p=(3,0):
        // t = 6/4 = 1.5, clamped to 1, which gives a distance of 1 to b.
        float t = len2 > 0 ? Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2) : 0;
        return Vector3.Distance(p, a + ab * t);
    }
}
