/// <summary>
/// Holds a line's start and end ending styles as a PDF array of names, with index 0 for the start
/// and index 1 for the end. When atya is not 2, each setter first rebuilds the array as two None
/// names, then replaces only the element it owns. Enum values become names through their ToString
/// text, so None is written as the name None.
/// </summary>
internal class LineEndings {
	private readonly PdfArray entries;
	public Bytescout.PDF.LineEndingStyle StartLineEnding {
		get {
			return PdfEnumMapper.NameToLineEndingStyle(entries[0] as PdfName);
		}
		set {
			if (entries.atya != 2) {
				ResetEntries();
			}
			entries.amtk(0);
			entries.amtl(0, PdfEnumMapper.LineEndingStyleToName(value));
		}
	}
	public Bytescout.PDF.LineEndingStyle EndLineEnding {
		get {
			return PdfEnumMapper.NameToLineEndingStyle(entries[1] as PdfName);
		}
		set {
			if (entries.atya != 2) {
				ResetEntries();
			}
			entries.amtk(1);
			entries.Add(PdfEnumMapper.LineEndingStyleToName(value));
		}
	}
	internal PdfArray Entries {
		get {
			return entries;
		}
	}
	public LineEndings() {
		entries = new PdfArray();
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
	}
	public LineEndings(Bytescout.PDF.LineEndingStyle start, Bytescout.PDF.LineEndingStyle end) {
		entries = new PdfArray();
		entries.Add(new PdfName(start.ToString()));
		entries.Add(new PdfName(end.ToString()));
	}
	/// <summary>
	/// Keeps the given array itself rather than a copy, so the setters edit that same array.
	/// </summary>
	internal LineEndings(PdfArray array) => entries = array;
	private void ResetEntries() {
		entries.amtm();
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
	}
}
