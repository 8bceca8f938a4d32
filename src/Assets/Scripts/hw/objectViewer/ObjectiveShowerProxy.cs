/*
 * Forwards touch, animation-event and selection calls to an ObjectiveShower assigned at runtime.
 * It also pushes changes to position into the shower each frame, so an animated value can drive
 * the layout.
 */
using UnityEngine;

public class ObjectiveShowerProxy : MonoBehaviour, TouchGesture.ITouchGesture {

	[HideInInspector]
	public ObjectiveShower shower;

	public Transform coinsPos;
	public Transform pointsPos;

	public Renderer icon;
	public Renderer coins;
	public Renderer points;

	public GameObject coinsElement;

	public float position;
	public GameObject[] objects;

	protected float oldPosition;

	protected void Awake(){
		oldPosition = position;
		setupPosition (position);
	}

	/// <summary>
	/// Comparing with oldPosition limits setupPosition to frames where position changed.
	/// </summary>
	protected void Update(){
		if (oldPosition != position) {
			oldPosition = position;
			setupPosition (position);
		}
	}

	public void setupPosition(float t){
		// Position updates are dropped until shower is assigned.
		if(shower)
			shower.setupPosition (t);
	}


	public void animationEnded(){
		shower.animationEnded ();
	}

	public void endAnimationEnded(){
		shower.endAnimationEnded ();
	}

	void TouchGesture.ITouchGesture.act ()
	{
		shower.act ();
	}

	public void posted(){
		shower.posted ();
	}

	public void ActionSelected(){
		shower.act ();
	}

}
