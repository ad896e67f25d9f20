/*
 * Reads and writes the workbook's file-sharing settings. Reading first resets the password hash
 * and the read-only flag, then fills them and the spreadsheet user name from the element's
 * attributes. Writing does the reverse, but only when read-only is recommended.
 */
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;

internal class FileSharingXml
{
	public static void ReadFileSharing(XmlReader reader, Workbook workbook)
	{
		workbook.ProtectionPasswordHash = 0;
		workbook.ReadOnlyRecommended = false;
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == null)
			{
				continue;
			}
			// Either of two attribute names supplies the hash. It is parsed as hexadecimal into a
			// ushort, so a non-hex value, or one above FFFF, throws.
			if (name == StringDecoder.Decode(XorHelper.XorString("", 58288), 59277) || name == StringDecoder.Decode(XorHelper.XorString("", 57898), 59749))
			{
				workbook.ProtectionPasswordHash = ushort.Parse(reader.Value, NumberStyles.HexNumber);
			}
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 57558), 61280))
			{
				workbook.spreadsheet.UserName = reader.Value;
			}
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 59028), 58030))
			{
				workbook.ReadOnlyRecommended = XlsxStyleConverter.ParseBooleanValue(reader.Value);
			}
		}
		// This returns the reader from the attributes to the element, so the caller continues from
		// there.
		reader.MoveToElement();
	}

	public static void WriteFileSharing(XmlWriter writer, Workbook workbook)
	{
		// When read-only is not recommended nothing is written, so a user name or hash on its own
		// is not saved.
		if (!workbook.ReadOnlyRecommended)
		{
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60888), 58510));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59028), 58030), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57558), 61280), workbook.spreadsheet.UserName);
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57898), 59749), workbook.ProtectionPasswordHash.ToString(StringDecoder.Decode(XorHelper.XorString("", 60343), 59046)));
		writer.WriteEndElement();
	}
}
