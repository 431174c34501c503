/*
 * Wraps one shared RandomNumberGenerator seeded from a new Guid's hash, giving ranged numbers,
 * random list items and probability checks.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace ld48
{
    public static class Random
	{
		private static RandomNumberGenerator r = new RandomNumberGenerator { Seed = (ulong)Guid.NewGuid().GetHashCode() };

		public static T RandItem<T>(this List<T> items)
		{
			return items[RandInt(0, items.Count)];
		}

		public static int RandInt(int from, int to)
		{
			// RandiRange includes both ends, so subtracting 1 makes to exclusive; for example, (0,
			// 3) yields 0, 1 or 2.
			return r.RandiRange(from, to - 1);
		}

		public static float RandFloat(float from, float to)
		{
			return r.RandfRange(from, to);
		}

		/// <summary>
		/// Returns true if the probability strikes
		/// </summary>
		public static bool Probability(float p)
		{
			return r.Randf() <= p;
		}
	}
}
