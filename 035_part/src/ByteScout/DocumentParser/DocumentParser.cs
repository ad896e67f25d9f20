// The editor's document-parser library: the invoice parser (027), whose template and result-table classes the screens use
// under these names.
global using Template = ByteScout.InvoiceParser.Template;
global using TemplateOptions = ByteScout.InvoiceParser.TemplateOptions;
global using ResultTable = ByteScout.InvoiceParser.ResultTable;
global using ResultTableCell = ByteScout.InvoiceParser.ResultEntry;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ByteScout.InvoiceParser;

namespace ByteScout.DocumentParser
{
    internal class ResultField
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// One parsed document: its fields and tables, and the parsing time in milliseconds.
    /// </summary>
    internal class ParsingResult
    {
        internal ParsingResult(Result result, long elapsed)
        {
            Source = result;
            Elapsed = elapsed;
            Fields = result.Fields.Select(f => new ResultField { Name = f.Key, Value = f.Value.Value }).ToArray();
            Tables = (result.Tables ?? new List<ResultTable>()).ToArray();
        }

        internal Result Source { get; }

        public long Elapsed { get; }

        public ResultField[] Fields { get; }

        public ResultTable[] Tables { get; }
    }

    /// <summary>
    /// Results in the parser's output formats.
    /// </summary>
    internal static class DocumentParser
    {
        static object Unwrap(ParsingResult[] results)
        {
            return results.Length == 1 ? (object)results[0].Source : results.Select(r => r.Source).ToArray();
        }

        public static string ExportResultsToJSON(ParsingResult[] results)
        {
            return InvoiceParser.InvoiceParser.ToJson(Unwrap(results));
        }

        public static string ExportResultsToYAML(ParsingResult[] results)
        {
            return InvoiceParser.InvoiceParser.ToYaml(Unwrap(results));
        }

        public static string ExportResultsToXML(ParsingResult[] results)
        {
            return InvoiceParser.InvoiceParser.ToXml(Unwrap(results));
        }

        public static string ExportResultsToCSV(ParsingResult[] results)
        {
            return InvoiceParser.InvoiceParser.ToCsv(Unwrap(results), true);
        }
    }

    internal static class Helpers
    {
        /// <summary>
        /// Parses the document with the template file alone. Gives the results (null when the template does
        /// not match), the document's text, and the parser's log. OCR runs only with a language data folder.
        /// </summary>
        public static ParsingResult[] TestTemplate(string documentPath, string templatePath, string password,
            string ocrLanguageDataFolder, out string documentText, out string serviceMessage)
        {
            var log = new StringBuilder();
            documentText = null;
            using (var parser = new InvoiceParser.InvoiceParser())
            {
                parser.ParsingLog += (sender, templateId, message) => log.AppendLine(message);
                parser.PasswordRequired += (object sender, out string pwd) => pwd = password;
                parser.OCRMode = ocrLanguageDataFolder == null ? OCRMode.Disabled : OCRMode.Auto;
                parser.OCRLanguageDataFolder = ocrLanguageDataFolder;
                try
                {
                    documentText = parser.ProcessFileToString(documentPath);
                    parser.AddTemplateFile(templatePath);

                    var watch = Stopwatch.StartNew();
                    Result[] results;
                    using (var input = File.OpenRead(documentPath))
                    {
                        results = parser.ExtractResults(input);
                    }
                    return results?.Select(r => new ParsingResult(r, watch.ElapsedMilliseconds)).ToArray();
                }
                finally
                {
                    serviceMessage = log.ToString();
                }
            }
        }

        /// <summary>
        /// The text as the body of a C# string literal.
        /// </summary>
        public static string EscapeString(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }
    }
}
