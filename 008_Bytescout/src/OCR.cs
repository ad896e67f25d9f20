/*
 * Holds two helpers: an immutable rule for replacing text, either literally or by regular
 * expression, and a parallel loop. The loop splits an integer range [from, to) into contiguous
 * blocks and runs each non-empty block on its own background thread. The calling thread blocks
 * until every block has signalled completion through its own AutoResetEvent.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// One substitution rule. OcrEngine.ApplyReplacements applies these in list order, each to the
/// output of the one before it.
/// </summary>
internal class TextReplacement {
    private readonly string m_pattern;
    private readonly string m_replacement;
    private readonly bool m_isRegex;
    private readonly RegexOptions m_regexOptions;
    internal string Pattern { get { return m_pattern; } }
    internal string Replacement { get { return m_replacement; } }
    internal bool IsRegex { get { return m_isRegex; } }
    internal RegexOptions Options { get { return m_regexOptions; } }
    internal TextReplacement(string pattern, string replacement, bool isRegex, RegexOptions regexOptions) {
        m_pattern = pattern;
        m_replacement = replacement;
        m_isRegex = isRegex;
        m_regexOptions = regexOptions;
    }
}

internal static class ParallelFor {
    /// <summary>
    /// Block count used whenever a caller passes threadCount below 1, which For always does.
    /// </summary>
    private static int MaxThreadCount = 8;
    public struct IndexRange {
        public int Start2;
        public int End;
        public override string ToString() {
            return Start2.ToString() + " - " + End.ToString();
        }
    }
    /// <summary>
    /// Calls callback once for each index in [from, to). The end is exclusive, and nothing is
    /// called when to &lt;= from. Indices run concurrently on worker threads in no fixed order, so
    /// callback must tolerate parallel calls.
    /// </summary>
    public static void For(int from, int to, Action<int> callback) {
        ParallelFor.ForRanges(from, to, -1, 1, delegate(IndexRange item) {
            for(int i = item.Start2; i < item.End; i++) {
                callback(i);
            }
        });
    }
    public static void ForRanges(int from, int to, int threadCount, int minimumRangeForThread, Action<IndexRange> callback) {
        int startCount = (threadCount < 1) ? ParallelFor.MaxThreadCount : threadCount;
        // The added 1 rounds the block size up so that startCount blocks cover the whole range.
        // With from=0, to=10 and 8 blocks, step = max(1, 1 + 10/8) = 2, giving 0-2, 2-4, 4-6, 6-8,
        // 8-10 and three empty blocks.
        int step = Math.Max(minimumRangeForThread, 1 + (to - from) / startCount);
        AutoResetEvent[] waitHandles = new AutoResetEvent[startCount];
        for(int iWaitHandle = 0; iWaitHandle < startCount; iWaitHandle++) {
            int blockFrom = from + iWaitHandle * step;
            int blockTo = Math.Min(to, from + (iWaitHandle + 1) * step);
            // Each thread's delegate captures this per-iteration copy rather than the shared loop
            // variable.
            int iCurrentWaitHandle = iWaitHandle;
            waitHandles[iCurrentWaitHandle] = new AutoResetEvent(false);
            // Empty blocks signal at once, so the wait loop below does not stall on a handle that
            // no thread would set.
            if (blockFrom >= blockTo) {
                waitHandles[iCurrentWaitHandle].Set();
                continue;
            }
            new Thread(delegate(object arg) {
                IndexRange blockRange = new IndexRange { Start2 = blockFrom, End = blockTo };
                callback(blockRange);
                waitHandles[iCurrentWaitHandle].Set();
            }) { IsBackground = true }.Start();
        }
        // The method returns only after every block's handle has been set.
        for(int iWaitHandle = 0; iWaitHandle < startCount; iWaitHandle++) {
            waitHandles[iWaitHandle].WaitOne();
        }
    }
}
