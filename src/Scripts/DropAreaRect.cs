/*
 * Accepts a point inside a fixed rect given in the same coordinates as the point.
 */
using UnityEngine;

public class DropAreaRect : DropArea
{
    public Rect rect;
    public float priorityValue;

    public override float priority { get { return priorityValue; } }

    public override DropArea drop(Vector2 point)
    {
        return rect.Contains(point) ? this : null;
    }
}
