// Replacement for the Easer plugin: easing curves applied to floats, colours, vectors and quaternions.
using System;
using UnityEngine;

public enum EaserEase { Linear, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut, SineIn, SineOut, SineInOut, BackIn, BackOut }

public static class Easer
{
	public static void Initialize() { }

	// The eased progress for t in 0..1.
	static float curve(EaserEase ease, float t)
	{
		const float back = 1.70158f;
		switch (ease)
		{
			case EaserEase.QuadIn: return t * t;
			case EaserEase.QuadOut: return t * (2 - t);
			case EaserEase.QuadInOut: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case EaserEase.CubicIn: return t * t * t;
			case EaserEase.CubicOut: return 1 + (t - 1) * (t - 1) * (t - 1);
			case EaserEase.CubicInOut: return t < 0.5f ? 4 * t * t * t : 1 + (t - 1) * (2 * t - 2) * (2 * t - 2);
			case EaserEase.SineIn: return 1 - (float)Math.Cos(t * Math.PI / 2);
			case EaserEase.SineOut: return (float)Math.Sin(t * Math.PI / 2);
			case EaserEase.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
			case EaserEase.BackIn: return t * t * ((back + 1) * t - back);
			case EaserEase.BackOut: return 1 + (t - 1) * (t - 1) * ((back + 1) * (t - 1) + back);
			default: return t;
		}
	}

	public static float Ease(EaserEase ease, float from, float to, float t) { return from + (to - from) * curve(ease, t); }
	public static Color EaseColor(EaserEase ease, Color from, Color to, float t) { return from + (to - from) * curve(ease, t); }
	public static Vector2 EaseVector2(EaserEase ease, Vector2 from, Vector2 to, float t) { return from + (to - from) * curve(ease, t); }
	public static Vector3 EaseVector3(EaserEase ease, Vector3 from, Vector3 to, float t) { return from + (to - from) * curve(ease, t); }
	public static Quaternion EaseQuaternion(EaserEase ease, Quaternion from, Quaternion to, float t) { return Quaternion.Slerp(from, to, curve(ease, t)); }
}
