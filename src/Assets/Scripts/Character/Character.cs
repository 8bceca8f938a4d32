/*
 * Plays a queue of named animations in step across every registered Animation component, with
 * parallel queues holding each entry's blend time and start time. The head of the queue is what
 * plays. An end event added to each normal clip of animationBaby calls StopAnimationInternal,
 * which dequeues the head and starts the next, and an empty queue makes the CharacterModifier
 * components request a new one. Modifiers are found, sorted and initialized in Start, and they add
 * models through addModel, which syncs each new model to the current animation. Deformations are
 * separate additive clips frozen at a pose chosen by a value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
    public CharacterDeformations deformator;
    public Animation animationBaby;
    /// <summary>
    /// Each name listed here maps to itself plus aliasSuffix in aliasAnimationMap; see
    /// setupAnimation.
    /// </summary>
    public string[] aliasAnimations;
    /// <summary>
    /// Clips whose motion of deltaAnimationReference is measured once in Start and stored in
    /// deltaTransforms.
    /// </summary>
    public string[] deltaAnimations;
    public Transform deltaAnimationReference;
    /// <summary>
    /// Sorted by descending priority in Start; every notification loop below follows that order.
    /// </summary>
    protected CharacterModifier[] modifiers;

    protected List<Animation> animations;
    /// <summary>
    /// Deformation clip name to value. Each starts at -10, below the -1 enable threshold in
    /// deformParameter, so every deformation starts disabled.
    /// </summary>
    protected Dictionary<string, float> deformations;
    /// <summary>
    /// Head is the playing animation. The blend and time queues are kept in step with it, with one
    /// entry each per enqueue and dequeue.
    /// </summary>
    protected Queue<string> animationsQueue;
    protected Queue<float> animationBlendsQueue;
    protected Queue<float> animationTimesQueue;
    public float defaultBlendTime = 0.2f;
    public float lastBlendTime = 0.2f;

    /// <summary>
    /// State of the current normal animation on a model other than animationBaby; time,
    /// normalizedTime and length read it.
    /// </summary>
    protected AnimationState currentState;
    protected List<AnimationState> currentStates = new List<AnimationState>();

    public enum Environment { None = 0, Nursery = 1, Room = 2, Outdoor = 3, Everywhere = 4};
    public Environment environment = Environment.Nursery;
    /// <summary>
    /// Makes only the very first queued animation start without a blend.
    /// </summary>
    protected bool firstAnimation = true;

    protected Dictionary<string, DeltaTransform> deltaTransforms = new Dictionary<string, DeltaTransform>();

    public string aliasSuffix = "_duplicate";
    public Dictionary<string, string> aliasAnimationMap = new Dictionary<string, string>();

    public struct DeltaTransform
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// Last name requested in setupAnimation, used to detect an immediate repeat for aliasing.
    /// </summary>
    protected string lastName = string.Empty;

    /// <summary>
    /// The getter reads only the first model, so it throws if no model has been added; the setter
    /// toggles every model.
    /// </summary>
    public bool pause 
    {
        get 
        {
            return !animations[0].enabled;
        }
        set
        {
            foreach (Animation a in animations)
            {
                a.enabled = !value;
            }
        }
    }

    public string currentAnimation 
    {
        get
        {
            if (animationsQueue.Count == 0)
            {
                return null;
            } 
            else
            {
                return animationsQueue.Peek();
            }
        }
    }

    /// <summary>
    /// Returns 0 until a normal animation has started on a model other than animationBaby;
    /// normalizedTime and length behave the same way.
    /// </summary>
    public float time
    {
        get
        {
            if (currentState == null)
            {
                return 0.0f;
            } 
            else
            {
                return currentState.time;
            }
        }
    }

    public float normalizedTime
    {
        get
        {
            if (currentState == null)
            {
                return 0.0f;
            } 
            else
            {
                return currentState.normalizedTime;
            }
        }
    }

    public float length
    {
        get
        {
            if (currentState == null)
            {
                return 0.0f;
            } 
            else
            {
                return currentState.length;
            }
        }
    }

    /// <summary>
    /// Returns the length from the first model that has a state of this name, or 0 if none does.
    /// </summary>
    public float animationLength(string name)
    {
        foreach (Animation a in animations)
        {
            AnimationState s = a[name];
            if (s != null)
            {
                return s.length;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// Only names listed in deltaAnimations are present; any other name throws
    /// KeyNotFoundException.
    /// </summary>
    public DeltaTransform getDeltaTransform(string animation)
    {
        return deltaTransforms[animation];
    }

    /// <summary>
    /// Each call enqueues one entry in all three queues. The animation is started at once only when
    /// the queue was empty before this call and fast is false; otherwise it waits for the head to
    /// end. The zeroed fade for the first animation is used for that start only and is not stored.
    /// </summary>
    protected void addAnimationToStack(string name, float fade, float time = 0.0f, bool fast = false)
    {
        animationsQueue.Enqueue(name);
        animationBlendsQueue.Enqueue(fade);
        animationTimesQueue.Enqueue(time);
        if (firstAnimation)
        {
            firstAnimation = false;
            fade = 0.0f;
        }
        if (animationsQueue.Count == 1 && !fast)
        {
            setupAnimations(name, fade, time);
        }
    }

    public delegate void AnimationEnded();
    public AnimationEnded animationEnded;
    public Action<string> animationStarted;

    /// <summary>
    /// Runs when the head animation ends: fires animationEnded, drops the head from all three
    /// queues, and starts the next entry with its stored fade and time. Modifiers get endAnimation
    /// with the finished name only when a normal animation had been set up.
    /// </summary>
    public void changeAnimationInStack()
    {
        if (animationEnded != null)
        {
            animationEnded();
        }
        string ended = null;
        if (animationsQueue.Count > 0)
        {
            ended = animationsQueue.Dequeue();
            animationBlendsQueue.Dequeue();
            animationTimesQueue.Dequeue();
        }
        // An empty queue is reset and modifiers are asked for more, so the count is checked again
        // afterwards in case they refilled it.
        if (animationsQueue.Count == 0)
        {
            emptyAnimationStack();
        }
        if (animationsQueue.Count > 0)
        {
            string name = animationsQueue.Peek();
            float fade = animationBlendsQueue.Peek();
            float time = animationTimesQueue.Peek();
            if (currentState != null)
            {
                foreach (CharacterModifier mod in modifiers)
                {
                    mod.endAnimation(ended);
                }                
            }
            setupAnimations(name, fade, time);
        }
    }

    /// <summary>
    /// Freezes the states now playing rather than stopping them, so the last pose holds until
    /// something new is set up.
    /// </summary>
    protected void emptyAnimationStack()
    {
        foreach (AnimationState s in currentStates)
        {
            if (s)
            {
                s.speed = 0.0f;
            }
        }
        currentStates = new List<AnimationState>();
        // Modifiers are told the head ended before the queues are replaced.
        if (animationsQueue.Count > 0)
        {
            foreach (CharacterModifier mod in modifiers)
            {
                mod.endAnimation(animationsQueue.Peek());
            }
        }
        animationsQueue = new Queue<string>();
        animationBlendsQueue = new Queue<float>();
        animationTimesQueue = new Queue<float>();
        // Called after the reset, so any animation a modifier appends lands in a fresh queue and
        // is set up immediately.
        foreach (CharacterModifier mod in modifiers)
        {
            mod.requestAnimation();
        }
    }

    /// <summary>
    /// Plays one animation on one model and returns its state. A null or unknown name falls back to
    /// the model's default clip. Only normal animations, as defined by normalAnimation, are tracked
    /// in currentStates and reported to modifiers through newAnimation.
    /// </summary>
    protected AnimationState setupAnimation(Animation model, string name = null, float fade = 0.0f, float time = 0.0f, bool starting = false)
    {
		// A repeat of the last name that has an alias plays the aliased state instead. For
		// example, idle followed by idle plays idle_duplicate when idle is in aliasAnimations and
		// aliasSuffix is _duplicate.
		if (lastName == name && name != null && aliasAnimationMap.ContainsKey(name))
		{
			name = aliasAnimationMap[name];
		}
		lastName = name;
		AnimationState state = name == null ? null : model[name];
		if (state == null)
        {
            state = model[model.clip.name];
        }
        state.layer = 0;
        state.wrapMode = WrapMode.Loop;
        // Starts the state now, blending over fade seconds, with StopAll passed so the model's
        // other animations are stopped.
        state = model.CrossFadeQueued(state.clip.name, fade, QueueMode.PlayNow, PlayMode.StopAll);
        state.time = time;
        // When starting, the time is advanced by one frame's deltaTime.
        if (starting)
        {
            state.time += Time.deltaTime;
        }
        if (normalAnimation(model, state.clip.name))
        {
            currentStates.Add(state);
            // The animationBaby state is tracked but never becomes currentState, so time and
            // length report the other models.
            if (model.GetInstanceID() != animationBaby.GetInstanceID())
            {
                currentState = state;
            }
            foreach (CharacterModifier mod in modifiers)
            {
                mod.newAnimation(name);
            }
        }
        // Sample applies the pose now instead of waiting for the next animation update.
        model.Sample();
        return state;
    }

    /// <summary>
    /// Restarts the given animation on every model. lastName is restored before each model because
    /// setupAnimation overwrites it, so every model makes the same alias choice.
    /// </summary>
    protected void setupAnimations(string name = null, float fade = 0.0f, float time = 0.0f)
    {
        currentStates = new List<AnimationState>();
        string last = lastName;
        foreach (Animation m in animations)
        {
            lastName = last;
            setupAnimation(m, name, fade, time);
        }
        if (animationStarted != null)
        {
            animationStarted(name);
        }
    }

    protected void Start()
    {
        // Modifiers are gathered first; models are only added later, through their initialize
        // calls.
        modifiers = GetComponents<CharacterModifier>();
        animations = new List<Animation>();
        deformations = new Dictionary<string, float>();
        animationsQueue = new Queue<string>();
        animationBlendsQueue = new Queue<float>();
        animationTimesQueue = new Queue<float>();

        foreach (string alias in aliasAnimations)
        {
			aliasAnimationMap[alias] = alias + aliasSuffix;
		}

        if (deformator != null)
        {
            foreach (string d in deformator.deformations)
            {
                deformations[d] = -10.0f;
            }
        }

        // The negated comparison gives descending priority, so a modifier with priority 5 is
        // matched and initialized before one with priority 1.
        Array.Sort(modifiers, delegate(CharacterModifier cm1, CharacterModifier cm2) { return -cm1.priority.CompareTo(cm2.priority); });

        foreach (CharacterModifier modifier in modifiers)
        {
            // Modifiers whose match fails are disabled and not initialized.
            if (modifier.match(this))
            {
                modifier.initialize(this);
            }
            else
            {
                modifier.enabled = false;
            }
        }

        // Runs after the modifiers have added their models. For each delta animation, every model
        // is sampled at its first and last frame. The change in deltaAnimationReference between
        // the two samples is stored: position as a difference, and rotation as the end rotation
        // times the inverse of the start.
        foreach (string name in deltaAnimations)
        {
            foreach (Animation animation in animations)
            {
                AnimationState s = animation.PlayQueued(name, QueueMode.PlayNow);
                s.normalizedTime = 0.0f;
                animation.Sample();
            }
            Vector3 pos = deltaAnimationReference.position;
            Quaternion rot = deltaAnimationReference.rotation;
            foreach (Animation animation in animations)
            {
                AnimationState s = animation.PlayQueued(name, QueueMode.PlayNow);
                s.normalizedTime = 1.0f;
                animation.Sample();
            }
            DeltaTransform dt;
            dt.position = deltaAnimationReference.position - pos;
            dt.rotation = deltaAnimationReference.rotation * Quaternion.Inverse(rot);
            deltaTransforms[name] = dt;
        }
    }

    /// <summary>
    /// A name is normal unless it is empty, a deformation clip, or the model's default clip; only
    /// normal animations count as queued playback.
    /// </summary>
    protected bool normalAnimation(Animation model, string name)
    {
        if (name == null || name == string.Empty)
        {
            return false;
        }
        if (deformator != null)
        {
            foreach (string d in deformator.deformations)
            {
                if (d == name)
                {
                    return false;
                }
            }
        }
        if (model.clip.name == name)
        {
            return false;
        }
        return true;
    }

    public struct RegisterClip
    {
        public Animation animation;
        public AnimationClip clip;

        public RegisterClip(Animation _anim, AnimationClip _clip)
        {
            animation = _anim;
            clip = _clip;
        }
    }

    /// <summary>
    /// Adds an end-of-clip event that calls StopAnimationInternal with the model. This is done only
    /// for normal clips on animationBaby, so each end of such a clip advances the queue once.
    /// </summary>
    public void registerClip(RegisterClip register)
    {
        if (register.animation.GetInstanceID() != animationBaby.GetInstanceID())
        {
            return;
		}
        if (!normalAnimation(register.animation, register.clip.name))
        {
            return;
        }
        AnimationEvent evt = new AnimationEvent();
        evt.functionName = "StopAnimationInternal";
        evt.time = register.clip.length;
        evt.objectReferenceParameter = register.animation;
        evt.messageOptions = SendMessageOptions.DontRequireReceiver;
        register.clip.AddEvent(evt);
    }

    /// <summary>
    /// Registers a model and brings it in line with the rest. The clips of animationBaby get end
    /// events, then the current queue head is started at the current time and the deformation poses
    /// are applied. With an empty queue, currentAnimation is null and the default clip plays.
    /// </summary>
    public void addModel(Animation model, bool starting = false)
    {
        animations.Add(model);
        if (model.GetInstanceID() == animationBaby.GetInstanceID())
        {
            foreach (AnimationState state in model)
            {
                registerClip(new RegisterClip(model, state.clip));
            }
        }
        model.Stop();  
        setupAnimation(model, currentAnimation, 0.0f, time, starting);
        setupDeformations(model);
    }

    public void removeModel(Animation model)
    {
        animations.Remove(model);
    }

    /// <summary>
    /// Sets a deformation clip as a frozen additive pose on layer 100. The value maps from -1..1 to
    /// normalized time 0..1, so 0 gives 0.5 and 1 gives 1.0. Values below -1 leave the state
    /// disabled. Does nothing if the model lacks the clip.
    /// </summary>
    protected void deformParameter (Animation model, string name, float value)
    {
        AnimationState state = model[name];
        if (state == null)
        {
            return;
        }
        state.enabled = false;
        state.layer = 100;
        state.blendMode = AnimationBlendMode.Additive;
        state.normalizedTime = value * 0.5f + 0.5f;
        state.speed = 0.0f;
        state.wrapMode = WrapMode.Loop;
        state.weight = 1.0f;
        if (value >= -1)
        {
            state.enabled = true;
        }
    }

    protected void setupDeformations(Animation model)
    {
        foreach (KeyValuePair<string, float> d in deformations)
        {
            deformParameter(model, d.Key, d.Value);
        }
    }

    /// <summary>
    /// The name must already be in deformations, or the lookup throws.
    /// </summary>
    protected void setupDeformations(string name)
    {
        foreach (Animation model in animations)
        {
            deformParameter(model, name, deformations[name]);
        }
    }

    /// <summary>
    /// Animation events from other models are ignored, so the queue advances once per clip end on
    /// animationBaby.
    /// </summary>
    public void StopAnimationInternal(Animation model)
    {
        if (model.GetInstanceID() != animationBaby.GetInstanceID())
        {
            return;
        }
        changeAnimationInStack();
    }

    public void deform(string name, float value)
    {
        deformations[name] = value;
        setupDeformations(name);
    }

    /// <summary>
    /// Throws for names that were never set with deform or listed by deformator.
    /// </summary>
    public float getDeform(string name)
    {
        return deformations[name];
    }

    /// <summary>
    /// Clears the queue and asks modifiers for a new animation; fade is not read.
    /// </summary>
    public void resetAnimations(bool fade = false)
    {
        emptyAnimationStack();
    }

    public void appendAnimation(string name, float fadeTime = -1.0f, float time = 0.0f, bool fast = false)
    {
        float fade;
        // Any fadeTime above -1 is used as is, so 0 means a cut. At -1 or less, which is the
        // default, defaultBlendTime is used; that is 0.2 unless changed.
        if (fadeTime > -1.0f)
        {
            fade = fadeTime;
        }
        else
        {
            fade = defaultBlendTime;
        }
        addAnimationToStack(name, fade, time, fast);
    }

    /// <summary>
    /// Pending request stored by appendAnimationOnce and applied in LateUpdate.
    /// </summary>
    protected bool doAppend;
    protected string appendName;
    protected float appendFadeTime;
    protected float appendTime;
    protected bool appendFast;

    /// <summary>
    /// Defers the append to LateUpdate. Calls made in the same frame overwrite one another, so only
    /// the last one is appended, once.
    /// </summary>
    public void appendAnimationOnce(string name, float fadeTime = -1.0f, float time = 0.0f, bool fast = false)
    {
        appendName = name;
        appendFadeTime = fadeTime;
        appendTime = time;
        appendFast = fast;
        doAppend = true;
    }

    protected void LateUpdate()
    {
        if (!doAppend)
        {
            return;
        }
        doAppend = false;
        appendAnimation(appendName, appendFadeTime, appendTime, appendFast);
    }

}
