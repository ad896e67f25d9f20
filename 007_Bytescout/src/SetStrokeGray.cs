/*
 * Represents the PDF G operator, which sets a gray stroking color. Serialize writes the gray
 * value, a space and G.
 */
using System.IO;

internal struct SetStrokeGray : IStreamedObject
{
  public SetStrokeGray(float gray)
  {
    this.gray = gray;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetStrokeGray; }
  }


  public float Gray {
    get { return this.gray; }
  }


  public void Serialize(MemoryStream stream) {
    TextHelper.WriteDouble(this.gray, stream);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'G');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float gray;
}
