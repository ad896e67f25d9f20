/*
 * Writes a colorspace-related command for a Bytescout.PDF.Color to a stream as ASCII text.
 * Serialize starts with the color's ToString text and a fixed looked-up suffix. It then appends a
 * second suffix, chosen by comparing the colorspace name with four looked-up names. Deserialize
 * passes the object to ContentWriter.Serialize.
 */
using System.IO;
using System.Text;

internal class ColorSpaceOperator : IStreamedObject
{
  public ColorSpaceOperator(Bytescout.PDF.Color color) { this.color = color; }


  public ObjectKind Type {
    get { return ObjectKind.Unknown; }
  }


  public Bytescout.PDF.Color ColorValue {
    get { return this.color; }
  }


  public void Serialize(MemoryStream stream) {
    string text = this.color.ToString() + StringLookup.agku("IOujhOHHVaajpDbJa1M=", 58881);
    string colorspaceName = this.color.Colorspace.Name;
    // The first matching name decides the suffix; with no match the text is written without a
    // second suffix.
    if (colorspaceName == StringLookup.agku("", 59727)) {
      text += StringLookup.agku("DNKp/InslRA=", 58336);
    }
    else if (colorspaceName == StringLookup.agku("", 59819)) {
      text += StringLookup.agku("J6xrySEJwgQ=", 62173);
    }
    else if (colorspaceName == StringLookup.agku("", 60236)) {
      text += StringLookup.agku("6Zu1Qcdua+M=", 59561);
    }
    else if (colorspaceName == StringLookup.agku("", 57869)) {
      text += StringLookup.agku("", 62486);
    }

    // Any non-ASCII character becomes a question mark under Encoding.ASCII.
    byte[] buffer = Encoding.ASCII.GetBytes(text);
    stream.Write(buffer, 0, buffer.Length);
  }


  public void Deserialize(MemoryStream stream) {
    ContentWriter.Serialize(stream, this);
  }


  private Bytescout.PDF.Color color;
}
