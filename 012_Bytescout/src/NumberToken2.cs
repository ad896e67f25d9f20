using System;

using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

using System.Globalization;

internal class NumberToken2 : ValuePtgBase
{
	internal NumberToken2(byte[] b, ushort c) : base(b, c)
	{
		base.size = 9;
	}

	internal NumberToken2(double b) : base(31)
	{
		base.size = 9;
		this.data = new byte[size];
		this.data[0] = 31;
		BitConverter.GetBytes(b).CopyTo(this.data, 1);
	}

	internal NumberToken2(string b) : base(31)
	{
		base.size = 9;
		this.data = new byte[size];
		this.data[0] = 31;
		double num = double.Parse(b);
		BitConverter.GetBytes(num).CopyTo(this.data, 1);
	}

	internal override object GetValue()
	{
		return this.ReadDouble(1);
	}

	public override string ToString()
	{
		return Convert.ToString(this.ReadDouble(1), CultureInfo.InvariantCulture);
	}

	public override string ToString(CultureInfo Locale)
	{
		return Convert.ToString(this.ReadDouble(1), Locale);
	}
}
