/// <summary>
/// Builds a new dictionary holding ResourceCopier copies of the source's N, D, R and Off entries
/// that are dictionaries; every other entry is dropped.
/// </summary>
internal class AnnotationDictionaryFilter
{
   internal static PdfDictionary FilterAnnotationDictionary(PdfDictionary source)
   {
      PdfDictionary result = new PdfDictionary();
      string[] keys = new string[4] { "N", "D", "R", "Off" };
      foreach (string key in keys)
      {
         if (source[key] is PdfDictionary value)
         {
            result.Set(key, ResourceCopier.CopyResources(value));
         }
      }

      return result;
   }
}
