/*
 * Declares part of a class whose integer-to-integer dictionary is shared by every instance.
 */
using System.Collections.Generic;

internal partial class IntegerMap
{
    public static Dictionary<int, int> Entries;

    public IntegerMap()
      : base()
    {
    }
}
