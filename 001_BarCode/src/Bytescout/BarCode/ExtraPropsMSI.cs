using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the MSI symbology.
	/// </summary>
	public class ExtraPropsMSI : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxMSIChecksumAlgorithm;

		public ExtraPropsMSI(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxMSIChecksumAlgorithm = AddOption("Checksum algorithm:", CreateEnumCombo(typeof(MSIChecksumAlgorithm), _extraOptions.MSIChecksumAlgorithm));

			comboBoxMSIChecksumAlgorithm.SelectedIndexChanged += delegate
			{
				_extraOptions.MSIChecksumAlgorithm = (MSIChecksumAlgorithm)comboBoxMSIChecksumAlgorithm.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
