/// <summary>
/// Holds a font's glyph names by integer code and their widths by name. ResolveWidth turns a byte
/// code into an integer and tries the direct code-to-width lookup first. If that fails, it falls
/// back to FontLookup2.FindPath and takes the first listed name with a known width. A width of -1
/// means not found.
/// </summary>
internal class GlyphTable
{
   private System.Collections.Hashtable glyphsByCode = new System.Collections.Hashtable();
   private System.Collections.Hashtable widths = new System.Collections.Hashtable();
   public System.Collections.Hashtable kerningPairs = new System.Collections.Hashtable();
   // Methods

   public void Add(int width, int intval, string glyph)
   {
      // Negative codes that collide move down until free, so -1 already taken becomes -2;
      // duplicate non-negative codes or glyph names make Hashtable.Add throw.
      if (intval < 0)
      {
         while (this.glyphsByCode.Contains(intval))
         {
            intval = intval - 1;
         }
      }
      this.glyphsByCode.Add(intval, glyph);
      this.widths.Add(glyph, width);
   }

   public GlyphTable() : base()
   {
   }

   public float GetWidth(string a)
   {
      if (this.widths[a] == null)
      {
         return -1f;
      }
      return (float)(int)this.widths[a];
   }

   public float AverageWidth()
   {
      float sum = 0f;
      foreach (System.Collections.DictionaryEntry entry in this.widths)
      {
         sum = sum + (int)entry.Value;
      }
      // With no widths, this is 0f/0 and returns NaN.
      return sum / this.widths.Count;
   }

   public float ResolveWidth(byte[] a)
   {
      byte[] buffer = new byte[4];
      // The reverse and copy read the bytes as a big-endian number on a little-endian machine:
      // {0x01, 0x02} becomes 258. The second reverse restores the caller's array, and more than
      // four bytes makes Copy throw.
      System.Array.Reverse(a);
      System.Array.Copy(a, 0, buffer, 0, a.Length);
      System.Array.Reverse(a);
      int code = System.BitConverter.ToInt32(buffer, 0);
      if (this.glyphsByCode[code] != null && this.widths[(string)this.glyphsByCode[code]] != null)
      {
         return (float)(int)this.widths[(string)this.glyphsByCode[code]];
      }
      string glyphNames = FontLookup2.FindPath(a);
      if (glyphNames == null)
      {
         return -1f;
      }
      // Dropping the leading slash stops Split from producing an empty first name.
      glyphNames = glyphNames.Substring(1);
      string[] names = glyphNames.Split(new char[] { '/' });
      for (int i = 0; i < names.Length; i++)
      {
         string name = names[i];
         if (this.GetWidth("/" + name) != -1f)
         {
            return this.GetWidth("/" + name);
         }
      }
      return -1f;
   }
}
