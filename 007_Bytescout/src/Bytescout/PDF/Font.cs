using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
   /// <summary>
   /// Defines a particular format for text, including font face, size, and style attributes.
   /// </summary>
   [ClassInterface(ClassInterfaceType.AutoDual)]
   public class Font
   {
      private FontBackend backend;

      private float size;

      private bool bold;

      private bool italic;

      private bool underline;

      private bool strikeout;

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      private ProgressCallback sizeChanged;

      /// <summary>Occurs when the font size changes.</summary>
      internal event ProgressCallback SizeChanged
      {
         add
         {
            var current = sizeChanged;
            ProgressCallback previous;
            do
            {
               previous = current;
               var combined = (ProgressCallback)System.Delegate.Combine(previous, value);
               current = System.Threading.Interlocked.CompareExchange(ref sizeChanged, combined, previous);
            } while (current != previous);
         }
         remove
         {
            var current = sizeChanged;
            ProgressCallback previous;
            do
            {
               previous = current;
               var reduced = (ProgressCallback)System.Delegate.Remove(previous, value);
               current = System.Threading.Interlocked.CompareExchange(ref sizeChanged, reduced, previous);
            } while (current != previous);
         }
      }

      /// <summary>
      /// Gets the face name of this font.
      /// </summary>
      public string Name => backend.Name;

      /// <summary>
      /// Gets a value indicating whether this font is bold.
      /// </summary>
      public bool Bold
      {
         get => bold;

         internal set => bold = value;
      }

      /// <summary>
      /// Gets a value indicating whether this font is italic.
      /// </summary>
      public bool Italic
      {
         get => italic;

         internal set => italic = value;
      }

      /// <summary>
      /// Gets a value indicating whether this font is underlined.
      /// </summary>
      public bool Underline
      {
         get => underline;

         set => underline = value;
      }

      /// <summary>
      /// Gets a value indicating whether this font has a strikethrough style applied to it.
      /// </summary>
      public bool Strikeout
      {
         get => strikeout;

         set { strikeout = value; }
      }

      /// <summary>
      /// Gets the em-size of this font.
      /// </summary>
      public float Size
      {
         get => size;

         set
         {
            if (value < 0) throw new System.ArgumentOutOfRangeException();
            size = value;
            if (sizeChanged != null)
               sizeChanged(this);
         }
      }

      internal FontBackend Backend => backend;

      /// <summary>
      /// Initializes a new instance of the font class using the specified size and style.
      /// </summary>
      /// <param name="fontName">
      /// A string representation of the face name of this font.</param>
      /// <param name="emSize">The em-size of this font.</param>
      /// <param name="bold">Whether the font is bold.</param>
      /// <param name="italic">Whether the font is italic.</param>
      /// <param name="underline">Whether the font is underlined.</param>
      /// <param name="strikeout">Whether the font has a strikeout line.</param>
      public Font(string fontName, float emSize, bool bold, bool italic, bool underline, bool strikeout)
      {
         if (emSize < 0) throw new System.ArgumentOutOfRangeException(StringLookup.agku("", 63727));
         var found = FontFactory.FindFont(fontName);
         if (found is null)
            backend = FontFactory.CreateSystemFont(fontName, bold, italic);
         else backend = found;
         this.strikeout = strikeout;
         this.underline = underline;
         size = emSize;
         this.bold = bold;
         this.italic = italic;
      }

      public Font(string fontName, float emSize)
           : this(fontName, emSize, false, false, false, false)
      {
      }

      public Font(StandardFonts standardFont, float emSize, bool underline, bool strikeout)
      {
         if (emSize < 0) throw new System.ArgumentOutOfRangeException(StringLookup.agku("", 59331));
         backend = FontFactory.CreateStandardFont(standardFont, underline, strikeout);
         size = emSize;
         bold = backend.IsBold;
         italic = backend.IsItalic;
         this.underline = underline;
         this.strikeout = strikeout;
      }

      public Font(StandardFonts standardFont, float emSize)
           : this(standardFont, emSize, false, false)
      {
      }

      internal Font(FontBackend fontBackend) => backend = fontBackend;

      public float GetTextHeight() => backend.GetTextHeight(size);

      public float GetTextWidth(string text)
      {
         if (System.String.IsNullOrEmpty(text)) return 0;
         return backend.MeasureWidth(text, size);
      }

      public static Font FromFile(string fileName, float emSize, bool underline, bool strikeout)
      {
         if (emSize < 0) throw new System.ArgumentOutOfRangeException(StringLookup.agku("", 61532));
         var loaded = FontFactory.LoadFromFile(fileName);
         return new Font(loaded)
                    {
                       strikeout = strikeout,
                       underline = underline,
                       Size = emSize
                    };
      }

      public static Font FromFile(string fileName, float emSize) => FromFile(fileName, emSize, false, false);

      public static Font FromStream(System.IO.Stream stream, float emSize, bool underline, bool strikeout)
      {
         if (emSize < 0) throw new System.ArgumentOutOfRangeException(StringLookup.agku("", 63470));
         var loaded = FontFactory.LoadFromStream(stream);
         return new Font(loaded)
                    {
                       strikeout = strikeout,
                       underline = underline,
                       Size = emSize
                    };
      }

      public static Font FromStream(System.IO.Stream stream, float emSize) => FromStream(stream, emSize, false, false);

      internal void WriteObject(System.IO.MemoryStream stream, AcroFormState state)
      {
         var name = state.AddResource(ScaleLevel.Font, backend.GetDictionary());
         IStreamedObject segment = new LabelWeightSegment(name, Size);
         segment.Deserialize(stream);
      }

      internal object ShallowCopy() => MemberwiseClone();

      internal float GetCharWidth(char character) => backend.GetCharWidth(character, size);
   }
}
