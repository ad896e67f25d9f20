using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Telepen symbology.
	/// </summary>
	public class ExtraPropsTelepen : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private ComboBox comboBoxTelepenAlphabet;

		public ExtraPropsTelepen(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			comboBoxTelepenAlphabet = AddOption("Alphabet:", CreateEnumCombo(typeof(TelepenAlphabet), _extraOptions.TelepenAlphabet));

			comboBoxTelepenAlphabet.SelectedIndexChanged += delegate
			{
				_extraOptions.TelepenAlphabet = (TelepenAlphabet)comboBoxTelepenAlphabet.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
