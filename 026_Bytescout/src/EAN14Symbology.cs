/*
 * Produces an EAN-14 barcode on top of the EAN-128 symbology, switching only the symbology type.
 * Validation and the EncodedData setter both strip a leading "0101" or "01" before looking at the
 * digits. Validation requires exactly 14 digits whose last digit equals
 * DataBarEncoder.ComputeCheckChar of the first 13.
 */
using System;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class Ean14Symbology : Ean128Symbology
{
	public Ean14Symbology()
	{
		symbologyType = TrueSymbologyType.EAN14;
	}

	public Ean14Symbology(BarcodeSymbology code)
		: base(code)
	{
		symbologyType = TrueSymbologyType.EAN14;
	}

	public override bool ValidateData(string value, bool extended)
	{
		if (value.Length == 0)
		{
			return false;
		}

		// trim leading prefix
		bool prefix = value.StartsWith("0101", StringComparison.Ordinal);
		if (prefix)
		{
			value = value.Substring(4);
		}
		else
		{
			prefix = value.StartsWith("01", StringComparison.Ordinal);
			if (prefix)
			{
				value = value.Substring(2);
			}
		}

		if (value.Length != 14)
		{
			return false;
		}
		// contain only digits
		string s = "0123456789";
		foreach (char ch in value)
		{
			if (s.IndexOf(ch) == -1)
			{
				return false;
			}
		}
		string leftPart = value.Substring(0, 13);
		if (value[13] != DataBarEncoder.ComputeCheckChar(leftPart))
		{
			return false;
		}

		return true;
	}

	public override string EncodedData
	{
		get { return base.EncodedData; }
		set
		{
			string trimmed;
			if (value.StartsWith("0101"))
			{
				trimmed = value.Substring(4);
			}
			else if (value.StartsWith("01"))
			{
				trimmed = value.Substring(2);
			}
			else
			{
				trimmed = value;
			}

			// Thirteen digits get the check character appended; other lengths are stored behind
			// the prefix unchanged, without a computed check.
			if (trimmed.Length == 13)
			{
				base.EncodedData = "0101" + trimmed + DataBarEncoder.ComputeCheckChar(trimmed);
			}
			else
			{
				base.EncodedData = ("0101" + trimmed);
			}
		}
	}

	public override string GetAllowedCharsHint()
	{
		return "5300002000002";
	}

	protected override string GetDefaultData()
	{
		return "0104821973003148";
	}
}
