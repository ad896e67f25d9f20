/// <summary>
/// Copies annotation and field dictionaries: every entry is cloned, so the copy can be placed on
/// another page or document without sharing objects with the original.
/// </summary>
internal static class DictionaryCloner
{
	internal static PdfDictionary2 Clone(PdfDictionary2 source)
	{
		return source.Clone() as PdfDictionary2;
	}

	internal static PdfDictionary2 CloneWithChild(PdfDictionary2 source)
	{
		return Clone(source);
	}
}
