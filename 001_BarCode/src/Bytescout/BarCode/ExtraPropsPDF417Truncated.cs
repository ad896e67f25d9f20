namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the truncated PDF417 symbology: the same as of PDF417.
	/// </summary>
	public class ExtraPropsPDF417Truncated : ExtraPropsPDF417
	{
		public ExtraPropsPDF417Truncated(SymbologyOptions extraOptions)
			: base(extraOptions)
		{
		}
	}
}
