using UnityEngine;

public class scaleDimensionPlanePercent : MonoBehaviour {
	public enum ResizeMode{
		Fit,
		Full
	}
	public ResizeMode resizeMode;
	public Camera referenceCamera;		// Reference camera where the plane is positioned.

	public float naturalSizeX = 16.0f;	// NaturalSizeX is the size in X of the texture of the plane.
	public float naturalSizeY = 9.0f;	// NaturalSizeY is the size in Y of the texture of the plane.
	public float resizePlane = 1.0f;
	
	/* When the script is awaken resize the plane as the size of the texture. */ 	
	protected void Awake () {
		update();
	}

	/// <summary>
	/// Needs a Renderer. Scale is reset to one first, so the bounds reflect the unscaled plane.
	/// </summary>
	protected void update(){
		/* Fall back to the main camera. */
		if ( referenceCamera == null ){
			referenceCamera = Camera.main;
		}
		
		/* Set the scale as 1x1x1 first of all. */
		transform.localScale = Vector3.one;
				
		Vector3 topLeft = GetComponent<Renderer>().bounds.min - referenceCamera.transform.position;
		// World offset from the camera of the screen's bottom-left corner, at the plane's z
		// distance.
		Vector3 boundSize = referenceCamera.ScreenToWorldPoint( new Vector3(0,0,topLeft.z) ) - referenceCamera.transform.position;

		/* Calculate the resize depending on the resizeMode enum. */
		switch( resizeMode ){
		// Y sizes go into localScale.z, since the plane is scaled in X and Z with Y left at 1.
		case ResizeMode.Fit :
			topLeft.x *= naturalSizeX;
			topLeft.y *= naturalSizeY;
			
			// Takes the smaller of the two ratios, so the plane keeps its natural aspect and stays
			// within both screen extents.
			float resizeTo = - Mathf.Min( boundSize.x / topLeft.x, boundSize.y / topLeft.y ) ;
	
			resizeTo *= resizePlane;
		
			/* Resize the plane. */
			transform.localScale = new Vector3( resizeTo * naturalSizeX, 1, resizeTo * naturalSizeY );
			break;
		case ResizeMode.Full :
			// Each axis is sized independently, so naturalSizeX, naturalSizeY and resizePlane are
			// not used.
			float resizeToX = - boundSize.x / topLeft.x ;
			float resizeToY = - boundSize.y / topLeft.y ;

			/* Resize the plane. */
			transform.localScale = new Vector3( resizeToX , 1, resizeToY );
			break;
		}
		/* At the end disable the script. */
		enabled = false;
	}
}
