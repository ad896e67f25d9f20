using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the DataMatrix symbology.
	/// </summary>
	public class ExtraPropsDataMatrix : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxDataMatrixSize;
		private ComboBox comboBoxDataMatrixCompactionMode;

		public ExtraPropsDataMatrix(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxDataMatrixSize = AddOption("Symbol size:", CreateEnumCombo(typeof(DataMatrixSize), _extraOptions.DataMatrixSize));
			comboBoxDataMatrixCompactionMode = AddOption("Compaction mode:", CreateEnumCombo(typeof(DataMatrixCompactionMode), _extraOptions.DataMatrixCompactionMode));

			comboBoxDataMatrixSize.SelectedIndexChanged += delegate
			{
				_extraOptions.DataMatrixSize = (DataMatrixSize)comboBoxDataMatrixSize.SelectedItem;
				FireChangedEvent();
			};

			comboBoxDataMatrixCompactionMode.SelectedIndexChanged += delegate
			{
				_extraOptions.DataMatrixCompactionMode = (DataMatrixCompactionMode)comboBoxDataMatrixCompactionMode.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
