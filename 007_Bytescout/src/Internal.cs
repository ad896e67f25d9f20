/*
 * Declares internal interfaces, enums, delegates and small structs, none with method bodies. The
 * interfaces are contracts for block reading, data transforms, stream loading, node chains and
 * document access. The enums are numbered codes for content operators, image box tags, filter
 * steps and various states. Many enums start at 1 or skip values, so default(T), which is 0, can
 * be unnamed, and several give two names to one value. The structs are plain field holders, and
 * only NativeRecord carries marshaling attributes.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Receives its DecodeContext through Initialize. ReadBlock and GetBlockSize each work on a byte
/// array supplied by the caller and return an int.
/// </summary>
internal interface IBlockReader
{
	void Initialize(DecodeContext context);
	string Label { get; }
	int ReadBlock(byte[] buffer, int offset);
	int GetBlockSize(byte[] buffer);
}

/// <summary>
/// Takes input either one byte or one block at a time. ProcessByte and TransformBlock write into a
/// caller-supplied output array at the given offset and return an int, and SetFrame switches a
/// Frame on or off.
/// </summary>
internal interface IDataTransform
{
	string Title { get; }
	DataBlock GetBuffer();
	void SetFrame(bool enabled, Frame frame);
	int ReadPosition();
	void WriteByte(byte value);
	void WriteBlock(byte[] buffer, int offset, int count);
	int ProcessByte(byte value, byte[] output, int outputOffset);
	int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	int ReadInto(byte[] output, int offset);
	byte[] ToArray();
	int SeekTo(int position);
	int Advance(int count);
	void Finish();
}

internal interface IChunkWriter
{
	void Append(byte[] data);
	void WriteAt(long position, byte[] data);
}

internal interface IByteSink
{
	void Push(byte[] data);
	void Emit(byte[] data);
}

internal enum ProcessingState
{
	Idle = 0,
	Running = 1,
	Paused = 2,
	Stopped = 3,
}

internal interface IOptionsParser
{
	OptionSet Parse(IDictionary options);
}

internal interface IStreamLoader
{
	void Load(Stream stream);
	/// <summary>
	/// Marked [Obsolete] with no message and no error flag, so each use of ReadLegacy is flagged as
	/// a warning rather than an error and still builds.
	/// </summary>
	[Obsolete]
	object ReadLegacy();
}

internal interface IStreamProvider
{
	Stream Open();
}

internal interface IValueSource
{
	BitFlag Flag { get; }
	object Value { get; }
	IStreamProvider Resolve(SourceRef source);
}

internal interface IByteProvider
{
	byte[] GetBytes();
}

internal interface IStyleResolver
{
	ResolvedStyle Resolve(SourceRef source, DecodeContext context);
}

internal interface IRecordBuilder
{
	BuiltRecord Build(PdfName2 name, BitFlag flag, byte[] data);
}

internal interface IDescribed
{
	string Description { get; }
}

/// <summary>
/// Values are sparse: 0, 1, 8, 13 to 15 and 17 to 19 have no name. Casting one of those gives an
/// unnamed StatusCode, and Enum.IsDefined returns false for it.
/// </summary>
internal enum StatusCode
{
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
	Code7 = 7,
	Code9 = 9,
	Code10 = 10,
	Code11 = 11,
	Code12 = 12,
	Code16 = 16,
	Code20 = 20,
	Code21 = 21,
	Code22 = 22,
	Code23 = 23,
	Code24 = 24,
	Code25 = 25,
	Code26 = 26,
	Code27 = 27,
	Code28 = 28,
	Code29 = 29,
	Code30 = 30,
	Code31 = 31,
	Code32 = 32,
}

/// <summary>
/// Backed by byte. High is 128 (bit 7) and Low is 64 (bit 6), each a single bit that a mask can
/// test.
/// </summary>
internal enum BitLevel : byte
{
	High = 128,
	Low = 64,
}

internal enum CountOption : byte
{
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
	/// <summary>
	/// Backed by byte. Values run 0 to 3 and then jump to 32, with nothing named in between.
	/// </summary>
	ThirtyTwo = 32,
}

internal enum ToggleOption
{
	Enabled = 1,
}

internal interface IResettable
{
	void Reset();
}

internal interface IStreamHolder : INode
{
	Stream OpenStream();
}

/// <summary>
/// Has the same GetNext shape as IChainedTarget, so one public GetNext method on a class satisfies
/// both interfaces.
/// </summary>
internal interface IChainedSource : INode
{
	INode GetNext();
}

internal interface IChainedTarget : INode
{
	INode GetNext();
}

internal interface ISizedSource : INode
{
	int Length { get; }
	INode Slice(int index, bool flag);
}

internal interface IWrappedSource : INode
{
	INode Unwrap();
}

/// <summary>
/// Base of the node interfaces above; each of them inherits GetHandle, which yields a NodeBase.
/// </summary>
internal interface INode
{
	NodeBase GetHandle();
}

internal interface ITextProvider
{
	string GetText();
}

internal enum TokenKind
{
	Empty = 0,
	Begin = 1,
	Continue = 2,
	End = 3,
	Pending = 4,
	Failed = 5,
	Complete = 6,
}

/// <summary>
/// GetPage is overloaded, with one form taking a PdfDictionary2 and the other an int index. The
/// argument type selects the overload.
/// </summary>
internal interface IDocumentAccessor
{
	Bytescout.PDF.Page GetPage(PdfDictionary2 dictionary);
	Bytescout.PDF.Page GetPage(int index);
	PdfArray GetAnnotation(string name);
	void AddField(Bytescout.PDF.Field field);
	void RemoveField(Bytescout.PDF.Field field);
	string RegisterFont(Bytescout.PDF.Font font);
	PdfDictionary2 FindPage(string name);
	PdfString GetForm();
}

/// <summary>
/// ChangeCallback and ReportCallback have the same signature but are distinct delegate types, so an
/// instance of one cannot be assigned to the other without wrapping it.
/// </summary>
internal delegate void ChangeCallback(object sender);

internal delegate void ReportCallback(object sender);

internal enum DecodeStep
{
	Unknown = 0,
	Markup = 1,
	Highlight = 2,
	Underline = 3,
	Squiggly = 4,
	StrikeOut = 5,
	RC = 6,
}

internal interface IRanked
{
	string Name { get; }
	int ComponentCount { get; }
}

internal enum EncodingKind
{
	Input = 0,
	Display = 1,
	Output = 2,
	ColorSpace = 3,
}

internal enum SortOrder
{
	Gray = 0,
	Rgb = 1,
	Cmyk = 2,
	Lab = 3,
}

/// <summary>
/// OpenMode and AccessMode both start at 1, so their default value of 0 is unnamed.
/// </summary>
internal enum OpenMode
{
	Read = 1,
	Write = 2,
}

internal enum AccessMode
{
	Shared = 1,
	Exclusive = 2,
}

/// <summary>
/// No member has the value 1, and the default value of 0 is Sampled.
/// </summary>
internal enum MarkerKind
{
	Sampled = 0,
	Exponential = 2,
	Stitching = 3,
	PostScript = 4,
}

/// <summary>
/// Members name content operators; Type selects the kind, and values must stay stable once
/// serialized.
/// </summary>
internal enum ObjectKind
{
	BeginCompatibility = 0,
	BeginMarkedContent = 1,
	BeginMarkedContentWithProperties = 2,
	BeginText = 3,
	CharSpacing = 4,
	Clip = 5,
	ClipEvenOdd = 6,
	CloseFillStroke = 7,
	CloseFillStrokeEvenOdd = 8,
	ClosePath = 9,
	CloseStroke = 10,
	CurveToY = 11,
	EndCompatibility = 12,
	EndMarkedContent = 13,
	EndPath = 14,
	EndText = 15,
	Fill = 16,
	FillEvenOdd = 17,
	FillStroke = 18,
	FillStrokeEvenOdd = 19,
	Font = 20,
	GlyphWidth = 21,
	HorizontalScaling = 22,
	InlineImage = 23,
	Leading = 24,
	MarkedPoint = 25,
	MarkedPointWithProperties = 26,
	MoveText = 27,
	MoveTextLeading = 28,
	MoveTextSetLeading = 29,
	NextLine = 30,
	NextLineShowText = 31,
	NextLineShowTextSpacing = 32,
	OperationBezierCurve = 33,
	OperationBezierCurveV = 34,
	OperationCurveTo = 35,
	OperationDashPattern = 36,
	OperationFlatness = 37,
	OperationGraphicsState = 38,
	OperationGraphicsStateRestore = 39,
	OperationGraphicsStateSave = 40,
	OperationLine = 41,
	OperationLineCap = 42,
	OperationLineJoin = 43,
	OperationLineWidth = 44,
	OperationMiterLimit = 45,
	OperationMove = 46,
	OperationPath = 47,
	OperationRenderingIntent = 48,
	Rectangle = 49,
	RenderMode = 50,
	RestoreState = 51,
	Rise = 52,
	SaveState = 53,
	SetCharSpacing = 54,
	SetFillCmyk = 55,
	SetFillColor = 56,
	SetFillColorN = 57,
	SetFillColorSpace = 58,
	SetFillGray = 59,
	SetFillRgb = 60,
	SetFont = 61,
	SetHorizontalScale = 62,
	SetLeading = 63,
	SetRenderMode = 64,
	SetRise = 65,
	SetStrokeCmyk = 66,
	SetStrokeColor = 67,
	SetStrokeColorN = 68,
	SetStrokeColorSpace = 69,
	SetStrokeGray = 70,
	SetStrokeRgb = 71,
	SetTextMatrix = 72,
	SetWordSpacing = 73,
	ShadingOperator = 74,
	ShowText = 75,
	ShowTextArray = 76,
	Stroke = 77,
	TextMatrix = 78,
	Type3GlyphMetrics = 79,
	Unknown = 80,
	WordSpacing = 81,
	XObject = 82,
	XObjectOperator = 83,
	/// <summary>
	/// Reuses OperationCurveTo's value of 35, so the two names compare equal and a stored 35 reads
	/// back as either. A switch also cannot list them as separate cases.
	/// </summary>
	ConcatMatrix = 35,
}

/// <summary>
/// Serialize and Deserialize both take a MemoryStream, so objects are written to and read from
/// in-memory buffers only.
/// </summary>
internal interface IStreamedObject
{
	void Serialize(MemoryStream stream);
	void Deserialize(MemoryStream stream);
	ObjectKind Type { get; }
}

internal enum ConnectionKind
{
	Closed = 0,
	Opening = 1,
	Open = 2,
	Closing = 3,
}

/// <summary>
/// Starts at 1, so default(ScaleLevel), which is 0, has no name.
/// </summary>
internal enum ScaleLevel
{
	ExtGState = 1,
	ColorSpace = 2,
	Pattern = 3,
	Shading = 4,
	XObject = 5,
	Font = 6,
	Properties = 7,
}

internal enum ReadMode
{
	None = 0,
	RC4 = 1,
	AESV2 = 2,
	AESV3 = 3,
}

/// <summary>
/// String and strings are aliases of Off (0), and Content and contents are aliases of On (1).
/// Aliased names compare equal, and ToString on 0 or 1 may return any of its names.
/// </summary>
internal enum ToggleState
{
	Off = 0,
	On = 1,
	String = 0,
	strings = 0,
	Content = 1,
	contents = 1,
}

internal delegate void EventCallback(object sender, TextHolder text);

internal delegate void CompletionCallback(object sender);

internal delegate void CancelCallback(object sender);

internal delegate void ErrorCallback(object sender);

internal delegate void ProgressCallback(object sender);

internal delegate void DataCallback(object sender, ItemEventArgs args);

/// <summary>
/// Unspecified takes 0, so each navigation member is one higher than its namesake in NamedActions.
/// NextPage is 1 here but 0 there, so a direct cast from NamedActions.NextPage gives Unspecified.
/// </summary>
internal enum LoadState
{
	Unspecified = 0,
	NextPage = 1,
	PreviousPage = 2,
	FirstPage = 3,
	LastPage = 4,
	Go = 5,
}

/// <summary>
/// Copying this struct copies the Data reference, not the array, so every copy reads and changes
/// the same bytes.
/// </summary>
internal struct ByteBuffer
{
	public byte[] Data;
	public int Offset;
	public int Column;
	public int index;
}

internal enum SlotKind
{
	None = 0,
	SymbolDictionary = 1,
	Bitmap = 2,
	BitmapArray = 3,
	Components = 4,
}

/// <summary>
/// Codestream repeats ContiguousCodestream's value, so the two names compare equal. Tag20 and Tag21
/// use the small values 1 and 2 among the large ones.
/// </summary>
internal enum TagKind
{
	Signature = 1783636000,
	FileType = 1718909296,
	Jp2Header = 1785737832,
	ImageHeader = 1768449138,
	Tag5 = 1651532643,
	ColourSpecification = 1668246642,
	Tag7 = 1885564018,
	Tag8 = 1668112752,
	Tag9 = 1667523942,
	Resolution = 1919251232,
	Tag11 = 1919251299,
	DisplayResolution = 1919251300,
	ContiguousCodestream = 1785737827,
	Tag14 = 1785737833,
	Tag15 = 2020437024,
	Tag16 = 1970628964,
	UuidInfo = 1969843814,
	Tag18 = 1969451892,
	Tag19 = 1970433056,
	Tag20 = 1,
	Codestream = 1785737827,
	Tag21 = 2,
}

internal enum LevelMode
{
	SignificancePropagation = 0,
	MagnitudeRefinement = 1,
	Cleanup = 2,
}

/// <summary>
/// Members are listed out of numeric order, which does not change their values, and
/// default(Category) is None.
/// </summary>
internal enum Category
{
	Code19 = 19,
	None = 0,
	Code9 = 9,
	Code14 = 14,
	Code17 = 17,
	Code18 = 18,
}

/// <summary>
/// Has no [Flags] attribute, yet Value7 equals Value1 | Value2 | Value4, and an unnamed combination
/// such as 3 prints as a number. Value1Alias and Value2Alias equal Value1 and Value2.
/// </summary>
internal enum Flags
{
	None = 0,
	Value1 = 1,
	Value2 = 2,
	Value7 = 7,
	Value1Alias = 1,
	Value2Alias = 2,
	Value4 = 4,
	Value128 = 128,
}

/// <summary>
/// Width and Planes are 16-bit, so values above 32767 do not fit.
/// </summary>
internal struct ImageSize
{
	public short Width;
	public short Planes;
	public int Size;
}

internal enum RecordTag
{
	Bilevel = 0,
	YCbCr1 = 1,
	YCbCr2 = 3,
	YCbCr3 = 4,
	PhotoYcc = 9,
	Cmy = 11,
	Cmyk = 12,
	Ycck = 13,
	CieLab = 14,
	Srgb = 16,
	Greyscale = 17,
	Sycc = 18,
	Value19 = 19,
	ESrgb = 20,
	RommRgb = 21,
	YPbPr112560 = 22,
	YPbPr125050 = 23,
	ESycc = 24,
}

internal struct ValidityInfo
{
	public bool IsValid;
	public int Value;
}

internal interface ICharClassifier
{
	int GetCharWidth(char value);
}

/// <summary>
/// Fields are laid out in declaration order: five ints, then eight single bytes, then Text inline.
/// CharSet.Auto chooses the character width of Text when marshaling.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct NativeRecord
{
	public int Value1;
	public int Value2;
	public int Value3;
	public int Value4;
	public int Value5;
	public byte Flag1;
	public byte Flag2;
	public byte Flag3;
	public byte Flag4;
	public byte Flag5;
	public byte Flag6;
	public byte Flag7;
	public byte Flag8;
	/// <summary>
	/// Text is marshaled as a fixed inline buffer of 32 characters that includes the terminating
	/// null. At most 31 characters survive, and longer strings are truncated.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string Text;
}

/// <summary>
/// Unknown is 0 and is therefore the default. Of the remaining members, only Flate and LZW have
/// both a decode and an encode step.
/// </summary>
internal enum StepKind
{
	Unknown = 0,
	FlateDecode = 1,
	FlateEncode = 2,
	LZWDecode = 3,
	LZWEncode = 4,
	ASCIIHexDecode = 5,
	RLEEncode = 6,
	DCTDecode = 7,
	PNGEncode = 8,
	TIFFEncode = 9,
}

internal interface IChainNode
{
	int Index { get; set; }
	IChainNode Clone();
	void Subscribe(WriteContext context);
	void Bind(CrossRefBuilder builder);
}
