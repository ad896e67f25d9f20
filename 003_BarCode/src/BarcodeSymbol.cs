/*
 * Lays out a QR code as drawing rectangles. ComputeBars turns Text into bytes through
 * SymbolOptions.lyq and hands them to QrCode.Encode together with the other SymbolOptions values.
 * It then adds one ModuleWidth square per dark module to BarRectangles. Text validation always
 * succeeds, and encoding a single character yields an empty string.
 */
using System.Drawing;
using System.Text;
using Bytescout.BarCode.Internal;

class BarcodeSymbol : BarcodeSymbology
{
	public BarcodeSymbol()
		: base(TrueSymbologyType.QRCode)
	{
	}

	public BarcodeSymbol(Symbology config)
		: base(config, TrueSymbologyType.QRCode)
	{
	}

	public override bool IsValidText(string content, bool ignoreErrors)
	{
		return true;
	}

	public override string GetExpectedFormat()
	{
		return StringDecoder.DecodeString("", 57692);
	}

	public override string GetEncodedData(bool forDisplay)
	{
		if (forDisplay) {
			return Text;
		}
		return "";
	}

	protected override string EncodeCharacter(char c)
	{
		return "";
	}

	protected override Size ComputeBars(Graphics g, Font font)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Each byte is widened to a char from 0 to 255, so the encoder sees exactly one char per
		// byte.
		byte[] bytes = SymbolOptions.lyq.GetBytes(Text);
		for (int i = 0; i < bytes.Length; i++) {
			stringBuilder.Append((char)bytes[i]);
		}
		Size result = default(Size);
		QrCode approximateQRCode = QrCode.Encode(stringBuilder.ToString(), SymbolOptions.lyv, SymbolOptions.lyu, SymbolOptions.lyt, true, false);
		int moduleWidth = ModuleWidth;
		// The symbol is square; for example, 21 modules at a module width of 3 give 63 by 63.
		result.Width = approximateQRCode.ModuleCount * moduleWidth;
		result.Height = result.Width;
		for (int j = 0; j < approximateQRCode.ModuleCount; j++) {
			for (int k = 0; k < approximateQRCode.ModuleCount; k++) {
				// j is the row and k the column of the row-major module array, and bit 0 set means
				// dark.
				if ((approximateQRCode[j * approximateQRCode.ModuleCount + k] & 1) != 0) {
					BarRectangles.Add(new Rectangle(k * moduleWidth, j * moduleWidth, moduleWidth, moduleWidth));
				}
			}
		}
		return result;
	}
}
