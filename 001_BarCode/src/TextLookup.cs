/// <summary>
/// Exposes a static property that passes a fixed seed to StringDecoder.Decode.
/// </summary>
internal class TextLookup
{
	internal static string DecodedText
	{
		get
		{
			return StringDecoder.Decode("", 61040);
		}
	}
}
