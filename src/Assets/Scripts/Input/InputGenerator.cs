/*
 * Turns Unity's raw touch and accelerometer readings into higher-level events each frame: taps,
 * drags, two-finger rotate/translate/scale gestures, cancel and revert. These are sent through the
 * InputDispatcher that RequireComponent places on the same object. step chains a mask through the
 * events it sends: each dispatchEvent result goes through genMask, so later events in the same
 * frame see what earlier handlers returned. It branches on the number of fingers down: zero
 * flushes a delayed tap and ends a two-finger gesture, one tracks taps and drags, two tracks the
 * finger pair, and three or more revert. Timing, positions and speed carry over between calls, and
 * speeds divide by the previous frame's dTime.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(InputDispatcher))]
public class InputGenerator : MonoBehaviour
{
    InputDispatcher dispatcher;
    /// <summary>
    /// Time.time of the latest tap start, tap release or two-finger start; elapsed times and the
    /// delayed tap dispatch are measured from it.
    /// </summary>
    float touchTime;
    /// <summary>
    /// True once the last single touch was released without dragging, so a Touch event may still be
    /// pending; Began sets it back to false.
    /// </summary>
    bool endTouch;
    /// <summary>
    /// Number of taps in the current sequence; a new tap that starts within touchRadius of position
    /// adds one, so two close taps give 2.
    /// </summary>
    int numTouches;
    /// <summary>
    /// Where the first tap of the sequence landed; the radius test and the oldTouch summary use it.
    /// </summary>
    Vector2 position;

    /// <summary>
    /// Where the current finger went down; drag distance and drag speed are measured from here.
    /// </summary>
    Vector2 dragStart;
    bool inDrag;
    /// <summary>
    /// Smoothed velocity in pixels per second, shared by single-finger drags and the two-finger
    /// gesture.
    /// </summary>
    Vector2 speed;
    /// <summary>
    /// Becomes true once a drag is at least one pixel away from dragStart; it is reset when a drag
    /// starts.
    /// </summary>
    bool moved;

    ////////////////
    // MULTITOUCH //
    ////////////////

    bool multiTouch;
    /// <summary>
    /// Set when a two-finger gesture has been ended or three fingers were seen; case 2 then ignores
    /// fingers until every finger is lifted.
    /// </summary>
    bool endMultiTouch;
    /// <summary>
    /// Finger ids of the tracked pair, lower id first; a different pair ends the gesture.
    /// </summary>
    int? fingerId1;
    int? fingerId2;
    /// <summary>
    /// Finger positions from the previous frame; pos1 also feeds the per-frame single-finger drag
    /// speed.
    /// </summary>
    Vector2 pos1;
    Vector2 pos2;
    /// <summary>
    /// Positions of the two fingers when the pair was first seen; rotation, scale and translation
    /// are measured against them.
    /// </summary>
    Vector2 startingPosition1;
    Vector2 startingPosition2;
    /// <summary>
    /// Time.time of the first tap in the sequence, copied into oldTouch.startTime.
    /// </summary>
    float startTime;
    /// <summary>
    /// False until the gesture's dominant strength first exceeds minimumStrength; initialBehaviours
    /// is then fixed for the rest of the gesture.
    /// </summary>
    bool withBehaviours;

    /// <summary>
    /// Seconds of quiet after a release before the pending Touch is dispatched, e.g. a release at
    /// 2.0 s dispatches on the first empty frame after 2.5 s.
    /// </summary>
    public float touchInterTime = 0.5f;
    /// <summary>
    /// Tap radius in pixels; it is compared squared, so 20 allows a squared distance of 400.
    /// </summary>
    public float touchRadius = 20;
    public float dragRadius = 5;
    /// <summary>
    /// Seconds a finger may rest before it counts as a drag even without moving.
    /// </summary>
    public float pressTime = 0.5f;
    /// <summary>
    /// Weight of the newest per-frame speed; 0.9 with new (100,0) and old (0,0) gives (90,0).
    /// </summary>
    public float instantSpeedStrength = 0.9f;
    public float rotationStrength = 1;
    public float translationStrength = 1;
    public float scaleStrength = 1;
    /// <summary>
    /// The largest of the three gesture strengths must exceed this before the initial behaviours
    /// are fixed.
    /// </summary>
    public float minimumStrength = 1;

    /// <summary>
    /// Summary of the last finished tap sequence; it is sent later as Touch, or as the data of
    /// PartialTouch.
    /// </summary>
    InputTypes.TouchInfo oldTouch;
    /// <summary>
    /// Last single-finger event; when a second finger arrives it is wrapped in a Change event.
    /// </summary>
    InputTypes.Event lastTouchEvent;
    InputTypes.RotoTranslateScaleInfo.Behaviour[] initialBehaviours;
    /// <summary>
    /// Reused across frames so EndRotoTranslateScale can resend the last computed values.
    /// </summary>
    InputTypes.RotoTranslateScaleInfo lastRotoTranslateScaleInfo;

    ////////////////

    private void Awake()
    {
        dispatcher = GetComponent<InputDispatcher>();
        numTouches = 0;
        // With numTouches at 0, the delayed dispatch in step stays idle until a tap has been
        // recorded.
        endTouch = true;

        multiTouch = false;
        endMultiTouch = false;

        touchTime = Time.time;
    }
    
    /// <summary>
    /// A null mask from a handler means no restriction, so it falls back to InputTypes.All.
    /// </summary>
    int genMask(int? mask)
    {
        return mask ?? InputTypes.All;
    }

    /// <summary>
    /// Returns null whatever mask was accumulated; dTime is the frame duration that divides
    /// per-frame displacements.
    /// </summary>
    public int? step(int? initialMask, float dTime)
    {
        int mask = initialMask ?? InputTypes.All;
        InputTypes.Event evt;

        // Touch data
        Touch[] touches = new Touch[Input.touchCount];
        // Builds one log line per touch with its id, phase, position, tap count and delta time; it
        // is logged only when touches exist.
        string s = String.Empty;
        for (int i = 0; i < Input.touchCount; i++)
        {
            touches[i] = Input.GetTouch(i);
            s = s + touches[i].fingerId + " " + touches[i].phase + " " + touches[i].position + " " + touches[i].tapCount + " " + touches[i].deltaTime + "\n";
        }

        if (Input.touchCount > 0)
            Debug.Log(s);

        evt.type = InputTypes.Acceleration;
        // A zero vector is skipped. The negated acceleration is sent with a null mask, and the
        // returned mask is discarded.
        if (SystemInfo.supportsAccelerometer && Input.acceleration != Vector3.zero)
        {
            evt.data = -Input.acceleration;
            dispatcher.dispatchEvent(evt, null);
        }

        // Every raw touch is forwarded first, each dispatch's mask feeding the next one.
        evt.type = InputTypes.TouchEvent;
        foreach (var t in touches)
        {
            evt.data = t;
            mask = genMask(dispatcher.dispatchEvent(evt, mask));
        }

        switch (Input.touchCount)
        {
            case 0:
                // Delayed touch dispatching
                if (numTouches != 0 && endTouch && Time.time - touchTime > touchInterTime)
                {
                    evt.type = InputTypes.Touch;
                    evt.data = oldTouch;
                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                    numTouches = 0;
                }

                // End of rotatranscale
                if (multiTouch && !endMultiTouch)
                {
                    evt.type = InputTypes.EndRotoTranslateScale;
                    evt.data = lastRotoTranslateScaleInfo;
                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                }
                
                // With no fingers down, a new two-finger gesture may start again.
                multiTouch = false;
                endMultiTouch = false;

                // Reset states
                inDrag = false;
                break;

            case 1:
                // Starts touching
                // End of multipletouch
                if (multiTouch && !endMultiTouch)
                {
                    evt.type = InputTypes.EndRotoTranslateScale;
                    evt.data = lastRotoTranslateScaleInfo;
                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                    endMultiTouch = true;
                }
                else
                {
                    // Single touch
                    Touch touch = touches[0];
                    if (touch.phase == TouchPhase.Began)
                        touchTime = Time.time;

                    // Both distances use position and dragStart from earlier frames; Began
                    // recomputes dragStart and zeroes the drag distance.
                    float touchSquaredDist = (touch.position - position).sqrMagnitude;
                    float touchAllowed = touchRadius * touchRadius;

                    float dragSquaredDist = (touch.position - dragStart).sqrMagnitude;
                    float dragAllowed = dragRadius * dragRadius;

                    float dt = Time.time - touchTime;


                    // PartialTouch carries the previous sequence summary; evt2, a copy of the
                    // struct retyped as Touch, is the final form of the same data.
                    evt.type = InputTypes.PartialTouch;
                    evt.data = oldTouch;

                    // The speed and moved values read here come from before this frame's update,
                    // so the Drag event reports the previous frame's speed.
                    InputTypes.DragInfo partialDragInfo = new InputTypes.DragInfo();
                    partialDragInfo.start = dragStart;
                    partialDragInfo.stop = touch.position;
                    partialDragInfo.delta = partialDragInfo.stop - dragStart;
                    partialDragInfo.time = Time.time - touchTime;
                    partialDragInfo.speed = speed;
                    partialDragInfo.moved = moved;
                    // moving also needs the finger to have moved at least one pixel this frame,
                    // i.e. a squared delta of at least 1.
                    partialDragInfo.moving = moved && (touch.deltaPosition.sqrMagnitude >= 1);

                    InputTypes.Event evt2 = evt;
                    evt2.type = InputTypes.Touch;
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            touchTime = Time.deltaTime;
                            endTouch = false;
                            touchTime = Time.time;
                            dragStart = touch.position;
                            dt = 0;
                            dragSquaredDist = 0;
                            partialDragInfo.start = dragStart;
                            partialDragInfo.delta = Vector2.zero;
                            partialDragInfo.time = 0;

                            // First tap of a sequence: it records where and when the sequence
                            // started.
                            if (numTouches == 0)
                            {
                                position = touch.position;
                                numTouches++;
                                startTime = Time.time;
                                partialDragInfo.time = 0;
                            }
                            else
                            {
                                // A tap close to the first one continues the sequence;
                                // PartialTouch is sent now and the final Touch waits for the quiet
                                // period.
                                if (touchSquaredDist <= touchAllowed)
                                {
                                    // Delay dispatching
                                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                                    numTouches++;
                                }
                                else
                                {
                                    // A tap far away flushes the old sequence as Touch, restarts
                                    // the count at 1, then sends Change wrapping the PartialTouch
                                    // event.
                                    mask = genMask(dispatcher.dispatchEvent(evt2, mask));
                                    numTouches = 1;
                                    startTime = Time.time;
                                    InputTypes.Event evtChange;
                                    evtChange.type = InputTypes.Change;
                                    evtChange.data = evt;
                                    mask = genMask(dispatcher.dispatchEvent(evtChange, mask));
                                }
                            }

                            break;

                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            // Drag
                            if (dt > pressTime || dragSquaredDist > dragAllowed || inDrag)
                            {
                                // Average speed since touch-down; when no time has passed it can
                                // be NaN, and the check below replaces it.
                                Vector2 instantSpeed = (touch.position - dragStart) / (Time.time - touchTime);
                                if (inDrag)
                                {
                                    // Velocity over the last frame, from last frame's position
                                    // pos1 and the frame time.
                                    Vector2 instantSpeed2 = (touch.position - pos1) / dTime;
                                    if (Single.IsNaN(speed[0]) || Single.IsNaN(speed[1]))
                                        speed = instantSpeed;
                                    else
                                        speed = instantSpeedStrength * instantSpeed2 + (1 - instantSpeedStrength) * speed;
                                }
                                else
                                {
                                    speed = instantSpeed;
                                    moved = false;
                                }

                                if (!moved)
                                    if ((touch.position - dragStart).sqrMagnitude >= 1)
                                        moved = true;

                                // While the sequence holds more than one tap, each drag frame also
                                // sends the Touch event with the previous summary.
                                if (numTouches > 1)
                                    mask = genMask(dispatcher.dispatchEvent(evt2, mask));

                                inDrag = true;

                                evt.type = InputTypes.Drag;
                                evt.data = partialDragInfo;
                                mask = genMask(dispatcher.dispatchEvent(evt, mask));
                            }

                            break;

                        case TouchPhase.Ended:
                            // Ending a drag clears the tap sequence and sends EndDrag with a null
                            // mask.
                            if (inDrag)
                            {
                                numTouches = 0;
                                evt.type = InputTypes.EndDrag;
                                evt.data = partialDragInfo;
                                mask = genMask(dispatcher.dispatchEvent(evt, null));
                            }
                            else
                            {
                                // Ending a tap records the summary and resets touchTime, so the
                                // quiet period in case 0 counts from the release.
                                endTouch = true;
                                touchTime = Time.time;
                                oldTouch.positions = new Vector2[] { position, touch.position };
                                oldTouch.delta = touch.position - position;
                                oldTouch.n = numTouches;
                                oldTouch.startTime = startTime;
                                oldTouch.endTime = Time.time;
                            }
                            inDrag = false;
                            break;

                        // A cancelled touch drops the sequence and sends Cancel with a null mask.
                        case TouchPhase.Canceled:
                            {
                                numTouches = 0;
                                evt.type = InputTypes.Cancel;
                                evt.data = null;
                                mask = genMask(dispatcher.dispatchEvent(evt, null));
                                break;
                            }
                        default:
                            break;
                    }

                    // Stores the event as it was last retyped (PartialTouch, Drag, EndDrag or
                    // Cancel); pos1 feeds the next frame's speed.
                    lastTouchEvent = evt;
                    pos1 = touch.position;
                }
                break;

            case 2:
                // Runs before the resets below, so after those resets it fires only when a tap
                // sequence, a pending release or a drag was active.
                if (numTouches > 1 || endTouch || inDrag)
                {
                    InputTypes.Event evt2 = lastTouchEvent;

                    evt.type = InputTypes.Change;
                    evt.data = evt2;
                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                }

                // After a gesture ended or three fingers were seen, two fingers do nothing until
                // all fingers lift.
                if (endMultiTouch)
                    break;

                numTouches = 0;
                endTouch = false;
                inDrag = false;

                // Choses in Order

                int order0 = 0;
                // Sorting by finger id keeps t0 and t1 tied to the same fingers whatever order
                // GetTouch returns.
                if (touches[0].fingerId > touches[1].fingerId)
                    order0 = 1;

                int order1 = 1 - order0;

                Touch t0 = touches[order0];
                Touch t1 = touches[order1];

                int iTouch0 = t0.fingerId;
                int iTouch1 = t1.fingerId;

                var deltas = new Vector2[] { t0.deltaPosition, t1.deltaPosition };

                // Mean displacement of both fingers since the pair started, over elapsed time;
                // (10,0) each over 0.5 s gives (20,0).
                Vector2 instantSpeedAvgOrig = (t0.position - startingPosition1 + (t1.position - startingPosition2)) / (Time.time - touchTime) * 0.5f;

                // Initializing
                if (multiTouch && iTouch0 == fingerId1 && iTouch1 == fingerId2)
                {
                    Vector2 instantSpeedAvg = (t0.position - pos1 + (t1.position - pos2)) / dTime * 0.5f;
                    if (Single.IsNaN(speed[0]) || Single.IsNaN(speed[1]))
                        speed = instantSpeedAvgOrig;
                    else
                        speed = instantSpeedStrength * instantSpeedAvg + (1 - instantSpeedStrength) * speed;
                }
                else
                {
                    // A new pair while a gesture is active ends the old gesture and stops for this
                    // frame; the next frame initializes the new pair.
                    if (multiTouch)
                    {
                        // End the old rototranslatescale
                        evt.type = InputTypes.EndRotoTranslateScale;
                        evt.data = lastRotoTranslateScaleInfo;
                        mask = genMask(dispatcher.dispatchEvent(evt, mask));
                        multiTouch = false;
                        break;
                    }

                    fingerId1 = iTouch0;
                    fingerId2 = iTouch1;

                    startingPosition1 = t0.position;
                    startingPosition2 = t1.position;
                    touchTime = Time.time;
                    speed = instantSpeedAvgOrig;

                    // The behaviours stay None until some strength passes minimumStrength.
                    initialBehaviours = new InputTypes.RotoTranslateScaleInfo.Behaviour[]
                        {
                            InputTypes.RotoTranslateScaleInfo.Behaviour.None,
                            InputTypes.RotoTranslateScaleInfo.Behaviour.None,
                            InputTypes.RotoTranslateScaleInfo.Behaviour.None
                        };
                    withBehaviours = false;
                }

                // Both vectors point from the lower-id finger to the other, at the start and now.
                Vector2 start = startingPosition2 - startingPosition1;
                Vector2 stop = t1.position - t0.position;

                lastRotoTranslateScaleInfo.starts = new Vector2[]
                    {
                        startingPosition1,
                        startingPosition2,
                    };

                lastRotoTranslateScaleInfo.stops = new Vector2[]
                    {
                        t0.position,
                        t1.position,
                    };

                lastRotoTranslateScaleInfo.deltas = deltas;

                lastRotoTranslateScaleInfo.time = Time.time - touchTime;

                lastRotoTranslateScaleInfo.speed = speed.magnitude;

                // Rotation
                lastRotoTranslateScaleInfo.rotation = (Mathf.Atan2(stop.y, stop.x) - Mathf.Atan2(start.y, start.x) + Mathf.PI * 2) % (Mathf.PI * 2);

                // Zoom
                lastRotoTranslateScaleInfo.scale = Mathf.Sqrt(stop.sqrMagnitude / start.sqrMagnitude);

                // Translation
                lastRotoTranslateScaleInfo.delta = (t0.position - startingPosition1) + (t1.position - startingPosition2);
                
                {
                    float rot;
                    // Folds the angle into [0, π] so either turn direction counts the same; 3π/2
                    // becomes π/2.
                    if (lastRotoTranslateScaleInfo.rotation <= Mathf.PI)
                        rot = lastRotoTranslateScaleInfo.rotation;
                    else
                        rot = Mathf.PI * 2 - lastRotoTranslateScaleInfo.rotation;
                    // The factor 2/(π/4) makes a 45° turn give 2 × rotationStrength.
                    rot *= 2 / (Mathf.PI/4) * rotationStrength;

                    // Normalized by the shorter screen side; 270 px on a 1080 px side gives
                    // 270/1080×4 = 1.
                    float trans =
                        lastRotoTranslateScaleInfo.delta.magnitude * translationStrength /
                            Math.Min(Screen.width, Screen.height) * 4;
                    // |ln ratio| treats spread and pinch alike: both 2 and 0.5 give about 0.69×4 ≈
                    // 2.77.
                    float scale = Mathf.Abs(Mathf.Log (lastRotoTranslateScaleInfo.scale)) * scaleStrength * 4;
                    lastRotoTranslateScaleInfo.rotationStrength = rot;
                    lastRotoTranslateScaleInfo.translationStrength = trans;
                    lastRotoTranslateScaleInfo.scaleStrength = scale;

                    int imax = 0, imin = 0;
                    float[] strs = { rot, trans, scale };
                    for (int i = 1; i < 3; ++i)
                    {
                        if (strs[i] > strs[imax])
                            imax = i;
                        if (strs[i] < strs[imin])
                            imin = i;
                    }

                    // Happens when no later value is strictly above or below the first, e.g. all
                    // equal; imin then moves to 1.
                    if (imax == imin)
                        ++imin;

                    // The indices 0, 1 and 2 add up to 3, so the remaining one is the middle rank.
                    int imed = 3 - imin - imax;

                    // Indices follow the order of strs (rotation, translation, scale), ranked
                    // strongest first.
                    lastRotoTranslateScaleInfo.currentBehaviours = new InputTypes.RotoTranslateScaleInfo.Behaviour[]
                        {
                            (InputTypes.RotoTranslateScaleInfo.Behaviour)imax,
                            (InputTypes.RotoTranslateScaleInfo.Behaviour)imed,
                            (InputTypes.RotoTranslateScaleInfo.Behaviour)imin,
                        };

                    if (!withBehaviours && strs[imax] > minimumStrength)
                    {
                        // All the behaviours are initialized at the same time
                        // in order to be coherent.
                        withBehaviours = true;
                        initialBehaviours = lastRotoTranslateScaleInfo.currentBehaviours;
                    }

                    lastRotoTranslateScaleInfo.initialBehaviours = initialBehaviours;
                }

                evt.type = InputTypes.RotoTranslateScale;
                evt.data = lastRotoTranslateScaleInfo;
                mask = genMask(dispatcher.dispatchEvent(evt, mask));

                // Marks the gesture active and stores positions for the next frame's velocity
                // blend.
                multiTouch = true;

                pos1 = t0.position;
                pos2 = t1.position;

                break;

            default:
                // 3 or more fingers : Cancel everything
                if (numTouches != 0 || multiTouch)
                {
                    evt.type = InputTypes.Revert;
                    evt.data = null;
                    mask = genMask(dispatcher.dispatchEvent(evt, mask));
                }
                endMultiTouch = true;

                break;
        }

        return null;
    }

}
