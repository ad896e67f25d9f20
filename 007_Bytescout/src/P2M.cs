using System.IO;

/// <summary>
/// Holds a tag and a property node and writes them as operands ahead of a fixed operator, with the
/// type reported as BeginMarkedContentWithProperties.
/// </summary>
internal struct TextBlock : IStreamedObject
{
	private string tag;
	private IChainNode properties;
	public TextBlock(string tag, IChainNode properties)
	{
		this.tag = tag;
		this.properties = properties;
	}

	public ObjectKind Type
	{
		get
		{
			return ObjectKind.BeginMarkedContentWithProperties;
		}
	}

	public string Tag
	{
		get
		{
			return tag;
		}
	}

	/// <summary>
	/// Output order is the tag name, a separator byte, the properties, another separator byte, then
	/// three operator bytes, so the operands stay apart from each other and from the operator.
	/// </summary>
	public void Serialize(MemoryStream stream)
	{
		PdfName2.WriteName(stream, tag);
		stream.WriteByte(32);
		// The properties write themselves through a WriteContext on the same stream, so their
		// bytes land between the two separator bytes.
		properties.Subscribe(new WriteContext(stream));
		stream.WriteByte(32);
		stream.WriteByte(66);
		stream.WriteByte(68);
		stream.WriteByte(67);
	}

	/// <summary>
	/// Passes the stream and the struct itself to ContentWriter.Serialize.
	/// </summary>
	public void Deserialize(MemoryStream stream)
	{
		ContentWriter.Serialize(stream, this);
	}
}

/// <summary>
/// Carries no state and writes only a fixed three-byte operator with no operands.
/// </summary>
internal struct DataBlock2 : IStreamedObject
{
	public ObjectKind Type
	{
		get
		{
			return ObjectKind.EndMarkedContent;
		}
	}

	public void Serialize(MemoryStream stream)
	{
		stream.WriteByte(69);
		stream.WriteByte(77);
		stream.WriteByte(67);
	}

	public void Deserialize(MemoryStream stream)
	{
		ContentWriter.Serialize(stream, this);
	}
}

/// <summary>
/// Writes a fixed two-byte operator; ExtendedBlock reports the matching EndCompatibility kind.
/// </summary>
internal struct ShortBlock : IStreamedObject
{
	public ObjectKind Type
	{
		get
		{
			return ObjectKind.BeginCompatibility;
		}
	}

	public void Serialize(MemoryStream stream)
	{
		stream.WriteByte(66);
		stream.WriteByte(88);
	}

	public void Deserialize(MemoryStream stream)
	{
		ContentWriter.Serialize(stream, this);
	}
}

internal struct ExtendedBlock : IStreamedObject
{
	public ObjectKind Type
	{
		get
		{
			return ObjectKind.EndCompatibility;
		}
	}

	public void Serialize(MemoryStream stream)
	{
		stream.WriteByte(69);
		stream.WriteByte(88);
	}

	public void Deserialize(MemoryStream stream)
	{
		ContentWriter.Serialize(stream, this);
	}
}
