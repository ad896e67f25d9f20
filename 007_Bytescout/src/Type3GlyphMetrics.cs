/*
 * Holds the six operands of the PDF d1 operator, which in a Type 3 glyph procedure sets the
 * glyph's advance width and bounding box. Serialize writes them as WriteDouble texts, each
 * followed by a space, and ends with d1. Deserialize passes the struct to ContentWriter.Serialize.
 */
using System.IO;

internal struct Type3GlyphMetrics : IStreamedObject
{
  public Type3GlyphMetrics(float widthX, float widthY, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY)
  {
    this.widthX = widthX;
    this.widthY = widthY;
    this.lowerLeftX = lowerLeftX;
    this.lowerLeftY = lowerLeftY;
    this.upperRightX = upperRightX;
    this.upperRightY = upperRightY;
  }

  public ObjectKind Type {
    get { return ObjectKind.Type3GlyphMetrics; }
  }


  public float WidthX {
    get { return this.widthX; }
  }


  public float WidthY {
    get { return this.widthY; }
  }


  public float LowerLeftX {
    get { return this.lowerLeftX; }
  }


  public float LowerLeftY {
    get { return this.lowerLeftY; }
  }


  public float UpperRightX {
    get { return this.upperRightX; }
  }


  public float UpperRightY {
    get { return this.upperRightY; }
  }


  /// <summary>
  /// The operator reads its operands by position, so the order must stay widthX, widthY,
  /// lowerLeftX, lowerLeftY, upperRightX, upperRightY. For a width of 500, 0 and a box from 0, -10
  /// to 450, 700, the texts of 500 0 0 -10 450 700 come before d1.
  /// </summary>
  public void Serialize(MemoryStream stream) {
    TextHelper.WriteDouble(this.widthX, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.widthY, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.lowerLeftX, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.lowerLeftY, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.upperRightX, stream);
    stream.WriteByte(32);
    TextHelper.WriteDouble(this.upperRightY, stream);
    stream.WriteByte(32);
    // The two bytes are the letter d and the digit 1, not the number one.
    stream.WriteByte((byte) 'd');
    stream.WriteByte((byte) '1');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float widthX;


  private float widthY;


  private float lowerLeftX;


  private float lowerLeftY;


  private float upperRightX;


  private float upperRightY;
}
