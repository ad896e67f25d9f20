using System;
using System.Drawing;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Interior = Bytescout.Spreadsheet.Charts.Interior;
using Bytescout.Spreadsheet.Constants;
using FillPattern = Bytescout.Spreadsheet.Constants.PatternStyle;

/// <summary>
/// Фрагмент BIFF-записи, представляющий настройки области построения графика.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2007)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>ForeColor</td><td>4</td><td>Foreground color.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">4</td><td>BackColor</td><td>4</td><td>Background color.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">8</td><td>PatternStyle</td><td>2</td><td>Fill pattern.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">10</td><td>ReservedFlags</td><td>2</td><td>Index to chart background</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">12</td><td>ForeColorIndex</td><td>2</td><td>Index to foreground color.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">14</td><td>BackColorIndex</td><td>2</td><td>Index to background color.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class CellFillRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal CellFillRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal CellFillRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает цвет переднего плана. </summary>
    public Color ForeColor { get { return ColorCodec.ReadColor(Data, base.DataOffset); } }

    /// <summary> Возвращает цвет заполнения. </summary> 
    public Color BackColor { get { return ColorCodec.ReadColor(Data, base.DataOffset + 4); } }

    /// <summary> Возвращает тип заливки. </summary> 
    public ushort PatternStyle { get { return ReadUInt16(8); } }

    /// <summary> Возвращает индекс до цвета переднего плана для типа заливок 0x0001 и 0x0002. </summary> 
    public ushort ForeColorIndex { get { return ReadUInt16(12); } }

    /// <summary> Возвращает индекс до цвета заднего плана для типа заливок 0x0001 и 0x0002. </summary> 
    public ushort BackColorIndex { get { return ReadUInt16(14); } }

    /// <summary> Возвращает индекс до цвета заднего плана графика. </summary> 
    public ushort ReservedFlags { get { return ReadUInt16(10); } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи с параметрами области построения графика
    /// </summary>
    public static byte[] CreateDefault()
    {
        // The record is a 4-byte header (type, then payload length) followed by a 16-byte payload,
        // so payload offset N sits at array index N + 4.
        int size = 16;
        byte[] record = new byte[size + 4];

        // BitConverter writes in the platform byte order; the stored format is read as
        // little-endian, which holds on the targets this runs on.
        BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        // Payload offset 0 gets the window background and offset 4 the window text colour,
        // matching the ForeColor and BackColor offsets the reader uses.
        ColorCodec.WriteColor(record, 4, SystemColors.Window);
        ColorCodec.WriteColor(record, 8, SystemColors.WindowText);
        // Payload offsets 8 and 10 both get 1: the pattern code and the flags word.
        BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 14);
        // The index fields get 78 and 77, the same codes FromFillFormat writes for an automatic
        // (-4105) fore and back colour.
        BitConverter.GetBytes((ushort)78).CopyTo(record, 16);
        BitConverter.GetBytes((ushort)77).CopyTo(record, 18);

        return record;
    }

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи с параметрами области построения графика
    /// </summary>
    public static byte[] FromInterior(Interior interior)
    {
        int size = 16;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        // Both colours go through the palette lookup, so they follow ColorIndex and
        // PatternColorIndex rather than any direct colour value.
        ColorCodec.WriteColor(record, 4, XLSPallette.Colour(interior.ColorIndex));
        ColorCodec.WriteColor(record, 8, XLSPallette.Colour(interior.PatternColorIndex));

        // This table is the same in FromFillFormat; a change to one must be made in the other.
        // Every pattern not listed, Solid included, ends up as code 1.
        ushort pattern;
        switch (interior.Pattern)
        {
            case FillPattern.None: pattern = 0; break;
            case FillPattern.Gray50: pattern = 2; break;
            case FillPattern.Gray75: pattern = 3; break;
            case FillPattern.Gray25: pattern = 4; break;
            case FillPattern.Horizontal: pattern = 5; break;
            case FillPattern.Vertical: pattern = 6; break;
            case FillPattern.Down: pattern = 7; break;
            case FillPattern.Up: pattern = 8; break;
            case FillPattern.Checker: pattern = 9; break;
            case FillPattern.SemiGray75: pattern = 10; break;
            case FillPattern.LightHorizontal: pattern = 11; break;
            case FillPattern.LightVertical: pattern = 12; break;
            case FillPattern.LightDown: pattern = 13; break;
            case FillPattern.LightUp: pattern = 14; break;
            case FillPattern.Grid: pattern = 15; break;
            case FillPattern.CrissCross: pattern = 16; break;
            case FillPattern.Gray16: pattern = 17; break;
            case FillPattern.Gray8: pattern = 18; break;
            default: pattern = 1; break;
        }
        BitConverter.GetBytes(pattern).CopyTo(record, 12);
        // The flags word is always 0 here, unlike FromFillFormat, which sets bit 0 for an
        // all-automatic fill.
        BitConverter.GetBytes((ushort)0).CopyTo(record, 14);

        // Palette index 0 maps to 79 and 57 maps to 64; every other index is shifted by 7, so
        // index 10 is stored as 17. A value that overflows ushort wraps around without an error.
        ushort colorIndex;
        switch (interior.ColorIndex)
        {
            case 0: colorIndex = 79; break;
            case 57: colorIndex = 64; break;
            default: colorIndex = (ushort)(interior.ColorIndex + 7); break;
        }
        BitConverter.GetBytes(colorIndex).CopyTo(record, 16);

        // The pattern colour is mapped the same way as the fill colour, and colorIndex is reused
        // for it.
        switch (interior.PatternColorIndex)
        {
            case 0: colorIndex = 79; break;
            case 57: colorIndex = 64; break;
            default: colorIndex = (ushort)(interior.PatternColorIndex + 7); break;
        }
        BitConverter.GetBytes(colorIndex).CopyTo(record, 18);

        return record;
    }

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи с параметрами области построения графика
    /// </summary>
    public static byte[] FromFillFormat(FillFormat fill)
    {
        int size = 16;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4106).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        ColorCodec.WriteColor(record, 4, fill.ForeColor.Color);
        ColorCodec.WriteColor(record, 8, fill.BackColor.Color);

        ushort pattern;
        switch (fill.Pattern)
        {
            case FillPattern.None: pattern = 0; break;
            case FillPattern.Gray50: pattern = 2; break;
            case FillPattern.Gray75: pattern = 3; break;
            case FillPattern.Gray25: pattern = 4; break;
            case FillPattern.Horizontal: pattern = 5; break;
            case FillPattern.Vertical: pattern = 6; break;
            case FillPattern.Down: pattern = 7; break;
            case FillPattern.Up: pattern = 8; break;
            case FillPattern.Checker: pattern = 9; break;
            case FillPattern.SemiGray75: pattern = 10; break;
            case FillPattern.LightHorizontal: pattern = 11; break;
            case FillPattern.LightVertical: pattern = 12; break;
            case FillPattern.LightDown: pattern = 13; break;
            case FillPattern.LightUp: pattern = 14; break;
            case FillPattern.Grid: pattern = 15; break;
            case FillPattern.CrissCross: pattern = 16; break;
            case FillPattern.Gray16: pattern = 17; break;
            case FillPattern.Gray8: pattern = 18; break;
            default: pattern = 1; break;
        }
        BitConverter.GetBytes(pattern).CopyTo(record, 12);

        // Bit 0 is set only when both colours are automatic (-4105). If only one of them is
        // automatic, that colour still gets its 78 or 77 code, but the flag stays clear.
        ushort flags = 0;
        if (fill.ForeColor.SchemeColor == -4105 && fill.BackColor.SchemeColor == -4105)
        {
            flags |= 1;
        }
        BitConverter.GetBytes(flags).CopyTo(record, 14);

        ushort colorIndex;
        // -4105 is checked before the +7 default. Without that case it would reach the default and
        // wrap to a large ushort.
        switch (fill.ForeColor.SchemeColor)
        {
            case -4105: colorIndex = 78; break;
            case 0: colorIndex = 79; break;
            case 57: colorIndex = 64; break;
            default: colorIndex = (ushort)(fill.ForeColor.SchemeColor + 7); break;
        }
        BitConverter.GetBytes(colorIndex).CopyTo(record, 16);

        switch (fill.BackColor.SchemeColor)
        {
            case -4105: colorIndex = 77; break;
            case 0: colorIndex = 79; break;
            case 57: colorIndex = 64; break;
            default: colorIndex = (ushort)(fill.BackColor.SchemeColor + 7); break;
        }
        BitConverter.GetBytes(colorIndex).CopyTo(record, 18);

        return record;
    }
    #endregion
}
