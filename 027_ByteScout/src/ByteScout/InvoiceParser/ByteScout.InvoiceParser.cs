/*
 * Loads, saves and converts invoice extraction templates, and batch-parses a folder of documents
 * into one CSV. Template.LoadFromString looks at the first characters of the text to choose JSON
 * or YAML, and a single template or a sequence. It deserializes with Json.NET or YamlDotNet and
 * requires TemplateVersion to equal ACTUAL_TEMPLATE_VERSION. If that attempt throws for any
 * reason, it retries the V2 and then the V1 loaders and maps their templates into the current
 * classes. SaveToString writes templates back, and Clone copies a template by writing YAML and
 * reading it back. BatchProcessing sends each supported file in a folder through
 * InvoiceParser.ExtractResults, collects the Result objects, spreads their Fields into a DataTable
 * whose columns grow as new names appear, and writes quoted, separated rows to a stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// Extracted data for one document: named field values, plus optional tables. BatchProcessing
    /// reads only Fields, using each key as a CSV column name and each entry's Value as the cell.
    /// </summary>
    internal class Result
    {
        internal string TemplateId { get; set; }

        internal string TemplateVersion { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// Starts as an empty dictionary rather than null, so the CSV code can enumerate it without
        /// a check.
        /// </summary>
        public Dictionary<string, ResultEntry> Fields { get; set; } = new Dictionary<string, ResultEntry>();

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public List<ResultTable> Tables { get; set; }
    }

    /// <summary>
    /// One extracted value and the page index it came from.
    /// </summary>
    internal class ResultEntry
    {
        /// <summary>
        /// The initializer and the declared DefaultValue are both -1, so an entry built with the
        /// parameterless constructor carries -1 until a page is assigned.
        /// </summary>
        [DefaultValue(-1)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public int PageIndex { get; set; } = -1;

        public object Value { get; set; }

        /// <summary>
        /// Lets deserializers such as Json.NET create an instance first and then fill in its
        /// properties.
        /// </summary>
        public ResultEntry()
        {
        }

        public ResultEntry(object value, int pageIndex)
        {
            Value = value;
            PageIndex = pageIndex;
        }
    }

    internal class ResultTable
    {
        public string Name { get; set; }

        public List<Dictionary<string, ResultEntry>> Rows { get; set; }
    }

    /// <summary>
    /// A template in the current format. Clone copies it by serializing to YAML and loading the
    /// text back, not by copying members.
    /// </summary>
    internal class Template : ICloneable
    {
        /// <summary>
        /// Any loaded template whose TemplateVersion differs from this string is rejected with "Old
        /// template.", which sends the text to the older-format fallbacks.
        /// </summary>
        internal const string ACTUAL_TEMPLATE_VERSION = "3";

        [Id]
        [Required]
        public string TemplateId { get; set; }

        /// <summary>
        /// TemplateList.Sort orders templates ascending on this value, so lower numbers come first.
        /// </summary>
        public int TemplatePriority { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// New instances default to the current version. Templates built by the converters
        /// therefore pass the version check when saved and reloaded, for example in Clone.
        /// </summary>
        public string TemplateVersion { get; set; } = ACTUAL_TEMPLATE_VERSION;

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string Culture { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string DocumentStart { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public OrderedDictionary TemplateMacros { get; set; }

        /// <summary>
        /// Initialized so the converters can add keywords straight into DetectionRules.Keywords.
        /// </summary>
        public TemplateDetectionRules DetectionRules { get; set; } = new TemplateDetectionRules();

        public Dictionary<string, TemplateField> Fields { get; set; } = new Dictionary<string, TemplateField>();

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public List<TemplateTable> Tables { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public TemplateOptions Options { get; set; }

        /// <summary>
        /// Returns every template found in the text. Only the multi-document YAML path uses
        /// templateId: the first document gets it as is, and later ones get it with their 1-based
        /// position appended ("inv", "inv2", "inv3"). The JSON and YAML sequence paths keep the ids
        /// stored in the text. Any exception from the current-format attempt, including a version
        /// mismatch, triggers the V2 and then the V1 fallback.
        /// </summary>
        public static Template[] LoadFromString(string templateString, string templateId)
        {
            // Removes every U+FEFF byte order mark, so the StartsWith tests below see the real
            // first character.
            templateString = templateString.Replace("\ufeff", "");

            // Detect if we deal with s JSON or YAML format.
            bool isSequence;
            bool isJSON;
            // "[" means a JSON array, "{" a JSON object, "- " a YAML sequence, and anything else a
            // YAML stream of one or more documents. Leading whitespace is not trimmed, so text
            // such as " [" takes the YAML stream path.
            if (
                templateString.StartsWith("["))
            {
                isSequence = true;
                isJSON = true;
            }
            else if (
                templateString.StartsWith("{"))
            {
                isSequence = false;
                isJSON = true;
            }
            else if (
                templateString.StartsWith("- "))
            {
                isSequence = true;
                isJSON = false;
            }
            else
            {
                isSequence = false;
                isJSON = false;
            }

            try
            {
                Template[] tt;

                if (!isJSON)
                {
                    if (isSequence)
                    {
                        // A YAML sequence deserializes straight into an array. Only the first
                        // element's version is checked, and a null or empty array is returned
                        // without a check.
                        tt = new DeserializerBuilder()
                            .WithNamingConvention(new YamlConfig())
                            .Build()
                            .Deserialize<Template[]>(templateString);

                        if (tt != null && tt.Length > 0 && tt[0].TemplateVersion != ACTUAL_TEMPLATE_VERSION)
                            throw new Exception("Old template.");

                        return tt;
                    }
                    else
                    {
                        // The stream start event must be consumed before the loop.
                        // Accept<DocumentStart> then tests the current event, and each Deserialize
                        // call reads one whole document, leaving the parser at the next
                        // DocumentStart or at the stream end.
                        var reader = new StringReader(templateString);
                        IDeserializer serializer = new DeserializerBuilder().WithNamingConvention(new YamlConfig()).Build();
                        Parser parser = new Parser(reader);
                        YamlParserExtensions.Consume<StreamStart>(parser);

                        List<Template> templates = new List<Template>();
                        int i = 0;
                        while (YamlParserExtensions.Accept<DocumentStart>(parser))
                        {
                            var template = serializer.Deserialize<Template>(parser);
                            if (template.TemplateVersion != ACTUAL_TEMPLATE_VERSION)
                                throw new Exception("Old template.");

                            // The pre-increment makes i 1 for the first document, which keeps
                            // templateId unchanged. The second document gets templateId + 2.
                            template.TemplateId = ++i == 1 ? templateId : templateId + i;

                            templates.Add(template);
                        }

                        return templates.ToArray();
                    }
                }
                else
                {
                    if (isSequence)
                    {
                        // JSON array path. As with the YAML sequence, only the first element's
                        // version is compared.
                        tt = JsonConvert.DeserializeObject<Template[]>(
                            templateString, 
                            new JsonSerializerSettings()
                            {
                                ContractResolver = new JsonConverterSet()
                            });
    
                        if (tt != null && tt.Length > 0 && tt[0].TemplateVersion != ACTUAL_TEMPLATE_VERSION.ToString())
                            throw new Exception("Old template.");

                        return tt;
                    }
                    else
                    {
                        // Single JSON object path. It is wrapped in a one-element array so every
                        // branch returns the same shape.
                        var t = JsonConvert.DeserializeObject<Template>(
                            templateString, 
                            new JsonSerializerSettings()
                            {
                                ContractResolver = new JsonConverterSet()
                            });
                        if (t.TemplateVersion != ACTUAL_TEMPLATE_VERSION)
                            throw new Exception("Old template.");

                        return new Template[] { t };
                    }
                }
            }
            catch (Exception ex)
            {
                // Try V2.
                bool success = false;
                // Each older loader is tried in its own try block with its exceptions ignored. The
                // first one that succeeds decides the result, and V2 is tried before V1.
                ByteScout.InvoiceParser.V2.Template[] oldTemplates = null;
                try
                {
                    oldTemplates = ByteScout.InvoiceParser.V2.Template.LoadFromString(templateString, templateId);
                    success = true;
                }
                catch (Exception)
                {
                }
                if (success)
                {
                    // Converted templates keep the default current TemplateVersion, so a later
                    // save and reload takes the current-format path.
                    return ConvertV2Template(oldTemplates);
                }

                // Try V1.
                bool loadedV1 = false;
                ByteScout.InvoiceParser.V1.Template[] v1Templates = null;
                try
                {
                    v1Templates = ByteScout.InvoiceParser.V1.Template.LoadFromString(templateString, templateId);
                    loadedV1 = true;
                }
                catch (Exception)
                {
                }
                if (loadedV1)
                {
                    return ConvertV1Template(v1Templates);
                }

                // Reports the first failure, not the fallback failures. With no inner exception
                // the null-conditional adds nothing, so the message ends in a newline, e.g. "Could
                // not load template.\nOld template.\n".
                throw new ParserException("Could not load template.\n" + ex.Message + "\n" + ex.InnerException?.Message, ex);
            }
        }

        /// <summary>
        /// YAML output uses the YamlConfig naming convention and the YamlTypeMapper type inspector.
        /// Everything else is written as indented JSON through the JsonConverterSet contract
        /// resolver, the same resolver the JSON loading paths use.
        /// </summary>
        public static string SaveToString(Template template, OutputFormat outputFormat)
        {
            if (outputFormat == OutputFormat.YAML)
            {
                return new SerializerBuilder()
                    .WithNamingConvention(new YamlConfig())
                    .WithTypeInspector<YamlTypeMapper>(
                        x => new YamlTypeMapper(x)
                    )
                    .WithAttributeOverride(typeof(Template), nameof(TemplatePriority), new DefaultValueAttribute(-1))
                    .Build()
                    .Serialize(template);
            }
            else
            {
                return JsonConvert.SerializeObject(
                    template, Formatting.Indented, new JsonSerializerSettings()
                    {
                        ContractResolver = new JsonConverterSet()
                    });
            }
        }

        /// <summary>
        /// Maps each V1 template one to one, at the same index. TemplateVersion is not copied, so
        /// the current default applies. The ordinal numbers, table Left/Right and Introduction are
        /// never set and keep their defaults.
        /// </summary>
        private static Template[] ConvertV1Template(ByteScout.InvoiceParser.V1.Template[] v1)
        {
            Template[] res = new Template[v1.Length];
            for (int i = 0; i < v1.Length; i++)
            {
                var t = v1[i];
                var t2 = new Template()
                {
                    TemplateId = t.TemplateId, SourceId = t.SourceId, Culture = t.Culture, DocumentStart = t.DocumentStart, TemplatePriority = t.TemplatePriority
                };
                // Keywords are appended to the list that the new Template's DetectionRules already
                // holds.
                if (t.DetectionRules.Keywords != null)
                {
                    foreach (var k in t.DetectionRules.Keywords)
                    {
                        t2.DetectionRules.Keywords.Add(k);
                    }
                }

                if (t.Fields != null)
                {
                    foreach (var kw in t.Fields)
                    {
                        if (t2.Fields == null)
                            t2.Fields = new Dictionary<string, TemplateField>();
                        var f = new TemplateField()
                        {
                            Expression = kw.Value.Expression, DataType = kw.Value.Type, DateFormat = kw.Value.DateFormat, OutputDateFormat = kw.Value.OutputDateFormat, Rectangle = kw.Value.Rect, PageIndex = kw.Value.PageIndex
                        };
                        // Static takes precedence over a rectangle. A field with Static false and
                        // Rect set becomes rectangle, and one with neither becomes regex.
                        if (kw.Value.Static)
                        {
                            f.Type = TemplateFieldType.@static;
                        }
                        else
                        {
                            if (kw.Value.Rect != null)
                                f.Type = TemplateFieldType.rectangle;
                            else
                                f.Type = TemplateFieldType.regex;
                        }

                        t2.Fields.Add(kw.Key, f);
                    }
                }

                if (t.Tables != null)
                {
                    foreach (var tl in t.Tables)
                    {
                        if (t2.Tables == null)
                            t2.Tables = new List<TemplateTable>();
                        // Start and End are always created, even when the source bound is missing;
                        // in that case they hold a null Expression.
                        var table = new TemplateTable()
                        {
                            Name = tl.Name, Start = new TemplateTableBoundProperty()
                            {
                                Expression = tl.Start?.Expression
                            }, End = new TemplateTableBoundProperty()
                            {
                                Expression = tl.End?.Expression
                            }
                        };
                        // The V1 ItemStart and ItemEnd bounds become SubItemStart and SubItemEnd.
                        // They stay null when absent.
                        if (tl.ItemStart != null)
                        {
                            table.SubItemStart = new TemplateTableProperty()
                            {
                                Expression = tl.ItemStart.Expression
                            };
                        }

                        if (tl.ItemEnd != null)
                        {
                            table.SubItemEnd = new TemplateTableProperty()
                            {
                                Expression = tl.ItemEnd.Expression
                            };
                        }

                        if (tl.Row != null)
                        {
                            table.Row = new TemplateTableRowProperty()
                            {
                                Expression = tl.Row?.Expression
                            };
                        }

                        // V1 keeps the multipage flag at template level, so every table of a
                        // template gets the same value, and false when there are no options.
                        table.Multipage = t.Options?.Multipage ?? false;

                        t2.Tables.Add(table);
                    }
                }

                // Only the OCR language exists in the V1 options.
                if (t.Options != null)
                {
                    t2.Options = new TemplateOptions()
                    {
                        OcrLanguage = t.Options.OcrLanguage
                    };
                }

                res[i] = t2;
            }

            return res;
        }

        /// <summary>
        /// Same mapping as the V1 conversion, plus the row merging and coalescing settings, table
        /// columns, the per-table Multipage flag and OcrMode.
        /// </summary>
        private static Template[] ConvertV2Template(ByteScout.InvoiceParser.V2.Template[] v2)
        {
            Template[] res = new Template[v2.Length];
            for (int i = 0; i < v2.Length; i++)
            {
                var t = v2[i];
                var t2 = new Template()
                {
                    TemplateId = t.TemplateId, TemplatePriority = t.TemplatePriority, SourceId = t.SourceId, Culture = t.Culture, DocumentStart = t.DocumentStart
                };

                if (t.DetectionRules.Keywords != null)
                {
                    foreach (var k in t.DetectionRules.Keywords)
                    {
                        t2.DetectionRules.Keywords.Add(k);
                    }
                }

                if (t.Fields != null)
                {
                    foreach (var kw in t.Fields)
                    {
                        if (t2.Fields == null)
                            t2.Fields = new Dictionary<string, TemplateField>();
                        
                        var f = new TemplateField()
                        {
                            Expression = kw.Value.Expression, 
                            DataType = kw.Value.Type, 
                            DateFormat = kw.Value.DateFormat, 
                            OutputDateFormat = kw.Value.OutputDateFormat, 
                            Rectangle = kw.Value.Rect, 
                            PageIndex = kw.Value.PageIndex, 
                            RowMergingRule = kw.Value.RowMergingRule, 
                            CoalesceWith = kw.Value.CoalesceWith
                        };
                        
                        // Same type choice as for V1: static first, then rectangle when Rect is
                        // set, otherwise regex.
                        if (kw.Value.Static)
                        {
                            f.Type = TemplateFieldType.@static;
                        }
                        else
                        {
                            if (kw.Value.Rect != null)
                                f.Type = TemplateFieldType.rectangle;
                            else
                                f.Type = TemplateFieldType.regex;
                        }

                        t2.Fields.Add(kw.Key, f);
                    }
                }

                if (t.Tables != null)
                {
                    foreach (var tl in t.Tables)
                    {
                        if (t2.Tables == null)
                            t2.Tables = new List<TemplateTable>();
                        var table = new TemplateTable()
                        {
                            Name = tl.Name, 
                            Start = new TemplateTableBoundProperty() { Expression = tl.Start?.Expression }, 
                            End = new TemplateTableBoundProperty() { Expression = tl.End?.Expression }
                        };
                        if (tl.SubItemStart != null)
                        {
                            table.SubItemStart = new TemplateTableProperty() { Expression = tl.SubItemStart.Expression };
                        }

                        if (tl.SubItemEnd != null)
                        {
                            table.SubItemEnd = new TemplateTableProperty() { Expression = tl.SubItemEnd.Expression };
                        }

                        if (tl.Row != null)
                        {
                            table.Row = new TemplateTableRowProperty() { Expression = tl.Row.Expression };
                        }

                        // Columns are copied element by element into new objects, keeping their
                        // order.
                        if (tl.Columns != null)
                        {
                            table.Columns = new List<TemplateTableColumnProperty>();
                            foreach (var c in tl.Columns)
                            {
                                table.Columns.Add(new TemplateTableColumnProperty()
                                {
                                    X = c.X, 
                                    Name = c.Name, 
                                    Type = c.Type, 
                                    DateFormat = c.DateFormat, 
                                    OutputDateFormat = c.OutputDateFormat, 
                                    CoalesceWith = c.CoalesceWith
                                });
                            }
                        }

                        // V2 stores Multipage on each table, so it is copied per table rather than
                        // taken from the options.
                        table.Multipage = tl.Multipage;

                        t2.Tables.Add(table);
                    }
                }

                if (t.Options != null)
                {
                    t2.Options = new TemplateOptions()
                    {
                        OcrLanguage = t.Options.OcrLanguage, OcrMode = t.Options.OcrMode
                    };
                }

                res[i] = t2;
            }

            return res;
        }

        /// <summary>
        /// Copies through YAML. SaveToString emits a single mapping, so loading takes the
        /// document-stream path, where the first document is given TemplateId; the copy therefore
        /// keeps this template's id.
        /// </summary>
        public object Clone()
        {
            return LoadFromString(SaveToString(this, OutputFormat.YAML), TemplateId)[0];
        }
    }

    /// <summary>
    /// Keywords starts as an empty list, so callers and the converters can add to it directly.
    /// </summary>
    internal class TemplateDetectionRules
    {
        public List<string> Keywords { get; set; } = new List<string>();
    }

    /// <summary>
    /// One extractable field. The converters set Type from the Static and Rect flags, and
    /// FieldTypeConverter handles how it is serialized.
    /// </summary>
    internal class TemplateField
    {
        [ConvertWith(typeof(FieldTypeConverter))]
        public TemplateFieldType Type { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string Expression { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string DataType { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string DateFormat { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string OutputDateFormat { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public float[] Rectangle { get; set; }

        /// <summary>
        /// PageIndex defaults to -1, and KeywordOrdinalNumber and ValueOrdinalNumber default to 1.
        /// Initializers and DefaultValue attributes agree, and the converters leave the ordinal
        /// numbers at 1.
        /// </summary>
        [DefaultValue(-1)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public int PageIndex { get; set; } = -1;

        [DefaultValue(1)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public int KeywordOrdinalNumber { get; set; } = 1;

        [DefaultValue(1)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public int ValueOrdinalNumber { get; set; } = 1;

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string RowMergingRule { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string CoalesceWith { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public StructureCoordinates StructureCoordinates { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public string ValueDirection { get; set; }
    }

    /// <summary>
    /// X and Y are integer coordinates. ToString formats them as, for example, "X=3, Y=5".
    /// </summary>
    internal class StructureCoordinates
    {
        public int X { get; set; }

        public int Y { get; set; }

        public override string ToString()
        {
            return String.Format("X={0}, Y={1}", X, Y);
        }
    }

    /// <summary>
    /// Table definition: bounds, optional item bounds, a row expression and columns.
    /// </summary>
    internal class TemplateTable
    {
        public string Name { get; set; }

        public TemplateTableBoundProperty Start { get; set; }

        public TemplateTableBoundProperty End { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        public TemplateTableProperty Introduction { get; set; }

        /// <summary>
        /// NaN marks Left and Right as unset. Test them with float.IsNaN, because NaN never
        /// compares equal to itself.
        /// </summary>
        [DefaultValue(float.NaN)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public float Left { get; set; } = float.NaN;

        [DefaultValue(float.NaN)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public float Right { get; set; } = float.NaN;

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

        [DefaultValue(false)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public bool Multipage { get; set; }
    }

    internal class TemplateTableProperty
    {
        public string Expression { get; set; }
    }

    /// <summary>
    /// The converters fill only Expression. SubExpression1 to SubExpression5 stay null on converted
    /// templates.
    /// </summary>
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
    /// Adds a Y coordinate (NaN when unset) and a page index (-1 when unset) to a table bound. The
    /// converters set only Expression, so both keep these defaults.
    /// </summary>
    internal class TemplateTableBoundProperty : TemplateTableProperty
    {
        [DefaultValue(float.NaN)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public float Y { get; set; } = float.NaN;

        [DefaultValue(-1)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public int PageIndex { get; set; } = -1;
    }

    internal class TemplateTableColumnProperty
    {
        /// <summary>
        /// NaN until set. The V2 conversion copies X from the source column.
        /// </summary>
        [DefaultValue(float.NaN)]
        [SerializationMember(RequiredOption = DefaultValueMode.Ignore)]
        public float X { get; set; } = float.NaN;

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
    }

    /// <summary>
    /// Both values default to null. The V1 conversion sets only OcrLanguage, and the V2 conversion
    /// sets both.
    /// </summary>
    internal class TemplateOptions
    {
        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        [DefaultValue(null)]
        public string OcrLanguage { get; set; }

        [SerializationMember(NameOption = NameOptionEnum.Ignore)]
        [DefaultValue(null)]
        public string OcrMode { get; set; }
    }

    /// <summary>
    /// A template list that remembers whether it is already sorted by priority, so repeated Sort
    /// calls do nothing until the list changes.
    /// </summary>
    internal class TemplateList : List<Template>
    {
        /// <summary>
        /// Cleared by Add and AddRange and set by Sort.
        /// </summary>
        private bool _sorted { get; set; }

        /// <summary>
        /// These methods hide the List&lt;Template&gt; members rather than override them, so the
        /// flag is cleared only when they are called through a TemplateList-typed reference.
        /// </summary>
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

        /// <summary>
        /// Sorts ascending by TemplatePriority, so priorities 5, 1, 3 end up as 1, 3, 5. List.Sort
        /// is not stable, so templates with equal priority can change their relative order.
        /// </summary>
        public new void Sort()
        {
            if (!_sorted)
#pragma warning disable 612, 618
                base.Sort((t1, t2) => t1.TemplatePriority == t2.TemplatePriority ? 0 : t1.TemplatePriority < t2.TemplatePriority ? -1 : 1);
#pragma warning restore 612, 618
            _sorted = true;
        }
    }

    public static class BatchProcessing
    {
        /// <summary>
        /// Called once per supported file with its full path, a success flag, progress as a
        /// percentage of all files in the folder, and any exception. Setting cancel to true stops
        /// the run after that file and keeps the results collected so far.
        /// </summary>
        public delegate void ProcessingCallback(string fileName, bool parsingResult, double progress, Exception innerException, ref bool cancel);

        /// <summary>
        /// File.Create overwrites any existing file. If no results are produced, the file is left
        /// empty, because the stream overload then returns without writing.
        /// </summary>
        public static void ParseFolderToCSV(
            InvoiceParser invoiceParser,
            string folderName,
            string outputFileName,
            CSVOptions csvOptions = null, ProcessingCallback callback = null)
        {
            using (var fileStream = File.Create(outputFileName))
            {
                ParseFolderToCSV(invoiceParser, folderName, fileStream, csvOptions, callback);
            }
        }

        /// <summary>
        /// Parses the folder first, then builds the whole CSV in memory and writes it to
        /// outputStream in one go.
        /// </summary>
        public static void ParseFolderToCSV(
            InvoiceParser invoiceParser,
            string folderName,
            Stream outputStream, 
            CSVOptions csvOptions = null, ProcessingCallback callback = null)
        {
            var parsedResults = ParseFolder(invoiceParser, folderName, callback);
            if (parsedResults == null || parsedResults.Count == 0)
                return;

            // One row per Result and one column per distinct (mapped) field name, in first-seen
            // order. A row missing a column holds DBNull, which Convert.ToString turns into an
            // empty cell.
            var dataTable = new DataTable("");

            foreach (var parsedResult in parsedResults)
            {
                var dataRow = dataTable.Rows.Add();
                foreach (var field in parsedResult.Fields)
                {
                    var columnName = field.Key;

                    string mappedColumnName = null;
                    // mappedColumnName stays null when there are no options, no mapping, or no
                    // entry for this field, and then the original field name is kept. If two
                    // fields map to the same name, the later value overwrites the earlier one in
                    // that row.
                    csvOptions?.ColumnNamesMapping?.TryGetValue(columnName, out mappedColumnName);
                    if (mappedColumnName != null)
                        columnName = mappedColumnName;
                    if (!dataTable.Columns.Contains(columnName))
                        dataTable.Columns.Add(columnName);
                    dataRow[columnName] = field.Value.Value;
                }
            }

            // These fallbacks repeat CSVOptions' own defaults. They apply when csvOptions is null
            // or, for the reference-typed settings, when a property was set to null.
            var sep = csvOptions?.SeparatorCharacter
                ?? ",";
            var quota = csvOptions?.QuotationCharacter
                ?? "\"";

            var encoding = csvOptions?.Encoding
                ?? Encoding.UTF8;

            var unwrapMultilineValues = csvOptions?.UnwrapMultilineValues
                ?? true;

            // The multiline pattern matches a carriage return, any whitespace and a line feed.
            // "a\r\nb" becomes "a b", and "a\r\n\r\nb" also becomes "a b", because \s* absorbs the
            // inner "\n\r". A bare "\n" is not matched.
            Regex multilineRemoveRegex = new Regex(@"\r\s*\n", RegexOptions.Multiline), quotaRemoveRegex = new Regex(@"^""(.*)""$", RegexOptions.Multiline);

            StringBuilder csvStr = new StringBuilder();

            foreach (DataColumn dcol in dataTable.Columns)
            {
                // Every header name is quoted and followed by the separator.
                csvStr.Append(quota).Append(dcol.ColumnName).Append(quota).Append(sep);
            }
            // Only the last character is examined, turning the trailing separator into a line
            // break: "\"A\",\"B\"," becomes "\"A\",\"B\"" followed by a newline.
            csvStr.Replace(sep, Environment.NewLine, csvStr.Length - 1, 1);

            foreach (DataRow row in dataTable.Rows)
            {
                foreach (var item in row.ItemArray)
                {
                    // Embedded quotation characters are doubled, so say "hi" is written as "say
                    // ""hi""".
                    var str = Convert.ToString(item).Replace(quota, quota + quota);
                    if (unwrapMultilineValues)
                        str = multilineRemoveRegex.Replace(str, " ");
                    quotaRemoveRegex.Replace(str, "");
                    csvStr.Append(quota).Append(str).Append(quota).Append(sep);
                }
                // Closes each data row the same way the header was closed.
                csvStr.Replace(sep, Environment.NewLine, csvStr.Length - 1, 1);
            }

            // The writer is flushed but not disposed, so outputStream stays open for the caller.
            // Encoding.UTF8 has a byte order mark preamble, which StreamWriter writes at the start
            // of an empty stream.
            StreamWriter writer = new StreamWriter(outputStream, encoding);
            writer.Write(csvStr);
            writer.Flush();
        }

        /// <summary>
        /// Only the folder's top-level files are read. Extensions are compared in lower case, so
        /// ".PDF" is accepted. A single file can add several Results.
        /// </summary>
        private static List<Result> ParseFolder(InvoiceParser invoiceParser, string folderPath, ProcessingCallback callback)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);
            FileInfo[] files = di.GetFiles();

            // Files with any other extension are skipped without a callback, but they still count
            // in the progress denominator.
            List<string> supportedExtensions = new List<string>() { ".pdf", ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".bmp" };

            List<Result> parsedResults = new List<Result>();
            for (int i = 0; i <  files.Length; i++)
            {
                var file = files[i];
                var fileExtension = file.Extension.ToLower();
                if (supportedExtensions.Contains(fileExtension))
                {
                    try
                    {
                        using (var fileStream = File.OpenRead(file.FullName))
                        {
                            var parsingResults = invoiceParser.ExtractResults(fileStream);
                            if (parsingResults != null)
                                parsedResults.AddRange(parsingResults);
                            if (callback != null)
                            {
                                bool cancel = false;
                                // Progress is the 1-based file position over the total file count,
                                // rounded to two decimals and scaled: the second of three files
                                // reports about 67.
                                callback(file.FullName,
                                    (parsingResults != null && parsedResults.Count > 0),
                                    Math.Round((i + 1.0) / files.Length, 2, MidpointRounding.AwayFromZero) * 100,
                                    null,
                                    ref cancel);
                                if (cancel)
                                    return parsedResults;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed file is reported with its exception, and the loop moves on to
                        // the next file. Without a callback, failures pass silently.
                        if (callback != null)
                        {
                            bool cancel = false;
                            callback(file.FullName, 
                                false,
                                Math.Round((i + 1.0) / files.Length, 2, MidpointRounding.AwayFromZero) * 100,
                                ex,
                                ref cancel);
                            if (cancel)
                                return parsedResults;
                        }
                    }
                }
            }

            return parsedResults;
        }
    }

    /// <summary>
    /// Settings for the CSV output. Each default matches the fallback used when ParseFolderToCSV
    /// receives no options.
    /// </summary>
    public class CSVOptions
    {
        private string _SeparatorCharacter = ","; 
        public string SeparatorCharacter { get => _SeparatorCharacter; set => _SeparatorCharacter = value; }

        private string _QuotationCharacter = "\"";
        public string QuotationCharacter { get => _QuotationCharacter; set => _QuotationCharacter = value; }

        private Encoding _Encoding = Encoding.UTF8;
        public Encoding Encoding { get => _Encoding; set => _Encoding = value; }

        private bool _UnwrapMultilineValues = true;
        public bool UnwrapMultilineValues { get => _UnwrapMultilineValues; set => _UnwrapMultilineValues = value; }

        private Dictionary<string, string> _ColumnNamesMapping = new Dictionary<string, string>();
        /// <summary>
        /// Maps field names to CSV column headers. Field names with no entry are used as headers
        /// unchanged.
        /// </summary>
        public Dictionary<string, string> ColumnNamesMapping { get => _ColumnNamesMapping; set => _ColumnNamesMapping = value; }
    }
}
