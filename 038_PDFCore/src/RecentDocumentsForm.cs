/*
 * Shows the viewer's attachments list in a read-only DataGridView that runs in virtual mode, so no
 * cell values are stored in the grid. The constructor sets the row count once, and the grid then
 * asks for each visible cell through CellValueNeeded, which reads the RecentDocument at that row
 * index. Clicking the link column or the extra button shows a message box. OK is both the accept
 * and the cancel button, so Enter and Esc both close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Bytescout.PDFViewer;

internal class RecentDocumentsForm : System.Windows.Forms.Form
{
  private readonly PDFViewerControl viewer;
  private IContainer components;
  private System.Windows.Forms.Panel panel1;
  private System.Windows.Forms.Button btnOK;
  private System.Windows.Forms.DataGridView grid;
  private System.Windows.Forms.Button btnThreadPool;
  private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumn1;
  private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumn2;
  private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumn3;
  private System.Windows.Forms.DataGridViewLinkColumn linkColumn;

  public RecentDocumentsForm(PDFViewerControl pdfv)
  {
    this.viewer = pdfv;
    this.InitializeComponent();
    // RowCount is set only here, after InitializeComponent has created the grid, so later changes
    // to the list are not reflected while the form is open.
    this.grid.RowCount = this.viewer.attachments.Count;
  }

  private void Grid_CellValueNeeded(System.Object sender, System.Windows.Forms.DataGridViewCellValueEventArgs e)
  {
    // Columns are matched by their Index property rather than by display order, so columns the
    // user drags into a new order still get the right values.
    if (e.ColumnIndex == this.DataGridViewTextBoxColumn1.Index)
    {
      // If Title is null or empty, the file path is shown instead; for example, Title "" with
      // FilePath "a.pdf" shows "a.pdf".
      e.Value = !string.IsNullOrEmpty(this.viewer.attachments[e.RowIndex].Title) ? this.viewer.attachments[e.RowIndex].Title : this.viewer.attachments[e.RowIndex].FilePath;
    }
    else if (e.ColumnIndex == this.DataGridViewTextBoxColumn3.Index)
    {
      e.Value = this.viewer.attachments[e.RowIndex].OpenedOn;
    }
    else if (e.ColumnIndex == this.DataGridViewTextBoxColumn2.Index)
    {
      e.Value = this.viewer.attachments[e.RowIndex].PageNumber;
    }
    else if (e.ColumnIndex == this.linkColumn.Index)
    {
      // Every row gets the same fixed link text.
      e.Value = Messages.GetString("·Ó·Ì·ß·Þ·É·Í·É·ß·É·Å·Þ·É·Ï·É", 60054);
    }
  }

  private void Grid_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
  {
    if (e.ColumnIndex == this.linkColumn.Index)
    {
      System.Windows.Forms.MessageBox.Show(Messages.GetString("·Ï·Å·É·Ë·Å·É·Å·Ô·É·Ò·Þ·Å·Ó·Ì·Ò·Å·Í·É·Ñ·É·Ä·Ê·Õ·Ö·Ë·Å·Ì·É·Ì·Å·Ï·Ñ·Í·É·Ò·É·Ì·Å·Õ·Ê·Ú·Ë·Å·Ì·Ñ·Ï·É·Ò·Ç·Ë·Ò·É", 59762));
    }
  }

  private void BtnThreadPool_Click(object sender, System.EventArgs e)
  {
    System.Windows.Forms.MessageBox.Show(Messages.GetString("·Ô·Å·É·É·É·Ä·Ê·Õ·Ö·Ë·Å·Ì·É·Ì·Å·Ï·Ñ·Í·É·Ò·É·Ì·Å·Õ·Ê·Ú·Ë·Å·Ì·Ñ·Ï·É·Ò·Ç·Ë·Ò·É", 59296));
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    panel1 = new System.Windows.Forms.Panel();
    btnThreadPool = new System.Windows.Forms.Button();
    btnOK = new System.Windows.Forms.Button();
    grid = new System.Windows.Forms.DataGridView();
    DataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
    DataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
    DataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
    linkColumn = new System.Windows.Forms.DataGridViewLinkColumn();
    panel1.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
    this.SuspendLayout();
    // 
    // panel1
    // 
    this.panel1.BackColor = System.Drawing.Color.White;
    this.panel1.Controls.Add(this.btnThreadPool);
    this.panel1.Controls.Add(this.btnOK);
    this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
    this.panel1.Location = new System.Drawing.Point(0, 371);
    this.panel1.Name = Messages.GetString("·Á·Å·É·Ì·Ã·É·í·Ê·Õ·Å·", 60782);
    this.panel1.Size = new System.Drawing.Size(596, 49);
    this.panel1.TabIndex = 1;
    // 
    // btnThreadPool
    // 
    this.btnThreadPool.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.btnThreadPool.Location = new System.Drawing.Point(12, 12);
    this.btnThreadPool.Name = Messages.GetString("·Ô·Ê·Õ·Ä·Å·Ë·Å·É·Ì·Å·Õ·Ê·Ö·Ï·Ñ·Í·É·Ò·É·Ì·Å·", 63548);
    this.btnThreadPool.Size = new System.Drawing.Size(111, 25);
    this.btnThreadPool.TabIndex = 0;
    this.btnThreadPool.Text = Messages.GetString("·×·Å·Ã·É·í·Å·Ì·É·Å·Ñ·Ä·Õ·É·Ó·É·Ï·Ä·Ñ·Ô·É·", 59787);
    this.btnThreadPool.UseVisualStyleBackColor = true;
    this.btnThreadPool.Click += new System.EventHandler(this.BtnThreadPool_Click);
    // 
    // btnOK
    // 
    this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
    this.btnOK.Location = new System.Drawing.Point(500, 12);
    this.btnOK.Name = Messages.GetString("·Ä·Ñ·Å·Ì·É·Ä·", 60972);
    this.btnOK.Size = new System.Drawing.Size(84, 25);
    this.btnOK.TabIndex = 1;
    this.btnOK.Text = Messages.GetString("·Ô·Ñ·Å·Ì·Å·Ê·", 60223);
    this.btnOK.UseVisualStyleBackColor = true;
    // 
    // grid
    // 
    this.grid.AllowUserToAddRows = false;
    this.grid.AllowUserToDeleteRows = false;
    this.grid.AllowUserToOrderColumns = true;
    this.grid.AllowUserToResizeRows = false;
    this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
    this.grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
    this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
    this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataGridViewTextBoxColumn1,
            this.DataGridViewTextBoxColumn2,
            this.DataGridViewTextBoxColumn3,
            this.linkColumn});
    this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
    this.grid.Location = new System.Drawing.Point(0, 0);
    this.grid.Name = Messages.GetString("·Ó·Ì·Ò·Ê·Ë·Ì·Ò·Å·Ö·", 61094);
    this.grid.ReadOnly = true;
    this.grid.RowHeadersVisible = false;
    this.grid.Size = new System.Drawing.Size(596, 371);
    this.grid.TabIndex = 0;
    this.grid.VirtualMode = true;
    this.grid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellContentClick);
    this.grid.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.Grid_CellValueNeeded);
    // 
    // DataGridViewTextBoxColumn1
    // 
    this.DataGridViewTextBoxColumn1.FillWeight = 50F;
    this.DataGridViewTextBoxColumn1.HeaderText = Messages.GetString("·Î·Å·É·Ý·Ñ·É·É·Ä·", 62493);
    this.DataGridViewTextBoxColumn1.Name = Messages.GetString("·Ó·Ì·Ò·É·Ñ·Í·É·Ô·É·ß·", 63271);
    this.DataGridViewTextBoxColumn1.ReadOnly = true;
    // 
    // DataGridViewTextBoxColumn2
    // 
    this.DataGridViewTextBoxColumn2.FillWeight = 15F;
    this.DataGridViewTextBoxColumn2.HeaderText = Messages.GetString("·Ø·Ñ·Å·ß·Å·", 59224);
    this.DataGridViewTextBoxColumn2.Name = Messages.GetString("·Í·É·Ï·Ê·Ñ·Ï·Ê·þ·", 61540);
    this.DataGridViewTextBoxColumn2.ReadOnly = true;
    // 
    // DataGridViewTextBoxColumn3
    // 
    this.DataGridViewTextBoxColumn3.FillWeight = 20F;
    this.DataGridViewTextBoxColumn3.HeaderText = Messages.GetString("·Ä·É·Å·Ï·É·", 58952);
    this.DataGridViewTextBoxColumn3.Name = Messages.GetString("·Ä·Ñ·Å·Ì·Ñ·Å·", 63331);
    this.DataGridViewTextBoxColumn3.ReadOnly = true;
    // 
    // linkColumn
    // 
    this.linkColumn.FillWeight = 15F;
    this.linkColumn.HeaderText = Messages.GetString("·û·Ë·Ñ·Å·", 62581);
    this.linkColumn.Name = Messages.GetString("·Ç·Ñ·Å·ß·É·Í·É·", 62689);
    this.linkColumn.ReadOnly = true;
    this.linkColumn.Text = Messages.GetString("·Ä·Ñ·Ò·Ä·Ê·Ï·", 62052);
    // 
    // RecentDocumentsForm
    // 
    this.AcceptButton = this.btnOK;
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.CancelButton = this.btnOK;
    this.ClientSize = new System.Drawing.Size(596, 420);
    this.Controls.Add(this.grid);
    this.Controls.Add(this.panel1);
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = Messages.GetString("·³·Å·É·Ì·Ã·É·Î·Ç·Å·Ã·É·Ù·É·Ì·Ñ·ß·Ñ·", 61472);
    this.ShowIcon = false;
    this.ShowInTaskbar = false;
    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    this.Text = Messages.GetString("·´·Ä·É·Û·Å·Î·Ã·Å·Ó·Å·É·Ó·Å·Ì·É·", 61187);
    this.panel1.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
    this.ResumeLayout(false);

  }
}
