/*
 * Converts CryptoParameters records to and from XML elements, and lists of them to and from a
 * wrapping element. EntryListXmlCodec walks the children of the list element and hands each
 * matching child to EntryXmlCodec.ReadEntry, which reads attributes into fields and then scans its
 * own children for the note text. Writing mirrors this: the list wrapper is emitted only for a
 * non-empty list, and each entry writes only its non-empty fields.
 */
using System;
using System.Xml;
using System.Text;
using System.Xml.Serialization;
using Bytescout.Spreadsheet.Structures;

#region serialization_layer

internal class EntryXmlCodec 
{
	public EntryXmlCodec()
	{
	}
	
	/// <summary>
	/// Expects the reader positioned on a start element; if its local name does not match, a
	/// default CryptoParameters is returned and the reader is not moved.
	/// </summary>
	public static CryptoParameters ReadEntry(System.Xml.XmlReader reader)
	{
		CryptoParameters result = new CryptoParameters();
		if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59076), 59447))
		{
			while (reader.MoveToNextAttribute())
			{
				string attributeName = reader.Name;
				if (attributeName == null)
				{
					continue;
				}
				
				if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 61620), 61253))
				{
					result.Title = reader.Value;
				}
				else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 58288), 59277))
				{
					result.Identifier = reader.Value;
				}
				else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 59102), 61134))
				{
					result.Owner = reader.Value;
				}
				else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 62112), 61970))
				{
					result.Comment = reader.Value;
				}
				else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 59756), 58989))
				{
					// A non-numeric, negative or out-of-range value here makes uint.Parse throw,
					// which aborts the whole read.
					result.Revision = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
				}
				else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 60002), 59936))
				{
					// Each space-separated token becomes one CellsRange, so a value like "A1:B2
					// D4" yields two ranges.
					string[] parts = reader.Value.Split(new char[]{' '});
					CellRangeList ranges = new CellRangeList();
					for (int i = 0; i < parts.Length; i++)
					{
						ranges.Add(new CellsRange(parts[i]));
					}
					
					result.Header = ranges;
				}
			}
			
			// Returns from the attribute list to the element itself so IsEmptyElement and Depth
			// describe the element rather than an attribute.
			reader.MoveToElement();
			
			if (!(reader.IsEmptyElement))
			{
				int depth = reader.Depth;
				while (reader.Read()) 
				{
					// Stops at the entry's own end tag, leaving the reader there so a caller
					// looping over siblings can continue with Read.
					if (reader.Depth <= depth)
					{
						break;
					}
					
					if (!(reader.IsStartElement()))
					{
						continue;
					}
					
					if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 58824), 60682))
					{
						// Only this child element is read; any other child is passed over by the
						// loop.
						result.Note = reader.ReadString();
					}
				}
			}
		}
		
		return result;
	}

	public static void WriteEntry(System.Xml.XmlWriter writer, CryptoParameters parameters)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59076), 59447));
		// Ranges are joined in list order with a decoded separator and written as one attribute; a
		// null or empty list writes no attribute.
		if (parameters.Header != null)
		{
			if (parameters.Header.Count > 0)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				for (int i = 0; i < parameters.Header.Count; i++)
				{
					builder.Append(parameters.Header[i].ToA1String());

					if (i + 1 < parameters.Header.Count)
					{
						builder.Append(StringDecoder.Decode(XorHelper.XorString("", 60007), 59670));
					}
				}
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60002), 59936), builder.ToString());
			}
		}
		
		if (!(parameters.Title == null || parameters.Title == string.Empty))
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61620), 61253), parameters.Title);
		}
		
		if (!(parameters.Identifier == null || parameters.Identifier == string.Empty))
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58288), 59277), parameters.Identifier);
		}
		
		if (!(parameters.Owner == null || parameters.Owner == string.Empty))
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134), parameters.Owner);
		}
		
		if (!(parameters.Comment == null || parameters.Comment == string.Empty))
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62112), 61970), parameters.Comment);
		}
		
		// Zero is treated as unset and not written, so reading the result back gives Revision zero
		// by default.
		if (parameters.Revision != 0)
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59756), 58989), parameters.Revision.ToString());
		}
		
		if (parameters.Note != null)
		{
			if (parameters.Note != string.Empty)
			{
				writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58824), 60682));
				writer.WriteString(parameters.Note);
				writer.WriteEndElement();
			}
		}
		
		writer.WriteEndElement();
	}
}

internal class EntryListXmlCodec
{
	public EntryListXmlCodec()
	{
	}
	
	/// <summary>
	/// Assumes the reader is on the list element; children with other names are skipped.
	/// </summary>
	public static EntryList ReadEntries(System.Xml.XmlReader reader)
	{
		EntryList result = new EntryList();
		if (!(reader.IsEmptyElement))
		{
			int depth = reader.Depth;
			while (reader.Read())
			{
				if (reader.Depth <= depth)
				{
					break;
				}
				
				if (!(reader.IsStartElement()))
				{
					continue;
				}
				
				if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59076), 59447))
				{
					result.Add(EntryXmlCodec.ReadEntry(reader));
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Null and empty lists write nothing at all, not even an empty wrapper element.
	/// </summary>
	public static void WriteEntries(System.Xml.XmlWriter writer, EntryList list)
	{
		if (list == null)
		{
			return;
		}
		
		if (list.Count == 0)
		{
			return;
		}
		
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61583), 61492));
		for (int i = 0; i < list.Count; i++)
		{
			EntryXmlCodec.WriteEntry(writer, list[i]);
		}
		
		writer.WriteEndElement();
	}
}
#endregion
