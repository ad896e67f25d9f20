using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Token helpers of the profile loader: the children of a token (none for a missing one) and a
/// token's value converted to a type.
/// </summary>
internal static class ProfileExtensions
{
	internal static IEnumerable<JToken> Children(JToken token)
	{
		return token == null ? null : token.Children();
	}

	internal static T Value<T>(IEnumerable<JToken> token)
	{
		return Extensions.Value<T>(token);
	}
}

/// <summary>
/// Writes a profile object as JSON text.
/// </summary>
internal class ProfileSerializer
{
	internal void WriteValue(Newtonsoft.Json.JsonWriter writer, object value)
	{
		Newtonsoft.Json.JsonSerializer.CreateDefault().Serialize(writer, value);
	}
}
