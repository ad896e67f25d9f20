using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Code 128 symbology.
	/// </summary>
	public class ExtraPropsCode128 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxCode128Alphabet;

		public ExtraPropsCode128(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxCode128Alphabet = AddOption("Alphabet:", CreateEnumCombo(typeof(Code128Alphabet), _extraOptions.Code128Alphabet));

			comboBoxCode128Alphabet.SelectedIndexChanged += delegate
			{
				_extraOptions.Code128Alphabet = (Code128Alphabet)comboBoxCode128Alphabet.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
