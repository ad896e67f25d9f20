using Bytescout.Spreadsheet.Structures;

namespace Bytescout.Spreadsheet.COM
{
	/// <summary>
	/// Group of hyperlinks.
	/// </summary>
	public interface IHyperLinks
	{
		void Add(CellsRange Anchor, string Address, string SubAddress, string ScreenTip, string TextToDisplay);

		void Add(HyperLink item);

		/// <summary>
		/// Getes hyperlinks count.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// removes hyperlink at the specified index.
		/// </summary>
		void RemoveAt(int index);

		/// <summary>
		/// Set or gets hyperlink at the specified index.
		/// </summary>
		HyperLink this[int index] { get; set; }
	}
}
