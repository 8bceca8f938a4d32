/*
 * Lets the user orbit a transform with one finger and change a camera's field of view with two.
 * Both gestures are multitouch events registered on the panel's bank at the first DragAction, then
 * enabled by DragAction and disabled by ExitDragAction. The pinch projects the finger onto a
 * sphere around center and turns rotate's start position by the angle between the first and
 * current sphere points, scaled by powerPinch. It then clamps that position's spherical angles,
 * measured in camera space, to the configured limits. The zoom scales the starting field of view
 * by the change in finger spacing and clamps it to [minFOV, maxFOV].
 */
using UnityEngine;
using Facebook.Unity;

public class Observe : MonoBehaviour {
    /// <summary>
    /// Tracks one finger from its first real drag until release. startingVector and
    /// startingPosition are captured once at activation, and every move is computed from them
    /// rather than from the previous frame.
    /// </summary>
    public class PinchMultitouchEvent : MultitouchEvent {
        protected Observe observe;
        protected int touchNumber;
        /// <summary>
        /// Latch that blocks activation until all touches lift. It is cleared by being disabled, by
        /// an already active gesture, by extra touches or by an incomplete release.
        /// </summary>
        protected bool correctTouchNumber;
        protected Vector3 startingVector;
        protected Vector3 startingPosition;

        public PinchMultitouchEvent(Observe p): base(true, 0) {
            observe = p;
            correctTouchNumber = true;
        }

        /// <summary>
        /// Intersects the screen ray with the sphere by solving |o + s·d − center|² = radius² for s
        /// as a quadratic with leading coefficient 1, since ScreenPointToRay gives a unit
        /// direction. It returns the farther hit, or null when the discriminant is negative.
        /// </summary>
        public Vector3? getSpherePoint(Vector3 v) {
            Ray ray = observe.inputCamera.ScreenPointToRay(v);

            Vector3 t = ray.origin - observe.center.position;

            float b = 2 * Vector3.Dot(ray.direction, t);
            float c = b * b - 4 * (t.sqrMagnitude - observe.radius * observe.radius);

            if (c < 0)
                return null;

            float sd = Mathf.Sqrt(c);
            float t1 = (-b - sd) / 2;
            float t2 = (-b + sd) / 2;

            // Example: a ray starting 10 units from center and aimed at it, radius 2, gives b =
            // −20 and c = 400 − 384 = 16. The roots are 8 and 12, so the point 12 units along, on
            // the far side, is used.
            float t_ = Mathf.Max(t1, t2);

            return ray.origin + ray.direction * t_;
        }

        public override void listenEvent(int? i) {
            // allow new touch after complete release
            if (parent.touchCount == 0)
                correctTouchNumber = true;

            // don't allow new touch when it is invalid
            if (!isEnabled() || isActive)
                correctTouchNumber = false;

            // don't allow more than 1 touch
            if (parent.touchCount > 1)
                correctTouchNumber = false;

            // don't allow new touch when they are not fully released
            if (!completeRelease)
                correctTouchNumber = false;

            // unique touch
            if (parent.touchCount != 1 || !correctTouchNumber)
                return ;

            // invalid touch
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End || parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                return ;

            // Only one touch is present here, so the loop ends holding that entry's info and
            // finger key. A total drag under 6 units (36 squared) is then ignored.
            AutomataBankMultitouch.InfoTouch touch = new AutomataBankMultitouch.InfoTouch();
            foreach (var info in parent.touches) {
                touch = info.Value;
                touchNumber = info.Key;
            }

            // check that it really is a drag
            if (touch.totalDrag.sqrMagnitude < 36f)
                return ;

            // check that it either isn't quick or big (reject little quick swap motion)
            float maxQuickTime = 0.5f;
            float maxQuickDistance = 16f;
            
            // Quick, short motions do not start a pinch. Example: deltaTime 0.3 with 10 units of
            // drag is rejected, while deltaTime 0.7, or 20 units, passes.
            if (touch.deltaTime < maxQuickTime && touch.totalDrag.sqrMagnitude < maxQuickDistance * maxQuickDistance)
                return ;

            // A start point off the sphere blocks activation, since every later move is measured
            // from it.
            Vector3? p = getSpherePoint(touch.pos);
            if (p == null)
                return ;

            // Both are absolute world values; the rotation built later turns startingPosition
            // about the world origin, not about center.
            startingVector = p ?? Vector3.zero;
            startingPosition = observe.rotate.position;

            shouldBeActive = true;
        }

        /// <summary>
        /// Wraps f into [0, m) even when f is negative, which % alone does not; for example
        /// modulus(−30, 360) gives 330.
        /// </summary>
        protected static float modulus(float f, float m) {
            float rf = f % m;
            if (rf >= 0)
                return rf;
            return m + rf;
        }

        /// <summary>
        /// Circular range test. When a &gt; b the range wraps past zero and the result is the
        /// complement of [b, a], so endpoints are inclusive only when a ≤ b. Example: a = 300°, b =
        /// 60° accepts 10° and 330° but not 90°.
        /// </summary>
        protected static bool inRange(float v, float a, float b) {
            if (a > b)
                return !inRange(v, b, a);
            
            if (v < a || v > b)
                return false;

            return true;
        }

        /// <summary>
        /// Snaps to whichever bound is nearer, comparing |v − a| with a + m − v and |b − v| with v
        /// + m − b; ties go to a. Example: v = 350° with bounds 60° and 300° gives da = min(290,
        /// 70) = 70 and db = min(50, 410) = 50, so 300° is chosen.
        /// </summary>
        protected static float nearValue(float v, float a, float b, float m) {
            float da = Mathf.Min(Mathf.Abs(v - a), Mathf.Abs(a + m - v));
            float db = Mathf.Min(Mathf.Abs(b - v), Mathf.Abs(v + m - b));

            return da <= db ? a : b;
        }

        /// <summary>
        /// Follows the tracked finger while exactly one touch remains; being disabled or any other
        /// count cancels the gesture.
        /// </summary>
        public override void listenEventActive(int? i) {
            if (!isConfirmed)
                isConfirmed = true;

            if (!isEnabled()) {
                cancel(false);

                return ;
            }

            int tc = parent.touchCount;
            // End and Cancel count one extra touch, so a single finger lifting still yields 1 and
            // reaches the End handling below.
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End || parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                tc += 1;
            
            if (tc != 1) {
                cancel(false);

                return ;
            }
            
            // Moves reported for any other finger are ignored.
            if (i == null || i != touchNumber)
                return ;

            Vector3? p = getSpherePoint(parent.touches[touchNumber].pos);
            if (p != null) {
                // rotate the center position

                // compute rotation
                Vector3 endingVector = p ?? Vector3.zero;
                // The rotation is rebuilt from the fixed start on every move, so the scaled angle
                // does not accumulate. Example: a 20° turn between sphere points with powerPinch 2
                // turns startingPosition 40° about the same axis.
                Quaternion q = Quaternion.FromToRotation(startingVector, endingVector);
                float angle;
                Vector3 axis;
                q.ToAngleAxis(out angle, out axis);
                q = Quaternion.AngleAxis(angle * observe.powerPinch, axis);
                Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
                Vector3 newPosition = m.MultiplyPoint(startingPosition);

                // convert to theta&phi
                Vector3 v = observe.inputCamera.transform.InverseTransformDirection(- newPosition);
                
                float theta = Mathf.Atan2(v.x, v.z);
                float phi = Mathf.Asin(v.y / v.magnitude);

                // Limits are in degrees and are wrapped into [0, 360) before conversion, so
                // minTheta = −45 becomes 315° and compares with the wrapped angles.
                float minPhiRad = modulus(observe.minPhi, 360.0f) * Mathf.Deg2Rad;
                float maxPhiRad = modulus(observe.maxPhi, 360.0f) * Mathf.Deg2Rad;
                float minThetaRad = modulus(observe.minTheta, 360.0f) * Mathf.Deg2Rad;
                float maxThetaRad = modulus(observe.maxTheta, 360.0f) * Mathf.Deg2Rad;
                float maxRadians = 360.0f * Mathf.Deg2Rad;

                // After wrapping, a negative elevation such as −10° becomes 350°. A phi range that
                // crosses zero, such as −30° to 60°, becomes 330° to 60°, and inRange treats it as
                // wrapping.
                theta = modulus(theta, maxRadians);
                phi = modulus(phi, maxRadians);

                if (!inRange(theta, minThetaRad, maxThetaRad))
                    theta = nearValue(theta, minThetaRad, maxThetaRad, maxRadians);

                if (!inRange(phi, minPhiRad, maxPhiRad))
                    phi = nearValue(phi, minPhiRad, maxPhiRad, maxRadians);

                // The direction is rebuilt from the clamped angles and scaled by the negated
                // original distance, so rotate keeps its distance from the origin and only its
                // angles are limited.
                float sinTheta = Mathf.Sin(theta);
                float cosTheta = Mathf.Cos(theta);
                float sinPhi = Mathf.Sin(phi);
                float cosPhi = Mathf.Cos(phi);

                // compute the new position from theta&phi
                newPosition = new Vector3(sinTheta * cosPhi,
                                                 sinPhi,
                                          cosTheta * cosPhi) * - newPosition.magnitude;

                // we work in local mode as it is easier
                newPosition = observe.inputCamera.transform.TransformDirection(newPosition);

                // apply the new position
                observe.rotate.position = newPosition;
            }
            
            // End finishes the gesture after applying the final position, while Cancel aborts it.
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End)
                isEnded = true;
            else if (parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                cancel(false);
        }
    }

    /// <summary>
    /// Two-finger zoom. It records both touches, their separation vi and its length di at
    /// activation. On each move it sets the field of view from startingFOV and the ratio of di to
    /// the current separation.
    /// </summary>
    public class ZoomMultitouchEvent : MultitouchEvent {
        protected Observe observe;
        protected bool correctTouch;

        /// <summary>
        /// Slot order is fixed at activation and later matched by fingerId, so the current
        /// separation is taken in the same direction as vi.
        /// </summary>
        protected AutomataBankMultitouch.InfoTouch[] infos;

        protected float startingFOV;
        protected Vector3 pi1, pi2;
        protected Vector3 vi;
        protected float di;

        public ZoomMultitouchEvent(Observe p): base (true, 0) {
            correctTouch = true;
            observe = p;

            infos = new AutomataBankMultitouch.InfoTouch[2];
        }

        public override void listenEvent(int? i) {
            // allow new touch after complete release
            if (parent.touchCount == 0)
                correctTouch = true;

            // don't allow new touch when it is invalid
            if (!isEnabled() || isActive)
                correctTouch = false;

            // don't allow more than 2 touch
            if (parent.touchCount > 2)
                correctTouch = false;

            // don't allow new touch when they are not fully released
            if (!completeRelease)
                correctTouch = false;

            // only with double touch
            if (parent.touchCount != 2 || !correctTouch)
                return ;

            // invalid touch
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End || parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                return ;

            // With touchCount at 2, the current touches are stored in slots 0 and 1.
            int ii = 0;
            foreach (var info in parent.touches) {
                infos[ii++] = info.Value;
            }

            // The two fingers' drag must total at least 2 units (squared sum 4) before a zoom
            // starts.
            Vector3 p1 = infos[0].totalDrag;
            Vector3 p2 = infos[1].totalDrag;

            // check that it really is a drag
            if (p1.sqrMagnitude + p2.sqrMagnitude < 4f)
                return ;

            pi1 = infos[0].pos;
            pi2 = infos[1].pos;

            // Coincident fingers give no direction to measure against, so activation waits for
            // them to separate.
            if (pi1 == pi2)
                return ;

            vi = (pi2 - pi1);
            di = vi.magnitude;
            if (Mathf.Approximately(di, 0.0f)) {
                return ;
            }

            // The field of view at activation is the base that every later move scales from.
            startingFOV = observe.inputCamera.fieldOfView;

            shouldBeActive = true;
        }

        public override void listenEventActive(int? i) {
            // confirm event activation
            if (!isConfirmed)
                isConfirmed = true;

            int tc = parent.touchCount;
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End || parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                tc += 1;

            // interrupt if more than two touch are in action
            if (tc != 2) {
                cancel(false);

                return ;
            }

            // only continue with one of the two touchs
            if (i == null || i != infos[0].touch.fingerId && i != infos[1].touch.fingerId)
                return ;

            // Refreshes each slot from the entry with the same fingerId, keeping the order
            // assigned at activation.
            foreach (var info in parent.touches) {
                if (infos[0].touch.fingerId == info.Value.touch.fingerId) {
                    infos[0] = info.Value;
                }
                else if (infos[1].touch.fingerId == info.Value.touch.fingerId) {
                    infos[1] = info.Value;
                }
            }

            Vector3 pf1 = infos[0].pos;
            Vector3 pf2 = infos[1].pos;
            Vector3 vf = (pf2 - pf1);

            /*

            p2                      vf --->   pf2
            ^                        /       /
            |                       / ^     /
            | di' = vf * vi/|vi|   /  .    /
            | di               pf1  vi    / p2 - p1 = vf
            |                           / 
            p1                         / 
                                      * p1
            */

            // normalize

            float d = Mathf.Abs(Vector3.Dot(vf, vi.normalized));
            // d is the current separation projected onto the starting direction, so twisting the
            // fingers changes it little. A zero projection leaves the field of view unchanged.
            if (!Mathf.Approximately(d, 0.0f)) {
                float ratio = di / d;

                // Example: fingers 100 apart at the start and 200 now, with powerZoom 2, give
                // ratio 0.5 and log2 −1. A 60° view then becomes 30° before clamping.
                float f = startingFOV * Mathf.Pow(observe.powerZoom, Mathf.Log(ratio, 2));
                f = Mathf.Clamp(f, observe.minFOV, observe.maxFOV);
                
                observe.inputCamera.fieldOfView = f;                
            }

            if (parent.lastEvent == AutomataBankMultitouch.eventType.End)
                isEnded = true;
            else if (parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                cancel(false);
        }
    }
    
    public Camera inputCamera;

    /// <summary>
    /// Sphere the pinch uses to turn screen touches into 3D points; radius is in world units.
    /// </summary>
    public Transform center;
    public float radius;
    
    /// <summary>
    /// Transform whose world position the pinch moves about the world origin.
    /// </summary>
    public Transform rotate;

    /// <summary>
    /// Multiplier applied to the angle measured between the start and current sphere points.
    /// </summary>
    public float powerPinch;

    /// <summary>
    /// Angle limits in degrees, wrapped into [0, 360). A min above max after wrapping means the
    /// allowed range crosses zero.
    /// </summary>
    public float minPhi, maxPhi;
    public float minTheta, maxTheta;

    public float minFOV, maxFOV;
    /// <summary>
    /// Each doubling of finger spacing divides the field of view by powerZoom, and each halving
    /// multiplies it.
    /// </summary>
    public float powerZoom;

    protected bool initialized;
    protected ZoomMultitouchEvent zoom;
    protected PinchMultitouchEvent pinch;

    protected void Awake() {
        initialized = false;
    }

    /// <summary>
    /// The events are created and registered only on the first call; later calls just enable them
    /// again.
    /// </summary>
    public void DragAction(Icon.Action action) {
        if (!initialized) {
            var i = action.icon;

            // The bank comes from the panel that DraggableInputStateMachine.getPannel returns for
            // the icon's parent, which must carry that component.
            var parent = i.transform.parent.GetComponent<DraggableInputStateMachine>();
            var pannel = DraggableInputStateMachine.getPannel(parent.transform);
            
            zoom = new ZoomMultitouchEvent(this);
            pinch = new PinchMultitouchEvent(this);

            pannel.multiTouchBank.register(zoom);
            pannel.multiTouchBank.register(pinch);

            initialized = true;
        }

        zoom.enable();
        pinch.enable();
    }
    
    /// <summary>
    /// Expects DragAction to have run first, since zoom and pinch stay null until then.
    /// </summary>
    public void ExitDragAction(DraggableIcon icon) {
        zoom.disable();
        pinch.disable();
    }
}
