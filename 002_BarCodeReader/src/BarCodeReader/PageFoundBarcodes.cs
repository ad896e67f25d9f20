/*
 * Shows the barcodes found by one decoding run in a virtual-mode grid, next to the recognition
 * times and the adjustments text copied from the main form. The grid stores no rows itself.
 * UpdateFoundBarcodes sets the row count, and DataBarcodes_CellValueNeeded reads each cell from
 * the foundBarcodes array when it is asked for, so assigning FoundBarcodes repaints the grid.
 * Assigning LastDecodingTime rebuilds the timing text. Saving hands the export to the reader's
 * methods, picked by file extension. The link first resets the main form's options and then, once
 * relabelled, asks the parent FinalWizard to decode again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Bytescout.BarCodeReader;

namespace BarCodeReader
{
    public class PageFoundBarcodes : UserControl
    {
        private MainForm mainForm;
        private readonly Reader reader;
        private FoundBarcode[] foundBarcodes;
        private LastDecodingTime lastDecodingTime;
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Label _label6;
        private DataGridView dataBarcodes;
        private Label _label1;
        private Label _label2;
        private Panel panel2;
        private Label _label3;
        private Label _label7;
        private DataGridViewTextBoxColumn CType;
        private DataGridViewTextBoxColumn CValue;
        private DataGridViewTextBoxColumn CConfidence;
        private DataGridViewTextBoxColumn CPage;
        private DataGridViewTextBoxColumn CRect;
        private Panel panel3;
        private Label _label5;
        private Label _label4;
        private Panel _Panel2;
        private LinkLabel linkChangeExportOptions;
        private Button btnSave;
        private RichTextBox lblAdjustments;

        public FoundBarcode[] FoundBarcodes
        {
            get
            {
                return foundBarcodes;
            }
            set
            {
                foundBarcodes = value;
                UpdateFoundBarcodes();
            }
        }

        public LastDecodingTime LastDecodingTime
        {
            get
            {
                return lastDecodingTime;
            }
            set
            {
                lastDecodingTime = value;
                UpdateDecodingTimesList();
            }
        }

        public PageFoundBarcodes(MainForm mainForm, Reader reader, FoundBarcode[] foundBarcodes,
                                 LastDecodingTime lastDecodingTime)
        {
            this.mainForm = mainForm;
            this.reader = reader;
            this.foundBarcodes = foundBarcodes;
            this.lastDecodingTime = lastDecodingTime;
            InitializeComponent();

            // _label2's designer text holds a {0} placeholder, formatted once here with the count,
            // e.g. 3 gives "Found 3 barcodes in document".
            _label2.Text = string.Format(_label2.Text, foundBarcodes.Length);
            _label6.Visible = foundBarcodes.Length == 0;

            // Attached after InitializeComponent creates the grid and before UpdateFoundBarcodes
            // sets RowCount, so the first cell requests already reach this handler.
            dataBarcodes.CellValueNeeded += DataBarcodes_CellValueNeeded;

            UpdateFoundBarcodes();
            UpdateDecodingTimesList();
            UpdateAdjustments();

            // The link is usable only while the main form reports modified options.
            linkChangeExportOptions.Enabled = this.mainForm.IsModified();

            // Shown whenever a per-page limit is set above zero, whether or not the limit was
            // actually reached.
            _label5.Visible = this.reader.MaxNumberOfBarcodesPerPage > 0;
        }

        private void UpdateFoundBarcodes()
        {
            try
            {
                // Switches the grid to a fixed-width font at its current size; if creating the
                // font throws, the empty catch keeps the existing font.
                dataBarcodes.Font = new Font("Consolas", dataBarcodes.Font.SizeInPoints);
            }
            catch
            {                
            }
            // In virtual mode this count alone decides which row indexes CellValueNeeded will be
            // asked for, so it must equal the array length.
            dataBarcodes.RowCount = FoundBarcodes.Length;
            dataBarcodes.Refresh();
        }

        private void DataBarcodes_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            FoundBarcode foundBarcode = foundBarcodes[e.RowIndex];

            // Column indexes follow the AddRange order: Type, Value, Conf., Page, Position.
            switch (e.ColumnIndex)
            {
                case 0:
                    e.Value = Convert.ToString(foundBarcode.Type);
                    break;
                case 1:
                    e.Value = Convert.ToString(foundBarcode.Value);
                    break;
                case 2:
                    // Rounded to a whole number, e.g. 87.6 shows as "88".
                    e.Value = foundBarcode.Confidence.ToString("0");
                    break;
                case 3:
                    // Page is zero-based in the result and shown one-based, so page 0 displays as
                    // "1".
                    e.Value = Convert.ToString(foundBarcode.Page + 1);
                    break;
                case 4:
                    // A rectangle at left 10, top 20, 100 wide and 40 high shows as "[10,20]
                    // [100,40]".
                    e.Value = string.Format("[{0},{1}] [{2},{3}]",
                                            foundBarcode.Rect.Left, foundBarcode.Rect.Top,
                                            foundBarcode.Rect.Width, foundBarcode.Rect.Height);
                    break;
            }
        }

        private void UpdateDecodingTimesList()
        {
            StringBuilder sb = new StringBuilder();
            // Seconds to one decimal, e.g. 1.234 s gives "Total time: 1.2 s."; the preparations
            // line is added only when that time is above zero.
            sb.AppendLine("Total time: " + lastDecodingTime.ElapsedTotal.TotalSeconds.ToString("0.0") + " s.");
            if (lastDecodingTime.ElapsedPreparations.TotalMilliseconds > 0)
                sb.AppendLine("   Preparations: " +
                              lastDecodingTime.ElapsedPreparations.TotalSeconds.ToString("0.0") + " s.");

            _label3.Text = sb.ToString();
        }

        private void UpdateAdjustments()
        {
            lblAdjustments.Text = mainForm.lblAdjustments.Text;
            // Red marks that the options differ from their defaults, matching the rule used to
            // enable the link.
            lblAdjustments.ForeColor = mainForm.IsModified() ? Color.Red : Color.FromKnownColor(KnownColor.ControlText);
        }

        private void linkChangeExportOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link text doubles as state: the first click resets options and relabels the
            // link, and later clicks repeat decoding; Parent must be a FinalWizard or the cast
            // throws.
            if (linkChangeExportOptions.Text == "Repeat decoding of barcodes")
            {
                ((FinalWizard) Parent).RepeatDecoding();                
            }
            else
            {
                mainForm.ResetOptions();
                linkChangeExportOptions.Text = "Repeat decoding of barcodes";
                UpdateAdjustments();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Save as";
                dlg.Filter =
                    "Text document (*.txt)|*.txt|Comma Separated Format (*.csv)|*.csv|Extensible Markup Language (*.xml)|*.xml";
                // FilterIndex is one-based, so 3 preselects the XML filter.
                dlg.FilterIndex = 3;
                dlg.FileName = "barcodes";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The format follows the typed extension, not the selected filter, compared
                    // case-insensitively; a missing or unknown extension only shows a message and
                    // writes nothing.
                    string ext = Path.GetExtension(dlg.FileName);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        switch (ext.ToLower())
                        {
                            case ".txt":
                                reader.ExportFoundBarcodesToTXT(dlg.FileName);
                                break;
                            case ".csv":
                                reader.ExportFoundBarcodesToCSV(dlg.FileName);
                                break;
                            case ".xml":
                                reader.ExportFoundBarcodesToXML(dlg.FileName);
                                break;
                            default:
                                MessageBox.Show("Specify file name with .TXT, .CSV or .XML extension");
                                break;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Specify file name with .TXT, .CSV or .XML extension");
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is released here; child controls are
            // disposed by the base class.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this._label1 = new System.Windows.Forms.Label();
            this.dataBarcodes = new System.Windows.Forms.DataGridView();
            this.CType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CConfidence = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CPage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CRect = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._label2 = new System.Windows.Forms.Label();
            this._label4 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this._label3 = new System.Windows.Forms.Label();
            this._label6 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this._label5 = new System.Windows.Forms.Label();
            this._Panel2 = new System.Windows.Forms.Panel();
            this._label7 = new System.Windows.Forms.Label();
            this.lblAdjustments = new System.Windows.Forms.RichTextBox();
            this.linkChangeExportOptions = new System.Windows.Forms.LinkLabel();
            this.btnSave = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataBarcodes)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this._Panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this._label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(630, 29);
            this.panel1.TabIndex = 0;
            // 
            // _label1
            // 
            this._label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._label1.Location = new System.Drawing.Point(0, 0);
            this._label1.Name = "_label1";
            this._label1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this._label1.Size = new System.Drawing.Size(630, 29);
            this._label1.TabIndex = 1;
            this._label1.Text = "Found Barcodes";
            this._label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataBarcodes
            // 
            this.dataBarcodes.AllowUserToAddRows = false;
            this.dataBarcodes.AllowUserToDeleteRows = false;
            this.dataBarcodes.AllowUserToResizeRows = false;
            this.dataBarcodes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataBarcodes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataBarcodes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataBarcodes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CType,
            this.CValue,
            this.CConfidence,
            this.CPage,
            this.CRect});
            this.dataBarcodes.Location = new System.Drawing.Point(3, 59);
            this.dataBarcodes.Name = "dataBarcodes";
            this.dataBarcodes.ReadOnly = true;
            this.dataBarcodes.RowHeadersVisible = false;
            this.dataBarcodes.RowHeadersWidth = 30;
            this.dataBarcodes.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataBarcodes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataBarcodes.ShowEditingIcon = false;
            this.dataBarcodes.Size = new System.Drawing.Size(459, 268);
            this.dataBarcodes.StandardTab = true;
            this.dataBarcodes.TabIndex = 1;
            this.dataBarcodes.VirtualMode = true;
            // 
            // CType
            // 
            this.CType.FillWeight = 14F;
            this.CType.HeaderText = "Type";
            this.CType.Name = "CType";
            this.CType.ReadOnly = true;
            this.CType.ToolTipText = "Barcode type";
            // 
            // CValue
            // 
            this.CValue.FillWeight = 52F;
            this.CValue.HeaderText = "Value";
            this.CValue.Name = "CValue";
            this.CValue.ReadOnly = true;
            this.CValue.ToolTipText = "Barcode value";
            // 
            // CConfidence
            // 
            this.CConfidence.FillWeight = 8F;
            this.CConfidence.HeaderText = "Conf.";
            this.CConfidence.Name = "CConfidence";
            this.CConfidence.ReadOnly = true;
            this.CConfidence.ToolTipText = "Confidence level";
            // 
            // CPage
            // 
            this.CPage.FillWeight = 8F;
            this.CPage.HeaderText = "Page";
            this.CPage.Name = "CPage";
            this.CPage.ReadOnly = true;
            this.CPage.ToolTipText = "Page number";
            // 
            // CRect
            // 
            this.CRect.FillWeight = 18F;
            this.CRect.HeaderText = "Position";
            this.CRect.Name = "CRect";
            this.CRect.ReadOnly = true;
            this.CRect.ToolTipText = "Position on page as [Left,Top] [Width,Height]";
            // 
            // _label2
            // 
            this._label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._label2.BackColor = System.Drawing.SystemColors.ControlDark;
            this._label2.ForeColor = System.Drawing.Color.White;
            this._label2.Location = new System.Drawing.Point(3, 32);
            this._label2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this._label2.Name = "_label2";
            this._label2.Size = new System.Drawing.Size(459, 21);
            this._label2.TabIndex = 13;
            this._label2.Text = "Found {0} barcodes in document";
            this._label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _label4
            // 
            this._label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._label4.BackColor = System.Drawing.SystemColors.ControlDark;
            this._label4.ForeColor = System.Drawing.Color.White;
            this._label4.Location = new System.Drawing.Point(468, 32);
            this._label4.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this._label4.Name = "_label4";
            this._label4.Size = new System.Drawing.Size(159, 21);
            this._label4.TabIndex = 14;
            this._label4.Text = "Recognition Time";
            this._label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this._label3);
            this.panel3.Location = new System.Drawing.Point(468, 59);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(159, 82);
            this.panel3.TabIndex = 15;
            // 
            // _label3
            // 
            this._label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this._label3.Location = new System.Drawing.Point(0, 0);
            this._label3.Name = "_label3";
            this._label3.Padding = new System.Windows.Forms.Padding(3);
            this._label3.Size = new System.Drawing.Size(157, 80);
            this._label3.TabIndex = 0;
            // 
            // _label6
            // 
            this._label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this._label6.Location = new System.Drawing.Point(0, 17);
            this._label6.Name = "_label6";
            this._label6.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this._label6.Size = new System.Drawing.Size(624, 55);
            this._label6.TabIndex = 16;
            this._label6.Text = "Alert! No barcodes were found on the specified region, page or document. Check se" +
                "lected barcode type, barcode placement and checksum configuration. Use Back butt" +
                "on for advanced options and review.";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this._label6);
            this.panel2.Controls.Add(this._label5);
            this.panel2.Location = new System.Drawing.Point(3, 362);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(624, 72);
            this.panel2.TabIndex = 17;
            // 
            // _label5
            // 
            this._label5.Dock = System.Windows.Forms.DockStyle.Top;
            this._label5.ForeColor = System.Drawing.Color.Red;
            this._label5.Location = new System.Drawing.Point(0, 0);
            this._label5.Name = "_label5";
            this._label5.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this._label5.Size = new System.Drawing.Size(624, 17);
            this._label5.TabIndex = 17;
            this._label5.Text = "Warning! Only first N barcodes found in region, page or document based on \"Return" +
                " max N barcodes\" setting.";
            this._label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._label5.Visible = false;
            // 
            // _label7
            // 
            this._label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._label7.BackColor = System.Drawing.SystemColors.ControlDark;
            this._label7.ForeColor = System.Drawing.Color.White;
            this._label7.Location = new System.Drawing.Point(468, 147);
            this._label7.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this._label7.Name = "_label7";
            this._label7.Size = new System.Drawing.Size(159, 21);
            this._label7.TabIndex = 18;
            this._label7.Text = "Adjustments";
            this._label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _Panel2
            // 
            this._Panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._Panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._Panel2.Controls.Add(this.lblAdjustments);
            this._Panel2.Controls.Add(this.linkChangeExportOptions);
            this._Panel2.Location = new System.Drawing.Point(468, 174);
            this._Panel2.Name = "_Panel2";
            this._Panel2.Size = new System.Drawing.Size(159, 182);
            this._Panel2.TabIndex = 19;
            // 
            // lblAdjustments
            // 
            this.lblAdjustments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAdjustments.BackColor = System.Drawing.SystemColors.Control;
            this.lblAdjustments.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblAdjustments.Location = new System.Drawing.Point(3, 3);
            this.lblAdjustments.Name = "lblAdjustments";
            this.lblAdjustments.Size = new System.Drawing.Size(151, 154);
            this.lblAdjustments.TabIndex = 25;
            this.lblAdjustments.Text = "";
            this.lblAdjustments.WordWrap = false;
            // 
            // linkChangeExportOptions
            // 
            this.linkChangeExportOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkChangeExportOptions.AutoSize = true;
            this.linkChangeExportOptions.Location = new System.Drawing.Point(3, 162);
            this.linkChangeExportOptions.Name = "linkChangeExportOptions";
            this.linkChangeExportOptions.Size = new System.Drawing.Size(65, 13);
            this.linkChangeExportOptions.TabIndex = 24;
            this.linkChangeExportOptions.TabStop = true;
            this.linkChangeExportOptions.Text = "Review again";
            this.linkChangeExportOptions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkChangeExportOptions_LinkClicked);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSave.Location = new System.Drawing.Point(3, 333);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(227, 23);
            this.btnSave.TabIndex = 20;
            this.btnSave.Text = "Save found barcodes...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // FPageFoundBarcodes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this._Panel2);
            this.Controls.Add(this._label7);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this._label4);
            this.Controls.Add(this._label2);
            this.Controls.Add(this.dataBarcodes);
            this.Controls.Add(this.panel1);
            this.Name = "FPageFoundBarcodes";
            this.Size = new System.Drawing.Size(630, 437);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataBarcodes)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this._Panel2.ResumeLayout(false);
            this._Panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
