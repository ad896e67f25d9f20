using System;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

/// <summary>
/// Фрагмент BIFF-записи, содержащий адрес диапазона ячеек.
/// </summary>
internal class RangeAddressRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal RangeAddressRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal RangeAddressRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает первую строку диапазона. </summary> 
    public ushort FirstRow { get { return ReadUInt16(0); } }

    /// <summary> Возвращает последнюю строку диапазона. </summary> 
    public ushort LastRow { get { return ReadUInt16(2); } }

    /// <summary> Возвращает первый столбец диапазона. </summary> 
    public byte FirstColumn { get { return ReadByte(4); } }

    /// <summary> Возвращает последний столбец диапазона. </summary> 
    public byte LastColumn { get { return ReadByte(5); } }

    /// <summary> Возвращает длину дополнительных данных, если они есть. </summary> 
    public ushort Options { get { return ReadUInt16(12); } }

    /// <summary> Возвращает массив байт остатка записи. </summary> 
    public byte[] Tail { get { return ReadBytes(12, base.DataSize - 12);  } }

    /// <summary> Ссылка на диапазон. </summary>
    public CellRangeAddress Range { get { return new CellRangeAddress(FirstRow, LastRow, FirstColumn, LastColumn); } }

    #endregion
}
