/*
 * Tracks three lifecycle layers with flags: Enter and Exit wrap registration, and Acquire and
 * Release bracket resources. Register, Acquire and Release do nothing when already in the
 * requested state. Release unregisters first. Reset acquires only for the length of OnReset and
 * then returns to the released state if it started there. Finalization releases.
 */
using UnityEngine;

public abstract class AutomataState
{
	public Automata automata;
	protected bool entered, registered, acquired;

	public AutomataState(Automata autom)
	{
		automata = autom;
		entered = false; registered = false;
	}

	public void Enter()
	{
		Register();

		OnEnter();
		entered = true;
	}
	public void Exit()
	{
		OnExit();

		entered = false;
		UnRegister();
	}

	protected virtual void OnEnter() { }
	protected virtual void OnExit() { }

	public void Register()
	{
		if (registered) return;

		OnRegister();
		registered = true;
	}
	public void UnRegister()
	{
		if (!registered) return;

		OnUnRegister();
		registered = false;
	}

	protected virtual void OnRegister() { }
	protected virtual void OnUnRegister() { }

	public void Acquire()
	{
		if (acquired) return;

		OnAcquire();
		acquired = true;
	}
	public void Release()
	{
		if (!acquired) return;

		UnRegister();

		OnRelease();
		acquired = false;
	}

	protected virtual void OnAcquire() { }
	protected virtual void OnRelease() { }

	public void Reset()
	{
		bool b = acquired;

		Acquire();
		OnReset();
		if (!b) Release();
	}

	protected virtual void OnReset() { }

	~AutomataState()
	{
		Release();
	}
}
