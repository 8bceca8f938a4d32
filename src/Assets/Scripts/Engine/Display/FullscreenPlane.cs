using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FullscreenPlane : MonoBehaviour {
    public Renderer plane;
    public bool extraSize=true;
    public bool flip;

    // If left to negative, it forces full screen.
    // If set at something else, it decreases the plane until the percent is
    // reached,. 
    public float heightPercent=-1;

    // Works like heightPercent, only for width. It can be used to adjust to
    // cut off or not the borders of the screen at the cost of resolution when
    // heightPercent is set.
    public float widthPercent=.9f;
    public float ratio=4f/3f;

    protected float maxAlpha=1;
    protected bool started;
    /// <summary>
    /// Transparency is measured relative to the plane's alpha at first access. With max alpha 0.8,
    /// setting 0.5 gives 0.4. A negative value also deactivates the plane.
    /// </summary>
    public float transparence {
        get {
            if(!started)
                start();
            return plane.material.color.a/maxAlpha;
        }
        set {
            if(!started)
                start();
            Color c=plane.material.color;
            c.a=Mathf.Clamp(value, 0f, 1f)*maxAlpha;
            plane.material.color=c;
            plane.gameObject.SetActive(value >= 0);
        }
    }

    void start() {
        maxAlpha=plane.material.color.a;
        started=true;
    }
	// Use this for initialization
	void Start () {
        //Center in the middle of the screen.
        Camera camera=GetComponent<Camera>();
        Vector3 position=plane.transform.position;
        float planeDepth=position.z;
        // Centres the plane on screen, keeping its current depth.
        plane.transform.position=camera.ScreenToWorldPoint(
            new Vector3(Screen.width/2,Screen.height/2,planeDepth));

        //Scale it in the X axis and Z axis
        Vector2 screenSize=(Vector2)camera.WorldToScreenPoint(plane.bounds.max) -
            (Vector2)camera.WorldToScreenPoint(plane.transform.position);

        //Extra size prevents outlines, should be false on scaleBorders & co.
        screenSize*=!extraSize?2:1.95f;

        if(heightPercent>=0) {
            Vector2 nScreenSize=screenSize * heightPercent;
            nScreenSize.x/=ratio;
            // With heightPercent 0.8 and ratio 4/3, x becomes 0.6 of the screen size. If 0.6 × 0.8
            // exceeds widthPercent, width drives the size and height follows the ratio.
            if((nScreenSize.x/screenSize.x)*heightPercent>widthPercent) {
                nScreenSize = screenSize * widthPercent;
                nScreenSize.y *= ratio;
            }
            screenSize = nScreenSize;
        }

        int flipSign=flip?-1:1;
        // Screen pixels over plane pixels gives the scale to fill. The plane lies in x/z, and flip
        // negates both axes.
        plane.transform.localScale =
            new Vector3(flipSign*Screen.width/screenSize.x,1,
                flipSign*Screen.height/screenSize.y);
    }
}
