/*
 * Writes an inline image in PDF content-stream form. It writes BI, then each dictionary entry as a
 * name and value on its own line, then ID, the raw image bytes and EI. Deserialize passes the
 * object to ContentWriter.Serialize.
 */
using System.IO;

internal class InlineImage : IStreamedObject
{
  public InlineImage(PdfDictionary2 dictionary, MemoryStream data)
  {
    this.dictionary = dictionary;
    this.data = data;
  }


  public ObjectKind Type {
    get { return ObjectKind.InlineImage; }
  }


  public void Serialize(MemoryStream stream) {
    stream.WriteByte((byte) 'B');
    stream.WriteByte((byte) 'I');
    // Byte 13 is a carriage return; it separates BI, each entry, the data and EI.
    stream.WriteByte(13);
    var keys = this.dictionary.GetKeys();
    for (int i = 0; i < keys.Length; i++)
    {
      stream.WriteByte((byte) '/');
      for (int j = 0; j < keys[i].Length; j++) stream.WriteByte((byte) keys[i][j]);
      stream.WriteByte(32);
      var value = this.dictionary[keys[i]];
      // Each value writes its own text through a WriteContext over the same stream, right after
      // the key.
      value.Subscribe(new WriteContext(stream));
      stream.WriteByte(13);
    }

    // Bytes 73, 68 and 32 spell "ID ", and 69, 73 below spell "EI".
    stream.WriteByte(73);
    stream.WriteByte(68);
    stream.WriteByte(32);
    // MemoryStream.WriteTo copies the whole buffer of data, whatever its current Position.
    data.WriteTo(stream);
    stream.WriteByte(13);
    stream.WriteByte(69);
    stream.WriteByte(73);
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private PdfDictionary2 dictionary;


  private MemoryStream data;
}
