/*
 * Forwards drop tests to the DropArea on a Character found under baby. When reference is 0 or
 * more, it uses the Reference child with that number instead. Priority and drops follow that child
 * area, and while none is found priority is negative infinity, so a descending sort puts this area
 * last.
 */
using UnityEngine;

public class DropAreaBaby : DropArea
{
    public Transform baby;
    protected Character child;
    protected DropArea childCollider;

    /// <summary>
    /// Negative means the Character's own transform holds the target area.
    /// </summary>
    public int reference = -1;

    public override float priority { get 
        {
            if (child == null)
                child = baby.GetComponentInChildren<Character>();
            if (child == null)
                return float.NegativeInfinity;
            if (childCollider == null)
                rescan();
            if (childCollider == null)
                return float.NegativeInfinity;
            return childCollider.priority; } }

    protected void Start()
    {
        base.Start();
        rescan();
    }

    /// <summary>
    /// Resolves and caches the character and the target area. A target found once is kept on later
    /// rescans; only a null one is looked up again.
    /// </summary>
    public override void rescan()
    {
        if (child == null)
            child = baby.GetComponentInChildren<Character>();
        if (child == null)
            return;

        var childTransform = child.transform;

        if (reference >= 0)
        {
            var references = baby.GetComponentsInChildren<Reference>();
            foreach (var r in references)
            {
                if (r.reference == reference)
                {
                    childTransform = r.transform;
                    // Records this area on the matching Reference.
                    r.referenced = this.transform;
                    break;
                }
            }
        }

        if (childCollider == null)
            childCollider = childTransform.GetComponent<DropArea>();
        if (childCollider)
        {
            var selector = GetComponent<AreaSelector>();
            // An AreaSelector on this object is pointed at the resolved target.
            if (selector != null)
            {
                selector.target = childCollider.transform;
            }
        }


        if (childCollider)
            childCollider.rescan();
    }

    public override DropArea drop(Vector2 point)
    {
        if (childCollider == null)
            rescan();
        if (childCollider == null)
            return null;
        return childCollider.drop(point);
    }
    /// <summary>
    /// Applies this area's own type filter, where an empty types array accepts all, and lets the
    /// child area run its own checks.
    /// </summary>
    public override DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type)
    {
        if (childCollider == null)
            rescan();
        if (childCollider == null)
            return null;
        foreach (InputHighlighterButton.DraggingType t in types)
        {
            if (t == type)
                return childCollider.drop(point, type);
        }

        if (types.Length == 0)
            return childCollider.drop(point, type);
        else
            return null;
    }

    /// <summary>
    /// Properties are not checked here but are passed to the child area with the type.
    /// </summary>
    public override DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
    {
        if (childCollider == null)
            rescan();
        if (childCollider == null)
            return null;
        foreach (InputHighlighterButton.DraggingType t in types)
        {
            if (t == type)
                return childCollider.drop(point, type, properties);
        }

        if (types.Length == 0)
            return childCollider.drop(point, type, properties);
        else
            return null;
    }
}
