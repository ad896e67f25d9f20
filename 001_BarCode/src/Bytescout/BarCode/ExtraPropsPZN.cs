using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the PZN symbology.
	/// </summary>
	public class ExtraPropsPZN : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxDrawIntercharacterGap;
		private ComboBox comboBoxPZNType;

		public ExtraPropsPZN(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxDrawIntercharacterGap = AddOption("Draw intercharacter gap", CreateCheck(_extraOptions.DrawIntercharacterGap));
			comboBoxPZNType = AddOption("PZN type:", CreateEnumCombo(typeof(PZNType), _extraOptions.PZNType));

			checkBoxDrawIntercharacterGap.CheckedChanged += delegate
			{
				_extraOptions.DrawIntercharacterGap = checkBoxDrawIntercharacterGap.Checked;
				FireChangedEvent();
			};

			comboBoxPZNType.SelectedIndexChanged += delegate
			{
				_extraOptions.PZNType = (PZNType)comboBoxPZNType.SelectedItem;
				FireChangedEvent();
			};
		}
	}
}
