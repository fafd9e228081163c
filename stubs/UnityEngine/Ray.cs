// Stand-in for UnityEngine.Ray: a half-line with a unit direction (camera picking, raycasts).
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 o;
		Vector3 d;

		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }

		public Vector3 origin { get { return o; } set { o = value; } }
		public Vector3 direction { get { return d; } set { d = value.normalized; } }

		public Vector3 GetPoint(float distance) { return o + d * distance; }

		public override string ToString() { return "Origin: " + o + ", Dir: " + d; }
	}
}
