/*
 * A nine-byte number token, a code byte followed by an eight-byte double, built from a buffer, a
 * double or text.
 */
using System;

using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

using System.Globalization;

internal class NumberToken2 : ValuePtgBase
{
	internal NumberToken2(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 9;
	}

	internal NumberToken2(double value) : base(31)
	{
		base.size = 9;
		this.data = new byte[size];
		this.data[0] = 31;
		BitConverter.GetBytes(value).CopyTo(this.data, 1);
	}

	internal NumberToken2(string text) : base(31)
	{
		base.size = 9;
		this.data = new byte[size];
		this.data[0] = 31;
		// double.Parse uses the current culture and throws FormatException on text that isn't a
		// number.
		double value = double.Parse(text);
		BitConverter.GetBytes(value).CopyTo(this.data, 1);
	}

	internal override object GetValue()
	{
		return this.ReadDouble(1);
	}

	public override string ToString()
	{
		// Invariant culture keeps the decimal separator fixed, whereas the overload below formats
		// with the given locale.
		return Convert.ToString(this.ReadDouble(1), CultureInfo.InvariantCulture);
	}

	public override string ToString(CultureInfo Locale)
	{
		return Convert.ToString(this.ReadDouble(1), Locale);
	}
}
