/// <summary>
/// Copies a source dictionary in two passes. First it clones five direct keys. Then, for each of
/// six array keys, it builds a new array that holds DictionaryCopier copies of the dictionary
/// elements only, dropping elements of other types. One key appears in both lists, so if that entry
/// is an array, the filtered copy from the second pass replaces the clone from the first.
/// </summary>
internal class NestedCopier
{
	internal static PdfDictionary2 CopyDictionary(PdfDictionary2 b)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new string[]
		{
			StringLookup.agku("\0\0\0\0", 57769),
			StringLookup.agku("\0\0\0\0", 63633),
			StringLookup.agku("\0\0\0\0", 61295),
			StringLookup.agku("\0\0\0\0", 60462),
			StringLookup.agku("\0\0\0\0", 61796)
		};
		for (int i = 0; i < keys.Length; i++)
		{
			IChainNode node = b[keys[i]];
			if (node != null)
			{
				result.Set(keys[i], node.Clone());
			}
		}
		string[] arrayKeys = new string[]
		{
			StringLookup.agku("\0\0\0\0", 59808),
			StringLookup.agku("\0\0\0\0", 58758),
			StringLookup.agku("\0\0\0\0", 62271),
			StringLookup.agku("\0\0\0\0", 57769),
			StringLookup.agku("\0\0\0\0", 58747),
			StringLookup.agku("\0\0\0\0", 60219)
		};
		for (int j = 0; j < arrayKeys.Length; j++)
		{
			PdfArray array = b[arrayKeys[j]] as PdfArray;
			if (array != null)
			{
				PdfArray copy = new PdfArray();
				for (int k = 0; k < array.Count; k++)
				{
					PdfDictionary2 entry = array[k] as PdfDictionary2;
					if (entry != null)
					{
						copy.Add(DictionaryCopier.CopyDictionary(entry));
					}
				}
				result.Set(arrayKeys[j], copy);
			}
		}
		return result;
	}
}
