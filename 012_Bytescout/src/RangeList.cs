/*
 * Collects the operands of a list operator into one flat ArrayList. AppendOperands copies the
 * items of any RangeList operand instead of nesting it, and returns this same object, so repeated
 * calls grow one list.
 */
using System.Collections;

using System.Globalization;

using Bytescout.Spreadsheet;

internal class RangeList : FormulaOperator
{
	internal RangeList(byte[] b, ushort c)
		: base(b , c)
	{
		items = new ArrayList();
	}

	internal RangeList()
		: base((byte) 0x10)
	{
		items = new ArrayList();

		bjr = 9;
	}

	internal override object AppendOperands(object b, object c, Cell g)
	{
		if (b is RangeList)
		{
			items.AddRange(((RangeList)b).items);
		}
		else
		{
			items.Add(b);
		}

		if (c is RangeList)
		{
			items.AddRange(((RangeList)c).items);
		}
		else
		{
			items.Add(c);
		}

		return this;
	}

	/// <summary>
	/// Returns the live list, which RangeUnion edits in place.
	/// </summary>
	public System.Collections.ArrayList Items
	{
		get
		{
			return items;
		}
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(630);
	}

	public override  string ToString(System.Globalization.CultureInfo Locale)
	{
		return Locale.TextInfo.ListSeparator;
	}
}
