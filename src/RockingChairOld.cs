/*
 * Simulates a rocking chair as one parameter t in [0, 1] that sets the normalized time of its
 * "move" animation. Awake fits a circle through three bone poses, the initial one and two
 * extremes, and derives the rest value ti from where the initial pose sits between the extremes.
 * Each frame, Update sums accelerometer tilt with the swipe force gathered by the nested Drag
 * event. It integrates a damped restoring motion in eight substeps and samples the animation at
 * the new t. DragAction enables input and shows only the chair, and ExitDragAction disables input.
 */
using UnityEngine;

public class RockingChairOld : MonoBehaviour {
    /// <summary>
    /// Single-finger event that turns horizontal swipes into impulses added to the chair's
    /// dragForce. A swipe adds force only while it started off the drop area and its total time
    /// stays within one second.
    /// </summary>
    public class Drag : MultitouchEvent {
        protected RockingChairOld rc;
        protected int touchNumber;
        protected bool correctTouchNumber;

        protected bool inCollider;

        protected Vector3 centerDrag;

        public Drag(RockingChairOld p): base(true, 0) {
            rc = p;
        }

        /// <summary>
        /// Uses the same release latch as the other single-touch gestures: a new touch is accepted
        /// only after all fingers have lifted.
        /// </summary>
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

            // Only one touch is present here, so the loop leaves that finger's key.
            foreach (var info in parent.touches) {
                touchNumber = info.Key;
            }

            // Where the touch started decides the path taken in listenEventActive. The chair's
            // drag centre is captured only when the touch began over dragCollider.
            if (rc.dragCollider.drop(parent.touches[touchNumber].start) == null)
                inCollider = false;
            else {
                inCollider = true;
                centerDrag = rc.centerDrag.position;
            }

            shouldBeActive = true;
        }

        public override void listenEventActive(int? i) {
            if (!isConfirmed)
                isConfirmed = true;

            if (!isEnabled()) {
                cancel(false);
                return ;
            }

            int tc = parent.touchCount;
            if (parent.lastEvent == AutomataBankMultitouch.eventType.End || parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                tc += 1;
            
            if (tc != 1) {
                cancel(false);
                return ;
            }
            
            if (i == null || i != touchNumber)
                return ;

            var info = parent.touches[touchNumber];

            if (inCollider) {
                Vector2 screenCenterDrag = rc.dragCamera.WorldToScreenPoint(centerDrag);
                screenCenterDrag += info.totalDrag;
            
                return ;
            }

            // A swipe that has lasted more than one second in total is cancelled instead of adding
            // force.
            if (info.totalDeltaTime > 1) {
                cancel(false);
                return ;
            }

            // The interval is floored at 1 ms so that a near-zero time cannot divide into an
            // enormous force.
            float time = info.deltaTime;
            if (time < 0.001f)
                time = 0.001f;

            // Horizontal drag speed as a fraction of screen width per second, times dragStrenght.
            // Example: 96 units in 0.05 s on a 1920-wide screen with strength 1 adds 96 / 0.05 /
            // 1920 = 1.
            rc.dragForce += rc.dragStrenght * Vector2.Dot(info.drag, Vector2.right) / time / Screen.width;

            if (parent.lastEvent == AutomataBankMultitouch.eventType.End)
                isEnded = true;
            else if (parent.lastEvent == AutomataBankMultitouch.eventType.Cancel)
                cancel(false);
        }

        /// <summary>
        /// Clears reposition on every cancel, forced or not, after the base cancel runs.
        /// </summary>
        public override bool cancel(bool force = false) {
            bool r = base.cancel(force);
            rc.reposition = false;
            return r;
        }
    }
    
    public ShowObjects objects;

    public GameObject rockingChair;

    public BonePositionInformations positions;
    public BonePositionInformations initialPosition;
    public DropArea dragCollider;
    public Transform centerDrag;
    public Camera dragCamera;

    /// <summary>
    /// Gains for the simulation: accelerometer tilt, the restoring pull toward ti, swipe impulses,
    /// the share of speed kept (reversed) at an end stop, and speed-proportional damping.
    /// </summary>
    public float accelerometersStrenght;
    public float gravityStrenght;
    public float dragStrenght;
    public float bounchPart;
    public float viscoseFrictionStrenght;
    
    // state

    protected bool inputEnabled;

    /// <summary>
    /// Circle through the three poses, built in the plane of the bones' z and y coordinates, with z
    /// as the 2D x.
    /// </summary>
    protected Vector2 center;
    protected float radius;

    /// <summary>
    /// Animation parameter in [0, 1], where 0 and 1 are the two ends of the swing.
    /// </summary>
    protected float t;

    /// <summary>
    /// t0 and t1 are the half-angle values of the two extremes, sorted so t0 &lt; t1. ti places the
    /// initial pose between them as a fraction.
    /// </summary>
    protected float t0;
    protected float t1;
    protected float ti;

    protected Vector2 vmin;
    protected Vector2 vmax;

    protected float force;

    /// <summary>
    /// Accumulated by Drag between frames and zeroed by the next Update after use.
    /// </summary>
    protected float dragForce;
    protected float dragPosition;
    
    protected bool reposition;

    protected float speed;
    protected float acceleration;

    protected Drag evt;

    protected void Update() {
        // Nothing is simulated while the chair object is inactive in the hierarchy.
        if (!rockingChair.activeInHierarchy)
            return ;

        force = 0;

        // Only the y component of the normalized accelerometer vector counts, so tilt adds between
        // −1 and 1 times deltaTime times accelerometersStrenght.
        if (SystemInfo.supportsAccelerometer)
            force = Input.acceleration.normalized.y * Time.deltaTime * accelerometersStrenght;

        // The drag impulse is consumed once, so each swipe sample affects a single frame.
        force += dragForce;
        dragForce = 0;

        simulate(Time.deltaTime);

        setState(t, speed, acceleration);
    }

    protected void Awake() {
        // extract positions
        Vector3[] pos = positions.positions;

        Vector2 c = new Vector2(initialPosition.positions[0].z, initialPosition.positions[0].y);
        Vector2 a = new Vector2(pos[0].z, pos[0].y);
        Vector2 b = new Vector2(pos[1].z, pos[1].y);

        // compute center
        Vector2 ac = a - c;
        Vector2 bc = b - c;

        // Circumcentre of a, b and c taken with c as the origin, where d is twice the signed
        // triangle area. Collinear poses give d = 0 and no finite centre.
        float d = ac.x * bc.y - bc.x * ac.y;
        float s = 0.5f / d;

        float al = ac.sqrMagnitude;
        float bl = bc.sqrMagnitude;

        float x = s * (bc.y * al - ac.y * bl);
        float y = s * (ac.x * bl - bc.x * al);

        // Example: c = (0, 0), a = (1, 1) and b = (−1, 1) give d = 2, s = 0.25, x = 0 and y = 1.
        // The centre is therefore (0, 1) and the radius 1.
        center = c + new Vector2(x, y);
        radius = (center - c).magnitude;

        // compute initial parameters

        // init position
        float x0 = c.x - center.x;
        float x1 = a.x - center.x;
        float x2 = b.x - center.x;

        // atan(sqrt((r − x)/(r + x))) is half the angle whose cosine is x/r, for an offset x from
        // the centre. The extremes' values are then sorted into t0 < t1.
        t0 = Mathf.Atan(Mathf.Sqrt((radius - x2) / (radius + x2)));
        t1 = Mathf.Atan(Mathf.Sqrt((radius - x1) / (radius + x1)));
        if (t0 > t1) {
            float f = t0;
            t0 = t1;
            t1 = f;
        }

        // With the example poses, the offsets 0, 1 and −1 give π/4, 0 and π/2, so t0 = 0, t1 = π/2
        // and ti = 0.5.
        ti = (Mathf.Atan(Mathf.Sqrt((radius - x0) / (radius + x0))) - t0) / (t1 - t0);        

        // position

        if (a.x < b.x) {
            vmin = a;
            vmax = b;
        }
        else {
            vmin = b;
            vmax = a;
        }

        var pannel = DraggableInputStateMachine.getPannel(transform);
        var bank = pannel.multiTouchBank;

        // The Drag event is registered once here and kept disabled until DragAction calls init.
        evt = new Drag(this);

        // register the needed bank
        inputEnabled = false;
        bank.register(evt);
        evt.disable();

        dragForce = 0;
        reposition = false;
    }

    protected void init() {
        // Jumps to the rest pose only when the chair is not already shown, so a visible chair
        // keeps its swing when input is re-enabled.
        if (!rockingChair.activeInHierarchy) {
            setState(ti);
        }

        inputEnabled = true;

        dragForce = 0;
        reposition = false;

        evt.enable();
    }
    
    public void ExitDragAction(DraggableIcon icon) {
        inputEnabled = false;

        evt.disable();
    }
    
    // project the point i on the arc
    protected Vector2 getPoint(Vector2 point) {
        if (point.x < vmin.x)
            return vmin;

        if (point.x > vmax.x)
            return vmax;

        return (point - center).normalized * radius;
    }

    // convert a point on the arc as a parameter
    protected float getParam(Vector2 point) {
        return Mathf.Sqrt((radius + center.x - 1) / (point.x - center.x + radius)) - t0 / (t1 - t0);
    }

    // compute the tangent's vector at point
    protected Vector2 getTangent(Vector2 point, Vector2 direction) {
        Vector2 tangent = new Vector2(point.y, -point.x);

        if (Vector2.Dot(tangent, direction) < 0)
            tangent *= -1;

        return tangent;
    }

    // simulate the rocking chair movement
    protected void simulateStep(float time) {
        // compute the acceleration
        acceleration = force - gravityStrenght * Mathf.Sin(t - ti);
        // The restoring term gravityStrenght·sin(t − ti) pulls t toward ti, and damping subtracts
        // speed times viscoseFrictionStrenght. force stays the same across all substeps of one
        // frame.
        acceleration -= speed * viscoseFrictionStrenght;

        // update values
        t += speed * time + acceleration * time * time / 2.0f;
        // Position is advanced with the old speed plus half the acceleration before speed itself
        // is updated.
        speed += acceleration * time;

        // check if the position is valid
        if (t < 0) {
            // At an end stop, t is held at the limit and speed is reversed and scaled by
            // bounchPart. Example: speed −0.4 with bounchPart 0.5 becomes 0.2 at t = 0.
            speed *= - bounchPart;
            t = 0;
        }

        if (t > 1) {
            speed *= - bounchPart;
            t = 1;
        }
    }

    protected void simulate(float time) {
        // Eight equal substeps per frame; for example, a 0.016 s frame runs eight steps of 0.002
        // s.
        int steps = 8;
        for (int i = 0; i < steps; ++i)
            simulateStep(time / steps);
    }
    
    public void DragAction(Icon.Action action) {
        init();

        objects.showOnly(rockingChair);
    }

    /// <summary>
    /// Freezes the "move" clip at speed 0, clamped and at full weight, then samples it at
    /// normalizedTime = t. The pose therefore follows the parameter directly rather than playback,
    /// and w and a default to zero when jumping to a pose.
    /// </summary>
    public void setState(float param, float w = 0, float a = 0) {
        t = param;
        speed = w;
        acceleration = a;

        // rocking chair movement

        var baseAnimation = rockingChair.GetComponent<Animation>();
        var state = baseAnimation["move"];

        state.speed = 0;
        state.wrapMode = WrapMode.ClampForever;
        state.weight = 1;
        state.enabled = true;

        state.normalizedTime = t;

        rockingChair.GetComponent<Animation>().Sample();
    }

    /// <summary>
    /// Rest parameter computed in Awake from the initial pose.
    /// </summary>
    public float getBasicState() {
        return ti;
    }
}
