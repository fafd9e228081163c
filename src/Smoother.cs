using System;
using UnityEngine;

/// <summary>
/// Subdivides a track line: each segment gets factor evenly spaced points in between, so n points
/// become (n - 1) * (factor + 1) + 1 and both ends are kept.
/// </summary>
public static class Smoother
{
    public static Vector3[] SmoothArray(Vector3[] points, int factor)
    {
        if (points == null || points.Length < 2 || factor < 1)
            return points == null ? null : (Vector3[]) points.Clone();
        int steps = factor + 1;
        Vector3[] result = new Vector3[(points.Length - 1) * steps + 1];
        int k = 0;
        for (int i = 0; i < points.Length - 1; i++)
        {
            Vector3 p1 = points[i];
            Vector3 p2 = points[i + 1];
            // Missing neighbours past the ends are mirrored, so the curve leaves each end along
            // its first and last segment.
            Vector3 p0 = i > 0 ? points[i - 1] : p1 * 2 - p2;
            Vector3 p3 = i + 2 < points.Length ? points[i + 2] : p2 * 2 - p1;
            for (int s = 0; s < steps; s++)
            {
                float t = s / (float) steps;
                Vector3 c = CatmullRom(p0, p1, p2, p3, t);
                // X is spread linearly along the segment, so the terrain rows keep an even step;
                // only the height and depth follow the curve.
                c.x = p1.x + (p2.x - p1.x) * t;
                result[k++] = c;
            }
        }
        result[k] = points[points.Length - 1];
        return result;
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return ((p1 * 2) + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * t2 + (p1 * 3 - p0 - p2 * 3 + p3) * t3) * 0.5f;
    }
}
