/// <summary>
/// Reads the three 16-bit header fields (format, length, language) that each subclass reads first;
/// the base MapCharacter maps every code to 0.
/// </summary>
internal class CmapSubtable
{
	private ushort _format;

	private ushort _length;

	private ushort _language;

	public virtual void ReadHeader(ByteStream stream)
	{
		_format = (ushort)stream.ReadInt16();
		_length = (ushort)stream.ReadInt16();
		_language = (ushort)stream.ReadInt16();
	}

	public virtual ushort MapCharacter(ushort code)
	{
		return 0;
	}
}
