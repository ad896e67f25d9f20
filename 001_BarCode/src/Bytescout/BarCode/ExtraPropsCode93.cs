using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Options of the Code 93 symbology.
	/// </summary>
	public class ExtraPropsCode93 : BaseExtraPropsFrame
	{
		private readonly SymbologyOptions _extraOptions;
		private CheckBox checkBoxShowStartStop;

		public ExtraPropsCode93(SymbologyOptions extraOptions)
		{
			_extraOptions = extraOptions;

			checkBoxShowStartStop = AddOption("Show start and stop symbols", CreateCheck(_extraOptions.ShowStartStop));

			checkBoxShowStartStop.CheckedChanged += delegate
			{
				_extraOptions.ShowStartStop = checkBoxShowStartStop.Checked;
				FireChangedEvent();
			};
		}
	}
}
