using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using Bytescout.BarCode;

internal sealed class AboutDialog : Form {
	private IContainer components;
	private TableLayoutPanel tableLayoutPanel;
	private Label labelProductName;
	private Label labelVersion;
	private Label labelCopyright;
	private Label labelCompanyName;
	private Button okButton;
	private PictureBox logoPictureBox;
	private Label labelLicense;

	#region Constructor

	public AboutDialog() {
		InitializeComponent();
	}

	#endregion

	#region Operations

    /// <summary>
    /// All texts are set before base.OnLoad, so handlers of the Load event already see the final
    /// values.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        Text = String.Format("About {0}", AssemblyTitle);
        labelProductName.Text = Product;
        labelCopyright.Text = Copyright;
        labelCompanyName.Text = Company;

        labelVersion.Text = String.Format("Version: {0}", Version);

        // When MainForm2.IsTrial() is true, the configured license name is shown; otherwise a
        // fixed registered text is shown.
        if (MainForm2.IsTrial())
        {
            labelLicense.Text = string.Format("License: {0}", MainForm2.Config.LicenseName);
        }
        else
        {
            labelLicense.Text = "License: Registered";
        }

        base.OnLoad(e);
    }

	#region Assembly Attribute Accessors

	/// <summary>
	/// Falls back to the file name without extension from CodeBase when there is no title attribute
	/// or its title is empty. For example, a CodeBase ending in "app.exe" gives "app".
	/// </summary>
	public string AssemblyTitle {
		get {				
		    // Get all Title attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			// If there is at least one Title attribute
			if (attributes.Length > 0){
				// Select the first one
				AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute) attributes[0];
				// If it is not an empty string, return it
				if (titleAttribute.Title != "")
					return titleAttribute.Title;
			}
			// If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
			return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
		}
	}

	public string Version {			
		get {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}

	/// <summary>
	/// Only the first attribute is used, and an empty string comes back when the attribute is
	/// absent.
	/// </summary>
	public string Product {
		get {
			// Get all Product attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
			// If there aren't any Product attributes, return an empty string				
			if (attributes.Length == 0)
				return "";
			// If there is a Product attribute, return its value
			return ((AssemblyProductAttribute) attributes[0]).Product;
		}
	}

	public string Copyright {
		get {
			// Get all Copyright attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			// If there aren't any Copyright attributes, return an empty string				
			if (attributes.Length == 0)
				return "";
			// If there is a Copyright attribute, return its value
			return ((AssemblyCopyrightAttribute) attributes[0]).Copyright;
		}
	}

	public string Company {
		get {
			// Get all Company attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			// If there aren't any Company attributes, return an empty string				
			if (attributes.Length == 0)
				return "";
			// If there is a Company attribute, return its value
			return ((AssemblyCompanyAttribute) attributes[0]).Company;
		}
	}
	#endregion

	/// <summary>
	/// Also disposes the designer container when it was created.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion

	#region Designer

	/// <summary>
	/// Row 0 sizes itself to the logo, rows 1 to 5 are fixed at 27 pixels for the labels, and row 6
	/// takes the rest. The OK button sits outside the table, anchored bottom-right. Its Cancel
	/// DialogResult closes the dialog, and as AcceptButton it also responds to Enter.
	/// </summary>
	private void InitializeComponent() {
		tableLayoutPanel = new TableLayoutPanel();
		logoPictureBox = new PictureBox();
		labelProductName = new Label();
		labelLicense = new Label();
		labelVersion = new Label();
		labelCopyright = new Label();
		labelCompanyName = new Label();
		okButton = new Button();
		tableLayoutPanel.SuspendLayout();
		((ISupportInitialize)logoPictureBox).BeginInit();
		SuspendLayout();
		// 
		// tableLayoutPanel
		// 
		tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		tableLayoutPanel.ColumnCount = 1;
		tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		tableLayoutPanel.Controls.Add(logoPictureBox, 0, 0);
		tableLayoutPanel.Controls.Add(labelProductName, 0, 1);
		tableLayoutPanel.Controls.Add(labelLicense, 0, 2);
		tableLayoutPanel.Controls.Add(labelVersion, 0, 3);
		tableLayoutPanel.Controls.Add(labelCopyright, 0, 4);
		tableLayoutPanel.Controls.Add(labelCompanyName, 0, 5);
		tableLayoutPanel.Location = new Point(12, 12);
		tableLayoutPanel.Name = StringDecoder.Decode("", 57449);
		tableLayoutPanel.RowCount = 7;
		tableLayoutPanel.RowStyles.Add(new RowStyle());
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
		tableLayoutPanel.RowStyles.Add(new RowStyle());
		tableLayoutPanel.Size = new Size(506, 295);
		tableLayoutPanel.TabIndex = 0;
		// 
		// logoPictureBox
		// 
		logoPictureBox.Image = Bytescout.BarCode.Properties.Resources.Image18;
		logoPictureBox.Location = new Point(3, 3);
		logoPictureBox.Margin = new Padding(3, 3, 3, 10);
		logoPictureBox.Name = StringDecoder.Decode("", 59921);
		logoPictureBox.Size = new Size(500, 96);
		logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
		logoPictureBox.TabIndex = 23;
		logoPictureBox.TabStop = false;
		// 
		// labelProductName
		// 
		labelProductName.Dock = DockStyle.Fill;
		labelProductName.Location = new Point(6, 109);
		labelProductName.Margin = new Padding(6, 0, 3, 0);
		labelProductName.Name = StringDecoder.Decode("", 62039);
		labelProductName.Size = new Size(497, 27);
		labelProductName.TabIndex = 19;
		labelProductName.Text = StringDecoder.Decode("", 61575);
		labelProductName.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelLicense
		// 
		labelLicense.Dock = DockStyle.Fill;
		labelLicense.Font = new Font(StringDecoder.Decode("", 59936), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
		labelLicense.Location = new Point(6, 136);
		labelLicense.Margin = new Padding(6, 0, 3, 0);
		labelLicense.Name = StringDecoder.Decode("", 57541);
		labelLicense.Size = new Size(497, 27);
		labelLicense.TabIndex = 24;
		labelLicense.Text = StringDecoder.Decode("", 60209);
		labelLicense.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelVersion
		// 
		labelVersion.Dock = DockStyle.Fill;
		labelVersion.Location = new Point(6, 163);
		labelVersion.Margin = new Padding(6, 0, 3, 0);
		labelVersion.Name = StringDecoder.Decode("", 58107);
		labelVersion.Size = new Size(497, 27);
		labelVersion.TabIndex = 0;
		labelVersion.Text = StringDecoder.Decode("", 60619);
		labelVersion.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelCopyright
		// 
		labelCopyright.Dock = DockStyle.Fill;
		labelCopyright.Location = new Point(6, 190);
		labelCopyright.Margin = new Padding(6, 0, 3, 0);
		labelCopyright.Name = StringDecoder.Decode("", 59608);
		labelCopyright.Size = new Size(497, 27);
		labelCopyright.TabIndex = 21;
		labelCopyright.Text = StringDecoder.Decode("", 58561);
		labelCopyright.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelCompanyName
		// 
		labelCompanyName.Dock = DockStyle.Fill;
		labelCompanyName.Location = new Point(6, 217);
		labelCompanyName.Margin = new Padding(6, 0, 3, 0);
		labelCompanyName.Name = StringDecoder.Decode("", 61109);
		labelCompanyName.Size = new Size(497, 27);
		labelCompanyName.TabIndex = 22;
		labelCompanyName.Text = StringDecoder.Decode("", 58887);
		labelCompanyName.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// okButton
		// 
		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.DialogResult = DialogResult.Cancel;
		okButton.Location = new Point(418, 321);
		okButton.Name = StringDecoder.Decode("", 61225);
		okButton.Size = new Size(100, 30);
		okButton.TabIndex = 24;
		okButton.Text = StringDecoder.Decode("", 60015);
		// 
		// AboutDialog
		// 
		AcceptButton = okButton;
		AutoScaleDimensions = new SizeF(144f, 144f);
		AutoScaleMode = AutoScaleMode.Dpi;
		ClientSize = new Size(530, 363);
		Controls.Add(tableLayoutPanel);
		Controls.Add(okButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringDecoder.Decode("", 61349);
		Padding = new Padding(9);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = StringDecoder.Decode("", 58235);
		tableLayoutPanel.ResumeLayout(false);
		tableLayoutPanel.PerformLayout();
		((ISupportInitialize)logoPictureBox).EndInit();
		ResumeLayout(false);
	}

	#endregion
}
