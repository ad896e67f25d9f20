/*
 * Vertical position of a text run; baseline, implicitly 0, is the default.
 */
namespace Bytescout.Spreadsheet.OpenXML.Types
{
	internal enum VerticalAlignRun
	{
		baseline,
		superscript,
		subscript
	}
}
