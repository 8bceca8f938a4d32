/*
 * Applies tap, swipe, drag and two-finger pinch input to an ObjectViewer and its central object. A
 * tap retracts the viewer. A swipe asks the viewer to swipe left or right. A drag either pans
 * moveWithDrag inside limits taken from movingBox or rotates the central object. A pinch scales
 * the central object between baseZoom and baseZoom times maxZoom. Drag and pinch save a rotation,
 * position or scale when info.start is set and apply later deltas to that saved value. setZoom has
 * to run before a pinch; otherwise baseSize is the zero vector and every pinch sets the scale to
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;

public class ObjectViewerInput : MonoBehaviour, TouchGesture.ITouchGesture, DragGesture.IDragGesture, SwipeGesture.ISwipeGesture, TwoFingersGestures.ITwoFingersGestures
{
	public ObjectViewer viewer;
	public float horizontalDragPower = 0.01f;
	public float verticalDragPower = 0.01f;
	public float zoomPower = 1f;
	public float maxZoom = 60f;
	public bool permitOnlyOneSwipe;
	public bool hideObjectsAfterSwipe;
	public bool hideAllAfterSwipe;
	public bool swipeLeftOnly;
	public float maximumSwipeTime = 0.5f;
	public float minimumSwipeDotProduct = 0.8f;
	public float minimumSwipeDrag = 0.4f;
	public float swipeTime = 1f;
	public bool swipeEnabled = true;
	public bool playAudioInContraction = true;

	public Transform moveWithDrag;
	public Camera moveCamera;
	public BoxCollider movingBox;

	/// <summary>
	/// Starts true, so tap, swipe, rotation and pinch do nothing until this is set to false; the
	/// pan branch of drag does not check it.
	/// </summary>
	public bool blocked = true;

	protected Vector3 currentPosition;
	protected Quaternion currentRotation;
	protected float currentZoom;
	protected float baseZoom;
	protected bool inSwipe;
	protected Vector3 baseSize;

	/// <summary>
	/// Extents and lossy-scale magnitude of movingBox, saved on the first drag or pinch; baseSizeX
	/// of zero means they are not saved yet.
	/// </summary>
	protected float baseSizeX, baseSizeY, baseSizeMove;

	protected void OnEnable()
	{
		if(moveWithDrag != null)
			moveWithDrag.localPosition = Vector3.zero;
	}

	void TouchGesture.ITouchGesture.act()
	{
		if(blocked)
			return;
		if(this.GetComponent<AudioSource>() && playAudioInContraction)
			this.GetComponent<AudioSource>().Play();
		viewer.retract();
		viewer.draggableStatus = true;
	}
	void SwipeGesture.ISwipeGesture.swipe(Vector2 direction)
	{
		if(blocked)
			return;
		if(viewer.onlyOne)
			return;
		if(hideAllAfterSwipe)
			viewer.deactivateAll();
		if(hideObjectsAfterSwipe)
			viewer.showOtherObjects = false;
		// For unit vectors with minimumSwipeDotProduct 0.8, (1,0) gives 1 and counts as right,
		// while (0,1) gives 0 and counts as left, so any direction not close to rightwards is
		// treated as left.
		float dot = Vector2.Dot(direction, Vector2.right);
		bool left = dot < minimumSwipeDotProduct;
		// This return happens after deactivateAll and showOtherObjects have already been applied.
		if(!left && swipeLeftOnly)
			return;
		viewer.swipe(left ? ObjectViewer.Swipe.Left : ObjectViewer.Swipe.Right, swipeTime);
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if(moveWithDrag != null)
		{
			if(baseSizeX == 0)
			{
				baseSizeX = movingBox.bounds.extents.x;
				baseSizeY = movingBox.bounds.extents.y;
				baseSizeMove = movingBox.transform.lossyScale.magnitude;
			}

			if(info.start)
				currentPosition = moveWithDrag.position;
			Vector3 startPos = info.startPos;
			Vector3 endPos = info.endPos;
			// The pan range is how far the box extents have grown past their saved base, divided
			// by the base scale magnitude: base extent 1, current 3 and baseSizeMove 2 give ±1,
			// and at base size the range is 0.
			float sizeX = (movingBox.bounds.extents.x - baseSizeX) / baseSizeMove;
			float sizeY = (movingBox.bounds.extents.y - baseSizeY) / baseSizeMove;

			startPos.z = endPos.z = moveWithDrag.position.z;
			Vector3 a = moveCamera.ScreenToWorldPoint(startPos);
			Vector3 b = moveCamera.ScreenToWorldPoint(endPos);
			Vector2 delta = b - a;
			moveWithDrag.position = currentPosition + (Vector3)delta;
			Vector3 p = moveWithDrag.localPosition;
			p.x = Mathf.Clamp(p.x, -sizeX, sizeX);
			p.y = Mathf.Clamp(p.y, -sizeY, sizeY);
			moveWithDrag.localPosition = p;
		}
		else
		{
			List<BoxCollider> list = viewer.objectsToExpand.list;
			if(info.start)
			{
				currentRotation = list[viewer.centralObject].transform.localRotation;
				inSwipe = swipeEnabled;
			}
			if(blocked)
				return;

			// Drag delta (100, 50) with both powers at 0.01 gives 0.5 degrees of pitch and -1
			// degree of yaw, applied on top of the rotation saved at drag start.
			float y = info.delta.y * verticalDragPower;
			float xx = info.delta.x * horizontalDragPower;
			list[viewer.centralObject].transform.localRotation = Quaternion.Euler(y, 0, 0) * Quaternion.Euler(0, -xx, 0) * currentRotation;
		}
	}
	/// <summary>
	/// Saves the central object's scale magnitude as the minimum zoom and its direction as
	/// baseSize; for scale (1,2,2) that is 3 and (1/3,2/3,2/3), so pinching keeps the proportions.
	/// </summary>
	public void setZoom()
	{
		List<BoxCollider> list = viewer.objectsToExpand.list;
		baseSize = list[viewer.centralObject].transform.localScale;
		baseZoom = baseSize.magnitude;
		baseSize = list[viewer.centralObject].transform.localScale.normalized;
	}
	void TwoFingersGestures.ITwoFingersGestures.rotoScale(TwoFingersGestures.RotoScaleInfo info)
	{
		if(movingBox != null && baseSizeX == 0)
		{
			baseSizeX = movingBox.bounds.extents.x;
			baseSizeY = movingBox.bounds.extents.y;
			baseSizeMove = movingBox.transform.lossyScale.magnitude;
		}

		List<BoxCollider> list = viewer.objectsToExpand.list;
		if(info.start)
			currentZoom = list[viewer.centralObject].transform.localScale.magnitude;
		if(blocked)
			return;

		// Shrinking is divided by zoomPower and growing is multiplied: with zoomPower 2, deltaSize
		// 0.5 gives 0.75 and deltaSize 1.5 gives 2.
		float delta = (info.deltaSize - 1f) / zoomPower + 1f;
		if(info.deltaSize > 1f)
			delta = (info.deltaSize - 1f) * zoomPower + 1f;

		float z = currentZoom * delta;

		list[viewer.centralObject].transform.localScale = baseSize * Mathf.Clamp(z, baseZoom, baseZoom * maxZoom);

		// The pan limits shrink as the box shrinks, so the position is clamped again after each
		// zoom.
		if(moveWithDrag != null)
		{
			float sizeX = (movingBox.bounds.extents.x - baseSizeX) / baseSizeMove;
			float sizeY = (movingBox.bounds.extents.y - baseSizeY) / baseSizeMove;
			Vector3 p = moveWithDrag.localPosition;
			p.x = Mathf.Clamp(p.x, -sizeX, sizeX);
			p.y = Mathf.Clamp(p.y, -sizeY, sizeY);
			moveWithDrag.localPosition = p;
		}
	}
}
