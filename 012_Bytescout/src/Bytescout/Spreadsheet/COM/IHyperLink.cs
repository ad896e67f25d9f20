using Bytescout.Spreadsheet.Structures;

namespace Bytescout.Spreadsheet.COM
{
	public interface IHyperLink
	{
		/// <summary>
		/// Address part of the hyperlink.
		/// </summary>
		string Address { get; set; }

		/// <summary>
		/// Gets the range of the cells that contains hyperlink.
		/// </summary>
		CellsRange Range { get; }

		/// <summary>
		/// Tool-tip text for the hyperlink.
		/// </summary>
		string ScreenTip { get; set; }

		/// <summary>
		/// Subaddress value set for the hyperlink.
		/// </summary>
		string SubAddress { get; set; }

		/// <summary>
		/// Display text for the hyperlink.
		/// </summary>
		string TextToDisplay { get; set; }
	}
}
