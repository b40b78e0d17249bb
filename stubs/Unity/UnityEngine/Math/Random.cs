// Stand-in for Unity's UnityEngine.Random: a seedable xorshift128 generator behind Unity's static Range/value API.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_x, s_y, s_z, s_w;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		// Seeds the generator, so that the same seed gives the same numbers.
		public static void InitState(int seed)
		{
			// Spread the seed over the four words (as a Mersenne-Twister-style initialiser does).
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
			if ((s_x | s_y | s_z | s_w) == 0u)
			{
				s_w = 1u;
			}
		}

		private static uint NextUInt()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// A random float in [0, 1], both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; }
		}

		// A random float between min and max, both included.
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		// A random int from min (included) to max (excluded); min when they are equal.
		// When max is below min, the result lies in (max, min], as in Unity.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			if (minInclusive < maxExclusive)
			{
				ulong span = (ulong)((long)maxExclusive - minInclusive);
				return (int)(minInclusive + (long)(NextUInt() % span));
			}
			ulong back = (ulong)((long)minInclusive - maxExclusive);
			return (int)(minInclusive - (long)(NextUInt() % back));
		}
	}
}
