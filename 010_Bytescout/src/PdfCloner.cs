/// <summary>
/// Returns a new PdfDictionary holding copies of seven named entries, taken only when they are
/// dictionaries, and of one entry taken only when it is an array; other keys and types are left
/// out.
/// </summary>
class PdfCloner {
	internal static PdfDictionary CloneDictionary(PdfDictionary original) {
		var result=new PdfDictionary();
		string[] keys= { StringDecryptor.DecryptString("", 61877),StringDecryptor.DecryptString("", 61327),StringDecryptor.DecryptString("", 58311),StringDecryptor.DecryptString("", 57499),StringDecryptor.DecryptString("", 60517),StringDecryptor.DecryptString("", 63269),StringDecryptor.DecryptString("", 61979) };
		for (int i = 0; i < keys.Length; i++) {
			var entry = original[keys[i]] as PdfDictionary;
			if (entry != null) result.Set(keys[i], entry.Copy());
		}
	  var procSet= original[StringDecryptor.DecryptString("", 58550)] as PdfArray;
		if (procSet != null) {
			result.Set(StringDecryptor.DecryptString("", 58550), procSet.Copy());
		}

		return result;
	}
}
