/*
 * Represents the PDF cs operator, which selects the non-stroking colorspace by name. Serialize
 * writes the name, a space and cs.
 */
using System.IO;

internal struct SetFillColorSpace : IStreamedObject
{
  public SetFillColorSpace(string name)
  {
    this.name = name;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetFillColorSpace; }
  }


  public string Name {
    get { return this.name; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.name);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'c');
    stream.WriteByte((byte) 's');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string name;
}
