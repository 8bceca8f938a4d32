/*
 * Drives a buggy along a track sampled from a frozen Animation clip. Each sample moves the joint
 * transforms, and a normalized position picks a point among them: x runs across the joints from 0
 * to 1, and y runs along a track of length units. Start indexes nearby box colliders for each
 * slice of the clip. Each frame it then steers by accelerometer tilt, advances, places the model
 * and resolves frontal or lateral collisions. Every sample overwrites the clip time, the joint
 * positions and currentSection, so joints must be read right after their own sample. Once y passes
 * endAt times length, the score goes into the static end and the next scene loads.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BuggyMover : MonoBehaviour
{
    /// <summary>
    /// Track distance that maps to one full pass of the clip: y divided by length, taken modulo 1,
    /// is the normalized time sampled.
    /// </summary>
    public float length = 100.0f;
    public float collisionTime = 1.0f;
    public int collisionSteps = 10;
    public bool changeConstantHeight = true;
    /// <summary>
    /// Lerp weight applied once per frame to the accelerometer x reading; 0.1 moves the filtered
    /// value a tenth of the way to each new reading.
    /// </summary>
    public float lowPassAcceleratorsFactor = 0.1f;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the heading Lerp weight in moveBuggy, so heading
    /// smoothing depends on frame time.
    /// </summary>
    public float lowPassRotationFactor = 10.0f;
    public float lowPassDeltaRotationFactor = 0.5f;
    /// <summary>
    /// Forward component of the direction before normalizing; with tilt 0.5 and this at 1 the
    /// direction is about (0.447, 0.894), so larger values make tilt steer less.
    /// </summary>
    public float normalVerticalDirection = 1.0f;
    public float speed = 1.0f;
    public float wheelRotationFactor = 3f;
    public float maximumWheelRotation = 90f;
    public float maximumHeightChange = 0.1f;
    /// <summary>
    /// Count of clip slices used for collider lookup; stopsOfSections holds one fewer boundary than
    /// this.
    /// </summary>
    public int numberOfSections = 100;
    /// <summary>
    /// Distance the cross-track ray is shifted along joints[0]'s left axis before testing whether a
    /// touched collider straddles it.
    /// </summary>
    public float lateralCorrection = 0.3f;
    /// <summary>
    /// Largest x step taken back toward the previous x on each pass while a lateral collision
    /// persists.
    /// </summary>
    public float maximumStepInCollision = 0.05f;
    /// <summary>
    /// Seconds held still after a frontal hit before the back-off starts.
    /// </summary>
    public float hitBackWait = 5.0f;
    /// <summary>
    /// Distance in y the buggy eases backwards after a frontal hit.
    /// </summary>
    public float hitValue = 0.1f;
    public float hitBackTime = 5.0f;
    /// <summary>
    /// Seconds held after the back-off before lateral colliders are re-enabled and speed ramps up
    /// again.
    /// </summary>
    public float hitWait = 5.0f;
    public float hitFrontTime = 5.0f;
    public float hitFrontLateralTime = 3.0f;
    /// <summary>
    /// When true, elementsAdvancing begins with a straight, so even insertion indices are straights
    /// and odd ones curves; when false the parity flips.
    /// </summary>
    public bool firstElementStraight = true;
    public float stopPauseTime = 2f;
    public float initialWaitTime = 3f;
    /// <summary>
    /// Width of the band next to x = 0 or x = 1 that counts as touching a side.
    /// </summary>
    public float lateralHitTollerance = 0.01f;
    public float minimumSpeedForLateralHit = 0.1f;

    //benefits
    public float endAt = 1.05f;
    /// <summary>
    /// Points and coins subtracted, floored at zero, for a side hit and for a frontal obstacle hit.
    /// </summary>
    public int lateralHitPoints = 100;
    public int frontalHitPoints = 1000;
    public int lateralHitCoins = 2;
    public int frontalHitCoins=1;

    public float speedChangeSpeed = 2f;
    public float backgroundAudioTime = 2f;
    public float cryingTime = 3f;


    /// <summary>
    /// Segment from the first to the last joint at the current clip time, refreshed when
    /// getTransformation recalculates; collisions use it as the cross-track line.
    /// </summary>
    public Rails currentRails { get; protected set; }
    public Vector2 currentDirection { get; protected set; }
    public Vector2 currentPosition { get; protected set; }
    /// <summary>
    /// Movement clock; each frame adds Time.deltaTime to it, so advancePosition always sees a
    /// one-frame step.
    /// </summary>
    public float currentTime { get; protected set; }

    /// <summary>
    /// Its state speed is zeroed in Awake, so the joints move only when code sets normalizedTime
    /// and calls Sample.
    /// </summary>
    public Animation rails;

    /// <summary>
    /// Rail cross-section points; x interpolates between neighbours, and code indexes 0, 1 and 2
    /// directly, so at least three are needed.
    /// </summary>
    public Transform[] joints;

    /// <summary>
    /// Its scaled radius is the collision sphere's radius, and its center sets the sphere's offset
    /// from this transform.
    /// </summary>
    public SphereCollider baseRadius;

    public Transform[] baseColliders;
    public Transform[] baseNeutralColliders;
    public Transform[] baseMoveableColliders;

    /// <summary>
    /// Gathered in Start from the base roots, skipping any that carry SkipCollider; neutral ones
    /// are not filtered.
    /// </summary>
    protected BoxCollider[] colliders;
    protected BoxCollider[] neutralColliders;
    protected BoxCollider[] moveableColliders;

    /// <summary>
    /// Per section, the indices into colliders and neutralColliders whose bounds met that section's
    /// box in Start.
    /// </summary>
    protected int[][] collidersInSection;
    protected int[][] neutralCollidersInSection;

    public Transform buggy;
    public Transform regularWheel;
    public Transform inverseWheel;

    /// <summary>
    /// Rolling parts spun by how far they moved each frame; the first two measure motion along
    /// their right axis, the rest along forward, and all spin about local x.
    /// </summary>
    public Transform[] rotoTranslations;
    public Transform rotoTranslationRay;

    /// <summary>
    /// Height forced onto the joints in getRectSection and onto the normalized transform, so
    /// placement and collision ignore the clip's vertical motion.
    /// </summary>
    public float constantHeight;
    /// <summary>
    /// Smoothed heading in degrees; it is never wrapped, so it can leave 0..360.
    /// </summary>
    public float angle;
    public float deltaAngle;

    /// <summary>
    /// Ascending normalized times that end each collider section except the last; filled in Start.
    /// </summary>
    protected float[] stopsOfSections;

    /// <summary>
    /// Sorted y values where the track switches between straight and curve.
    /// </summary>
    public float[] elementsAdvancing;
    public int[] tracksForCurves;



    public EaserEase easerTypeForHits;
    public EaserEase easerTypeForHitsEnded;

    public Light[] dayLights;
    public Light[] nightLights;

    public float[] maxDayIntensities;
    public float[] minDayIntensities;

    protected float oldAcceleration;
    protected Vector3[] rotoTranslationPositions;
    /// <summary>
    /// Distance from rotoTranslations[0] to rotoTranslationRay, measured in Awake and used to
    /// convert travel into spin.
    /// </summary>
    protected float ray;

    protected AnimationState state;

    protected int currentSection;

    /// <summary>
    /// Offset from this transform to the sphere center, measured in world space in Awake;
    /// deltaCollision turns it by the current normalized rotation.
    /// </summary>
    protected Vector3 deltaCollisionNormal;

    /// <summary>
    /// Touched colliders that the shifted cross-track segment crosses, or that were already
    /// disabled; they are disabled so they stop counting as frontal hits.
    /// </summary>
    protected List<int> lateralColliders;
    protected TransformState currentNormalizedTransform;

    public Transform collidersParent;
    public Transform broadcastGroup;

    protected Vector3 deltaCollision
    {
        get
        {
            return currentNormalizedTransform.rotation * deltaCollisionNormal;
        }
    }

    public TextMonitor coins, points;

    public string sceneName;

    public AudioSource backgroundAudio;
    public AudioSource hitAudio;
    public AudioSource lateralHitAudio;

    public Transform baby;
    public Animation buggyAnimation;

    /// <summary>
    /// Result handed to the next scene; cleared in Awake and set just before the scene swap.
    /// </summary>
    public static End end;
    protected float radius;
    protected Quaternion regularWheelRotation;
	protected Quaternion inverseWheelRotation;

    protected bool paused;
    /// <summary>
    /// Setting either value first calls CancelInvoke, which drops every pending Invoke on this
    /// component, including changeCryingFalse and playBackground. True pauses at once; false clears
    /// paused only after stopPauseTime.
    /// </summary>
    public bool pause
    {
        get
        {
            return paused;
        }
        set
        {
            CancelInvoke();

            if(value)
                paused = value;
            else
                Invoke("stopPause", stopPauseTime);
        }
    }

    /// <summary>
    /// For each straight, the colliders used to pick a free track, built by getRectSection, plus
    /// one empty entry at the end.
    /// </summary>
    protected BoxCollider[][] collidersForTracks;

    protected void stopPause()
    {
        paused = false;
    }

    /// <summary>
    /// Maps a y distance to a straight or curve number: the binary-search insertion index is
    /// halved, and its parity decides the kind. With elementsAdvancing {10, 20, 30} and
    /// firstElementStraight, y = 15 gives index 1, so curve 0; y = 25 gives index 2, straight 1; an
    /// exact match on 10 gives index 0, straight 0.
    /// </summary>
    protected Section getSectionNumber(float y)
    {
        var answer = Array.BinarySearch(elementsAdvancing, y);

        // A negative result is the complement of the first larger element's index.
        if (answer < 0)
            answer = ~answer;

        return new Section
        {
            n = answer / 2,
            curve = firstElementStraight ? answer % 2 == 1 : answer % 2 == 0
        };
    }

    /// <summary>
    /// Builds the collider list for straight i. It samples the clip where that straight starts and
    /// flattens the joints. Colliders marked GetAsIs are kept unchanged; any other collider gets a
    /// persistent enlarged clone when a ray across the track from joints[1] hits a widened probe
    /// box. Moveable colliders are always included.
    /// </summary>
    protected BoxCollider[] getRectSection(int i)
    {
        // Index of straight i's start in elementsAdvancing; with firstElementStraight, straight 1
        // starts at element 1 and straight 2 at element 3, while straight 0 starts at 0.
        var index = (i - 1) * 2 + (firstElementStraight ? 1 : 0);
        var start = i != 0 ? elementsAdvancing[index] : 0;
        state.normalizedTime = Mathf.Clamp((start / length) % 1, 0, 1);

        rails.Sample();

        var result = new List<BoxCollider>(moveableColliders);

        foreach(var j in Enumerable.Range(0, joints.Length))
        {
            var v = joints[j].position;
            v.y = constantHeight;
            joints[j].position = v;
        }

        var width = (joints[2].position - joints[0].position).magnitude;

        var ray = new Ray(joints[1].position, -joints[1].right);

        foreach(var c in colliders)
        {
            if (c.GetComponent<GetAsIs>() != null)
                result.Add(c);
            else
            {
                // Temporary probe: the box is widened by twice the track width and shifted by the
                // sphere radius in the collider's local space, then destroyed after the single
                // raycast.
                var a = new GameObject(c.name + " (ray clone)").AddComponent<BoxCollider>();

                a.center = c.center;
                a.size = c.size;

                a.transform.parent = c.transform;
                a.transform.localPosition = Vector3.zero;
                a.transform.localScale = Vector3.one;
                a.transform.localRotation = Quaternion.identity;

                var w = a.transform.InverseTransformVector(Vector3.one * width * 2);
                var r = a.transform.InverseTransformVector(Vector3.one * radius);

                a.center -= a.transform.InverseTransformVector(joints[1].right).normalized * r.magnitude;
                a.size += w;

                if (a.Raycast(ray, out RaycastHit hit, float.PositiveInfinity))
                {
                    var z = r * 2;

                    // Kept clone grown by twice the radius vector, so the buggy's size counts; it
                    // is parented to the original and follows it.
                    var d = new GameObject(c.name + "(ray clone)").AddComponent<BoxCollider>();

                    d.center = c.center;
                    d.size = c.size;

                    d.transform.parent = c.transform;
                    d.transform.localPosition = Vector3.zero;
                    d.transform.localScale = Vector3.one;
                    d.transform.localRotation = Quaternion.identity;

                    d.center -= joints[1].right.normalized * r.magnitude;
                    d.size += z;

                    result.Add(d);
                }
                Destroy(a.gameObject);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Finds the section containing normalized time t and stores it in currentSection. With 100
    /// sections the stops run from 1/101 to 99/101, and t = 0.5 lands at index 50, the section
    /// spanning 50/101 to 51/101; times past the last stop give 99.
    /// </summary>
    protected int getSection(float t)
    {
        var result = Array.BinarySearch(stopsOfSections, t);

        if (result < 0)
            result = ~result;

        result = Math.Min(result, stopsOfSections.Length);

        currentSection = result;

        return result;
    }

	/// <summary>
	/// Picks a track among joints 0, 2 and 1: a curve returns its fixed entry, and on a straight
	/// each joint casts a ray to its left against that straight's colliders. A joint is rejected as
	/// soon as any hit is nearer than the best so far; otherwise its nearest hit becomes the best.
	/// When nothing is hit every candidate ties at infinity, and the last, joint 1, wins.
	/// </summary>
	protected int freeTrack(bool send = false)
    {
        var currentPosition = this.currentPosition;

        var section = getSectionNumber(currentPosition.y);

        if (section.curve)
            return tracksForCurves[section.n];

        // Samples the clip at the current position so the joints below belong to it; send is
        // passed through as recalculate.
        getTransformation(this.currentPosition, send);

        var maximum = 0f;
        var track = 0;

        foreach (var i in new int[]{ 0, 2, 1 })
        {
            var start = joints[i].position;
            var direction = joints[i].TransformVector(Vector3.left);

            var r = new Ray(start, direction);

            var m = float.PositiveInfinity;
            RaycastHit h;
            var canChoose = true;

            foreach (var collider in collidersForTracks[section.n])
            {
                // Using m as the limit accepts only hits nearer than the closest found so far, so
                // m ends as the nearest hit distance.
                if (!collider.Raycast(r, out h, m))
                    continue;

                m = h.distance;

                if (m < maximum)
                {
                    canChoose = false;
                    break;
                }
            }

            if (!canChoose)
                continue;

            maximum = m;
            track = i;
        }
        return track;
    }

    /// <summary>
    /// Sphere-box test: the bounds point nearest the sphere center must lie within radius. The
    /// collider is enabled only for the query, so disabled lateral colliders can still be measured.
    /// A hit is recorded for the gizmos.
    /// </summary>
    protected bool specificCollision(BoxCollider b, Vector3 center)
    {
        var enabled = b.enabled;

        b.enabled = true;

        var closestPoint = b.ClosestPointOnBounds(center);

        b.enabled = enabled;

        var result = (closestPoint - center).sqrMagnitude <= radius * radius;

        if(result)
        {
            oldPoint = closestPoint;
            oldBox = b.bounds;
            oldData = true;
        }

        return result;
    }

    protected Bounds oldBox = new Bounds(Vector3.zero, Vector3.zero);
    protected bool oldData;
    protected Vector3 oldPoint;

    /// <summary>
    /// Reports whether the cross-track segment, shifted by lateralCorrection toward joints[0]'s
    /// left, passes through the collider within max.
    /// </summary>
    protected bool segmentCollision(Collider b, Ray ray, float max)
    {
        ray.origin += joints[0].TransformVector(Vector3.left).normalized * lateralCorrection;
        return b.Raycast(ray, out RaycastHit h, max);
    }

    /// <summary>
    /// Returns where the segment from start to stop first enters the collider, or stop when it
    /// misses.
    /// </summary>
    protected Vector3 segmentCollisionTermination(Collider b, Vector3 start, Vector3 stop)
    {
        var direction = stop - start;

        var ray = new Ray(start, direction.normalized);

        if (!b.Raycast(ray, out RaycastHit hit, direction.magnitude))
            return stop;

        return hit.point;
    }

    /// <summary>
    /// True when collisions yields any frontal hit. With send it drains the whole sequence, which
    /// broadcasts every contact and fills lateralColliders for lateralCollisions.
    /// </summary>
    protected bool collided(Vector2 position, bool send = true, Vector3? dir = null)
    {
        var r = false;

        foreach (var collision in collisions(position, send, dir))
        {
            r = true;

            if (!send)
                return true;
        }

        return r;
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(currentNormalizedTransform.position + joints[0].TransformVector(Vector3.left).normalized * lateralCorrection, 0.01f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(currentNormalizedTransform.position + deltaCollision, radius);

        if (oldData)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawCube(oldBox.center, oldBox.size);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(oldPoint, 0.01f);
        }
    }

    /// <summary>
    /// Lazy sequence: nothing runs, not even the sampling, until it is enumerated. It tests the
    /// sphere against the current section's colliders and yields each enabled one the shifted
    /// cross-track segment does not cross, which counts as a frontal hit. Neutral colliders only
    /// receive a collided message.
    /// </summary>
    protected IEnumerable collisions(Vector2 position, bool send = true, Vector3? dir = null)
    {
        getTransformation(position);

        var center = currentNormalizedTransform.position + deltaCollision;


        if (send)
        {
            foreach (var c in neutralCollidersInSection[currentSection])
                if (specificCollision(neutralColliders[c], center))
                    neutralColliders[c].BroadcastMessage("collided", position, SendMessageOptions.DontRequireReceiver);
        }

        // Rebuilt on every pass, so it holds contacts from the latest pass only.
        lateralColliders = new List<int>();

        foreach (var c in collidersInSection[currentSection])
        {
            if (!specificCollision(colliders[c], center))
                continue;

            if (send)
            {
                colliders[c].BroadcastMessage("collided", position, SendMessageOptions.DontRequireReceiver);
                broadcastGroup.BroadcastMessage("globalHit", position, SendMessageOptions.DontRequireReceiver);
            }

            // A touched collider that the segment at the buggy's own clip time crosses, or one
            // already disabled, goes to the lateral list and is disabled instead of being yielded.
            if (send && colliders[c].enabled && !segmentCollision(colliders[c], currentRails.ray, currentRails.distance))
                yield return c;
            else
            {
                if (send)
                {
                    lateralColliders.Add(c);
                    colliders[c].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first listed lateral collider that still touches the sphere at the current
    /// normalized pose, or null; each one stays disabled after its test.
    /// </summary>
    protected BoxCollider lateralCollisions()
    {
        var center = currentNormalizedTransform.position + deltaCollision;

        foreach (var c in lateralColliders)
        {
            colliders[c].enabled = true;

            if (specificCollision(colliders[c], center))
            {
                colliders[c].enabled = false;
                return colliders[c];
            }

            colliders[c].enabled = false;
        }

        return null;
    }

    public bool night;
    public float lightFactor;
    public bool collideLaterally;

    /// <summary>
    /// Reads the character state, sets both crying flags to the same value and assigns it back.
    /// </summary>
    protected void changeCrying(bool crying)
    {
        var cState = characterBase.state;
        cState.outdoorCrying = crying;
        cState.crying = crying;
        characterBase.state = cState;
    }

    protected void changeCryingFalse()
    {
        changeCrying(false);
    }

    /// <summary>
    /// Measures the collision sphere, freezes the clip for manual sampling, places the buggy at x
    /// 0.5, y 0 and sets up the lights; stopsOfSections is allocated here but filled in Start.
    /// </summary>
    protected void Awake()
    {
        deltaCollisionNormal = baseRadius.transform.TransformPoint(baseRadius.center) - transform.position;

        end = null;

        radius = baseRadius.transform.TransformVector(baseRadius.radius * Vector3.up).magnitude;
        regularWheelRotation = regularWheel.localRotation;
        inverseWheelRotation = inverseWheel.localRotation;

        rails.Play();
        state = rails[rails.clip.name];
        state.speed = 0;

        stopsOfSections = new float[numberOfSections - 1];

        currentTime = Time.time;

        currentPosition = new Vector2(0.5f, 0);
        currentDirection = Vector2.up;
        getTransformation(currentPosition, true);

        var baseTransformState = currentNormalizedTransform;

        transform.position = baseTransformState.position;
        transform.rotation = baseTransformState.rotation;


        rotoTranslationPositions = rotoTranslations.Select(x => x.position).ToArray();
        ray = (rotoTranslationPositions[0] - rotoTranslationRay.position).magnitude;

        var scene = SwapScene.GetScene(transform);
        scene.backStack.backWithBack = true;
        // Without a scene manager, the inspector's night and lightFactor become the shared
        // lighting state.
        if(scene.manager == null)
        {
            GenerateChildren.isNight = night;
            GenerateChildren.staticState.factor = lightFactor;
        }

        foreach (var v in dayLights)
            v.gameObject.SetActive(!GenerateChildren.isNight);

        foreach (var v in nightLights)
            v.gameObject.SetActive(GenerateChildren.isNight);

        

        // Day lights dim linearly from max toward min intensity as the factor goes from 0 to 1;
        // the intensity arrays are indexed alongside dayLights.
        if (!GenerateChildren.isNight)
            foreach (var i in Enumerable.Range(0, dayLights.Length))
                dayLights[i].intensity = Mathf.Lerp(maxDayIntensities[i], minDayIntensities[i], GenerateChildren.staticState.factor);
    }

    /// <summary>
    /// Samples the clip at t wrapped into 0..1 and returns a copy of the joint positions.
    /// </summary>
    protected Vector3[] getRails(float t)
    {
        state.normalizedTime = Mathf.Clamp(t % 1, 0, 1);

        rails.Sample();

        return joints.Select(x => x.position).ToArray();
    }

    /// <summary>
    /// Maps a normalized position to a world pose. With three joints, x = 0.75 gives 1.5, halfway
    /// between joints 1 and 2, and x of 0 or less gives joint 0. A negative y gives a negative
    /// time, which the clamp turns into 0. With recalculate it also refreshes currentRails and
    /// currentNormalizedTransform.
    /// </summary>
    public TransformState getTransformation(Vector2 normalPosition, bool recalculate = false)
    {
        var clamp = 0f;

        if(normalPosition.x > 0)
            clamp = Mathf.Clamp((joints.Length - 1) * normalPosition.x, 0, joints.Length - 1);

        var a = (int)Mathf.Floor(clamp);
        var b = (int)Mathf.Ceil(clamp);

        state.normalizedTime = Mathf.Clamp((normalPosition.y / length) % 1, 0, 1);

        rails.Sample();

        // Side effect: updates currentSection for the collision code.
        getSection(state.normalizedTime);

        var interpolation = Mathf.Clamp((clamp - a) % 1, 0, 1);

        var transform = new TransformState
        {
            position = Vector3.Lerp(joints[a].position, joints[b].position, interpolation),
            rotation = Quaternion.Slerp(joints[a].rotation, joints[b].rotation, interpolation)
        };

        if (recalculate)
        {
            // Resamples at the same time; this local rails holds joint positions, not the
            // Animation field.
            var rails = getRails(state.normalizedTime);

            var v = rails[rails.Length - 1] - rails[0];

            var r = currentRails;

            r.ray = new Ray(rails[0], v.normalized);
            r.distance = v.magnitude;

            currentRails = r;
        }

        if (recalculate)
            currentNormalizedTransform = normalizedTransform(transform);

        return transform;
    }

    protected bool currentRightHit;
    protected bool currentLeftHit;

    protected void lateralHit()
    {
        if (!collideLaterally) return;

        removePoints(lateralHitPoints);
        removeCoins(lateralHitCoins);
        if (lateralHitAudio != null)
            lateralHitAudio.Play();
    }

    /// <summary>
    /// Returns the next position without storing it. It moves along currentDirection at
    /// currentSpeed for the time since currentTime, or not at all when straight is set. It raises
    /// one lateral hit when a side band is entered fast enough, then clamps x to 0..1.
    /// </summary>
    public Vector2 advancePosition(float time, bool straight = false)
    {
        var deltaTime = time - currentTime;

        var attempt = currentPosition + (!straight ? currentDirection * currentSpeed * deltaTime : Vector2.zero);

        // Leaving a band re-arms its hit, so staying pressed against a side costs only once; with
        // tolerance 0.01, x = 0.995 stays in the right band until it drops below 0.99.
        if (attempt.x > 0 && attempt.x < 1 - lateralHitTollerance)
            currentRightHit = false;

        if (attempt.x < 1 && attempt.x > lateralHitTollerance)
            currentLeftHit = false;

        // Uses the unclamped attempt, so pushing past a side still counts as speed.
        var lateralSpeed = Mathf.Abs(attempt.x - currentPosition.x) / deltaTime;

        if (attempt.x >= 1 - lateralHitTollerance)
        {
            if (!currentRightHit && lateralSpeed >= minimumSpeedForLateralHit)
                lateralHit();
            currentRightHit = true;
        }

        if (attempt.x <= lateralHitTollerance)
        {
            if (!currentLeftHit && lateralSpeed >= minimumSpeedForLateralHit)
                lateralHit();
            currentLeftHit = true;
        }

        attempt.x = Mathf.Clamp(attempt.x, 0, 1);

        return attempt;
    }

    public TransformState normalizedTransform(TransformState transformState)
    {
        transformState.position.y = constantHeight;
        return transformState;
    }

    /// <summary>
    /// One-pole low-pass on the normalized accelerometer x.
    /// </summary>
    protected float getAcceleration()
    {
        oldAcceleration = Mathf.Lerp(oldAcceleration, Input.acceleration.normalized.x, lowPassAcceleratorsFactor);

        return oldAcceleration;
    }

    /// <summary>
    /// Interpolates angles in degrees the short way round: the arguments are swapped so a is not
    /// above b, then b wraps down by 360 until it is within 180 of a. For a = 350, b = 10, t = 0.25
    /// the call becomes (10, 350, 0.75), b becomes -10, and the result is -5, the same as 355.
    /// </summary>
    protected float angleInterpolation(float a, float b, float t)
    {
        if (a > b)
            return angleInterpolation(b, a, 1f - t);

        while (b - a > 180)
            b -= 360;

        return Mathf.Lerp(a, b, t);
    }

    /// <summary>
    /// Subtracts from the monitor's extra points, floored at zero; removeCoins does the same for
    /// coins.
    /// </summary>
    protected void removePoints(int pts)
    {
        points.extraPoints-= pts;
        if(points.extraPoints < 0)
            points.extraPoints = 0;
    }
    
    protected void removeCoins(int pts)
    {
        coins.extraPoints-= pts;
        if(coins.extraPoints < 0)
            coins.extraPoints = 0;
    }

    /// <summary>
    /// Plays music only when the stored game data has it switched on; called through Invoke after
    /// backgroundAudioTime.
    /// </summary>
    protected void playBackground()
    {
        var gameData = (SwapScene.GetScene(transform).data[gameDataString].data as GameData);
        if(gameData.withMusic)
            backgroundAudio.Play();
    }

    protected CharacterBase characterBase;
    protected float currentSpeed;
    public HelpSlides helpSlides;
    /// <summary>
    /// Runs setup, then the whole ride, as one coroutine. It waits a frame before reaching the
    /// character and another before reading scene data. The collider tables are built before any
    /// movement, because collisions index them by currentSection.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;

        characterBase = baby.GetComponentInChildren<CharacterBase>();
        characterBase.canChangeCryAutomatically = false;

        characterBase.enabled = true;

        var cState = characterBase.state;
        cState.outdoor = true;
        characterBase.state = cState;

        yield return null;
        var data = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;

        if(!data.helpSlidesDone)
        {
            data.helpSlidesDone = true;
            data.change();
            helpSlides.ButtonClicked();
        }

        colliders = baseColliders.SelectMany(x => x.GetComponentsInChildren<BoxCollider>()).Where(x => x.GetComponent<SkipCollider>() == null).ToArray();
        neutralColliders = baseNeutralColliders.SelectMany(x => x.GetComponentsInChildren<BoxCollider>()).ToArray();
        moveableColliders = baseMoveableColliders.SelectMany(x => x.GetComponentsInChildren<BoxCollider>()).Where(x => x.GetComponent<SkipCollider>() == null).ToArray();

        collidersInSection = new int[numberOfSections][];
        neutralCollidersInSection = new int[numberOfSections][];
        

        foreach (var i in Enumerable.Range(0, numberOfSections))
        {
            // Sections are 1/(numberOfSections + 1) of the clip, with the last stretched to end at
            // 1; with 100 sections, section 0 spans 0 to 1/101 and section 99 spans 99/101 to 1.
            float prev = i != 0 ? ((float)i / (numberOfSections + 1)) : 0,
                next = i != (numberOfSections - 1) ? ((float)(i + 1) / (numberOfSections + 1)) : 1;

            var p = getRails(prev);
            var nextRails = getRails(next);

            // Box around the end joints at both ends of the section, grown by radius in size,
            // which is half the radius on each side.
            var b = new Bounds(p[0], Vector3.zero);
            b.Encapsulate(p[p.Length - 1]);
            b.Encapsulate(nextRails[0]);
            b.Encapsulate(nextRails[nextRails.Length - 1]);

            b.size += Vector3.one * radius;

            // Bounds are tested only once, here, so a collider that also appears in
            // moveableColliders is listed in every section.
            collidersInSection[i] = Enumerable.Range(0, colliders.Length)
                                              .Where(j => colliders[j].bounds.Intersects(b) || moveableColliders.Any(c => colliders[j] == c))
                                              .ToArray();
            neutralCollidersInSection[i] = Enumerable.Range(0, neutralColliders.Length)
                                                     .Where(j => neutralColliders[j].bounds.Intersects(b))
                                                     .ToArray();

            if (i != numberOfSections - 1)
                stopsOfSections[i] = next;
        }


        // Number of straights: with three entries and firstElementStraight it is (3 + 1 + 1) / 2 =
        // 2, and the empty slot at index n covers section numbers past the last straight.
        var n = (elementsAdvancing.Length + 1 + (firstElementStraight ? 1 : 0)) / 2;

        collidersForTracks = new BoxCollider[n + 1][];

        foreach (var i in Enumerable.Range(0, n))
            collidersForTracks[i] = getRectSection(i);

        collidersForTracks[n] = new BoxCollider[0];

        currentTime = Time.time;

        if(backgroundAudio != null)
            Invoke("playBackground", backgroundAudioTime);

        yield return new WaitForSeconds(initialWaitTime);

        // The ramp-up runs in its own coroutine while the loop below already reads currentSpeed.
        StartCoroutine(changeSpeed(true));

        while (currentPosition.y < endAt * length)
        {
            var inputAcceleration = new Vector2(getAcceleration(), normalVerticalDirection);

            currentDirection = inputAcceleration.normalized;

            var newTime = currentTime + Time.deltaTime;

            var oldX = this.currentPosition.x;

            currentPosition = advancePosition(newTime);

            // True when this frame moved x toward 0; the lateral branch steps back the other way.
            var greater = oldX > currentPosition.x;

            currentTime = newTime;

            moveBuggy();

            // Repeats only while a lateral step has just moved x and needs rechecking; a frontal
            // hit or no contact ends it.
            var checkCollisions = true;

            while (checkCollisions)
            {
                checkCollisions = false;

                if(collided(currentPosition))
                {
                    currentTime = newTime;

                    removePoints(frontalHitPoints);
                    removeCoins(frontalHitCoins);

                    changeCrying(true);
                    Invoke("changeCryingFalse", cryingTime);

                    buggyAnimation.Play();
                    if (hitAudio != null)
                        hitAudio.Play();

                    yield return new WaitForSeconds(hitBackWait);


                    var startTime = Time.time;

                    Vector2 startPosition = currentPosition,
                            endPosition = currentPosition - (Vector2.up * hitValue);

                    while(true)
                    {
                        // Paused time shifts startTime, so the easing resumes where it stopped.
                        while (pause)
                        {
                            startTime += Time.deltaTime;

                            yield return null;
                        }

                        yield return null;

                        var t = (Time.time - startTime) / hitBackTime;
                    
                        currentDirection = Vector2.up;
                        currentPosition = Easer.EaseVector2(easerTypeForHits, startPosition, endPosition, t);

                        // inverse keeps the model facing forward while it moves back.
                        moveBuggy(true);

                        var d = startPosition - currentPosition;
                        if (d.y >= hitValue)
                            break;
                    }

                    yield return new WaitForSeconds(hitWait);

                    // Start's frontal-hit branch is where lateral colliders disabled during
                    // contact are enabled again.
                    foreach (var l in lateralColliders)
                        colliders[l].enabled = true;

                    lateralColliders.Clear();

                    yield return null;

                    currentSpeed = 0;

                    StartCoroutine(changeSpeed(true));

                    currentLeftHit = currentRightHit = false;
                }
                else if(lateralCollisions())
                {
                    var currentPosition = this.currentPosition;
                    var oldPosition = currentPosition;

                    // Steps x back toward oldX by at most maximumStepInCollision per pass, snaps
                    // to oldX on overshoot, and rechecks after each step; going from oldX 0.5 to
                    // 0.62 with step 0.05, x becomes 0.57, then 0.52 if still touching, then 0.5.
                    if (Mathf.Abs(oldPosition.x - oldX) > maximumStepInCollision)
                    {
                        if (greater)
                            currentPosition.x += maximumStepInCollision;
                        else
                            currentPosition.x -= maximumStepInCollision;

                        if (oldX > currentPosition.x != greater)
                            currentPosition.x = oldX;

                        this.currentPosition = currentPosition;

                        checkCollisions = true;
                    }
                    else
                    {
                        currentPosition.x = oldX;
                        this.currentPosition = currentPosition;
                    }
                }
            }

            // Waits at least one frame, then keeps waiting while paused.
            do yield return null;
            while (pause);
        }

        // Slows to a stop while still moving forward, then records the score.
        yield return StartCoroutine(changeSpeed(false, true));

        end = new End();

        end.points = points.extraPoints;
        end.coins = coins.extraPoints;

        swapScene();
    }

    /// <summary>
    /// Pausing cancels pending Invokes, and stopping coroutines ends the main loop before the new
    /// scene loads.
    /// </summary>
    public void swapScene()
    {
        pause = true;
        StopAllCoroutines();
        SwapScene.GetScene(transform).manager.loadScene(sceneName);
    }

    /// <summary>
    /// Moves currentSpeed by speedChangeSpeed per second toward speed or zero, one step per frame,
    /// and with move also drives the buggy straight ahead. The clamp makes the limit exact, so the
    /// equality check ends the loop; the final step does not move.
    /// </summary>
    protected IEnumerator changeSpeed(bool increase, bool move = false)
    {
        for(;;)
        {
            currentSpeed += (increase ? 1 : -1) * Time.deltaTime * speedChangeSpeed;
            currentSpeed = Mathf.Clamp(currentSpeed, 0, speed);

            if ((increase && currentSpeed == speed) || (!increase && currentSpeed == 0))
                break;

            if(move)
            {
                currentDirection = Vector2.up;

                var newTime = currentTime + Time.deltaTime;

                currentPosition = advancePosition(newTime);

                currentTime = newTime;

                moveBuggy();
            }

            yield return null;

        }
    }

    public string objectsDataString = "objects", gameDataString = "game";

    /// <summary>
    /// Places the model and derives heading, wheel steer and wheel spin from the move since the
    /// last call, so transform.position must still hold the old position when delta is taken.
    /// </summary>
    protected void moveBuggy(bool inverse = false)
    {
        getTransformation(currentPosition, true);

        var state = currentNormalizedTransform;

        var delta = (inverse ? -1 : 1) * (state.position - transform.position);

        var oldAngle = angle;
        // Heading from the horizontal move, with x negated in the arctangent.
        angle = angleInterpolation(angle, Mathf.Atan2(delta.z, -delta.x) * Mathf.Rad2Deg, lowPassRotationFactor * Time.deltaTime);

        var deltaAngle = angle - oldAngle;

        // Wrapping to -180..180 keeps a heading crossing 360 from reading as a near full turn.
        while (deltaAngle > 180)
            deltaAngle -= 360;

        while (deltaAngle < -180)
            deltaAngle += 360;

        this.deltaAngle = angleInterpolation(this.deltaAngle, deltaAngle, lowPassDeltaRotationFactor);

        // Rebuilt from identity on each call, so only angle sets the body's yaw.
        buggy.rotation = Quaternion.identity;
        buggy.Rotate(angle * Vector3.up);

        var wheelAngle = Mathf.Clamp(this.deltaAngle * wheelRotationFactor, -maximumWheelRotation, maximumWheelRotation);

        // Wheels restart from their rest rotation on each call, so the steer never accumulates.
        regularWheel.localRotation = regularWheelRotation;
        regularWheel.Rotate(wheelAngle * Vector3.up);

        inverseWheel.localRotation = inverseWheelRotation;
        inverseWheel.Rotate(wheelAngle * Vector3.up);

        transform.position = state.position;

        foreach (var i in Enumerable.Range(0, rotoTranslations.Length))
        {
            var delta2 = (inverse ? -1 : 1) * (rotoTranslations[i].position - rotoTranslationPositions[i]);

            var originalRotoRotation = rotoTranslations[i].localRotation;
            // The measuring axis is taken with the local rotation reset, so the part's own spin
            // does not tilt it.
            rotoTranslations[i].localRotation = Quaternion.identity;

            var direction = (i < 2 ? Vector3.right : Vector3.forward);

            var normalDirection = rotoTranslations[i].TransformVector(direction).normalized;

            rotoTranslations[i].localRotation = originalRotoRotation;

            // Spin in degrees is travel along the axis times Rad2Deg times 2 over ray; 0.1 units
            // with ray 0.2 gives about 57 degrees.
            rotoTranslations[i].Rotate(Vector3.Dot(normalDirection, delta2) * Vector3.right * Mathf.Rad2Deg * 2 / ray);

            rotoTranslationPositions[i] = rotoTranslations[i].position;
        }
    }

    /// <summary>
    /// Score carried out of the scene through the static end field.
    /// </summary>
    public class End
    {
        public int points, coins;
    }

    public struct TransformState
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// n numbers straights and curves separately; curve says which kind it is.
    /// </summary>
    public struct Section
    {
        public int n;
        public bool curve;
    }

    /// <summary>
    /// Cross-track segment: origin at the first joint, unit direction toward the last, and its
    /// length.
    /// </summary>
    public struct Rails
    {
        public Ray ray;
        public float distance;
    }
}
