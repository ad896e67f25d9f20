namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the QR Code symbology: the same as of GS1QRCode.
	/// </summary>
	public class ExtraPropsQRCode : ExtraPropsGS1QRCode
	{
		public ExtraPropsQRCode(SymbologyOptions extraOptions)
			: base(extraOptions)
		{
		}
	}
}
