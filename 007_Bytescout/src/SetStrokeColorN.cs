/*
 * Holds the operands of the PDF SCN operator: stroking color components and an optional pattern
 * name. Serialize writes the components, then the name if set, then SCN.
 */
using System.IO;

internal struct SetStrokeColorN : IStreamedObject
{
  public SetStrokeColorN(float[] components)
  {
    this.components = components;
    // With no name given, the empty string is stored so that Serialize omits the name.
    this.name = "";
  }


  public ObjectKind Type {
    get { return ObjectKind.SetStrokeColorN; }
  }


  public SetStrokeColorN(float[] components, string name)
  {
    this.components = components;
    this.name = name;
  }


  public float[] Components {
    get { return this.components; }
  }


  public string Name {
    get { return this.name; }
  }


  public void Serialize(MemoryStream stream) {
    // A null components array, as in a default instance, throws at Length.
    for (int i = 0; i < this.components.Length; i++)
    {
      TextHelper.WriteDouble(this.components[i], stream);
      stream.WriteByte(32);
    }

    // The name is written only when it differs from the empty string. A null name also passes this
    // test and reaches WriteName.
    if (this.name != "") {
      PdfName2.WriteName(stream, this.name);
      stream.WriteByte(32);
    }

    stream.WriteByte((byte) 'S');
    stream.WriteByte((byte) 'C');
    stream.WriteByte((byte) 'N');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float[] components;


  private string name;
}
