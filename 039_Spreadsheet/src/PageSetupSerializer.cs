/*
 * Maps the fitToPage flag between a worksheet's PageSetup and XML. Reading inspects the current
 * element's attributes; writing emits a sheetPr element carrying the flag.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class PageSetupSerializer
{
    public static void ReadPageSetup(XmlReader xmlReader, Worksheet worksheet)
    {
        // Only fitToPage is recognized; if it is absent, FitToPage keeps its earlier value.
        while (xmlReader.MoveToNextAttribute())
        {
            string name = xmlReader.Name;

            switch (name)
            {
                case "fitToPage":
                        worksheet.PageSetup.FitToPage = StyleConverter.ParseFlag(xmlReader.Value);
                        break;
            }
        }

        xmlReader.MoveToElement();
    }

    public static void WritePageSetup(XmlWriter xmlWriter, PageSetup pageSetup)
    {
        // When FitToPage is false, nothing at all is written.
        if (pageSetup.FitToPage)
        {
            xmlWriter.WriteStartElement("sheetPr");

            if (pageSetup.FitToPage)
            {
                xmlWriter.WriteAttributeString("fitToPage", "1");
            }

            xmlWriter.WriteEndElement();
        }
    }
}
