/*
 * Tests whether a screen point falls inside the on-screen footprint of a renderer, so that the
 * renderer can act as a drop target. Start fills in the renderer and the camera if they are unset.
 * On every call, drop projects the renderer's world bounding box to screen space and returns this
 * area on a hit or null otherwise.
 */
using UnityEngine;
using System;
using System.Linq;

public class DropAreaRendererBounds : DropArea {
	public Renderer bounds;
	public Camera refCamera;
	public float priorityValue;
	public override float priority {
		get {
			return priorityValue;
		}
	}
	protected void Start(){
		if (bounds == null) {
			bounds = GetComponent<Renderer>();
		}
		if (refCamera == null) {
			refCamera = Camera.main;
		}
	}
	protected Rect getRect(){
		Bounds boundingBox = bounds.bounds;
		Vector3 center = boundingBox.center;
		Vector3 b = boundingBox.extents;

		System.Collections.Generic.List<Vector2> points = new System.Collections.Generic.List<Vector2>();
		// Projects all eight corners of the box. The minimum and maximum of their screen x and y
		// then give the screen rectangle that encloses it.
		foreach (float oX in new float[]{-b.x,b.x}){
			foreach (float oY in new float[]{-b.y,b.y}){
				foreach (float oZ in new float[]{-b.z,b.z}){
					points.Add(refCamera.WorldToScreenPoint(center + new Vector3(oX,oY,oZ)));
				}
			}
		}
		
		float xMin = points.Min(p => p.x);
		float yMin = points.Min(p => p.y);
		
		float xMax = points.Max(p => p.x);
		float yMax = points.Max(p => p.y);
		
		return Rect.MinMaxRect(xMin,yMin,xMax,yMax);
	}
	public override DropArea drop(Vector2 point){
		return getRect().Contains(point) ? this : null;
	}
}
