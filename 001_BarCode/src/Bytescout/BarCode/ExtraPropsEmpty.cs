using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Frame of the symbologies that have no options of their own.
	/// </summary>
	public class ExtraPropsEmpty : BaseExtraPropsFrame
	{
		public ExtraPropsEmpty()
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Location = new Point(4, 8);
			label.Text = "This symbology has no extra options.";
			Controls.Add(label);
		}
	}
}
