/*
 * Reads an enhanced metafile from disk through GDI and derives its size while enumerating its
 * records. The MetafileLoader constructor opens the file and copies its header into managed
 * memory. It then walks the records through EnumEnhMetaFile, which calls OnRecord once per record.
 * OnRecord sets the size field from the header record and passes arc records to size.aslh.
 * GdiNative holds the P/Invoke declarations and structs whose field order mirrors the native
 * layouts, and MetafileSource builds a loader and exposes its size.
 */
using System;
using System.Runtime.InteropServices;

     internal class MetafileLoader 
       {
          /// <summary>
          /// Set by OnRecord when the header record is seen. If the file cannot be opened, it is
          /// never assigned and keeps its default.
          /// </summary>
          private MetafileSize size;
          public MetafileSize Size
            { 
            get { return size; }
          }
          public MetafileLoader(string path)
          {
            nint handle;
            handle=GdiNative.GetEnhMetaFile(path);
            // GetEnhMetaFile returns zero when the file cannot be opened. In that case nothing is
            // read and no handle needs deleting.
            if(handle!=0)
            {
               int headerSize;
               // The buffer is sized to the struct's marshaled size so that PtrToStructure reads a
               // complete header.
               headerSize=Marshal.SizeOf(typeof(GdiNative.MetafileHeader));
               nint buffer;
               buffer=Marshal.AllocHGlobal(headerSize);
               GdiNative.GetEnhMetaFileHeader(handle,(uint)headerSize,buffer);
               GdiNative.MetafileHeader header;
               header=(GdiNative.MetafileHeader)Marshal.PtrToStructure(buffer,typeof(GdiNative.MetafileHeader));
               // Freed right after marshaling, because the managed struct copy no longer depends
               // on the unmanaged buffer.
               Marshal.FreeHGlobal(buffer);
               // A zero device context means the records are enumerated without being drawn. The
               // call returns only after OnRecord has run for each record, so size is settled when
               // the constructor ends.
               GdiNative.EnumEnhMetaFile(IntPtr.Zero,handle,new GdiNative.EnumProc(OnRecord),IntPtr.Zero,IntPtr.Zero);
               // Releases the GDI handle. This is reached only when the open succeeded.
               GdiNative.DeleteEnhMetaFile(handle);
            }
          }
          private int OnRecord(nint deviceContext,nint handleTable,nint record,int objectCount,nint data)
          {
            GdiNative.RecordHeader header;
            // Every record begins with a type and a size, so reading just this header is enough to
            // choose the case.
            header=(GdiNative.RecordHeader)Marshal.PtrToStructure(record,typeof(GdiNative.RecordHeader));
            switch(header.Type)
            {
                case GdiNative.RecordTypeArcTo:
                {
                     GdiNative.BoundedRecord arc;
                     arc=(GdiNative.BoundedRecord)Marshal.PtrToStructure(record,typeof(GdiNative.BoundedRecord));
                     // Half the box width and half the box height are each passed twice, followed
                     // by 0 and 270. For example, a box 0 to 100 across and 0 to 60 down gives 50,
                     // 30, 50, 30.
                     size.aslh(new BrushStroke(),(arc.Box.Right-arc.Box.Left)/2f,(arc.Box.Bottom-arc.Box.Top)/2f,(arc.Box.Right-arc.Box.Left)/2f,(arc.Box.Bottom-arc.Box.Top)/2f,0f,270f);
                     break;
                }
                case GdiNative.RecordTypeHeader:
                {
                     GdiNative.MetafileHeader metafileHeader;
                     metafileHeader=(GdiNative.MetafileHeader)Marshal.PtrToStructure(record,typeof(GdiNative.MetafileHeader));
                     {
                        uint widthPixels;
                        uint heightPixels;
                        // Frame is in hundredths of a millimeter. Multiplying by 10 and dividing
                        // by millimeters times 1000 converts it to millimeters and then to device
                        // pixels, and Abs tolerates reversed edges. For example, a frame 21000
                        // wide on a 1000-pixel, 250 mm device gives 21000*1000*10/250000 = 840.
                        widthPixels=(uint)((float)System.Math.Abs(metafileHeader.Frame.Right-metafileHeader.Frame.Left)*(float)metafileHeader.DeviceSize.Width*10f/(metafileHeader.MillimeterSize.Width*1000f));
                        heightPixels=(uint)((float)System.Math.Abs(metafileHeader.Frame.Bottom-metafileHeader.Frame.Top)*(float)metafileHeader.DeviceSize.Height*10f/(metafileHeader.MillimeterSize.Height*1000f));
                        size=new MetafileSize((float)widthPixels,(float)heightPixels);
                     }
                     break;
                }
            }
            // A nonzero return tells GDI to go on to the next record, so every record is visited.
            return 1;
          }
       }
     internal abstract class GdiNative 
       {
          public const uint EmfSignature=1179469088u;
          public const uint RecordTypeHeader=1u;
          public const uint RecordTypeArcTo=55u;
          public const uint RecordTypeEof=14u;
          [DllImport("gdi32",EntryPoint="GetEnhMetaFileHeader")]public static extern uint GetEnhMetaFileHeader(nint metafile,uint bufferSize,nint buffer);
          [DllImport("gdi32",EntryPoint="EnumEnhMetaFile")]public static extern bool EnumEnhMetaFile(nint deviceContext,nint metafile,GdiNative.EnumProc callback,nint data,nint bounds);
          [DllImport("gdi32",EntryPoint="GetEnhMetaFile")]public static extern nint GetEnhMetaFile(string fileName);
          [DllImport("gdi32",EntryPoint="DeleteEnhMetaFile")]public static extern bool DeleteEnhMetaFile(nint metafile);
          /// <summary>
          /// PtrToStructure maps these structs onto native memory by their default sequential
          /// layout. Reordering or retyping any field would shift every field after it.
          /// </summary>
          public struct RecordHeader 
            {
               public uint Type;
               public uint Size;
            }
          /// <summary>
          /// Layout of an arc record: the common header, then the bounding box, then the start and
          /// end points.
          /// </summary>
          public struct BoundedRecord 
            {
               public GdiNative.RecordHeader Header;
               public GdiNative.Rect Box;
               public GdiNative.Point2 Start;
               public GdiNative.Point2 End;
            }
          public struct Rect
            {
               public int Left;
               public int Top;
               public int Right;
               public int Bottom;
            }
          public struct Size2 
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
          /// Mirrors the GDI ENHMETAHEADER field by field. OnRecord reads only Frame, DeviceSize
          /// and MillimeterSize.
          /// </summary>
          public struct MetafileHeader 
            {
               public uint Type;
               public uint Size;
               public GdiNative.Rect Bounds;
               public GdiNative.Rect Frame;
               public uint Signature;
               public uint Version;
               public uint Bytes;
               public uint Records;
               public ushort Handles;
               public ushort Reserved;
               public uint DescriptionLength;
               public uint DescriptionOffset;
               public uint PaletteEntries;
               public GdiNative.Size2 DeviceSize;
               public GdiNative.Size2 MillimeterSize;
               public uint PixelFormatCount;
               public uint PixelFormatOffset;
               public uint OpenGl;
               public GdiNative.Size2 MicrometerSize;
            }
          /// <summary>
          /// Callback signature for EnumEnhMetaFile, which OnRecord matches.
          /// </summary>
          public delegate int EnumProc(nint deviceContext,nint handleTable,nint record,int objectCount,nint data);
       }
     internal class MetafileSource {
          private readonly MetafileLoader loader;
          internal MetafileSize Metafile
            { 
            // Returns what the loader computed during construction; the file is not read again.
            get { return loader.Size; }
          }
          public MetafileSource(string name)
          {
            // The file is opened, read and released inside this call.
            loader=new MetafileLoader(name);
          }
       }
