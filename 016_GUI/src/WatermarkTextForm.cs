/*
 * A dialog that edits a watermark's text, font and margins, copying every change at once into both
 * the page object and the config. The constructor fills the controls from the page, then
 * subscribes the change handlers. Each handler writes the control's value to the page, then copies
 * the page's value into the config. The text can also be changed through a separate editor dialog
 * or by inserting menu item text at the caret. Because changes apply immediately, closing the
 * dialog has nothing left to commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking;

internal class WatermarkTextForm : Form
{

	private readonly TextFitsPage page;

	private readonly Config config;

	private IContainer components;

	private TextBox textBox;

	private Label fontLabel;

	private FontControl fontControl;

	private TabControl tabControl;

	private TabPage textTabPage;

	private TabPage marginsTabPage;

	private Panel buttonPanel;

	private Button okButton;

	private Button editTextButton;

	private Button exitButton;

	private GroupBox marginsGroupBox;

	private Label unitsLabel;

	private ComboBox unitsComboBox;

	private NumericUpDown rightMarginUpDown;

	private NumericUpDown bottomMarginUpDown;

	private NumericUpDown topMarginUpDown;

	private NumericUpDown leftMarginUpDown;

	private Label bottomLabel;

	private Label rightLabel;

	private Label leftLabel;

	private Label topLabel;

	/// <summary>
	/// Handlers are attached only after the controls are filled, so loading the page's values does
	/// not write them back to the page or config.
	/// </summary>
	public WatermarkTextForm(TextFitsPage page, Config config)
	{
		this.page = page;
		this.config = config;
		InitializeComponent();
		Startup.Translator.LocalizeForm(this);
		unitsComboBox.Items.Add(Startup.Translator.GetString(StringTable.Get(38068), StringTable.Get(38068)));
		unitsComboBox.Items.Add(Startup.Translator.GetString(StringTable.Get(38077), StringTable.Get(38077)));
		textBox.Text = page.Text;
		fontControl.Font = page.Font;
		// The enum value is used directly as the list index, so the two unit items must be added
		// above in the enum's order.
		unitsComboBox.SelectedIndex = (int)page.Margins.Units;
		// The up-downs accept -10000 to 10000, so a stored margin outside that range, such as
		// 12000, makes this assignment throw.
		leftMarginUpDown.Value = page.Margins.Left;
		topMarginUpDown.Value = page.Margins.Top;
		rightMarginUpDown.Value = page.Margins.Right;
		bottomMarginUpDown.Value = page.Margins.Bottom;
		textBox.TextChanged += TextBoxTextChanged;
		fontControl.FontChanged += FontControlFontChanged;
		unitsComboBox.SelectedIndexChanged += UnitsComboBoxSelectedIndexChanged;
		leftMarginUpDown.ValueChanged += LeftMarginChanged;
		topMarginUpDown.ValueChanged += TopMarginChanged;
		rightMarginUpDown.ValueChanged += RightMarginChanged;
		bottomMarginUpDown.ValueChanged += BottomMarginChanged;
	}

	private void TextBoxTextChanged(object sender, EventArgs e)
	{
		page.Text = textBox.Text;
		config.WatermarkText = page.Text;
	}

	private void FontControlFontChanged(object sender, EventArgs e)
	{
		page.Font = fontControl.Font;
		config.Font = page.Font;
	}

	private void UnitsComboBoxSelectedIndexChanged(object sender, EventArgs e)
	{
		// Writes only on a real change, so reselecting the current unit leaves the config
		// untouched.
		if (page.Margins.Units != (WatermarkMarginUnits)unitsComboBox.SelectedIndex)
		{
			page.Margins.Units = (WatermarkMarginUnits)unitsComboBox.SelectedIndex;
			config.MarginUnits = page.Margins.Units;
		}
	}

	private void LeftMarginChanged(object sender, EventArgs e)
	{
		// The cast drops any fraction, and the up-down shows whole numbers by default.
		page.Margins.Left = (int)leftMarginUpDown.Value;
		config.LeftMargin = page.Margins.Left;
	}

	private void TopMarginChanged(object sender, EventArgs e)
	{
		page.Margins.Top = (int)topMarginUpDown.Value;
		config.TopMargin = page.Margins.Top;
	}

	private void RightMarginChanged(object sender, EventArgs e)
	{
		page.Margins.Right = (int)rightMarginUpDown.Value;
		config.RightMargin = page.Margins.Right;
	}

	private void BottomMarginChanged(object sender, EventArgs e)
	{
		page.Margins.Bottom = (int)bottomMarginUpDown.Value;
		config.BottomMargin = page.Margins.Bottom;
	}

	private void EditTextButtonClick(object sender, EventArgs e)
	{
		using (TextEditor textEditor = new TextEditor(page))
		{
			textEditor.EditedText = textBox.Text;
			// Setting the text box on OK raises TextChanged, which copies the edited text to the
			// page and config.
			if (textEditor.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = textEditor.EditedText;
			}
		}
	}

	private void MacroMenuItemClick(object sender, EventArgs e)
	{
		// A null tag inserts the item's caption, a Macro inserts its quoted name, and a string
		// pair inserts its value. A missing item or any other tag inserts nothing.
		string text = null;
		ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
		if (menuItem != null)
		{
			object tag = menuItem.Tag;
			if (tag == null)
			{
				text = menuItem.Text;
			}
			else if (tag is Macro)
			{
				text = ((Macro)tag).QuotedName;
			}
			else if (tag is KeyValuePair<string, string>)
			{
				text = ((KeyValuePair<string, string>)tag).Value;
			}
		}
		if (!string.IsNullOrEmpty(text))
		{
			textBox.SelectedText = text;
			// The selection after insertion is saved because focusing the box may reset it. It is
			// then restored, leaving the caret after the inserted text.
			int selectionStart = textBox.SelectionStart;
			int selectionLength = textBox.SelectionLength;
			textBox.Focus();
			textBox.SelectionStart = selectionStart;
			textBox.SelectionLength = selectionLength;
		}
	}

	private void ExitButtonClick(object sender, EventArgs e)
	{
		// Runs the shared preview callback with this form as sender. The dialog itself stays open.
		if (Startup.PreviewHandler != null)
		{
			Startup.PreviewHandler(this, EventArgs.Empty);
		}
	}

	private void TextBoxDoubleClick(object sender, EventArgs e)
	{
		EditTextButtonClick(this, EventArgs.Empty);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The OK button is also the cancel button, so pressing Escape closes the dialog with an OK
	/// result.
	/// </summary>
	private void InitializeComponent()
	{
		textBox = new TextBox();
		fontLabel = new Label();
		tabControl = new TabControl();
		textTabPage = new TabPage();
		editTextButton = new Button();
		fontControl = new FontControl();
		marginsTabPage = new TabPage();
		buttonPanel = new Panel();
		exitButton = new Button();
		okButton = new Button();
		marginsGroupBox = new GroupBox();
		unitsLabel = new Label();
		unitsComboBox = new ComboBox();
		rightMarginUpDown = new NumericUpDown();
		bottomMarginUpDown = new NumericUpDown();
		topMarginUpDown = new NumericUpDown();
		leftMarginUpDown = new NumericUpDown();
		bottomLabel = new Label();
		rightLabel = new Label();
		leftLabel = new Label();
		topLabel = new Label();
		tabControl.SuspendLayout();
		textTabPage.SuspendLayout();
		marginsTabPage.SuspendLayout();
		buttonPanel.SuspendLayout();
		marginsGroupBox.SuspendLayout();
		((ISupportInitialize)rightMarginUpDown).BeginInit();
		((ISupportInitialize)bottomMarginUpDown).BeginInit();
		((ISupportInitialize)topMarginUpDown).BeginInit();
		((ISupportInitialize)leftMarginUpDown).BeginInit();
		SuspendLayout();
		// textBox
		textBox.AcceptsReturn = true;
		textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textBox.Location = new Point(100, 10);
		textBox.Margin = new Padding(3, 10, 6, 3);
		textBox.Multiline = true;
		textBox.Name = StringTable.Get(38052);
		textBox.ScrollBars = ScrollBars.Vertical;
		textBox.Size = new Size(258, 52);
		textBox.TabIndex = 1;
		textBox.DoubleClick += TextBoxDoubleClick;
		// fontLabel
		fontLabel.Location = new Point(3, 68);
		fontLabel.Name = StringTable.Get(38061);
		fontLabel.Size = new Size(91, 23);
		fontLabel.TabIndex = 28;
		fontLabel.Text = StringTable.Get(39536);
		fontLabel.TextAlign = ContentAlignment.MiddleLeft;
		// tabControl
		tabControl.Controls.Add(textTabPage);
		tabControl.Controls.Add(marginsTabPage);
		tabControl.Dock = DockStyle.Fill;
		tabControl.Location = new Point(6, 6);
		tabControl.Name = StringTable.Get(38229);
		tabControl.SelectedIndex = 0;
		tabControl.Size = new Size(372, 194);
		tabControl.TabIndex = 0;
		// textTabPage
		textTabPage.BackColor = SystemColors.Control;
		textTabPage.Controls.Add(editTextButton);
		textTabPage.Controls.Add(textBox);
		textTabPage.Controls.Add(fontControl);
		textTabPage.Controls.Add(fontLabel);
		textTabPage.Location = new Point(4, 22);
		textTabPage.Name = StringTable.Get(38233);
		textTabPage.Size = new Size(364, 168);
		textTabPage.TabIndex = 0;
		textTabPage.Text = StringTable.Get(38009);
		// editTextButton
		editTextButton.Location = new Point(3, 10);
		editTextButton.Name = StringTable.Get(38166);
		editTextButton.Size = new Size(91, 23);
		editTextButton.TabIndex = 0;
		editTextButton.Text = StringTable.Get(38009);
		editTextButton.UseVisualStyleBackColor = true;
		editTextButton.Click += EditTextButtonClick;
		// fontControl
		fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		fontControl.BackColor = Color.White;
		fontControl.BorderStyle = CustomBorderStyle.Flat;
		fontControl.Cursor = Cursors.Hand;
		fontControl.IgnoreFontSize = true;
		fontControl.Location = new Point(100, 68);
		fontControl.Margin = new Padding(3, 3, 6, 3);
		fontControl.Name = StringTable.Get(38501);
		fontControl.Size = new Size(258, 23);
		fontControl.TabIndex = 2;
		// marginsTabPage
		marginsTabPage.BackColor = SystemColors.Control;
		marginsTabPage.Controls.Add(marginsGroupBox);
		marginsTabPage.Location = new Point(4, 22);
		marginsTabPage.Name = StringTable.Get(38174);
		marginsTabPage.Padding = new Padding(3);
		marginsTabPage.Size = new Size(364, 168);
		marginsTabPage.TabIndex = 2;
		marginsTabPage.Text = StringTable.Get(38145);
		// buttonPanel
		buttonPanel.Controls.Add(exitButton);
		buttonPanel.Controls.Add(okButton);
		buttonPanel.Dock = DockStyle.Bottom;
		buttonPanel.Location = new Point(6, 200);
		buttonPanel.Name = StringTable.Get(38485);
		buttonPanel.Size = new Size(372, 35);
		buttonPanel.TabIndex = 1;
		// exitButton
		exitButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		exitButton.Font = new Font(StringTable.Get(39161), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
		exitButton.Image = Resources.dcf;
		exitButton.ImageAlign = ContentAlignment.MiddleRight;
		exitButton.Location = new Point(3, 9);
		exitButton.Name = StringTable.Get(38490);
		exitButton.Size = new Size(190, 23);
		exitButton.TabIndex = 0;
		exitButton.Text = StringTable.Get(38479);
		exitButton.TextImageRelation = TextImageRelation.ImageBeforeText;
		exitButton.UseVisualStyleBackColor = true;
		exitButton.Click += ExitButtonClick;
		// okButton
		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(297, 9);
		okButton.Name = StringTable.Get(38523);
		okButton.Size = new Size(75, 23);
		okButton.TabIndex = 1;
		okButton.Text = StringTable.Get(39169);
		okButton.UseVisualStyleBackColor = true;
		// marginsGroupBox
		marginsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		marginsGroupBox.Controls.Add(unitsLabel);
		marginsGroupBox.Controls.Add(unitsComboBox);
		marginsGroupBox.Controls.Add(rightMarginUpDown);
		marginsGroupBox.Controls.Add(bottomMarginUpDown);
		marginsGroupBox.Controls.Add(topMarginUpDown);
		marginsGroupBox.Controls.Add(leftMarginUpDown);
		marginsGroupBox.Controls.Add(bottomLabel);
		marginsGroupBox.Controls.Add(rightLabel);
		marginsGroupBox.Controls.Add(leftLabel);
		marginsGroupBox.Controls.Add(topLabel);
		marginsGroupBox.Location = new Point(6, 6);
		marginsGroupBox.Name = StringTable.Get(38152);
		marginsGroupBox.Size = new Size(352, 104);
		marginsGroupBox.TabIndex = 8;
		marginsGroupBox.TabStop = false;
		marginsGroupBox.Text = StringTable.Get(38205);
		// unitsLabel
		unitsLabel.Location = new Point(6, 22);
		unitsLabel.Name = StringTable.Get(38181);
		unitsLabel.Size = new Size(58, 13);
		unitsLabel.TabIndex = 53;
		unitsLabel.Text = StringTable.Get(38188);
		unitsLabel.TextAlign = ContentAlignment.TopRight;
		// unitsComboBox
		unitsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		unitsComboBox.FormattingEnabled = true;
		unitsComboBox.Location = new Point(70, 19);
		unitsComboBox.Name = StringTable.Get(38358);
		unitsComboBox.Size = new Size(168, 21);
		unitsComboBox.TabIndex = 0;
		// rightMarginUpDown
		rightMarginUpDown.Location = new Point(70, 72);
		rightMarginUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		rightMarginUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		rightMarginUpDown.Name = StringTable.Get(38343);
		rightMarginUpDown.Size = new Size(53, 20);
		rightMarginUpDown.TabIndex = 3;
		// bottomMarginUpDown
		bottomMarginUpDown.Location = new Point(185, 72);
		bottomMarginUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		bottomMarginUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		bottomMarginUpDown.Name = StringTable.Get(38344);
		bottomMarginUpDown.Size = new Size(53, 20);
		bottomMarginUpDown.TabIndex = 4;
		// topMarginUpDown
		topMarginUpDown.Location = new Point(185, 46);
		topMarginUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		topMarginUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		topMarginUpDown.Name = StringTable.Get(38392);
		topMarginUpDown.Size = new Size(53, 20);
		topMarginUpDown.TabIndex = 2;
		// leftMarginUpDown
		leftMarginUpDown.Location = new Point(70, 46);
		leftMarginUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		leftMarginUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		leftMarginUpDown.Name = StringTable.Get(38379);
		leftMarginUpDown.Size = new Size(53, 20);
		leftMarginUpDown.TabIndex = 1;
		// bottomLabel
		bottomLabel.Location = new Point(129, 74);
		bottomLabel.Name = StringTable.Get(38301);
		bottomLabel.Size = new Size(50, 13);
		bottomLabel.TabIndex = 47;
		bottomLabel.Text = StringTable.Get(38275);
		bottomLabel.TextAlign = ContentAlignment.TopRight;
		// rightLabel
		rightLabel.Location = new Point(6, 74);
		rightLabel.Name = StringTable.Get(38284);
		rightLabel.Size = new Size(58, 13);
		rightLabel.TabIndex = 46;
		rightLabel.Text = StringTable.Get(38323);
		rightLabel.TextAlign = ContentAlignment.TopRight;
		// leftLabel
		leftLabel.Location = new Point(6, 48);
		leftLabel.Name = StringTable.Get(38333);
		leftLabel.Size = new Size(58, 13);
		leftLabel.TabIndex = 44;
		leftLabel.Text = StringTable.Get(38309);
		leftLabel.TextAlign = ContentAlignment.TopRight;
		// topLabel
		topLabel.Location = new Point(129, 48);
		topLabel.Name = StringTable.Get(38304);
		topLabel.Size = new Size(50, 13);
		topLabel.TabIndex = 45;
		topLabel.Text = StringTable.Get(38313);
		topLabel.TextAlign = ContentAlignment.TopRight;
		// form
		AcceptButton = okButton;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = okButton;
		ClientSize = new Size(384, 241);
		Controls.Add(tabControl);
		Controls.Add(buttonPanel);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringTable.Get(38800);
		Padding = new Padding(6);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = StringTable.Get(38833);
		tabControl.ResumeLayout(false);
		textTabPage.ResumeLayout(false);
		textTabPage.PerformLayout();
		marginsTabPage.ResumeLayout(false);
		buttonPanel.ResumeLayout(false);
		marginsGroupBox.ResumeLayout(false);
		((ISupportInitialize)rightMarginUpDown).EndInit();
		((ISupportInitialize)bottomMarginUpDown).EndInit();
		((ISupportInitialize)topMarginUpDown).EndInit();
		((ISupportInitialize)leftMarginUpDown).EndInit();
		ResumeLayout(false);
	}
}
