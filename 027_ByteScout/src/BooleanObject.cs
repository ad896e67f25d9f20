using System.IO;


// ReSharper disable InconsistentNaming
internal class BooleanObject : PdfObject
// ReSharper restore InconsistentNaming
{

	// ReSharper disable InconsistentNaming

	private bool value;

	public bool GetValue()
	// ReSharper restore InconsistentNaming
	{
		return value;
	}

	public int Priority
	// ReSharper disable InconsistentNaming
	{
		get { return -1; }
		// ReSharper disable InconsistentNaming
		set { }
	}
	// ReSharper restore InconsistentNaming



	public BooleanObject(bool value)
	{
		this.value = value;
	}



	// ReSharper disable InconsistentNaming
	public PdfObject Clone()
	// ReSharper restore InconsistentNaming
	{
		return new BooleanObject(value);
	}



	// ReSharper disable InconsistentNaming
	public void Serialize(PdfWriter2 writer)
	// ReSharper restore InconsistentNaming
	{
		Stream stream = writer.awqo;

		if (value)
		{
			stream.WriteByte(116);

			stream.WriteByte(114);

			stream.WriteByte(117);

			stream.WriteByte(101);

			return;
		}

		stream.WriteByte(102);

		stream.WriteByte(97);

		stream.WriteByte(108);

		stream.WriteByte(115);

		stream.WriteByte(101);
	}



	public override string ToString()
	{
		if (value)
			return EmbeddedStringDecoder.DecodeString("", 58849);

		return EmbeddedStringDecoder.DecodeString("", 61530);
	}



	// ReSharper disable InconsistentNaming
	public void Accept(LoadContext context)
	// ReSharper restore InconsistentNaming
	{
	}
}
