using System;
using System.Drawing;

/// <summary>
/// Фрагмент записи графика, содержащий одно двухбайтовое значение.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2007)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>Value</td><td>2</td><td>Value.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class ValueRecord3 : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal ValueRecord3(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal ValueRecord3(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает значение записи. </summary> 
    public ushort Value { get { return ReadUInt16(0); } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>
    /// <param name="value">Значение записи</param>
    public static byte[] Create(ushort value)
    {
        // The declared payload is 18 bytes, but only its first two bytes are written, and the
        // remaining 16 stay zero.
        int size = 18;
        byte[] record = new byte[size + 4];

        // Value, the only thing read back, lives at payload offset 0.
        BitConverter.GetBytes((ushort)4125).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        BitConverter.GetBytes(value).CopyTo(record, 4);

        return record;
    }
    #endregion
}
