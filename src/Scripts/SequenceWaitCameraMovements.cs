/*
 * Waits until the player moves the camera toward a chosen goal, then disables the rotation
 * controller. Each frame it compares the camera's local rotation with fractions of the
 * controller's limits; for All it instead sums the rotation and zoom change since the previous
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceWaitCameraMovements : SequenceAction {
public CameraRotation movements;
public Direction direction;
public float min = 0.6f;
public float max = 0.8f;
public float fovIn = 42;
public float minMovements = 180;
public float zoomWeight = 1;

public override IEnumerator act(SwapScene scene)
{
	// Zoom is only ever permitted here, for the zoom-in goal.
	if(direction == Direction.ZoomIn)
		movements.permitZoom = true;
	Quaternion oldRotation = movements.GetComponent<Camera>().transform.localRotation;
	float oldZoom = movements.fovCamera.fieldOfView;
	float currentMovement = 0;
	yield return null;
	while(true)
	{
		Quaternion currentRotation = movements.GetComponent<Camera>().transform.localRotation;
		// Euler angles come back from 0 to 360; folding values above 180 makes them signed, so 350
		// becomes -10.
		float eulerX = currentRotation.eulerAngles.x;
		if(eulerX > 180)
			eulerX -= 360;
		float eulerY = currentRotation.eulerAngles.y;
		if(eulerY > 180)
			eulerY -= 360;
		bool end = false;
		switch(direction) 
		{
		case Direction.Up:
			// Up needs x pitched to at least max of the vertical limit while y stays within min of
			// the horizontal limit; with maxVertical 30 and max 0.8, eulerX must be -24 or lower.
			if(Mathf.Abs(eulerY) <= movements.maxHorizontal * min && eulerX <= -max * movements.maxVertical)
				end = true;
			break;
		case Direction.Down:
			if(Mathf.Abs(eulerY) <= movements.maxHorizontal * min && eulerX >= max * movements.maxVertical)
				end = true;
			break;
		case Direction.Left:
			if(Mathf.Abs(eulerX) <= movements.maxVertical * min && eulerY <= -max * movements.maxHorizontal)
				end = true;
			break;
		case Direction.Right:
			if(Mathf.Abs(eulerX) <= movements.maxVertical * min && eulerY >= max * movements.maxHorizontal)
				end = true;
			break;
		case Direction.ZoomIn:
			if(Mathf.Abs(eulerX) <= movements.maxVertical * min && Mathf.Abs(eulerY) <= movements.maxHorizontal * min && fovIn >= movements.fovCamera.fieldOfView)
				end = true;
			break;
		case Direction.All:
			currentMovement += Mathf.Abs(Quaternion.Angle(movements.GetComponent<Camera>().transform.localRotation, oldRotation));
			// The field-of-view change is signed, so zooming in subtracts from the running total.
			currentMovement += movements.fovCamera.fieldOfView - oldZoom;
			end = currentMovement >= minMovements;
			break;
		}
		
		if(end)
			break;
		oldRotation = movements.GetComponent<Camera>().transform.localRotation;
		oldZoom = movements.fovCamera.fieldOfView;
		yield return null;
	}
	movements.enabled = false;
}

public enum Direction { Up , Down , Left , Right , ZoomIn , All }

}
