/*
 * Defines UPC-A and UPC-E symbologies on top of the EAN-13 machinery, plus two USPS label
 * symbologies built on the numeric base. UPC-A accepts 11 or 12 digits and rewrites its data into
 * EAN-13 form by adding a leading zero, so the inherited check digit and encoding can be used.
 * UPC-E goes a step further: it expands its short code to that 12-digit form before the check
 * digit is computed, and picks digit parities from that check digit. The USPS classes only fix the
 * data length and pass the encoded data through unchanged.
 */
using System;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class UpcaSymbology : Ean13Symbology
{
	public UpcaSymbology()
	{
		this.symbologyType = TrueSymbologyType.UPCA;
	}

	public UpcaSymbology(BarcodeSymbology barcode) 
		: base(barcode)
	{
		this.symbologyType = TrueSymbologyType.UPCA;
	}

	protected override string GetDefaultData()
	{
		return "";
	}

	/// <summary>
	/// Eleven digits mean the check digit has not been added yet, and they are refused in protect
	/// context. Twelve digits must end in the check digit computed on the EAN-13 form, which is a
	/// leading zero plus the first eleven digits.
	/// </summary>
	public override bool ValidateData(string Data, bool IsProtectContext)
	{
		if (Data.Length == 11)
		{
			if (IsProtectContext)
				return false;

			for (int i = 0; i < Data.Length; ++i)
			{
				if (-1 == Digits.IndexOf(Data[i]))
					return false;
			}

			return true;
		}

		if (Data.Length != 12)
			return false;

		char vCheck = ComputeCheckDigit("0" + Data.Substring(0, 11));
		if (Data[11] != vCheck)
			return false;

		foreach(char ch in Data)
		{
			if (-1 == Digits.IndexOf(ch))
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "UPCA";
	}

	/// <summary>
	/// Only the first eleven characters are kept and the check digit is recomputed, so a supplied
	/// twelfth digit is replaced. Protect context yields the 12-digit UPC-A text; otherwise the
	/// 13-digit EAN-13 text with a leading zero is returned.
	/// </summary>
	public override string GetEncodedText(bool IsProtectContext)
	{
		string Data = this.EncodedData.Substring(0, 11);
		char vCheck = this.ComputeCheckDigit("0"+Data);

		if (IsProtectContext)
			return Data + vCheck;

		return "0" + Data + vCheck;
	}

	protected override int GetCaptionRightOffset(Graphics g, Font font)
	{
		if (!this.ShowCaption)
			return 0;

		if (this.CaptionLocation == CaptionPosition.Below)
		{
			// Below the bars, the trailing check digit sits outside the symbol, so its measured
			// width is reserved on the right.
			string suppText = this.DisplayText.Substring(this.DisplayText.Length - 1, 1);

			Size size = g.MeasureString(suppText, font).ToSize();
			return size.Width;
		}

		if (this.CaptionLocation == CaptionPosition.After)
			return base.GetCaptionRightOffset(g, font);

		return 0;
	}

	protected override string GetLeftGroupText()
	{
		// The first character, the EAN-13 leading zero, is skipped, and up to five digits after it
		// are taken.
		if (this.DisplayText.Length >= 1)
			return this.DisplayText.Substring(1, Math.Min(this.DisplayText.Length - 1, 5));

		return String.Empty;
	}

	protected override string GetRightGroupText()
	{
		if (this.DisplayText.Length >= 6)
			return this.DisplayText.Substring(6, Math.Min(this.DisplayText.Length - 7, 5));

		return String.Empty;
	}

	protected override string GetTrailingText()
	{
		if (this.DisplayText.Length >= 1)
			return this.DisplayText.Substring(this.DisplayText.Length - 1, 1);

		return String.Empty;
	}
}

internal class UpceSymbology : UpcaSymbology
{
	public UpceSymbology()
	{
		this.symbologyType = TrueSymbologyType.UPCE;
        RightGuardPattern = "1";
	}

	public UpceSymbology(BarcodeSymbology barcode)
		: base(barcode)
	{
		this.symbologyType = TrueSymbologyType.UPCE;
        RightGuardPattern = "1";
	}

	protected override string GetDefaultData()
	{
		return "";
	}

	/// <summary>
	/// Outside protect context, seven characters are accepted without a check digit; eight
	/// characters must end in the computed check digit. In both cases the first digit must be 0 or
	/// 1.
	/// </summary>
	public override bool ValidateData(string Data, bool IsProtectContext)
	{
		if (Data.Length == 7)
		{
			if (IsProtectContext)
				return false;
		}
		else
		{
			if (Data.Length != 8)
				return false;

			char vCheck = ComputeCheckDigit(Data.Substring(0, 7));
			if (Data[7] != vCheck)
				return false;
		}

		if (Data[0] != '0' && Data[0] != '1')
			return false;

		foreach(char ch in Data)
		{
			if (-1 == Digits.IndexOf(ch))
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "UPCE";
	}

	/// <summary>
	/// Outside protect context the seven characters are returned without a check digit; in protect
	/// context the recomputed check digit is appended.
	/// </summary>
	public override string GetEncodedText(bool IsProtectContext)
	{
		string Data = this.EncodedData.Substring(0, 7);

		if (!IsProtectContext)
			return Data;

		char vCheck = this.ComputeCheckDigit(Data);
		return Data + vCheck;
	}

	/// <summary>
	/// The right group is not drawn, so the width is returned unchanged.
	/// </summary>
	protected override int DrawRightGroup(int width, int length)
	{
		return width;
	}

	/// <summary>
	/// Expands the short code to the EAN-13 form before running the inherited calculation. Example:
	/// "0123452" expands "123452" to "1220000345", and the base receives "001220000345".
	/// </summary>
	protected override char ComputeCheckDigit(string Data)
	{
		string s = Conv1to0(Data.Substring(1));
		return base.ComputeCheckDigit( "0" + Data[0] + s );
	}
	
	/// <summary>
	/// The last character decides where the zeros are inserted, and every branch turns six
	/// characters into ten.
	/// </summary>
	private static string Conv1to0(string Data7)
	{
		char chr = Data7[Data7.Length-1];
 
		switch (chr)
		{
			case '0':
			case '1':
			case '2':
				return Data7.Substring(0, 2) + chr.ToString() + "0000" + Data7.Substring(2, 3);
			case '3':
				return Data7.Substring(0, 3) + "00000" + Data7.Substring(3, 2);
			case '4':
				return Data7.Substring(0, 4) + "00000" + Data7.Substring(4, 1);
			default:
				return Data7.Substring(0, 5) + "0000" + chr.ToString();
		}
	}

	/// <summary>
	/// The parity pattern for the six digits is chosen by the check digit of the complete
	/// 8-character text, not by the argument. A non-digit check character falls back to the same
	/// pattern as 0.
	/// </summary>
	protected override string GetDigitName(char checkDigit)
	{
		string completeData = GetEncodedText(true);
		char check = completeData[completeData.Length - 1];
		string code = null;

		switch (check - '0')
		{
			case 0:
			default:
				code = "eeeooo"; break;
			case 1:
				code = "eeoeoo"; break;
			case 2:
				code = "eeooeo"; break;
			case 3:
				code = "eeoooe"; break;
			case 4:
				code = "eoeeoo"; break;
			case 5:
				code = "eooeeo"; break;
			case 6:
				code = "eoooee"; break;
			case 7:
				code = "eoeoeo"; break;
			case 8:
				code = "eoeooe"; break;
			case 9:
				code = "eooeoe"; break;
		}

		// When the argument is '1', every letter in the pattern is swapped, giving the opposite
		// parity set.
		if (checkDigit == '1')
		{
			var revertedString = new System.Text.StringBuilder();

			for (var i = 0; i < code.Length; i++)
			{
				if (code[i] == 'e')
					revertedString.Append('o');
				else
					revertedString.Append('e');
			}

			code = revertedString.ToString();
		}

		return code;
	}

	protected override string GetLeftGroupText()
	{
		if (this.DisplayText.Length >= 1)
			return this.DisplayText.Substring(1, Math.Min(this.DisplayText.Length - 1, 6));

		return String.Empty;
	}

	/// <summary>
	/// All six data digits sit in the left group, so the right group has no text.
	/// </summary>
	protected override string GetRightGroupText()
	{
		return String.Empty;
	}
}

internal class UspsSackLabelSymbology : NumericBarcodeBase
{
	public UspsSackLabelSymbology()
	{
		this.symbologyType = TrueSymbologyType.USPSSackLabel;
	}

	public UspsSackLabelSymbology(BarcodeSymbology barcode)
		: base(barcode)
	{
		this.symbologyType = TrueSymbologyType.USPSSackLabel;
	}

	/// <summary>
	/// Only the length of 8 is checked here; the rest of the validation is left to the numeric
	/// base.
	/// </summary>
	public override bool ValidateData(string Data, bool IsProtectContext)
	{
		if (Data.Length != 8) 
			return false;

		return base.ValidateData(Data, IsProtectContext);
	}

	public override string GetAllowedCharsHint()
	{
		return "USPSSackLabel";
	}

	protected override string GetDefaultData()
	{
		return "0123456789";
	}

	/// <summary>
	/// The data is returned unchanged whatever the context.
	/// </summary>
	public override string GetEncodedText(bool IsProtectContext)
	{
		return EncodedData;
	}
}

internal class UspsTrayLabelSymbology : NumericBarcodeBase
{
	public UspsTrayLabelSymbology()
	{
		this.symbologyType = TrueSymbologyType.USPSTrayLabel;
	}

	public UspsTrayLabelSymbology(BarcodeSymbology barcode)
		: base(barcode)
	{
		this.symbologyType = TrueSymbologyType.USPSTrayLabel;
	}

	/// <summary>
	/// Same as the sack label, except the required length is 10.
	/// </summary>
	public override bool ValidateData(string Data, bool IsProtectContext)
	{
        if (Data.Length != 10) 
			return false;

		return base.ValidateData(Data, IsProtectContext);
	}

	public override string GetAllowedCharsHint()
	{
		return "USPSTrayLabel";
	}

	protected override string GetDefaultData()
	{
		return "0123456789";
	}

	public override string GetEncodedText(bool IsProtectContext)
	{
		return EncodedData;
	}
}
