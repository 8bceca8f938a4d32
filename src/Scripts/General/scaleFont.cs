/*
 * Rescales this object's GUIText font size once on Awake. The size is kept as a share of baseSize
 * and multiplied by the screen width, height, smaller side or larger side. For example, size 24
 * with baseSize 480 on a 960-pixel height gives 48.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class scaleFont : MonoBehaviour {
	public enum Direction {
		Width,
		Height,
		Minimum,
		Maximum
	}
	
	public Direction direction = Direction.Height;
	public float baseSize = 480;

	private void Awake () {
		float baseFace = GetComponent<GUIText>().fontSize / baseSize; 
		
		switch( direction ){
		case Direction.Width :
			GetComponent<GUIText>().fontSize = (int)Mathf.Round( baseFace * Screen.width );
			break;
		case Direction.Height :
			GetComponent<GUIText>().fontSize = (int)Mathf.Round( baseFace * Screen.height );
			break;
		case Direction.Minimum :
			GetComponent<GUIText>().fontSize = (int)Mathf.Round( baseFace * Mathf.Min ( Screen.width, Screen.height ) );
			break;
		// Maximum falls into this default branch.
		default :
			GetComponent<GUIText>().fontSize = (int)Mathf.Round( baseFace * Mathf.Max ( Screen.width, Screen.height ) );
			break;
		}
	}
}
