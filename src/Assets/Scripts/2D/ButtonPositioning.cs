/*
 * Slides a MyButton sideways from a reference button. setup captures the reference's position and
 * size once. expansion then interpolates between that point and a point further right, at a
 * distance built from both buttons' widths and a spacing term. directPosition switches both the
 * reading and the writing between Transform positions and MyButton.position. A call to expansion
 * before setup only records the factor.
 */
using UnityEngine;

public class ButtonPositioning : MonoBehaviour
{

    public MyButton reference;
    public float selfSize = 0.5f, refSize = 0.5f;
    public float interSize = 1f;
    public float multiplier = 1f;
    public bool enableInStart;
    protected MyButton button;
    protected Vector2 refPosition;
    protected Rect iconSize;
    protected float iconInterSpace;
    public Transform copyPositionOnDisabling;
    public bool directPosition;

    protected void Start()
    {
        if (enableInStart)
        {
            setup();
            SendMessageUpwards("resendGuiSetup", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void OnDisable()
    {
        if (copyPositionOnDisabling)
        {
            copyPositionOnDisabling.position = transform.position;
        }
    }

    public void setup()
    {
        button = GetComponent<MyButton>();
        if (directPosition)
        {
            refPosition = reference.transform.position;
        }
        else
        {
            refPosition = reference.position;
        }
        iconSize = reference.size;
    }

    /// <summary>
    /// Stores the spacing term and replays the last expansion factor, so the button moves to match
    /// the new spacing.
    /// </summary>
    protected void resizeIconInterSpace(float space)
    {
        iconInterSpace = space;
        expansion(exp);
    }

    protected float exp = 1f;
    public void expansion(float expansion)
    {
        exp = expansion;

        // Until setup has cached the button, only the factor is kept, for a later
        // resizeIconInterSpace call to replay.
        if (button == null)
        {
            return;
        }

        // Example: selfSize 0.5 × width 100, refSize 0.5 × icon width 80 and interSize 1 × spacing
        // 10 give 50 + 40 + 10 = 100. With multiplier 1 and expansion 0.5, the button sits 50
        // units right of the reference.
        float space = (selfSize * button.size.width) + (refSize * iconSize.width) + (interSize * iconInterSpace);
        space *= multiplier;

        if (directPosition)
        {
            button.transform.position = Vector2.Lerp(refPosition, refPosition + Vector2.right * space, expansion);
        }
        else
        {
            button.position = Vector2.Lerp(refPosition, refPosition + Vector2.right * space, expansion);
        }
    }
}
