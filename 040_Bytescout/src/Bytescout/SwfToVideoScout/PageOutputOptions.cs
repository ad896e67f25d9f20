using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BytescoutSWFToVideoLib;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Second page: the output folder, the output format and the advanced options dialog. Every
	/// change goes straight to AppHost.Settings.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class PageOutputOptions : UserControl
	{
		private Panel pnlHeader;
		private Label lblWelcome;
		private GroupBox grpSaveTo;
		public TextBox tbOutputFolder;
		private Button btnOutputFolder;
		private GroupBox grpFormat;
		private ComboBox cmbOutputFormat;
		private Button btnVideoOptions;
		private Button btnAudioOptions;
		private Button btnFlashOptions;
		private FolderBrowserDialog folderBrowser;

		public PageOutputOptions()
		{
			InitializeComponent();
			UpdateControls();
		}

		/// <summary>
		/// Fills the controls from the settings with the handlers detached, so filling does not
		/// write back. With no output folder yet, a folder under the user's documents is set.
		/// </summary>
		public void UpdateControls()
		{
			tbOutputFolder.TextChanged -= tbOutputFolder_TextChanged;
			cmbOutputFormat.SelectedIndexChanged -= cmbOutputFormat_SelectedIndexChanged;

			if (string.IsNullOrEmpty(AppHost.Settings.OutputDirectory))
				AppHost.Settings.OutputDirectory = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SWF To Video Scout Output");
			tbOutputFolder.Text = AppHost.Settings.OutputDirectory;
			// The combo index is the OutputFormat value, as in the advanced options dialog.
			cmbOutputFormat.SelectedIndex = (int) AppHost.Settings.OutputFormat;

			tbOutputFolder.TextChanged += tbOutputFolder_TextChanged;
			cmbOutputFormat.SelectedIndexChanged += cmbOutputFormat_SelectedIndexChanged;
		}

		private void tbOutputFolder_TextChanged(object sender, EventArgs e)
		{
			AppHost.Settings.OutputDirectory = tbOutputFolder.Text;
		}

		private void cmbOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			AppHost.Settings.OutputFormat = (OutputFormat) cmbOutputFormat.SelectedIndex;
		}

		private void btnOutputFolder_Click(object sender, EventArgs e)
		{
			folderBrowser.SelectedPath = tbOutputFolder.Text;
			if (folderBrowser.ShowDialog() == DialogResult.OK)
				tbOutputFolder.Text = folderBrowser.SelectedPath;
		}

		/// <summary>
		/// Each options button opens the dialog on its own tab (the index is in the button's Tag).
		/// The dialog may change the format, so the page is filled again afterwards.
		/// </summary>
		private void btnOptions_Click(object sender, EventArgs e)
		{
			using (AdvancedOutputOptionsForm dlg = new AdvancedOutputOptionsForm((int) ((Button) sender).Tag))
			{
				dlg.ShowDialog(this);
			}
			UpdateControls();
		}

		private void InitializeComponent()
		{
			this.pnlHeader = new Panel();
			this.lblWelcome = new Label();
			this.grpSaveTo = new GroupBox();
			this.tbOutputFolder = new TextBox();
			this.btnOutputFolder = new Button();
			this.grpFormat = new GroupBox();
			this.cmbOutputFormat = new ComboBox();
			this.btnVideoOptions = new Button();
			this.btnAudioOptions = new Button();
			this.btnFlashOptions = new Button();
			this.folderBrowser = new FolderBrowserDialog();
			this.pnlHeader.SuspendLayout();
			this.grpSaveTo.SuspendLayout();
			this.grpFormat.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = Color.White;
			this.pnlHeader.Controls.Add(this.lblWelcome);
			this.pnlHeader.Dock = DockStyle.Top;
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new Size(632, 29);
			// 
			// lblWelcome
			// 
			this.lblWelcome.Dock = DockStyle.Fill;
			this.lblWelcome.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Padding = new Padding(10, 0, 0, 0);
			this.lblWelcome.Text = "Output options";
			this.lblWelcome.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// grpSaveTo
			// 
			this.grpSaveTo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.grpSaveTo.Controls.Add(this.tbOutputFolder);
			this.grpSaveTo.Controls.Add(this.btnOutputFolder);
			this.grpSaveTo.Location = new Point(6, 38);
			this.grpSaveTo.Name = "grpSaveTo";
			this.grpSaveTo.Size = new Size(620, 52);
			this.grpSaveTo.TabIndex = 0;
			this.grpSaveTo.TabStop = false;
			this.grpSaveTo.Text = "Output folder";
			// 
			// tbOutputFolder
			// 
			this.tbOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbOutputFolder.Location = new Point(6, 20);
			this.tbOutputFolder.Name = "tbOutputFolder";
			this.tbOutputFolder.Size = new Size(578, 20);
			this.tbOutputFolder.TabIndex = 0;
			// 
			// btnOutputFolder
			// 
			this.btnOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOutputFolder.Location = new Point(590, 18);
			this.btnOutputFolder.Name = "btnOutputFolder";
			this.btnOutputFolder.Size = new Size(24, 23);
			this.btnOutputFolder.TabIndex = 1;
			this.btnOutputFolder.Text = "...";
			this.btnOutputFolder.UseVisualStyleBackColor = true;
			this.btnOutputFolder.Click += new EventHandler(this.btnOutputFolder_Click);
			// 
			// grpFormat
			// 
			this.grpFormat.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.grpFormat.Controls.Add(this.cmbOutputFormat);
			this.grpFormat.Controls.Add(this.btnVideoOptions);
			this.grpFormat.Controls.Add(this.btnAudioOptions);
			this.grpFormat.Controls.Add(this.btnFlashOptions);
			this.grpFormat.Location = new Point(6, 96);
			this.grpFormat.Name = "grpFormat";
			this.grpFormat.Size = new Size(620, 82);
			this.grpFormat.TabIndex = 1;
			this.grpFormat.TabStop = false;
			this.grpFormat.Text = "Output format";
			// 
			// cmbOutputFormat
			// 
			this.cmbOutputFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbOutputFormat.Items.AddRange(new object[] {
				"WMV video (recommended)",
				"AVI video",
				"32-bit RGBA AVI (with alpha channel)",
				"Set of PNG images",
				"Set of PNG images (with alpha channel)",
				"Set of BMP images"});
			this.cmbOutputFormat.Location = new Point(6, 20);
			this.cmbOutputFormat.Name = "cmbOutputFormat";
			this.cmbOutputFormat.Size = new Size(300, 21);
			this.cmbOutputFormat.TabIndex = 0;
			// 
			// btnVideoOptions
			// 
			this.btnVideoOptions.Location = new Point(6, 49);
			this.btnVideoOptions.Name = "btnVideoOptions";
			this.btnVideoOptions.Size = new Size(120, 23);
			this.btnVideoOptions.TabIndex = 1;
			this.btnVideoOptions.Tag = 0;
			this.btnVideoOptions.Text = "&Video options...";
			this.btnVideoOptions.UseVisualStyleBackColor = true;
			this.btnVideoOptions.Click += new EventHandler(this.btnOptions_Click);
			// 
			// btnAudioOptions
			// 
			this.btnAudioOptions.Location = new Point(132, 49);
			this.btnAudioOptions.Name = "btnAudioOptions";
			this.btnAudioOptions.Size = new Size(120, 23);
			this.btnAudioOptions.TabIndex = 2;
			this.btnAudioOptions.Tag = 1;
			this.btnAudioOptions.Text = "A&udio options...";
			this.btnAudioOptions.UseVisualStyleBackColor = true;
			this.btnAudioOptions.Click += new EventHandler(this.btnOptions_Click);
			// 
			// btnFlashOptions
			// 
			this.btnFlashOptions.Location = new Point(258, 49);
			this.btnFlashOptions.Name = "btnFlashOptions";
			this.btnFlashOptions.Size = new Size(120, 23);
			this.btnFlashOptions.TabIndex = 3;
			this.btnFlashOptions.Tag = 2;
			this.btnFlashOptions.Text = "F&lash options...";
			this.btnFlashOptions.UseVisualStyleBackColor = true;
			this.btnFlashOptions.Click += new EventHandler(this.btnOptions_Click);
			// 
			// folderBrowser
			// 
			this.folderBrowser.Description = "Select folder for the output files";
			// 
			// PageOutputOptions
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.grpFormat);
			this.Controls.Add(this.grpSaveTo);
			this.Controls.Add(this.pnlHeader);
			this.Name = "PageOutputOptions";
			this.Size = new Size(632, 431);
			this.pnlHeader.ResumeLayout(false);
			this.grpSaveTo.ResumeLayout(false);
			this.grpSaveTo.PerformLayout();
			this.grpFormat.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
