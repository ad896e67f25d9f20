/// <summary>
/// Exposes flag and enum entries of a wrapped PdfDictionary as typed properties, reading and
/// writing the dictionary directly with no cached state. Each bool getter treats a missing or
/// non-boolean entry as false, and each setter stores a new PdfBoolean. Border and Color convert
/// between names and enum values through PdfEnumMapper. The dictionary passed to the internal
/// constructor is kept by reference, so GetDictionary returns the very object the setters change.
/// </summary>
class AnnotationSettings {
	private readonly PdfDictionary dictionary;

	public bool Hidden {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 57693)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 60922), new PdfBoolean(value));
		}
	}

	public bool Print {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 59131)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 62591), new PdfBoolean(value));
		}
	}

	public bool NoView {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 63005)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 62164), new PdfBoolean(value));
		}
	}

	public bool ReadOnly {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 58599)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 59161), new PdfBoolean(value));
		}
	}

	public bool Locked {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 57507)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 57349), new PdfBoolean(value));
		}
	}

	public bool Modified {
		get {
			var flag = (dictionary[StringDecryptor.DecryptString("", 59365)] as PdfBoolean);
			if (flag == null) return false;
			return flag.GetValue();
		}
		set {
			dictionary.Set(StringDecryptor.DecryptString("", 61671), new PdfBoolean(value));
		}
	}

	public PaddingMode Border {
		// A missing or non-name entry reaches NameToToggleState as null, and that method decides
		// the value returned.
		get => PdfEnumMapper.NameToToggleState(dictionary[StringDecryptor.DecryptString("", 58873)] as PdfName);
		set =>
			dictionary.Set(StringDecryptor.DecryptString("", 60607), PdfEnumMapper.ToggleStateToName(value));
	}

	public Toggle Color {
		get => PdfEnumMapper.NameToToggleFlag(dictionary[StringDecryptor.DecryptString("", 63187)] as PdfName);
		set =>
			dictionary.Set(StringDecryptor.DecryptString("", 60102), PdfEnumMapper.ToggleFlagToName(value));
	}

	internal AnnotationSettings() => dictionary = new PdfDictionary();
	internal AnnotationSettings(PdfDictionary source) => dictionary = source;
	internal PdfDictionary GetDictionary() {
		return dictionary;
	}
}
