/// <summary>
/// Returns a new PdfDictionary2 holding Clone results of eight named entries; unlike PdfCloner it
/// takes any non-null entry regardless of type.
/// </summary>
class PdfSubsetCloner {
	internal static PdfDictionary2 CloneSubset(PdfDictionary2 original) {
		var result=new PdfDictionary2();
		string[] keys=new string[]
		{
			StringLookup.Get("", 63197), StringLookup.Get("", 61909),StringLookup.Get("", 57863), StringLookup.Get("", 59305),
			StringLookup.Get("", 57797),StringLookup.Get("", 60957),StringLookup.Get("", 59506),StringLookup.Get("", 61183)
		};
		for (int i = 0; i < keys.Length; i++) {
			var entry = original[keys[i]];
			if (entry != null) result.Set(keys[i], entry.Clone());
		}
		return result;
	}
}
