using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;

namespace Bytescout.BarCode
{
	/// <summary>
	/// A class to control some aspect of symbologies appearance and look.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SymbologyOptions : ICloneable, IBarcodeOptions
	{
		/// <summary>
		/// Creates a clone of the current <see cref="SymbologyOptions"/> instance.
		/// </summary>
		/// <returns>A clone of the current <see cref="SymbologyOptions"/> instance.</returns>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show start and stop symbology symbols in caption text.
		/// </summary>
		[Description("A value indicating whether to show start and stop symbology symbols in caption text.")]
		public bool ShowStartStop
		{
			get { return showStartStop; }
			set { showStartStop = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw intercharacter gaps.
		/// </summary>
		[Description("A value indicating whether to draw intercharacter gaps.")]
		public bool DrawIntercharacterGap
		{
			get { return drawIntercharacterGap; }
			set { drawIntercharacterGap = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the space (in pixels) between main and supplemental barcode.
		/// </summary>
		[Description("The space (in pixels) between main and supplemental barcode.")]
		public int SupplementSpace
		{
			get { return supplementSpace; }
			set { supplementSpace = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the encoding (code page) used for raw text encoding into barcode.
		/// </summary>
		public Encoding Encoding
		{
			get { return encoding; }
			set { encoding = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the code page used for raw text encoding into barcode.
		/// </summary>
		public int TextEncodingCodePage
		{
			get { return encoding.CodePage; }
			set { encoding = Encoding.GetEncoding(value); FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use UTF8 encoding during text encoding into barcode.
		/// </summary>
		public bool TextEncodingUseUTF8
		{
			get { return object.Equals(encoding, Encoding.UTF8); }
			set { encoding = value ? Encoding.UTF8 : Encoding.Default; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a hint to use when encoding non-alphanumeric data while creating QR Code barcodes.
		/// </summary>
		[Description("A hint to use when encoding non-alphanumeric data while creating QR Code barcodes.")]
		public QREncodeHint QREncodeHint
		{
			get { return qrEncodeHint; }
			set { qrEncodeHint = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets an error correction level for QR Code barcodes.
		/// </summary>
		[Description("An error correction level for QR Code barcodes.")]
		public QRErrorCorrectionLevel QRErrorCorrectionLevel
		{
			get { return qrErrorCorrectionLevel; }
			set { qrErrorCorrectionLevel = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a minimum version (size) for QR Code barcodes. Should be in [0..40] range.
		/// </summary>
		[Description("A minimum version (size) for QR Code barcodes. Should be in [0..40] range.")]
		public int QRVersion
		{
			get { return qrVersion; }
			set
			{
				if (value < 0 || value > 40)
					throw new BarcodeException(ResourceStrings.GetString("", 60420));
				qrVersion = value;
				FireChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets the algorithm to use for Codabar symbology checksum calculation.
		/// </summary>
		[Description("The algorithm to use for Codabar symbology checksum calculation.")]
		public CodabarChecksumAlgorithm CodabarChecksumAlgorithm
		{
			get { return codabarChecksumAlgorithm; }
			set { codabarChecksumAlgorithm = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the symbol to use as stop symbol in Codabar symbology.
		/// </summary>
		[Description("The symbol to use as stop symbol in Codabar symbology.")]
		public CodabarSpecialSymbol CodabarStopSymbol
		{
			get { return codabarStopSymbol; }
			set { codabarStopSymbol = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the symbol to use as start symbol in Codabar symbology.
		/// </summary>
		[Description("The symbol to use as start symbol in Codabar symbology.")]
		public CodabarSpecialSymbol CodabarStartSymbol
		{
			get { return codabarStartSymbol; }
			set { codabarStartSymbol = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the alphabet to use for Code 128 symbology.
		/// </summary>
		[Description("The alphabet to use for Code 128 symbology.")]
		public Code128Alphabet Code128Alphabet
		{
			get { return code128Alphabet; }
			set { code128Alphabet = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the alphabet to use for Telepen symbology.
		/// </summary>
		[Description("The alphabet to use for Telepen symbology.")]
		public TelepenAlphabet TelepenAlphabet
		{
			get { return telepenAlphabet; }
			set { telepenAlphabet = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a minimum data column count for PDF417 barcodes.
		/// </summary>
		[Description("A minimum data column count for PDF417 barcodes.")]
		public int PDF417MinimumColumnCount
		{
			get { return pdf417MinimumColumnCount; }
			set { pdf417MinimumColumnCount = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the exact data column count for PDF417 barcodes.
		/// </summary>
		[Description("The exact data column count for PDF417 barcodes.")]
		public int PDF417ColumnCount
		{
			get { return pdf417ColumnCount; }
			set { pdf417ColumnCount = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the exact data row count for PDF417 barcodes.
		/// </summary>
		[Description("The exact data row count for PDF417 barcodes.")]
		public int PDF417RowCount
		{
			get { return pdf417RowCount; }
			set { pdf417RowCount = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether PDF417 barcodes should use exact row and column count set by RowCount and ColumnCount or automatically calculated size (with limitation for a minimal column count).
		/// </summary>
		[Description("A value indicating whether PDF417 barcodes should use exact row and column count set by RowCount and ColumnCount or automatically calculated size (with limitation for a minimal column count).")]
		public bool PDF417UseManualSize
		{
			get { return pdf417UseManualSize; }
			set { pdf417UseManualSize = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a compaction mode to use while creating barcodes of PDF417 family.
		/// </summary>
		[Description("A compaction mode to use while creating barcodes of PDF417 family.")]
		public PDF417CompactionMode PDF417CompactionMode
		{
			get { return pdf417CompactionMode; }
			set { pdf417CompactionMode = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets an error correction level for PDF417 barcodes.
		/// </summary>
		[Description("An error correction level for PDF417 barcodes.")]
		public PDF417ErrorCorrectionLevel PDF417ErrorCorrectionLevel
		{
			get { return pdf417ErrorCorrectionLevel; }
			set { pdf417ErrorCorrectionLevel = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to create PDF417 barcode as part of Macro PDF417 sequence.
		/// </summary>
		[Description("Whether to create PDF417 barcode as part of Macro PDF417 sequence.")]
		public bool PDF417CreateMacro
		{
			get { return pdf417CreateMacro; }
			set { pdf417CreateMacro = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the file ID value for Macro PDF417 barcodes. Should be in [0..899] range.
		/// </summary>
		[Description("File ID value for Macro PDF417 barcodes. Should be in [0..899] range.")]
		public int PDF417FileID
		{
			get { return pdf417FileID; }
			set
			{
				int cluster = value / 1000;
				int item = value % 1000;
				if (cluster < 0 || cluster > 899 || item < 0 || item > 899)
					throw new BarcodeException(ResourceStrings.GetString("", 59524));
				pdf417FileID = value;
				FireChanged(this);
			}

		}
		/// <summary>
		/// Gets or sets the segment Index value for current Macro PDF417 barcode. Should be in [0..99998] range.
		/// </summary>
		[Description("Segment Index value for current Macro PDF417 barcode. Should be in [0..99998] range.")]
		public int PDF417SegmentIndex
		{
			get { return pdf417SegmentIndex; }
			set
			{
				if (value < 0 || value > 99998)
					throw new BarcodeException(ResourceStrings.GetString("", 59727));
				pdf417SegmentIndex = value;
				FireChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether currenrt Macro PDF 417 barcode should be marked as last segment of sequence.
		/// </summary>
		[Description("Whether current Macro PDF 417 barcode should be marked as last segment of sequence.")]
		public bool PDF417LastSegment
		{
			get { return pdf417LastSegment; }
			set { pdf417LastSegment = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the symbol size for Data Matrix barcodes.
		/// </summary>
		[Description("A the symbol size for Data Matrix barcodes.")]
		public DataMatrixSize DataMatrixSize
		{
			get { return dataMatrixSize; }
			set { dataMatrixSize = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a compaction mode to use while creating Data Matrix barcodes.
		/// </summary>
		[Description("A compaction mode to use while creating Data Matrix barcodes.")]
		public DataMatrixCompactionMode DataMatrixCompactionMode
		{
			get { return dataMatrixCompactionMode; }
			set { dataMatrixCompactionMode = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets an alternative Reed-Solomon error correction for DataMatrix barcodes of 144x144 size, for compatibility with some hardware barcode scanners.
		/// </summary>
		[Description("Alternative Reed-Solomon error correction for DataMatrix barcodes of 144x144 size, for compatibility with some hardware barcode scanners.")]
		public bool DataMatrixAlternativeReedSolomonCorrectionFor144x144Size
		{
			get { return dataMatrixAlternativeReedSolomonCorrectionFor144x144Size; }
			set { dataMatrixAlternativeReedSolomonCorrectionFor144x144Size = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a compaction mode to use while creating Aztec barcodes.
		/// </summary>
		[Description("A compaction mode to use while creating Aztec barcodes.")]
		public AztecCompactionMode AztecCompactionMode
		{
			get { return aztecCompactionMode; }
			set { aztecCompactionMode = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw auto created additional caption when encoding barcodes using ISBN symbology.
		/// </summary>
		[Description("A value indicating whether to draw auto created additional caption when encoding barcodes using ISBN symbology.")]
		public bool ISBNAutoCaption
		{
			get { return isbnAutoCaption; }
			set { isbnAutoCaption = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the ISBN caption template.
		/// </summary>
		[Description("The ISBN caption template.")]
		public string ISBNCaptionTemplate
		{
			get { return isbnCaptionTemplate; }
			set { isbnCaptionTemplate = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets an error correction level for Aztec Code barcodes.
		/// </summary>
		[Description("An error correction level for Aztec Code barcodes.")]
		public AztecErrorCorrectionLevel AztecErrorCorrectionLevel
		{
			get { return aztecErrorCorrectionLevel; }
			set { aztecErrorCorrectionLevel = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a minimum size for Aztec Code barcodes. Should be in [0..36] range.
		/// </summary>
		[Description("A minimum size for Aztec Code barcodes. Should be in [0..36] range.")]
		public int AztecSymbolSize
		{
			get { return aztecSymbolSize; }
			set
			{
				if (value < 0 || value > 36)
					throw new BarcodeException(ResourceStrings.GetString("", 59569));
				aztecSymbolSize = value;
				FireChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets the number of segments in line for GS1 DataBar Expanded Stacked symbology.
		/// </summary>
		[Description("The number of segments in line for GS1 DataBar Expanded Stacked symbology.")]
		public int GS1ExpandedStackedSegmentsNumber
		{
			get { return gs1ExpandedStackedSegmentsNumber; }
			set
			{
				if (value % 2 != 0)
					value--;
				if (value < 2)
					value = 2;
				if (value > 20)
					value = 20;
				gs1ExpandedStackedSegmentsNumber = value;
				FireChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets the MaxiCode mode.
		/// </summary>
		[Description("The MaxiCode mode.")]
		public byte MaxiCodeMode
		{
			get { return maxiCodeMode; }
			set { maxiCodeMode = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use custom width for MaxiCode barcodes.
		/// </summary>
		public bool MaxiCodeEnableCustomWidth
		{
			get { return maxicodeEnableCustomWidth; }
			set { maxicodeEnableCustomWidth = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the algorithm to use for MSI symbology checksum calculation.
		/// </summary>
		[Description("The algorithm to use for MSI symbology checksum calculation.")]
		public MSIChecksumAlgorithm MSIChecksumAlgorithm
		{
			get { return msiChecksumAlgorithm; }
			set { msiChecksumAlgorithm = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether ITF-14 symbology has only horizontal bearer bar or surrounding bars.
		/// </summary>
		[Description("A value indicating whether ITF-14 symbology has only horizontal bearer bar or surrounding bars.")]
		public bool OnlyHorizontalBearerBar
		{
			get { return onlyHorizontalBearerBar; }
			set { onlyHorizontalBearerBar = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets the type of PZN symbology.
		/// </summary>
		[Description("The type of PZN symbology.")]
		public PZNType PZNType
		{
			get { return pznType; }
			set { pznType = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets whether PharmaCode symbology is two-tracks.
		/// </summary>
		public bool PharmaCodeTwoTrack
		{
			get { return pharmaCodeTwoTrack; }
			set { pharmaCodeTwoTrack = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets whether PharmaCode symbology is have a supplementary code.
		/// </summary>
		public bool PharmaCodeSupplementaryCode
		{
			get { return pharmaCodeSupplementaryCode; }
			set { pharmaCodeSupplementaryCode = value; FireChanged(this); }
		}
		/// <summary>
		/// Gets or sets pharma code supplementary code bar color.
		/// </summary>
		public System.Drawing.Color PharmaCodeSupplementaryBarColor
		{
			get { return pharmaCodeSupplementaryBarColor; }
			set
			{
				pharmaCodeSupplementaryBarColor = value;
				FireChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets whether PharmaCode symbology is smaller.
		/// </summary>
		public bool PharmaCodeMiniature
		{
			get { return pharmaCodeMiniature; }
			set { pharmaCodeMiniature = value; FireChanged(this); }
		}

		/// <summary>
		/// Gets or sets whether EAN symbologies draw a quiet zone indicator.
		/// </summary>
		public bool EANDrawQuietZoneIndicator
		{
			get { return eanDrawQuietZoneIndicator; }
			set { eanDrawQuietZoneIndicator = value; FireChanged(this); }
		}

		public event EventHandler Changed;
		protected virtual void FireChanged(object sender)
		{
			EventHandler changed = Changed;
			if (changed != null)
				changed(sender, null);
		}

		bool showStartStop;
		bool drawIntercharacterGap = true;
		int supplementSpace = 5;
		Encoding encoding = Encoding.Default;
		QREncodeHint qrEncodeHint;
		QRErrorCorrectionLevel qrErrorCorrectionLevel;
		int qrVersion;
		CodabarChecksumAlgorithm codabarChecksumAlgorithm;
		CodabarSpecialSymbol codabarStopSymbol;
		CodabarSpecialSymbol codabarStartSymbol;
		Code128Alphabet code128Alphabet;
		TelepenAlphabet telepenAlphabet = TelepenAlphabet.Auto;
		int pdf417MinimumColumnCount;
		int pdf417ColumnCount;
		int pdf417RowCount;
		bool pdf417UseManualSize;
		PDF417CompactionMode pdf417CompactionMode = PDF417CompactionMode.Auto;
		PDF417ErrorCorrectionLevel pdf417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel.Auto;
		bool pdf417CreateMacro;
		int pdf417FileID;
		int pdf417SegmentIndex;
		bool pdf417LastSegment = true;
		DataMatrixSize dataMatrixSize;
		DataMatrixCompactionMode dataMatrixCompactionMode = DataMatrixCompactionMode.Auto;
		bool dataMatrixAlternativeReedSolomonCorrectionFor144x144Size;
		AztecErrorCorrectionLevel aztecErrorCorrectionLevel;
		int aztecSymbolSize;
		AztecCompactionMode aztecCompactionMode = AztecCompactionMode.Auto;
		bool isbnAutoCaption = true;
		string isbnCaptionTemplate = string.Empty;
		int gs1ExpandedStackedSegmentsNumber = 4;
		internal byte maxiCodeMode = 4;
		bool maxicodeEnableCustomWidth = true;
		MSIChecksumAlgorithm msiChecksumAlgorithm = MSIChecksumAlgorithm.Modulo10;
		bool onlyHorizontalBearerBar;
		PZNType pznType = PZNType.PZN8;
		bool pharmaCodeTwoTrack;
		bool pharmaCodeSupplementaryCode;
		System.Drawing.Color pharmaCodeSupplementaryBarColor = System.Drawing.Color.Magenta;
		bool pharmaCodeMiniature;
		bool eanDrawQuietZoneIndicator;
	}
}
