/*
 * Scales a TextMeshPro font so the text keeps its size relative to the on-screen height of its
 * RectTransform. Start caches the base font size and the parent canvas, completeUpdate measures
 * the rect's height in screen pixels into param, and update turns that into a font size. Update
 * measures again only when the canvas transform is flagged as changed and the screen size or
 * canvas scale really differs, while resize blends in an extra enlargement.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
[RequireComponent(typeof(RectTransform))]
public class ResizeTextPro : MonoBehaviour {

    /// <summary>
    ///How much the font will increase in size.
    /// </summary>
    public float resizeFactor=1.3f;
    /// <summary>
    /// What's it's the current resize factor.
    /// </summary>
    protected float factor=1;

    /// <summary>
    ///Base font size.
    /// </summary>
    protected float fontSize;

    /// <summary>
    ///Used to adjust the scale factor.
    /// </summary>
    public float naturalSizeRect;

    protected TMP_Text text;
    protected RectTransform rect;

    protected Camera canvasCamera;
    protected float distance;
    protected Canvas canvas;

    protected Vector2 oldSize;

    protected Vector3 oldCanvasSize;

    protected float param;

    protected void Start() {
        text = GetComponent<TMP_Text>();
        rect = GetComponent<RectTransform>();
        fontSize = text.fontSize;

        canvas = GetComponentInParent<Canvas>();
        canvasCamera = canvas.worldCamera;
        distance = canvas.planeDistance;

        oldSize = new Vector2(Screen.width, Screen.height);

        oldCanvasSize = canvas.transform.lossyScale;
        completeUpdate();
    }

    protected void Update() {
        if(!canvas.transform.hasChanged)
            return;

        Vector2 newSize = new Vector2(Screen.width, Screen.height);
        Vector3 newCanvasScale = canvas.transform.lossyScale;
        if(newSize == oldSize && newCanvasScale == oldCanvasSize)
            return;

        oldCanvasSize = newCanvasScale;
        oldSize = newSize;

        completeUpdate();
    }

    protected void completeUpdate() {
        Vector3[] localCorners = new Vector3[4];
        rect.GetWorldCorners(localCorners);

        Vector3 worldTopLeft = localCorners[0];
        Vector3 worldBotLeft = new Vector3();
        // Takes the first later corner whose y differs from corner 0, which gives the other end of
        // a vertical edge.
        for(int i=1; i<4;++i) {
            if(localCorners[i].y != worldTopLeft.y) {
                worldBotLeft = localCorners[i];
                break;
            }
        }

        worldTopLeft.z += distance;
        worldBotLeft.z += distance;

        // param is the first corner's screen y minus the second one's, so its sign depends on
        // corner order.
        param = (canvasCamera.WorldToScreenPoint(worldTopLeft) -
            canvasCamera.WorldToScreenPoint(worldBotLeft)).y;

        update();
    }

    /// <summary>
    /// Mathf.Abs removes param's sign: base 36, factor 1, a rect 100 px tall and naturalSizeRect
    /// 200 give a font size of 18.
    /// </summary>
    protected void update() {
        //Adjust the screen size according to the factor and resize factor.
        text.fontSize = Mathf.Abs(fontSize*factor*param/naturalSizeRect);
    }
    public void resize(float f) {
        // resize can arrive before Start, so Start runs here to fill text and the canvas fields.
        if(text == null)
            Start();
        // Lerp clamps f to 0..1, so with resizeFactor 1.3, f 0.5 gives 1.15 and f 2 gives 1.3.
        factor = Mathf.Lerp(1, resizeFactor, f);
        update();
    }
}
