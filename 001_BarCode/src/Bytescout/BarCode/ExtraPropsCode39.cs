using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Code 39 symbology.
	/// </summary>
	public class ExtraPropsCode39 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxDrawIntercharacterGap;
		private CheckBox checkBoxShowStartStop;

		public ExtraPropsCode39(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxDrawIntercharacterGap = AddOption("Draw intercharacter gap", CreateCheck(_extraOptions.DrawIntercharacterGap));
			checkBoxShowStartStop = AddOption("Show start and stop symbols", CreateCheck(_extraOptions.ShowStartStop));

			checkBoxDrawIntercharacterGap.CheckedChanged += delegate
			{
				_extraOptions.DrawIntercharacterGap = checkBoxDrawIntercharacterGap.Checked;
				FireChangedEvent();
			};

			checkBoxShowStartStop.CheckedChanged += delegate
			{
				_extraOptions.ShowStartStop = checkBoxShowStartStop.Checked;
				FireChangedEvent();
			};
		}
	}
}
