/*
 * Holds the operands of the PDF scn operator: color components and an optional pattern name.
 * Serialize writes the components, then the name if one is set, then scn.
 */
using System.IO;

internal struct SetFillColorN : IStreamedObject
{
  public SetFillColorN(float[] components)
  {
    this.components = components;
    // The one-argument constructor stores an empty name, so Serialize leaves the name out.
    this.name = "";
  }


  public ObjectKind Type {
    get { return ObjectKind.SetFillColorN; }
  }


  public SetFillColorN(float[] components, string name)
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
    // The components must be non-null; a default instance holds null here and would throw at
    // Length.
    for (int i = 0; i < this.components.Length; i++)
    {
      TextHelper.WriteDouble(this.components[i], stream);
      stream.WriteByte(32);
    }

    // Only a name other than the empty string is written, after all components. A null name also
    // passes this test and reaches WriteName.
    if (this.name != "") {
      PdfName2.WriteName(stream, this.name);
      stream.WriteByte(32);
    }

    stream.WriteByte((byte) 's');
    stream.WriteByte((byte) 'c');
    stream.WriteByte((byte) 'n');
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private float[] components;


  private string name;
}
