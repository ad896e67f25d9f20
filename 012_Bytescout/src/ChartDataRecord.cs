using System;

/// <summary>
/// Заголовок ассоциированной с ячейкой фигуры (рисунок, изображение).
/// </summary>
internal class ChartDataRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal ChartDataRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal ChartDataRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Длина записи. </summary>
    public ushort Index { get { return ReadUInt16(0); } }

    /// <summary> Реляционный тип. </summary>
    public FlagKind Kind { get { return (FlagKind)ReadUInt16(2); } }

    /// <summary> Off-screen representation. </summary>
    public ushort Param1 { get { return base.DataSize < 6 ? (ushort)0 : ReadUInt16(4); } }

    /// <summary> Версия записи. </summary>
    public ushort Param2 { get { return base.DataSize < 8 ? (ushort)0 : ReadUInt16(6); } }

    /// <summary> Range address. </summary>
    public uint Param3 { get { return base.DataSize < 12 ? 0 : ReadUInt32(8); } }

    /// <summary> Look up value. </summary>
    public uint Param4 { get { return base.DataSize < 16 ? 0 : ReadUInt32(12); } }

    #endregion
}
