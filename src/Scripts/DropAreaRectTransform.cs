/*
 * Hit-tests a screen point against a UI RectTransform using the camera of the parent Canvas, read
 * once in Awake. Awake needs a Canvas above this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class DropAreaRectTransform : DropArea
{
    public RectTransform rectTransform;
    public RectTransform areaRect;
    public float priorityValue;

    public override float priority { get { return priorityValue; } }

    protected Camera canvasCamera;

    protected void Awake()
    {
        canvasCamera = GetComponentInParent<Canvas>().worldCamera;
    }

    public override DropArea drop(Vector2 point)
    {
        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();
        // When areaRect is set, the point must also lie inside it, which clips the accepted region
        // to that rectangle.
        if (areaRect != null)
        {
            if(!RectTransformUtility.RectangleContainsScreenPoint(areaRect, point, canvasCamera))
                return null;
        }
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, point, canvasCamera) ? this : null;
    }
}
