// Stand-in for the Unity engine: Random (seeded, so runs are repeatable).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random(0);

		static double Next()
		{
			return s_random.NextDouble();
		}

		public static void InitState(int seed)
		{
			s_random = new System.Random(seed);
		}

		// min inclusive, max exclusive
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive)
				return minInclusive;
			return minInclusive + (int)(Next() * (maxExclusive - minInclusive));
		}

		internal static void Reset() => InitState(0);
	}
}
