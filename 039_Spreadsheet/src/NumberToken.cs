/*
 * Nine-byte floating-point literal: a double at position 1, written with BitConverter and printed
 * either in the invariant culture or in a given one.
 */
using System;
using System.Globalization;

// 8-byte floating-point value.
internal class NumberToken : ValueToken
{
	public override string ToString()
	{
		return Convert.ToString(GetDoubleAt(1), CultureInfo.InvariantCulture);
	}

	public override string ToString(CultureInfo Locale)
	{
		return Convert.ToString(GetDoubleAt(1), Locale);
	}

	// xlNum
	internal override object GetValue()
	{
		return GetDoubleAt(1);
	}

	internal NumberToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 9;
	}

	internal NumberToken(double value)
		: base(31)
	{

		size = 9;
		data = new byte[size];
		data[0] = 31;
		BitConverter.GetBytes((double) value).CopyTo(data, 1);
	}

	internal NumberToken(string text)
		: base(31)
	{

		size = 9;
		data = new byte[size];
		data[0] = 31;
		// Double.Parse here uses the current culture while ToString() prints in the invariant
		// culture, so the two can disagree on the decimal separator.
		double value = Double.Parse(text);
		BitConverter.GetBytes((double) value).CopyTo(data, 1);
	}
}
