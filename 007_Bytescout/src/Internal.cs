using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

internal interface IBlockReader
{
	void Initialize(DecodeContext context);
	string Label { get; }
	/// <summary>
	/// Returns a count; callers use it to advance offset within buffer.
	/// </summary>
	int ReadBlock(byte[] buffer, int offset);
	int GetBlockSize(byte[] buffer);
}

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
	/// Kept only for compatibility; callers are flagged by the compiler.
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
	BuiltRecord Build(PdfName name, BitFlag flag, byte[] data);
}

internal interface IDescribed
{
	string Description { get; }
}

/// <summary>
/// Values leave gaps; casts from raw integers must not assume every number in the range is defined.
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
/// Byte-backed so the values fit in one byte; High and Low are single separate bits that can be
/// combined with a bitwise OR.
/// </summary>
internal enum BitLevel : byte
{
	High = 128,
	Low = 64,
}

/// <summary>
/// ThirtyTwo jumps past 4 to 31, so code that loops over a range of values must not assume they are
/// contiguous.
/// </summary>
internal enum CountOption : byte
{
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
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

internal interface IDocumentAccessor
{
	Bytescout.PDF.Page GetPage(PdfDictionary2 dictionary);
	Bytescout.PDF.Page GetPage(int index);
	PdfArray GetAnnotation(string name);
	void AddField(Bytescout.PDF.Field field);
	void RemoveField(Bytescout.PDF.Field field);
	string GetFontName(Bytescout.PDF.Font font);
	PdfDictionary2 FindPage(string name);
	PdfString GetForm();
}

internal delegate void ChangeCallback(object sender);

internal delegate void ReportCallback(object sender);

internal enum DecodeStep
{
	Initial = 0,
	Header = 1,
	Body = 2,
	Trailer = 3,
	Checksum = 4,
	Complete = 5,
	Failed = 6,
}

internal interface IRanked
{
	string Name { get; }
	int Rank { get; }
}

internal enum EncodingKind
{
	Ascii = 0,
	Utf8 = 1,
	Utf16 = 2,
	Latin1 = 3,
}

internal enum SortOrder
{
	Unsorted = 0,
	Ascending = 1,
	Descending = 2,
	Random = 3,
}

/// <summary>
/// Values 1 and 2 are distinct bits, so both modes can be combined as 3.
/// </summary>
internal enum OpenMode
{
	Read = 1,
	Write = 2,
}

/// <summary>
/// Values start at 1; zero is not a named member.
/// </summary>
internal enum AccessMode
{
	Shared = 1,
	Exclusive = 2,
}

/// <summary>
/// Value 1 is not assigned, so a raw 1 cast to MarkerKind is not a named member.
/// </summary>
internal enum MarkerKind
{
	None = 0,
	Start = 2,
	Data = 3,
	End = 4,
}

/// <summary>
/// Members name only their numeric values; Type selects the kind, and values must stay stable once
/// serialized.
/// </summary>
internal enum ObjectKind
{
	Kind0 = 0,
	Kind1 = 1,
	Kind2 = 2,
	Kind3 = 3,
	Kind4 = 4,
	Kind5 = 5,
	Kind6 = 6,
	Kind7 = 7,
	Kind8 = 8,
	Kind9 = 9,
	Kind10 = 10,
	Kind11 = 11,
	Kind12 = 12,
	Kind13 = 13,
	Kind14 = 14,
	Kind15 = 15,
	Kind16 = 16,
	Kind17 = 17,
	Kind18 = 18,
	Kind19 = 19,
	Kind20 = 20,
	Kind21 = 21,
	Kind22 = 22,
	Kind23 = 23,
	Kind24 = 24,
	Kind25 = 25,
	Kind26 = 26,
	Kind27 = 27,
	Kind28 = 28,
	Kind29 = 29,
	Kind30 = 30,
	Kind31 = 31,
	Kind32 = 32,
	Kind33 = 33,
	Kind34 = 34,
	Kind35 = 35,
	Kind36 = 36,
	Kind37 = 37,
	Kind38 = 38,
	Kind39 = 39,
	Kind40 = 40,
	Kind41 = 41,
	Kind42 = 42,
	Kind43 = 43,
	Kind44 = 44,
	Kind45 = 45,
	Kind46 = 46,
	Kind47 = 47,
	Kind48 = 48,
	Kind49 = 49,
	Kind50 = 50,
	Kind51 = 51,
	Kind52 = 52,
	Kind53 = 53,
	Kind54 = 54,
	Kind55 = 55,
	Kind56 = 56,
	Kind57 = 57,
	Kind58 = 58,
	Kind59 = 59,
	Kind60 = 60,
	Kind61 = 61,
	Kind62 = 62,
	Kind63 = 63,
	Kind64 = 64,
	Kind65 = 65,
	Kind66 = 66,
	Kind67 = 67,
	Kind68 = 68,
	Kind69 = 69,
	Kind70 = 70,
}

/// <summary>
/// Deserialize must read fields in the same order that Serialize writes them.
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

internal enum ScaleLevel
{
	Level1 = 1,
	Level2 = 2,
	Level3 = 3,
	Level4 = 4,
	Level5 = 5,
	Level6 = 6,
	Level7 = 7,
}

internal enum ReadMode
{
	Default = 0,
	Mode1 = 1,
	Mode2 = 2,
	Mode3 = 3,
}

internal enum ToggleState
{
	Off = 0,
	On = 1,
}

internal delegate void EventCallback(object sender, TextHolder text);

internal delegate void CompletionCallback(object sender);

internal delegate void CancelCallback(object sender);

internal delegate void ErrorCallback(object sender);

internal delegate void ProgressCallback(object sender);

internal delegate void DataCallback(object sender, ItemEventArgs args);

internal enum LoadState
{
	Pending = 0,
	Loading = 1,
	Loaded = 2,
	Failed = 3,
	Cancelled = 4,
}

/// <summary>
/// Offset and Count describe a window into Data and must stay within its length.
/// </summary>
internal struct ByteBuffer
{
	public byte[] Data;
	public int Offset;
	public int Count;
	public int index;
}

internal enum SlotKind
{
	Slot0 = 0,
	Slot1 = 1,
	Slot2 = 2,
	Slot3 = 3,
	Slot4 = 4,
}

/// <summary>
/// Each value is a fixed 32-bit code compared as a number; changing one breaks matching against
/// stored data. Tag20 and Tag21 are small counters, not codes of that kind.
/// </summary>
internal enum TagKind
{
	Tag1 = 1783636000,
	Tag2 = 1718909296,
	Tag3 = 1785737832,
	Tag4 = 1768449138,
	Tag5 = 1651532643,
	Tag6 = 1668246642,
	Tag7 = 1885564018,
	Tag8 = 1668112752,
	Tag9 = 1667523942,
	Tag10 = 1919251232,
	Tag11 = 1919251299,
	Tag12 = 1919251300,
	Tag13 = 1785737827,
	Tag14 = 1785737833,
	Tag15 = 2020437024,
	Tag16 = 1970628964,
	Tag17 = 1969843814,
	Tag18 = 1969451892,
	Tag19 = 1970433056,
	Tag20 = 1,
	Tag21 = 2,
}

internal enum LevelMode
{
	None = 0,
	Low = 1,
	High = 2,
}

/// <summary>
/// Members are declared out of numeric order; the values, not the positions, carry the meaning.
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
/// Aliases share values with Value1 and Value2, so converting back to a name may yield either
/// alias.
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
/// Width and Height are 16-bit, so dimensions above 32767 do not fit.
/// </summary>
internal struct ImageSize
{
	public short Width;
	public short Height;
	public int Size;
}

internal enum RecordTag
{
	Value0 = 0,
	Value1 = 1,
	Value3 = 3,
	Value4 = 4,
	Value9 = 9,
	Value11 = 11,
	Value12 = 12,
	Value13 = 13,
	Value14 = 14,
	Value16 = 16,
	Value17 = 17,
	Value18 = 18,
	Value19 = 19,
	Value20 = 20,
	Value21 = 21,
	Value22 = 22,
	Value23 = 23,
	Value24 = 24,
}

internal struct ValidityInfo
{
	public bool IsValid;
	public int Value;
}

internal interface ICharClassifier
{
	int Classify(char value);
}

/// <summary>
/// Sequential layout keeps the field order when marshalled; reordering or inserting fields changes
/// the native layout.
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
	/// Marshalled as a fixed 32-character inline buffer, so longer strings are truncated when
	/// marshalled.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string Text;
}

internal enum StepKind
{
	Step0 = 0,
	Step1 = 1,
	Step2 = 2,
	Step3 = 3,
	Step4 = 4,
	Step5 = 5,
	Step6 = 6,
	Step7 = 7,
	Step8 = 8,
	Step9 = 9,
}

internal interface IChainNode
{
	int Index { get; set; }
	IChainNode Clone();
	void Subscribe(WriteContext context);
	void Bind(CrossRefBuilder builder);
}
