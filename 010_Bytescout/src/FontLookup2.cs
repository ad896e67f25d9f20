/// <summary>
/// Static tables that map glyph names to byte data and to byte codes, and map byte sequences to
/// slash-separated name lists. GetData adds a leading slash before its lookup and GetCode removes
/// one, so the two tables use different key forms. FindPath looks up byte arrays through
/// ByteKeyTable, which wraps each byte[] in ByteArrayKey on every add, test, remove and index.
/// </summary>
internal static class FontLookup2
{
   // Nested Types
   private class ByteKeyTable : System.Collections.Hashtable
   {
      // Methods
      public ByteKeyTable() : base()
      {
      }

      public override void Add(object key, object value)
      {
         // Every operation wraps the key the same way, so a stored key can be found again with a
         // new array holding the same bytes.
         base.Add(new ByteArrayKey((byte[])key), value);
      }
      public override bool Contains(object key)
      {
         return base.Contains(new ByteArrayKey((byte[])key));
      }
      public override void Remove(object key)
      {
         base.Remove(new ByteArrayKey((byte[])key));
      }

      [System.Runtime.CompilerServices.IndexerName("NameByKey")]
      public string this[byte[] b]
      {
         get
         {
            return (string)base[new ByteArrayKey(b)];
         }
         set
         {
            base[new ByteArrayKey(b)] = value;
         }
      }
   }
 
   // Fields
   private static System.Collections.Hashtable dataByName;
   public static System.Collections.Hashtable codes;
   private static FontLookup2.ByteKeyTable namesByBytes;
   // Methods
   public static byte[] GetData(string a)
   {
      if (PdfValueParser.StartsWith(a, '/') == false)
      {
         a = "/" + a;
      }
      return (byte[])FontLookup2.dataByName[a];
   }
   public static byte GetCode(string a)
   {
      if (PdfValueParser.StartsWith(a, '/'))
      {
         a = a.Substring(1);
      }
      // Unboxing a missing entry to int throws rather than returning a default code.
      return (byte)(int)FontLookup2.codes[a];
   }

   public static string FindPath(byte[] a)
   {
      // A single byte is widened to two with a leading zero, so {0x41} is looked up as {0x00,
      // 0x41}; a missing key yields null.
      if (a.Length == 1)
      {
         return FontLookup2.namesByBytes[new byte[] { byte.MinValue, a[0] }];
      }
      return FontLookup2.namesByBytes[a];
   }
} 
