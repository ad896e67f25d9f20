using System;
using System.Xml;

internal class StyledText
{
	private CellFont m_font;
	private string m_strKind;

	//
	// Default constructor
	//
	public StyledText(string type, Bytescout.Spreadsheet.SpreadsheetFont font)
	{
		//
		// Store the text
		//
		m_strKind = type;

		//
		// Path to [font]?
		//
		if (font != null)
		{
            //
            // Yes, Set it up
            //
			m_font = new CellFont(font);
		}
	}

	//
	// Load from XML stream...
	//
	public StyledText(XmlReader reader)
	{
		if (reader.LocalName == "DefaultFont")
		{
			//
			// Records count...
			//
			if (!reader.IsEmptyElement)
			{
				//
				// Record the current depth, we need this to address end of parsing
				//
				int depth = reader.Depth;

				//
				// Go through the whole Tag (next nodes should have a greater depth value)
				//
				while (reader.Read())
				{
					//
					// Could we exit from the tag?
					//
					if (reader.Depth <= depth)
					{
						//
						// Yes, we could
						//
						break;
					}
					//
					// Read the next Node
					//
					bool startElement = reader.IsStartElement();

					while (startElement)
					{
						//
						// Current node is font
						//
						if (reader.LocalName == "font")
						{
							m_font = new CellFont(reader);
						}						
						//
						// Current node is string
						//
						else if (reader.LocalName == "string")
						{
							m_strKind = reader.ReadString();
						}
						//
						// Read the next node
						//
						break;
					}
				}
				return;
			}
		}
		else if (reader.LocalName == "string")
		{
			//
			// Read string
			//
			m_strKind = reader.ReadString();
		}
	}

	//
	// The stored text
	//
	public string Text
	{
		get
		{
			return m_strKind;
		}
		set
		{
			//
			// Assign
			//
			m_strKind = value;
		}
	}

	//
	// Get the HashCode for the current object
	//
	public override int GetHashCode()
	{
		if (m_strKind != null && m_font != null)
		{
			return m_strKind.GetHashCode() ^ m_font.GetHashCode();
		}
		else if (m_strKind != null)
		{
			return m_strKind.GetHashCode();
		}
		else if (m_font != null)
		{
			return m_font.GetHashCode();
		}
		return 0;
	}
	//
	// Compare  operator
	//
	public static bool operator ==(StyledText left, StyledText right)
	{
		//
		// Lets make it fast
		//
		if (object.ReferenceEquals(left, right))
		{
            //
            // We are absolutely sure that they are the same
            //
            return true;
		}
        //
        // Compare the *strings*
        //
		if (left.m_strKind == right.m_strKind)
		{
			if (left.m_font == right.m_font)
			{
                //
                // Compare the *pieces*
                //
                return true;            
			}
		}
		return false;
	}
	//
    // Compare different operator
	//
	public static bool operator !=(StyledText left, StyledText right)
	{
        //
        // Simple math
        //
		return !(left == right);
	}
	//
	// Compare the objects
	//
	public override bool Equals(object obj)
	{
		//
		// Make sure the given object is not null
		//
		if (obj == null)
		{
			return false;
		}

		//
		// Make sure the given object is the same type of object
		//
		StyledText temp = obj as StyledText;
		if ((object)temp == null)
		{
			return false;
		}

		//
		// Compare the given objects based on the overloaded operator.
		//
		return (this == temp);
	}

	//
	// Format the text with the font's format
	//
	public string FormatText(Bytescout.Spreadsheet.SpreadsheetFont font)
	{
		string format = null;
		if (m_font == null)
		{
			format = new CellFont(font).GetCombinedFormat();
		}
		else
		{
			format = m_font.GetCombinedFormat();
		}

		return string.Format(format, m_strKind);
	}

	/// <summary>
	/// Write the node
	/// </summary>
	/// <param name="writer"></param>
	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("DefaultFont");

		if (m_font != null)
		{
            //
            // Print up the font
            //
			m_font.WriteXml(writer);
		}

        //
        // Print up the string
        //
		writer.WriteStartElement("string");
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57571), 60700), StringDecoder.Decode(XorHelper.XorString("", 57853), 60621));
		writer.WriteString(m_strKind);
		//
		// Close tags
		//
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
