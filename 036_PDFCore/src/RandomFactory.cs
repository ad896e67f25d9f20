/*
 * Hands out Random objects seeded from one shared, atomically incremented counter.
 */
using System;

internal static class RandomFactory
{
	public static Random CreateRandom()
	{
		// Atomic increment gives concurrent callers different seeds.
		return new Random(System.Threading.Interlocked.Increment(ref _InterlockRandomNumbersCounter));
	}
	private static int _InterlockRandomNumbersCounter = Environment.TickCount;
}
