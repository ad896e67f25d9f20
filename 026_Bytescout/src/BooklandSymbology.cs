/*
 * Bookland variant of the EAN-13 symbology, which accepts nine-digit data and builds its encoded
 * text from a stored prefix, the data and a check digit.
 */
using Bytescout.BarCode.Internal;
using System;

internal class BooklandSymbology : Ean13Symbology
{
	public BooklandSymbology()
	{
		symbologyType = TrueSymbologyType.Bookland;
	}

	public BooklandSymbology(BarcodeSymbology triggerObj)
		: base(triggerObj)
	{
		symbologyType = TrueSymbologyType.Bookland;
	}

	protected override string GetDefaultData()
	{
		return ResourceStrings.GetString("", 58588);
	}

	public override bool ValidateData(string value, bool useCD)
	{
		// Only exactly nine characters pass, so an empty string is rejected; each character must
		// also be in the EAN-13 digit set.
		if (value.Length != 9)
			return false;
		string tmpValue = value;
		foreach (char c in tmpValue)
			if (Ean13Symbology.Digits.IndexOf(c) == -1)
				return false;
		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return ResourceStrings.GetString("", 61711);
	}

	public override string GetEncodedText(bool forDemo)
	{
		// The check digit covers the prefix plus the data, the full text placed before it.
		return string.Concat(ResourceStrings.GetString("", 61657), EncodedData, ComputeCheckDigit(ResourceStrings.GetString("", 61657) + EncodedData).ToString());
	}
}
