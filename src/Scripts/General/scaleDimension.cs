using UnityEngine;

/* 
 * This class is used for keep the dimension of the object with the proportion appareance of the screen, as the camera field of view has
 * a special position, to work properly this component has to be child of a camera. 
 * With that the object will look like keeping the width or the height of the object with the screen appareance.
 */
public class scaleDimension : MonoBehaviour {
	public enum Direction {
		Width,
		Height
	}
	public enum Skip {
		X,
		Y,
		Z
	}
	public bool invert = false;
	
	public Direction direction = Direction.Height;
	public float normalWidth = 16.0f;		
	public float normalHeight = 9.0f;
	
	public float minimumRatio = -1;
	public float maximumRatio = -1;
	
	public Skip skip = Skip.Z;
	
	void Update () {
		/* 
		 * As the main camera has vertical field of view and unity only take account of the vertical field of view, to calculate the 
		 * scale correction is needed to take account of it.
		 */	
		float ratio = ( (float) Screen.height ) / Screen.width;
		// A negative limit disables that bound. An out-of-range ratio returns before the script
		// disables itself, so the check repeats every frame.
		if ( minimumRatio >= 0 && ratio < minimumRatio ){
			return;
		}

		if ( maximumRatio >= 0 && ratio > maximumRatio ){
			return;
		}		
		

		// Example: a 1080x2160 screen has ratio 2. Against the default 9/16 = 0.5625, deltaRatio
		// is about 3.56.
		var localScale = transform.localScale;
		float normalRatio = normalHeight / normalWidth;
		float deltaRatio = ratio / normalRatio;
		// Width divides one axis by deltaRatio and Height multiplies one. skip and invert choose
		// which axis; the others keep their scale.
		switch( direction ){
		case Direction.Width : 
			switch( skip ){
			case Skip.X :
				if ( ! invert ){
					localScale.y = localScale.y / deltaRatio;
				} else {
					localScale.z = localScale.z / deltaRatio;
				}
				break;
			case Skip.Y :
				if ( ! invert ){
					localScale.x = localScale.x / deltaRatio;
				} else {
					localScale.z = localScale.z / deltaRatio;
				}
				break;
			case Skip.Z :
				if ( ! invert ){
					localScale.x = localScale.x / deltaRatio;
				} else {
					localScale.y = localScale.y / deltaRatio;
				}
				break;			
			}
			break;
		case Direction.Height :
			switch( skip ){
			case Skip.X :
				if ( ! invert ){
					localScale.z = localScale.z * deltaRatio;
				} else {
					localScale.y = localScale.y * deltaRatio;
				}
				break;
			case Skip.Y :
				if ( ! invert ){
					localScale.z = localScale.z * deltaRatio;
				} else {
					localScale.x = localScale.x * deltaRatio;
				}
				break;
			case Skip.Z :
				if ( ! invert ){
					localScale.y = localScale.y * deltaRatio;
				} else {
					localScale.x = localScale.x * deltaRatio;
				}
				break;
			}
			break;
		}
		
		
		
		/* New scale */
		transform.localScale = localScale;

		/* Disable the script. */
		enabled = false;
	}
}
