internal class GlyphTable
{
   private System.Collections.Hashtable glyphsByCode = new System.Collections.Hashtable();
   private System.Collections.Hashtable widths = new System.Collections.Hashtable();
   public System.Collections.Hashtable kerningPairs = new System.Collections.Hashtable();
   // Methods

   public void Add(int width, int intval, string glyph)
   {
      if (intval < 0)
      {
         // Negative codes are made unique by stepping down, so a second glyph added at -1 is
         // stored at -2. Non-negative duplicates still throw in Hashtable.Add.
         while (this.glyphsByCode.Contains(intval))
         {
            intval = intval - 1;
         }
      }
      this.glyphsByCode.Add(intval, glyph);
      // A glyph name added twice throws here, after its code is already in glyphsByCode.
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
      float num1 = 0f;
      foreach (System.Collections.DictionaryEntry entry in this.widths)
      {
         num1 = num1 + (int)entry.Value;
      }
      // An empty table gives 0/0, which is NaN for float.
      return num1 / this.widths.Count;
   }

   public float ResolveWidth(byte[] a)
   {
      byte[] buffer1 = new byte[4];
      System.Array.Reverse(a);
      // Right-aligns the big-endian code into a four-byte buffer for a little-endian read, so {
      // 0x01, 0x02 } becomes 0x0201 read as 513. More than four bytes throws; the second Reverse
      // restores the caller's array.
      System.Array.Copy(a, 0, buffer1, 0, a.Length);
      System.Array.Reverse(a);
      int num1 = System.BitConverter.ToInt32(buffer1, 0);
      if (this.glyphsByCode[num1] != null && this.widths[(string)this.glyphsByCode[num1]] != null)
      {
         return (float)(int)this.widths[(string)this.glyphsByCode[num1]];
      }
      string text1 = FontLookup2.FindPath(a);
      if (text1 == null)
      {
         return -1f;
      }
      // Drops the leading '/' so Split does not yield an empty first name; the first listed name
      // with a width wins.
      text1 = text1.Substring(1);
      string[] textArray1 = text1.Split(new char[] { '/' });
      for (int num2 = 0; num2 < textArray1.Length; num2++)
      {
         string text2 = textArray1[num2];
         if (this.GetWidth("/" + text2) != -1f)
         {
            return this.GetWidth("/" + text2);
         }
      }
      return -1f;
   }
}
