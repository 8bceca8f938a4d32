/*
 * Hit-tests a screen point by casting a ray from a camera through it against a single collider.
 * When not assigned, it uses Camera.main and a collider on this object or its children, and keeps
 * whatever it finds.
 */
using UnityEngine;

public class DropAreaCollider : DropArea
{
    public Collider colliderObject;
    public Camera cam;

    public float priorityValue;

    public override float priority { get { return priorityValue; } }

    public override DropArea drop(Vector2 point)
    {
        if (cam == null)
            cam = Camera.main;
        if (colliderObject == null)
            colliderObject = GetComponent<Collider>();
        if (colliderObject == null)
            colliderObject = GetComponentInChildren<Collider>();

        Ray ray = cam.ScreenPointToRay(point);
        RaycastHit  hit;

        // The ray is tested at any distance, so only direction matters.
        if (colliderObject.Raycast(ray, out hit, Mathf.Infinity))
        {
            return this;
        }

        return null;
    }
}
