/*
 * Ray-casts each new touch through the given camera and talks to the hit collider only through
 * SendMessage, so receivers need no shared type and may ignore any message. The hit collider gets
 * nextHit and then touch3D with the position and tap count. Later end, cancel, finish, release and
 * drag messages go to the collider of the last touch3D.
 */
using UnityEngine;

public class AutomataBankTouch3D
{
    public struct Touch3DType
    {
        public Vector2 position;
        public int times;
    }

    protected Clickable clickable;
    protected Camera camera;

    protected class Clickable : AutomataBankClickable
    {
        protected AutomataBankTouch3D p;
        protected RaycastHit hit, lastHit;
        protected bool hasHit;

        public Clickable(AutomataBankBasicTouches basicTouches, AutomataBankTouch3D parent, float deltaTime, bool enable) : base(basicTouches, deltaTime, enable)
        {
            p = parent;
            // Drag messages are forwarded on any finger's move once a hit exists, not only on the
            // finger that touched.
            input.MoveTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(drag);
            hasHit = false;
        }

        protected override bool clickablePoint(Vector2 position)
        {
            bool b = p.getRaycastHit(position.x, position.y, out hit);
            if (b) hit.collider.SendMessage("nextHit", hit, SendMessageOptions.DontRequireReceiver);
            return b;
        }

        protected override void touched(Vector2 position, int times)
        {
            Touch3DType info = new Touch3DType() { position = position, times = times };
            // lastHit keeps the collider that later messages target, because hit is overwritten by
            // every raycast, including ones that miss.
            hit.collider.SendMessage("touch3D", info, SendMessageOptions.DontRequireReceiver); lastHit = hit; hasHit = true;
        }
        protected override void endTouch(Vector2 position)
        {
            if (!hasHit) return;

            Collider col = lastHit.collider;
            col.SendMessage("endTouch3D", position, SendMessageOptions.DontRequireReceiver);
        }
        protected override void cancelTouch()
        {
            if (!hasHit) return;

            Collider col = lastHit.collider;
            col.SendMessage("cancelTouch3D", null, SendMessageOptions.DontRequireReceiver);
        }
        protected override void finishTouch(int times)
        {
            if (!hasHit) return;

            Collider col = lastHit.collider;
            col.SendMessage("finishTouch3D", times, SendMessageOptions.DontRequireReceiver);
        }
        protected override void releaseTouch()
        {
            if (!hasHit) return;

            Collider col = lastHit.collider;
            col.SendMessage("releaseTouch3D", null, SendMessageOptions.DontRequireReceiver);
        }

        void drag(Touch touch)
        {
            if (!hasHit) return;

            Collider col = lastHit.collider;
            col.SendMessage("dragTouch3D", touch.deltaPosition, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// deltaTime is the longest gap in seconds between taps that still counts as one series, 0.3 by
    /// default.
    /// </summary>
    public AutomataBankTouch3D(AutomataBankBasicTouches basicTouches, Camera cam, float deltaTime = 0.3f, bool enable = true)
    {
        clickable = new Clickable(basicTouches, this, deltaTime, enable);
        camera = cam;
    }

    public bool isEnabled() { return clickable.isEnabled(); }
    public void enable(bool b = true) { clickable.enable(b); }
    public void disable() { enable(false); }

    protected bool getRaycastHit(float x, float y, out RaycastHit hit)
    {
        // ScreenPointToRay starts the ray at the screen point; z 0 does not choose a depth.
        Vector3 position = new Vector3(x, y, 0.0f);
        Ray ray = camera.ScreenPointToRay(position);

        return Physics.Raycast(ray, out hit); // Works if layerMask = default!
    }
}
