/*
 * Runs a template test on one document in a background worker, then fills this dialog with the
 * outcome. The constructor stores the document path, document text and template path, and wires
 * the worker before the controls are built. OnLoad locks the dialog and starts the worker.
 * bw_DoWork returns a three-element object array: parsing results or null, a string shown on the
 * Document tab, and a log for the Service tab. bw_RunWorkerCompleted reads that array back by
 * position, draws grids in pnlResults and fills the JSON, YAML, CSV and XML views. The remaining
 * handlers search the document view, copy the path or text in several escaped forms, and save one
 * export to a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ByteScout.DocumentParser;

using System.Text.RegularExpressions;


internal partial class DocumentParserForm : Form
{
    /// <summary>
    /// Main editor form; the worker reads its DocumentPassword when running the template test.
    /// </summary>
    TemplateEditorForm mainForm;
    /// <summary>
    /// Runs the template test off the UI thread so the dialog stays responsive; it is disposed
    /// together with the form.
    /// </summary>
    BackgroundWorker _bw;

    /// <summary>
    /// The three inputs are kept in get-only properties, so the worker and the copy handlers all
    /// read the same values for the dialog's lifetime.
    /// </summary>
    internal DocumentParserForm(TemplateEditorForm mainForm, string documentPath, string documentText,
        string templatePath)
    {
        this.mainForm = mainForm;

        DocumentPath = documentPath;
        DocumentText = documentText;
        TemplatePath = templatePath;

        _bw = new BackgroundWorker();
        _bw.DoWork += bw_DoWork;
        _bw.RunWorkerCompleted += bw_RunWorkerCompleted;

        InitializeComponent();

        // Only the path tab's tool strip gets the flat renderer; toolStripDocument keeps its
        // default rendering.
        toolStripJSON.Renderer = new FlatToolStripRenderer();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            _bw.Dispose();
        }

        base.Dispose(disposing);
    }

#region Private methods

    internal string DocumentPath { get; }
    internal string DocumentText { get; }
    internal string TemplatePath { get; }

    /// <summary>
    /// Disables the result views and Close while the worker runs, so the dialog cannot be closed
    /// mid-test; DoEvents lets the wait cursor and disabled state paint before the worker starts.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        rtbResultAsJSON.Enabled = false;
        rtbResultAsYAML.Enabled = false;
        rtbResultAsXML.Enabled = false;
        rtbResultAsCSV.Enabled = false;
        UseWaitCursor = true;
        btnClose.Enabled = false;
        Application.DoEvents();

        _bw.RunWorkerAsync(new Tuple<string, string>(DocumentPath, TemplatePath));

        base.OnLoad(e);
    }

    /// <summary>
    /// Runs on a worker thread and touches no controls. Both catch branches also set e.Result, so
    /// the completion handler always receives a three-element array, with null in slot 0 when the
    /// test failed.
    /// </summary>
    void bw_DoWork(object sender, DoWorkEventArgs e)
    {
        StringBuilder log = new StringBuilder();
        string viewPDFPath = null;

        try
        {
            var ret = Helpers.TestTemplate(
                DocumentPath,
                TemplatePath, mainForm.DocumentPassword,
                null,
                out viewPDFPath,
                out string serviceMessage);

            // The log gets the service message only when it is non-empty; an empty log leaves the
            // Service tab title unmarked.
            if (!string.IsNullOrEmpty(serviceMessage))
            {
                log.AppendLine(serviceMessage);
            }
            
            e.Result = new object[] { ret, viewPDFPath, log.ToString() };
        }
        catch (Exception ex)
        {
            // When the inner exception is a regex timeout, the log shows the pattern that timed
            // out rather than the exception message.
            if (ex.InnerException is RegexMatchTimeoutException timeout)
            {
                e.Result = new object[] { null, viewPDFPath, "For regex: " + timeout.Pattern };
            }
            else            
            {
                e.Result = new object[] { null, viewPDFPath, ex.Message};
            }
        }
    }

    /// <summary>
    /// Runs on the UI thread. Slots 0, 1 and 2 of e.Result must stay in the order bw_DoWork builds
    /// them. Without results, every text view shows "-" and the panel shows "No data".
    /// </summary>
    void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        var ret = ((object[]) e.Result)[0] as ParsingResult[];

        if (ret != null)
        {
            RenderResults(ret);

            rtbResultAsJSON.Text = DocumentParser.ExportResultsToJSON(ret);
            rtbResultAsYAML.Text = DocumentParser.ExportResultsToYAML(ret);
            rtbResultAsCSV.Text = DocumentParser.ExportResultsToCSV(ret);
            rtbResultAsXML.Text = DocumentParser.ExportResultsToXML(ret);
        }
        else
        {
            string none = "-";

            RenderResults(null);

            rtbResultAsJSON.Text = none;
            rtbResultAsYAML.Text = none;
            rtbResultAsXML.Text = none;
            rtbResultAsCSV.Text = none;
        }

        rtbDocumentPath.Text = DocumentPath;
        rtbDocumentText.Text = DocumentText;
        rtbDocumentContent.Text = ((object[]) e.Result)[1] as string;
        rtbService.Text = ((object[]) e.Result)[2] as string;
        // A non-empty log adds " *" to the Service tab title as a marker; the worker is started
        // only from OnLoad.
        if (rtbService.Text?.Length > 0)
        {
            tabService.Text += @" *";
        }

        // Re-enables what OnLoad disabled, now that every view holds its final text.
        rtbResultAsJSON.Enabled = true;
        rtbResultAsYAML.Enabled = true;
        rtbResultAsXML.Enabled = true;
        rtbResultAsCSV.Enabled = true;
        btnClose.Enabled = true;

        UseWaitCursor = false;
        Application.DoEvents();
    }

    /// <summary>
    /// Stacks labels and grids top to bottom in pnlResults using a running y offset. Each
    /// RenderLabel call returns its height, followed by a gap of 4 after a heading or 8 after the
    /// timing line and after every grid. For example, a 19-pixel timing label moves y from 0 to 27.
    /// </summary>
    void RenderResults(ParsingResult[] results)
    {
        int y = 0;
        pnlResults.SuspendLayout();

        if (results == null || results.Length == 0)
        {
            RenderLabel("No data", y);
            return;
        }

        // Shows the largest Elapsed value among the results, not their sum.
        y += RenderLabel($"Processing time: {results.Max(x => x.Elapsed)} ms", y, Color.ForestGreen) + 8;

        foreach (var result in results)
        {
            // A null entry in results yields null arrays through ?. and is skipped by both length
            // checks.
            ResultField[] resultFields = result?.Fields;
            ResultTable[] resultTables = result?.Tables;

            // Render fields
            if (resultFields?.Length > 0)
            {
                y += RenderLabel("Fields", y) + 4;

                DataGridView gridFields = new DataGridView {
                                                               AutoSize = true,
                                                               BorderStyle = BorderStyle.None,
                                                               RowHeadersVisible = false,
                                                               ReadOnly = true,
                                                               AllowUserToAddRows = false,
                                                               AllowUserToDeleteRows = false,
                                                               AllowUserToOrderColumns = false,
#pragma warning disable 612
                                                               RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                                                               ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
#pragma warning restore 612
                                                               AllowUserToResizeColumns = true,
                                                               AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                                                               ScrollBars = ScrollBars.None,
                                                           };
                gridFields.Columns.Add("Name", "Name");
                gridFields.Columns.Add("Value", "Value");
                foreach (ResultField field in resultFields)
                {
                    // Invariant culture keeps number and date text the same on every locale.
                    // Convert.ToString gives an empty string for a null value, so null values are
                    // tinted pink too.
                    string value = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
                    int row = gridFields.Rows.Add(field.Name, value);
                    if (string.IsNullOrEmpty(value))
                    {
                        gridFields[1, row].Style.BackColor = Color.Pink;
                    }
                }

                // With scroll bars off, the preferred size fits every row and column. The grid
                // gets that exact size, and the next item starts 8 pixels below it.
                Size fieldsSize = gridFields.GetPreferredSize(new Size(0, 0));
                gridFields.Bounds = new Rectangle(0, y, fieldsSize.Width, fieldsSize.Height);
                pnlResults.Controls.Add(gridFields);
                y = gridFields.Bounds.Bottom + 8;
            }

            // Render tables
            if (resultTables?.Length > 0)
            {
                foreach (ResultTable table in resultTables)
                {
                    y += RenderLabel($"{table.Name}", y) + 4;

                    DataGridView gridTables = new DataGridView {
                                                                   AutoSize = true,
                                                                   BorderStyle = BorderStyle.None,
                                                                   RowHeadersVisible = false,
                                                                   ReadOnly = true,
                                                                   AllowUserToAddRows = false,
                                                                   AllowUserToDeleteRows = false,
                                                                   AllowUserToOrderColumns = false,
#pragma warning disable 612
                                                                   RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                                                                   ColumnHeadersHeightSizeMode =
                                                                       DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
#pragma warning restore 612
                                                                   AllowUserToResizeColumns = true,
                                                                   AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                                                                   ScrollBars = ScrollBars.None,
                                                               };
                    // An empty table still gets its heading and an empty grid. Otherwise column
                    // headers come only from the first row's keys, and each row's values are
                    // placed by position after the "#" column.
                    if (table.Rows.Count > 0)
                    {
                        gridTables.Columns.Add("#", "");
                        gridTables.Columns[0].DefaultCellStyle.BackColor = SystemColors.ControlDark;

                        List<object> cells = new List<object>();
                        for (int row = 0; row < table.Rows.Count; row++)
                        {
                            var resultTableRow = table.Rows[row];
                            cells.Clear();

                            if (row == 0)
                            {
                                foreach (string colName in resultTableRow.Keys)
                                {
                                    gridTables.Columns.Add(colName, colName);
                                }
                            }

                            // The "#" column shows a 1-based row number, so row index 0 shows 1.
                            cells.Add(row + 1);
                            foreach (ResultTableCell cell in resultTableRow.Values)
                            {
                                cells.Add(Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
                            }

                            gridTables.Rows.Add(cells.ToArray());
                        }
                    }

                    Size fieldsSize = gridTables.GetPreferredSize(new Size(0, 0));
                    gridTables.Bounds = new Rectangle(0, y, fieldsSize.Width, fieldsSize.Height);
                    pnlResults.Controls.Add(gridTables);
                    y = gridTables.Bounds.Bottom + 8;
                }
            }
        }

        pnlResults.ResumeLayout();
    }

    /// <summary>
    /// Find is enabled only while the pattern is non-empty.
    /// </summary>
    void txtPatternForSearch_TextChanged(object sender, EventArgs e)
    {
        btnFind.Enabled = txtPatternForSearch.Text.Length > 0;
    }

    /// <summary>
    /// The length check repeats the enabled rule, because F3 and Enter also call PerformClick.
    /// Focusing the view first lets the match selection show; the whole-word and match-case check
    /// boxes are passed to Find.
    /// </summary>
    void btnFind_Click(object sender, EventArgs e)
    {
        int length = txtPatternForSearch.Text.Length;
        if (length > 0)
        {
            rtbDocumentContent.Focus();

            rtbDocumentContent.Find(txtPatternForSearch.Text, wordOnlyToolStripMenuitem.Checked,
                caseSensitiveToolStripMenuItem.Checked);
        }
    }

    /// <summary>
    /// Enter starts a search only while the pattern box has focus; otherwise it goes to the base
    /// handler, where Close is the accept button. F3 searches from anywhere, and Ctrl+F focuses the
    /// pattern box and selects its text. Returning true marks the key handled.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Enter:
                if (txtPatternForSearch.Focused)
                {
                    btnFind.PerformClick();
                    return true;
                }

                break;
            case Keys.F3:
                btnFind.PerformClick();
                return true;
            case Keys.F | Keys.Control:
                txtPatternForSearch.Focus();
                txtPatternForSearch.SelectAll();
                return true;
        }

        return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Shared by both Copy split buttons: the path-tab button copies DocumentPath, and the other
    /// copies DocumentText.
    /// </summary>
    void btnCopyResult_ButtonClick(object sender, EventArgs e)
    {
        Clipboard.SetText(sender == btnCopyResult ? DocumentPath : DocumentText);
    }

    /// <summary>
    /// Shared by both "C# literal" items; the sender picks path or text, and Helpers.EscapeString
    /// produces the copied form.
    /// </summary>
    void copyTemplateAsCSharpStringLiteralToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Clipboard.SetText(Helpers.EscapeString(sender == copyAsCSharpStringLiteralToolStripMenu ? DocumentPath : DocumentText));
    }

    /// <summary>
    /// Base64 of the UTF-8 bytes; for example, "ab" is copied as "YWI=".
    /// </summary>
    void copyTemplateAsBase64ToolStripMenuItem_Click(object sender, EventArgs e)
    {
        string escaped = ((ToolStripItem) sender == copyAsBase64ToolStrip ? DocumentPath : DocumentText);
        escaped = Convert.ToBase64String(Encoding.UTF8.GetBytes(escaped));
        Clipboard.SetText(escaped);
    }

    void copyTemplateAsSQLToolStripMenuItem_Click(object sender, EventArgs e)
    {
        string escaped = ((ToolStripItem) sender == copyAsSQLToolStrip ? DocumentPath : DocumentText);
        // Builds a ready-to-edit INSERT statement. The content is escaped with the same helper
        // used for C# literals, its single quotes are doubled for the SQL literal, and the table
        // and template names are placeholders to edit.
        Clipboard.SetText("INSERT INTO [dbo.Templates]\r\n\t([Name],\r\n\t[Value])\r\nSELECT\r\n\t'Template Name',\r\n\tCONVERT(ntext, '" +
                          Helpers.EscapeString(escaped).Replace("'", "''") + "')");
    }

    /// <summary>
    /// Preselects the file type matching the selected tab of tabsRight. Tabs 1 to 4 (CSV, JSON,
    /// YAML, XML) match the 1-based filter order, and the Results tab falls back to CSV. DefaultExt
    /// applies only when the typed name has no extension.
    /// </summary>
    void btnSave_Click(object sender, EventArgs e)
    {
        SaveFileDialog dlg = new SaveFileDialog();
        {
            dlg.Title = "Save results";
            dlg.Filter = @"CSV files (*.csv)|*.csv|JSON files (*.json)|*.json|YAML files (*.yaml)|*.yaml|XML files (*.xml)|*.xml";
            dlg.DefaultExt = "json";
            dlg.FileName = "Results";
            dlg.OverwritePrompt = true;
            switch (tabsRight.SelectedIndex)
            {
                case 1:
                    dlg.FilterIndex = 1;
                    break;
                case 2:
                    dlg.FilterIndex = 2;
                    break;
                case 3:
                    dlg.FilterIndex = 3;
                    break;
                case 4:
                    dlg.FilterIndex = 4;
                    break;
                default:
                    dlg.FilterIndex = 1;
                    break;
            }

            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
        }

        // FilterIndex now holds the user's final choice, which decides which view's text is
        // written; index 1 and any other value write CSV. The text is written as shown, so a
        // failed test saves "-".
        switch (dlg.FilterIndex)
        {
            case 2:
                File.WriteAllText(dlg.FileName, rtbResultAsJSON.Text);
                break;
            case 3:
                File.WriteAllText(dlg.FileName, rtbResultAsYAML.Text);
                break;
            case 4:
                File.WriteAllText(dlg.FileName, rtbResultAsXML.Text);
                break;
            default:
                File.WriteAllText(dlg.FileName, rtbResultAsCSV.Text);
                break;
        }
    }

    void closeBtn_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Sizes the label to its text plus 4 pixels of width and 6 of height, places it at the left
    /// edge at y, and returns its height so callers can move y past it. The default colors are
    /// slate gray and white.
    /// </summary>
    int RenderLabel(string text, int y, Color? backColor = null, Color? foreColor = null)
    {
        Label label = new Label { Text = text, TextAlign = ContentAlignment.MiddleCenter };
        label.BackColor = backColor ?? Color.LightSlateGray;
        label.ForeColor = foreColor ?? Color.White;

        Size labelSize = label.GetPreferredSize(new Size(0, 0));
        label.Bounds = new Rectangle(0, y, labelSize.Width + 4, labelSize.Height + 6);
        pnlResults.Controls.Add(label);

        return label.Height;
    }
#endregion
}
