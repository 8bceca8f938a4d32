/*
 * Abstract base for the text formatters: arrow settings, an abstract rawText, and virtual hooks
 * whose default textColor returns black and ignores writes.
 */
using UnityEngine;

public abstract class FontFormatterBase : MonoBehaviour
{

    public bool addArrow;
    public int arrowNumber = 1;

    public virtual Color textColor
    {
        get
        {
            return Color.black;
        }
        set
        {
        }
    }

    public abstract string rawText
    {
        get;
        set;
    }

    public virtual void changeArrowMaterial()
    {
    }

    public virtual void showAll()
    {
    }
}
