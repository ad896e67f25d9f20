using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the ITF-14 and GTIN-14 symbology.
	/// </summary>
	public class ExtraPropsITF14 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxOnlyHorizontalBearerBar;

		public ExtraPropsITF14(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxOnlyHorizontalBearerBar = AddOption("Only horizontal bearer bars", CreateCheck(_extraOptions.OnlyHorizontalBearerBar));

			checkBoxOnlyHorizontalBearerBar.CheckedChanged += delegate
			{
				_extraOptions.OnlyHorizontalBearerBar = checkBoxOnlyHorizontalBearerBar.Checked;
				FireChangedEvent();
			};
		}
	}
}
