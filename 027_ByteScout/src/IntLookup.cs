/*
 * Exposes one shared, writable static map from int keys to int values.
 */
using System.Collections.Generic;

internal partial class IntLookup
{

/// <summary>
/// Null until assigned, since it has no initializer.
/// </summary>
public static Dictionary<int,int> Map;
}
