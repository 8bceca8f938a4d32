/*
 * Drives a three-part opening animation from touch drags with a small state machine of open and
 * drag states. A touch in an open state records where the finger hit relative to the touched
 * transform and enters the paired drag state. Each drag projects the finger's screen position onto
 * the screen segment between two consecutive points and uses that fraction as the segment clip's
 * time, moving to the neighbouring drag state when the fraction leaves 0..1. stopDrag returns to
 * the paired open state.
 */
using UnityEngine;
using System.Collections;

public class OpenBuggyAutomata : Automata
{
    DragState d1, d2, d3;    
    OpenState o1, o2, o3;
    /// <summary>
    /// Screen offset from the touched transform to the hit point, subtracted in drag so the grabbed
    /// spot, not the transform origin, follows the finger.
    /// </summary>
    Vector2 positionFromHit;

    Camera camera;
    Animation animation;
    Transform transform;

    AnimationState[] animStates;

    /// <summary>
    /// Local-space points; drag reads entries ds.index and ds.index + 1 with index up to 2, so four
    /// are needed.
    /// </summary>
    Vector3[] positions;

    Vector2 screenPosition;

	public OpenBuggyAutomata(ArrayList banks, Vector3[] pos, Camera touchCamera, Animation anim):base(banks) {
        positions = pos;
        camera = touchCamera;
        animation = anim;
        transform = animation.transform;
    }

    public override void OnCreate() {
        d1 = new DragState(this, 0);
        d2 = new DragState(this, 1);
        d3 = new DragState(this, 2);
     
        o1 = new OpenState(this, 0);
        o2 = new OpenState(this, 1);
        o3 = new OpenState(this, 2);

        //open->drag transition
        o1.drag = d1;
        o2.drag = d2;
        o3.drag = d3;

        //drag->open transition
        d1.release = o1;
        d2.release = o2;
        d3.release = o3;

        //drag->drag transitions
        d1.prev = null;
        d2.prev = d1;
        d3.prev = d2;
        d1.next = d2;
        d2.next = d3;
        d3.next = null;

        // Release goes to the open state of the same index, so a later touch resumes dragging on
        // the segment where the last drag ended.
        initialState = o1;

        animStates = new AnimationState[3];

        animStates[0] = animation["open1"];
        animStates[1] = animation["open2"];
        animStates[2] = animation["open3"];
    }

    public void touched(AutomataBankTouch3D.Touch3DType postimes, Transform tr) {
        OpenState os = currentState as OpenState;
		if (os == null) { return; }

        Vector2 actionScreenPos = camera.WorldToScreenPoint(postimes.position);
        positionFromHit = actionScreenPos - (Vector2)camera.WorldToScreenPoint(tr.position);

        this.screenPosition = actionScreenPos;

        setState(os.drag);
    }

    public void drag(Vector2 deltaPosition, bool skipSecondRefresh = false)
    {
        DragState ds = currentState as DragState;
		if (ds == null) { return; }

        if (!skipSecondRefresh) { 
            screenPosition += deltaPosition;
        }

        Vector3 worldp1 = transform.TransformPoint(positions[ds.index]);
        Vector3 worldp2 = transform.TransformPoint(positions[ds.index + 1]);

        Vector2 screenp1 = camera.WorldToScreenPoint(worldp1);
        Vector2 screenp2 = camera.WorldToScreenPoint(worldp2);

        Vector2 aim = screenp2 - screenp1;
        Vector2 pos = screenPosition - screenp1 - positionFromHit;

        // Fraction of pos along aim, for example aim (100,0) and pos (50,20) give 0.5, placing the
        // clip halfway.
        float s = Vector2.Dot(aim, pos) / aim.sqrMagnitude;

        DragState change = null;
        if (s < 0) {
            change = ds.prev;
        } else if (s > 1) {
            change = ds.next;
        }

        AnimationState astate = animStates[ds.index];

        // The repeated call passes true, so the same screen position is projected onto the new
        // segment without adding the delta again, and at most one switch happens per call.
        if (change != null && !skipSecondRefresh) {
            //смена состояния только при первом вызове
            astate.enabled = false;
            setState(change);
            drag(deltaPosition, true); //смена состояния и обработать второй раз
        } else {
            // At the first and last segments prev or next is null, so s outside 0..1 is applied as
            // is.
            astate.speed = 0;
            astate.wrapMode = WrapMode.ClampForever;
            astate.weight = 1;
            astate.enabled = true;
            astate.normalizedTime = s;
        }
    }

    public void stopDrag() {
        DragState ds = currentState as DragState;
		if (ds == null) { return; }
        setState(ds.release);
    }

    /*========================= States =======================*/
    private class DragState : AutomataState
    {
        public int index;
        public DragState prev;
        public DragState next;
        public OpenState release;

        public DragState(OpenBuggyAutomata automata, int idx) : base(automata) {
            index = idx;
        }

        protected override void OnEnter()
        {
            //автомат далее может работать без слежки за анимацией
        }
    }

    private class OpenState : AutomataState
    {        
        public DragState drag;
        public int index;

        public OpenState(OpenBuggyAutomata automata, int idx) : base(automata) {
            index = idx;
        }
    }
}
