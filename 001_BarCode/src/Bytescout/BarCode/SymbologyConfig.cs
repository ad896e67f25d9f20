/*
 * Holds drawing and encoding settings in a registry subkey named by the section given to the
 * constructor. Each property reads its option through Get with a fixed default and writes the
 * Options cache directly, and nothing is persisted until Save. Every option key equals its
 * property name, which lets Load find the property and convert the stored string to its type.
 * Renaming one side without the other leaves that value to be read lazily by Get.
 */
#region Usings / Using-выражения

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

#endregion

namespace Bytescout.BarCode
{
	public class SymbologyConfig : BaseConfig
	{
		#region Constructor / Конструктор

		/// <summary>
		/// There is no parameterless constructor, so every instance lives under RegistryKey plus a
		/// section. Two instances with the same section share registry values but keep separate
		/// caches.
		/// </summary>
		public SymbologyConfig(string section)
			: base(section)
		{
		}

		#endregion

		#region Common properties / Стандартные свойства

		public string Value
		{
			// StringConverter returns the stored text unchanged, and an absent value yields the
			// empty default.
			get { return Get<string>("Value", ""); }
			set { Options["Value"] = value; }
		}

		public string SupplementValue
		{
			get { return Get<string>("SupplementValue", ""); }
			set { Options["SupplementValue"] = value; }
		}

		public bool ShowCaption
		{
			// A stored "False" or "false" converts through BooleanConverter; any other text, such
			// as "0", makes Get cache true.
			get { return Get<bool>("ShowCaption", true); }
			set { Options["ShowCaption"] = value; }
		}

		public CaptionPosition CaptionPosition
		{
			// Enum options are parsed from their names by EnumConverter and written back as names
			// by Save. An unknown stored name makes Get cache the default, here Below.
			get { return Get<CaptionPosition>("CaptionPosition", CaptionPosition.Below); }
			set { Options["CaptionPosition"] = value; }
		}

		public CaptionAlignment CaptionAlignment
		{
			get { return Get<CaptionAlignment>("CaptionAlignment", CaptionAlignment.Near); }
			set { Options["CaptionAlignment"] = value; }
		}

		public string AdditionalCaption
		{
			get { return Get<string>("AdditionalCaption", ""); }
			set { Options["AdditionalCaption"] = value; }
		}

		public CaptionPosition AdditionalCaptionPosition
		{
			// Unlike CaptionPosition, an unset additional caption position reads as Above.
			get { return Get<CaptionPosition>("AdditionalCaptionPosition", CaptionPosition.Above); }
			set { Options["AdditionalCaptionPosition"] = value; }
		}

		public CaptionAlignment AdditionalCaptionAlignment
		{
			get { return Get<CaptionAlignment>("AdditionalCaptionAlignment", CaptionAlignment.Near); }
			set { Options["AdditionalCaptionAlignment"] = value; }
		}

		public int LeftMargin
		{
			// Margins default to 0 and are returned as stored, with no range check here, so a
			// stored "-5" comes back as -5.
			get { return Get<int>("LeftMargin", 0); }
			set { Options["LeftMargin"] = value; }
		}

		public int TopMargin
		{
			get { return Get<int>("TopMargin", 0); }
			set { Options["TopMargin"] = value; }
		}

		public int RightMargin
		{
			get { return Get<int>("RightMargin", 0); }
			set { Options["RightMargin"] = value; }
		}

		public int BottomMargin
		{
			get { return Get<int>("BottomMargin", 0); }
			set { Options["BottomMargin"] = value; }
		}
		
		public bool AddChecksum
		{
			get { return Get<bool>("AddChecksum", false); }
			set { Options["AddChecksum"] = value; }
		}

		public bool AddChecksumToCaption
		{
			get { return Get<bool>("AddChecksumToCaption", true); }
			// Defaults to true independently of AddChecksum, which defaults to false.
			set { Options["AddChecksumToCaption"] = value; }
		}

		public bool DrawQuietZones
		{
			get { return Get<bool>("DrawQuietZones", true); }
			set { Options["DrawQuietZones"] = value; }
		}
	
		public RotationAngle Angle
		{
			// Angle reads as Degrees0 when it is unset or when the stored name does not parse.
			get { return Get<RotationAngle>("Angle", RotationAngle.Degrees0); }
			set { Options["Angle"] = value; }
		}

		public int BarHeight
		{
			// BarHeight, NarrowBarWidth and WideToNarrowRatio all default to 0, so an unset size
			// reads as 0 and callers see no separate unset value.
			get { return Get<int>("BarHeight", 0); }
			set { Options["BarHeight"] = value; }
		}

		public int NarrowBarWidth
		{
			get { return Get<int>("NarrowBarWidth", 0); }
			set { Options["NarrowBarWidth"] = value; }
		}

		public int WideToNarrowRatio
		{
			get { return Get<int>("WideToNarrowRatio", 0); }
			set { Options["WideToNarrowRatio"] = value; }
		}

		public Color BackColor
		{
			// ColorConverter parses names such as "White" or component lists such as "255, 0, 0",
			// and Save writes whatever form ConvertToString produces.
			get { return Get<Color>("BackColor", Color.White); }
			set { Options["BackColor"] = value; }
		}

		public Color ForeColor
		{
			get { return Get<Color>("ForeColor", Color.Black); }
			set { Options["ForeColor"] = value; }
		}

		public Font CaptionFont
		{
			// The default is null, so the getter returns null until a font is set or a stored
			// value converts; FontConverter handles the string form.
			get { return Get<Font>("CaptionFont", null); }
			set { Options["CaptionFont"] = value; }
		}

		public Font AdditionalCaptionFont
		{
			get { return Get<Font>("AdditionalCaptionFont", null); }
			set { Options["AdditionalCaptionFont"] = value; }
		}

		public SmoothingMode SmoothingMode
		{
			// SmoothingMode and TextRenderingHint are GDI+ enums and go through EnumConverter like
			// the other enum options.
			get { return Get<SmoothingMode>("SmoothingMode", SmoothingMode.Default); }
			set { Options["SmoothingMode"] = value; }
		}

		public TextRenderingHint RenderingHint
		{
			get { return Get<TextRenderingHint>("RenderingHint", TextRenderingHint.SystemDefault); }
			set { Options["RenderingHint"] = value; }
		}

		public bool RoundDots
		{
			get { return Get<bool>("RoundDots", false); }
			set { Options["RoundDots"] = value; }
		}

		public int Resolution
		{
			// Defaults to 96, unlike most int options here, which default to 0.
			get { return Get<int>("Resolution", 96); }
			set { Options["Resolution"] = value; }
		}

		public bool PreserveMinReadableSize
		{
			get { return Get<bool>("PreserveMinReadableSize", true); }
			set { Options["PreserveMinReadableSize"] = value; }
		}
		
		#endregion


		#region Symbology-specific properties / Специализированные свойства

		public AztecErrorCorrectionLevel AztecErrorCorrectionLevel
		{
			// Options for other symbologies live in the same section too, and Save writes
			// whichever of them have been read or set.
			get { return Get<AztecErrorCorrectionLevel>("AztecErrorCorrectionLevel", AztecErrorCorrectionLevel.Level1); }
			set { Options["AztecErrorCorrectionLevel"] = value; }
		}

		public int AztecSymbolSize
		{
			get { return Get<int>("AztecSymbolSize", 0); }
			set { Options["AztecSymbolSize"] = value; }
		}

		public CodabarChecksumAlgorithm CodabarChecksumAlgorithm
		{
			// The Codabar checksum, start and stop options default to their Auto or Automatic
			// members.
			get { return Get<CodabarChecksumAlgorithm>("CodabarChecksumAlgorithm", CodabarChecksumAlgorithm.Auto); }
			set { Options["CodabarChecksumAlgorithm"] = value; }
		}

		public CodabarSpecialSymbol CodabarStartSymbol
		{
			get { return Get<CodabarSpecialSymbol>("CodabarStartSymbol", CodabarSpecialSymbol.Automatic); }
			set { Options["CodabarStartSymbol"] = value; }
		}

		public CodabarSpecialSymbol CodabarStopSymbol
		{
			get { return Get<CodabarSpecialSymbol>("CodabarStopSymbol", CodabarSpecialSymbol.Automatic); }
			set { Options["CodabarStopSymbol"] = value; }
		}

		public Code128Alphabet Code128Alphabet
		{
			get { return Get<Code128Alphabet>("Code128Alphabet", Code128Alphabet.ABCSetAuto); }
			set { Options["Code128Alphabet"] = value; }
		}

		public DataMatrixCompactionMode DataMatrixCompactionMode
		{
			// The DataMatrix options default to their Auto members.
			get { return Get<DataMatrixCompactionMode>("DataMatrixCompactionMode", DataMatrixCompactionMode.Auto); }
			set { Options["DataMatrixCompactionMode"] = value; }
		}

		public DataMatrixSize DataMatrixSize
		{
			get { return Get<DataMatrixSize>("DataMatrixSize", DataMatrixSize.Auto); }
			set { Options["DataMatrixSize"] = value; }
		}

		public bool DrawIntercharacterGap
		{
			get { return Get<bool>("DrawIntercharacterGap", true); }
			set { Options["DrawIntercharacterGap"] = value; }
		}

		public bool ISBNAutoCaption
		{
			get { return Get<bool>("ISBNAutoCaption", true); }
			set { Options["ISBNAutoCaption"] = value; }
		}

		public int PDF417ColumnCount
		{
			get { return Get<int>("PDF417ColumnCount", 0); }
			set { Options["PDF417ColumnCount"] = value; }
		}

		public PDF417CompactionMode PDF417CompactionMode
		{
			get { return Get<PDF417CompactionMode>("PDF417CompactionMode", PDF417CompactionMode.Auto); }
			set { Options["PDF417CompactionMode"] = value; }
		}

		public bool PDF417CreateMacro
		{
			get { return Get<bool>("PDF417CreateMacro", false); }
			set { Options["PDF417CreateMacro"] = value; }
		}
		
		public PDF417ErrorCorrectionLevel PDF417ErrorCorrectionLevel
		{
			get { return Get<PDF417ErrorCorrectionLevel>("PDF417ErrorCorrectionLevel", PDF417ErrorCorrectionLevel.Auto); }
			set { Options["PDF417ErrorCorrectionLevel"] = value; }
		}

		public int PDF417FileID
		{
			get { return Get<int>("PDF417FileID", 0); }
			set { Options["PDF417FileID"] = value; }
		}

		public bool PDF417LastSegment
		{
			// PDF417LastSegment defaults to true, while PDF417CreateMacro defaults to false.
			get { return Get<bool>("PDF417LastSegment", true); } 
			set { Options["PDF417LastSegment"] = value; }
		}

		public int PDF417MinimumColumnCount
		{
			get { return Get<int>("PDF417MinimumColumnCount", 0); }
			set { Options["PDF417MinimumColumnCount"] = value; }
		}
		public int PDF417RowCount
		{
			get { return Get<int>("PDF417RowCount", 0); }
			set { Options["PDF417RowCount"] = value; }
		}

		public int PDF417SegmentIndex
		{
			get { return Get<int>("PDF417SegmentIndex", 0); } 
			set { Options["PDF417SegmentIndex"] = value; }
		}

		public bool PDF417UseManualSize
		{
			get { return Get<bool>("PDF417UseManualSize", false); }
			set { Options["PDF417UseManualSize"] = value; }
		}

		public QREncodeHint QREncodeHint
		{
			get { return Get<QREncodeHint>("QREncodeHint", QREncodeHint.AVOID_SPEC_CHARS); }
			set { Options["QREncodeHint"] = value; }
		}

		public QRErrorCorrectionLevel QRErrorCorrectionLevel
		{
			get { return Get<QRErrorCorrectionLevel>("QRErrorCorrectionLevel", QRErrorCorrectionLevel.ErrorCorrectionLevelDefault); }
			set { Options["QRErrorCorrectionLevel"] = value; }
		}

		public int QRVersion
		{
			// QRVersion is a plain int, so any integer string parses: "7" gives 7.
			get { return Get<int>("QRVersion", 0); }
			set { Options["QRVersion"] = value; }
		}

		public bool ShowStartStop
		{
			get { return Get<bool>("ShowStartStop", false); }
			set { Options["ShowStartStop"] = value; }
		}

		public int SupplementSpace
		{
			// Non-zero default: 5 is returned when nothing is stored.
			get { return Get<int>("SupplementSpace", 5); }
			set { Options["SupplementSpace"] = value; }
		}

		public int GS1ExpandedStackedSegmentsNumber
		{
			get { return Get<int>("GS1ExpandedStackedSegmentsNumber", 4); }
			set { Options["GS1ExpandedStackedSegmentsNumber"] = value; }
		}

		public bool MaxiCodeEnableCustomWidth
		{
			get { return Get<bool>("MaxiCodeEnableCustomWidth", true); }
			set { Options["MaxiCodeEnableCustomWidth"] = value; }
		}

		public int MaxiCodeMode
		{
			// MaxiCodeMode is an int with default 4 rather than an enum, so Int32Converter accepts
			// any number and no set of allowed modes is checked here.
			get { return Get<int>("MaxiCodeMode", 4); }
			set { Options["MaxiCodeMode"] = value; }
		}

		public MSIChecksumAlgorithm MSIChecksumAlgorithm
		{
			get { return Get<MSIChecksumAlgorithm>("MSIChecksumAlgorithm", MSIChecksumAlgorithm.Common); }
			set { Options["MSIChecksumAlgorithm"] = value; }
		}

		public TelepenAlphabet TelepenAlphabet
		{
			get { return Get<TelepenAlphabet>("TelepenAlphabet", TelepenAlphabet.NumericCompatible); }
			set { Options["TelepenAlphabet"] = value; }
		}

		public string ISBNCaptionTemplate
		{
			get { return Get<string>("ISBNCaptionTemplate", ""); }
			set { Options["ISBNCaptionTemplate"] = value; }
		}

		public bool ITF14OnlyHorizontalBearerBar
		{
			get { return Get<bool>("ITF14OnlyHorizontalBearerBar", false); }
			set { Options["ITF14OnlyHorizontalBearerBar"] = value; }
		}

		public PZNType PZNType
		{
			// PZNType reads as PZN80 when nothing valid is stored.
			get { return Get<PZNType>("PZNType", PZNType.PZN80); }
			set { Options["PZNType"] = value; }
		}
		#endregion
	}
}
