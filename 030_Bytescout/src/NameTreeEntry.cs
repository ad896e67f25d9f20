/// <summary>
/// Holds one named entry with its object key, name and dictionary; until assigned, the key is (-1,
/// 0).
/// </summary>
internal class NameTreeEntry {
	public ObjectKey Id = new ObjectKey(-1, 0);

	public string Name = "";

	public PdfDictionary Dictionary = null;
}
