/*
 * Accepts a drop only inside a screen-space circle around penzoloso's center, with priority taken
 * from an inspector value.
 */
using UnityEngine;

public class DropAreaPenzolosoInput : DropArea
{
    public PenzolosoInput penzoloso;
    public float priorityValue;

    public override float priority
    {
        get { return priorityValue; }
    }

    public override DropArea drop(Vector2 point)
    {
        Vector2 center = penzoloso.inputCamera.WorldToScreenPoint(penzoloso.center.position);
        Vector2 reference = penzoloso.inputCamera.WorldToScreenPoint(penzoloso.reference.position);

        // The radius is the on-screen center-to-reference distance plus extraArea times the screen
        // height: 100 px and 0.1 at 1080 px give 208 px.
        float distance = (center - reference).magnitude + penzoloso.extraArea * Screen.height;

        if ((point - center).magnitude > distance)
            return null;
        return this;
    }
}
