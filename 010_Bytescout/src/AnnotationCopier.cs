internal static class AnnotationCopier {
	internal static void CopyCommonEntries(PdfDictionary source, PdfDictionary target) {
		string[] keys = new string[] {
			StringDecryptor.DecryptString("", 63570),
			StringDecryptor.DecryptString("", 63076),
			StringDecryptor.DecryptString("", 61519),
			StringDecryptor.DecryptString("", 57653),
			StringDecryptor.DecryptString("", 62090),
			StringDecryptor.DecryptString("", 58885),
			StringDecryptor.DecryptString("", 57978)
		};
		for (int i = 0; i < keys.Length; i++) {
			PdfObject value = source[keys[i]];
			if (value != null) {
				target.amtv(keys[i], value.Clone());
			}
		}
	}
}
