using System.Collections.Generic;

/// <summary>
/// Lazily built name-to-index tables of the XML readers (each reader fills its own table on
/// first use).
/// </summary>
internal static class LookupTables
{
	internal static Dictionary<string, int> LookupTable10;
	internal static Dictionary<string, int> LookupTable11;
	internal static Dictionary<string, int> LookupTable13;
	internal static Dictionary<string, int> LookupTable14;
	internal static Dictionary<string, int> LookupTable15;
	internal static Dictionary<string, int> LookupTable17;
	internal static Dictionary<string, int> LookupTable18;
	internal static Dictionary<string, int> LookupTable19;
	internal static Dictionary<string, int> LookupTable24;
	internal static Dictionary<string, int> LookupTable25;
	internal static Dictionary<string, int> LookupTable26;
	internal static Dictionary<string, int> LookupTable27;
	internal static Dictionary<string, int> LookupTable38;
	internal static Dictionary<string, int> LookupTable42;
}
