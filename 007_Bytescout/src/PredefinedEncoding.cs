/// <summary>
/// The encoding named by a TrueType font's dictionary; it reads codes as CharDecoder does.
/// </summary>
internal class PredefinedEncoding : CharDecoder
{
	internal PredefinedEncoding(IChainNode encoding) : base(encoding)
	{
	}

	internal char GetChar(int code)
	{
		return Decode(code);
	}

	internal ushort GetCode(char c)
	{
		return Encode(c);
	}
}
