/// <summary>
/// Copies up to nine fixed keys from a source dictionary into a new one, cloning each value found.
/// Keys the source lacks are skipped, and keys not in the list are dropped.
/// </summary>
internal class KeyFilter
{
	internal static PdfDictionary2 FilterKeys(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new string[9]
		{
			StringLookup.agku("", 58776), StringLookup.agku("", 60395), StringLookup.agku("", 61682), StringLookup.agku("", 63420), StringLookup.agku("", 57543), StringLookup.agku("", 60320), StringLookup.agku("", 59304), StringLookup.agku("", 59972), StringLookup.agku("", 61183)
		};
		foreach (string key in keys)
		{
			IChainNode node = source[key];
			if (node != null)
			{
				result.Set(key, node.Clone());
			}
		}
		return result;
	}
}
