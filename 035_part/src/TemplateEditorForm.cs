using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ByteScout.InvoiceParser;

/// <summary>
/// Main window of the template editor: a document, a template file and the document password; it opens the
/// parser test screen (DocumentParserForm) and the template settings (SettingsForm).
/// </summary>
internal class TemplateEditorForm : Form
{
    internal readonly TextBox txtDocumentPath = new TextBox { Left = 110, Top = 12, Width = 360 };
    internal readonly TextBox txtTemplatePath = new TextBox { Left = 110, Top = 42, Width = 360 };
    internal readonly TextBox txtPassword = new TextBox { Left = 110, Top = 72, Width = 160, UseSystemPasswordChar = true };
    internal readonly Button btnTestTemplate = new Button { Text = "Test template", Left = 110, Top = 104, Width = 120 };
    internal readonly Button btnSettings = new Button { Text = "Settings", Left = 240, Top = 104, Width = 120 };

    internal TemplateEditorForm(string documentPath, string templatePath)
    {
        Text = "Template Editor";
        ClientSize = new Size(490, 142);
        Controls.Add(new Label { Text = "Document", Left = 10, Top = 15, Width = 95 });
        Controls.Add(new Label { Text = "Template", Left = 10, Top = 45, Width = 95 });
        Controls.Add(new Label { Text = "Password", Left = 10, Top = 75, Width = 95 });
        Controls.AddRange(new Control[] { txtDocumentPath, txtTemplatePath, txtPassword, btnTestTemplate, btnSettings });
        txtDocumentPath.Text = documentPath;
        txtTemplatePath.Text = templatePath;
        btnTestTemplate.Click += btnTestTemplate_Click;
        btnSettings.Click += btnSettings_Click;
    }

    /// <summary>
    /// Read by DocumentParserForm's worker for password-protected documents.
    /// </summary>
    internal string DocumentPassword => txtPassword.Text;

    internal DocumentParserForm OpenDocumentParser()
    {
        var form = new DocumentParserForm(this, txtDocumentPath.Text, File.ReadAllText(txtTemplatePath.Text), txtTemplatePath.Text);
        form.Show(this);
        return form;
    }

    /// <summary>
    /// Edits the template file's settings; OK writes the template back in its own format.
    /// </summary>
    internal void EditSettings()
    {
        string path = txtTemplatePath.Text;
        Template template = Template.LoadFromString(File.ReadAllText(path), Path.GetFileName(path))[0];
        using (var form = new SettingsForm(template))
        {
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                bool json = File.ReadAllText(path).TrimStart('\ufeff').StartsWith("{");
                File.WriteAllText(path, Template.SaveToString(form.Template, json ? OutputFormat.JSON : OutputFormat.YAML));
            }
        }
    }

    void btnTestTemplate_Click(object sender, EventArgs e)
    {
        Run(() => OpenDocumentParser());
    }

    void btnSettings_Click(object sender, EventArgs e)
    {
        Run(EditSettings);
    }

    void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Application.Run(new TemplateEditorForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : ""));
    }
}
