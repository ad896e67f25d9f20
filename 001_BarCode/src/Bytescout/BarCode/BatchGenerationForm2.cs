/*
 * Shows a dialog that turns each line of the text box into a barcode image file. On Browse, the
 * user picks a folder. A file name template is then built from the name box, Messages.S0079 and
 * the chosen format's lowercase name. For each line, that template is filled with a padded counter
 * and the line's value. The owner form supplies the barcode settings and renders each image, and
 * the load handler reads its symbology for the title.
 */
using System;
using System.Windows.Forms;
using Bytescout.BarCode.Properties;
using System.IO;
using System.Diagnostics;

namespace Bytescout.BarCode
{
	public class BatchGenerationForm2 : Form
	{
		private System.ComponentModel.IContainer components;
		private Button btnCancel;
		private Button btnBrowse;
		private ComboBox cbDigits;
		private ComboBox cbOutputFormat;
		private GroupBox gbFileNames;
		private GroupBox gbData;
		private Label lblNote;
		private Label lblHelp;
		private Label lblFileName;
		private Label lblStart;
		private Label lblStep;
		private Label lblDigits;
		private Label lblOutputFormat;
		private Label lblNumbering;
		private NumericUpDown nStart;
		private NumericUpDown nStep;
		private ProgressBar pData;
		private TextBox tbFileName;
		private RichTextBox taText;

		public BatchGenerationForm2()
		{
			InitializeComponent();

			// Selecting the first format means the extension part of the template is not empty by
			// default.
			cbOutputFormat.SelectedIndex = 0;
		}

        private void btnBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = MainForm2.Config.LastSaveFolder;
			dlg.Description = Messages.S0078;
			// Cancelling the folder dialog returns with nothing written; a chosen folder is stored
			// in the shared config.
			if (dlg.ShowDialog() == DialogResult.OK)
                MainForm2.Config.LastSaveFolder = dlg.SelectedPath;
			else
				return;

			string format = tbFileName.Text + Messages.S0079 + Convert.ToString(cbOutputFormat.SelectedItem).ToLower();
			uint start = (uint)nStart.Value;
			uint step = (uint)nStep.Value;
			uint digits = Convert.ToUInt32(cbDigits.Text);
			// The template must contain at least one of the two tokens, or every line would map to
			// the same file name.
			if (!format.Contains(Messages.S0080) && !format.Contains(Messages.S0081))
			{
				MessageBox.Show(Messages.S0082);
				return;
			}
            uint num = start;
			this.Cursor = Cursors.WaitCursor;
			pData.Visible = true;
			btnBrowse.Text = Messages.S0083;
			try
			{
				string[] lines = taText.Lines;
				int count = 0;
				pData.Minimum = 0; pData.Maximum = lines.Length;
				pData.Step = 1;
				pData.Value = 0;
				// One Barcode instance is reused and only its Value changes per line, so all other
				// settings come from the owner.
				Barcode b = ((MainForm2)Owner).GetBarcode();
				
				for (int i = 0; i < lines.Length; i++)
				{
					string s = MainForm2.ReplaceMacrosToCodes(lines[i]);

					if (!string.IsNullOrEmpty(s))
					{
						// Joins Messages.S0084, the digit count and Messages.S0085 into a format
						// string and applies it to num.
						string num_s = string.Format(Messages.S0084 + digits + Messages.S0085, num);
						string file = format.Replace(Messages.S0080, num_s);
						file = Path.Combine(dlg.SelectedPath, file.Replace(Messages.S0081, s));

						pData.PerformStep();
						b.Value = s;
						// save barcode as image
						((MainForm2)Owner).GetImage(b).Save(file, BarCodeFormatter.GetImageFormatFromPath(file));
					}

					// num and count advance for every line, blank ones included: with start 1,
					// step 1 and lines A, blank, B, the files get numbers 1 and 3.
					num += step; count++;
					Application.DoEvents(); // refresh progress bar
				}
				MessageBox.Show(string.Format(Messages.S0086,
					count, b.Symbology.ToString(), dlg.SelectedPath) , Messages.S0087);
				Process.Start(dlg.SelectedPath);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				// Runs whether saving succeeded or threw, so the dialog always returns to its idle
				// state.
				this.Cursor = Cursors.Default;
				pData.Visible = false;
				btnBrowse.Text = Messages.S0074;
			}
		}

		private void linkLabel1_LinkClicked(object sender, EventArgs e)
		{

		}

        private void BatchGenerationForm2_Load(object sender, EventArgs e)
        {
            // Casts Owner, so the form must be shown with a MainForm2 owner before it loads.
            Barcode b = ((MainForm2)Owner).GetBarcode();
            this.Text = string.Format(Messages.S0090, b.Symbology.ToString());
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchGenerationForm2));
			this.pData = new System.Windows.Forms.ProgressBar();
			this.gbData = new System.Windows.Forms.GroupBox();
			this.taText = new System.Windows.Forms.RichTextBox();
			this.gbFileNames = new System.Windows.Forms.GroupBox();
			this.nStart = new System.Windows.Forms.NumericUpDown();
			this.lblStart = new System.Windows.Forms.Label();
			this.lblNumbering = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.cbDigits = new System.Windows.Forms.ComboBox();
			this.tbFileName = new System.Windows.Forms.TextBox();
			this.lblStep = new System.Windows.Forms.Label();
			this.nStep = new System.Windows.Forms.NumericUpDown();
			this.lblDigits = new System.Windows.Forms.Label();
			this.lblOutputFormat = new System.Windows.Forms.Label();
			this.cbOutputFormat = new System.Windows.Forms.ComboBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblHelp = new System.Windows.Forms.Label();
			this.gbData.SuspendLayout();
			this.gbFileNames.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nStep)).BeginInit();
			this.SuspendLayout();
			// 
			// pData
			// 
			this.pData.Location = new System.Drawing.Point(15, 575);
			this.pData.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.pData.Name = StringDecoder.Decode("", 62885);
			this.pData.Size = new System.Drawing.Size(201, 15);
			this.pData.TabIndex = 4;
			this.pData.Visible = false;
			// 
			// gbData
			// 
			this.gbData.Controls.Add(this.taText);
			this.gbData.Font = new System.Drawing.Font(StringDecoder.Decode("", 61496), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbData.Location = new System.Drawing.Point(18, 18);
			this.gbData.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbData.Name = StringDecoder.Decode("", 60174);
			this.gbData.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbData.Size = new System.Drawing.Size(526, 265);
			this.gbData.TabIndex = 0;
			this.gbData.TabStop = false;
			this.gbData.Text = StringDecoder.Decode("", 58616);
			// 
			// taText
			// 
			this.taText.AllowDrop = true;
			this.taText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.taText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.taText.Location = new System.Drawing.Point(9, 26);
			this.taText.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.taText.Name = StringDecoder.Decode("", 57700);
			this.taText.Size = new System.Drawing.Size(506, 227);
			this.taText.TabIndex = 18;
			this.taText.Text = "";
			this.taText.WordWrap = false;
			// 
			// gbFileNames
			// 
			this.gbFileNames.Controls.Add(this.nStart);
			this.gbFileNames.Controls.Add(this.lblStart);
			this.gbFileNames.Controls.Add(this.lblNumbering);
			this.gbFileNames.Controls.Add(this.lblFileName);
			this.gbFileNames.Controls.Add(this.cbDigits);
			this.gbFileNames.Controls.Add(this.tbFileName);
			this.gbFileNames.Controls.Add(this.lblStep);
			this.gbFileNames.Controls.Add(this.nStep);
			this.gbFileNames.Controls.Add(this.lblDigits);
			this.gbFileNames.Font = new System.Drawing.Font(StringDecoder.Decode("", 61496), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbFileNames.Location = new System.Drawing.Point(18, 294);
			this.gbFileNames.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbFileNames.Name = StringDecoder.Decode("", 60505);
			this.gbFileNames.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbFileNames.Size = new System.Drawing.Size(526, 202);
			this.gbFileNames.TabIndex = 1;
			this.gbFileNames.TabStop = false;
			this.gbFileNames.Text = StringDecoder.Decode("", 63387);
			// 
			// nStart
			// 
			this.nStart.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.nStart.Location = new System.Drawing.Point(159, 72);
			this.nStart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.nStart.Maximum = new decimal(new int[] {
			1410065408,
			2,
			0,
			0});
			this.nStart.Name = StringDecoder.Decode("", 57979);
			this.nStart.Size = new System.Drawing.Size(94, 26);
			this.nStart.TabIndex = 1;
			this.nStart.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// lblStart
			// 
			this.lblStart.AutoSize = true;
			this.lblStart.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblStart.Location = new System.Drawing.Point(88, 78);
			this.lblStart.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStart.Name = StringDecoder.Decode("", 59919);
			this.lblStart.Size = new System.Drawing.Size(64, 20);
			this.lblStart.TabIndex = 5;
			this.lblStart.Text = StringDecoder.Decode("", 60880);
			// 
			// lblNumbering
			// 
			this.lblNumbering.AutoSize = true;
			this.lblNumbering.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblNumbering.Location = new System.Drawing.Point(9, 77);
			this.lblNumbering.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblNumbering.Name = StringDecoder.Decode("", 62497);
			this.lblNumbering.Size = new System.Drawing.Size(73, 20);
			this.lblNumbering.TabIndex = 19;
			this.lblNumbering.Text = StringDecoder.Decode("", 58891);
			// 
			// lblFileName
			// 
			this.lblFileName.AutoSize = true;
			this.lblFileName.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblFileName.Location = new System.Drawing.Point(9, 35);
			this.lblFileName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFileName.Name = StringDecoder.Decode("", 58835);
			this.lblFileName.Size = new System.Drawing.Size(78, 20);
			this.lblFileName.TabIndex = 19;
			this.lblFileName.Text = StringDecoder.Decode("", 58927);
			// 
			// cbDigits
			// 
			this.cbDigits.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.cbDigits.FormattingEnabled = true;
			this.cbDigits.Items.AddRange(new object[] {
			StringDecoder.Decode("", 61689),
			StringDecoder.Decode("", 57538),
			StringDecoder.Decode("", 62992),
			StringDecoder.Decode("", 61218),
			StringDecoder.Decode("", 63559),
			StringDecoder.Decode("", 58182),
			StringDecoder.Decode("", 57601),
			StringDecoder.Decode("", 58979),
			StringDecoder.Decode("", 63733),
			StringDecoder.Decode("", 58374)});
			this.cbDigits.Location = new System.Drawing.Point(159, 152);
			this.cbDigits.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbDigits.Name = StringDecoder.Decode("", 60533);
			this.cbDigits.Size = new System.Drawing.Size(92, 28);
			this.cbDigits.TabIndex = 3;
			this.cbDigits.Text = StringDecoder.Decode("", 62992);
			// 
			// tbFileName
			// 
			this.tbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFileName.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.tbFileName.Location = new System.Drawing.Point(159, 31);
			this.tbFileName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tbFileName.Name = StringDecoder.Decode("", 58095);
			this.tbFileName.Size = new System.Drawing.Size(356, 26);
			this.tbFileName.TabIndex = 0;
			this.tbFileName.Text = StringDecoder.Decode("", 57805);
			// 
			// lblStep
			// 
			this.lblStep.AutoSize = true;
			this.lblStep.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblStep.Location = new System.Drawing.Point(88, 118);
			this.lblStep.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStep.Name = StringDecoder.Decode("", 62100);
			this.lblStep.Size = new System.Drawing.Size(65, 20);
			this.lblStep.TabIndex = 8;
			this.lblStep.Text = StringDecoder.Decode("", 61156);
			// 
			// nStep
			// 
			this.nStep.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.nStep.Location = new System.Drawing.Point(159, 112);
			this.nStep.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.nStep.Maximum = new decimal(new int[] {
			1410065408,
			2,
			0,
			0});
			this.nStep.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nStep.Name = StringDecoder.Decode("", 61700);
			this.nStep.Size = new System.Drawing.Size(94, 26);
			this.nStep.TabIndex = 2;
			this.nStep.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// lblDigits
			// 
			this.lblDigits.AutoSize = true;
			this.lblDigits.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblDigits.Location = new System.Drawing.Point(88, 157);
			this.lblDigits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDigits.Name = StringDecoder.Decode("", 59270);
			this.lblDigits.Size = new System.Drawing.Size(53, 20);
			this.lblDigits.TabIndex = 9;
			this.lblDigits.Text = StringDecoder.Decode("", 63638);
			// 
			// lblOutputFormat
			// 
			this.lblOutputFormat.AutoSize = true;
			this.lblOutputFormat.Font = new System.Drawing.Font(StringDecoder.Decode("", 61496), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblOutputFormat.Location = new System.Drawing.Point(14, 518);
			this.lblOutputFormat.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOutputFormat.Name = StringDecoder.Decode("", 62457);
			this.lblOutputFormat.Size = new System.Drawing.Size(128, 21);
			this.lblOutputFormat.TabIndex = 2;
			this.lblOutputFormat.Text = StringDecoder.Decode("", 60140);
			// 
			// cbOutputFormat
			// 
			this.cbOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOutputFormat.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.cbOutputFormat.FormattingEnabled = true;
			this.cbOutputFormat.Items.AddRange(new object[] {
			StringDecoder.Decode("", 62886),
			StringDecoder.Decode("", 62929),
			StringDecoder.Decode("", 59975),
			StringDecoder.Decode("", 61365),
			StringDecoder.Decode("", 58250)});
			this.cbOutputFormat.Location = new System.Drawing.Point(177, 514);
			this.cbOutputFormat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbOutputFormat.Name = StringDecoder.Decode("", 62868);
			this.cbOutputFormat.Size = new System.Drawing.Size(98, 28);
			this.cbOutputFormat.TabIndex = 3;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Font = new System.Drawing.Font(StringDecoder.Decode("", 61496), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btnBrowse.Image = Resources.Image13;
			this.btnBrowse.Location = new System.Drawing.Point(408, 528);
			this.btnBrowse.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnBrowse.Name = StringDecoder.Decode("", 63693);
			this.btnBrowse.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.btnBrowse.Size = new System.Drawing.Size(321, 63);
			this.btnBrowse.TabIndex = 5;
			this.btnBrowse.Text = StringDecoder.Decode("", 61071);
			this.btnBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnBrowse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font(StringDecoder.Decode("", 61496), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btnCancel.Location = new System.Drawing.Point(738, 528);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnCancel.Name = StringDecoder.Decode("", 63411);
			this.btnCancel.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.btnCancel.Size = new System.Drawing.Size(189, 63);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = StringDecoder.Decode("", 60705);
			this.btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblNote.Location = new System.Drawing.Point(554, 329);
			this.lblNote.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblNote.Name = StringDecoder.Decode("", 59615);
			this.lblNote.Size = new System.Drawing.Size(323, 40);
			this.lblNote.TabIndex = 24;
			this.lblNote.Text = StringDecoder.Decode("", 59619);
			// 
			// lblHelp
			// 
			this.lblHelp.AutoSize = true;
			this.lblHelp.Font = new System.Drawing.Font(StringDecoder.Decode("", 57357), 8.25F);
			this.lblHelp.Location = new System.Drawing.Point(554, 29);
			this.lblHelp.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblHelp.Name = StringDecoder.Decode("", 61958);
			this.lblHelp.Size = new System.Drawing.Size(387, 160);
			this.lblHelp.TabIndex = 25;
			this.lblHelp.Text = resources.GetString(StringDecoder.Decode("", 60711));
			this.lblHelp.Click += new System.EventHandler(this.linkLabel1_LinkClicked);
			// 
			// BatchGenerationForm2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(939, 603);
			this.Controls.Add(this.lblHelp);
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.pData);
			this.Controls.Add(this.gbData);
			this.Controls.Add(this.gbFileNames);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblOutputFormat);
			this.Controls.Add(this.cbOutputFormat);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringDecoder.Decode("", 63148);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = StringDecoder.Decode("", 57970);
			this.Load += new System.EventHandler(this.BatchGenerationForm2_Load);
			this.gbData.ResumeLayout(false);
			this.gbFileNames.ResumeLayout(false);
			this.gbFileNames.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nStep)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
