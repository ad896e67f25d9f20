using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Worksheet state that the BIFF and OOXML readers and writers keep between records:
	/// stream offsets, note and hyperlink lists, index rows and part paths.
	/// </summary>
	public partial class Worksheet
	{
		internal int EndOffset;
		internal CellAddressList noteAddresses;
		internal EntryList protectedRanges;
		internal ushort dimensionFlags;
		internal int firstIndexedRow;
		internal int lastIndexedRow;
		internal int boundSheetOffset;
		internal ushort sheetXfIndex;
		internal bool _dontCopyOfficeArt;
		internal KeyList hyperlinkRanges;
		internal string drawingPath;
		internal string legacyDrawingPath;
		internal string printerSettingsPath;

		/// <summary>Cell at a row and column given as unsigned record values.</summary>
		internal Cell this[uint row, uint col]
		{
			get { return this[(int)row, (int)col]; }
		}
	}
}
