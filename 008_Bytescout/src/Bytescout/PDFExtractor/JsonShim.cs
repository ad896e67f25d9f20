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
	}

	internal enum Formatting
	{
		None,
		Indented
	}

	internal class JsonOptions
	{
		internal readonly JsonSerializerSettings Settings = new JsonSerializerSettings();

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
