class PdfSubsetCloner {
	internal static PdfDictionary CloneSubset(PdfDictionary original) {
		var result=new PdfDictionary();
		string[] keys=new string[]
		{
			StringDecryptor.DecryptString("", 63197), StringDecryptor.DecryptString("", 61909),StringDecryptor.DecryptString("", 57863), StringDecryptor.DecryptString("", 59305),
			StringDecryptor.DecryptString("", 57797),StringDecryptor.DecryptString("", 60957),StringDecryptor.DecryptString("", 59506),StringDecryptor.DecryptString("", 61183)
		};
		for (int i = 0; i < keys.Length; i++) {
			var entry = original[keys[i]];
			if (entry != null) result.Set(keys[i], entry.Copy());
		}
		return result;
	}
}
