using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FullscreenPlaneBackground : MonoBehaviour {
    public Renderer plane;
	// Use this for initialization
	void Start () {
        //Center in the middle of the screen.
        plane.transform.localScale = new Vector3(1, 1, 1);
        Camera camera=GetComponent<Camera>();
        float planeDepth=plane.transform.position.z;
        plane.transform.position=camera.ScreenToWorldPoint(
            new Vector3(Screen.width/2, Screen.height/2, planeDepth));
        
        //Scale it in the X axis and Z axis
        Vector2 screenSize=(Vector2)camera.WorldToScreenPoint(plane.bounds.max);
        // The scale was reset to 1 above, so this is half the screen over the plane's half-size in
        // pixels at unit scale.
        plane.transform.localScale =
            new Vector3((Screen.width/2)/(screenSize.x-Screen.width/2),1,(Screen.height/2)/(screenSize.y-Screen.height/2));
    }
}
