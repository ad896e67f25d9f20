/*
 * Modal dialog that edits two strings: the caller sets InputText and DetailText before showing it,
 * OnLoad copies them into the two text boxes, and OnClosing copies the edited text back only when
 * the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

class InputDialog : Form
{
	public string InputText { get; set; }
	public string DetailText { get; set; }

	private IContainer components;
	private Label labelInfo;
	private Label labelTitle;
	private TextBox textBoxTitle;
	private TextBox textBoxNote;
	private Label labelNote;
	private Button buttonCancel;
	private Button buttonOK;

	public InputDialog()
	{
		InitializeComponent();
	}

	protected override void OnLoad(EventArgs e)
	{
		textBoxTitle.Text = InputText;
		textBoxNote.Text = DetailText;

		base.OnLoad(e);
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		// Cancel, including Escape through CancelButton, leaves the caller's values as they were.
		if (DialogResult == DialogResult.OK)
		{
			InputText = textBoxTitle.Text;
			DetailText = textBoxNote.Text;
		}

		base.OnClosing(e);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		labelInfo = new Label();
		labelTitle = new Label();
		textBoxTitle = new TextBox();
		textBoxNote = new TextBox();
		labelNote = new Label();
		buttonCancel = new Button();
		buttonOK = new Button();
		SuspendLayout();
		//
		// labelInfo
		//
		labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		labelInfo.Location = new Point(18, 14);
		labelInfo.Margin = new Padding(4, 0, 4, 0);
		labelInfo.Name = StringDecoder.Decode("", 63739);
		labelInfo.Size = new Size(482, 63);
		labelInfo.TabIndex = 0;
		labelInfo.Text = StringDecoder.Decode("", 61349);
		//
		// labelTitle
		//
		labelTitle.AutoSize = true;
		labelTitle.Location = new Point(18, 86);
		labelTitle.Margin = new Padding(4, 0, 4, 0);
		labelTitle.Name = StringDecoder.Decode("", 57608);
		labelTitle.Size = new Size(110, 20);
		labelTitle.TabIndex = 1;
		labelTitle.Text = StringDecoder.Decode("", 58216);
		//
		// textBoxTitle
		//
		textBoxTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textBoxTitle.Location = new Point(140, 82);
		textBoxTitle.Margin = new Padding(4, 5, 4, 5);
		textBoxTitle.Name = StringDecoder.Decode("", 59188);
		textBoxTitle.Size = new Size(358, 26);
		textBoxTitle.TabIndex = 0;
		//
		// textBoxNote
		//
		textBoxNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textBoxNote.Location = new Point(140, 122);
		textBoxNote.Margin = new Padding(4, 5, 4, 5);
		textBoxNote.Name = StringDecoder.Decode("", 58115);
		textBoxNote.Size = new Size(358, 26);
		textBoxNote.TabIndex = 1;
		//
		// labelNote
		//
		labelNote.AutoSize = true;
		labelNote.Location = new Point(18, 126);
		labelNote.Margin = new Padding(4, 0, 4, 0);
		labelNote.Name = StringDecoder.Decode("", 63622);
		labelNote.Size = new Size(94, 20);
		labelNote.TabIndex = 4;
		labelNote.Text = StringDecoder.Decode("", 59304);
		//
		// buttonCancel
		//
		buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Location = new Point(387, 195);
		buttonCancel.Margin = new Padding(4, 5, 4, 5);
		buttonCancel.Name = StringDecoder.Decode("", 59813);
		buttonCancel.Size = new Size(112, 35);
		buttonCancel.TabIndex = 3;
		buttonCancel.Text = StringDecoder.Decode("", 62626);
		buttonCancel.UseVisualStyleBackColor = true;
		//
		// buttonOK
		//
		buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		buttonOK.DialogResult = DialogResult.OK;
		buttonOK.Location = new Point(266, 195);
		buttonOK.Margin = new Padding(4, 5, 4, 5);
		buttonOK.Name = StringDecoder.Decode("", 62841);
		buttonOK.Size = new Size(112, 35);
		buttonOK.TabIndex = 2;
		buttonOK.Text = StringDecoder.Decode("", 58640);
		buttonOK.UseVisualStyleBackColor = true;
		//
		// InputDialog
		//
		AcceptButton = buttonOK;
		AutoScaleDimensions = new SizeF(144f, 144f);
		AutoScaleMode = AutoScaleMode.Dpi;
		CancelButton = buttonCancel;
		ClientSize = new Size(518, 249);
		Controls.Add(buttonOK);
		Controls.Add(buttonCancel);
		Controls.Add(labelNote);
		Controls.Add(textBoxNote);
		Controls.Add(textBoxTitle);
		Controls.Add(labelTitle);
		Controls.Add(labelInfo);
		Margin = new Padding(4, 5, 4, 5);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringDecoder.Decode("", 58317);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = StringDecoder.Decode("", 62837);
		ResumeLayout(false);
		PerformLayout();
	}
}
