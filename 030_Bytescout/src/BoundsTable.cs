/*
 * Reads a fixed run of values from a ByteStream into private fields and writes them back, in the
 * same order, as one byte array. ReadFrom moves the stream position itself. ToBytes ignores its
 * argument and writes zeros for any field ReadFrom has not set. Only the maximum point is exposed.
 */
using System.Drawing;
using System.IO;

class BoundsTable : SubtableBase
{
	// table columns

	private Point ptHeadMin = Point.Empty;
	private Point ptHeadMax = Point.Empty;

	private int iLowestRecPPEM;
	private int iFontDirectionalHint;

	private uint lIndexLoca;
	private uint lLocaFormat;
	private uint lGlyphDataFormat;

	private uint utMac_Style;
	private uint utLastValue;

	public System.Drawing.Point Maximum
	{
		get { return ptHeadMax; }
	}

	public override void ReadFrom(ByteStream bytes, int single_offset, int single_size)
	{
		// A negative size, a zero offset or an offset at or beyond aqdw is rejected before the
		// position moves.
		if (single_size < 0 || single_offset <= 0 || single_offset >= bytes.aqdw)
			throw new InvalidFontException();

		// set read position
		bytes.aqdv = single_offset;

		// table columns

		ptHeadMin.X = bytes.ajjx();
		ptHeadMin.Y = bytes.ajjx();
		ptHeadMax.X = bytes.ajjx();
		ptHeadMax.Y = bytes.ajjx();

		// The short cast keeps the value signed; ToBytes casts it back to ushort, so -1 is written
		// as 0xFFFF.
		iLowestRecPPEM = (short)bytes.ajjx();
		iFontDirectionalHint = (short)bytes.ajjx();


		lIndexLoca = (uint)bytes.ajjy();
		lLocaFormat = (uint)bytes.ajjy();

		lGlyphDataFormat = (uint)bytes.ajjy();

		utMac_Style = (uint)bytes.ajjy();
		utLastValue = (uint)bytes.ajjy();
	}

	public override byte[] ToBytes(ushort[] gid_translate)
	{
		MemoryStream stream = new MemoryStream();

		stream.Write(ByteOrder.ajtl((ushort)ptHeadMin.X), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)ptHeadMin.Y), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)ptHeadMax.X), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)ptHeadMax.Y), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)iLowestRecPPEM), 0, 2);
		stream.Write(ByteOrder.ajtl((ushort)iFontDirectionalHint), 0, 2);
		stream.Write(ByteOrder.ajtm(lIndexLoca), 0, 4);
		stream.Write(ByteOrder.ajtm(lLocaFormat), 0, 4);
		stream.Write(ByteOrder.ajtm(lGlyphDataFormat), 0, 4);
		stream.Write(ByteOrder.ajtm(utMac_Style), 0, 4);
		stream.Write(ByteOrder.ajtm(utLastValue), 0, 4);
		stream.Write(ByteOrder.ajtm(utLastValue), 0, 4);
		stream.Write(ByteOrder.ajtl(0), 0, 2);

		byte[] retBytes = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(retBytes, 0, retBytes.Length);

		return retBytes;
	}
}
