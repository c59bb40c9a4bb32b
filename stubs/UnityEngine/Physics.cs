// Stand-in for Unity's physics: queries against the enabled colliders of active objects, taken as
// world-space boxes and spheres; a step that moves rigidbodies by their velocity (slowed by their
// drag) and sends the trigger and collision enter messages. No gravity, no solver. Not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public struct LayerMask
	{
		/// <summary>Layer names, filled by the host beside Unity's built-in ones.</summary>
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// The world-space shape: a sphere when radius >= 0, else the box of bounds.
		internal virtual float WorldSphere(out Vector3 center) { center = Vector3.zero; return -1f; }

		internal Bounds BoxOf(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = localSize * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(localCenter), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}

		public virtual Bounds bounds
		{
			get
			{
				Vector3 c;
				float r = WorldSphere(out c);
				return new Bounds(c, Vector3.one * (2f * Math.Max(r, 0f)));
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		internal bool Live { get { return enabled && !destroyed && go.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return BoxOf(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override float WorldSphere(out Vector3 c)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * (2f * radius);
				size[direction] = Math.Max(height, 2f * radius);
				return BoxOf(center, size);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		public CollisionDetectionMode collisionDetectionMode;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>
		/// Velocity changes at once here, even on a kinematic body. Unity applies added force
		/// during the next physics step and does not move kinematic bodies by force.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float dt = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
			float m = mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1f;
			velocity += force * (dt / m);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>
		/// A fixed value with no setter. Unity's Physics.gravity defaults to the same vector but
		/// can be set.
		/// </summary>
		public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

		internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		internal static readonly bool[] ignored = new bool[32 * 32];

		/// <summary>Colliders of the two layers no longer touch in the physics step.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1 * 32 + layer2] = ignored[layer2 * 32 + layer1] = ignore;
		}

		static bool InMask(Collider c, int layerMask) { return c.Live && (layerMask & (1 << c.gameObject.layer)) != 0; }

		// Distance along a unit ray to a shape grown by margin, or -1; a ray that starts inside
		// misses, as in Unity.
		static float Hit(Collider c, Vector3 o, Vector3 d, Vector3 margin, out Vector3 normal)
		{
			normal = -d;
			Vector3 sc;
			float r = c.WorldSphere(out sc);
			if (r >= 0f && margin == Vector3.zero)
			{
				Vector3 m = o - sc;
				float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r;
				if (q <= 0f) return -1f;
				float disc = b * b - q;
				if (b > 0f || disc < 0f) return -1f;
				float t = -b - (float)Math.Sqrt(disc);
				normal = (o + d * t - sc).normalized;
				return t;
			}
			Bounds bx = c.bounds;
			Vector3 lo = bx.min - margin, hi = bx.max + margin;
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return -1f;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tin) { tin = t1; axis = i; }
				tout = Math.Min(tout, t2);
			}
			if (tin > tout || tin < 0f || tout <= 1e-4f) return -1f;
			normal = Vector3.zero;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1f : 1f;
			normal = n;
			return tin;
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, Vector3 margin, out RaycastHit hitInfo, float maxDistance, int layerMask, bool solidOnly = false)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in EngineLoop.colliders)
			{
				if (!InMask(c, layerMask) || (solidOnly && c.isTrigger)) continue;
				Vector3 n;
				float t = Hit(c, origin, d, margin, out n);
				if (t < 0f || t > best) continue;
				best = t;
				found = true;
				hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, Vector3.zero, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, Vector3.zero, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(origin, direction, Vector3.zero, out hit, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}

		/// <summary>A swept box around the capsule's segment: the targets are grown by its half-size.</summary>
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Vector3 half = (Vector3.Max(point1, point2) - Vector3.Min(point1, point2)) * 0.5f + Vector3.one * radius;
			return Cast((point1 + point2) * 0.5f, direction, half, out hitInfo, maxDistance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in EngineLoop.colliders)
				if (InMask(c, layerMask) && SphereTouches(c, position, radius)) list.Add(c);
			return list.ToArray();
		}

		static bool SphereTouches(Collider c, Vector3 p, float radius)
		{
			Vector3 sc;
			float r = c.WorldSphere(out sc);
			if (r >= 0f) return (sc - p).magnitude <= r + radius;
			return (c.bounds.ClosestPoint(p) - p).magnitude <= radius;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 c;
			float r = a.WorldSphere(out c);
			if (r >= 0f) return SphereTouches(b, c, r);
			r = b.WorldSphere(out c);
			if (r >= 0f) return SphereTouches(a, c, r);
			return a.bounds.Intersects(b.bounds);
		}

		// Moves rigidbodies by their velocity, then sends the enter messages of new overlaps.
		internal static void Step()
		{
			foreach (Rigidbody rb in EngineLoop.bodies.ToArray())
				if (!rb.isKinematic && !rb.destroyed && rb.gameObject.activeInHierarchy && rb.velocity != Vector3.zero)
				{
					rb.transform.position += rb.velocity * Time.fixedDeltaTime;
					rb.velocity *= Mathf.Clamp01(1f - rb.drag * Time.fixedDeltaTime);
				}
			Collider[] all = EngineLoop.colliders.FindAll(c => c.Live).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
			{
				Rigidbody ra = all[i].attachedRigidbody;
				for (int j = i + 1; j < all.Length; j++)
				{
					Rigidbody rb = all[j].attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || ignored[all[i].gameObject.layer * 32 + all[j].gameObject.layer] || !Overlap(all[i], all[j])) continue;
					(Collider, Collider) pair = (all[i], all[j]);
					now.Add(pair);
					if (!touching.Contains(pair)) entered.Add(pair);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach ((Collider a, Collider b) in entered)
			{
				if (a.isTrigger || b.isTrigger)
				{
					Notify(a, "OnTriggerEnter", b);
					Notify(b, "OnTriggerEnter", a);
				}
				else
				{
					Notify(a, "OnCollisionEnter", Contact(a, b));
					Notify(b, "OnCollisionEnter", Contact(b, a));
				}
			}
		}

		static Collision Contact(Collider self, Collider other)
		{
			Vector3 p = other.ClosestPointOnBounds(self.bounds.center);
			Vector3 n = (self.bounds.center - p).normalized;
			Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
			Vector3 v = (rb == null ? Vector3.zero : rb.velocity) - (ra == null ? Vector3.zero : ra.velocity);
			return new Collision
			{
				collider = other,
				relativeVelocity = v,
				contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = self, otherCollider = other } }
			};
		}

		static void Notify(Collider c, string message, object arg)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject && rb.gameObject.activeInHierarchy)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
