using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Represents the HLINK record (0x01B8)
/// </summary>
class HyperLinkRecord : RecordBase
{
    internal HyperLinkRecord(byte[] data) : this(data, 0)
    {
    }

    internal HyperLinkRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal HyperLinkRecord(Bytescout.Spreadsheet.HyperLink link)
    {
        ByteList acc = new ByteList();

        acc.AddRange(link.Range.ToRef8());

        Guid guid = new Guid("79EBCD87-3296-41b9-B124-59988A4EC07D");
        acc.AddRange(guid.ToByteArray());

        HyperlinkRecord hlink = new HyperlinkRecord(link);
        acc.AddRange(hlink.ToBytes());

        // record type and length are put in front
        acc.InsertRange(0, BitConverter.GetBytes((ushort)acc.Count));
        acc.InsertRange(0, BitConverter.GetBytes((ushort)0x01B8));

        this.recordData = acc.ToArray();
        this.bodyOffset = 4;
    }

    /// <summary>
    /// Converts the data from this record to a hyperlink.
    /// </summary>
    /// <returns></returns>
    public Bytescout.Spreadsheet.HyperLink ToHyperLink()
    {
        Bytescout.Spreadsheet.HyperLink link = new Bytescout.Spreadsheet.HyperLink(this.HyperLinkRange);

        // Add the data from the hyperlink structure
        HyperlinkRecord hlink = new HyperlinkRecord(this.recordData, this.bodyOffset + 24);

        if (hlink.HasTarget)
        {
            if (hlink.IsUrl)
                link.Address = hlink.Url;
            else
                if (hlink.Moniker.AbsFileMonRef != null)
                    link.Address = hlink.Moniker.AbsFileMonRef.ToAbs;
                else if (hlink.Moniker.UrlMonRef != null)
                    if ((hlink.Moniker.UrlMonRef.UrlLength > 0) && (hlink.Moniker.UrlMonRef.MbscUrlString.Length > 0))
                        link.Address = hlink.Moniker.UrlMonRef.MbscUrlString;
                    else
                        link.Address = hlink.Moniker.UrlMonRef.PlainUrlString;
        }

        if (hlink.HasSubAddress)
            link.SubAddress = hlink.SubAddress;

        if (hlink.HasTextField)
            link.TextToDisplay = hlink.DisplayText;

        return link;
    }

    private Bytescout.Spreadsheet.Structures.CellsRange HyperLinkRange
    {
        get { return new Bytescout.Spreadsheet.Structures.CellsRange(recordData, this.bodyOffset); }
    }
}
