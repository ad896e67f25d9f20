using System;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet.Charts;

/// <summary>
/// Фрагмент BIFF-записи, представляющий данные области построения графика.
/// </summary>
internal class FontSettingsRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal FontSettingsRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal FontSettingsRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Table

    public ushort Value0 { get { return ReadUInt16(0); } }

    public ushort Value1 { get { return ReadUInt16(2); } }

    public ushort Value2 { get { return ReadUInt16(4); } }

    public ushort Value3 { get { return ReadUInt16(6); } }

    public ushort Value4 { get { return ReadUInt16(8); } }

    public ushort Value5 { get { return ReadUInt16(10); } }

    public ushort Value6 { get { return ReadUInt16(12); } }

    public ushort Value7 { get { return ReadUInt16(14); } }

    public ushort Value8 { get { return ReadUInt16(16); } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи с параметрами по умолчанию
    /// </summary>
    public static byte[] CreateDefault()
    {
        // 18-byte payload; the writes below fill it in two-byte steps from offset 4 up to array
        // index 21, the last byte.
        int size = 18;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4194).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 8);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 16);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 18);
        // This writes payload offset 16, which the reader exposes as Value8.
        BitConverter.GetBytes((ushort)239).CopyTo(record, 20);

        return record;
    }
    #endregion
}
