/*
 * Holds the four operands of the PDF k operator, which sets the non-stroking color in DeviceCMYK.
 * Serialize writes cyan, magenta, yellow and black in that order, then k. Deserialize passes the
 * struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct SetFillCmyk : IStreamedObject
{
  public SetFillCmyk(float cyan, float magenta, float yellow, float black)
  {
    this.cyan = cyan;
    this.magenta = magenta;
    this.yellow = yellow;
    this.black = black;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetFillCmyk; }
  }


  public float Cyan {
    get { return this.cyan; }
  }


  public float Magenta {
    get { return this.magenta; }
  }


  public float Yellow {
    get { return this.yellow; }
  }


  public float Black {
    get { return this.black; }
  }


  /// <summary>
  /// No range check is made here. For components 0, 1, 1 and 0, the output is the four WriteDouble
  /// texts, each followed by a space, then k.
  /// </summary>
  public void Serialize(MemoryStream stream) {
    TextHelper.WriteDouble(this.cyan, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.magenta, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.yellow, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.black, stream);
    stream.WriteByte(32);
    stream.WriteByte((byte) 'k');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float cyan;


  private float magenta;


  private float yellow;


  private float black;
}
