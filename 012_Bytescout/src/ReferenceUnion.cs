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

	internal override object Evaluate(object b, object c, Cell g)
	{
		ReferenceUnion left = b as ReferenceUnion;

		if (left != null)
		{
			this.references.AddRange(((ReferenceUnion)b).references);
		}
		else
		{
			this.references.Add(b);
		}
		if (c is ReferenceUnion)
		{
			this.references.AddRange(((ReferenceUnion)c).references);
		}
		else
		{
			this.references.Add(c);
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
