/*
 * Opens an enhanced metafile through gdi32 and replays its records into a GraphicsTemplate. The
 * constructor gets a handle and copies the file header through an unmanaged buffer. It then has
 * EnumEnhMetaFile call EnumRecord once per record before releasing the handle. EnumRecord creates
 * the template on the header record and draws onto it for arc records, so it relies on the header
 * coming first, as EMF files begin with it. GdiMetafileNative holds the P/Invoke entry points and
 * the structs that record bytes are marshaled into.
 */
using System;
using System.Runtime.InteropServices;

internal class MetafileReader
{
  private Bytescout.PDF.GraphicsTemplate template;

  public Bytescout.PDF.GraphicsTemplate Template
  {
    get
    {
      return template;
    }
  }

  public MetafileReader ( string fileName )
  {
    IntPtr handle = GdiMetafileNative.GetEnhMetaFile ( fileName );
    // A zero handle means the file could not be opened, and returning here leaves template null.
    if ( handle == IntPtr.Zero )
    {
      return;
    }
    int headerSize = Marshal.SizeOf ( typeof ( GdiMetafileNative.MetafileHeader ) );
    // The buffer is sized to the managed struct, receives the header copy, and is freed right
    // after the header is marshaled out.
    IntPtr buffer = Marshal.AllocHGlobal ( headerSize );
    GdiMetafileNative.GetEnhMetaFileHeader ( handle, ( uint ) headerSize, buffer );
    GdiMetafileNative.MetafileHeader header = ( GdiMetafileNative.MetafileHeader ) Marshal.PtrToStructure ( buffer, typeof ( GdiMetafileNative.MetafileHeader ) );
    Marshal.FreeHGlobal ( buffer );
    // Enumeration runs synchronously and calls EnumRecord for each record; no device context or
    // rectangle is passed.
    GdiMetafileNative.EnumEnhMetaFile ( IntPtr.Zero, handle, new GdiMetafileNative.EnumMetaFileProc ( EnumRecord ), IntPtr.Zero, IntPtr.Zero );
    GdiMetafileNative.DeleteEnhMetaFile ( handle );
  }

  /// <summary>
  /// Reads the shared type/size prefix first to decide which struct to marshal the record as;
  /// record types with no case fall through and are ignored.
  /// </summary>
  private int EnumRecord ( IntPtr deviceContext, IntPtr handleTable, IntPtr record, int objectCount, IntPtr data )
  {
    GdiMetafileNative.RecordHeader header = ( GdiMetafileNative.RecordHeader ) Marshal.PtrToStructure ( record, typeof ( GdiMetafileNative.RecordHeader ) );
    switch ( header.Type )
    {
      case GdiMetafileNative.HeaderRecordType:
        GdiMetafileNative.MetafileHeader metafileHeader = ( GdiMetafileNative.MetafileHeader ) Marshal.PtrToStructure ( record, typeof ( GdiMetafileNative.MetafileHeader ) );
        // Frame is in hundredths of a millimetre, so *10/1000 divides by 100 to get millimetres,
        // and the device-to-millimetre ratio turns that into device units. For example, a frame
        // width of 21000 with 2480 device units over 210 mm gives 21000*2480*10/210000 = 2480. Abs
        // makes a reversed frame give a positive size.
        uint width = ( uint ) ( ( float ) Math.Abs ( metafileHeader.Frame.Right - metafileHeader.Frame.Left ) * ( float ) metafileHeader.DeviceSize.Width * 10f / ( metafileHeader.MillimeterSize.Width * 1000f ) );
        uint height = ( uint ) ( ( float ) Math.Abs ( metafileHeader.Frame.Bottom - metafileHeader.Frame.Top ) * ( float ) metafileHeader.DeviceSize.Height * 10f / ( metafileHeader.MillimeterSize.Height * 1000f ) );
        template = new Bytescout.PDF.GraphicsTemplate ( width, height );
        break;
      case GdiMetafileNative.ArcRecordType:
        GdiMetafileNative.ArcRecord arc = ( GdiMetafileNative.ArcRecord ) Marshal.PtrToStructure ( record, typeof ( GdiMetafileNative.ArcRecord ) );
        // Draws with a new SolidPen, passing half the box width and half the box height twice
        // each, with fixed angles 0 and 270; Start and End are not read.
        template.DrawArc ( new Bytescout.PDF.SolidPen(), ( arc.Box.Right - arc.Box.Left ) / 2f, ( arc.Box.Bottom - arc.Box.Top ) / 2f, ( arc.Box.Right - arc.Box.Left ) / 2f, ( arc.Box.Bottom - arc.Box.Top ) / 2f, 0f, 270f );
        break;
      case GdiMetafileNative.EofRecordType:
        break;
    }
    // Returning nonzero tells GDI to go on to the next record.
    return 1;
  }
}

internal class Placeholder
{
  public Placeholder ( )
  {
  }
}

internal abstract class GdiMetafileNative
{
  public const uint EmfSignature = 1179469088;
  public const uint HeaderRecordType = 1;
  public const uint ArcRecordType = 55;
  public const uint EofRecordType = 14;

  [DllImport ( "gdi32.dll", EntryPoint = "GetEnhMetaFileHeader" )]
  public static extern uint GetEnhMetaFileHeader ( IntPtr p0, uint p1, IntPtr p2 );

  [DllImport ( "gdi32.dll", EntryPoint = "EnumEnhMetaFile" )]
  public static extern bool EnumEnhMetaFile ( IntPtr p0, IntPtr p1, GdiMetafileNative.EnumMetaFileProc p2, IntPtr p3, IntPtr p4 );

  [DllImport ( "gdi32.dll", EntryPoint = "GetEnhMetaFile" )]
  public static extern IntPtr GetEnhMetaFile ( string p0 );

  [DllImport ( "gdi32.dll", EntryPoint = "DeleteEnhMetaFile" )]
  public static extern bool DeleteEnhMetaFile ( IntPtr p0 );

  protected GdiMetafileNative ( )
  {
  }

  /// <summary>
  /// Every record begins with these two fields, so this struct can be read from any record pointer
  /// before its type is known.
  /// </summary>
  public struct RecordHeader
  {
    public uint Type;
    public uint Size;
  }

  public struct ArcRecord
  {
    public GdiMetafileNative.RecordHeader Header;
    public GdiMetafileNative.Rect Box;
    public GdiMetafileNative.Point2 Start;
    public GdiMetafileNative.Point2 End;
  }

  public struct Rect
  {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
  }

  public struct Size
  {
    public int Width;
    public int Height;
  }

  public struct Point2
  {
    public int X;
    public int Y;
  }

  /// <summary>
  /// Field order mirrors the native header layout. PtrToStructure maps fields by position, so
  /// reordering or inserting a field would misread everything after it.
  /// </summary>
  public struct MetafileHeader
  {
    public uint Type;
    public uint Size;
    public GdiMetafileNative.Rect Bounds;
    public GdiMetafileNative.Rect Frame;
    public uint Signature;
    public uint Version;
    public uint Bytes;
    public uint Records;
    public ushort Handles;
    public ushort Reserved;
    public uint DescriptionLength;
    public uint DescriptionOffset;
    public uint PaletteEntries;
    public GdiMetafileNative.Size DeviceSize;
    public GdiMetafileNative.Size MillimeterSize;
    public uint PixelFormatSize;
    public uint PixelFormatOffset;
    public uint OpenGl;
    public GdiMetafileNative.Size MicrometerSize;
  }

  public delegate int EnumMetaFileProc ( IntPtr p0, IntPtr p1, IntPtr p2, int p3, IntPtr p4 );
}
