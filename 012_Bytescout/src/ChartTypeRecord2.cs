using System;
using System.Drawing;
using Bytescout.Spreadsheet.Charts;

/// <summary>
/// Седержит основную информацию о типе диаграммы и дополнительные флаги, заимствованные из ранних версий MS Excel.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2007)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>Depth</td><td>2</td><td>X-азмерность графика.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">2</td><td>Extra</td><td>2</td><td>Y-азмерность графика.</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">4</td><td>Flags</td><td>2</td><td>Дополнительные параметры.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class ChartTypeRecord2 : BiffRecord2
{

    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal ChartTypeRecord2(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal ChartTypeRecord2(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает X-размерность графика, если он создан на основе легендой диаграммы. В противном случае значение этого поля - 0. </summary> 
    public short Depth { get { return ReadInt16(0); } }

    /// <summary> Возвращает Y-размерность графика, если он создан на основе легендой диаграммы. В противном случае значение этого поля - 0. </summary> 
    public ushort Extra { get { return ReadUInt16(2); } }

    /// <summary> Возвращает 2D параметр. </summary> 
    public bool FlagBit0 { get { return (Flags & 1) == 1; } }

    /// <summary> Возвращает 3D параметр. </summary> 
    public bool FlagBit1 { get { return (Flags & 2) == 2; } }

    /// <summary> Возвращает 2?D параметр. </summary> 
    public bool FlagBit2 { get { return (Flags & 4) == 4; } }

    /// <summary> Возвращает ряд параметр. </summary> 
    public bool FlagBit3 { get { return (Flags & 8) == 8; } }

    /// <summary> Возвращает дополнительные параметры. </summary> 
    public ushort Flags { get { return ReadUInt16(4);  } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>
    /// <param name="chartType">Тип графика</param>
    public static byte[] Create(ChartType chartType)
    {
        // Overlap stays 0 for clustered types and becomes -100 for stacked ones. Any chart type
        // that is not listed writes overlap 0 and flags 0, the same as ColumnClustered.
        short overlap = 0;
        ushort flags = 0;

        switch (chartType)
        {
            case ChartType.BarClustered:
            case ChartType.BarClustered3D:
                // Bit 0 separates bar from column, bit 1 marks stacked and bit 2 marks 100%
                // stacked, so BarStacked100 is 1|2|4 = 7.
                flags = 1;
                break;
            case ChartType.BarStacked:
            case ChartType.BarStacked3D:
                overlap = -100;
                flags = 3;
                break;
            case ChartType.BarStacked100:
            case ChartType.BarStacked1003D:
                overlap = -100;
                flags = 7;
                break;
            case ChartType.ColumnClustered:
            case ChartType.ColumnClustered3D:
                flags = 0;
                break;
            case ChartType.ColumnStacked:
            case ChartType.ColumnStacked3D:
                overlap = -100;
                flags = 2;
                break;
            case ChartType.ColumnStacked100:
            case ChartType.ColumnStacked1003D:
                overlap = -100;
                flags = 6;
                break;
        }

        int size = 6;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4119).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        BitConverter.GetBytes(overlap).CopyTo(record, 4);
        // Fixed value 150 at payload offset 2, the field the reader exposes as Extra.
        BitConverter.GetBytes((ushort)150).CopyTo(record, 6);
        BitConverter.GetBytes(flags).CopyTo(record, 8);

        return record;
    }
    #endregion
}
