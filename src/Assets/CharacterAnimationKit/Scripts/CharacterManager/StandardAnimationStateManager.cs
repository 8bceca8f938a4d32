/*
 * Plays one named clip on every Animation that a CharacterAnimator holds, and cross-fades into it
 * from the animator's previous state. It keeps a clip array aligned by index with
 * animator.animations and keeps it aligned as animations are added, removed or replaced. For each
 * Animation it adds a RouteAnimationEvent component that points back here, and for each clip it
 * adds an end-of-clip event that calls clipCall, which starts the animator's next animation. Play
 * makes this the current state. If there was a previous state, Play also begins a timed transition
 * that moves the animator and hands the remaining weight down to that state. StandardAnimationStep
 * wraps the manager so it can be played at once or queued in animator.animationList.
 */
using UnityEngine;
using System.Collections.Generic;

public class StandardAnimationStateManager:AnimationStateManager
{
	/// <summary>
	/// One entry per element of animator.animations, at the same index. The entry is null where
	/// that Animation has no state named `name`.
	/// </summary>
	AnimationState[] clips;
	bool play;
	bool rototranslate;
	//rototranslation info
	bool rotateStep;
	Vector3 translateStep;
	Vector3 rotateAxisStep;
	float angleStep;
	float oldTimeStep;
	float timeStep;
	float firstTimeStep;
	
	public StandardAnimationStateManager(CharacterAnimator anim,string clipName)
	{
		name=clipName;
		rotations=false;
		play=false;
		anim.clips.Add(name,this);
		// This local list shadows the field. A null is added before each lookup, so indices stay
		// aligned even when an Animation lacks the clip.
		List<AnimationState> clips=new List<AnimationState>();
		foreach(Animation animationObject in anim.animations) 
		{
			joinRouter(animationObject);
			clips.Add(null);
			AnimationState animState=animationObject[clipName];
			if(animState!=null)
			{
				joinClip(animState.clip,animationObject);
				clips[clips.Count-1]=animState;
			}
		}
		this.clips=clips.ToArray();
		animator=anim;
		rototranslate=false;
	}
	public override void clipCall(AnimationEvent evt)
	{
		animator.startNextAnimation();
	}
	private void joinClip(AnimationClip anim,Animation animObject)
	{
		AnimationEvent evt=new AnimationEvent();
		evt.functionName="clipCall";
		// The event sits at the clip's length, so it fires when the clip reaches its end.
		evt.time=anim.length;
		evt.objectReferenceParameter=animObject;
		anim.AddEvent(evt);
	}
	private void joinRouter(Animation anim)
	{
		RouteAnimationEvent router=anim.gameObject.AddComponent<RouteAnimationEvent>();
		router.stateManager=this;
	}
	public override void animationAdded()
	{
		Animation newAnimation=animator.animations[animator.animations.Length-1];
		AnimationState[] clips=new AnimationState[this.clips.Length+1];
		joinRouter(newAnimation);
		this.clips.CopyTo(clips,0);
		clips[this.clips.Length]=null;
		AnimationState animState=newAnimation[name];
		if(animState!=null)
		{
			joinClip(animState.clip,newAnimation);
			clips[this.clips.Length]=animState;
			if(play)
			{
				newAnimation.Play(name);
				// A clip added while playing is started at the same time as the first entry, so it
				// stays in step.
				animState.time=this.clips[0].time;
			}
		}
		this.clips=clips;
	}
	public override void animationRemoved(int animation,Animation oldAnimation)
	{
		// Drops the entry at index `animation`. For example, with four entries and animation = 1,
		// entry 0 is copied first, then entries 2 and 3 move to 1 and 2.
		AnimationState[] clips=new AnimationState[this.clips.Length-1];
		System.Array.Copy(this.clips,0,clips,0,animation);
		System.Array.Copy(this.clips,animation+1,clips,animation,this.clips.Length-animation-1);
		this.clips=clips;
	}
	public override void animationReplaced(int animation,Animation oldAnimation)
	{
		joinRouter(animator.animations[animation]);
		clips[animation]=animator.animations[animation][name];
		if(clips[animation]==null) return;
		joinClip(clips[animation].clip,animator.animations[animation]);
		if(play)
		{
			animator.animations[animation].Play(name);
			// The replacement continues from where the old Animation's clip had reached.
			clips[animation].time=oldAnimation[name].time;
		}
	}
	public override void Play(float transition)
	{
		previousState=animator.currentAnimation;
		animator.currentAnimation=this;
		play=true;
		foreach(Animation w in animator.animations)
		{
			// For a non-zero transition from an existing state, clips are enabled at weight 0 so
			// the blend can raise them. Otherwise Play(name) starts them at once.
			if(transition!=0 && previousState!=null)
			{
				if(w[name]==null) continue;
				w[name].enabled=true;
				w[name].weight=0.0f;
				w[name].speed=1.0f;
			}
			else w.Play(name);
		}
		// Also runs when transition is 0. The first rototranslateUpdate then applies the whole
		// offset and ends the transition.
		if(previousState!=null)
		{
			timeStep=transition;
			oldTimeStep=firstTimeStep=Time.time;
			rototranslate=true;
			translateStep=animator.refBone.position-animator.directionate.position;
			translateStep.y=0.0f;
			rotateStep=rotations;
			if(rotations)
			{
				// Converts refBone's rotation into a total angle in degrees and an axis, which are
				// applied gradually to directionate.
				Quaternion.Euler(animator.refBone.eulerAngles).ToAngleAxis(out angleStep,out rotateAxisStep);	
			}
			rototranslate=true;
		}
	}
	public override void Stop()
	{
		play=false;
		foreach(Animation w in animator.animations) w.Stop(name);
	}
	public override AnimationStep Step()
	{
		return new StandardAnimationStep(this,animator);	
	}
	public override void setWeight(float w)
	{
		if(play)
			foreach(AnimationState c in clips) if(c!=null) c.weight=w;
	}
	public override void frame()
	{
		if(rototranslate)
			rototranslateUpdate(1.0f);
	}
	/// <summary>
	/// Each call applies the fraction delta/timeStep of what motion remains, which spreads it
	/// linearly over the transition. For example, with timeStep 0.5 and delta 0.1, 20% is applied
	/// and 0.4 s remains. The next 0.1 s applies a quarter of the rest. Once delta reaches
	/// timeStep, reduction is 1 and the whole remainder is applied.
	/// </summary>
	public override void rototranslateUpdate(float weight)
	{
		if(rototranslate)
		{
			float newTime=Time.time;
			float delta=newTime-oldTimeStep;
			float reduction=1.0f;
			if(timeStep!=0 && delta<timeStep) 
			{
				reduction=delta/timeStep;
			}
			timeStep-=delta;
			oldTimeStep=newTime;
			Vector3 deltatranslate=translateStep*reduction;
			translateStep-=deltatranslate;
			animator.transform.Translate(deltatranslate);
			if(rotateStep)
			{
				float delta2=angleStep*reduction;
				angleStep-=delta2;
				animator.directionate.Rotate(rotateAxisStep,delta2);
			}	
			// This is elapsed time over total duration, because timeStep plus elapsed equals the
			// original length. For example, 0.1 s into a 0.5 s fade the value is 0.2, so this
			// state gets 0.2*weight and the previous state gets 0.8*weight.
			float weight1=((newTime-firstTimeStep)+(delta-Time.deltaTime))/(timeStep+(newTime-firstTimeStep));
			float weight1c=System.Math.Max(System.Math.Min(weight1*weight,1.0f),0.0f);
			float weight2c=System.Math.Max(System.Math.Min((1.0f-weight1)*weight,1.0f),0.0f);
			if(timeStep<=0) 
			{
				weight1c=1.0f;
				weight2c=0.0f;
			}
			setWeight(weight1c);
			// Passes the remaining weight down the chain of earlier states.
			previousState.rototranslateUpdate(weight2c);
			if(timeStep<=0) rototranslate=false;
		}
		else
		{
			// A state that has finished its own transition takes whatever weight a newer state
			// gives it, and it stops once that weight is zero.
			if(weight!=0) setWeight(weight);
			else Stop();
		}
	}
}
public class StandardAnimationStep:AnimationStep
{
	private AnimationStateManager stateManager;
	/// <summary>
	/// Stored so that Execute, called now or later from the queue, uses the transition given at
	/// Play or PlayQueued time.
	/// </summary>
	private float transitionTime;
	public StandardAnimationStep(AnimationStateManager state,CharacterAnimator character)
	{
		stateManager=state;
	}
	public override void Play(float transition)
	{
		// Playing directly discards any queued steps.
		stateManager.animator.animationList.Clear();
		stateManager.animator.currentAnimationStep=this;
		transitionTime=transition;
		Execute();
	}
	public override void Execute()
	{
		stateManager.Play(transitionTime);
	}
	public override void Remove()
	{
		// Starts the first queued step, if there is one, and then removes it from the queue. With
		// an empty queue, no step is current.
		List<AnimationStep> steps=stateManager.animator.animationList;
		if(steps.Count!=0)
		{
			stateManager.animator.currentAnimationStep=steps[0];
			steps[0].Execute();
			stateManager.animator.animationList.RemoveAt(0);
		}
		else 
		{
			stateManager.animator.currentAnimationStep=null;
		}
	}
	public override void PlayQueued(float transition)
	{
		// Only queues the step. It runs when an earlier step's Remove reaches it.
		stateManager.animator.animationList.Add(this);
		transitionTime=transition;
	}
}
