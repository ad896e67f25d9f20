using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the PDF417 symbology.
	/// </summary>
	public class ExtraPropsPDF417 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxPDF417ErrorCorrectionLevel;
		private ComboBox comboBoxPDF417CompactionMode;
		private CheckBox checkBoxPDF417UseManualSize;
		private NumericUpDown numericUpDownPDF417ColumnCount;
		private NumericUpDown numericUpDownPDF417RowCount;

		public ExtraPropsPDF417(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxPDF417ErrorCorrectionLevel = AddOption("Error correction level:", CreateEnumCombo(typeof(PDF417ErrorCorrectionLevel), _extraOptions.PDF417ErrorCorrectionLevel));
			comboBoxPDF417CompactionMode = AddOption("Compaction mode:", CreateEnumCombo(typeof(PDF417CompactionMode), _extraOptions.PDF417CompactionMode));
			checkBoxPDF417UseManualSize = AddOption("Use manual size", CreateCheck(_extraOptions.PDF417UseManualSize));
			numericUpDownPDF417ColumnCount = AddOption("Columns:", CreateNumeric(0, 30, _extraOptions.PDF417ColumnCount));
			numericUpDownPDF417RowCount = AddOption("Rows:", CreateNumeric(0, 90, _extraOptions.PDF417RowCount));

			comboBoxPDF417ErrorCorrectionLevel.SelectedIndexChanged += delegate
			{
				_extraOptions.PDF417ErrorCorrectionLevel = (PDF417ErrorCorrectionLevel)comboBoxPDF417ErrorCorrectionLevel.SelectedItem;
				FireChangedEvent();
			};

			comboBoxPDF417CompactionMode.SelectedIndexChanged += delegate
			{
				_extraOptions.PDF417CompactionMode = (PDF417CompactionMode)comboBoxPDF417CompactionMode.SelectedItem;
				FireChangedEvent();
			};

			checkBoxPDF417UseManualSize.CheckedChanged += delegate
			{
				_extraOptions.PDF417UseManualSize = checkBoxPDF417UseManualSize.Checked;
				FireChangedEvent();
			};

			numericUpDownPDF417ColumnCount.ValueChanged += delegate
			{
				_extraOptions.PDF417ColumnCount = (int)numericUpDownPDF417ColumnCount.Value;
				FireChangedEvent();
			};

			numericUpDownPDF417RowCount.ValueChanged += delegate
			{
				_extraOptions.PDF417RowCount = (int)numericUpDownPDF417RowCount.Value;
				FireChangedEvent();
			};
		}
	}
}
