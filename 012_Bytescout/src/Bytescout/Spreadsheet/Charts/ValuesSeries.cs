using System;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ValuesSeries.
	/// </summary>
	public abstract class ValuesSeries : Series
	{
		public ValuesSeries(Range values) : base(values)
		{
		}
	}
}
