/*
 * Holds the three operands of the PDF rg operator, which sets an RGB non-stroking color. Serialize
 * writes red, green and blue in that order, each followed by a space, then rg.
 */
using System.IO;

internal struct SetFillRgb : IStreamedObject
{
  public SetFillRgb(float red, float green, float blue)
  {
    this.red = red;
    this.green = green;
    this.blue = blue;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetFillRgb; }
  }


  public float Red {
    get { return this.red; }
  }


  public float Green {
    get { return this.green; }
  }


  public float Blue {
    get { return this.blue; }
  }


  /// <summary>
  /// No range check is made. For 1, 0 and 0.5, the output is those three WriteDouble texts, each
  /// followed by a space, then rg.
  /// </summary>
  public void Serialize(MemoryStream stream) {
    TextHelper.WriteDouble(this.red, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.green, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.blue, stream);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'r');
    stream.WriteByte((byte) 'g');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float red;


  private float green;


  private float blue;
}
