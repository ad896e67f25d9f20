/*
 * Static helpers read and write the hyperlinks, merged-cell ranges and a background range of a
 * worksheet as XML elements. The hyperlinks and mergeCells serializers walk their element's
 * children with a depth-bounded loop and pass each matching child to the single-item serializer,
 * which fills the Worksheet directly. Hyperlink targets are not stored inline: reading resolves
 * the r:id attribute through the ResourceIndex, and writing adds a new ResourceIndex entry whose
 * name becomes the r:id. Readers expect the XmlReader on the element's start tag.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.BaseClasses;

using System.Xml;
using System.Globalization;

/// <summary>
/// class HyperlinkSerializer
/// </summary>
internal class HyperlinkSerializer
{
    public const string HyperlinkNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";

    /// <summary>
    /// A missing attribute leaves its field as an empty string. Attributes are matched by qualified
    /// name, so the relationship id is found only under the exact prefix "r".
    /// </summary>
    public static void ReadHyperlink(ResourceIndex resources, XmlReader xr, Worksheet worksheet)
    {
        string relationId = "";

        string internalAddress = "";
        string range = "";
        string display = "";
        string tooltip = "";

        while (xr.MoveToNextAttribute())
            switch (xr.Name)
            {
                case "ref":
                    range = xr.Value;
                    break;
                case "r:id":
                    // The relationship's Third value, the target, is stored as the link Address
                    // rather than the raw id.
                    relationId = resources[xr.Value].Third;
                    break;
                case "location":
                    internalAddress = xr.Value;
                    break;
                case "display":
                    display = xr.Value;
                    break;
                case "tooltip":
                    tooltip = xr.Value;
                    break;
            }
        // Returns the reader from the attribute nodes to the element so the caller's depth loop
        // continues correctly.
        xr.MoveToElement();

        HyperLink link = new HyperLink(new CellsRange(range));
        link.Address = relationId;
        link.SubAddress = internalAddress;
        link.TextToDisplay = display;
        link.ScreenTip = tooltip;
        worksheet.Hyperlinks.Add(link);
    }

    /// <summary>
    /// ref is always written. The other attributes appear only when their value is non-empty, so
    /// the empty strings ReadHyperlink fills in are not written back.
    /// </summary>
    public static void WriteHyperlink(ResourceIndex resources, XmlWriter xw, HyperLink link)
    {
        xw.WriteStartElement("hyperlink");
        xw.WriteAttributeString("ref", link.Range.ToString());
        if (link.Address != null && link.Address.Length > 0)
        {
            // Adds a ResourceIndex entry for every link that has an Address. The returned name is
            // used as the r:id, and the entry's Fourth field is set to a fixed value.
            string relationName = resources.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 57745), 57900), link.Address);
            resources[relationName].Fourth = StringDecoder.Decode(XorHelper.XorString("", 63148), 59495);
            xw.WriteAttributeString("r:id", relationName);
        }
        if (link.SubAddress != null && link.SubAddress.Length > 0)
        {
            xw.WriteAttributeString("location", link.SubAddress);
        }
        if (link.ScreenTip != null && link.ScreenTip.Length > 0)
        {
            xw.WriteAttributeString("tooltip", link.ScreenTip);
        }
        if (link.TextToDisplay != null && link.TextToDisplay.Length > 0)
        {
            xw.WriteAttributeString("display", link.TextToDisplay);
        }
        xw.WriteEndElement();
    }
}

/// <summary>
/// class HyperlinksSerializer
/// </summary>
internal class HyperlinksSerializer
{
    /// <summary>
    /// Children other than hyperlink are skipped. Each hyperlink is appended to
    /// worksheet.Hyperlinks as it is read.
    /// </summary>
    public static void ReadHyperlinks(ResourceIndex resources, XmlReader xr, Worksheet worksheet)
    {
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    if (xr.LocalName == "hyperlink")
                    {
                        HyperlinkSerializer.ReadHyperlink(resources, xr, worksheet);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing is written when the collection is null or empty, so an empty hyperlinks wrapper is
    /// never produced.
    /// </summary>
    public static void WriteHyperlinks(ResourceIndex resources, XmlWriter xw, Worksheet worksheet)
    {
        HyperLinks hlc = worksheet.Hyperlinks;
        if (hlc != null)
        {
            int count = worksheet.Hyperlinks.Count;
            if (count > 0)
            {
                xw.WriteStartElement("hyperlinks");
                for (int i = 0; i < worksheet.Hyperlinks.Count; i += 1)
                {
                    HyperlinkSerializer.WriteHyperlink(resources, xw, worksheet.Hyperlinks[i]);
                }
                xw.WriteEndElement();
            }
        }
    }
}

/// <summary>
/// class MergeCellSerializer
/// </summary>
internal class MergeCellSerializer
{
    /// <summary>
    /// An element without ref adds nothing. A ref such as "A1:B2" is parsed into a CellRangeAddress
    /// and appended to mergeRegions.
    /// </summary>
    public static void ReadMergeCell(XmlReader xr, Worksheet worksheet)
    {
        string cellsRangeAddress = xr.GetAttribute("ref");
        if (cellsRangeAddress != null)
        {
            CellRangeAddress range = CellRangeAddress.GetCellRangeAddress(cellsRangeAddress);
            worksheet.mergeRegions.Add(range);
        }
    }

    public static void WriteMergeCell(XmlWriter xw, CellRangeAddress range)
    {
        xw.WriteStartElement("mergeCell");
        xw.WriteAttributeString("ref", XlsxStyleConverter.FormatRangeAddress(range));
        xw.WriteEndElement();
    }
}

/// <summary>
/// class MergeCellsSerializer
/// </summary>
internal class MergeCellsSerializer
{
    public static void ReadMergeCells(XmlReader xr, Worksheet worksheet)
    {
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    if (xr.LocalName == "mergeCell")
                    {
                        MergeCellSerializer.ReadMergeCell(xr, worksheet);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes no mergeCells element when there are no regions. Otherwise the count attribute uses
    /// the invariant culture, so three regions produce count="3" in any locale.
    /// </summary>
    public static void WriteMergeCells(XmlWriter xw, Worksheet worksheet)
    {
        CellRangeList2 cm = worksheet.mergeRegions;
        if (cm != null)
        {
            int count = worksheet.mergeRegions.Count;
            if (count != 0)
            {
                xw.WriteStartElement("mergeCells");
                xw.WriteAttributeString("count", worksheet.mergeRegions.Count.ToString(CultureInfo.InvariantCulture));
                for (int i  = 0; i < worksheet.mergeRegions.Count; i += 1)
                {
                    MergeCellSerializer.WriteMergeCell(xw, worksheet.mergeRegions[i]);
                }
                xw.WriteEndElement();
            }
        }
    }
}

/// <summary>
/// class BackgroundImages
/// </summary>
internal class BackgroundImages
{
    /// <summary>
    /// Every ref attribute replaces StateInfo, so if several were present the last one would win.
    /// Other attributes are ignored.
    /// </summary>
    public static void ReadBackground(XmlReader xr, Worksheet worksheet)
    {
        while (xr.MoveToNextAttribute())
        {
            if (xr.Name == "ref")
            {
                worksheet.StateInfo = new CellsRangeHolder(xr.Value);
            }
        }
        xr.MoveToElement();
    }

    /// <summary>
    /// The holder's range is written back as the ref attribute, the same attribute ReadBackground
    /// reads.
    /// </summary>
    public static void WriteBackground(XmlWriter xw, CellsRangeHolder holder)
    {
        string address = holder.CellsRange.ToString();
        xw.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57547), 57975));
        xw.WriteAttributeString("ref", address);
        xw.WriteEndElement();
    }
}
