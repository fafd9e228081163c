// Stand-in for the explosion package's Detonator (an outside package that no registry serves),
// written from its callers: BarDetonator and ElementDetonator call Explode() on the exploding
// piece. The effect is only its force: it sets off the DetonatorForce on the same object.
using System;
using UnityEngine;

[Serializable]
public class Detonator : MonoBehaviour
{
	/// <summary>How many times this detonator went off.</summary>
	[NonSerialized]
	public int explosions;

	public virtual void Explode()
	{
		explosions++;
		DetonatorForce force = GetComponent(typeof(DetonatorForce)) as DetonatorForce;
		if (force != null)
			force.Explode();
	}
}
