/*
 * Abstract animation step that can be played at once or queued, with a transition defaulting to
 * zero, then executed and removed.
 */
using UnityEngine;

public abstract class AnimationStep
{
    public abstract void Play(float transition = 0);
    public abstract void Execute();
    public abstract void Remove();

    public abstract void PlayQueued(float transition = 0);
}
