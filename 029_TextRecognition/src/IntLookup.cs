/*
 * Exposes one static int-to-int dictionary shared across the program.
 */
using System.Collections.Generic;
using System.Linq;

internal partial class IntLookup
{
    /// <summary>
    /// Public and writable, so any code can replace or alter it.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, int> Lookup;
}
