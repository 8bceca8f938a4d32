// Stand-in for the Unity engine: colliders with ray casts against spheres and boxes, trigger messages from
// overlapping bounds, Rigidbody moved by its forces and torques, and the Camera's perspective and orthographic projections.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			Bounds b = bounds;
			return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
		}
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float d;
			if (!enabled || !gameObject.activeInHierarchy || !intersect(ray, out d) || d > maxDistance) return false;
			hit.collider = this;
			hit.distance = d;
			hit.point = ray.GetPoint(d);
			return true;
		}
		internal virtual bool intersect(Ray ray, out float distance) { distance = 0; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
		// The ray in the box's own space, against its slabs; the parameter is the same in both spaces.
		internal override bool intersect(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - size[i] / 2, hi = center[i] + size[i] / 2;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) { distance = 0; return false; } continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray starting inside the box hits it at distance 0 here, while Unity's ray casts
			// miss colliders that contain the ray's origin.
			distance = Math.Max(near, 0);
			return near <= far && far >= 0;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2); } }
		internal override bool intersect(Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - worldRadius * worldRadius, h = b * b - c;
			distance = 0;
			if (h < 0) return false;
			float s = (float)Math.Sqrt(h);
			if (-b + s < 0) return false;
			// As with the box, a ray starting inside the sphere hits it at distance 0 here, where
			// Unity reports no hit.
			distance = Math.Max(-b - s, 0);
			return true;
		}
	}

	public class WheelCollider : Collider { }

	// Forces and torques (ForceMode.Force: by mass, over the frame) change the velocities, which move the body
	// every frame, slowed by its drags.
	public class Rigidbody : Component
	{
		public Vector3 centerOfMass;
		public float drag, angularDrag = 0.05f;
		internal float mass = 1f;
		internal Vector3 velocity, angularVelocity;
		public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
		/// <summary>
		/// Divides the torque by the mass, where Unity divides it by the body's inertia tensor, so
		/// the spin here ignores the body's shape.
		/// </summary>
		public void AddTorque(float x, float y, float z) { angularVelocity += new Vector3(x, y, z) / mass * Time.deltaTime; }

		/// <summary>
		/// No gravity pulls the body and no collider stops it, unlike a Unity Rigidbody, whose
		/// useGravity is on by default.
		/// </summary>
		internal override void engineUpdate()
		{
			float dt = Time.deltaTime;
			transform.position += velocity * dt;
			if (angularVelocity.sqrMagnitude > 0)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			}
			return found;
		}
		public static void IgnoreCollision(Collider a, Collider b) { ignored.Add(new KeyValuePair<Collider, Collider>(a, b)); ignored.Add(new KeyValuePair<Collider, Collider>(b, a)); }

		internal static void reset() { touching.Clear(); ignored.Clear(); }

		// Trigger colliders send OnTriggerEnter/Stay/Exit to both objects while their bounds overlap another collider's.
		internal static void updateTriggers()
		{
			// Unlike Unity, neither object needs a Rigidbody for these messages to be sent.
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider t in all.Where(c => c.isTrigger))
				foreach (Collider o in all)
				{
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(t, o);
					if (o == t || o.gameObject == t.gameObject || ignored.Contains(pair) || now.Contains(new KeyValuePair<Collider, Collider>(o, t))) continue;
					if (t.bounds.Intersects(o.bounds)) now.Add(pair);
				}
			foreach (KeyValuePair<Collider, Collider> p in touching.ToArray())
				if (!now.Contains(p)) send(p, "OnTriggerExit");
			foreach (KeyValuePair<Collider, Collider> p in now)
				send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			touching = now;
		}
		static void send(KeyValuePair<Collider, Collider> p, string message)
		{
			if (p.Key) p.Key.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
			if (p.Value) p.Value.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		[NonSerialized] float m_aspect = -1;

		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
		/// <summary>
		/// Same as main here; in Unity, current is the camera rendering at that moment and null
		/// outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		public int pixelWidth { get { return (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width)); } }
		public int pixelHeight { get { return (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height)); } }
		public float aspect { get { return m_aspect > 0 ? m_aspect : pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } set { m_aspect = value; } }

		// Half extents of the view at distance 1 (perspective) or at any distance (orthographic).
		Vector2 halfView(float depth)
		{
			float h = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = halfView(local.z);
			float nx = half.x == 0 ? 0 : local.x / half.x, ny = half.y == 0 ? 0 : local.y / half.y;
			return new Vector3(rect.x * Screen.width + (nx + 1) / 2 * pixelWidth, rect.y * Screen.height + (ny + 1) / 2 * pixelHeight, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float nx = (s.x - rect.x * Screen.width) / pixelWidth * 2 - 1, ny = (s.y - rect.y * Screen.height) / pixelHeight * 2 - 1;
			Vector2 half = halfView(s.z);
			return transform.position + transform.rotation * new Vector3(nx * half.x, ny * half.y, s.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane + 1));
			return new Ray(near, far - near);
		}
		/// <summary>
		/// These draw nothing, while Unity renders the camera's view.
		/// </summary>
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
	}
}
