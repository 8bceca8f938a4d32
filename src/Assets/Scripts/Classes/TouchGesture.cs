/*
 * On a simple tap inside area, or anywhere when there is no area, calls act on every active
 * ITouchGesture target and captures the tap; autoScanArea looks for a DropArea on the same object
 * when area is null.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class TouchGesture : InputSpecialization
{
	public DropArea area;
	public bool autoScanArea;

	protected ITouchGesture[] gestures;

	public override float basePriority
	{
		get { return 0.2f; }
	}

	public override State OnSimpleTap(Gesture gesture)
	{
		if(area == null && autoScanArea)
			area = GetComponent<DropArea>();
		if(area != null && area.drop(gesture.position) == null)
			return State.DontCapture;
		foreach(var g in getActives(gestures))
			g.act();
		return InputSpecialization.State.Capture;
	}

	protected void Awake()
	{
		gestures = getTargets<ITouchGesture>();
	}

	public interface ITouchGesture
	{
		void act();
	}
}
