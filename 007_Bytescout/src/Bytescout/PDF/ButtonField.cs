/*
 * Gives button-type form fields access to single bits of the inherited FieldFlags value. Each
 * internal flag property reads or writes one fixed bit position through GetFlag and SetFlag, which
 * read and rewrite the whole flag word.
 */
namespace Bytescout.PDF
{
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
  public abstract class ButtonField : Field
  {
    internal bool NoToggleToOff
    {
      get { return GetFlag(15); }
      set { SetFlag(15, value); }
    }

    internal bool Radio
    {
      get { return GetFlag(16); }
      set { SetFlag(16, value); }
    }

    internal bool PushButton2
    {
      get { return GetFlag(17); }
      set { SetFlag(17, value); }
    }

    internal bool RadiosInUnison
    {
      get { return GetFlag(26); }
      set { SetFlag(26, value); }
    }

    /// <summary>
    /// Writes one fixed name entry into a newly created field's dictionary; the loading constructor
    /// below leaves the existing dictionary as it is.
    /// </summary>
    internal ButtonField(float left, float top, float width, float height, string name, IDocumentAccessor document) : base(left, top, width, height, name, document) { dictionary.Set(StringLookup.Get("1883173D", 60591), new PdfName2(StringLookup.Get("3C2912233028", 61759))); }

    internal ButtonField(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document) { }

    /// <summary>
    /// Bit positions are 1-based, as in PDF field flags: bit 16 tests the mask 1 &lt;&lt; 15, which
    /// is 32768.
    /// </summary>
    private bool GetFlag(byte bit)
    {
      return ((FieldFlags >> (bit - 1)) & 1) != 0;
    }

    private void SetFlag(byte bit, bool enabled)
    {
      if (enabled)
      {
        FieldFlags = FieldFlags | (1u << (bit - 1));
      }
      else
      {
        // XOR with all ones gives a mask where only the target bit is clear, so the AND clears
        // that bit and keeps every other bit.
        FieldFlags = FieldFlags & (uint.MaxValue ^ (1u << (bit - 1)));
      }
    }
  }
}
