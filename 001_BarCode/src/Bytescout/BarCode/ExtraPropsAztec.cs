using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Aztec symbology.
	/// </summary>
	public class ExtraPropsAztec : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxAztecErrorCorrectionLevel;
		private NumericUpDown numericUpDownAztecSymbolSize;

		public ExtraPropsAztec(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxAztecErrorCorrectionLevel = AddOption("Error correction level:", CreateEnumCombo(typeof(AztecErrorCorrectionLevel), _extraOptions.AztecErrorCorrectionLevel));
			numericUpDownAztecSymbolSize = AddOption("Symbol size (0 = auto):", CreateNumeric(0, 36, _extraOptions.AztecSymbolSize));

			comboBoxAztecErrorCorrectionLevel.SelectedIndexChanged += delegate
			{
				_extraOptions.AztecErrorCorrectionLevel = (AztecErrorCorrectionLevel)comboBoxAztecErrorCorrectionLevel.SelectedItem;
				FireChangedEvent();
			};

			numericUpDownAztecSymbolSize.ValueChanged += delegate
			{
				_extraOptions.AztecSymbolSize = (int)numericUpDownAztecSymbolSize.Value;
				FireChangedEvent();
			};
		}
	}
}
