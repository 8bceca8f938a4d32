/*
 * Places this transform at a screen point given in screen-relative units and converts it to world
 * space with the reference camera. setup runs on Awake, on every enable, in Update and after
 * changeLateralSwipe. Afterwards the component disables itself unless continueUpdate is set. Each
 * run also sends generateRectMessage to this object's components, and it does not require a
 * receiver.
 */
using UnityEngine;

public class screenPosition : MonoBehaviour {
	public Camera referenceCamera;
	public bool positionOnlyWithHeight = true;
	public float x;
	public float y;
	public float z;
	public Vector3 deltaPoint; /* In pixels. */
	public float lateralSwipe;
	public float verticalSwipe;
	public bool continueUpdate;
	public bool centerHorizontal;
	public float centerHorizontalFactor = 0.5f;
	public bool centerVertical;
	public float centerVerticalFactor = 0.5f;
	public bool correctionAvoided;
    
	protected void Awake () {
		setup ();
	}
    
    protected void OnEnable(){
        setup();
    }
    
    protected void setup(){
		/* Calculate the position from the relative to the width of the screen. */
		Vector3 position = new Vector3 ( x, y, z );
		float pixelHeight = referenceCamera.pixelHeight;
		float pixelWidth = referenceCamera.pixelWidth;
		
		// With positionOnlyWithHeight, x counts in screen heights, not widths. On a 1024x768
		// camera, x = 0.5 becomes 384 pixels. centerHorizontal with factor 0.5 then adds 512,
		// giving 896.
		if ( positionOnlyWithHeight ){
			position.x *= pixelHeight;
		} else {
			position.x *= pixelWidth;	
		}
		
		position.y *= pixelHeight;
		
		// The swipe values are fractions of the full screen width and height, added after the
		// scaled x and y.
		position.x += pixelWidth * lateralSwipe;
		position.y += pixelHeight * verticalSwipe;
		
		if ( centerHorizontal ){
			position.x += pixelWidth * centerHorizontalFactor;
		}

		if ( centerVertical ){
			position.y += pixelHeight * centerVerticalFactor;
		}
		
		// By default deltaPoint x and y are also screen fractions. correctionAvoided makes them
		// raw pixels instead. deltaPoint.z is always added unscaled.
		float deltaX = ( correctionAvoided ) ? 1 : pixelWidth;
		float deltaY = ( correctionAvoided ) ? 1 : pixelHeight;
		
		/* Final calulus of the position. */
		Vector3 delta = new Vector3( ( deltaPoint.x ) * deltaX, ( deltaPoint.y ) * deltaY, deltaPoint.z );
		
		// z is passed through untouched, so it acts as the distance in front of the camera for
		// ScreenToWorldPoint.
		transform.position = referenceCamera.ScreenToWorldPoint( position + delta );	
		
		enabled = continueUpdate;

		SendMessage( "generateRectMessage", SendMessageOptions.DontRequireReceiver );
	}
	
	public void Update(){
		setup();
		enabled = continueUpdate;
	}
	
	/// <summary>
	/// Replaces both swipe offsets (v defaults to 0) and repositions at once, even when the
	/// component is disabled.
	/// </summary>
	public void changeLateralSwipe( float h, float v = 0 ){
		lateralSwipe = h;
		verticalSwipe = v;
		setup();
	}
}
