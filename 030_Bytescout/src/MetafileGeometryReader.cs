using System;

using System.Runtime.InteropServices;

internal class MetafileGeometryReader
{
    private Painter geometry = null;
    public Painter Geometry
    {
        get { return geometry; }
    }

    // constructor
    public MetafileGeometryReader(string fileName)
    {
        // Load EMF-File
        IntPtr hEMFSpool = NativeMethods.GetEnhMetaFile(fileName);

        if (hEMFSpool == IntPtr.Zero)
            return;

        int iSize = Marshal.SizeOf(typeof(NativeMethods.EnhMetafileHeader));
        IntPtr pData = Marshal.AllocHGlobal(iSize);

        // Read the EMF-Datails and store them in a struct
        uint sizeH = NativeMethods.GetEnhMetaFileHeader(hEMFSpool, (uint)iSize, pData);
        NativeMethods.EnhMetafileHeader emfh = (NativeMethods.EnhMetafileHeader)
            Marshal.PtrToStructure(pData, typeof(NativeMethods.EnhMetafileHeader));

        // remove memory
        Marshal.FreeHGlobal(pData);

        // enumerate the records of the metafile
        NativeMethods.EnumEnhMetaFile(System.IntPtr.Zero, hEMFSpool,
            new NativeMethods.EnhMetafileEnumProc(EnumRecord),
            IntPtr.Zero, IntPtr.Zero);

        NativeMethods.DeleteEnhMetaFile(hEMFSpool);
    }

    // callback for each record of the metafile
    private int EnumRecord(
        IntPtr hDC,             // handle to device context
        IntPtr pHTable,         // pointer to metafile handle table
        IntPtr pEMFR,           // pointer to metafile record
        int iNumObjects,        // number of handles in handle table
        IntPtr pData            // application-defined data
       )
    {
        // get EMF-Structure
        NativeMethods.RecordHeader emfr = (NativeMethods.RecordHeader)
            Marshal.PtrToStructure(pEMFR, typeof(NativeMethods.RecordHeader));

        do
        {
            switch (emfr.Type)
            {
                case 1: // header
                    {
                        // get the header (bounds)
                        NativeMethods.EnhMetafileHeader emfh = (NativeMethods.EnhMetafileHeader)
                            Marshal.PtrToStructure(pEMFR, typeof(NativeMethods.EnhMetafileHeader));

                        // calculate the EMF size in device pixels
                        uint iWidth = (uint)(((float)
                            Math.Abs(emfh.Frame.Right - emfh.Frame.Left)
                             * emfh.DeviceSize.Width * 10f)
                             / (emfh.MillimeterSize.Width * 1000f));
                        uint iHeight = (uint)(
                            ((float)Math.Abs(emfh.Frame.Bottom - emfh.Frame.Top)
                            * emfh.DeviceSize.Height * 10f)
                            / (emfh.MillimeterSize.Height * 1000f));

                        // set painter sizes.
                        geometry = new Painter((float)iWidth, (float)iHeight);
                    }
                    break;
                case 55: // arc
                    {
                        NativeMethods.EnhRecord emfp = (NativeMethods.EnhRecord)
                            Marshal.PtrToStructure(pEMFR, typeof(NativeMethods.EnhRecord));

                        float a = (emfp.Bounds.Right - emfp.Bounds.Left) / 2f;
                        float b = (emfp.Bounds.Bottom - emfp.Bounds.Top) / 2f;
                        float c = (emfp.Bounds.Right - emfp.Bounds.Left) / 2f;
                        float d = (emfp.Bounds.Bottom - emfp.Bounds.Top) / 2f;

                        // x and y radius of the arc is determined by half the distance between the top and bottom
                        // side of the bounding box.

                        float result = 270f;
                        geometry.FillArc(new CellBorder(), a, b, c, d, 0f, result);
                    }
                    break;
                case 14:
                    break;
                default:
                    break;
            }
        }
        while (false);

        // return continue reading metafile.
        return 1;
    }
}
