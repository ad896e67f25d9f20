using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Codabar symbology.
	/// </summary>
	public class ExtraPropsCodabar : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxDrawIntercharacterGap;
		private CheckBox checkBoxShowStartStop;
		private ComboBox comboBoxCodabarStartSymbol;
		private ComboBox comboBoxCodabarStopSymbol;
		private ComboBox comboBoxCodabarChecksumAlgorithm;

		public ExtraPropsCodabar(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxDrawIntercharacterGap = AddOption("Draw intercharacter gap", CreateCheck(_extraOptions.DrawIntercharacterGap));
			checkBoxShowStartStop = AddOption("Show start and stop symbols", CreateCheck(_extraOptions.ShowStartStop));
			comboBoxCodabarStartSymbol = AddOption("Start symbol:", CreateEnumCombo(typeof(CodabarSpecialSymbol), _extraOptions.CodabarStartSymbol));
			comboBoxCodabarStopSymbol = AddOption("Stop symbol:", CreateEnumCombo(typeof(CodabarSpecialSymbol), _extraOptions.CodabarStopSymbol));
			comboBoxCodabarChecksumAlgorithm = AddOption("Checksum algorithm:", CreateEnumCombo(typeof(CodabarChecksumAlgorithm), _extraOptions.CodabarChecksumAlgorithm));

			checkBoxDrawIntercharacterGap.CheckedChanged += delegate
			{
				_extraOptions.DrawIntercharacterGap = checkBoxDrawIntercharacterGap.Checked;
				FireChangedEvent();
			};

			checkBoxShowStartStop.CheckedChanged += delegate
			{
				_extraOptions.ShowStartStop = checkBoxShowStartStop.Checked;
				FireChangedEvent();
			};

			comboBoxCodabarStartSymbol.SelectedIndexChanged += delegate
			{
				_extraOptions.CodabarStartSymbol = (CodabarSpecialSymbol)comboBoxCodabarStartSymbol.SelectedItem;
				FireChangedEvent();
			};

			comboBoxCodabarStopSymbol.SelectedIndexChanged += delegate
			{
				_extraOptions.CodabarStopSymbol = (CodabarSpecialSymbol)comboBoxCodabarStopSymbol.SelectedItem;
				FireChangedEvent();
			};

			comboBoxCodabarChecksumAlgorithm.SelectedIndexChanged += delegate
			{
				_extraOptions.CodabarChecksumAlgorithm = (CodabarChecksumAlgorithm)comboBoxCodabarChecksumAlgorithm.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
