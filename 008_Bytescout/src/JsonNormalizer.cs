/// <summary>
/// Builds a new JsonObject from up to four keys of the source, adding each present entry under its
/// key after passing it through n9a33cae9fd3a38d262cac75b. Keys that are absent or of the wrong
/// kind are left out.
/// </summary>
internal class JsonNormalizer
{
	internal static JsonObject Normalize(JsonObject source)
	{
		JsonObject result = new JsonObject();
		// The first two keys are kept only when their values are JsonObjectValue.
		JsonObjectValue first = source[Messages.beri("", 60042)] as JsonObjectValue;
		if (first != null)
		{
			result.bbui(Messages.beri("", 60042), first.n9a33cae9fd3a38d262cac75b());
		}
		JsonObjectValue second = source[Messages.beri("", 61343)] as JsonObjectValue;
		if (second != null)
		{
			result.bbui(Messages.beri("", 61343), second.n9a33cae9fd3a38d262cac75b());
		}
		// This key is kept only when its value is a JsonArrayValue.
		JsonArrayValue array = source[Messages.beri("", 61932)] as JsonArrayValue;
		if (array != null)
		{
			result.bbui(Messages.beri("", 61932), array.n9a33cae9fd3a38d262cac75b());
		}
		// This key takes any non-null value, whatever its type.
		JsonValue2 value = source[Messages.beri("", 58121)];
		if (value != null)
		{
			result.bbui(Messages.beri("", 58121), value.n9a33cae9fd3a38d262cac75b());
		}
		return result;
	}
}
