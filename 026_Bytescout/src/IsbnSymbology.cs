using Bytescout.BarCode.Internal;

/// <summary>
/// ISBN as an EAN-13 "978"/"979" bar code; an ISBN-10 (9 digits and check) gets the "978" prefix.
/// </summary>
internal class IsbnSymbology : Ean13Symbology
{
	public IsbnSymbology()
	{
		symbologyType = TrueSymbologyType.ISBN;
	}

	public IsbnSymbology(BarcodeSymbology source)
		: base(source)
	{
		symbologyType = TrueSymbologyType.ISBN;
	}

	private static string ToEanDigits(string value)
	{
		string digits = value.Replace("-", "").Replace(" ", "");
		if (digits.Length == 9 || digits.Length == 10)
			return "978" + digits.Substring(0, 9);
		return digits;
	}

	public override bool ValidateData(string value, bool extended)
	{
		string digits = value.Replace("-", "").Replace(" ", "");
		if (digits.Length == 10 && digits[9] != 'X' && digits[9] != 'x' && Digits.IndexOf(digits[9]) == -1)
			return false;
		if (digits.Length == 10)
			digits = digits.Substring(0, 9);
		for (int i = 0; i < digits.Length; i++)
		{
			if (Digits.IndexOf(digits[i]) == -1)
				return false;
		}
		return base.ValidateData(ToEanDigits(value), extended);
	}

	public override string EncodedData
	{
		get { return base.EncodedData; }
		set
		{
			if (!ValidateData(value, false))
				base.EncodedData = value;
			else
				base.EncodedData = ToEanDigits(value);
		}
	}

	public override string GetAllowedCharsHint()
	{
		return "ISBN";
	}
}
