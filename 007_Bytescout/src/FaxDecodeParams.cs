/// <summary>
/// Parameters of the CCITT fax decoder (the DecodeParms of a CCITTFaxDecode filter), with the
/// defaults of the PDF specification.
/// </summary>
internal class FaxDecodeParams
{
	internal int K;

	internal bool EndOfLine;

	internal bool EncodedByteAlign;

	internal int Columns = 1728;

	internal int Rows;

	internal bool EndOfBlock = true;

	internal bool BlackIs1;

	internal FaxDecodeParams(PdfDictionary2 parameters)
	{
		if (parameters == null)
			return;
		K = GetInt(parameters, "K", K);
		Columns = GetInt(parameters, "Columns", Columns);
		Rows = GetInt(parameters, "Rows", Rows);
		EndOfLine = GetBool(parameters, "EndOfLine", EndOfLine);
		EncodedByteAlign = GetBool(parameters, "EncodedByteAlign", EncodedByteAlign);
		EndOfBlock = GetBool(parameters, "EndOfBlock", EndOfBlock);
		BlackIs1 = GetBool(parameters, "BlackIs1", BlackIs1);
	}

	private static int GetInt(PdfDictionary2 parameters, string key, int value)
	{
		PdfNumber number = parameters[key] as PdfNumber;
		return number == null ? value : (int)number.GetValue();
	}

	private static bool GetBool(PdfDictionary2 parameters, string key, bool value)
	{
		PdfBoolean flag = parameters[key] as PdfBoolean;
		return flag == null ? value : flag.GetValue();
	}
}
