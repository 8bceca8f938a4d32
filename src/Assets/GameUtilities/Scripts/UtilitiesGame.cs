/*
 * Provides 2D geometry for oriented rectangles on the XZ plane, plus helpers that search a
 * hierarchy for components. RotableRect stores one corner and two edge vectors. intersectingRects
 * runs a separating-axis test along the four edge directions. flat turns a BoxCollider's top face
 * into such a rectangle. getChildren and getChild walk the transform hierarchy depth first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Utilities
{
    public struct RotableRect
    {
        public Vector2 e1, e2;
        public Vector2 origin;
        /// <summary>
        /// p2 is the corner both edges leave from: e1 points to p1 and e2 points to p3.
        /// </summary>
        public RotableRect(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            origin = p2;
            e1 = p1 - p2;
            e2 = p3 - p2;

        }
        public IEnumerable<Vector2> extremes()
        {
            yield return origin;
            yield return origin + e1;
            yield return origin+e1+e2;
            yield return origin + e2;
        }
        public bool contains(Vector2 point)
        {
            Vector2 pOrigin = point - origin;
            float shadow1 = Vector2.Dot(e1, pOrigin);
            float shadow2 = Vector2.Dot(e2, pOrigin);
            // A point is inside when its projection on each edge falls strictly between 0 and that
            // edge's squared length. For example, with origin (0,0), e1=(2,0) and e2=(0,1), the
            // point (1,0.5) gives shadow1 = 2, which is inside (0,4), and shadow2 = 0.5, which is
            // inside (0,1). Points on the border count as outside.
            return shadow1 > 0 && (shadow1 < e1.sqrMagnitude) && shadow2 > 0 && (shadow2 < e2.sqrMagnitude);
        }
    }
    public static class Utilities
    {
        /// <summary>
        /// Adds the node's own components before those of its children, so the start object is
        /// included. getChild returns the first match in this order, or null if there is none.
        /// </summary>
        private static void getChildren<T>(Component component, ref List<T> list) where T : Component
        {
            list.AddRange(component.GetComponents<T>());
            foreach (Transform t in component.transform)
            {
                getChildren(t, ref list);
            }
        }
        public static List<T> getChildren<T>(this Component component) where T : Component
        {
            List<T> list = new List<T>();
            getChildren(component, ref list);
            return list;
        }
        public static List<T> getChildren<T>(this GameObject gameObject) where T : Component
        {
            return getChildren<T>(gameObject.transform);
        }

        public static T getChild<T>(this Component component) where T : Component
        {
            List<T> list = getChildren<T>(component);
            if (list.Count == 0) return null;
            else return list[0];
        }
        public static T getChild<T>(this GameObject gameObject) where T : Component
        {
            return getChild<T>(gameObject.transform);
        }
        /// <summary>
        /// Projects all four corners of each rectangle onto the direction. The rectangles are
        /// separated there only if the two intervals do not overlap, and intervals that merely
        /// touch count as overlapping. The direction need not be normalized, because only the
        /// ordering of values is compared.
        /// </summary>
        private static bool separatedRects(RotableRect a, RotableRect b, Vector2 direction)
        {
            float aMin1 = Vector2.Dot(a.origin, direction);
            float aMin2 = Vector2.Dot(a.origin + a.e1, direction);
            float aMin3 = Vector2.Dot(a.origin + a.e2, direction);
            float aMin4 = Vector2.Dot(a.origin + a.e1 + a.e2, direction);
            float bMin1 = Vector2.Dot(b.origin, direction);
            float bMin2 = Vector2.Dot(b.origin + b.e1, direction);
            float bMin3 = Vector2.Dot(b.origin + b.e2, direction);
            float bMin4 = Vector2.Dot(b.origin + b.e1 + b.e2, direction);
            float aMin = Mathf.Min(aMin1, Mathf.Min(aMin2, Mathf.Min(aMin3, aMin4))),
                bMin=Mathf.Min(bMin1, Mathf.Min(bMin2, Mathf.Min(bMin3, bMin4))),
                aMax= Mathf.Max(aMin1, Mathf.Max(aMin2, Mathf.Max(aMin3, aMin4))),
                bMax = Mathf.Max(bMin1, Mathf.Max(bMin2, Mathf.Max(bMin3, bMin4)));
            return (aMax < bMin) || (aMin > bMax);
        }
        public static bool intersectingRects(RotableRect a, RotableRect b)
        {
            // If no edge direction of either rectangle separates them, they are reported as
            // intersecting.
            Vector2[] shadows = { a.e1, a.e2, b.e1, b.e2 };
            foreach (Vector2 direction in shadows)
            {
                if (separatedRects(a, b, direction)) return false;
            }
            return true;
        }
        public static Vector2 removeY(Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }
        
        public static RotableRect flat(this BoxCollider collider)
        {
            // Takes three top corners in local space, at (+x,+z), (-x,+z) and (-x,-z) half-sizes,
            // and converts them to world space. So e1 runs along the local x edge and e2 along the
            // local z edge, both from the shared corner p2.
            Vector2 p1 = removeY(collider.transform.TransformPoint(collider.center + (new Vector3(collider.size.x, collider.size.y, collider.size.z)) / 2));
            Vector2 p2 = removeY(collider.transform.TransformPoint(collider.center + (new Vector3(-collider.size.x, collider.size.y, collider.size.z)) / 2));
            Vector2 p3 = removeY(collider.transform.TransformPoint(collider.center + (new Vector3(-collider.size.x, collider.size.y, -collider.size.z)) / 2));
            return new RotableRect(p1, p2, p3);
        }
        
    }
}
