// Stand-in for UnityEngine.Random: seedable random numbers in a range.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random rng = new System.Random();
		static int lastSeed;
		static readonly object gate = new object();

		private Random() { }

		// Setting the seed makes the following numbers repeatable.
		public static int seed
		{
			get { return lastSeed; }
			set { InitState(value); }
		}

		internal static void InitState(int value)
		{
			lock (gate)
			{
				lastSeed = value;
				rng = new System.Random(value);
			}
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			float t;
			lock (gate) { t = rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
			return min + (max - min) * t;
		}

		// max excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			lock (gate)
			{
				if (min < max) return rng.Next(min, max);
				if (min == max) return min;
				return rng.Next(max + 1, min + 1);
			}
		}
	}
}
