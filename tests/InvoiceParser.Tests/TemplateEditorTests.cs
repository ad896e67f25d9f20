using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class TemplateEditorTests
{
    const string Template = @"culture: en-US
detectionRules:
  keywords:
  - INVOICE
fields:
  invoiceId:
    expression: 'Invoice Number: (\S+)'
";

    static T Field<T>(object form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    [Fact]
    public void MainWindowOpensParserScreenWithResults()
    {
        string template = TestDocuments.WriteFile("editor-test.yml", Template);
        using (var main = new TemplateEditorForm(TestDocuments.InvoicePdf, template))
        {
            main.Show();
            DocumentParserForm form = main.OpenDocumentParser();

            // The screen parses on a worker and enables Close when done.
            var watch = Stopwatch.StartNew();
            while (!Field<Button>(form, "btnClose").Enabled && watch.Elapsed.TotalMinutes < 8)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }

            Assert.Contains("INV-1042", Field<RichTextBox>(form, "rtbDocumentContent").Text);
            Assert.Contains("\"invoiceId\"", Field<RichTextBox>(form, "rtbResultAsJSON").Text);
            Assert.Contains("invoiceId", Field<RichTextBox>(form, "rtbResultAsCSV").Text.Split('\n')[0]);
            Assert.Contains("<invoiceId>", Field<RichTextBox>(form, "rtbResultAsXML").Text);
            form.Close();
        }
    }

    [Fact]
    public void MainWindowSettingsScreenWritesTemplate()
    {
        string template = TestDocuments.WriteFile("settings-test.yml", Template);
        using (var main = new TemplateEditorForm(TestDocuments.InvoicePdf, template))
        using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
        {
            main.Show();
            // Answers the modal settings screen: priority 7, second keyword, OK.
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open is SettingsForm settings)
                    {
                        timer.Stop();
                        Field<TextBox>(settings, "priorityTextBox").Text = "7";
                        Field<TextBox>(settings, "keyword2TextBox").Text = "INV-\\d+";
                        Field<Button>(settings, "okButton").PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            main.EditSettings();
        }

        string saved = File.ReadAllText(template);
        Assert.Contains("templatePriority: 7", saved);
        // The culture, not in the screen's list, is kept as it was.
        Assert.Contains("culture: en-US", saved);
        Assert.Contains("- INV-\\d+", saved);
        Assert.Contains("invoiceId:", saved);
    }
}
