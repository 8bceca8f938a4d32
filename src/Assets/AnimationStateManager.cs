/*
 * Abstract base for an animation state tied to a CharacterAnimator. Subclasses must implement
 * playing with a transition time, stopping, producing the next AnimationStep, setting a weight and
 * a weighted rototranslation update. The notifications for added, removed or replaced animations
 * and the per-frame hooks do nothing by default.
 */
using UnityEngine;

public abstract class AnimationStateManager
{
    public string name;

    public CharacterAnimator animator;

    public bool rotations;

    public abstract void Play(float transition);

    public abstract void Stop();
    
    public abstract AnimationStep Step();

    public abstract void setWeight(float w);

    public abstract void rototranslateUpdate(float weight);

    /// <summary>
    /// Link to another state manager; nothing in this class reads or writes it.
    /// </summary>
    public AnimationStateManager previousState;

    public virtual void clipCall(AnimationEvent evt)
    {
    }

    public virtual void animationAdded()
    {
    }   
    
    public virtual void animationRemoved(int animation, Animation oldAnimation)
    {
    }

    public virtual void animationReplaced(int animation, Animation oldAnimation)
    {
    }

    public virtual void frame()
    {

    }

    public virtual void lateFrame()
    {

    }
}
