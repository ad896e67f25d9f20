/// <summary>
/// Copies the entries of an annotation dictionary into its copy for another page: each entry is
/// cloned, so the copy shares no objects with the original.
/// </summary>
internal static class AnnotationDictionaryWriter
{
	private static readonly string[] nameKeys = { "NM", "T" };

	private static readonly string[] commonKeys = { "Contents", "NM", "M", "F", "C", "Border", "BS", "BE", "AP", "AS", "OC" };

	private static readonly string[] markupKeys = { "T", "CA", "RC", "CreationDate", "Subj", "IT", "RT", "QuadPoints" };

	internal static void CopyName(PdfDictionary2 source, PdfDictionary2 target)
	{
		CopyKeys(source, target, nameKeys);
	}

	internal static void CopyCommon(PdfDictionary2 source, PdfDictionary2 target)
	{
		CopyKeys(source, target, commonKeys);
	}

	internal static void CopyEntries(PdfDictionary2 source, PdfDictionary2 target)
	{
		CopyKeys(source, target, commonKeys);
		CopyKeys(source, target, markupKeys);
	}

	private static void CopyKeys(PdfDictionary2 source, PdfDictionary2 target, string[] keys)
	{
		foreach (string key in keys)
		{
			IChainNode value = source[key];
			if (value != null)
				target.Set(key, value.Clone());
		}
	}
}
