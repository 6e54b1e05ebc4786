// Stand-in for the Unity engine: Random (seeded, so runs are repeatable).
namespace UnityEngine
{
	public static class Random
	{
		public struct State
		{
			internal int seed;
			internal long draws;
		}

		static System.Random s_random = new System.Random(0);
		static int s_seed;
		static long s_draws;

		static double Next()
		{
			s_draws++;
			return s_random.NextDouble();
		}

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_draws = 0;
			s_random = new System.Random(seed);
		}

		public static int seed
		{
			get => s_seed;
			set => InitState(value);
		}

		public static State state
		{
			get => new State { seed = s_seed, draws = s_draws };
			set
			{
				InitState(value.seed);
				for (long i = 0; i < value.draws; i++)
					Next();
			}
		}

		public static float value => (float)Next();

		// min inclusive, max inclusive
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Next() * (maxInclusive - minInclusive);

		// min inclusive, max exclusive
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive)
				return minInclusive;
			return minInclusive + (int)(Next() * (maxExclusive - minInclusive));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3((float)(Next() * 2 - 1), (float)(Next() * 2 - 1), (float)(Next() * 2 - 1));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					if (v.sqrMagnitude > 1e-6f)
						return v.normalized;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2((float)(Next() * 2 - 1), (float)(Next() * 2 - 1));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));

		internal static void Reset() => InitState(0);
	}
}
