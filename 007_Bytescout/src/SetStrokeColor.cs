/*
 * Holds the operands of the PDF SC operator, which sets the stroking color in the current
 * colorspace. Serialize writes each component, then SC.
 */
using System.IO;

internal struct SetStrokeColor : IStreamedObject
{
  public SetStrokeColor(float[] components)
  {
    this.components = components;
  }

  public ObjectKind Type {
    get { return ObjectKind.SetStrokeColor; }
  }


  public float[] Components {
    get { return this.components; }
  }


  public void Serialize(MemoryStream stream) {
    // Each component is followed by a space. An empty array writes only SC; a null array, as in a
    // default instance, throws at Length.
    for (int i = 0; i < this.components.Length; i++)
    {
      TextHelper.WriteDouble(this.components[i], stream);
      stream.WriteByte(32);
    }

    stream.WriteByte((byte) 'S');
    stream.WriteByte((byte) 'C');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float[] components;
}
