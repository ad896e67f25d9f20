namespace ByteScout.TextRecognition
{
	using System.Xml;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;

	/// <summary>
	/// JSON serialization (Newtonsoft.Json) under the names the recognizer uses.
	/// </summary>
	internal static class Serializer
	{
		internal static string SerializeObject(object value, SerializerFormat format, SerializerSettings settings)
		{
			return JsonConvert.SerializeObject(value, (Newtonsoft.Json.Formatting)format, settings);
		}

		internal static XmlDocument DeserializeXmlNode(string json, string rootElementName)
		{
			return JsonConvert.DeserializeXmlNode(json, rootElementName);
		}
	}

	internal enum SerializerFormat
	{
		None = Newtonsoft.Json.Formatting.None,
		Indented = Newtonsoft.Json.Formatting.Indented
	}

	internal class SerializerSettings : JsonSerializerSettings
	{
	}

	internal class SerializerConverter : DefaultContractResolver
	{
	}
}
