/*
 * Handles the element that holds page setup properties. Reading walks its subtree and passes each
 * pageSetUpPr element to PageSetupSerializer. Writing delegates to PageSetupSerializer only when
 * FitToPage is set.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class PrintSetupSerializer
{
    public static void ReadPrintSetup(XmlReader xmlReader, Worksheet worksheet)
    {
        if (xmlReader.IsEmptyElement == false)
        {
            int startDepth = xmlReader.Depth;
            // Stops at the first node back at the starting depth; an empty element has no subtree
            // and is skipped.
            while (xmlReader.Read() && xmlReader.Depth > startDepth)
            {
                if (xmlReader.IsStartElement())
                {
                    if (xmlReader.LocalName == "pageSetUpPr")
                        PageSetupSerializer.ReadPageSetup(xmlReader, worksheet);
                }
            }
        }
    }

    public static void WritePrintSetup(XmlWriter xmlWriter, PageSetup pageSetup)
    {
        if (pageSetup.FitToPage == true)
        {
            xmlWriter.WriteStartElement("sheetPr");
            
            {
                PageSetupSerializer.WritePageSetup(xmlWriter, pageSetup);
            }

            xmlWriter.WriteEndElement();
        }
    }
}
