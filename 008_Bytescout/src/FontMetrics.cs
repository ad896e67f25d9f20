/*
 * Keeps one static, mutable table from font name strings to integer-keyed unsigned width values.
 */
using System.Collections.Generic;

internal class FontMetrics
{
    /// <summary>
    /// Indexing a missing font name or key throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, Dictionary<int, uint>> FontWidths = new Dictionary<string, Dictionary<int, uint>>() {
        { "/CCUAAB+AlbanyAMT,Regular", new Dictionary<int, uint>() { {56, 27} } },
        { "/CCUAAC+AlbanyAMT,Bold", new Dictionary<int, uint>() { {45, 16} } }
    };
}
