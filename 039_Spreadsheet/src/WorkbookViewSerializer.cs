/*
 * Reads and writes workbook view settings. ReadWorkbookView scans the nodes under the current
 * element. For each one whose local name matches a key, it sets AutoFilterDateGrouping to true and
 * then copies each recognized attribute into the given WorkbookView. WriteWorkbookView writes an
 * outer element holding one view element. It always writes the grouping flag, the position, the
 * size and workbook.atlb, and writes the other settings only when they differ from fixed default
 * values.
 */
using System;
using System.Xml;
using System.Globalization;

internal class WorkbookViewSerializer
{
    /// <summary>
    /// An empty element has no children, so the view is left unchanged.
    /// </summary>
    public static void ReadWorkbookView(XmlReader xmlReader, Bytescout.Spreadsheet.WorkbookView workbookView)
    {
        if (!xmlReader.IsEmptyElement)
        {
            int depth = xmlReader.Depth;
            // The loop stops at the first node back at the starting depth, which is the element's
            // end tag, so nodes after it are not consumed. A matching element nested at any depth
            // below is processed.
            while (xmlReader.Read() && xmlReader.Depth > depth)
            {
                if (xmlReader.LocalName == StringTable3.GetString("", 61745))
                {
                    // Set before the attributes are read, so the value stays true when the
                    // attribute is absent and only an explicit attribute can clear it.
                    workbookView.AutoFilterDateGrouping = true;
                    while (xmlReader.MoveToNextAttribute())
                    {
                        // LocalName is compared, so a namespace prefix on the attribute does not
                        // affect matching.
                        string attributeName = xmlReader.LocalName;
                        if (attributeName == StringTable3.GetString("", 58853))
                        {
                            // There is no catch in this method, so a negative, non-numeric or
                            // over-65535 value throws straight to the caller.
                            workbookView.ActiveTab = UInt16.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 63735))
                        {
                            workbookView.AutoFilterDateGrouping = StyleConverter.ParseFlag(xmlReader.Value);
                        }
                        else if (attributeName == StringTable3.GetString("", 63228))
                        {
                            workbookView.FirstVisibleTab = UInt16.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 62449))
                        {
                            workbookView.atit = StyleConverter.ParseFlag(xmlReader.Value);
                        }
                        else if (attributeName == StringTable3.GetString("", 61444))
                        {
                            workbookView.ShowHorizontalScroll = StyleConverter.ParseFlag(xmlReader.Value);
                        }
                        else if (attributeName == StringTable3.GetString("", 60776))
                        {
                            workbookView.ShowSheetTabs = StyleConverter.ParseFlag(xmlReader.Value);
                        }
                        else if (attributeName == StringTable3.GetString("", 61317))
                        {
                            workbookView.ShowVerticalScroll = StyleConverter.ParseFlag(xmlReader.Value);
                        }
                        else if (attributeName == StringTable3.GetString("", 59912))
                        {
                            workbookView.TabRatio = UInt16.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 62274))
                        {
                            // Any value other than the two recognized strings, including an empty
                            // one, maps to visible.
                            string visibility = xmlReader.Value;
                            if (visibility == StringTable3.GetString("", 61646))
                            {
                                workbookView.atis = Bytescout.Spreadsheet.Constants.VisibilityTypes.hidden;
                            }
                            else if (visibility == StringTable3.GetString("", 61692))
                            {
                                workbookView.atis = Bytescout.Spreadsheet.Constants.VisibilityTypes.veryHidden;
                            }
                            else
                            {
                                workbookView.atis = Bytescout.Spreadsheet.Constants.VisibilityTypes.visible;
                            }
                        }
                        else if (attributeName == StringTable3.GetString("", 61228))
                        {
                            // Height and Width are parsed unsigned, while Left and Top below are
                            // signed and may be negative.
                            workbookView.Height = UInt32.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 63266))
                        {
                            workbookView.Width = UInt32.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 61778))
                        {
                            workbookView.Left = Int32.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        else if (attributeName == StringTable3.GetString("", 62578))
                        {
                            workbookView.Top = Int32.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                    }
                    // Returns to the element so that the next Read moves on to its children or
                    // siblings instead of staying among the attributes.
                    xmlReader.MoveToElement();
                }
            }
        }
    }

    /// <summary>
    /// Opens two nested elements and closes both at the end, so the writer is left at the level
    /// where it started.
    /// </summary>
    public static void WriteWorkbookView(XmlWriter xmlWriter, Bytescout.Spreadsheet.Workbook workbook)
    {
        xmlWriter.WriteStartElement(StringTable3.GetString("", 58108));
        xmlWriter.WriteStartElement(StringTable3.GetString("", 62172));
        // The only flag written in every case, with one of two strings depending on its value.
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 57927), workbook.WorkbookView.AutoFilterDateGrouping ? StringTable3.GetString("", 58803) : StringTable3.GetString("", 62065));
        // The scroll and tab settings are written only when false, so true values produce no
        // attribute.
        if (!workbook.WorkbookView.ShowHorizontalScroll) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61232), StringTable3.GetString("", 62065));
        if (!workbook.WorkbookView.ShowVerticalScroll) xmlWriter.WriteAttributeString(StringTable3.GetString("", 60807), StringTable3.GetString("", 62065));
        if (!workbook.WorkbookView.ShowSheetTabs) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61339), StringTable3.GetString("", 62065));
        if (workbook.WorkbookView.atit) xmlWriter.WriteAttributeString(StringTable3.GetString("", 57509), StringTable3.GetString("", 58803));
        // Enum ToString writes the member name, either hidden or veryHidden, and visible is
        // omitted.
        if (workbook.WorkbookView.atis != Bytescout.Spreadsheet.Constants.VisibilityTypes.visible) xmlWriter.WriteAttributeString(StringTable3.GetString("", 58961), workbook.WorkbookView.atis.ToString());
        // Position and size are written every time, even when they are zero.
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 60402), workbook.WorkbookView.Left.ToString());
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 59919), workbook.WorkbookView.Top.ToString());
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 61874), workbook.WorkbookView.Width.ToString());
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 61999), workbook.WorkbookView.Height.ToString());

        // TabRatio is omitted when it is 600 and FirstVisibleTab when it is 0. For example, a
        // TabRatio of 750 is written and 600 is not.
        if (workbook.WorkbookView.TabRatio != 600) xmlWriter.WriteAttributeString(StringTable3.GetString("", 58919), workbook.WorkbookView.TabRatio.ToString());
        if (workbook.WorkbookView.FirstVisibleTab != 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 60864), workbook.WorkbookView.FirstVisibleTab.ToString());
        // atlb is always written, using its ToString text.
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 58844), workbook.atlb.ToString());
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
    }
}
