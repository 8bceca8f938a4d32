// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour with the engine's lifecycle
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] GameObject m_gameObject;
		[NonSerialized] internal bool awoken, started, onEnabled;

		internal void attachTo(GameObject go) { m_gameObject = go; go.components.Add(this); }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value) { m_gameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

		// Engine components that act on their own (animations, audio, colliders) hook the frame here.
		internal virtual void engineUpdate() { }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (!awoken || !gameObject.activeInHierarchy) return;
				if (value) World.enable(this); else World.disable(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.invoke(this, methodName, value, value != null) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Coroutine.start(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { World.coroutines.Where(c => c.owner == this && c.routine == routine).ToList().ForEach(c => c.done = true); }
		public void StopCoroutine(string methodName) { World.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList().ForEach(c => c.done = true); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopAllCoroutines() { World.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.done = true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			World.invokes.Add(new World.Invocation { owner = this, methodName = methodName, time = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { World.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { World.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// An operation is finished as soon as it exists, so a coroutine waiting on it is ready at
		/// its next check and progress reads 1. In Unity, isDone stays false and progress climbs
		/// while the work runs.
		/// </summary>
		internal bool done = true;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		object waitFor;
		float resumeTime;
		int resumeFrame;

		internal static Coroutine start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			World.coroutines.Add(c);
			c.step();
			return c;
		}

		internal bool ready(bool endOfFrame)
		{
			if (waitFor is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= resumeTime;
			if (waitFor is Coroutine c) return c.done;
			if (waitFor is AsyncOperation a) return a.isDone;
			return Time.frameCount >= resumeFrame;
		}

		internal void step()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
				return;
			}
			waitFor = routine.Current;
			resumeFrame = Time.frameCount + 1;
			if (waitFor is WaitForSeconds w) resumeTime = Time.time + w.seconds;
			if (waitFor is IEnumerator nested) waitFor = start(owner, nested, null);
		}
	}
}
