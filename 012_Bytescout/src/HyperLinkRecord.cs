/*
 * Converts between HyperLink objects and hyperlink records. The builder constructor writes the
 * cell range, a fixed GUID and the serialized link object, then puts the type word 440 and the
 * body length in front. ToHyperLink parses the link object after the range and GUID, and copies
 * whichever of address, sub-address and display text are present.
 */
using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Structures;

internal class HyperLinkRecord : BiffRecord2
{
	internal HyperLinkRecord(byte[] data) : this(data, 0u)
	{
	}

	internal HyperLinkRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal HyperLinkRecord(Bytescout.Spreadsheet.HyperLink hyperLink)
	{
		ByteWriter writer = new ByteWriter();
		writer.AddRange(hyperLink.Range.ToBinaryWide());
		string s = StringDecoder.Decode(XorHelper.XorString("E4EBFF48-73BE-4EBA-84BA-79B9DA608E4F", 58009), 61255);
		Guid guid = new Guid(s);
		writer.AddRange(guid.ToByteArray());
		HyperlinkObject hyperlinkObject = new HyperlinkObject(hyperLink);
		writer.AddRange(hyperlinkObject.ToBytes());
		// The length is measured before the header words go in, so it covers only the range, GUID
		// and link object. The type is inserted last so that it ends up in front of the length.
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)440));
		this.Data = writer.ToArray();
		// Offset 4 points past the 4-byte header, to the range where ToHyperLink and GetRange
		// begin reading.
		this.Offset = 4;
	}

	public Bytescout.Spreadsheet.HyperLink ToHyperLink()
	{
		Bytescout.Spreadsheet.HyperLink hyperLink = new Bytescout.Spreadsheet.HyperLink(this.GetRange());
		// Offset + 24 skips the range and the 16-byte GUID that the constructor writes ahead of
		// the link object.
		HyperlinkObject hyperlinkObject = new HyperlinkObject(this.Data, this.Offset + 24);
		if (hyperlinkObject.HasMoniker)
		{
			// The address comes from the first source present, in this order: a URL value, then
			// the anti-moniker path, then the file moniker. The file moniker uses its Unicode name
			// only when extra data exists and the name is non-empty; otherwise it uses the plain
			// name.
			if (hyperlinkObject.IsUrl)
			{
				hyperLink.Address = hyperlinkObject.UrlValue;
			}
			else
			{
				UrlMoniker urlMoniker = hyperlinkObject.Moniker.antiMoniker;
				if (urlMoniker != null)
				{
					hyperLink.Address = hyperlinkObject.Moniker.antiMoniker.Path;
				}
				else
				{
					ExternalLinkEntry entry = hyperlinkObject.Moniker.fileMoniker;
					if (entry != null)
					{
						if (entry.ExtraDataLength > 0 && entry.UnicodeName.Length > 0)
						{
							hyperLink.Address = entry.UnicodeName;
						}
						else
						{
							hyperLink.Address = entry.Name;
						}
					}
				}
			}
		}
		// The sub-address and display text are set independently of the address, so a link may
		// carry them with no address at all.
		if (hyperlinkObject.HasSubAddress)
		{
			hyperLink.SubAddress = hyperlinkObject.SubAddressValue;
		}
		if (hyperlinkObject.HasTextMark)
		{
			hyperLink.TextToDisplay = hyperlinkObject.DisplayTextValue;
		}
		return hyperLink;
	}

	private Bytescout.Spreadsheet.Structures.CellsRange GetRange()
	{
		return new Bytescout.Spreadsheet.Structures.CellsRange(this.Data, this.Offset);
	}
}
