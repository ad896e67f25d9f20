using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the MaxiCode symbology.
	/// </summary>
	public class ExtraPropsMaxiCode : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxMaxiCodeEnableCustomWidth;
		private NumericUpDown numericUpDownMaxiCodeMode;

		public ExtraPropsMaxiCode(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxMaxiCodeEnableCustomWidth = AddOption("Custom width", CreateCheck(_extraOptions.MaxiCodeEnableCustomWidth));
			numericUpDownMaxiCodeMode = AddOption("Mode:", CreateNumeric(2, 6, _extraOptions.MaxiCodeMode));

			checkBoxMaxiCodeEnableCustomWidth.CheckedChanged += delegate
			{
				_extraOptions.MaxiCodeEnableCustomWidth = checkBoxMaxiCodeEnableCustomWidth.Checked;
				FireChangedEvent();
			};

			numericUpDownMaxiCodeMode.ValueChanged += delegate
			{
				_extraOptions.MaxiCodeMode = (byte)numericUpDownMaxiCodeMode.Value;
				FireChangedEvent();
			};
		}
	}
}
