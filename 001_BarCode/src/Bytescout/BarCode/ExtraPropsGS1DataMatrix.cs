namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the GS1 DataMatrix symbology: the same as of DataMatrix.
	/// </summary>
	public class ExtraPropsGS1DataMatrix : ExtraPropsDataMatrix
	{
		public ExtraPropsGS1DataMatrix(SymbologyOptions extraOptions)
			: base(extraOptions)
		{
		}
	}
}
