using System;
using System.Collections.Generic;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;
using ZXing;
using ZXing.Common;

/// <summary>
/// Symbologies whose encoder is not in the project (QR Code, Data Matrix, Aztec, PDF417 family, Code 93, MSI):
/// the module matrix comes from the ZXing.Net writers and is drawn as bars, one module = NarrowBarWidth.
/// </summary>
internal class MatrixSymbology : SymbologyBase2
{
	private const string Code93Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

	public MatrixSymbology(BarcodeSymbology source, TrueSymbologyType type) : base(source, type)
	{
	}

	private bool IsLinear
	{
		get { return symbologyType == TrueSymbologyType.Code93 || symbologyType == TrueSymbologyType.MSI; }
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		if (data == null)
			return false;

		switch (symbologyType)
		{
			case TrueSymbologyType.MSI:
				foreach (char c in data)
				{
					if (c < '0' || c > '9')
						return false;
				}
				return true;

			case TrueSymbologyType.Code93:
				foreach (char c in data)
				{
					if (c > 127)
						return false;
				}
				return true;

			case TrueSymbologyType.GS1_QRCode:
			case TrueSymbologyType.GS1_DataMatrix:
				return data.Length == 0 || Code128Helper.IsGS1Text(data);

			default:
				return true;
		}
	}

	public override string GetAllowedCharsHint()
	{
		return symbologyType.ToString();
	}

	public override string GetEncodedText(bool isForCaption)
	{
		if (symbologyType == TrueSymbologyType.MSI && AddChecksum && (!isForCaption || AddChecksumToCaption))
			return EncodedData + ComputeMsiCheckDigit(EncodedData);

		return EncodedData;
	}

	/// <summary>
	/// MSI modulo 10 (Luhn): every second digit from the right is doubled, digits of the products summed.
	/// </summary>
	internal static char ComputeMsiCheckDigit(string data)
	{
		int sum = 0;
		bool doubled = true;

		for (int i = data.Length - 1; i >= 0; i--)
		{
			int digit = data[i] - '0';
			if (doubled)
			{
				digit *= 2;
				if (digit > 9)
					digit -= 9;
			}

			sum += digit;
			doubled = !doubled;
		}

		return (char)('0' + (10 - sum % 10) % 10);
	}

	protected override string GetCharPattern(char c)
	{
		return "";
	}

	private BitMatrix Encode()
	{
		string text = GetEncodedText(false);
		var hints = new Dictionary<EncodeHintType, object>();
		hints[EncodeHintType.MARGIN] = 0;
		BarcodeFormat format;

		switch (symbologyType)
		{
			case TrueSymbologyType.QRCode:
			case TrueSymbologyType.GS1_QRCode:
				format = BarcodeFormat.QR_CODE;
				hints[EncodeHintType.ERROR_CORRECTION] = new ZXing.QrCode.Internal.ErrorCorrectionLevel[] {
					ZXing.QrCode.Internal.ErrorCorrectionLevel.L, ZXing.QrCode.Internal.ErrorCorrectionLevel.M,
					ZXing.QrCode.Internal.ErrorCorrectionLevel.Q, ZXing.QrCode.Internal.ErrorCorrectionLevel.H }[(int)Options.QRErrorCorrectionLevel];
				if (Options.QRVersion > 0)
					hints[EncodeHintType.QR_VERSION] = Options.QRVersion;
				hints[EncodeHintType.CHARACTER_SET] = Options.Encoding.WebName;
				if (Options.QREncodeHint == QREncodeHint.BestEncoding)
					hints[EncodeHintType.QR_COMPACT] = true;
				break;

			case TrueSymbologyType.DataMatrix:
			case TrueSymbologyType.GS1_DataMatrix:
				format = BarcodeFormat.DATA_MATRIX;
				hints[EncodeHintType.DATA_MATRIX_SHAPE] = Options.DataMatrixSize == DataMatrixSize.AutoSquare
					? ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE : ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_NONE;
				break;

			case TrueSymbologyType.Aztec:
				format = BarcodeFormat.AZTEC;
				hints[EncodeHintType.ERROR_CORRECTION] = new int[] { 23, 33, 50, 75 }[(int)Options.AztecErrorCorrectionLevel];
				if (Options.AztecSymbolSize > 0)
					hints[EncodeHintType.AZTEC_LAYERS] = Options.AztecSymbolSize;
				break;

			case TrueSymbologyType.PDF417:
			case TrueSymbologyType.PDF417Truncated:
			case TrueSymbologyType.MacroPDF417:
				format = BarcodeFormat.PDF_417;
				if (Options.PDF417ErrorCorrectionLevel != PDF417ErrorCorrectionLevel.Auto)
					hints[EncodeHintType.ERROR_CORRECTION] = (int)Options.PDF417ErrorCorrectionLevel;
				hints[EncodeHintType.PDF417_COMPACTION] = new ZXing.PDF417.Internal.Compaction[] {
					ZXing.PDF417.Internal.Compaction.AUTO, ZXing.PDF417.Internal.Compaction.TEXT,
					ZXing.PDF417.Internal.Compaction.NUMERIC, ZXing.PDF417.Internal.Compaction.BYTE }[(int)Options.PDF417CompactionMode];
				if (Options.PDF417UseManualSize)
					hints[EncodeHintType.PDF417_DIMENSIONS] = new ZXing.PDF417.Internal.Dimensions(Options.PDF417ColumnCount, Options.PDF417ColumnCount, Options.PDF417RowCount, Options.PDF417RowCount);
				else if (Options.PDF417MinimumColumnCount > 0)
					hints[EncodeHintType.PDF417_DIMENSIONS] = new ZXing.PDF417.Internal.Dimensions(Options.PDF417MinimumColumnCount, 30, 3, 90);
				if (symbologyType == TrueSymbologyType.PDF417Truncated)
					hints[EncodeHintType.PDF417_COMPACT] = true;
				if (symbologyType == TrueSymbologyType.MacroPDF417 || Options.PDF417CreateMacro)
				{
					var macro = new ZXing.PDF417.PDF417MacroMetadata();
					macro.FileId = Options.PDF417FileID.ToString();
					macro.SegmentIndex = Options.PDF417SegmentIndex;
					if (Options.PDF417LastSegment)
						macro.SegmentCount = Options.PDF417SegmentIndex + 1;
					hints[EncodeHintType.PDF417_MACRO_META_DATA] = macro;
				}
				break;

			case TrueSymbologyType.Code93:
				format = BarcodeFormat.CODE_93;
				break;

			case TrueSymbologyType.MSI:
				format = BarcodeFormat.MSI;
				break;

			default:
				throw new BarcodeException(symbologyType + " is not supported.");
		}

		if (symbologyType == TrueSymbologyType.GS1_QRCode || symbologyType == TrueSymbologyType.GS1_DataMatrix)
		{
			hints[EncodeHintType.GS1_FORMAT] = true;
			hints[EncodeHintType.DATA_MATRIX_COMPACT] = true;
			text = Code128Helper.ToGS1ElementString(text, true);
		}

		try
		{
			return new MultiFormatWriter().encode(text, format, 0, 0, hints);
		}
		catch (Exception ex)
		{
			throw new BarcodeException(ex.Message, ex);
		}
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		BitMatrix matrix = Encode();
		int module = NarrowBarWidth;

		if (IsLinear)
		{
			int x = 0;
			while (x < matrix.Width)
			{
				if (!matrix[x, 0])
				{
					x++;
					continue;
				}

				int start = x;
				while (x < matrix.Width && matrix[x, 0])
					x++;

				barRectangles.Add(new Rectangle(start * module, 0, (x - start) * module, BarHeight));
			}

			return new Size(matrix.Width * module, BarHeight);
		}

		for (int y = 0; y < matrix.Height; y++)
		{
			for (int x = 0; x < matrix.Width; x++)
			{
				if (matrix[x, y])
					barRectangles.Add(new Rectangle(x * module, y * module, module, module));
			}
		}

		return new Size(matrix.Width * module, matrix.Height * module);
	}
}
