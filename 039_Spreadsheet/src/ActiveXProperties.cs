/// <summary>
/// Options of an embedded control read from and written to XML
/// </summary>
internal class ActiveXProperties
{
	private string controlId = null;
	private bool flag = false;

	/// <summary>
	/// Constructs new instance from XML
	/// </summary>
	/// <param name="Reader">XmlReader</param>
	public ActiveXProperties(System.Xml.XmlReader Reader) 
	{		
		Reader.MoveToContent();
		if(Reader.IsStartElement() && Reader.LocalName == StringTable3.GetString("", 59291))
		{
			while(Reader.MoveToNextAttribute())
			{
				string attributeName = Reader.LocalName;
				if(attributeName == StringTable3.GetString("", 60448))
					this.controlId = Reader.Value;
				else if(attributeName == StringTable3.GetString("", 59539))
					this.flag = StyleConverter.ParseFlag(Reader.Value);
			}
		}
	}

	/// <summary>
	/// Writes the element as XML
	/// </summary>
	/// <param name="Writer">XmlWriter</param>
	public void WriteXml(System.Xml.XmlWriter Writer)
	{
		Writer.WriteStartDocument(true);
		Writer.WriteStartElement(StringTable3.GetString("", 60836), StringTable3.GetString("", 62048));
		Writer.WriteAttributeString(StringTable3.GetString("", 57462), this.controlId);
		if(this.flag)
			Writer.WriteAttributeString(StringTable3.GetString("", 63487), StringTable3.GetString("", 59911));
	} 
}
