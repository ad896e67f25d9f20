/*
 * Abstract base for font implementations, each tied to one PDF dictionary that GetDictionary hands
 * out for writing as a resource. Subclasses supply the name, style, bounding box, metrics, glyph
 * checks and text encoding. FromDictionary turns a parsed dictionary into a TrueTypeFont or a
 * SimpleFont.
 */
using Bytescout.PDF;
using System.Drawing;

internal abstract class FontBackend
{
   private readonly PdfDictionary2 dictionary;

   internal abstract string Name { get; }

   internal abstract bool IsBold { get; }

   internal abstract bool IsItalic { get; }

   internal abstract Rectangle BoundingBox { get; }

   /// <summary>
   /// The parameterless form starts from an empty dictionary, while the other keeps the one passed
   /// in.
   /// </summary>
   internal FontBackend() => dictionary = new PdfDictionary2();

   internal FontBackend(PdfDictionary2 source) => dictionary = source;

   internal static FontBackend FromDictionary(PdfDictionary2 source)
   {
      // If the dictionary's Tag already holds a backend, that object is returned instead of a new
      // wrapper.
      if (source.Tag is FontBackend)
         return source.Tag as FontBackend;

      // A missing subtype entry, or one that is not a name, counts as no match, so such
      // dictionaries become SimpleFont.
      var subtype = source[StringLookup.agku("", 62826)] as PdfName2;
      bool isTrueType;
      if (subtype != null)
      {
         var value = subtype.GetValue();
         isTrueType = value == StringLookup.agku("", 58803);
      }
      else
         isTrueType = false;
      if (isTrueType)
         return new TrueTypeFont(source);
      else
         return new SimpleFont(source);
   }

   internal abstract float GetTextHeight(float size);

   internal abstract float MeasureWidth(string text, float size);

   internal abstract float MeasureWidth(PdfString text, float size);

   internal abstract float GetCharWidth(char character, float size);

   internal PdfDictionary2 GetDictionary()
   {
      return dictionary;
   }

   internal abstract bool HasGlyph(char character);

   internal abstract void Release();

   internal abstract void RegisterText(string text);

   internal abstract PdfString CreateGlyphString(string text);

   internal abstract string ToPlainText(PdfString text);
}
