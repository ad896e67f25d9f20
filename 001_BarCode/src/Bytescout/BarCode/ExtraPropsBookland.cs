using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Bookland symbology.
	/// </summary>
	public class ExtraPropsBookland : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private NumericUpDown numericUpDownSupplementSpace;

		public ExtraPropsBookland(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			numericUpDownSupplementSpace = AddOption("Supplement space (pixels):", CreateNumeric(0, 100, _extraOptions.SupplementSpace));

			numericUpDownSupplementSpace.ValueChanged += delegate
			{
				_extraOptions.SupplementSpace = (int)numericUpDownSupplementSpace.Value;
				FireChangedEvent();
			};
		}
	}
}
