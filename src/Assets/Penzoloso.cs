/*
 * Simulates a damped spring swing of the first child about a reference bone: two tilt angles in
 * pos and a spin about the vertical axis in rot. doAnimation integrates them each frame from a
 * restoring term proportional to displacement, an optional timed external force, friction and
 * per-axis clamping, then applies the result through setupPosition. Forces come from addForce,
 * called either by other code or by generateForces. When autoMove is on, generateForces draws
 * random pushes from a seeded generator no sooner than minForceTime and no later than maxForceTime
 * after the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Penzoloso : MonoBehaviour
{

    public string baseJoint;
    public Vector2 pos;
    public float rot;
    public SeedGenerator seedGenerator;

    protected Transform refBone;
    protected Transform child;

    public float minForceTime = 1;
    public float maxForceTime = 60;

    public float forceProbability = 0.1f;
    public float minForceDuration = 0.2f;
    public float maxForceDuration = 1;

    public float minForceIntensity = 1;
    public float maxForceIntensity = 10;

    public float minRadius = 1;
    public float maxRadius = 10;

    public float linearConstant = 1;
    public float radialConstant = 1;

    public float linearFriction = 0.1f;
    public float radialFriction = 0.1f;

    public float linearPower = 1;
    public float radialPower = 1;

    public float maxHorizontalDisplacement = 5;
    public float maxVerticalDisplacement = 5;
    public float maxRadialDisplacement = 80;

    protected float forceTime;
    protected float forceTotalTime;

    protected Vector2 forceStart;
    protected Vector2 forceStop;

    protected float forceR1;
    protected float forceR2;

    protected float lastForceTime = 0;

    public Vector2 linearSpeed;
    public float radialSpeed;

    public bool autoMove = true;

    /// <summary>
    /// Depth-first search: at each level a direct child with the name wins, otherwise each child's
    /// subtree is searched in order; a leaf returns null.
    /// </summary>
    protected Transform find(Transform parent, string name)
    {
        if (parent.childCount == 0)
        {
            return null;
        }
        Transform self = parent.Find(name);
        if (self != null)
        {
            return self;
        }
        Transform ret;

        foreach (Transform child in parent)
        {
            ret = find(child, name);
            if (ret != null)
            {
                return ret;
            }
        }
        return null;
    }

    protected void Start()
    {
        refBone = find(transform, baseJoint);
        lastForceTime = Time.time;
        foreach (Transform self in transform)
        {
            // Only the first child is kept; it is the object that setupPosition swings.
            child = self;
            break;
        }
        StartCoroutine(doAnimation());
        if (autoMove)
        {
            StartCoroutine(generateForces());
        }
    }

    protected void setupPosition(Vector2 position, float rotation)
    {
        // Reset before rotating, so each frame's pose is absolute rather than added to the last
        // one.
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        Vector3 axis;
        float angle;
        // pos.x is used as the X Euler angle and pos.y as the Z angle, in degrees, then turned
        // into one axis and angle so the child can swing about the bone's position.
        Quaternion.Euler(position.x, 0, position.y).ToAngleAxis(out angle, out axis);
        child.transform.RotateAround(refBone.position, axis, angle);
        transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.up);
    }

    protected IEnumerator doAnimation()
    {
        lastForceTime = Time.time;
        forceTime = -1;
        while(true)
        {
            // Spring term: with linearConstant 1 and pos (2, 0) the pull is (-2, 0).
            Vector2 linearAcceleration = -linearConstant * pos;
            float radialAcceleration = -radialConstant * rot;
            if (forceTime >= 0)
            {
                if (forceTime <= forceTotalTime)
                {
                    // Over the force's duration the push vector moves linearly from forceStart to
                    // forceStop and the lever radius from forceR1 to forceR2; spin is driven by
                    // push magnitude times radius.
                    float r = Mathf.Lerp(forceR1, forceR2, forceTime / forceTotalTime);
                    Vector2 intensity = Vector2.Lerp(forceStart, forceStop, forceTime / forceTotalTime);
                    linearAcceleration += intensity * linearPower;
                    radialAcceleration += intensity.magnitude * r * radialPower;
                    forceTime += Time.deltaTime;
                }
                else
                {
                    forceTime = -1;
                }
            }
            // Friction acts on the speed predicted after this frame's acceleration: speed 0,
            // acceleration 10, dt 0.1 and friction 0.1 give a predicted 1, acceleration 9.9 and a
            // new speed of 0.99.
            Vector2 linearSp = linearSpeed + linearAcceleration * Time.deltaTime;
            float radialSp = radialSpeed + radialAcceleration * Time.deltaTime;
            linearAcceleration += -linearSp * linearFriction;
            radialAcceleration += -radialSp * radialFriction;
            linearSpeed += linearAcceleration * Time.deltaTime;
            radialSpeed += radialAcceleration * Time.deltaTime;
            Vector2 incPos = linearSpeed * Time.deltaTime;
            float incRot = radialSpeed * Time.deltaTime;
            pos += incPos;
            rot += incRot;
            // pos.x is limited by the vertical maximum and pos.y by the horizontal one. Speed is
            // zeroed only when still moving outward: pos.x 6 with limit 5 and speed +2 becomes 5
            // with speed 0, while speed -2 is kept.
            if (Mathf.Abs(pos.x) > maxVerticalDisplacement)
            {
                pos.x = Mathf.Clamp(pos.x, -maxVerticalDisplacement, maxVerticalDisplacement);
                if (Mathf.Sign(linearSpeed.x) == Mathf.Sign(pos.x))
                {
                    linearSpeed.x = 0;
                }
            }
            if (Mathf.Abs(pos.y) > maxHorizontalDisplacement)
            {
                pos.y = Mathf.Clamp(pos.y, -maxHorizontalDisplacement, maxHorizontalDisplacement);
                if (Mathf.Sign(linearSpeed.y) == Mathf.Sign(pos.y))
                {
                    linearSpeed.y = 0;
                }
            }
            if (Mathf.Abs(rot) > maxRadialDisplacement)
            {
                rot = Mathf.Clamp(rot, -maxRadialDisplacement, maxRadialDisplacement);
                if (Mathf.Sign(radialSpeed) == Mathf.Sign(rot))
                {
                    radialSpeed = 0;
                }
            }
            setupPosition(pos, rot);
            yield return null;
        }
    }

    public void addForce(float time, Vector2 start, Vector2 stop, float r1, float r2)
    {
        // Restarts the generator's spacing timer and replaces any force still running.
        lastForceTime = Time.time;
        forceTime = 0;
        forceTotalTime = time;
        forceStart = start;
        forceStop = stop;
        forceR1 = r1;
        forceR2 = r2;
    }

    protected IEnumerator generateForces()
    {
        // Seeded, so the same seed reproduces the same sequence of pushes.
        System.Random rand = new System.Random(seedGenerator.getSeed());
        while (true)
        {
            // Waits in random steps of up to one second until minForceTime has passed since the
            // last force.
            while (minForceTime > Time.time - lastForceTime)
            {
                yield return new WaitForSeconds((float)rand.NextDouble());
            }
            // A push is forced once maxForceTime has passed; before that each check succeeds with
            // forceProbability.
            if (maxForceTime <= Time.time - lastForceTime || rand.NextDouble() < forceProbability)
            {
                float time = Mathf.Lerp(minForceDuration, maxForceDuration, (float)rand.NextDouble());
                float r1 = Mathf.Lerp(minRadius, maxRadius, (float)rand.NextDouble());
                float r2 = Mathf.Lerp(minRadius, maxRadius, (float)rand.NextDouble());
                // The span is far below 180, so LerpAngle acts as Lerp and gives an angle in
                // radians between 0 and 2π; the stop direction lies within π/2 of it.
                float start = Mathf.LerpAngle(0, Mathf.PI * 2, (float)rand.NextDouble());
                float stop = Mathf.LerpAngle(start - Mathf.PI / 2, start + Mathf.PI / 2, (float)rand.NextDouble());
                float intensity1 = Mathf.Lerp(minForceIntensity, maxForceIntensity, (float)rand.NextDouble());
                float intensity2 = Mathf.Lerp(minForceIntensity, maxForceIntensity, (float)rand.NextDouble());
                Vector2 startVector = new Vector2(Mathf.Cos(start), Mathf.Sin(start)) * intensity1;
                Vector2 stopVector = new Vector2(Mathf.Cos(stop), Mathf.Sin(stop)) * intensity2;
                addForce(time, startVector, stopVector, r1, r2);
            }
            yield return new WaitForSeconds((float)rand.NextDouble());
        }
    }

}
