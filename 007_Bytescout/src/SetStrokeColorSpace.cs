/*
 * Represents the PDF CS operator, which selects the stroking colorspace by name. Serialize writes
 * the name, a space and CS.
 */
using System.IO;

internal struct SetStrokeColorSpace : IStreamedObject
{
  public SetStrokeColorSpace(string name)
  {
    this.name = name;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetStrokeColorSpace; }
  }


  public string Name {
    get { return this.name; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.name);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'C');
    stream.WriteByte((byte) 'S');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string name;
}
