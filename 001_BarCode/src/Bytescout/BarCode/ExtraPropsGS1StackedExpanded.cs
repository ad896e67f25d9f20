using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the GS1 DataBar Expanded Stacked symbology.
	/// </summary>
	public class ExtraPropsGS1StackedExpanded : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private NumericUpDown numericUpDownGS1ExpandedStackedSegmentsNumber;

		public ExtraPropsGS1StackedExpanded(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			numericUpDownGS1ExpandedStackedSegmentsNumber = AddOption("Segments in a row:", CreateNumeric(2, 20, _extraOptions.GS1ExpandedStackedSegmentsNumber));

			numericUpDownGS1ExpandedStackedSegmentsNumber.ValueChanged += delegate
			{
				_extraOptions.GS1ExpandedStackedSegmentsNumber = (int)numericUpDownGS1ExpandedStackedSegmentsNumber.Value;
				FireChangedEvent();
			};
		}
	}
}
