using System;

internal class MarkerRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal MarkerRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal MarkerRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>        
    public static byte[] Create()
    {
        // The payload is empty: the record is only the 4-byte header, with length 0.
        int size = 0;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4147).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);

        return record;
    }
    #endregion
}
