/*
 * Recovers literal text by XORing every character with a mask built from the key of the call and
 * one of 16 bytes read from an embedded manifest resource, whose name comes from GetResourceName.
 */
using System.IO;
using System.Reflection;

internal sealed class StringDecoder
{
   public StringDecoder()
      : base()
   {
   }

   public static string DecodeString(string text, int key)
   {
      if (StringDecoder.GetResourceName().Length == 0) return text; // no key table is shipped: the text stays as given
      return StringDecoder.ResourceTable.Instance.Decode(text, key);
   }

   /// <summary>
   /// Rebuilds the resource name by XORing each character of its literal with 102, from the last
   /// index down to zero.
   /// </summary>
   public static string GetResourceName()
   {
      char[] array = "".ToCharArray();
      int num = array.Length;
      while (true)
      {
         num--;
         if (num < 0)
         {
            break;
         }
         array[num] = (char)(array[num] ^ 102);
      }
      return new string(array);
   }

   private delegate string StringProvider();

   private sealed class ResourceTable
   {
      private static readonly StringDecoder.StringProvider nameProvider;
      public static readonly StringDecoder.ResourceTable Instance;
      private byte[] data;

      static ResourceTable()
      {
         // This must run before Instance is built, because the constructor calls nameProvider to
         // find the resource.
         StringDecoder.ResourceTable.nameProvider = new StringDecoder.StringProvider(StringDecoder.GetResourceName);
         StringDecoder.ResourceTable.Instance = new StringDecoder.ResourceTable();
      }

      private ResourceTable()
      {
         Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringDecoder.ResourceTable.nameProvider.Invoke());
         if (stream != null)
         {
            // Only 16 bytes are read, matching the 0 to 15 range of key & 15 in Decode.
            this.data = new byte[16];
            stream.Read(this.data, 0, this.data.Length);
         }
      }

      public string Decode(string value, int key)
      {
         char[] array = value.ToCharArray();
         int num = value.Length;
         while (true)
         {
            num--;
            if (num < 0)
            {
               break;
            }
            // XOR undoes itself, so the same step both encodes and decodes; for key 0x1234, key &
            // 15 is 4 and the mask is data[4] | 0x1234.
            array[num] = (char)(array[num] ^ (this.data[key & 15] | key));
         }
         return new string(array);
      }
   }
}
