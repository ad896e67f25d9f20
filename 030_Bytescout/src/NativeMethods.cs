/*
 * Declares the gdi32 enhanced-metafile functions, plus the structs and callback type used to read
 * a metafile. A caller opens a file with GetEnhMetaFile, reads its header with
 * GetEnhMetaFileHeader, walks its records through EnumEnhMetaFile with an EnhMetafileEnumProc, and
 * finally releases the handle with DeleteEnhMetaFile.
 */
using System;

using System.Runtime.InteropServices;

internal abstract class NativeMethods
{
    // Metafile Header Record Signature
    public const uint HeaderSignature = 0x464d4520;

    // Record Types
    public const uint EmrHeader = 1;
    /// <summary>
    /// Record type numbers compared against RecordHeader.Type.
    /// </summary>
    public const uint EmrArcTo = 55;
    public const uint EmrEof = 14;

    /// <summary>
    /// Fills lpbBuffer with up to cbBuffer bytes of the header and returns a byte count, or zero on
    /// failure.
    /// </summary>
    [DllImport("gdi32", EntryPoint = "GetEnhMetaFileHeader")]
    public static extern uint GetEnhMetaFileHeader(
        IntPtr hemf,            // handle to an enhanced metafile
        uint cbBuffer,          // size of the buffer that receives the data
        IntPtr lpbBuffer);      // buffer that receives the metafile header

    /// <summary>
    /// Invokes lpEnhMetaFunc once per record; a nonzero return continues the walk and zero stops
    /// it. The delegate must stay reachable until this call returns.
    /// </summary>
    [DllImport("gdi32", EntryPoint = "EnumEnhMetaFile")]
    public static extern bool EnumEnhMetaFile(
        System.IntPtr hDC,             // handle to device context
        System.IntPtr hemf,            // handle to an enhanced metafile
        EnhMetafileEnumProc lpEnhMetaFunc,                // callback
        System.IntPtr lpData,          // optional application-defined data
        System.IntPtr lpRect);         // rectangle coordinates

    /// <summary>
    /// Returns IntPtr.Zero when the file cannot be opened as an enhanced metafile.
    /// </summary>
    [DllImport("gdi32", EntryPoint = "GetEnhMetaFile")]
    public static extern IntPtr GetEnhMetaFile(
        string filename);

    [DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
    public static extern bool DeleteEnhMetaFile(
        IntPtr hemf);

    /// <summary>
    /// Field order and types must match the native layout, because instances are read with
    /// Marshal.PtrToStructure and C# structs default to sequential layout.
    /// </summary>
    public struct RecordHeader
    {
        public uint Type;
        public uint Size;
    }

    public struct EnhRecord
    {
        public RecordHeader Header;
        public RectangleBounds Bounds;
        public PointInt Start;
        public PointInt End;
    }

    public struct RectangleBounds
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct MetafileSize
    {
        public int Width;
        public int Height;
    }

    public struct PointInt
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Mirrors the header record field by field from the record's start, so no field may be added,
    /// removed or reordered.
    /// </summary>
    public struct EnhMetafileHeader
    {
        public uint Type;
        public uint Size;
        public RectangleBounds Bounds;
        public RectangleBounds Frame;
        public uint Signature;
        public uint Version;
        public uint Bytes;
        public uint Records;
        public ushort Handles;
        public ushort Reserved;
        public uint Description;
        public uint DescriptionOffset;
        public uint PixelFormat;
        public MetafileSize DeviceSize;
        public MetafileSize MillimeterSize;
        public uint Flags;
        public uint Padding;
        public uint PixelFormatSize;
        public MetafileSize OpenGlSize;
    }

    public delegate int EnhMetafileEnumProc(
        IntPtr hDC,
        IntPtr pHTable,
        IntPtr pEMFR,
        int iNumObjects,
        IntPtr pData);
}
