/*
 * Lists eight border style values; None is first, so it is the default.
 */
using System.Windows.Forms;


namespace Bytescout.BarCode
{
	public enum CustomBorderStyle
	{
		None, Dashed, Dotted, Bump, Etched, Flat, Raised, Sunken
	}
}
