/*
 * Represents the PDF sh operator, which paints the shading named by a resource. Serialize writes
 * the name, a space and sh.
 */
using System.IO;

internal struct ShadingOperator : IStreamedObject
{
  public ShadingOperator(string name)
  {
    this.name = name;
  }

  public ObjectKind Type {
    get { return ObjectKind.ShadingOperator; }
  }


  public string Name {
    get { return this.name; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.name);
    stream.WriteByte(32);
    stream.WriteByte((byte) 's');
    stream.WriteByte((byte) 'h');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string name;
}
