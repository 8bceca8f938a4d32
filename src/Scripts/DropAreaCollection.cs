/*
 * Groups DropAreas and tries them in descending priority order. The list comes from overrideAreas
 * or from a search of descendants. Each drop overload returns the first enabled, active area that
 * accepts, or the collection itself when returnSelf is set.
 */
using UnityEngine;
using System.Collections;

public class DropAreaCollection : DropArea
{
    public DropArea[] overrideAreas;
    public bool useOverriding;

    public float priorityValue;
    public bool returnSelf;

    public bool ignoreProperties;

    /// <summary>
    /// When set, Start runs the full rescan, which also rescans every collected area; otherwise
    /// only this collection's list is rebuilt.
    /// </summary>
    public bool rescanAfterOneFrameAtStart;

    public override float priority { get { return priorityValue; } }

    protected DropArea[] areas;

    protected void Start()
    {
        base.Start();

        if (rescanAfterOneFrameAtStart)
            rescan();
        else
            rescanAreas();
    }

    /// <summary>
    /// Depth-first enumerator that skips the root's own components and yields each descendant's
    /// DropArea components. It stops at a nested DropAreaCollection, which is yielded but not
    /// searched, so its areas are left to it.
    /// </summary>
    protected IEnumerator getAreas(Transform t, bool first = true)
    {

        if (!first)
        {
            foreach (var comp in t.GetComponents<DropArea>())
            {
                yield return comp;
            }
            if (t.GetComponent<DropAreaCollection>() != null)
                yield break;
        }
        foreach (Transform tt in t)
        {
            var currentAreas = getAreas(tt, false);
            while (currentAreas.MoveNext())
            {
                yield return currentAreas.Current;
            }
        }
    }

    public override void rescan()
    {
        rescanAreas();
        foreach (var d in areas)
        {
            d.rescan();
        }
    }

    public void rescanAreas()
    {
        if (useOverriding)
            areas = overrideAreas;
        else
        {
            System.Collections.Generic.List<DropArea> retrieved = new System.Collections.Generic.List<DropArea>();
            var currentAreas = getAreas(transform);
            while (currentAreas.MoveNext())
            {
                retrieved.Add((DropArea)currentAreas.Current);
            }
            areas = retrieved.ToArray();
        }

        // Negating the comparison sorts highest priority first: priorities 1, 5, 3 become 5, 3, 1.
        System.Array.Sort(areas, (d1, d2) => { return -d1.priority.CompareTo(d2.priority); });
    }

    public override DropArea drop(Vector2 point)
    {
        foreach (var d in areas)
        {
            // Skips removed, disabled or inactive areas, and this collection itself when it
            // appears in overrideAreas.
            if (d != null && d != this && d.enabled && d.gameObject.activeSelf)
            {
                var r = d.drop(point);
                if (r != null)
                {
                    return returnSelf ? this : r;
                }
            }
        }
        return null;
    }
    public override DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type)
    {
        // This collection's own type filter applies before any child is tried.
        bool canBeIn = types.Length == 0;
        foreach (InputHighlighterButton.DraggingType t in types)
        {
            if (t == type)
            {
                canBeIn = true;
                break;
            }
        }
        if (!canBeIn)
            return null;

        foreach (var d in areas)
        {
            if (d != null && d != this && d.enabled && d.gameObject.activeSelf)
            {
                var r = d.drop(point, type);
                if (r != null)
                {
                    return returnSelf ? this : r;
                }
            }
        }
        return null;
    }

    public override DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
    {
        // With ignoreProperties the properties are dropped and only the type path is used.
        // Otherwise no own filter applies here and each child checks properties and type itself.
        if (ignoreProperties)
        {
            return drop(point, type);
        }
        foreach (var d in areas)
        {
            if (d != null && d != this && d.enabled && d.gameObject.activeSelf)
            {
                var r = d.drop(point, type, properties);
                if (r != null)
                {
                    return returnSelf ? this : r;
                }
            }
        }
        return null;
    }
}
