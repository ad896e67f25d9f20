/*
 * Splits an integer range into contiguous chunks and runs each chunk on its own new background
 * thread, blocking until all have finished. The default is 8 threads. ParallelFor wraps
 * ParallelRanges to call a body once per index, and the caller's thread waits on one event per
 * chunk.
 */
using System.Threading;
using System;

internal static class ParallelHelper
{
	static ParallelHelper()
	{
		threadCount = Int32.Parse("8");
    }
	private static readonly Int32 threadCount;

	public struct Range
	{
		public global::System.Int32 From;
		public global::System.Int32 To;
		public override global::System.String ToString()
		{
			return From + " - " + To;
		}
	}

	/// <summary>
	/// Executes a for loop in which iterations may run in parallel.
	/// </summary>
	/// <param name="fromInclusive">The start index, inclusive.</param>
	/// <param name="toExclusive">The end index, exclusive.</param>
	public static void ParallelFor(global::System.Int32 fromInclusive, global::System.Int32 toExclusive, Action<global::System.Int32> body)
	{
		// Passing -1 selects the default thread count, with a minimum chunk size of 1.
		ParallelRanges(fromInclusive, toExclusive, -Int32.Parse("1"), Int32.Parse("1"), delegate (ParallelHelper.Range range)
		{
			int num = range.From;
			int num2 = range.To;
			for (int i = num; i < num2; i++)
			{
				body(i);
			}
		});
	}

	public static void ParallelRanges(Int32 fromInclusive, Int32 toExclusive, Int32 threads, Int32 minRangeSize, Action<ParallelHelper.Range> rangeAction) {
		Int32 num = (threads >= Int32.Parse("1")) ? threads : threadCount;

		// Chunk size is 1 + span / threads, but at least minRangeSize. For 0 to 20 on 8 threads
		// the size is 3, giving chunks starting at 0, 3, …, 18; the last chunk is cut to 18–20,
		// and chunk 7 (21) is empty.
		Int32 num2 = 1 + (toExclusive - fromInclusive) / num;

		num2 = Math.Max(minRangeSize, num2);
		AutoResetEvent[] waitHandles = new AutoResetEvent[num];

		for (int i = 0; i < num; i++)
		{
			// These locals are declared inside the loop so each thread's closure captures its own
			// index and bounds.
			Int32 num4 = i;
			Int32 num5 = fromInclusive + i * num2;
			Int32 num6 = Math.Min(toExclusive, fromInclusive + (i + Int32.Parse("1")) * num2);
			waitHandles[i] = new AutoResetEvent(false);
			// Empty chunks signal at once so the final wait does not block on them. An empty or
			// reversed range makes every chunk empty.
			if (num5 >= num6)
			{
				waitHandles[i].Set();
			}
			else
			{
				Thread thread = new Thread(delegate (object p)
				{
					ParallelHelper.Range range = default(ParallelHelper.Range);
					range.From = num5;
					range.To = num6;
					ParallelHelper.Range current = range;
					// The event is set only after rangeAction returns normally.
					rangeAction(current);
					waitHandles[num4].Set();
				});
				thread.IsBackground = true;
				thread.Start();
			}
		}

		for (int i = Int32.Parse("0"); i < num; i++)
		{
			waitHandles[i].WaitOne();
		}
	}
}
