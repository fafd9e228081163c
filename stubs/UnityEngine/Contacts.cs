// Stand-in for the physics engine's contact reports: the host says which objects touch, and
// these send the trigger and collision messages that Unity's physics would send.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		// a and b enter each other's trigger: each gets OnTriggerEnter with the other's collider.
		public static void Trigger(GameObject a, GameObject b)
		{
			Collider ca = a.GetComponent(typeof(Collider)) as Collider;
			Collider cb = b.GetComponent(typeof(Collider)) as Collider;
			Send(a, "OnTriggerEnter", cb);
			Send(b, "OnTriggerEnter", ca);
		}

		// a and b hit each other at the given closing speed: Enter and Stay now, Stay in the next
		// frame and Exit in the one after, so contacts sent one frame apart overlap.
		public static void Collide(GameObject a, GameObject b, float speed)
		{
			Collision toA = Contacts.Describe(b, a, speed);
			Collision toB = Contacts.Describe(a, b, speed);
			Send(a, "OnCollisionEnter", toA);
			Send(b, "OnCollisionEnter", toB);
			Send(a, "OnCollisionStay", toA);
			Send(b, "OnCollisionStay", toB);
			Contacts.pending.Add((a, toA, 1));
			Contacts.pending.Add((b, toB, 1));
		}
	}

	internal static class Contacts
	{
		internal static List<(GameObject to, Collision what, int frames)> pending = new List<(GameObject, Collision, int)>();

		// Called by the frame loop: a contact stays for one more frame, then ends.
		internal static void NextFrame()
		{
			var last = pending;
			pending = new List<(GameObject, Collision, int)>();
			foreach (var (to, what, frames) in last)
			{
				Engine.Send(to, frames > 0 ? "OnCollisionStay" : "OnCollisionExit", what);
				if (frames > 0) pending.Add((to, what, frames - 1));
			}
		}

		// What receiver is told about other: the normal points from other towards receiver, and the
		// relative velocity is the speed along it.
		internal static Collision Describe(GameObject other, GameObject receiver, float speed)
		{
			Vector3 d = receiver.transform.position - other.transform.position;
			Vector3 normal = d.sqrMagnitude > 0f ? d.normalized : Vector3.up;
			Vector3 point = other.transform.position;
			Collider co = other.GetComponent(typeof(Collider)) as Collider;
			Collider cr = receiver.GetComponent(typeof(Collider)) as Collider;
			if (co != null && cr != null)
			{
				var bo = co.WorldBounds();
				var br = cr.WorldBounds();
				Vector3 po = Physics.Closest(bo, receiver.transform.position);
				Vector3 pr = Physics.Closest(br, other.transform.position);
				point = (po + pr) * 0.5f;
			}
			return new Collision(other, normal * speed, new[] { new ContactPoint(point, normal) });
		}
	}
}
