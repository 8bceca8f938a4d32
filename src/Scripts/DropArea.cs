/*
 * Abstract drop target. The overloads first check the dragged item's properties, then its dragging
 * type, and finally the subclass's point test. Each returns the area that accepted the drop or
 * null.
 */
using UnityEngine;
using System.Linq;

public abstract class DropArea : MonoBehaviour
{
    public abstract float priority { get; }

    public InputHighlighterButton.DraggingType[] types;

    public SlotObject.Property[] slotProperties;

    public abstract DropArea drop(Vector2 point);

    /// <summary>
    /// Every requested property must appear in slotProperties; an empty properties array always
    /// passes to the type check.
    /// </summary>
    public virtual DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
    {
        foreach (var p in properties)
        {
            bool found = false;
            foreach (var option in slotProperties)
                if (option == p)
                {
                    found = true;
                    break;
                }
            if (!found)
                return null;
        }
        return drop(point, type);
    }

    public virtual DropArea drop(Vector2 point, InputHighlighterButton.DraggingType type)
    {
        // An empty types array accepts every dragging type.
        if (types.Length == 0 || types.Contains(type))
            return drop(point);
        else
            return null;
    }

    public virtual void rescan()
    {
    }

    protected void Start()
    {
    }
}
