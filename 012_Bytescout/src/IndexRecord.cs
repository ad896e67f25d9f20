using System;
using System.Drawing;

/// <summary>
/// Фрагмент SERIES-записи, представляющий индекс секции, в которой содержится
/// фильтрованная подпоследовательность значений ряда.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2007)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>Index</td><td>2</td><td>Index into the SERIESDATA record block.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class IndexRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal IndexRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal IndexRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Индекс секции, в которой содержится фильтрованная подпоследовательность значений ряда. </summary> 
    public ushort Index { get { return ReadUInt16(0); } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>
    /// <param name="index">Индекс секции, в которой содержится фильтрованная подпоследовательность значений ряда</param>
    public static byte[] Create(ushort index)
    {
        // Payload is a single ushort, so the whole record is 6 bytes: header plus the index.
        int size = 2;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4166).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        BitConverter.GetBytes(index).CopyTo(record, 4);

        return record;
    }
    #endregion
}
