namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Country a symbology belongs to (see <see cref="CountryAttribute"/>).
    /// </summary>
    public enum Country
    {
    }
}
