using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// The JSON names the extractor classes use, over Newtonsoft.Json.
	/// </summary>
	internal static class JsonSerializer
	{
		internal static T Deserialize<T>(string json, JsonOptions options)
		{
			return JsonConvert.DeserializeObject<T>(json, options.Settings);
		}

		internal static string Serialize(object value, Formatting formatting, JsonOptions options)
		{
			return JsonConvert.SerializeObject(value, formatting == Formatting.Indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, options.Settings);
		}

		internal static string Serialize(object value, JsonOptions options)
		{
			var sb = new System.Text.StringBuilder();
			JsonSerializerFactory.Create(options).Serialize(new System.IO.StringWriter(sb), value);
			return sb.ToString();
		}

		internal static string SerializeObject(object value, Formatting formatting)
		{
			return Serialize(value, new JsonOptions() { Formatting = formatting });
		}
	}

	/// <summary>
	/// A serializer for the extractor's JSON trees: parameter collections and XML documents.
	/// </summary>
	internal static class JsonSerializerFactory
	{
		internal static Newtonsoft.Json.JsonSerializer Create(JsonOptions options)
		{
			Newtonsoft.Json.JsonSerializer serializer = Newtonsoft.Json.JsonSerializer.Create(options.Settings);
			serializer.Converters.Add(new ParameterCollectionConverter());
			serializer.Converters.Add(new Newtonsoft.Json.Converters.XmlNodeConverter());
			return serializer;
		}

		private class ParameterCollectionConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(ParameterCollection).IsAssignableFrom(objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
			{
				((ParameterCollection)value).ToJson().WriteTo(writer);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}

	internal class JsonEntry
	{
		internal readonly string Name;
		internal readonly object Value;

		internal JsonEntry(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}

	internal class JsonValue : Newtonsoft.Json.Linq.JValue
	{
		private JsonValue(object value) : base(value) { }

		public static explicit operator JsonValue(string value) { return new JsonValue(value); }
		public static explicit operator JsonValue(bool value) { return new JsonValue(value); }
	}

	/// <summary>
	/// A text writer that hands all it is given to another one.
	/// </summary>
	internal class JsonTextWriterBase : System.IO.TextWriter
	{
		private readonly System.IO.TextWriter writer;

		internal JsonTextWriterBase(System.IO.TextWriter writer)
		{
			this.writer = writer;
		}

		public override System.Text.Encoding Encoding { get { return writer.Encoding; } }
		public override void Write(char value) { writer.Write(value); }
		public override void Write(string value) { writer.Write(value); }
		public override void Flush() { writer.Flush(); }
	}

	internal enum Formatting
	{
		None,
		Indented
	}

	internal class JsonOptions
	{
		internal readonly JsonSerializerSettings Settings = new JsonSerializerSettings();

		internal Formatting Formatting
		{
			get { return Settings.Formatting == Newtonsoft.Json.Formatting.Indented ? Formatting.Indented : Formatting.None; }
			set { Settings.Formatting = value == Formatting.Indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None; }
		}

		internal IContractResolver ContractResolver
		{
			get { return Settings.ContractResolver; }
			set { Settings.ContractResolver = value; }
		}
	}

	internal enum IgnoreCondition
	{
		Never,
		WhenNull
	}

	/// <summary>
	/// Leaves a property out of the written JSON under the condition.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	internal class IgnoreConditionAttribute : Attribute
	{
		public IgnoreCondition Condition { get; set; }
	}

	/// <summary>
	/// Newtonsoft's default contract, honouring <see cref="IgnoreConditionAttribute"/>.
	/// </summary>
	internal class ContractResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			IgnoreConditionAttribute ignore = member.GetCustomAttribute<IgnoreConditionAttribute>();
			if (ignore != null && ignore.Condition == IgnoreCondition.WhenNull)
				property.NullValueHandling = NullValueHandling.Ignore;
			return property;
		}
	}
}
