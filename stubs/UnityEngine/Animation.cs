// Stand-in for the Unity engine: legacy Animation with clips whose states advance with the frames, pose the
// transforms their curves name and send their AnimationEvents as messages, Animator (records the state played),
// and AudioSource playing for its clip's length.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	// Keys joined by Hermite segments with their tangents, held at the first and last key outside them.
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
		}
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object
	{
		internal float m_length;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		internal List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> curves = new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();
		public WrapMode wrapMode;
		public float length { get { return m_length; } }
		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
		// A Transform's "localPosition.x", "localEulerAngles.y" or "localScale.z" on the object at relativePath.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			// The type argument is ignored. Each curve is read as a Transform's localPosition,
			// localScale or localEulerAngles, and any other property name poses the local Euler
			// angles. Unity instead drives the named property of the given type.
			curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(relativePath, new KeyValuePair<string, AnimationCurve>(propertyName, curve)));
			if (curve.keys.Length > 0) m_length = Math.Max(m_length, curve.keys[curve.keys.Length - 1].time);
		}

		internal void sample(Transform root, float time)
		{
			foreach (var group in curves.GroupBy(c => c.Key))
			{
				Transform t = group.Key == "" ? root : root.Find(group.Key);
				if (t == null) continue;
				Vector3 position = t.localPosition, euler = t.localRotation.eulerAngles, scale = t.localScale;
				bool rotated = false;
				foreach (var c in group)
				{
					string[] parts = c.Value.Key.Split('.');
					int axis = parts[1] == "x" ? 0 : parts[1] == "y" ? 1 : 2;
					float v = c.Value.Value.Evaluate(time);
					if (parts[0] == "localPosition") position[axis] = v;
					else if (parts[0] == "localScale") scale[axis] = v;
					else { euler[axis] = v; rotated = true; }
				}
				t.localPosition = position;
				t.localScale = scale;
				if (rotated) t.localRotation = Quaternion.Euler(euler);
			}
		}
	}

	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions;
	}

	public sealed class AnimationState : TrackedReference
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length == 0 ? 0 : time / length; } set { time = value * length; } }
	}

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference a, TrackedReference b) { return ReferenceEquals(a, b); }
		public static bool operator !=(TrackedReference a, TrackedReference b) { return !ReferenceEquals(a, b); }
		public static implicit operator bool(TrackedReference r) { return !ReferenceEquals(r, null); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();
		[NonSerialized] Dictionary<string, AnimationState> stateTable;
		[NonSerialized] List<AnimationState> queue = new List<AnimationState>();

		Dictionary<string, AnimationState> states
		{
			get
			{
				if (stateTable != null) return stateTable;
				stateTable = new Dictionary<string, AnimationState>();
				if (clip != null && !clips.Contains(clip)) { clips.Insert(0, clip); clipNames.Insert(0, clip.name); }
				for (int i = 0; i < clips.Count; i++) addState(clips[i], clipNames[i]);
				return stateTable;
			}
		}
		void addState(AnimationClip c, string n) { stateTable[n] = new AnimationState { name = n, clip = c, wrapMode = c.wrapMode }; }

		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
		public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }

		public void AddClip(AnimationClip c, string newName)
		{
			Dictionary<string, AnimationState> table = states;
			clips.Add(c);
			clipNames.Add(newName);
			addState(c, newName);
		}
		public void RemoveClip(AnimationClip c)
		{
			for (int i = clips.Count - 1; i >= 0; i--)
				if (clips[i] == c) { states.Remove(clipNames[i]); clips.RemoveAt(i); clipNames.RemoveAt(i); }
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return play(name, PlayMode.StopSameLayer); }
		bool play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states.Values)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) stop(o);
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		public AnimationState PlayQueued(string name, QueueMode mode) { return CrossFadeQueued(name, 0f, mode, PlayMode.StopSameLayer); }
		// As in the engine, each queued play is a fresh copy of the state at the normal speed: a speed set on the
		// copy handed out before does not carry over.
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode mode, PlayMode playMode)
		{
			// fadeLength is ignored: a state played now takes full weight at once, whereas Unity
			// fades it in, and the others out, over fadeLength seconds.
			AnimationState s = this[name];
			if (s == null) return null;
			if (mode == QueueMode.PlayNow || !isPlaying) { s.time = 0; s.speed = 1f; play(name, playMode); }
			else queue.Add(s);
			return s;
		}

		public void Stop() { foreach (AnimationState s in states.Values) stop(s); queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) stop(s); }
		static void stop(AnimationState s) { s.enabled = false; s.time = 0; }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
		public void Sample() { foreach (AnimationState s in states.Values.ToArray()) if (s.enabled) pose(s); }

		// The clip's pose at the state's time: held at the end, or wrapped for Loop and PingPong.
		void pose(AnimationState s)
		{
			float t = s.time, length = s.length;
			if (length > 0 && t > length && s.wrapMode == WrapMode.Loop) t %= length;
			else if (length > 0 && t > length && s.wrapMode == WrapMode.PingPong) t = Mathf.Abs(length - Math.Abs(t % (2 * length) - length));
			// Weight and blendMode play no part here. Each enabled state sets the transform values
			// its curves name outright, so a state posed later overwrites what an earlier one set,
			// whereas Unity blends the states by weight.
			s.clip.sample(transform, Mathf.Clamp(t, 0, length));
		}

		// Time goes on growing past the clip's end, as in the engine: ClampForever holds the last pose, Loop and
		// PingPong repeat it (their events each time round), and any other mode stops at the end.
		internal override void engineUpdate()
		{
			foreach (AnimationState s in states.Values.ToArray())
			{
				if (!s.enabled) continue;
				float before = s.time, length = s.length;
				bool repeats = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong;
				s.time += Time.deltaTime * s.speed;
				fire(s, before, s.time, repeats && s.speed > 0);
				if (s.speed < 0 && s.time <= 0) s.time = s.wrapMode == WrapMode.Loop ? length + s.time : 0;
				pose(s);
				if (s.time >= length && s.speed >= 0 && !repeats && s.wrapMode != WrapMode.ClampForever) stop(s);
			}
			if (queue.Count > 0 && !isPlaying)
			{
				AnimationState next = queue[0];
				queue.RemoveAt(0);
				next.time = 0;
				Play(next.name);
			}
		}

		void fire(AnimationState s, float from, float to, bool repeats)
		{
			float length = s.length;
			int first = repeats && length > 0 ? (int)Math.Floor(from / length) : 0, last = repeats && length > 0 ? (int)Math.Floor(to / length) : 0;
			for (int k = first; k <= last; k++)
				foreach (AnimationEvent e in s.clip.events.ToArray())
					if (e.time + k * length > from && e.time + k * length <= to && !destroyed) send(e);
		}

		void send(AnimationEvent e)
		{
			bool received = false;
			if (gameObject.activeInHierarchy)
				foreach (Component c in gameObject.components.ToArray())
				{
					if (!(c is MonoBehaviour) || !Messages.handles(c, e.functionName)) continue;
					received = true;
					MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(x => x.Name == e.functionName && x.GetParameters().Length <= 1);
					Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
					object value = p == null ? null : p == typeof(AnimationEvent) ? e : p == typeof(string) ? e.stringParameter
						: p == typeof(float) ? e.floatParameter : p == typeof(int) ? (object)e.intParameter : e.objectReferenceParameter;
					Messages.invoke(c, e.functionName, value, p != null);
				}
			if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		internal string state;
		/// <summary>
		/// Play only records the state name: no state machine runs and no transform is posed,
		/// unlike Unity's Animator, and speed has no effect.
		/// </summary>
		public void Play(string stateName) { state = stateName; }
		public void Play(int stateNameHash) { state = stateNameHash.ToString(); }
		/// <summary>
		/// layer and normalizedTime are ignored here, whereas Unity plays the state on that layer
		/// from that point in it.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
	}

	public sealed class AudioClip : Object
	{
		internal float m_length;
		public float length { get { return m_length; } }
		/// <summary>
		/// Fixed at 44100 for every clip, unlike Unity, where it is the clip's own sample rate;
		/// samples is worked out from it.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int samples { get { return (int)(m_length * frequency); } }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float pitch = 1f, volume = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] double scheduledStart = -1, scheduledEnd = -1;
		[NonSerialized] float position;

		public bool isPlaying { get { return playing; } }
		public float time { get { return position; } set { position = value; } }
		public int timeSamples { get { return clip == null ? 0 : (int)(position * clip.frequency); } set { position = clip == null ? 0 : (float)value / clip.frequency; } }
		public void Play() { if (clip == null) return; position = 0; playing = true; scheduledStart = -1; }
		public void PlayScheduled(double dspTime) { if (clip == null) return; position = 0; scheduledStart = dspTime; }
		public void SetScheduledEndTime(double dspTime) { scheduledEnd = dspTime; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; position = 0; scheduledStart = scheduledEnd = -1; }

		internal override void engineUpdate()
		{
			if (scheduledStart >= 0 && AudioSettings.dspTime >= scheduledStart) { playing = true; scheduledStart = -1; return; }
			if (!playing) return;
			position += Time.deltaTime * pitch;
			if (scheduledEnd >= 0 && AudioSettings.dspTime >= scheduledEnd) { Stop(); return; }
			if (position < clip.length) return;
			if (loop && clip.length > 0) position %= clip.length;
			else { playing = false; position = 0; }
		}
	}
}
