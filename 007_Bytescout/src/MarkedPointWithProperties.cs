/*
 * Represents a marked-content point with a property list, written in PDF content-stream form.
 * Serialize writes the tag name, the properties node and DP, separated by spaces. Deserialize
 * passes the struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct MarkedPointWithProperties : IStreamedObject
{
  public MarkedPointWithProperties(string tag, IChainNode properties)
  {
    this.tag = tag;
    this.properties = properties;
  }

  public ObjectKind Type {
    get { return ObjectKind.MarkedPointWithProperties; }
  }


  public string Tag {
    get { return this.tag; }
  }


  public void Serialize(MemoryStream stream) {
    PdfName2.WriteName(stream, this.tag);
    stream.WriteByte(32);
    // The properties node writes its own text through a WriteContext over the same stream, so it
    // lands between the tag and DP.
    this.properties.Subscribe(new WriteContext(stream));
    stream.WriteByte(32);
    stream.WriteByte((byte) 'D');
    stream.WriteByte((byte) 'P');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private string tag;


  private IChainNode properties;
}
