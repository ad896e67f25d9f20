/*
 * Reads a point and fourteen further values from a ByteStream and writes them back, each as two
 * bytes, in the same order, for 32 bytes in all. The one change on output is the third value.
 * ToBytes replaces it with a count derived from the glyph translation array, while FirstValue
 * still returns the value that was read. ReadFrom must run first for the other fields to carry
 * data.
 */
using System.Drawing;
using System.IO;

class HeaderTable : SubtableBase
{
	// table columns

	public ushort FirstValue
	{
		// Returns the value read from the stream, not the glyph count ToBytes writes in its place.
		get { return m_usWeightClass; }
	}

	private Point unused_code_0 = Point.Empty;

	private ushort m_usWeightClass;
	private ushort m_builtwct;
	private ushort m_sSubscriptEmX;
	private ushort m_sSubscriptEmY;
	private ushort m_sSubscriptXOffset;
	private ushort m_sSubscriptYOffset;
	private ushort m_sSuperscriptEmX;
	private ushort m_sSuperscriptEmY;
	private ushort m_sSuperscriptXOffset;
	private ushort m_sSuperscriptYOffset;
	private ushort m_sStrikeoutSize;
	private ushort m_sStrikeoutPosition;
	private ushort m_sFamilyClass;
	private ushort m_usLastValue;

	public override void ReadFrom(ByteStream bytes, int single_offset, int single_size)
	{
		// A negative size, a zero offset or an offset at or beyond aqdw throws before the position
		// moves.
		if (single_size < 0 || single_offset <= 0 || single_offset >= bytes.aqdw)
			throw new InvalidFontException();

		// set read position
		bytes.aqdv = single_offset;

		unused_code_0.X = bytes.ajjx();
		unused_code_0.Y = bytes.ajjx();

		m_usWeightClass = (ushort) bytes.ajjx();
		m_builtwct = (ushort) bytes.ajjx();

		m_sSubscriptEmX = (ushort) bytes.ajjx();
		m_sSubscriptEmY = (ushort) bytes.ajjx();
		m_sSubscriptXOffset = (ushort) bytes.ajjx();
		m_sSubscriptYOffset = (ushort) bytes.ajjx();
		m_sSuperscriptEmX = (ushort) bytes.ajjx();
		m_sSuperscriptEmY = (ushort) bytes.ajjx();
		m_sSuperscriptXOffset = (ushort) bytes.ajjx();
		m_sSuperscriptYOffset = (ushort) bytes.ajjx();
		m_sStrikeoutSize = (ushort) bytes.ajjx();
		m_sStrikeoutPosition = (ushort) bytes.ajjx();
		m_sFamilyClass = (ushort) bytes.ajjx();
		m_usLastValue = (ushort) bytes.ajjx();
	}

	public override byte[] ToBytes(ushort[] gid_translate)
	{
		MemoryStream stream = new MemoryStream();

		stream.Write(ByteOrder.ajtl((ushort) unused_code_0.X), 0, 2);

		stream.Write(ByteOrder.ajtl((ushort) unused_code_0.Y), 0, 2);

		// The count is the last translated id plus one, e.g. a last entry of 41 gives 42; an empty
		// array throws IndexOutOfRangeException, and 65535 wraps to 0 in an unchecked context.
		ushort glyphCount = (ushort) (gid_translate[gid_translate.Length - 1] + 1);
		stream.Write(ByteOrder.ajtl(glyphCount), 0, 2);
		stream.Write(ByteOrder.ajtl(m_builtwct), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSubscriptEmX), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSubscriptEmY), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSubscriptXOffset), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSubscriptYOffset), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSuperscriptEmX), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSuperscriptEmY), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSuperscriptXOffset), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sSuperscriptYOffset), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sStrikeoutSize), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sStrikeoutPosition), 0, 2);
		stream.Write(ByteOrder.ajtl(m_sFamilyClass), 0, 2);
		stream.Write(ByteOrder.ajtl(m_usLastValue), 0, 2);

		// Rewinding before Read is needed or no bytes would be copied.
		stream.Position = 0;

		byte[] retBytes = new byte[stream.Length];
		stream.Read(retBytes, 0, retBytes.Length);

		return retBytes;
	}
}
