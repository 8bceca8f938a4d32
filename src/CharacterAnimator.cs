/*
 * Builds a Translator, Antitranslator, Directionator chain under the character and keeps it
 * aligned with the hips bone, while applying frozen additive deformation poses to every attached
 * Animation. initAnimator must run before startAnimator looks up the bone. Each LateUpdate
 * reapplies deformations, runs the current state manager's late frame, then eases any pending
 * rototranslation and recentres the chain. Adding, removing or replacing an Animation notifies
 * every entry in clips and reapplies deformations.
 */
using System; using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{
    public Animation[] animations;
    public String[] deformators;
    public float[] deformations;
    public Transform translate, antitranslate, directionate;
    public Transform mainJoint, refBone;
    public List<AnimationStep> animationList;
    public AnimationStateManager currentAnimation;
    public AnimationStep currentAnimationStep;
    public Dictionary<String, AnimationStateManager> clips;
    bool rototranslate, rotateStep;
    Vector3 translateStep, rotateAxisStep;
    float angleStep, oldTimeStep, timeStep;

    /// <summary>
    /// Depth-first search that checks parent itself first and returns the first match, or null.
    /// </summary>
    Transform getChildByName(Transform parent, String name)
    {
        if (parent.name == name) return parent;

        foreach (Transform child in parent)
        {
            Transform t = getChildByName(child, name);
            if (t) return t;
        }
        return null;
    }

    public void initAnimator()
    {
        rototranslate = false;

        antitranslate = new GameObject("Antitranslator").transform;
        translate = new GameObject("Translator").transform;
        directionate = new GameObject("Directionator").transform;

        translate.transform.parent = transform;
        antitranslate.transform.parent = translate.transform;
        directionate.transform.parent = antitranslate.transform;

        mainJoint = directionate;

        animations = new Animation[0];
        animationList = new List<AnimationStep>();
        clips = new Dictionary<string, AnimationStateManager>();
    }
    public void startAnimator()
    {
        refBone = getChildByName(transform, "Bn_Hips");
    }

    public void refreshDeformations()
    {
        foreach (Animation anim in animations)
        {
            for (int i = 0; i < Math.Min(deformators.Length, deformations.Length); ++i)
            {
                AnimationState state = anim[deformators[i]];
                if (state == null) continue;

                state.enabled = false;
                state.layer = 31;
                state.blendMode = AnimationBlendMode.Additive;
                // Deformation values map onto clip time: -1 gives 0, 0 gives 0.5 and 1 gives 1, so
                // 0.4 gives 0.7. Speed 0 with ClampForever holds that pose, which layer 31 adds on
                // top of the lower layers.
                state.normalizedTime = 0.5f + deformations[i] / 2.0f;
                state.speed = 0.0f;
                state.wrapMode = WrapMode.ClampForever;
                state.weight = 1.0f;

                // Negative values leave the state disabled, so only the upper half of the range
                // takes effect.
                if (deformations[i] < 0.0f) state.enabled = false;
                else state.enabled = true;
            }
        }
    }

    public void RotateCharacter(Vector3 axis, float angle)
    {
        Quaternion rot = Quaternion.AngleAxis(angle, axis);
        Vector3 u = refBone.position - directionate.position;
        // v is how far the rotation moves the hips' offset from directionate; translating the root
        // by -v counters that shift.
        Vector3 v = rot * u - u;

        directionate.Rotate(axis, angle);
        transform.Translate(-v);
    }

    public void Update()
    {
        if (currentAnimation != null) currentAnimation.frame();
    }
    void doRototranslation()
    {
        if (rototranslate)
        {
            float t = Time.time;
            float d = t - oldTimeStep;
            // a is the share of the remaining step applied this frame. With 0.5 s left and a 0.1 s
            // frame, a is 0.2 and 0.4 s remain. Once the frame reaches the remaining time, a is 1
            // and the rest is applied.
            float a = 1.0f; if (timeStep != 0.0f && d < timeStep) a = d / timeStep;
            timeStep -= d; oldTimeStep = t;
            Vector3 e = translateStep * a; translateStep -= e; transform.Translate(e);
            if (rotateStep) { float angle = angleStep * a; angleStep -= angle; directionate.Rotate(rotateAxisStep, angle); }
            if (timeStep <= 0.0f) rototranslate = false;
        }

        // translate sits at the hips' horizontal offset and antitranslate undoes it, so
        // directionate's position is unchanged while translate's pivot follows the bone.
        Vector3 f = refBone.position - directionate.position; f.y = 0.0f;
        translate.localPosition = f; antitranslate.localPosition = -f;
    }
    public void LateUpdate()
    {
        refreshDeformations();

        if (currentAnimation != null) currentAnimation.lateFrame();
        if (refBone == null) return;

        doRototranslation();
    }

    public void startNextAnimation()
    {
        if (currentAnimationStep == null) return;
        currentAnimationStep.Remove();
    }
    public void synchronizeRototranslation(bool rotations, float transition)
    {
        timeStep = transition;
        // Starting from the previous frame's time makes the first step count this frame's delta.
        oldTimeStep = Time.time - Time.deltaTime;
        rototranslate = true;

        translateStep = refBone.position - directionate.position;
        translateStep.y = 0.0f;

        rotateStep = rotations;
        if (rotations) Quaternion.Euler(refBone.eulerAngles).ToAngleAxis(out angleStep, out rotateAxisStep);
    }

    public void addAnimation(Transform parent, Animation child)
    {
        child.transform.parent = parent;

        Array.Resize(ref animations, animations.Length + 1);
        animations[animations.Length - 1] = child;

        foreach (KeyValuePair<String, AnimationStateManager> v in clips) v.Value.animationAdded();
        refreshDeformations();
    }
    public void removeAnimation(int animNumber)
    {
        Animation[] subArray = new Animation[animations.Length - 1];

        Array.Copy(animations, 0, subArray, 0, animNumber);
        // Example: with four entries, removing entry 1 copies entry 0, then entries 2 and 3 into
        // slots 1 and 2.
        Array.Copy(animations, animNumber + 1, subArray, animNumber, subArray.Length - animNumber);
        Animation orig = animations[animNumber]; animations = subArray;

        foreach (KeyValuePair<String, AnimationStateManager> v in clips) v.Value.animationRemoved(animNumber, orig);
        refreshDeformations();
    }
    public void substAnimation(Transform parent, Animation child, int animNumber)
    {
        child.transform.parent = parent;

        Animation orig = animations[animNumber];
        animations[animNumber] = child;

        foreach (KeyValuePair<String, AnimationStateManager> v in clips) v.Value.animationReplaced(animNumber, orig);
        refreshDeformations();
    }
}
