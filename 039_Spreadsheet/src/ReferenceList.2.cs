/*
 * Collects the operands of the list operator in yuf, which Items exposes. Evaluate flattens a
 * ReferenceList on either side into its items and returns itself, so chained operators yield one
 * flat list.
 */
using System.Collections;
using System.Globalization;
using Bytescout.Spreadsheet;

internal partial class ReferenceList : FormulaToken
{
	internal ReferenceList(byte[] bytes, ushort size) : base(bytes, size)
	{
		yuf = new ArrayList();
	}

	internal ReferenceList() : base((byte)16)
	{
		yuf = new ArrayList();
		yoi = 9;
	}

	internal override object Evaluate(object left, object right, Cell target)
	{
		ReferenceList leftList = left as ReferenceList;
		if (leftList == null)
		{
			// Items pile up across repeated calls, because yuf is created only in the
			// constructors.
			yuf.Add(left);
		}
		else
		{
			yuf.AddRange(((ReferenceList)left).yuf);
		}

		if (right is ReferenceList)
		{
			yuf.AddRange(((ReferenceList)right).yuf);
		}
		else
		{
			yuf.Add(right);
		}

		return this;
	}

	public ArrayList Items
	{
		get { return yuf; }
	}

	public override string ToString()
	{
		return ResourceLookup.GetString(4435);
	}

	public override string ToString(CultureInfo Locale)
	{
		return Locale.TextInfo.ListSeparator;
	}
}
