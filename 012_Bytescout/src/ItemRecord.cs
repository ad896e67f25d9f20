using System;
using System.Drawing;

/// <summary>
/// Фрагмент записи SERIESFILTER, который содержит номер строки или столбца набора данных исходного
/// рабочего листа.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2007)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>Item</td><td>2</td><td>Row or column number into the source worksheet record block.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class ItemRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal ItemRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal ItemRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает номер строки или столбца набора данных исходного рабочего листа. </summary>
    public ushort Item { get { return ReadUInt16(0); } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>
    /// <param name="item">Номер строки или столбца набора данных исходного рабочего листа</param>
    public static byte[] Create(ushort item)
    {
        // Two-byte payload after the 4-byte header. Item is stored unchanged, so 0 is a valid row
        // or column number.
        int size = 2;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4129).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        BitConverter.GetBytes(item).CopyTo(record, 4);

        return record;
    }
    #endregion
}
