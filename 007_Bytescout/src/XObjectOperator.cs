/*
 * Represents the PDF Do operator, which paints the XObject named by a resource. Serialize writes
 * the name, a space and Do, and Deserialize passes the struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct XObjectOperator : IStreamedObject
{
  public XObjectOperator(string name)
  {
    this.name = name;
  }

  public ObjectKind Type {
    get { return ObjectKind.XObjectOperator; }
  }


  public string Name {
    get { return this.name; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.name);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'D');
    stream.WriteByte((byte) 'o');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string name;
}
