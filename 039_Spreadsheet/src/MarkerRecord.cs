/*
 * Reads and builds a chart marker record with a 20-byte body. The getters read two RGB colors at
 * body offsets 0 and 4, then words at 8, 10, 12 and 14; RawSize reads the dword at 12, which spans
 * the last two of those words. BuildMarkerBytes writes that layout from a Marker, or a fixed
 * default when the marker is null. It also writes a size dword at body offset 16 that no getter
 * here reads.
 */
using System;

internal class MarkerRecord : RecordBase
{
    internal MarkerRecord(byte[] container) : this(container, 0) { }
    internal MarkerRecord(byte[] container, uint start) : base(container, start) { }

    public System.Drawing.Color Color
    {
        get
        {
            byte r = ReadByte(0);
            byte g = ReadByte(1);
            byte b = ReadByte(2);
            // FromArgb with three arguments gives a fully opaque color; the fourth byte of each
            // color slot is not read.
            return System.Drawing.Color.FromArgb((int)r, (int)g, (int)b);
        }
    }
    public System.Drawing.Color BackgroundColor
    {
        get
        {
            byte r = ReadByte(4);
            byte g = ReadByte(5);
            byte b = ReadByte(6);
            return System.Drawing.Color.FromArgb((int)r, (int)g, (int)b);
        }
    }

    public ushort Format
    {
        get { return ReadUInt16(8); }
    }

    public ushort Symbol
    {
        get { return ReadUInt16(10); }
    }

    public ushort MarkerStyleCode
    {
        get { return ReadUInt16(12); }
    }

    public ushort MarkerSize
    {
        get { return ReadUInt16(14); }
    }

    public uint RawSize
    {
        get { return ReadUInt32(12); }
    }
    public static byte[] BuildMarkerBytes(Bytescout.Spreadsheet.Charts.Marker marker, bool AutoMarker)
    {
        int size = 20;
        byte[] ret = null;
        for (int pass = 0; pass < 2; pass++)
        {
            switch (pass)
            {
                case 0:
                    ret = new byte[size + 4];
                    break;
                case 1:
                    {
                        // Array offsets are body offsets plus 4 for the header, so ret[12] is what
                        // Format reads and ret[14] is what Symbol reads.
                        System.BitConverter.GetBytes((ushort)4105).CopyTo(ret, 0);
                        System.BitConverter.GetBytes((ushort)size).CopyTo(ret, 2);
                        if (marker != null)
                        {
                            // Both colors are always the system window-text color, whatever the
                            // marker's settings are.
                            PixelColorCodec.WriteColor(ret, 4, System.Drawing.SystemColors.WindowText);
                            PixelColorCodec.WriteColor(ret, 8, System.Drawing.SystemColors.WindowText);
                            ushort grbKind = 0;
                            // Maps the style to its stored code. Dash and Dot get 7 and 6, so the
                            // codes are not in enum order, and Picture and any unlisted style
                            // leave the code at 0.
                            switch (marker.Style)
                            {
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Square: grbKind = 0x1; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Diamond: grbKind = 0x2; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Triangle: grbKind = 0x3; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.X: grbKind = 0x4; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Star: grbKind = 0x5; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Dash: grbKind = 0x7; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Dot: grbKind = 0x6; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Circle: grbKind = 0x8; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Plus: grbKind = 0x9; break;
                                case Bytescout.Spreadsheet.Charts.MarkerStyle.Picture: break;
                                default: grbKind = 0; break;
                            }
                            System.BitConverter.GetBytes(grbKind).CopyTo(ret, 12);
                            // The word at body offset 10 is 1 only when the style code is nonzero
                            // and AutoMarker is true; otherwise it is 0.
                            if (grbKind == 0 || AutoMarker == false)
                                System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 14);
                            else
                                System.BitConverter.GetBytes((ushort)1).CopyTo(ret, 14);
                            System.BitConverter.GetBytes((ushort)77).CopyTo(ret, 16);
                            System.BitConverter.GetBytes((ushort)77).CopyTo(ret, 18);
                            // Converts the marker size in points to twips (1/1440 inch), which is
                            // the size times 20; for example, a size of 5 gives 100 and 4.5 gives
                            // 90.
                            uint size_twips = (uint)Math.Round(marker.Size / 72d * 1440d);
                            System.BitConverter.GetBytes(size_twips).CopyTo(ret, 20);
                        }
                        else
                        {
                            // A null marker gets style code 0, a 0 flag and a fixed size dword of
                            // 60.
                            PixelColorCodec.WriteColor(ret, 4, System.Drawing.SystemColors.WindowText);
                            PixelColorCodec.WriteColor(ret, 8, System.Drawing.SystemColors.WindowText);
                            System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 12);
                            System.BitConverter.GetBytes((ushort)0).CopyTo(ret, 14);
                            System.BitConverter.GetBytes((ushort)77).CopyTo(ret, 16);
                            System.BitConverter.GetBytes((ushort)77).CopyTo(ret, 18);
                            System.BitConverter.GetBytes((uint)60).CopyTo(ret, 20);
                        }
                    }
                    break;
            }
        }
        return ret;
    }
}
