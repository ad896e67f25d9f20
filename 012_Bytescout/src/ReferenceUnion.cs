/*
 * Collects references into one flat list. Evaluating it appends both operands, copying in the
 * members of any operand that is itself a ReferenceUnion instead of nesting it, and returns this
 * same instance.
 */
using System.Collections;
using System.Globalization;

using Bytescout.Spreadsheet;

internal class ReferenceUnion : ComparisonToken
{
	private ArrayList references = new ArrayList();

	internal ReferenceUnion(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal ReferenceUnion() : base(16)
	{
		base.Precedence = 9;
	}

	internal override object Evaluate(object left, object right, Cell cell)
	{
		ReferenceUnion leftUnion = left as ReferenceUnion;

		if (leftUnion != null)
		{
			// The list belongs to this instance, so evaluating it again appends to what it already
			// holds.
			this.references.AddRange(((ReferenceUnion)left).references);
		}
		else
		{
			this.references.Add(left);
		}
		if (right is ReferenceUnion)
		{
			this.references.AddRange(((ReferenceUnion)right).references);
		}
		else
		{
			this.references.Add(right);
		}
		return this;
	}

	public ArrayList References
	{
		get
		{
			return this.references;
		}
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("ფ", 58957), 63109);
	}

	public override string ToString(CultureInfo Locale)
	{
		return Locale.TextInfo.ListSeparator;
	}
}
