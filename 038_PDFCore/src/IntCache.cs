/*
 * Keeps one static dictionary mapping integers to integers.
 */
using System.Collections.Generic;

internal partial class IntCache
{
    /// <summary>
    /// Static, so every caller shares this single dictionary.
    /// </summary>
    public static Dictionary<int, int> Mappings;
}
