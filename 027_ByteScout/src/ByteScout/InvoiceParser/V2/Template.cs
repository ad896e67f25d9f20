/*
 * Defines the serializable shape of a parsing template and loads templates from JSON or YAML text.
 * The template covers fields with row-merging and coalescing rules, tables with bounds, rows and
 * explicit columns, and OCR options. LoadFromString strips byte order marks, picks the parser from
 * the leading characters and always returns an array. It assigns ids itself only to separate YAML
 * documents. Unset coordinates default to NaN and unset page indexes to -1, given both by
 * initializer and DefaultValue. TemplateList keeps templates in ascending priority order and skips
 * re-sorting until Add or AddRange marks it unsorted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace ByteScout.InvoiceParser.V2
{
	internal class Template
	{
		[Id]
		[Required]
		public string TemplateId { get; set; }

		/// <summary>
		/// A newly built template reports version "2" unless the loaded text supplies another
		/// value.
		/// </summary>
		public string TemplateVersion { get; set; } = "2";

		public int TemplatePriority { get; set; }

		public string SourceId { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string Culture { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string DocumentStart { get; set; }

		public TemplateDetectionRules DetectionRules { get; set; } = new TemplateDetectionRules();

		public Dictionary<string, TemplateField> Fields { get; set; } = new Dictionary<string, TemplateField>();

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public List<TemplateTable> Tables { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public TemplateOptions Options { get; set; }

		public static Template[] LoadFromString(string templateString, string templateId)
		{
			// Every U+FEFF character is removed, not only a leading one, so a byte order mark
			// cannot hide a leading "[" or "{" and push JSON text into the YAML branch. A null
			// templateString throws here.
			templateString = templateString.Replace("\uFEFF", "");

			bool isYaml;
			bool isArray;

			// The leading characters decide the format with no trimming: "[" JSON array, "{" JSON
			// object, "- " YAML sequence; anything else, including text starting with whitespace,
			// is read as a stream of YAML documents.
			if (templateString.StartsWith("["))
			{
				isYaml = false;
				isArray = true;
			}
			else if (templateString.StartsWith("{"))
			{
				isYaml = false;
				isArray = false;
			}
			else if (templateString.StartsWith("- "))
			{
				isYaml = true;
				isArray = true;
			}
			else
			{
				isYaml = true;
				isArray = false;
			}

			if (isYaml)
			{
				if (isArray)
				{
					return new DeserializerBuilder().WithNamingConvention(new YamlConfig()).Build().Deserialize<Template[]>(templateString);
				}

				// StreamStart is consumed first so the loop sees each DocumentStart event, and
				// every Deserialize call on the shared parser reads one whole document. A stream
				// with no documents yields an empty array.
				StringReader reader = new StringReader(templateString);
				IDeserializer deserializer = new DeserializerBuilder().WithNamingConvention(new YamlConfig()).Build();
				Parser parser = new Parser(reader);
				YamlParserExtensions.Consume<StreamStart>(parser);

				List<Template> templates = new List<Template>();
				int index = 0;

				while (YamlParserExtensions.Accept<DocumentStart>(parser))
				{
					Template template = deserializer.Deserialize<Template>(parser);
					index++;
					// Only this path overwrites TemplateId: with templateId "inv", three documents
					// become "inv", "inv2" and "inv3", while the JSON and YAML-sequence paths keep
					// the ids in the text.
					template.TemplateId = index == 1 ? templateId : templateId + index.ToString();
					templates.Add(template);
				}

				return templates.ToArray();
			}

			if (isArray)
			{
				return JsonConvert.DeserializeObject<Template[]>(templateString, new JsonSerializerSettings { ContractResolver = new JsonConverterSet() });
			}

			// A single JSON object is wrapped in a one-element array so every path returns the
			// same shape.
			return new Template[] { JsonConvert.DeserializeObject<Template>(templateString, new JsonSerializerSettings { ContractResolver = new JsonConverterSet() }) };
		}
	}

	internal class TemplateDetectionRules
	{
		public List<string> Keywords { get; set; } = new List<string>();
	}

	internal class TemplateField
	{
		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string Expression { get; set; }

		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		public bool Static { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string Type { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string DateFormat { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string OutputDateFormat { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public float[] Rect { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string RowMergingRule { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string CoalesceWith { get; set; }

		/// <summary>
		/// The initializer matches DefaultValue(-1), so a field built in code already holds -1
		/// rather than the int default of 0.
		/// </summary>
		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(-1)]
		public int PageIndex { get; set; } = -1;
	}

	internal class TemplateTable
	{
		public string Name { get; set; }

		public TemplateTableBoundProperty Start { get; set; }

		public TemplateTableBoundProperty End { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public TemplateTableProperty SubItemStart { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public TemplateTableProperty SubItemEnd { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public TemplateTableRowProperty Row { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public List<TemplateTableColumnProperty> Columns { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string RowMergingRule { get; set; }

		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(false)]
		public bool Multipage { get; set; }

		/// <summary>
		/// NaN marks an unset bound; because NaN compares unequal to every value, itself included,
		/// readers must test it with float.IsNaN rather than ==.
		/// </summary>
		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(float.NaN)]
		public float Left { get; set; } = float.NaN;

		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(float.NaN)]
		public float Right { get; set; } = float.NaN;
	}

	internal class TemplateTableProperty
	{
		public string Expression { get; set; }
	}

	internal class TemplateTableRowProperty
	{
		public string Expression { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string SubExpression1 { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string SubExpression2 { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string SubExpression3 { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string SubExpression4 { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string SubExpression5 { get; set; }
	}

	/// <summary>
	/// Used for table Start and End: an expression plus an optional Y position and page index,
	/// which stay NaN and -1 when not given.
	/// </summary>
	internal class TemplateTableBoundProperty : TemplateTableProperty
	{
		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(float.NaN)]
		public float Y { get; set; } = float.NaN;

		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(-1)]
		public int PageIndex { get; set; } = -1;
	}

	internal class TemplateTableColumnProperty
	{
		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string Name { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string Type { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string DateFormat { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string OutputDateFormat { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		public string CoalesceWith { get; set; }

		[SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
		[DefaultValue(float.NaN)]
		public float X { get; set; } = float.NaN;
	}

	internal class TemplateOptions
	{
		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		[DefaultValue((string)null)]
		public string OcrLanguage { get; set; }

		[SerializationMember(NameOption = NameOptionEnum.Ignore)]
		[DefaultValue((string)null)]
		public string OcrMode { get; set; }
	}

	/// <summary>
	/// Remembers whether the list is already in priority order so repeated Sort calls do no work.
	/// Only the Add and AddRange declared here reset the flag; they hide the base members rather
	/// than override them, so Insert, Remove, the indexer or calls through a List&lt;Template&gt;
	/// reference leave it unchanged.
	/// </summary>
	internal class TemplateList : List<Template>
	{
		private bool _sorted { get; set; }

		public new void Add(Template template)
		{
			base.Add(template);
			_sorted = false;
		}

		public new void AddRange(IEnumerable<Template> templates)
		{
			base.AddRange(templates);
			_sorted = false;
		}

		public new void Sort()
		{
			if (_sorted)
			{
				return;
			}

			// Ascending TemplatePriority, e.g. priorities 5, 0, 2 become 0, 2, 5; comparing
			// instead of subtracting avoids int overflow at extreme values. List.Sort is not
			// stable, so templates with equal priority may change places.
			base.Sort((t1, t2) =>
			{
				if (t1.TemplatePriority == t2.TemplatePriority)
				{
					return 0;
				}

				return t1.TemplatePriority < t2.TemplatePriority ? -1 : 1;
			});

			_sorted = true;
		}
	}
}
