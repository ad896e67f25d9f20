using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the ISBN symbology.
	/// </summary>
	public class ExtraPropsISBN : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private readonly MainProperties _mainProperties;
		private TextBox textBoxSupplementValue;
		private NumericUpDown numericUpDownSupplementSpace;
		private CheckBox checkBoxISBNAutoCaption;
		private TextBox textBoxISBNCaptionTemplate;

		public ExtraPropsISBN(MainProperties mainProperties, SymbologyOptions extraOptions)
		{
			_mainProperties = mainProperties;
			_extraOptions = extraOptions;

			textBoxSupplementValue = AddOption("Supplement value:", CreateText(_mainProperties.SupplementValue));
			numericUpDownSupplementSpace = AddOption("Supplement space (pixels):", CreateNumeric(0, 100, _extraOptions.SupplementSpace));
			checkBoxISBNAutoCaption = AddOption("Draw ISBN caption", CreateCheck(_extraOptions.ISBNAutoCaption));
			textBoxISBNCaptionTemplate = AddOption("ISBN caption template:", CreateText(_extraOptions.ISBNCaptionTemplate));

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

			checkBoxISBNAutoCaption.CheckedChanged += delegate
			{
				_extraOptions.ISBNAutoCaption = checkBoxISBNAutoCaption.Checked;
				FireChangedEvent();
			};

			textBoxISBNCaptionTemplate.TextChanged += delegate
			{
				_extraOptions.ISBNCaptionTemplate = textBoxISBNCaptionTemplate.Text;
				FireChangedEvent();
			};
		}
	}
}
