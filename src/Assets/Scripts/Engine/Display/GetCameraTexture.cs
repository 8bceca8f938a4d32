/*
 * Renders the reference camera once into a new width-by-height texture with a 16-bit depth buffer,
 * shows it as this renderer's main texture, then deactivates the camera.
 */
using UnityEngine;

public class GetCameraTexture: MonoBehaviour {
    public Camera referenceCamera;
    public int width;
    public int height;

    protected RenderTexture texture;
    // Use this for initialization
    void Start() {
        texture=new RenderTexture(width, height, 16);
        referenceCamera.gameObject.SetActive(true);
        referenceCamera.targetTexture = texture;
        referenceCamera.Render();
        GetComponent<Renderer>().material.mainTexture=texture;
        referenceCamera.gameObject.SetActive(false);
    }
}
