/// <summary>
/// Copies five fixed entries from a source dictionary by Clone. Then, for six array entries, it
/// builds new arrays holding only the dictionary elements, each cut down to its basic subset by
/// BasicFieldReader.ExtractBasics.
/// </summary>
internal class ItemCollectionReader
{
	internal static PdfDictionary ExtractItems(PdfDictionary source)
	{
		PdfDictionary result = new PdfDictionary();
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 62372),
			StringDecryptor.DecryptString("", 59261),
			StringDecryptor.DecryptString("", 61239),
			StringDecryptor.DecryptString("", 57482),
			StringDecryptor.DecryptString("", 58056)
		};
		int i = 0;
		while (i < keys.Length)
		{
			PdfObject value = source[keys[i]];
			if (value != null)
			{
				result.SetValue(keys[i], value.Clone());
			}
			i++;
		}
		string[] arrayKeys = new string[]
		{
			StringDecryptor.DecryptString("", 58542),
			StringDecryptor.DecryptString("", 58589),
			StringDecryptor.DecryptString("", 61393),
			StringDecryptor.DecryptString("", 59374),
			StringDecryptor.DecryptString("", 63599),
			StringDecryptor.DecryptString("", 60417)
		};
		int j = 0;
		while (j < arrayKeys.Length)
		{
			PdfArray array = source[arrayKeys[j]] as PdfArray;
			if (array != null)
			{
				PdfArray copy = new PdfArray();
				for (int k = 0; k < array.Count; k++)
				{
					// Non-dictionary elements are dropped, so a source array of dictionary,
					// number, dictionary becomes a two-element copy; an array with no dictionaries
					// still produces an empty array entry.
					PdfDictionary item = array[k] as PdfDictionary;
					if (item != null)
					{
						copy.AddItem(BasicFieldReader.ExtractBasics(item));
					}
				}
				result.SetValue(arrayKeys[j], copy);
			}
			j++;
		}
		return result;
	}
}
