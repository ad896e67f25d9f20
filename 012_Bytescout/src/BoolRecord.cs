using System;

/// <summary>
/// Фрагмент записи графика, содержащий логический признак.
/// </summary>
internal class BoolRecord : BiffRecord2
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal BoolRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal BoolRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region Свойства

    /// <summary> Возвращает true, если первое поле записи равно 1. </summary> 
    public bool Flag { get { return ReadUInt16(0) == 1; } }

    #endregion

    #region Служебные методы

    /// <summary>
    /// Создаёт вспомогательный массив байт бинарного представления записи
    /// </summary>
    /// <param name="flag">Значение признака</param>
    public static byte[] Create(bool flag)
    {
        // The length field says 18 bytes; only the first word carries the flag, and the rest is
        // zero-filled.
        int size = 18;
        byte[] record = new byte[size + 4];

        BitConverter.GetBytes((ushort)4161).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
        // The reader treats only the exact value 1 as true, so this writes 1 rather than any other
        // nonzero value.
        BitConverter.GetBytes((ushort)(flag ? 1 : 0)).CopyTo(record, 4);

        return record;
    }
    #endregion
}
