/*
 * Passes a border kind and options unchanged to the BorderBase constructor.
 */
using Bytescout.Spreadsheet.Constants;

internal class BorderDescriptor : BorderBase
{
	public BorderDescriptor(int kind, BorderOptions options)
		: base(kind, options)
	{
	}
}
