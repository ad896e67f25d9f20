namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the MicroPDF417 symbology: the same as of PDF417.
	/// </summary>
	public class ExtraPropsMicroPDF417 : ExtraPropsPDF417
	{
		public ExtraPropsMicroPDF417(SymbologyOptions extraOptions)
			: base(extraOptions)
		{
		}
	}
}
