/*
 * Represents the PDF g operator, which sets a gray non-stroking color. Serialize writes the gray
 * value, a space and g.
 */
using System.IO;

internal struct SetFillGray : IStreamedObject
{
  public SetFillGray(float gray)
  {
    this.gray = gray;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetFillGray; }
  }


  public float Gray {
    get { return this.gray; }
  }


  public void Serialize(MemoryStream stream) {
    TextHelper.WriteDouble(this.gray, stream);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'g');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float gray;
}
