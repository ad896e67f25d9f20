using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Numly symbology.
	/// </summary>
	public class ExtraPropsNumly : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxDrawIntercharacterGap;

		public ExtraPropsNumly(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxDrawIntercharacterGap = AddOption("Draw intercharacter gap", CreateCheck(_extraOptions.DrawIntercharacterGap));

			checkBoxDrawIntercharacterGap.CheckedChanged += delegate
			{
				_extraOptions.DrawIntercharacterGap = checkBoxDrawIntercharacterGap.Checked;
				FireChangedEvent();
			};
		}
	}
}
