using System.Drawing;

/// <summary>
/// Представляет запись SertTheme - компоновка заголовка упакованной темы.
/// </summary>
/// <remarks>
/// <h2>Компоновка содержимого BIFF-записи</h2>
/// <h3>Англоязычное описание (MS Excel 2011)</h3>
/// <table border="1" bordercolor="#CCC" rules="all" cellpadding="3">
/// <tbody>
/// <tr style="valign: top;"><td>Offset</td><td>Name</td><td>Size</td><td>Contents</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">0</td><td>header</td><td>6</td><td>Record BrtBeginThemeElements</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">6</td><td>Option1</td><td>1</td><td>Тип темы – тема рабочего листа (0x43) или тема хранилища (0x44).</td></tr>
/// <tr style="valign: top;"><td bgcolor="#CCC">7</td><td>Option2</td><td>1</td><td>Версия темы – 0, 1 или 2. 0 в данный момент не используется.</td></tr>
/// </tbody>
/// </table>
/// </remarks>
internal class OptionsRecord : WordTripleRecord
{
    #region Константы, переменные, конструкторы и деструкторы

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    internal OptionsRecord(byte[] data) : this(data, 0) { }

    /// <summary> Конструктор </summary>
    /// <param name="data"> Содержимое записи </param>
    /// <param name="offset"> Смещение в записи </param>
    internal OptionsRecord(byte[] data, uint offset) : base(data, offset) { }

    #endregion

    #region FrtHeader

    /// <summary> Тип темы – тема рабочего листа (0x43) или тема хранилища (0x44). </summary>
    public byte Option1 { get { return ReadByte(6); } }

    /// <summary> Версия темы – 0, 1 или 2. 0 в данный момент не используется. </summary>
    public byte Option2 { get { return ReadByte(7); } }

    #endregion
}
