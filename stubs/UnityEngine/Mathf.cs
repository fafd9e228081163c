// Stand-in for UnityEngine.Mathf: float maths helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		/// <summary>
		/// Clamp01, Sqrt, Min and Max are internal in this stub, so game code cannot call them,
		/// unlike Unity where they are public.
		/// </summary>
		internal static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		internal static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		internal static float Min(float a, float b) { return a < b ? a : b; }
		internal static float Max(float a, float b) { return a > b ? a : b; }

		// t is clamped to 0..1.
		public static float Lerp(float from, float to, float t) { return from + (to - from) * Clamp01(t); }

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
	}
}
