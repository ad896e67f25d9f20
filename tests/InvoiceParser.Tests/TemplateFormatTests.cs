using ByteScout.InvoiceParser;
using Xunit;

public class TemplateFormatTests
{
    [Fact]
    public void Version2TemplateIsConverted()
    {
        const string v2 = @"templateVersion: 2
templatePriority: 5
culture: de-DE
detectionRules:
  keywords:
  - Rechnung
fields:
  vendor:
    static: true
    expression: ACME
  box:
    rect: [10, 20, 100, 30]
    pageIndex: 0
  number:
    expression: 'Nr\. (\d+)'
    type: integer
    coalesceWith: vendor
tables:
- name: items
  start:
    expression: Pos
  end:
    expression: Summe
  row:
    expression: '(?<qty>\d+) (?<name>\w+)'
  columns:
  - name: qty
    type: integer
  multipage: true
options:
  ocrMode: auto
  ocrLanguage: deu
";
        Template t = Assert.Single(Template.LoadFromString(v2, "rechnung.yml"));

        Assert.Equal(Template.ACTUAL_TEMPLATE_VERSION, t.TemplateVersion);
        Assert.Equal("rechnung.yml", t.TemplateId);
        Assert.Equal(5, t.TemplatePriority);
        Assert.Equal("Rechnung", Assert.Single(t.DetectionRules.Keywords));
        Assert.Equal(TemplateFieldType.@static, t.Fields["vendor"].Type);
        Assert.Equal(TemplateFieldType.rectangle, t.Fields["box"].Type);
        Assert.Equal(new float[] { 10, 20, 100, 30 }, t.Fields["box"].Rectangle);
        Assert.Equal(TemplateFieldType.regex, t.Fields["number"].Type);
        Assert.Equal("integer", t.Fields["number"].DataType);
        Assert.Equal("vendor", t.Fields["number"].CoalesceWith);
        TemplateTable table = Assert.Single(t.Tables);
        Assert.True(table.Multipage);
        Assert.Equal("qty", Assert.Single(table.Columns).Name);
        Assert.Equal("auto", t.Options.OcrMode);
        Assert.Equal("deu", t.Options.OcrLanguage);
    }

    [Fact]
    public void Version1TemplateIsConverted()
    {
        // V1 only: a table's itemStart and the template-wide multipage option (YAML; JSON readers skip unknown names).
        const string v1 = @"templateId: old
templateVersion: 1
detectionRules:
  keywords:
  - INVOICE
fields:
  total:
    expression: 'Total: (\d+)'
    type: numeric
tables:
- name: items
  start:
    expression: Items
  end:
    expression: Total
  row:
    expression: '(?<a>\d+)'
  itemStart:
    expression: Group
options:
  multipage: true
  ocrLanguage: eng
";
        Template t = Assert.Single(Template.LoadFromString(v1, "old.yml"));

        Assert.Equal(Template.ACTUAL_TEMPLATE_VERSION, t.TemplateVersion);
        Assert.Equal("old.yml", t.TemplateId);
        Assert.Equal(TemplateFieldType.regex, t.Fields["total"].Type);
        Assert.Equal("numeric", t.Fields["total"].DataType);
        TemplateTable table = Assert.Single(t.Tables);
        Assert.Equal("Group", table.SubItemStart.Expression);
        Assert.True(table.Multipage);
        Assert.Equal("eng", t.Options.OcrLanguage);
    }

    [Fact]
    public void TemplateRoundTripsThroughJsonAndYaml()
    {
        var t = new Template { TemplateId = "t1", Culture = "en-US" };
        t.DetectionRules.Keywords.Add("INVOICE");
        t.Fields.Add("total", new TemplateField { Type = TemplateFieldType.regex, Expression = "Total: (\\d+)" });

        string json = Template.SaveToString(t, OutputFormat.JSON);
        Assert.Contains("\"type\": \"regex\"", json);
        Template fromJson = Assert.Single(Template.LoadFromString(json, "ignored"));
        Assert.Equal("t1", fromJson.TemplateId);
        Assert.Equal("Total: (\\d+)", fromJson.Fields["total"].Expression);

        Template clone = (Template)fromJson.Clone();
        Assert.Equal(TemplateFieldType.regex, clone.Fields["total"].Type);
        Assert.Equal("en-US", clone.Culture);
    }

    [Fact]
    public void UnreadableTemplateThrows()
    {
        Assert.Throws<ParserException>(() => Template.LoadFromString("{ \"fields\": [1, 2", "bad.json"));
    }
}
