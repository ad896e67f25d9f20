/*
 * Reads a container element, passing each matching child to SheetViewSerializer2.ReadSheetView on
 * the worksheet's ViewOptions, and writes the container around a single view.
 */
using System.Xml;
using Bytescout.Spreadsheet;

internal class SheetViewsSerializer
{
  public static void ReadSheetViews(XmlReader a, Worksheet b)
  {
    if (a.IsEmptyElement)
      return;
    int depth = a.Depth;
    while (a.Read() && a.Depth > depth)
    {
      // Every matching child resets and overwrites the same ViewOptions, so the last one wins.
      if (a.IsStartElement() && a.LocalName == StringTable3.GetString("", 61898))
        SheetViewSerializer2.ReadSheetView(a, b.ViewOptions);
    }
  }

  public static void WriteSheetViews(XmlWriter a, Worksheet b)
  {
    XmlWriter xmlWriter = a;
    string localname = StringTable3.GetString("", 59439);
    xmlWriter.WriteStartElement(localname);
    SheetViewSerializer2.WriteSheetView(a, b);
    a.WriteEndElement();
  }
}
