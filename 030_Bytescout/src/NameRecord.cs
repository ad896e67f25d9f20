/// <summary>
/// Holds one entry read as six consecutive values: platform, encoding, language and name ids, then
/// text length and offset, the last two widened to int.
/// </summary>
class NameRecord
{
	public ushort PlatformId { get { return m_usPlatform; } }
	public ushort EncodingId { get { return m_usEncoding; } }
	public ushort LanguageId { get { return m_usLanguage; } }
	public ushort NameId { get { return m_usNameID; } }

	private ushort m_usPlatform;
	private ushort m_usEncoding;
	private ushort m_usLanguage;
	private ushort m_usNameID;
	private ushort m_usLength;
	private ushort m_usOffset;

	public int Length { get { return m_usLength; } }
	public int Offset { get { return m_usOffset; } }

	/// <summary>
	/// The reads follow the field order in the stream; NameTable calls this once per record with no
	/// repositioning between calls.
	/// </summary>
	public static NameRecord ReadRecord(ByteStream stream)
	{
		NameRecord name = new NameRecord();
		name.m_usPlatform = (ushort)stream.ajjx();
		name.m_usEncoding = (ushort)stream.ajjx();
		name.m_usLanguage = (ushort)stream.ajjx();
		name.m_usNameID = (ushort)stream.ajjx();
		name.m_usLength = (ushort)stream.ajjx();
		name.m_usOffset = (ushort)stream.ajjx();
		return name;
	}
}
