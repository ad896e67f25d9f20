/// <summary>
/// Builds a new dictionary holding Clone copies of eleven fixed entries from a source dictionary,
/// leaving out any key the source lacks. ItemCollectionReader uses it to cut each dictionary
/// element of its arrays down to this subset.
/// </summary>
internal class BasicFieldReader
{
	internal static PdfDictionary ExtractBasics(PdfDictionary source)
	{
		PdfDictionary result = new PdfDictionary();
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 61830),
			StringDecryptor.DecryptString("", 60122),
			StringDecryptor.DecryptString("", 60473),
			StringDecryptor.DecryptString("", 61987),
			StringDecryptor.DecryptString("", 61266),
			StringDecryptor.DecryptString("", 62886),
			StringDecryptor.DecryptString("", 62523),
			StringDecryptor.DecryptString("", 58568),
			StringDecryptor.DecryptString("", 60401),
			StringDecryptor.DecryptString("", 58711),
			StringDecryptor.DecryptString("", 61023)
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
		return result;
	}
}
