/*
 * Reads a header of two-byte fields, a 10-byte array, four 4-byte ranges and four identifier bytes
 * from a ByteStream, then writes them back in the same order. The first value read controls the
 * layout. When it is non-zero, an extra trailing block is read and written. When it is zero, that
 * block is skipped in both directions, so the output keeps the shape that was read. Only the units
 * value and single bytes of the 10-byte array are exposed.
 */
using System.IO;

class FontHeader : SubtableBase
{
	// table columns

	public ushort UnitsPerEm { get { return m_usUnitsPerEm; } }

	/// <summary>
	/// Returns one byte of the array filled by ReadFrom; an index of 10 or more throws
	/// IndexOutOfRangeException, and before ReadFrom every byte is zero.
	/// </summary>
	public byte ReadByteAt(ushort index)
	{
		return m_Panose[index];
	}

	/// <summary>
	/// ReadFrom passes the whole array to ajjv and ToBytes writes all of it, so this size sets the
	/// layout in both directions.
	/// </summary>
	private byte[] m_Panose = new byte[10];
	private ushort m_usVendID;
	private uint[] m_ulUnicodeRange = new uint[4];
	private byte[] m_achVendID = new byte[4];
	private short m_sAvgCharWidth;
	private ushort m_usUnitsPerEm;
	private ushort m_usWidthClass;
	private short m_sType;
	private short m_sSubscriptXSize;
	private short m_sSubscriptYSize;
	private short m_sSubscriptXOffset;
	private short m_sSubscriptYOffset;
	private short m_sSuperscriptXSize;
	private short m_sSuperscriptYSize;
	private short m_sSuperscriptXOffset;
	private short m_sSuperscriptYOffset;
	private short m_sStrikeoutSize;
	private short m_sStrikeoutPosition;
	private short m_sFamilyClass;
	private ushort m_ufsFontSet;
	private ushort m_usFirstCharIndex;
	private ushort m_usLastCharIndex;
	private ushort m_sUnderlineThickness;
	private ushort m_sUnderlinePosition;
	private ushort m_usMac_MaxContext;
	private ushort m_usDefaultChar;
	private ushort m_usBreakChar;
	private uint m_ulLookupListIndex;
	private uint m_ulLookupStdIndex;
	private short m_sVRTrackingBase;
	private short m_sVRTrackingStart;
	private ushort m_sVRKern;
	private ushort m_unknown1;
	private ushort m_unknown2;

	public override void ReadFrom(ByteStream bytes, int single_offset, int single_size)
	{
		// Rejects a negative size, a zero offset and an offset at or beyond aqdw.
		if (single_size < 0 || single_offset <= 0 || single_offset >= bytes.aqdw)
			throw new InvalidFontException();

		// set read position
		bytes.aqdv = single_offset;

		// table columns

		m_usVendID = (ushort)bytes.ajjx();
		m_sAvgCharWidth = (short)bytes.ajjx();
		m_usUnitsPerEm = (ushort)bytes.ajjx();
		m_usWidthClass = (ushort)bytes.ajjx();
		m_sType = (short)bytes.ajjx();
		m_sSubscriptXSize = (short)bytes.ajjx();
		m_sSubscriptYSize = (short)bytes.ajjx();
		m_sSubscriptXOffset = (short)bytes.ajjx();
		m_sSubscriptYOffset = (short)bytes.ajjx();
		m_sSuperscriptXSize = (short)bytes.ajjx();
		m_sSuperscriptYSize = (short)bytes.ajjx();
		m_sSuperscriptXOffset = (short)bytes.ajjx();
		m_sSuperscriptYOffset = (short)bytes.ajjx();
		m_sStrikeoutSize = (short)bytes.ajjx();
		m_sStrikeoutPosition = (short)bytes.ajjx();
		m_sFamilyClass = (short)bytes.ajjx();

		bytes.ajjv(m_Panose);

		// Bounded by the range array's length, so exactly four values are read.
		for (int panoseIdx = 0; panoseIdx < m_ulUnicodeRange.Length; panoseIdx++)
			m_ulUnicodeRange[panoseIdx] = (uint)bytes.ajjy();

		// Each value from ajjw is narrowed to byte, keeping only its low eight bits.
		for (int panoseIdx = 0; panoseIdx < m_achVendID.Length; panoseIdx++)
			m_achVendID[panoseIdx] = (byte)bytes.ajjw();

		m_ufsFontSet = (ushort)bytes.ajjx();
		m_usFirstCharIndex = (ushort)bytes.ajjx();
		m_usLastCharIndex = (ushort)bytes.ajjx();

		// Only a non-zero first value brings the trailing block; ToBytes tests the same field, so
		// a value of 0 gives 28 fewer output bytes than 1 or more.
		if (m_usVendID > 0)
		{
			m_sUnderlineThickness = (ushort)bytes.ajjx();
			m_sUnderlinePosition = (ushort)bytes.ajjx();
			m_usMac_MaxContext = (ushort)bytes.ajjx();
			m_usDefaultChar = (ushort)bytes.ajjx();
			m_usBreakChar = (ushort)bytes.ajjx();
			m_ulLookupListIndex = (uint)bytes.ajjy();
			m_ulLookupStdIndex = (uint)bytes.ajjy();
			m_sVRTrackingBase = (short)bytes.ajjx();
			m_sVRTrackingStart = (short)bytes.ajjx();
			m_sVRKern = (ushort)bytes.ajjx();
			m_unknown1 = (ushort)bytes.ajjx();
			m_unknown2 = (ushort)bytes.ajjx();
		}
	}

	/// <summary>
	/// Writes fields in the order ReadFrom read them and ignores the translation argument; the
	/// result is 68 bytes, or 96 when the first value is non-zero. Signed fields are cast to ushort
	/// so their bit pattern is kept, e.g. -1 becomes 0xFFFF.
	/// </summary>
	public override byte[] ToBytes(ushort[] gid_translate)
	{
		MemoryStream stream = new MemoryStream();

		stream.Write(ByteOrder.ajtl(m_usVendID), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sAvgCharWidth), 0, 2);
		stream.Write(ByteOrder.ajtl(m_usUnitsPerEm), 0, 2);
		stream.Write(ByteOrder.ajtl(m_usWidthClass), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sType), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSubscriptXSize), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSubscriptYSize), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSubscriptXOffset), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSubscriptYOffset), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSuperscriptXSize), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSuperscriptYSize), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSuperscriptXOffset), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sSuperscriptYOffset), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sStrikeoutSize), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sStrikeoutPosition), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)m_sFamilyClass), 0, 2);

		stream.Write(m_Panose, 0, m_Panose.Length);

		for (int count = 0; count < m_ulUnicodeRange.Length; count++)
			stream.Write(ByteOrder.ajtm(m_ulUnicodeRange[count]), 0, 4);

		stream.Write(m_achVendID, 0, m_achVendID.Length);
		stream.Write(ByteOrder.ajtl(m_ufsFontSet), 0, 2);
		stream.Write(ByteOrder.ajtl(m_usFirstCharIndex), 0, 2);
		stream.Write(ByteOrder.ajtl(m_usLastCharIndex), 0, 2);

		// Must test the same field as ReadFrom so the written table reads back with the same
		// layout.
		if (m_usVendID > 0)
		{
			stream.Write(ByteOrder.ajtl((ushort)m_sUnderlineThickness), 0, 2);
			stream.Write(ByteOrder.ajtl((ushort)m_sUnderlinePosition), 0, 2);
			stream.Write(ByteOrder.ajtl((ushort)m_usMac_MaxContext), 0, 2);
			stream.Write(ByteOrder.ajtl((ushort)m_usDefaultChar), 0, 2);
			stream.Write(ByteOrder.ajtl((ushort)m_usBreakChar), 0, 2);
			stream.Write(ByteOrder.ajtm(m_ulLookupListIndex), 0, 4);
			stream.Write(ByteOrder.ajtm(m_ulLookupStdIndex), 0, 4);
			stream.Write(ByteOrder.ajtl((ushort)m_sVRTrackingBase), 0, 2);
			stream.Write(ByteOrder.ajtl((ushort)m_sVRTrackingStart), 0, 2);
			stream.Write(ByteOrder.ajtl(m_sVRKern), 0, 2);
			stream.Write(ByteOrder.ajtl(m_unknown1), 0, 2);
			stream.Write(ByteOrder.ajtl(m_unknown2), 0, 2);
		}

		// Rewinding is required; a Read from the end position would copy nothing and leave the
		// array zeroed.
		stream.Position = 0;

		byte[] retBytes = new byte[stream.Length];
		stream.Read(retBytes, 0, retBytes.Length);
		return retBytes;
	}
}
