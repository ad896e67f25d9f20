/// <summary>
/// Holds one parsed object: its file offset, number, generation, dictionary, raw data and an
/// optional name. The int constructor leaves the generation at zero, while the ObjectKey
/// constructor takes both parts. Dictionary, Data and Name can be replaced after construction.
/// </summary>
internal class PdfObject {
	private long offset;

	private int number;

	private int generation;

	private PdfDictionary dictionary;

	private byte[] data;

	private string name;

	public string Name {
		get => name;
		set => name = value;
	}

	public PdfObject(long offset, int number, PdfDictionary dictionary, byte[] data) {
		this.offset = offset;
		this.data = data;
		this.dictionary = dictionary;
		this.number = number;
	}

	public PdfObject(long offset, ObjectKey key, PdfDictionary dictionary, byte[] data) {
		this.offset = offset;
		this.data = data;
		this.dictionary = dictionary;
		number = key.Number;
		generation = key.Generation;
	}

	public long Offset => offset;

	public int Number => number;

	public PdfDictionary Dictionary {
		get => dictionary;
		set => dictionary = value;
	}

	public byte[] Data {
		get => data;
		set => data = value;
	}
}
