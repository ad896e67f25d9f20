/*
 * Ways a chart can draw blank data points: gap, span or zero.
 */
using System;

namespace Bytescout.Spreadsheet.Charts
{
	public enum DisplayBlanksAs
	{
		Gap = 0,
		Span = 1,
		Zero = 2,
	}
}
