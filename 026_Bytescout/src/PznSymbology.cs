/// <summary>
/// Encodes PZN numbers through Code 39. ValidateData checks the digit count for the PZN type before
/// the base check. GetEncodedText adds a dash, an optional zero pad, a weighted modulo-11 check
/// character and, outside captions, the star delimiters.
/// </summary>
class PznSymbology : Code39Symbology
{
public PznSymbology(){symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.PZN;}
public PznSymbology(BarcodeSymbology source) : base(source){symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.PZN;}

public override bool ValidateData(string data, bool silent)
{
switch(Options.PZNType) {
case Bytescout.BarCode.PZNType.PZN7:
if(data.Length == 6) break;
return false;
case Bytescout.BarCode.PZNType.PZN8:
if(data.Length == 6) break;
if(data.Length == 7) break;
return false;
};
return base.ValidateData(data, silent);
}

public override string GetAllowedCharsHint()
{ 
if(Options.PZNType == Bytescout.BarCode.PZNType.PZN7) return "BAR_CODE_38_PZN7";
else return "BAR_CODE_38_PZN8";
}

protected override string GetDefaultData()
{ return "BarcodeStandards.PZN";
}

public override string GetEncodedText(bool forCaption)
{
System.Text.StringBuilder text = new System.Text.StringBuilder();
if (forCaption) {
text.Append("-");
} else {
text.Append("*-");
}

// The check character is still computed from the unpadded six digits.
if (Options.PZNType == Bytescout.BarCode.PZNType.PZN8 && EncodedData.Length == 6) text.Append("0");

text.Append(EncodedData);
text.Append(ComputeCheckDigit(EncodedData));

if (!forCaption) {
text.Append("*");
}
return text.ToString();
}

protected static char ComputeCheckDigit(string data)
{ int sum = 0;
// The last character always gets weight 7. Six digits get weights 2..7, so "123456" with digits
// indexed by their value sums to 112 and gives index 2.
int weightOffset = 8 - data.Length;
int index;
for (index = 0; index < data.Length; index++)
sum += (index + weightOffset) * IndexOfCharacter(data[index]);
int checkIndex = sum % 11;
if (checkIndex == 11) checkIndex = 0;
return CharacterSet[checkIndex];
}
}
