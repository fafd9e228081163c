// Stand-in for Unity's physics: Rigidbody, the colliders, joints, Collision and the Physics queries.
// No solver runs here: bodies only sum forces into their velocities, colliders keep their sizes,
// and Raycast / OverlapSphere test the colliders' world boxes. The host moves things.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's ForceMode also has Acceleration (5), which this stub leaves out.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7f;

		// The change of velocity a force gives in one fixed step.
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse: return f / m;
				case ForceMode.VelocityChange: return f;
				default: return f / m * Engine.Step;
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			velocity = velocity + Change(force, mode);
		}

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// The torque is scaled by the mass like a force, where Unity scales it by the body's
		/// inertia tensor; the result is then clamped to maxAngularVelocity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			Vector3 w = angularVelocity + Change(torque, mode);
			if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
			angularVelocity = w;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			if (isKinematic) return;
			AddForce(force);
			// The lever arm runs from transform.position, where Unity's AddForceAtPosition
			// measures it from the body's centre of mass.
			AddTorque(Physics.Cross(position - transform.position, force));
		}
	}

	public class Collider : Component
	{
		public PhysicMaterial material { get; set; }
		public bool isTrigger { get; set; }

		// World axis-aligned box of this collider, from its transform.
		internal virtual (Vector3 min, Vector3 max) WorldBounds()
		{
			return Physics.BoxOf(transform, Vector3.zero, Vector3.one);
		}

		// Counts for queries and contacts: in the scene and active.
		internal bool InScene
		{
			get { return gameObject != null && !gameObject.IsPrefab && gameObject.active; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override (Vector3 min, Vector3 max) WorldBounds()
		{
			return Physics.BoxOf(transform, center, size);
		}
	}

	public sealed class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		/// <summary>
		/// This stub's SphereCollider has no center, so its box always sits on the transform
		/// position; Unity's SphereCollider can be offset by its center.
		/// </summary>
		internal override (Vector3 min, Vector3 max) WorldBounds()
		{
			return Physics.Ball(transform, radius);
		}
	}

	public sealed class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		/// <summary>
		/// Only the radius counts here, so the box is a cube around the transform position; Unity's
		/// capsule also has a height along one axis and a center.
		/// </summary>
		internal override (Vector3 min, Vector3 max) WorldBounds()
		{
			return Physics.Ball(transform, radius);
		}
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override (Vector3 min, Vector3 max) WorldBounds()
		{
			if (sharedMesh == null || sharedMesh.VertexCount == 0)
				return Physics.BoxOf(transform, Vector3.zero, Vector3.one);
			// Queries see the box of the mesh vertices, not the mesh triangles that Unity tests
			// against.
			var (lo, hi) = sharedMesh.VertexBounds();
			return Physics.BoxOf(transform, (lo + hi) * 0.5f, hi - lo);
		}
	}

	public sealed class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
	}

	public struct ContactPoint
	{
		internal Vector3 p, n;
		internal ContactPoint(Vector3 point, Vector3 normal) { p = point; n = normal; }
		public Vector3 point { get { return p; } }
		public Vector3 normal { get { return n; } }
	}

	// Handed to OnCollisionEnter/Stay/Exit; describes the other object of the contact.
	public class Collision
	{
		readonly GameObject other;
		readonly Vector3 relVel;
		readonly ContactPoint[] points;

		internal Collision(GameObject other, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			this.other = other;
			relVel = relativeVelocity;
			points = contacts;
		}

		public GameObject gameObject { get { return other; } }
		public Transform transform { get { return other != null ? other.transform : null; } }
		public Vector3 relativeVelocity { get { return relVel; } }
		public ContactPoint[] contacts { get { return points; } }

		// The body the other collider belongs to: its own or the nearest parent's.
		public Rigidbody rigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var rb = t.gameObject.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal Collider collider { get { return other != null ? other.GetComponent(typeof(Collider)) as Collider : null; } }
	}

	public struct RaycastHit
	{
		internal Collider collider;
		internal Vector3 point;
		internal float distance;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
	}

	public sealed class HingeJoint : Joint { }

	public sealed class ConfigurableJoint : Joint
	{
		public SoftJointLimit linearLimit { get; set; }
	}

	public sealed class CharacterJoint : Joint
	{
		public SoftJointLimit lowTwistLimit { get; set; }
		public SoftJointLimit highTwistLimit { get; set; }
		public SoftJointLimit swing2Limit { get; set; }
	}

	public struct SoftJointLimit
	{
		public float limit { get; set; }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, -1);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var found = new List<Collider>();
			foreach (Collider c in SceneColliders(layerMask))
			{
				// Each collider is tested by its world axis-aligned box, so a rotated or round
				// collider is found out to that box's corners, further than Unity's exact shapes
				// reach.
				var (lo, hi) = c.WorldBounds();
				Vector3 q = new Vector3(Clamp(position.x, lo.x, hi.x), Clamp(position.y, lo.y, hi.y), Clamp(position.z, lo.z, hi.z));
				if ((q - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Cast(ray.origin, ray.direction, distance, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Cast(origin, direction, distance, layerMask, out hit);
		}

		// Nearest collider box the ray enters within distance (a ray starting inside a box misses it).
		internal static bool Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0f) return false;
			float best = float.PositiveInfinity;
			foreach (Collider c in SceneColliders(layerMask))
			{
				// The ray likewise hits a collider's axis-aligned box rather than its true shape.
				var (lo, hi) = c.WorldBounds();
				float t;
				if (Slab(origin, d, lo, hi, out t) && t <= distance && t < best)
				{
					best = t;
					hitInfo.collider = c;
					hitInfo.distance = t;
					hitInfo.point = origin + d * t;
				}
			}
			return hitInfo.collider != null;
		}

		// The colliders of live, active scene objects on the layers of the mask.
		internal static IEnumerable<Collider> SceneColliders(int layerMask)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go == null || go.IsPrefab || !go.active) continue;
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component comp in go.components.ToArray())
					if (comp is Collider c && !c.destroyed) yield return c;
			}
		}

		static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tEnter)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			if (!Axis(o.x, d.x, lo.x, hi.x, ref tmin, ref tmax)
				|| !Axis(o.y, d.y, lo.y, hi.y, ref tmin, ref tmax)
				|| !Axis(o.z, d.z, lo.z, hi.z, ref tmin, ref tmax))
			{
				tEnter = 0f;
				return false;
			}
			tEnter = tmin;
			return tmin >= 0f && tmax >= tmin;
		}

		static bool Axis(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
		{
			if (d == 0f) return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
			if (t1 > tmin) tmin = t1;
			if (t2 < tmax) tmax = t2;
			return tmin <= tmax;
		}

		static float Clamp(float v, float lo, float hi) { return v < lo ? lo : (v > hi ? hi : v); }

		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		// World box around the 8 corners of a local box (center, size) of t.
		internal static (Vector3 min, Vector3 max) BoxOf(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Vector3 lo = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 hi = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int i = 0; i < 8; i++)
			{
				Vector3 local = new Vector3(center.x + ((i & 1) != 0 ? h.x : -h.x),
					center.y + ((i & 2) != 0 ? h.y : -h.y),
					center.z + ((i & 4) != 0 ? h.z : -h.z));
				Vector3 w = t.TransformPoint(local);
				lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
				hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
			}
			return (lo, hi);
		}

		// World box of a sphere of the given local radius at t's position.
		internal static (Vector3 min, Vector3 max) Ball(Transform t, float radius)
		{
			Vector3 s = t.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = t.position, e = new Vector3(r, r, r);
			return (c - e, c + e);
		}

		// Closest point of a box to p.
		internal static Vector3 Closest((Vector3 min, Vector3 max) b, Vector3 p)
		{
			return new Vector3(Clamp(p.x, b.min.x, b.max.x), Clamp(p.y, b.min.y, b.max.y), Clamp(p.z, b.min.z, b.max.z));
		}
	}
}
