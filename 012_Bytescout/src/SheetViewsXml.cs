/*
 * Reads and writes the sheetViews container. Each sheetView child is read onto the owner's single
 * ViewOptions, so with several children the last one wins, because each read resets the options
 * first. Writing always emits exactly one sheetView.
 */
using System.Xml;
using Bytescout.Spreadsheet;

//
// container for worksheet sheet view
//
// <sheetViews> 
//  <sheetView />
// </sheetViews>
// 
internal partial class SheetViewsXml
{
    public static void ReadSheetViews(XmlReader oReader, Worksheet oOwner)
    {
        if (oReader.IsEmptyElement)
        {
            return;
        }

        int iInitialDepth = oReader.Depth;
        // The do-while starts on the container element, which does not match, and then reads
        // descendants until the depth falls back to the container's level.
        do
        {
            if ((oReader.IsStartElement()) && (oReader.LocalName == XmlSheetViewElementValue))
            {
                SheetViewXml2.ReadSheetView(oReader, oOwner.ViewOptions);
            }
        } while ((oReader.Read()) && (oReader.Depth > iInitialDepth));
    }

    public static void WriteSheetViews(XmlWriter oWriter, Worksheet oSource)
    {
        oWriter.WriteStartElement(XmlSheetViewsElementValue);
        {
            SheetViewXml2.WriteSheetView(oWriter, oSource);
        }
        oWriter.WriteEndElement();
    }
}
