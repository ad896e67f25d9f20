using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Macro PDF417 symbology.
	/// </summary>
	public class ExtraPropsMacroPDF417 : ExtraPropsPDF417
	{
		private CheckBox checkBoxPDF417CreateMacro;
		private NumericUpDown numericUpDownPDF417FileID;
		private NumericUpDown numericUpDownPDF417SegmentIndex;
		private CheckBox checkBoxPDF417LastSegment;

		public ExtraPropsMacroPDF417(SymbologyOptions extraOptions)
			: base(extraOptions)
		{
			checkBoxPDF417CreateMacro = AddOption("Create macro", CreateCheck(extraOptions.PDF417CreateMacro));
			numericUpDownPDF417FileID = AddOption("File ID:", CreateNumeric(0, 899899, extraOptions.PDF417FileID));
			numericUpDownPDF417SegmentIndex = AddOption("Segment index:", CreateNumeric(0, 99998, extraOptions.PDF417SegmentIndex));
			checkBoxPDF417LastSegment = AddOption("Last segment", CreateCheck(extraOptions.PDF417LastSegment));

			checkBoxPDF417CreateMacro.CheckedChanged += delegate
			{
				extraOptions.PDF417CreateMacro = checkBoxPDF417CreateMacro.Checked;
				FireChangedEvent();
			};

			numericUpDownPDF417FileID.ValueChanged += delegate
			{
				extraOptions.PDF417FileID = (int)numericUpDownPDF417FileID.Value;
				FireChangedEvent();
			};

			numericUpDownPDF417SegmentIndex.ValueChanged += delegate
			{
				extraOptions.PDF417SegmentIndex = (int)numericUpDownPDF417SegmentIndex.Value;
				FireChangedEvent();
			};

			checkBoxPDF417LastSegment.CheckedChanged += delegate
			{
				extraOptions.PDF417LastSegment = checkBoxPDF417LastSegment.Checked;
				FireChangedEvent();
			};
		}
	}
}
