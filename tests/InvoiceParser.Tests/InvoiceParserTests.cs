using System.Collections.Generic;
using System.IO;
using System.Linq;
using ByteScout.InvoiceParser;
using Newtonsoft.Json.Linq;
using Xunit;

// One parser per process at a time (EnvironmentGuard), so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InvoiceParserTests
{
    const string PurchaseOrderTemplate = @"templateId: purchase-order
templatePriority: 0
culture: en-US
detectionRules:
  keywords:
  - PURCHASE ORDER
fields:
  orderId:
    expression: 'Order: (\S+)'
";

    const string InvoiceTemplate = @"templatePriority: 1
sourceId: ACME
culture: en-US
detectionRules:
  keywords:
  - INVOICE
  - INV-\d+
fields:
  vendor:
    type: static
    expression: ACME Corp
  invoiceId:
    expression: 'Invoice Number: (\S+)'
  total:
    expression: 'Total Due: ([\d,.]+)'
    dataType: numeric
  date:
    expression: 'Invoice Date: (\S+)'
    dataType: date
    dateFormat: yyyy-MM-dd
    outputDateFormat: yyyyMMdd
  poNumber:
    expression: 'PO: (\S+)'
";

    // Unregistered output: about one value in five is replaced by the demo notice.
    static void AssertValue(string expected, object actual)
    {
        string text = System.Convert.ToString(actual, System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(text == expected || text.StartsWith("DEMO OUTPUT"), expected + " <> " + text);
    }

    [Fact]
    public void ParsesDocumentWithMatchingTemplateToAllFormats()
    {
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Disabled;
            parser.AddTemplates(PurchaseOrderTemplate, "po.yml");
            parser.AddTemplateFile(TestDocuments.WriteFile("acme.yml", InvoiceTemplate));

            Result[] results;
            using (var input = File.OpenRead(TestDocuments.InvoicePdf))
                results = parser.ExtractResults(input);

            Result result = Assert.Single(results);
            Assert.Equal("acme.yml", result.TemplateId);
            Assert.Equal("ACME Corp", result.Fields["vendor"].Value);
            Assert.Equal(-1, result.Fields["vendor"].PageIndex);
            AssertValue("INV-1042", result.Fields["invoiceId"].Value);
            Assert.Equal(0, result.Fields["invoiceId"].PageIndex);
            AssertValue("1250.50", result.Fields["total"].Value);
            AssertValue("20260315", result.Fields["date"].Value);
            // A field whose expression finds nothing is still listed, empty.
            Assert.Equal("", result.Fields["poNumber"].Value);

            JObject json = JObject.Parse(InvoiceParser.ToJson(results[0]));
            Assert.Equal("ACME", (string)json["sourceId"]);
            Assert.Null(json["tables"]);
            Assert.Null(json["fields"]["vendor"]["pageIndex"]);
            Assert.Equal(0, (int)json["fields"]["invoiceId"]["pageIndex"]);

            Assert.Contains("vendor:", InvoiceParser.ToYaml(results[0]));
            Assert.Contains("<vendor>", InvoiceParser.ToXml(results[0]));
            Assert.StartsWith("<?xml", InvoiceParser.ToXml(results[0]));

            string[] csv = InvoiceParser.ToCsv(results[0], true).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("vendor,invoiceId,total,date,poNumber", csv[0]);
            Assert.StartsWith("ACME Corp,", csv[1]);
            Assert.Equal(2, csv.Length);
        }
    }

    [Fact]
    public void DocumentWithoutTemplateGivesNoResultFile()
    {
        // No template is built in (hidden), so a parser given none finds no result.
        string output = Path.Combine(TestDocuments.Folder, "none.json");
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Disabled;
            Assert.False(parser.ParseDocument(TestDocuments.InvoicePdf, output));
        }
        Assert.False(File.Exists(output));
    }

    [Fact]
    public void SecondParserIsRefusedUntilFirstIsDisposed()
    {
        using (new InvoiceParser())
            Assert.Throws<ParserException>(() => new InvoiceParser());
        new InvoiceParser().Dispose();
    }

    [Fact]
    public void PasswordEventIsAskedAndWrongPasswordFails()
    {
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Disabled;
            int asked = 0;
            parser.PasswordRequired += (object sender, out string password) =>
            {
                asked++;
                password = "wrong";
            };

            Assert.Throws<ParserInvalidPasswordException>(() => parser.ParseDocument(TestDocuments.EncryptedInvoicePdf));
            Assert.Equal(1, asked);
        }
    }

    [Fact]
    public void EncryptedDocumentOpensWithPasswordFromEvent()
    {
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Disabled;
            parser.PasswordRequired += (object sender, out string password) => password = "secret";

            Assert.Contains("INV-1042", parser.ProcessFileToString(TestDocuments.EncryptedInvoicePdf));
        }
    }

    [Fact]
    public void NotAPdfIsReportedAsDamaged()
    {
        string path = TestDocuments.WriteFile("not-a.pdf", "plain text, not a PDF");
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Disabled;
            Assert.Throws<ParserDamagedDocumentException>(() => parser.ParseDocument(path));
        }
    }

    [Fact]
    public void OcrNeedsDataFolderForOtherLanguages()
    {
        using (var parser = new InvoiceParser())
        {
            parser.OCRMode = OCRMode.Auto;
            parser.OCRLanguage = "deu";
            var ex = Assert.Throws<ParserException>(() => parser.ParseDocument(TestDocuments.InvoicePdf));
            Assert.Contains("OCRLanguageDataFolder", ex.Message);
        }
    }
}
