/// <summary>
/// Builds a new dictionary from the source with at most four entries. Values under three fixed keys
/// are cloned, and a fourth key's value is set without calling Clone. Keys the source lacks are
/// skipped, so an empty source gives an empty result.
/// </summary>
internal class ImageKeyFilter
{
	internal static PdfDictionary2 FilterImageKeys(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new string[3]
		{
			StringLookup.agku("", 63663),
			StringLookup.agku("", 63375),
			StringLookup.agku("", 59647)
		};
		foreach (string key in keys)
		{
			IChainNode node = source[key];
			if (node != null)
			{
				result.Set(key, node.Clone());
			}
		}
		IChainNode extraNode = source[StringLookup.agku("", 61940)];
		if (extraNode != null)
		{
			result.Set(StringLookup.agku("", 61940), extraNode);
		}
		return result;
	}
}
