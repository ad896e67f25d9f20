/// <summary>
/// Clones each of seven fixed entries from source into target. Keys absent from the source are
/// skipped, which leaves any existing target value in place.
/// </summary>
internal static class AnnotationDictionaryWriter {
	internal static void CopyEntries(PdfDictionary2 source, PdfDictionary2 target) {
		string[] keys = new string[] {
			StringLookup.Get("", 63570),
			StringLookup.Get("", 63076),
			StringLookup.Get("", 61519),
			StringLookup.Get("", 57653),
			StringLookup.Get("", 62090),
			StringLookup.Get("", 58885),
			StringLookup.Get("", 57978)
		};
		for (int i = 0; i < keys.Length; i++) {
			IChainNode value = source[keys[i]];
			if (value != null) {
				target.Set(keys[i], value.Clone());
			}
		}
	}
}
