/*
 * Reads and builds a 16-byte fill record with id 0x100A: two 4-byte colors, a pattern code, an
 * option word and two palette indexes. The getters read these fields. Three builders fill them
 * from system defaults, from a cell-style Interior, or from a chart FillFormat. BuildInterior and
 * BuildFill repeat the same pattern-to-code table and the same index rule (0 to 0x4F, 57 to 0x40,
 * anything else plus 7), so a change to either mapping has to be made in both places to keep their
 * records consistent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Constants;

internal class InteriorFormatRecord : RecordBase
{
    internal InteriorFormatRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal InteriorFormatRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    /// <summary>
    /// Colors are decoded by PixelColorCodec straight from recordData at BodyOffset, while the
    /// ushort fields go through ReadUInt16.
    /// </summary>
    public Color ForeColor
    {
        get
        {
            return PixelColorCodec.ReadColor(recordData, base.BodyOffset);
        }
    }
    public Color BackColor
    {
        get
        {
            return PixelColorCodec.ReadColor(recordData, base.BodyOffset + 4);
        }
    }
    /// <summary>
    /// The offsets here equal the builders' buffer offsets minus the 4-byte header. For example,
    /// Pattern reads 8, and the builders write the pattern code at buffer offset 12.
    /// </summary>
    public ushort Pattern
    {
        get { return ReadUInt16(8); }
    }
    public ushort ForeColorIndex
    {
        get { return ReadUInt16(12); }
    }
    public ushort BackColorIndex
    {
        get { return ReadUInt16(14); }
    }
    public ushort PatternColorIndex
    {
        get { return ReadUInt16(10); }
    }
    #endregion

    #region Static Methods
    /// <summary>
    /// Builds the record used without a given fill. The two colors are the system window color and
    /// window text color, the pattern code and option word are 1, and the indexes are 0x4E and
    /// 0x4D, the same pair BuildFill writes when both scheme colors are -4105.
    /// </summary>
    public static byte[] BuildDefaultInterior()
    {
        int dataLength = 16;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x100A).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);

        PixelColorCodec.WriteColor(recordBuffer, 4, SystemColors.Window);
        PixelColorCodec.WriteColor(recordBuffer, 8, SystemColors.WindowText);
        BitConverter.GetBytes((ushort)0x0001).CopyTo(recordBuffer, 12);
        BitConverter.GetBytes((ushort)0x0001).CopyTo(recordBuffer, 14);
        BitConverter.GetBytes((ushort)0x004E).CopyTo(recordBuffer, 16);
        BitConverter.GetBytes((ushort)0x004D).CopyTo(recordBuffer, 18);

        return recordBuffer;
    }
    public static byte[] BuildInterior(Interior interior)
    {
        int dataLength = 16;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x100A).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);

        // The RGB values come from XLSPallette lookups of the same palette indexes that are
        // re-encoded as index words further down.
        PixelColorCodec.WriteColor(recordBuffer, 4, XLSPallette.GetColor(interior.ColorIndex));
        PixelColorCodec.WriteColor(recordBuffer, 8, XLSPallette.GetColor(interior.PatternColorIndex));


        // Solid and any pattern not listed both give code 1, and None gives 0. For example, Gray50
        // becomes 2 and Checker becomes 9.
        ushort fmt;
        switch (interior.Pattern)
        {
            case PatternStyle.Solid:
                fmt = 1;
                break;
            case PatternStyle.SemiGray75:
                fmt = 10;
                break;
            case PatternStyle.Checker:
                fmt = 9;
                break;
            case PatternStyle.CrissCross:
                fmt = 16;
                break;
            case PatternStyle.Down:
                fmt = 7;
                break;
            case PatternStyle.Gray16:
                fmt = 17;
                break;
            case PatternStyle.Gray25:
                fmt = 4;
                break;
            case PatternStyle.Gray50:
                fmt = 2;
                break;
            case PatternStyle.Gray75:
                fmt = 3;
                break;
            case PatternStyle.Gray8:
                fmt = 18;
                break;
            case PatternStyle.Grid:
                fmt = 15;
                break;
            case PatternStyle.Horizontal:
                fmt = 5;
                break;
            case PatternStyle.LightDown:
                fmt = 13;
                break;
            case PatternStyle.LightHorizontal:
                fmt = 11;
                break;
            case PatternStyle.LightUp:
                fmt = 14;
                break;
            case PatternStyle.LightVertical:
                fmt = 12;
                break;
            case PatternStyle.Up:
                fmt = 8;
                break;
            case PatternStyle.Vertical:
                fmt = 6;
                break;
            case PatternStyle.None:
                fmt = 0;
                break;
            default:
                fmt = 1;
                break;
        }
        BitConverter.GetBytes(fmt).CopyTo(recordBuffer, 12);
        // The option word is always 0 here, unlike BuildDefaultInterior and BuildFill, which can
        // leave bit 0x1 set.
        BitConverter.GetBytes((ushort)0).CopyTo(recordBuffer, 14);
        ushort temp;
        // Palette index 0 becomes 0x4F and 57 becomes 0x40; every other index is shifted by 7, so
        // ColorIndex 3 is written as 10.
        switch (interior.ColorIndex)
        {
            case 0:
                temp = 0x004F;
                break;
            case 57:
                temp = 0x0040;
                break;
            default:
                temp = (ushort)(interior.ColorIndex + 7);
                break;
        }
        BitConverter.GetBytes(temp).CopyTo(recordBuffer, 16);
        // The pattern color index follows the same rule and goes into the last body word, at
        // buffer offset 18.
        switch (interior.PatternColorIndex)
        {
            case 0:
                temp = 0x004F;
                break;
            case 57:
                temp = 0x0040;
                break;
            default:
                temp = (ushort)(interior.PatternColorIndex + 7);
                break;
        }
        BitConverter.GetBytes(temp).CopyTo(recordBuffer, 18);

        return recordBuffer;
    }
    /// <summary>
    /// Builds the record from a chart FillFormat. The RGB colors come directly from ForeColor.Color
    /// and BackColor.Color instead of a palette lookup, and the index words come from the scheme
    /// colors.
    /// </summary>
    public static byte[] BuildFill(FillFormat fillFormat)
    {
        int dataLength = 16;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x100A).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);

        PixelColorCodec.WriteColor(recordBuffer, 4, fillFormat.ForeColor.Color);
        PixelColorCodec.WriteColor(recordBuffer, 8, fillFormat.BackColor.Color);

        ushort fmt;
        switch (fillFormat.Pattern)
        {
            case PatternStyle.Solid:
                fmt = 1;
                break;
            case PatternStyle.SemiGray75:
                fmt = 10;
                break;
            case PatternStyle.Checker:
                fmt = 9;
                break;
            case PatternStyle.CrissCross:
                fmt = 16;
                break;
            case PatternStyle.Down:
                fmt = 7;
                break;
            case PatternStyle.Gray16:
                fmt = 17;
                break;
            case PatternStyle.Gray25:
                fmt = 4;
                break;
            case PatternStyle.Gray50:
                fmt = 2;
                break;
            case PatternStyle.Gray75:
                fmt = 3;
                break;
            case PatternStyle.Gray8:
                fmt = 18;
                break;
            case PatternStyle.Grid:
                fmt = 15;
                break;
            case PatternStyle.Horizontal:
                fmt = 5;
                break;
            case PatternStyle.LightDown:
                fmt = 13;
                break;
            case PatternStyle.LightHorizontal:
                fmt = 11;
                break;
            case PatternStyle.LightUp:
                fmt = 14;
                break;
            case PatternStyle.LightVertical:
                fmt = 12;
                break;
            case PatternStyle.Up:
                fmt = 8;
                break;
            case PatternStyle.Vertical:
                fmt = 6;
                break;
            case PatternStyle.None:
                fmt = 0;
                break;
            default:
                fmt = 1;
                break;
        }
        BitConverter.GetBytes(fmt).CopyTo(recordBuffer, 12);

        // Bit 0x1 is set only when both the fore and back scheme colors are -4105; if either
        // differs, the word stays 0.
        ushort options = 0;
        if (fillFormat.ForeColor.SchemeColor == -4105 && fillFormat.BackColor.SchemeColor == -4105)
            options |= 0x1;
        BitConverter.GetBytes(options).CopyTo(recordBuffer, 14);

        ushort fgColorIndex;
        // -4105 gives 0x4E here but 0x4D for the background below, matching BuildDefaultInterior.
        // 0 and 57 map to 0x4F and 0x40, and any other value adds 7, so SchemeColor 10 becomes 17.
        switch (fillFormat.ForeColor.SchemeColor)
        {
            case -4105:
                fgColorIndex = 0x004E;
                break;
            case 0:
                fgColorIndex = 0x004F;
                break;
            case 57:
                fgColorIndex = 0x0040;
                break;
            default:
                fgColorIndex = (ushort)(fillFormat.ForeColor.SchemeColor + 7);
                break;
        }
        BitConverter.GetBytes(fgColorIndex).CopyTo(recordBuffer, 16);
        ushort color;
        // Same rule as the foreground, except that -4105 yields 0x4D.
        switch (fillFormat.BackColor.SchemeColor)
        {
            case -4105:
                color = 0x004D;
                break;
            case 0:
                color = 0x004F;
                break;
            case 57:
                color = 0x0040;
                break;
            default:
                color = (ushort)(fillFormat.BackColor.SchemeColor + 7);
                break;
        }
        BitConverter.GetBytes(color).CopyTo(recordBuffer, 18);
        
        return recordBuffer;
    }
    #endregion
}
