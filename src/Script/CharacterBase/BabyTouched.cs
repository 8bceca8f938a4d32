/*
 * When a touch gesture fires, marks the parent CharacterBase's state as touched by the game, but
 * only if it is untouched and not sleeping.
 */
using UnityEngine;

public class BabyTouched : MonoBehaviour,TouchGesture.ITouchGesture 
{
	protected CharacterBase characterBase;
	
	protected void Start()
	{
		this.characterBase = this.GetComponentInParent<CharacterBase>();
	}
	
	void TouchGesture.ITouchGesture.act ()
	{
		CharacterBase.State s = this.characterBase.state;
		if(s.touched == CharacterBase.State.eTouched.Non && !this.characterBase.sleepNowActived)
		{
			s.touched = CharacterBase.State.eTouched.ByGame;
			this.characterBase.state = s;
		}
	}
}
