using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the EAN-13 symbology.
	/// </summary>
	public class ExtraPropsEAN13 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private readonly MainProperties _mainProperties;
		private TextBox textBoxSupplementValue;
		private NumericUpDown numericUpDownSupplementSpace;

		public ExtraPropsEAN13(MainProperties mainProperties, SymbologyOptions extraOptions)
		{
			_mainProperties = mainProperties;
			_extraOptions = extraOptions;

			textBoxSupplementValue = AddOption("Supplement value:", CreateText(_mainProperties.SupplementValue));
			numericUpDownSupplementSpace = AddOption("Supplement space (pixels):", CreateNumeric(0, 100, _extraOptions.SupplementSpace));

			textBoxSupplementValue.TextChanged += delegate
			{
				_mainProperties.SupplementValue = textBoxSupplementValue.Text;
				FireChangedEvent();
			};

			numericUpDownSupplementSpace.ValueChanged += delegate
			{
				_extraOptions.SupplementSpace = (int)numericUpDownSupplementSpace.Value;
				FireChangedEvent();
			};
		}
	}
}
