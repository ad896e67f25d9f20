/*
 * Union operator that gathers operands: Evaluate appends first and then second to its own list,
 * flattening any operand that is itself a union list, and returns itself so that IntersectionToken
 * and RangeUnionToken can process the members.
 */
using System.Collections;
using System.Globalization;
using Bytescout.Spreadsheet;

internal class UnionListToken : OperatorToken
{
	private ArrayList operands = new ArrayList();

	public ArrayList Operands
	{
		get
		{
			return operands;
		}
	}

	public override string ToString()
	{
		return StringTable3.GetString("4486D064F5DEF314B71EA5F414C13F456305DE9EDEA65B9136D36366AC2A", 63339);
	}

	public override string ToString(CultureInfo Locale)
	{
		// The separator follows the culture, for example a comma for en-US.
		return Locale.TextInfo.ListSeparator;
	}

	internal UnionListToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}

	internal UnionListToken()
		: base(16)
	{

		paramCount = 9;
	}

	internal override object Evaluate(object first, object second, Cell cell)
	{
		if (first is UnionListToken)
		{
			// Operands accumulate on this instance, so evaluating the same token twice appends the
			// operands twice.
			operands.AddRange(((UnionListToken) first).operands);
		}
		else
		{
			operands.Add(first);
		}

		if (second is UnionListToken)
		{
			operands.AddRange(((UnionListToken) second).operands);
		}
		else
		{
			operands.Add(second);
		}

		return this;
	}
}
