// Stand-in for the explosion package's DetonatorForce (an outside package that no registry
// serves), written from its callers: ElementDetonator sets power (200 for a weak blast, 1500 for a
// full one) before the Detonator on the same object explodes. When set off, it pushes every
// rigidbody whose collider lies within radius away from the centre, harder with more power and
// weaker with distance.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DetonatorForce : MonoBehaviour
{
	public float power = 1500;
	public float radius = 200;

	public virtual void Explode()
	{
		Vector3 centre = transform.position;
		Rigidbody own = GetComponent(typeof(Rigidbody)) as Rigidbody;
		List<Rigidbody> pushed = new List<Rigidbody>();
		foreach (Collider col in Physics.OverlapSphere(centre, radius))
		{
			Rigidbody body = BodyOf(col);
			if (body == null || body == own || pushed.Contains(body))
				continue;
			pushed.Add(body);
			Vector3 away = body.transform.position - centre;
			float distance = away.magnitude;
			// Full strength at the centre, none at the edge of the radius.
			float falloff = Mathf.Clamp(1 - distance / radius, 0, 1);
			Vector3 dir = distance > 0.001f ? away / distance : Vector3.up;
			body.AddForce(dir * power * falloff, ForceMode.Impulse);
		}
	}

	// The rigidbody a collider moves with: on its own object or the nearest parent.
	private static Rigidbody BodyOf(Collider col)
	{
		for (Transform t = col.transform; t != null; t = t.parent)
		{
			Rigidbody body = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
			if (body != null)
				return body;
		}
		return null;
	}
}
