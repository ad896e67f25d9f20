// The template and result classes use the JSON (Newtonsoft.Json) and YAML (YamlDotNet) libraries
// through the small classes below.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization.TypeInspectors;

namespace ByteScout.InvoiceParser
{
    internal enum NameOptionEnum
    {
        Include = 0,
        Ignore = 1
    }

    internal enum DefaultValueMode
    {
        Include = 0,
        Ignore = 1
    }

    /// <summary>
    /// Member serialization options: NameOption = Ignore leaves a null member out, RequiredOption = Ignore
    /// leaves a member out when it holds its [DefaultValue].
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal sealed class SerializationMemberAttribute : Attribute
    {
        public NameOptionEnum NameOption { get; set; }

        public DefaultValueMode RequiredOption { get; set; }
    }

    /// <summary>
    /// Marks the member that identifies a template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class IdAttribute : Attribute
    {
    }

    /// <summary>
    /// A JSON template must give this member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class RequiredAttribute : Attribute
    {
    }

    /// <summary>
    /// The JSON converter for a member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class ConvertWithAttribute : Attribute
    {
        public ConvertWithAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
    }

    /// <summary>
    /// Field types are written and read by their member names ("regex", "rectangle", "static"...).
    /// </summary>
    internal class FieldTypeConverter : StringEnumConverter
    {
    }

    /// <summary>
    /// JSON contract: camel-case member names (dictionary keys stay as written) and the member attributes above.
    /// </summary>
    internal class JsonConverterSet : DefaultContractResolver
    {
        public JsonConverterSet()
        {
            NamingStrategy = new CamelCaseNamingStrategy();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            var options = member.GetCustomAttribute<SerializationMemberAttribute>();
            if (options != null)
            {
                if (options.NameOption == NameOptionEnum.Ignore)
                    property.NullValueHandling = NullValueHandling.Ignore;
                if (options.RequiredOption == DefaultValueMode.Ignore)
                    property.DefaultValueHandling = DefaultValueHandling.Ignore;
            }
            if (member.GetCustomAttribute<RequiredAttribute>() != null)
                property.Required = Required.Always;
            var converter = member.GetCustomAttribute<ConvertWithAttribute>();
            if (converter != null)
                property.Converter = (JsonConverter)Activator.CreateInstance(converter.ConverterType);
            return property;
        }
    }

    /// <summary>
    /// YAML naming: camel-case member names.
    /// </summary>
    internal class YamlConfig : INamingConvention
    {
        public string Apply(string value)
        {
            return CamelCaseNamingConvention.Instance.Apply(value);
        }

        public string Reverse(string value)
        {
            return CamelCaseNamingConvention.Instance.Reverse(value);
        }
    }

    /// <summary>
    /// YAML output: leaves out the members that the JSON contract leaves out (nulls, and defaults where asked).
    /// </summary>
    internal class YamlTypeMapper : TypeInspectorSkeleton
    {
        private readonly ITypeInspector _inner;

        public YamlTypeMapper(ITypeInspector inner)
        {
            _inner = inner;
        }

        public override string GetEnumName(Type enumType, string name)
        {
            return _inner.GetEnumName(enumType, name);
        }

        public override string GetEnumValue(object enumValue)
        {
            return _inner.GetEnumValue(enumValue);
        }

        public override bool HasParseMethod(Type type)
        {
            return _inner.HasParseMethod(type);
        }

        public override object Parse(string value, Type type)
        {
            return _inner.Parse(value, type);
        }

        public override IEnumerable<IPropertyDescriptor> GetProperties(Type type, object container)
        {
            return _inner.GetProperties(type, container).Where(p => container == null || !IsOmitted(p, container));
        }

        private static bool IsOmitted(IPropertyDescriptor descriptor, object container)
        {
            var options = descriptor.GetCustomAttribute<SerializationMemberAttribute>();
            if (options == null)
                return false;
            object value = descriptor.Read(container).Value;
            if (options.NameOption == NameOptionEnum.Ignore && value == null)
                return true;
            var defaultValue = descriptor.GetCustomAttribute<DefaultValueAttribute>();
            return options.RequiredOption == DefaultValueMode.Ignore && defaultValue != null && Equals(defaultValue.Value, value);
        }
    }

    /// <summary>
    /// The one-argument parser calls the template loaders use.
    /// </summary>
    internal static class YamlParserExtensions
    {
        public static bool Accept<T>(IParser parser) where T : YamlDotNet.Core.Events.ParsingEvent
        {
            return parser.Accept<T>(out _);
        }

        public static T Consume<T>(IParser parser) where T : YamlDotNet.Core.Events.ParsingEvent
        {
            return parser.Consume<T>();
        }
    }
}
