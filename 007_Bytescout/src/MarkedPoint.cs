/*
 * Represents a PDF marked-content point. Serialize writes the tag as a name, a space and MP, and
 * Deserialize passes the struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct MarkedPoint : IStreamedObject
{
  public MarkedPoint(string tag)
  {
    this.tag = tag;
  }

  public ObjectKind Type {
    get { return ObjectKind.MarkedPoint; }
  }


  public string Tag {
    get { return this.tag; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.tag);
    // The space keeps the tag operand apart from the MP operator.
    stream.WriteByte(32);
    stream.WriteByte((byte) 'M');
    stream.WriteByte((byte) 'P');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string tag;
}
