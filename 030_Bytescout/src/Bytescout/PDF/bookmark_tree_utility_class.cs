using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

#if PDF2HTML_ENGINE
internal interface ICipherTransform
{
	int GetInputBlockSize();
	int TransformBlock(byte[] p0, int p1, int p2, byte[] p3, int p4);
	int GetOutputBlockSize();
	int TransformFinalBlock(byte[] p0, int p1, int p2, byte[] p3, int p4);
}
/// <summary>
/// Remove and RemoveRange return void, so callers cannot tell whether an item was present. The
/// members come on top of those inherited from ICollection.
/// </summary>
internal interface IObjectCollection : System.Collections.ICollection, System.Collections.IEnumerable
{
	void Add(object o);
	void AddRange(System.Collections.IEnumerable p0);
	void Clear();
	bool Contains(object p0);
	bool IsReadOnly
	{
		get;
	}
	void Remove(object p0);
	void RemoveRange(System.Collections.IEnumerable p0);
}
internal interface ICharSource
{
	char[] ReadChars();
}
internal interface IPointMultiplier
{
	amb Multiply(amb p0, Org.BouncyCastle.Math.BigInteger p1, ami p2);
}
internal interface IBlockCipherMode
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	int GetBlockSize();
	int GetOutputSize();
	byte[] ProcessBlock(byte[] p0, int p1, int p2);
}
internal interface IDigestHolder
{
	void SetDigest(ans p0);
	amr GetDigest();
}
internal interface IKeyAgreement
{
	void Init(anh p0);
	Org.BouncyCastle.Math.BigInteger CalculateAgreement(anh p0);
}
internal interface IStreamCipher
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	int GetBlockSize();
	bool IsPartialBlockOkay
	{
		get;
	}
	int ProcessBytes(byte[] p0, int p1, byte[] p2, int p3);
	void Reset();
}
internal interface IAeadCipher
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	int GetBlockSize();
	int GetUpdateOutputSize(int p0);
	int GetOutputSize(int p0);
	byte[] ProcessByte(byte p0);
	int ProcessByte(byte p0, byte[] p1, int p2);
	byte[] ProcessBytes(byte[] p0);
	byte[] ProcessBytes(byte[] p0, int p1, int p2);
	int ProcessBytes(byte[] p0, byte[] p1, int p2);
	int ProcessBytes(byte[] p0, int p1, int p2, byte[] p3, int p4);
	byte[] DoFinal();
	byte[] DoFinal(byte[] p0);
	byte[] DoFinal(byte[] p0, int p1, int p2);
	int DoFinal(byte[] p0, int p1);
	int DoFinal(byte[] p0, byte[] p1, int p2);
	int DoFinal(byte[] p0, int p1, int p2, byte[] p3, int p4);
	void Reset();
}
internal interface IBufferedCipher
{
	void Init(anj p0);
	IMacEngine Cipher
	{
		get;
	}
	int ProcessBytes(byte[] p0, int p1, int p2);
}
internal interface IMacEngine
{
	string AlgorithmName
	{
		get;
	}
	int GetMacSize();
	int GetBlockSize();
	void Update(byte p0);
	void BlockUpdate(byte[] p0, int p1, int p2);
	int DoFinal(byte[] p0, int p1);
	void Reset();
}
internal interface IDsaSigner
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	Org.BouncyCastle.Math.BigInteger[] GenerateSignature(byte[] p0);
	bool VerifySignature(byte[] p0, Org.BouncyCastle.Math.BigInteger p1, Org.BouncyCastle.Math.BigInteger p2);
}
internal interface IDigest
{
	void Init(anh p0);
	string AlgorithmName
	{
		get;
	}
	int GetDigestSize();
	void Update(byte p0);
	void BlockUpdate(byte[] p0, int p1, int p2);
	int DoFinal(byte[] p0, int p1);
	void Reset();
}
internal interface IRandomSigner
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	void Update(byte p0);
	void BlockUpdate(byte[] p0, int p1, int p2);
	byte[] GenerateSignature();
	bool VerifySignature(byte[] p0);
	void Reset();
}
/// <summary>
/// Extends IRandomSigner, so implementers must provide the full signer members as well as DoFinal.
/// </summary>
internal interface IXofDigest : IRandomSigner
{
	bool IsXof();
	byte[] DoFinal();
}
internal interface IStreamCipherPadded
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	byte ReturnByte(byte p0);
	void ProcessBytes(byte[] p0, int p1, int p2, byte[] p3, int p4);
	void Reset();
}
internal interface IAgreementPadder
{
	string AlgorithmName
	{
		get;
	}
	void Init(bool p0, anh p1);
	byte[] Pad(byte[] p0, int p1, int p2);
	byte[] Unpad(byte[] p0, int p1, int p2);
}
internal interface IBucketChecker
{
	bool CheckAll(bjm[] p0);
}
internal interface IByteSink
{
	void Write(byte[] p0);
	void Write(long p0);
	void WriteBlock(byte[] p0);
	void WriteBlock(byte[] p0, int p1, int p2);
}
internal interface IPacketReader
{
	void Attach(ajv p0);
	string Name
	{
		get;
	}
	int Read(byte[] p0, int p1);
	int ReadAll(byte[] p0);
}
internal interface ISessionHandler
{
	string Name
	{
		get;
	}
	void Init(bool p0, anh p1);
	int GetBlockSize();
	int ProcessByte(byte p0, byte[] p1, int p2);
	int ProcessBytes(byte[] p0, int p1, int p2, byte[] p3, int p4);
	int DoFinal(byte[] p0, int p1);
	byte[] GetMac();
	int GetUpdateOutputSize(int p0);
	int GetOutputSize(int p0);
	void Reset();
}
/// <summary>
/// default(ConnectionState) is Closed.
/// </summary>
internal enum ConnectionState
{
	Closed = 0,
	Connecting = 1,
	Open = 2,
	Broken = 3,
}
internal interface IConfigLoader
{
	brl Load(System.Collections.IDictionary p0);
}
internal interface IStreamHolder
{
	System.IO.Stream GetStream();
	void SetStream(System.IO.Stream p0);
	object GetValue();
}
internal interface IBytesProvider
{
	byte[] GetBytes();
}
internal interface INamed
{
	string Name
	{
		get;
	}
}
/// <summary>
/// The numbering has gaps (8, 13 to 15, 17 to 19). Casting an unlisted int still produces a value,
/// but Enum.IsDefined returns false for it.
/// </summary>
internal enum FileFormatVersion
{
	Version2 = 2,
	Version3 = 3,
	Version4 = 4,
	Version5 = 5,
	Version6 = 6,
	Version7 = 7,
	Version9 = 9,
	Version10 = 10,
	Version11 = 11,
	Version12 = 12,
	Version16 = 16,
	Version20 = 20,
	Version21 = 21,
	Version22 = 22,
	Version23 = 23,
	Version24 = 24,
	Version25 = 25,
	Version26 = 26,
	Version27 = 27,
	Version28 = 28,
	Version29 = 29,
	Version30 = 30,
	Version31 = 31,
	Version32 = 32,
}
internal enum PermissionFlag
{
	Enabled = 1,
}
internal interface IDisposableResource
{
	void Release();
}
internal interface IStreamSource : INode
{
	System.IO.Stream OpenStream();
}
/// <summary>
/// Both this and IMutableNode declare INode Clone(). One public Clone on a class satisfies both,
/// unless they are implemented explicitly.
/// </summary>
internal interface ICloneable2 : INode
{
	INode Clone();
}
internal interface ICopyable : INode
{
	INode Copy();
}
internal interface IRangeSource : INode
{
	int Length
	{
		get;
	}
	INode Slice(int p0, bool p1);
}
internal interface INode
{
	bcu GetNodeInfo();
}
internal interface INameProvider
{
	string GetName();
}
internal interface IMutableNode : INode
{
	INode Clone();
}
internal enum ActionKind
{
	Action0 = 0,
	Action1 = 1,
	Action2 = 2,
	Action3 = 3,
	Action4 = 4,
	Action5 = 5,
}
#endif
/// <summary>
/// Implementations must release the loaded document in Dispose, since this contract inherits
/// IDisposable.
/// </summary>
internal interface IPdfExtractor : System.IDisposable
{
	event System.EventHandler PasswordRequired;
	event Bytescout.PDF2HTML.BaseExtractor.ParsingErrorEventHandler ParsingError;
	string RegistrationName
	{
		get;
		set;
	}
	string RegistrationKey
	{
		get;
		set;
	}
	string Password
	{
		get;
		set;
	}
	Bytescout.PDF2HTML.PageDataCaching PageDataCaching
	{
		get;
		set;
	}
	bool IsDocumentLoaded
	{
		get;
	}
	string Version
	{
		get;
	}
	Bytescout.PDF2HTML.LicenseInfo LicenseInfo
	{
		get;
	}
	void Reset();
	void LoadDocumentFromFile(string fileName);
	void LoadDocumentFromStream(System.IO.Stream documentFileStream);
	int GetPageCount();
	/// <summary>
	/// Hidden from COM because RectangleF is not exposed there. COM clients must use the
	/// float-based GetPageRect_* accessors below instead.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	System.Drawing.RectangleF GetPageRectangle(int pageIndex);
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	System.Drawing.RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox);
	float GetPageRect_Left(int pageIndex);
	float GetPageRect_Top(int pageIndex);
	float GetPageRect_Width(int pageIndex);
	float GetPageRect_Height(int pageIndex);
	double[] ExtractionArea
	{
		get;
		set;
	}
	/// <summary>
	/// Not visible to COM; the double[] ExtractionArea and the float and double SetExtractionArea
	/// overloads are the COM-reachable equivalents.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	System.Drawing.RectangleF ExtractionAreaRect
	{
		get;
		set;
	}
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	void SetExtractionArea(System.Drawing.RectangleF rectangle);
	void SetExtractionArea(float left, float top, float width, float height);
	void SetExtractionArea(double left, double top, double width, double height);
	void ResetExtractionArea();
	bool CheckPermissions
	{
		get;
		set;
	}
}
#if PDF2HTML_ENGINE
internal interface IObjectFactory
{
	LoadContext Create(ElementNode p0);
	LoadContext Create(int p0);
	ElementList Lookup(string p0);
	void Register(NamedAnnotation p0);
	void Unregister(NamedAnnotation p0);
	string Describe(Font2 p0);
	ElementNode GetElement(string p0);
	ByteString CreateDefault();
}
internal delegate void ProgressHandler(object p0);
internal delegate void StatusHandler(object p0);
internal enum ErrorCode
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
}
internal interface INamedItem
{
	string Name
	{
		get;
	}
	int Priority
	{
		get;
	}
}
internal enum ModeKind
{
	Mode0 = 0,
	Mode1 = 1,
	Mode2 = 2,
	Mode3 = 3,
}
internal enum SourceKind
{
	Source0 = 0,
	Source1 = 1,
	Source2 = 2,
	Source3 = 3,
}
internal enum OptionKind
{
	Option1 = 1,
	Option2 = 2,
}
internal enum OptionGroup
{
	Group1 = 1,
	Group2 = 2,
}
internal enum AlignmentKind
{
	Alignment0 = 0,
	Alignment2 = 2,
	Alignment3 = 3,
	Alignment4 = 4,
}
internal enum ObjectType
{
	Type0 = 0,
	Type1 = 1,
	Type2 = 2,
	Type3 = 3,
	Type4 = 4,
	Type5 = 5,
	Type6 = 6,
	Type7 = 7,
	Type8 = 8,
	Type9 = 9,
	Type10 = 10,
	Type11 = 11,
	Type12 = 12,
	Type13 = 13,
	Type14 = 14,
	Type15 = 15,
	Type16 = 16,
	Type17 = 17,
	Type18 = 18,
	Type19 = 19,
	Type20 = 20,
	Type21 = 21,
	Type22 = 22,
	Type23 = 23,
	Type24 = 24,
	Type25 = 25,
	Type26 = 26,
	Type27 = 27,
	Type28 = 28,
	Type29 = 29,
	Type30 = 30,
	Type31 = 31,
	Type32 = 32,
	Type33 = 33,
	Type34 = 34,
	Type35 = 35,
	Type36 = 36,
	Type37 = 37,
	Type38 = 38,
	Type39 = 39,
	Type40 = 40,
	Type41 = 41,
	Type42 = 42,
	Type43 = 43,
	Type44 = 44,
	Type45 = 45,
	Type46 = 46,
	Type47 = 47,
	Type48 = 48,
	Type49 = 49,
	Type50 = 50,
	Type51 = 51,
	Type52 = 52,
	Type53 = 53,
	Type54 = 54,
	Type55 = 55,
	Type56 = 56,
	Type57 = 57,
	Type58 = 58,
	Type59 = 59,
	Type60 = 60,
	Type61 = 61,
	Type62 = 62,
	Type63 = 63,
	Type64 = 64,
	Type65 = 65,
	Type66 = 66,
	Type67 = 67,
	Type68 = 68,
	Type69 = 69,
	Type70 = 70,
}
internal interface IObjectNode
{
	void WriteTo(System.IO.MemoryStream p0);
	void ReadFrom(System.IO.MemoryStream p0);
	ObjectType Type
	{
		get;
	}
}
internal enum TokenKind
{
	Token0 = 0,
	Token1 = 1,
	Token2 = 2,
	Token3 = 3,
}
internal enum FontKind
{
	Font0 = 0,
	Font1 = 1,
	Font2 = 2,
	Font3 = 3,
	Font4 = 4,
	Font5 = 5,
	Font6 = 6,
	Font7 = 7,
	Font8 = 8,
}
internal enum ImageKind
{
	Image0 = 0,
	Image1 = 1,
	Image2 = 2,
}
internal enum ChannelKind
{
	Channel0 = 0,
	Channel1 = 1,
	Channel2 = 2,
	Channel3 = 3,
	Channel4 = 4,
	Channel5 = 5,
	Channel6 = 6,
	Channel7 = 7,
}
internal enum LevelKind
{
	Level1 = 1,
	Level2 = 2,
	Level3 = 3,
	Level4 = 4,
	Level5 = 5,
	Level6 = 6,
	Level7 = 7,
}
internal enum StateKind
{
	State0 = 0,
	State1 = 1,
	State2 = 2,
	State3 = 3,
}
internal enum FlagKind
{
	Flag0 = 0,
	Flag1 = 1,
}
internal delegate void EventHandlerA(object p0, ItemAddedEventArgs p1);
internal delegate void CallbackA(object p0);
internal delegate void CallbackB(object p0);
internal delegate void CallbackC(object p0);
internal delegate void CallbackD(object p0);
internal delegate void EventHandlerB(object p0, RefreshEventArgs p1);
internal enum StyleKind
{
	Style0 = 0,
	Style1 = 1,
	Style2 = 2,
	Style3 = 3,
	Style4 = 4,
}
/// <summary>
/// This is a mutable struct, so assigning it or passing it by value copies it. Position or Count
/// changed on a copy is lost unless the copy is written back or passed by ref.
/// </summary>
internal struct BufferInfo
{
	public byte[] Buffer;
	public int Offset;
	public int Count;
	public int Position;
}
internal enum SegmentKind
{
	Segment0 = 0,
	Segment1 = 1,
	Segment2 = 2,
	Segment3 = 3,
	Segment4 = 4,
}
/// <summary>
/// The members are compared as raw 32-bit integers, so only the numbers matter; renaming is
/// harmless but changing a value breaks matching. Method1 and Method2 are small values living in
/// the same enum and never collide with the large ones.
/// </summary>
internal enum SignatureKind
{
	Signature = 1783636000,
	FileType = 1718909296,
	Header = 1785737832,
	ImageHeader = 1768449138,
	BitsPerComponent = 1651532643,
	ColourSpecification = 1668246642,
	Palette = 1885564018,
	ComponentMapping = 1668112752,
	ChannelDefinition = 1667523942,
	Resolution = 1919251232,
	CaptureResolution = 1919251299,
	DisplayResolution = 1919251300,
	Codestream = 1785737827,
	IntellectualProperty = 1785737833,
	Xml = 2020437024,
	Uuid = 1970628964,
	UuidInfo = 1969843814,
	UuidList = 1969451892,
	Url = 1970433056,
	Method1 = 1,
	Method2 = 2,
}
internal enum ModeFlag
{
	Mode0 = 0,
	Mode1 = 1,
	Mode2 = 2,
}
/// <summary>
/// Declaration order differs from numeric order, and only the numeric values carry meaning. An int
/// such as 5 casts without error but is not a defined member.
/// </summary>
internal enum ErrorFlag
{
	Error19 = 19,
	Error0 = 0,
	Error9 = 9,
	Error14 = 14,
	Error17 = 17,
	Error18 = 18,
}
/// <summary>
/// Flag1 and Flag2 share the values 1 and 2 with Kind1 and Kind2. Enum.ToString on such a value may
/// return either name, so compare by value, never by name. Flag4 and Flag128 are single bits and
/// can be combined with |.
/// </summary>
internal enum PermissionKind
{
	Kind0 = 0,
	Kind1 = 1,
	Kind2 = 2,
	Kind7 = 7,
	/// <summary>
	/// Duplicate value: PermissionKind.Flag1 == PermissionKind.Kind1.
	/// </summary>
	Flag1 = 1,
	Flag2 = 2,
	Flag4 = 4,
	Flag128 = 128,
}
/// <summary>
/// X and Y are 16-bit, range -32768 to 32767. A larger coordinate cast into them wraps silently in
/// an unchecked context, for example 40000 becomes -25536.
/// </summary>
internal struct PointInfo
{
	public short X;
	public short Y;
	public int Value;
}
internal enum CommandKind
{
	Command0 = 0,
	Command1 = 1,
	Command3 = 3,
	Command4 = 4,
	Command9 = 9,
	Command11 = 11,
	Command12 = 12,
	Command13 = 13,
	Command14 = 14,
	Command16 = 16,
	Command17 = 17,
	Command18 = 18,
	Command19 = 19,
	Command20 = 20,
	Command21 = 21,
	Command22 = 22,
	Command23 = 23,
	Command24 = 24,
}
internal struct ResultInfo
{
	public bool Success;
	public int Value;
}
internal interface ICharClassifier
{
	int GetCharWidth(char p0);
}
/// <summary>
/// Field order and types must match the native structure this is marshalled to, because Sequential
/// layout lays the fields out exactly as declared. Reordering, retyping or inserting a field shifts
/// every later offset. CharSet.Auto makes FaceName marshal as ANSI or Unicode depending on the
/// platform, so the struct's native size differs between the two.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal struct NativeInfo
{
	public int Height;
	public int Width;
	public int Escapement;
	public int Orientation;
	public int Weight;
	public byte Italic;
	public byte Underline;
	public byte StrikeOut;
	public byte CharSet;
	public byte OutPrecision;
	public byte ClipPrecision;
	public byte Quality;
	public byte PitchAndFamily;
	/// <summary>
	/// The face name is an inline fixed buffer of 32 characters, including the terminator. Longer
	/// names are truncated when marshalled out, and it is never a pointer to a separate string.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string FaceName;
}
internal enum DeviceKind
{
	Device0 = 0,
	Device1 = 1,
	Device2 = 2,
	Device3 = 3,
	Device4 = 4,
	Device5 = 5,
	Device6 = 6,
	Device7 = 7,
	Device8 = 8,
	Device9 = 9,
}
internal interface IChainable
{
	int Level
	{
		get;
		set;
	}
	IChainable GetNext();
	void Attach(cne p0);
	void Detach(bux p0);
}
internal enum OptionValue
{
	Option0 = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 3,
	Option4 = 4,
	Option5 = 5,
}
internal enum ModeValue
{
	Mode0 = 0,
	Mode1 = 1,
	Mode2 = 2,
}
internal enum LayoutKind
{
	Layout0 = 0,
	Layout1 = 1,
	Layout2 = 2,
}
internal enum SwitchKind
{
	Switch0 = 0,
	Switch1 = 1,
}
internal enum DirectionKind
{
	Direction0 = 0,
	Direction1 = 1,
}
internal enum WidthKind
{
	Width1 = 1,
	Width2 = 2,
	Width3 = 3,
}
internal enum PriorityKind
{
	Priority0 = 0,
	Priority1 = 1,
	Priority2 = 2,
	Priority3 = 3,
}
internal enum ToggleKind
{
	Toggle0 = 0,
	Toggle1 = 1,
}
internal enum ScaleKind
{
	Scale0 = 0,
	Scale1 = 1,
	Scale2 = 2,
	Scale3 = 3,
}
internal enum PolarityKind
{
	Polarity0 = 0,
	Polarity1 = 1,
}
internal enum SpeedKind
{
	Speed0 = 0,
	Speed1 = 1,
	Speed2 = 2,
	Speed3 = 3,
}
internal enum RoleKind
{
	Role0 = 0,
	Role1 = 1,
	Role2 = 2,
	Role3 = 3,
}
internal enum PhaseKind
{
	Phase0 = 0,
	Phase1 = 1,
	Phase2 = 2,
	Phase3 = 3,
}
internal enum CodeKind
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
	Code7 = 7,
	Code8 = 8,
	Code9 = 9,
	Code10 = 10,
	Code11 = 11,
	Code12 = 12,
	Code13 = 13,
	Code14 = 14,
	Code15 = 15,
	Code16 = 16,
	Code17 = 17,
}
internal enum TableKind
{
	Table0 = 0,
	Table1 = 1,
	Table2 = 2,
	Table3 = 3,
	Table4 = 4,
	Table5 = 5,
	Table6 = 6,
	Table7 = 7,
	Table8 = 8,
	Table9 = 9,
	Table10 = 10,
	Table11 = 11,
	Table12 = 12,
	Table13 = 13,
	Table14 = 14,
	Table15 = 15,
	Table16 = 16,
	Table17 = 17,
	Table18 = 18,
	Table19 = 19,
	Table20 = 20,
	Table21 = 21,
	Table22 = 22,
	Table23 = 23,
	Table24 = 24,
	Table25 = 25,
	Table26 = 26,
}
internal enum StageKind
{
	Stage0 = 0,
	Stage1 = 1,
	Stage2 = 2,
	Stage3 = 3,
	Stage4 = 4,
	Stage5 = 5,
	Stage6 = 6,
	Stage8 = 8,
	Stage9 = 9,
	Stage10 = 10,
	Stage11 = 11,
	Stage12 = 12,
	Stage13 = 13,
	Stage14 = 14,
}
internal enum MarkerKind
{
	Marker0 = 0,
	Marker1 = 1,
	Marker2 = 2,
	Tag = 3,
}
internal enum ResultKind
{
	Result0 = 0,
	Result1 = 1,
	Result2 = 2,
}
internal enum ShapeKind
{
	Shape0 = 0,
	Shape1 = 1,
	Shape2 = 2,
	Shape3 = 3,
	Shape4 = 4,
}
internal enum GroupKind
{
	Group0 = 0,
	Group1 = 1,
}
internal enum ColorKind
{
	Color0 = 0,
	Color1 = 1,
	Color2 = 2,
	Color3 = 3,
	Color4 = 4,
}
internal enum TypeKind
{
	Type0 = 0,
	Type1 = 1,
	Type2 = 2,
	Type3 = 3,
}
internal enum PropertyKind
{
	Property0 = 0,
	Property1 = 1,
	Property2 = 2,
	Property3 = 3,
	Property4 = 4,
	Property5 = 5,
	Property6 = 6,
	Property7 = 7,
	Property8 = 8,
	Property9 = 9,
	Property10 = 10,
	Property11 = 11,
	Property12 = 12,
	Property13 = 13,
	Property14 = 14,
}
internal enum TargetKind
{
	Target0 = 0,
	Target1 = 1,
	Target2 = 2,
}
internal enum EncodingKind
{
	Encoding0 = 0,
	Encoding1 = 1,
	Encoding2 = 2,
	Encoding3 = 3,
}
internal enum BitKind
{
	Bit0 = 0,
	Bit1 = 1,
	Bit2 = 2,
}
internal enum HintKind
{
	Hint0 = 0,
	Hint1 = 1,
}
internal enum OperatorKind
{
	Operator0 = 0,
	Operator1 = 1,
	Operator2 = 2,
	Operator3 = 3,
	Operator4 = 4,
	Operator5 = 5,
	Operator6 = 6,
	Operator7 = 7,
	Operator8 = 8,
	Operator9 = 9,
	Operator10 = 10,
	Operator11 = 11,
	Operator12 = 12,
	Operator13 = 13,
	Operator14 = 14,
	Operator15 = 15,
}
internal enum ReasonKind
{
	Reason0 = 0,
	Reason1 = 1,
	Reason2 = 2,
	Reason3 = 3,
}
internal enum StatusKind
{
	Status0 = 0,
	Status1 = 1,
	Status2 = 2,
}
internal enum CategoryKind
{
	Category0 = 0,
	Category1 = 1,
	Category2 = 2,
}
internal enum LimitKind
{
	Limit0 = 0,
	Limit1 = 1,
	Limit2 = 2,
	Limit3 = 3,
	Limit4 = 4,
	Limit5 = 5,
	Limit6 = 6,
	Limit7 = 7,
}
internal enum VisibilityKind
{
	Visibility0 = 0,
	Visibility1 = 1,
}
internal enum AlignKind
{
	Align0 = 0,
	Align1 = 1,
	Align2 = 2,
	Align3 = 3,
}
internal enum SizeKind
{
	Size0 = 0,
	Size1 = 1,
	Size2 = 2,
	Size3 = 3,
	Size4 = 4,
	Size5 = 5,
}
internal enum FilterKind
{
	Filter0 = 0,
	Filter1 = 1,
	Filter2 = 2,
	Filter3 = 3,
	Filter4 = 4,
	Filter5 = 5,
}
internal enum SeekKind
{
	Seek1 = 1,
	Seek2 = 2,
	Seek3 = 3,
	Seek4 = 4,
}
internal enum EndianKind
{
	Endian0 = 0,
	Endian1 = 1,
}
internal enum OrderKind
{
	Order0 = 0,
	Order1 = 1,
}
internal enum SourceFlag
{
	Source0 = 0,
	Source1 = 1,
	Source2 = 2,
	Source3 = 3,
	Source4 = 4,
}
internal enum CharsetKind
{
	Charset1 = 1,
	Charset2 = 2,
	Charset3 = 3,
	Charset4 = 4,
	Charset5 = 5,
	Charset6 = 6,
	Charset7 = 7,
	Charset8 = 8,
	Charset9 = 9,
	Charset10 = 10,
	Charset11 = 11,
	Charset12 = 12,
	Charset13 = 13,
	Charset14 = 14,
	Charset15 = 15,
	Charset16 = 16,
	Charset17 = 17,
	Charset18 = 18,
	Charset19 = 19,
}
#endif
namespace Bytescout.PDF
{
	internal enum LineCaptionType
	{
		Inline = 0,
		Top = 1,
	}
	/// <summary>
	/// None is 5, not 0, so default(LineEndingStyle) is Square rather than None.
	/// </summary>
	internal enum LineEndingStyle
	{
		Square = 0,
		Circle = 1,
		Diamond = 2,
		OpenArrow = 3,
		ClosedArrow = 4,
		None = 5,
		Butt = 6,
		ROpenArrow = 7,
		RClosedArrow = 8,
		Slash = 9,
	}
	/// <summary>
	/// Fourteen contiguous values from 0 to 13; default(StandardFonts) is Times.
	/// </summary>
	internal enum StandardFonts
	{
		Times = 0,
		TimesBold = 1,
		TimesItalic = 2,
		TimesBoldItalic = 3,
		Helvetica = 4,
		HelveticaBold = 5,
		HelveticaOblique = 6,
		HelveticaBoldOblique = 7,
		Courier = 8,
		CourierBold = 9,
		CourierOblique = 10,
		CourierBoldOblique = 11,
		Symbol = 12,
		ZapfDingbats = 13,
	}
}
namespace Bytescout.PDF2HTML
{
	/// <summary>
	/// The zero member is the value of an unset field or default(T), so ContentGroupsAndBorders is
	/// what an uninitialised option yields.
	/// </summary>
	public enum ColumnDetectionMode
	{
		ContentGroupsAndBorders = 0,
		ContentGroups = 1,
		Borders = 2,
	}
	public enum GraphicsTransformationQuality
	{
		HighQuality = 0,
		HighSpeed = 1,
	}
	/// <summary>
	/// default(HTMLExtractionMode) is PlainHTML.
	/// </summary>
	public enum HTMLExtractionMode
	{
		PlainHTML = 0,
		HTMLWithCSS = 1,
	}
	public interface IHTMLExtractor
	{
		HTMLExtractionMode ExtractionMode
		{
			get;
			set;
		}
		bool ExtractColumnByColumn
		{
			get;
			set;
		}
		bool ExtractInvisibleText
		{
			get;
			set;
		}
		bool ExtractShadowLikeText
		{
			get;
			set;
		}
		bool ExtractAnnotations
		{
			get;
			set;
		}
		bool Unwrap
		{
			get;
			set;
		}
		bool RemoveHyphenation
		{
			get;
			set;
		}
		bool OptimizeImages
		{
			get;
			set;
		}
		ImageHandling SaveImages
		{
			get;
			set;
		}
		int OutputPageWidth
		{
			get;
			set;
		}
		bool DetectUnderlineTextStyle
		{
			get;
			set;
		}
		bool DetectStrikeoutTextStyle
		{
			get;
			set;
		}
		int GetOutputHTMLPageHeight(int pageIndex);
		int GetPageHeight(int pageIndex);
		int GetPageWidth(int pageIndex);
		bool DetectLinesInsteadOfParagraphs
		{
			get;
			set;
		}
		bool TrimSpaces
		{
			get;
			set;
		}
		LineGroupingMode LineGroupingMode
		{
			get;
			set;
		}
		ColumnDetectionMode ColumnDetectionMode
		{
			get;
			set;
		}
		float DetectNewColumnBySpacesRatio
		{
			get;
			set;
		}
		bool HighPrecisionTextPositioning
		{
			get;
			set;
		}
		bool PreserveFormattingOnTextExtraction
		{
			get;
			set;
		}
		bool AddFontStyleHTMLTagsToText
		{
			get;
			set;
		}
		/// <summary>
		/// Get-only: callers fill the returned dictionary in place rather than replacing it. It is
		/// hidden from COM because the generic Dictionary cannot be marshalled there.
		/// </summary>
		[ComVisibleAttribute(false)]
		Dictionary<string, string> FontSubstitutionMap
		{
			get;
		}
		bool ControlsAsText
		{
			get;
			set;
		}
		bool DetectHyperLinks
		{
			get;
			set;
		}
		OutputImageFormat OutputImageFormat
		{
			get;
			set;
		}
		bool KeepOriginalFontNames
		{
			get;
			set;
		}
		string AdditionalCssStyles
		{
			get;
			set;
		}
		string GetHTML();
		string GetHTML(int startPage, int endPage);
		string GetHTML(string ranges);
		string GetHTML(IList<int> pageIndices);
		string GetHTMLPage(int pageIndex);
		void SaveHtmlToFile(int startPage, int endPage, string fileName);
		void SaveHtmlToFile(string fileName);
		void SaveHtmlToFile(string ranges, string fileName);
		void SaveHtmlToFile(IList<int> pageIndices, string fileName);
		void SaveHtmlPageToFile(int pageIndex, string fileName);
		void SaveHtmlToStream(int startPage, int endPage, Stream stream);
		void SaveHtmlToStream(Stream stream);
		void SaveHtmlToStream(string ranges, Stream stream);
		void SaveHtmlToStream(IList<int> pageIndices, Stream stream);
		void SaveHtmlPageToStream(int pageIndex, Stream stream);
		void DisposePage(int pageIndex);
	}
	public interface IProfiles
	{
		string Profiles
		{
			get;
			set;
		}
		void LoadProfiles(string fileName);
		void LoadProfilesFromString(string jsonString);
		void LoadAndApplyProfiles(string jsonString);
		/// <summary>
		/// Optional-parameter defaults are compiled into each call site. Changing a default here
		/// takes effect only after callers are recompiled.
		/// </summary>
		void CreateProfile(string profileName, string outputFileName, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false);
		string CreateProfile(string profileName, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false);
	}
	/// <summary>
	/// default(ImageHandling) is No, so an uninitialised setting saves no images.
	/// </summary>
	public enum ImageHandling
	{
		No = 0,
		OuterFile = 1,
		Embed = 2,
	}
	/// <summary>
	/// default(LineGroupingMode) is None.
	/// </summary>
	public enum LineGroupingMode
	{
		None = 0,
		GroupByRows = 1,
		GroupByColumns = 2,
	}
	/// <summary>
	/// default(OutputImageFormat) is PNG. The numeric values are part of the public contract, so
	/// members must not be renumbered.
	/// </summary>
	public enum OutputImageFormat
	{
		PNG = 0,
		BMP = 1,
		TIFF = 2,
		JPEG = 3,
		GIF = 4,
		EMF = 5,
	}
	/// <summary>
	/// default(PageDataCaching) is None.
	/// </summary>
	public enum PageDataCaching
	{
		None = 0,
		KeepAllPages = 1,
	}
}
namespace Newtonsoft.Json
{
	/// <summary>
	/// default(JsonContainerType) is None, meaning no open container.
	/// </summary>
	internal enum JsonContainerType
	{
		None = 0,
		Object = 1,
		Array = 2,
		Constructor = 3,
	}
}
