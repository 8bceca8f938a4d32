/*
 * Drives a swipeable bar of hair icons for a baby character. On enable it lays out the available
 * icons at xDistance spacing and fades the bar in while input is blocked, then registers it on the
 * back stack. Going back fades the bar out and deactivates the object. Dragging scrolls the icons
 * horizontally within clamped bounds. Picking an icon changes the character's hair and refreshes
 * the icon states. On its first run it also sends the screen-space fade band of two rect
 * transforms to shaders as global values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class HairBar : MonoBehaviour, IBackStack, TouchGesture.ITouchGesture, DragGesture.IDragGesture
{
    public CharacterHairSetup[] setups;
    public Transform baby;
    public InputObject[] inputs;
    public float xDistance = 50;
    public float xSwipeCorrection = 50;
    public float fadeTime = 1;
    public RectTransform startFade;
    public RectTransform stopFade;
    protected HairIcon[] icons;
    protected CharacterGenerateChild characterGenerateChild;
    protected InputStack inputStack;
    protected BackStack backStack;
    protected Canvas canvas;

    /// <summary>
    /// Number of icons shown by the last full setup; it limits how far the bar can scroll.
    /// </summary>
    protected int n;

    /// <summary>
    /// Returns the leftmost or rightmost screen x of the rect's four world corners, as a fraction
    /// of screen width; a corner at pixel 540 on a 1080-wide screen gives 0.5.
    /// </summary>
    protected float getXElement(RectTransform rect, bool min)
    {
        Vector3[] vecs = new Vector3[4];
        rect.GetWorldCorners(vecs);
        Camera camera = Camera.main;
        var list = vecs.Select(c => camera.WorldToScreenPoint(c).x);
        return (min ? list.Min() : list.Max()) / Screen.width;
    }

    /// <summary>
    /// Icons and the hair generator are found only on the first enable; each enable does a full
    /// layout and restarts the fade-in, stopping any fade still running.
    /// </summary>
    public void OnEnable()
    {
        if (icons == null)
        {
            icons = GetComponentsInChildren<HairIcon>();
            characterGenerateChild = baby.GetComponentInChildren<CharacterGenerateChild>();
        }
        setupIcons(false);
        StopAllCoroutines();
        StartCoroutine(setupInOut(true));
    }

    /// <summary>
    /// Alpha follows elapsed time over fadeTime on every child Image, inactive ones included;
    /// halfway through, alpha is 0.5 in both directions, and the final loop sets an exact 0 or 1
    /// because the last frame stops short of the end.
    /// </summary>
    protected IEnumerator fade(bool fadeIn)
    {
        var images = GetComponentsInChildren<Image>(true);
        float starting = Time.time;
        while (Time.time - starting < fadeTime)
        {
            foreach (var image in images)
            {
                var color = image.color;
                var p = (Time.time - starting) / fadeTime;
                color.a = Mathf.Clamp01((fadeIn) ? p : (1 - p));
                image.color = color;
            }
            yield return null;
        }
        foreach (var image in images)
        {
            var color = image.color;
            color.a = Mathf.Clamp01((fadeIn) ? 1 : 0);
            image.color = color;
        }
    }

    /// <summary>
    /// The first run caches the stacks and canvas and sends the fade band to shaders; later runs
    /// reuse them.
    /// </summary>
    protected IEnumerator setupInOut(bool starting)
    {
        if (inputStack == null)
        {
            var swapScene = SwapScene.GetScene(transform);
            inputStack = swapScene.inputStack;
            backStack = BackStack.getBackStack();
            canvas = GetComponent<Canvas>();

            float start = getXElement(startFade, true);
            float stop = getXElement(stopFade, false);
            // fadeSize is the on-screen width of stopFade, taken from its left and right edges.
            float fadeSize = Mathf.Abs(getXElement(stopFade, true) - stop);
            Shader.SetGlobalFloat("_StartFade", start);
            Shader.SetGlobalFloat("_StopFade", stop);
            Shader.SetGlobalFloat("_FadeSize", fadeSize);
        }
        // Input is blocked for the whole fade; when closing, the object is deactivated only after
        // the fade finishes.
        inputStack.disableInputs((List<InputObject>)null, true);
        if (starting)
        {
            backStack.addToStack(this);
        }
        yield return StartCoroutine(fade(starting));
        inputStack.enableInputs();
        if (starting)
        {
            inputStack.disableInputs(inputs, false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A full setup (fast false) shows only icons with a usable hair and places them by their index
    /// among the shown ones, so with xDistance 50 the third shown icon sits at 100; a fast call
    /// only refreshes states.
    /// </summary>
    public void setupIcons(bool fast = true)
    {
        if (!fast) n = 0;
        foreach (var icon in icons)
        {
            if (!fast)
            {
                var activated = icon.setupIcon();
                icon.gameObject.SetActive(activated);
                if (activated)
                {
                    var moveIcon = icon.GetComponent<MoveIcon>();
                    moveIcon.currentX = xDistance * n++;
                }
            }
            icon.refreshIcon();
        }
    }

    /// <summary>
    /// Applies the first hair of the chosen info and refreshes the icons without laying them out
    /// again.
    /// </summary>
    public void setupHair(ObjectViewerInfo info)
    {
        characterGenerateChild.changeHair(info.hairList[0]);
        setupIcons(true);
    }

    public void close()
    {
        backStack.goBack(this);
    }

    /// <summary>
    /// Starts the fade-out rather than hiding the bar at once.
    /// </summary>
    bool IBackStack.back()
    {
        StopAllCoroutines();
        StartCoroutine(setupInOut(false));
        return true;
    }

    void TouchGesture.ITouchGesture.act()
    {
        close();
    }

    protected float swipePosition;

    /// <summary>
    /// At drag start the first active icon's x becomes the base offset; the pixel delta is divided
    /// by the canvas scale factor.
    /// </summary>
    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
    {
        if (info.start)
        {
            foreach (var icon in icons)
            {
                if (icon.isActiveAndEnabled)
                {
                    swipePosition = icon.GetComponent<MoveIcon>().currentX;
                    break;
                }
            }
        }
        var xDelta = swipePosition + info.delta.x / canvas.scaleFactor;
        // The offset is kept between -n*xDistance + xSwipeCorrection (capped at 0) and 0; for
        // example, n 6, xDistance 50 and correction 50 allow -250 to 0.
        xDelta = Mathf.Clamp(xDelta, Mathf.Min(-n * xDistance + xSwipeCorrection, 0), 0);
        int i = 0;
        // Shown icons are laid out again from the offset at xDistance spacing, in order.
        foreach (var icon in icons)
        {
            if (icon.isActiveAndEnabled)
            {
                var moveIcon = icon.GetComponent<MoveIcon>();
                moveIcon.currentX = xDistance * i++ + xDelta;
            }
        }
    }
}
