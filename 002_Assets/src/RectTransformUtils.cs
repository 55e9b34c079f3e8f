using UnityEngine;
using System;

public static class RectTransformUtils
{
    /// <summary>
    /// Compares the point in the rect's local space against the rect's bounds in that space, so
    /// the result accounts for the pivot.
    /// </summary>
    public static bool ContainsPoint(Vector3 point, RectTransform trans)
    {
        point = trans.InverseTransformPoint(point);
        return (point.x >= trans.rect.xMin && point.x <= trans.rect.xMax) &&
                (point.y >= trans.rect.yMin && point.y <= trans.rect.yMax);
    }

    /// <summary>
    /// Picks uniformly between the world-space corners of the rect; with rotation this is the
    /// axis-aligned box of those two corners.
    /// </summary>
    public static Vector3 GetRandomContainedPoint(RectTransform trans)
    {
        

        return new Vector3(
                UnityEngine.Random.Range(trans.TransformPoint(trans.rect.min).x, trans.TransformPoint(trans.rect.max).x),
                UnityEngine.Random.Range(trans.TransformPoint(trans.rect.min).y, trans.TransformPoint(trans.rect.max).y)
                );

    }
}
