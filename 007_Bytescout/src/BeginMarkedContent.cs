/*
 * Represents the start of a marked-content sequence in a content stream. Serialize writes the tag
 * as a PDF name, a space and BMC, and Deserialize passes the struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct BeginMarkedContent : IStreamedObject
{
  public BeginMarkedContent(string tag)
  {
    this.tag = tag;
  }

  public ObjectKind Type {
    get { return ObjectKind.BeginMarkedContent; }
  }


  public string Tag {
    get { return this.tag; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.tag);
    // Byte 32 is the ASCII space that separates the operand from the operator.
    stream.WriteByte(32);
    stream.WriteByte((byte) 'B');
    stream.WriteByte((byte) 'M');
    stream.WriteByte((byte) 'C');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string tag;
}
