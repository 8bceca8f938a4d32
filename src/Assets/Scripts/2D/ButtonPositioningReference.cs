/*
 * Places a MyButton at the screen-space projection of a world Transform, using the main camera
 * when none is set; setup must run after Awake.
 */
using UnityEngine;

public class ButtonPositioningReference : MonoBehaviour
{

    public Transform reference;
    public MyButton button { get; protected set; }
    public Camera referenceCamera;

    protected void Awake()
    {
        button = GetComponent<MyButton>();

        if (referenceCamera == null)
        {
            referenceCamera = Camera.main;
        }
    }

    public void setup()
    {
        button.position = referenceCamera.WorldToScreenPoint(reference.position);
    }
}
