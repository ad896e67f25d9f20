/*
 * Writes a color-setting command for a Bytescout.PDF.Color to a stream as ASCII text. Serialize
 * starts with the color's ToString text and a fixed looked-up suffix. It then appends a second
 * suffix, chosen by comparing the colorspace name with four looked-up names in order. Deserialize
 * passes the object to ContentWriter.Serialize.
 */
using System.IO;
using System.Text;

internal class ColorOperator : IStreamedObject
{
  public ColorOperator(Bytescout.PDF.Color color) { this.color = color; }


  public ObjectKind Type {
    get { return ObjectKind.Unknown; }
  }


  public Bytescout.PDF.Color ColorValue {
    get { return this.color; }
  }


  public void Serialize(MemoryStream stream) {
    string text = this.color.ToString() + StringLookup.agku("4yQPvODJrdIBnQ2tH57ghB5yaZwn5utChpye9gzXJPE=", 57675);
    string colorspaceName = this.color.Colorspace.Name;
    // The comparisons run in order and the first match wins; if none matches, nothing more is
    // appended and the text ends after the first suffix.
    if (colorspaceName == StringLookup.agku("", 57591)) {
      text += StringLookup.agku("TsrRNMk4gMk8TGumaGs=", 62489);
    }
    else if (colorspaceName == StringLookup.agku("", 63165)) {
      text += StringLookup.agku("cs8IhA0UuPc=", 58707);
    }
    else if (colorspaceName == StringLookup.agku("", 62166)) {
      text += StringLookup.agku("BxMia265MJU=", 59927);
    }
    else if (colorspaceName == StringLookup.agku("", 61073)) {
      text += StringLookup.agku("", 58304);
    }

    // Encoding.ASCII replaces each non-ASCII character with a question mark, so the written text
    // is pure ASCII.
    byte[] buffer = Encoding.ASCII.GetBytes(text);
    stream.Write(buffer, 0, buffer.Length);
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private Bytescout.PDF.Color color;
}
