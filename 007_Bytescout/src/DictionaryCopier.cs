/// <summary>
/// Builds a new dictionary that holds clones of up to eleven fixed keys taken from the source. Keys
/// absent in the source are left out, and no other entries are copied. NestedCopier uses it for
/// each dictionary element of its array entries.
/// </summary>
internal class DictionaryCopier
{
	internal static PdfDictionary2 CopyDictionary(PdfDictionary2 b)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new string[]
		{
			StringLookup.agku("\0\0\0\0", 57929),
			StringLookup.agku("\0\0\0\0", 61389),
			StringLookup.agku("\0\0\0\0", 62169),
			StringLookup.agku("\0\0\0\0", 58662),
			StringLookup.agku("\0\0\0\0", 57346),
			StringLookup.agku("\0\0\0\0", 62868),
			StringLookup.agku("\0\0\0\0", 58895),
			StringLookup.agku("\0\0\0\0", 58803),
			StringLookup.agku("\0\0\0\0", 60147),
			StringLookup.agku("\0\0\0\0", 62322),
			StringLookup.agku("\0\0\0\0", 62843)
		};
		for (int i = 0; i < keys.Length; i++)
		{
			IChainNode node = b[keys[i]];
			if (node != null)
			{
				result.Set(keys[i], node.Clone());
			}
		}
		return result;
	}
}
