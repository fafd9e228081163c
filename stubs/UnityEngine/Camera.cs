// Stand-in for UnityEngine.Camera: a perspective camera over the whole screen (vertical field of
// view), looking along its transform's forward (+z local) with local +y up. Nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		// The first enabled camera on an active scene object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go || !go.active || go.tag != "MainCamera") continue;
					foreach (Component c in go.components)
					{
						Camera cam = c as Camera;
						if (cam && cam.enabled) return cam;
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0); } }

		// Pixels from the bottom-left corner; z = depth along the camera's forward.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float th = TanHalf;
			float nx = p.x / (p.z * th * aspect);
			float ny = p.y / (p.z * th);
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * Local(position.x, position.y, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position, transform.rotation * Local(position.x, position.y, 1f));
		}

		// The camera-space point at that pixel and depth.
		Vector3 Local(float x, float y, float depth)
		{
			float th = TanHalf;
			float nx = x / Screen.width * 2f - 1f;
			float ny = y / Screen.height * 2f - 1f;
			return new Vector3(nx * th * aspect * depth, ny * th * depth, depth);
		}
	}
}
