/*
 * Shows a modal dialog that edits a Template in place: the constructor copies the version,
 * priority, culture, up to three keywords, OCR mode and OCR language into the controls, and
 * okButton_Click writes them back. The Template is changed only in the OK handler, so closing with
 * Cancel leaves it as it was. Combo indexes map straight back to the cultures and ocrLanguages
 * lists, so those lists and the combo items must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ByteScout.DocumentParser;

internal class SettingsForm : Form
{
	/// <summary>
	/// Pairs of strings: element 0 is the value matched against and stored in Template.Culture, and
	/// both elements are joined for display in the culture combo.
	/// </summary>
	private List<string[]> cultures = new List<string[]>
	{
		new string[] { StringTable.GetString(13189), StringTable.GetString(13199) },
		new string[] { StringTable.GetString(13205), StringTable.GetString(13215) },
		new string[] { StringTable.GetString(13295), StringTable.GetString(13297) },
		new string[] { StringTable.GetString(13253), StringTable.GetString(13263) },
		new string[] { StringTable.GetString(13278), StringTable.GetString(12832) },
		new string[] { StringTable.GetString(12842), StringTable.GetString(12844) },
		new string[] { StringTable.GetString(12800), StringTable.GetString(12810) },
		new string[] { StringTable.GetString(12830), StringTable.GetString(12896) },
		new string[] { StringTable.GetString(12919), StringTable.GetString(12921) },
		new string[] { StringTable.GetString(12873), StringTable.GetString(12883) },
		new string[] { StringTable.GetString(12967), StringTable.GetString(12969) },
		new string[] { StringTable.GetString(12980), StringTable.GetString(12990) },
		new string[] { StringTable.GetString(12950), StringTable.GetString(12952) },
		new string[] { StringTable.GetString(13024), StringTable.GetString(13034) },
		new string[] { StringTable.GetString(13050), StringTable.GetString(13052) },
		new string[] { StringTable.GetString(13004), StringTable.GetString(13014) },
		new string[] { StringTable.GetString(13023), StringTable.GetString(13601) },
		new string[] { StringTable.GetString(13611), StringTable.GetString(13613) },
		new string[] { StringTable.GetString(13623), StringTable.GetString(13625) },
		new string[] { StringTable.GetString(13569), StringTable.GetString(13579) },
		new string[] { StringTable.GetString(13586), StringTable.GetString(13588) },
		new string[] { StringTable.GetString(13597), StringTable.GetString(13671) },
		new string[] { StringTable.GetString(13672), StringTable.GetString(13682) },
		new string[] { StringTable.GetString(13688), StringTable.GetString(13634) },
		new string[] { StringTable.GetString(13643), StringTable.GetString(13645) },
		new string[] { StringTable.GetString(13729), StringTable.GetString(13739) },
		new string[] { StringTable.GetString(13757), StringTable.GetString(13703) },
		new string[] { StringTable.GetString(13711), StringTable.GetString(13713) },
		new string[] { StringTable.GetString(13722), StringTable.GetString(13724) },
		new string[] { StringTable.GetString(13811), StringTable.GetString(13813) },
		new string[] { StringTable.GetString(13765), StringTable.GetString(13775) },
		new string[] { StringTable.GetString(13778), StringTable.GetString(13780) },
		new string[] { StringTable.GetString(13788), StringTable.GetString(13350) }
	};

	/// <summary>
	/// The order of this list fixes the OCR language combo's item order, and a selected index is
	/// used to look the language code back up here.
	/// </summary>
	private readonly List<string> ocrLanguages = LanguageCatalog.GetOcrLanguages();

	/// <summary>
	/// The object passed to the constructor, edited directly rather than copied; the Template
	/// property returns this same instance.
	/// </summary>
	private readonly Template template;

	private IContainer components;
	private ComboBox ocrLanguageComboBox;
	private Label ocrLanguageLabel;
	private Button cancelButton;
	private Button okButton;
	private ToolTip toolTip;
	private TextBox versionTextBox;
	private Label versionLabel;
	private Label priorityLabel;
	private TextBox priorityTextBox;
	private ComboBox ocrModeComboBox;
	private Label ocrModeLabel;
	private GroupBox keywordsGroupBox;
	private TextBox keyword1TextBox;
	private TextBox keyword2TextBox;
	private TextBox keyword3TextBox;
	private Label keyword1Label;
	private Label keyword2Label;
	private Label keyword3Label;
	private ComboBox cultureComboBox;
	private Label cultureLabel;

	public Template Template
	{
		get { return template; }
	}

	public SettingsForm(Template e)
	{
		template = e;
		InitializeComponent();

		versionTextBox.Text = Template.TemplateVersion;
		priorityTextBox.Text = Template.TemplatePriority.ToString();

		// The data source items are string[] pairs, so the Format handler below builds each
		// display string while SelectedItem still yields the pair.
		cultureComboBox.DataSource = cultures;
		cultureComboBox.Format += (sender, args) =>
		{
			string[] item = (string[])args.ListItem;
			args.Value = item[0] + StringTable.GetString(14007) + item[1];
		};
		string culture = Template.Culture ?? StringTable.GetString(12980);
		// FindIndex returns -1 when the template's culture is not in the list; setting
		// SelectedIndex to -1 then leaves the combo with no selection and clears its text, so the
		// culture is put back as typed text, which is what gets saved.
		cultureComboBox.SelectedIndex = cultures.FindIndex(c => c[0] == culture);
		if (cultureComboBox.SelectedIndex == -1)
		{
			cultureComboBox.Text = culture;
		}

		// Each box gets the keyword at its position if it exists, so a template with one keyword
		// fills only the first box.
		keyword1TextBox.Text = Template.DetectionRules.Keywords.Count > 0 ? Template.DetectionRules.Keywords[0] : string.Empty;
		keyword2TextBox.Text = Template.DetectionRules.Keywords.Count > 1 ? Template.DetectionRules.Keywords[1] : string.Empty;
		keyword3TextBox.Text = Template.DetectionRules.Keywords.Count > 2 ? Template.DetectionRules.Keywords[2] : string.Empty;

		// The stored mode is lowercased and compared with three values; a null Options, a null
		// mode or an unmatched value all fall back to index 0.
		string ocrMode = (Template.Options?.OcrMode ?? "").ToLower();
		if (ocrMode == StringTable.GetString(13363))
		{
			ocrModeComboBox.SelectedIndex = 0;
		}
		else if (ocrMode == StringTable.GetString(13366))
		{
			ocrModeComboBox.SelectedIndex = 1;
		}
		else if (ocrMode == StringTable.GetString(13375))
		{
			ocrModeComboBox.SelectedIndex = 2;
		}
		else
		{
			ocrModeComboBox.SelectedIndex = 0;
		}

		// Items are added in ocrLanguages order, so IndexOf below gives the matching combo index;
		// a language not in the list yields -1 and leaves no selection.
		foreach (string language in ocrLanguages)
		{
			ocrLanguageComboBox.Items.Add(LanguageCatalog.GetLanguageName(language));
		}
		ocrLanguageComboBox.SelectedIndex = ocrLanguages.IndexOf(Template.Options?.OcrLanguage ?? StringTable.GetString(13323));
	}

	private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
	{
	}

	/// <summary>
	/// Runs before the dialog closes, because okButton.DialogResult is OK.
	/// </summary>
	private void okButton_Click(object sender, EventArgs e)
	{
		// Options must exist before OcrMode and OcrLanguage are assigned below.
		if (Template.Options == null)
		{
			Template.Options = new TemplateOptions();
		}

		// The version box is read-only, so this writes back the value loaded in the constructor.
		Template.TemplateVersion = versionTextBox.Text;

		int priority;
		// Text that does not parse as an int leaves the previous priority unchanged.
		if (int.TryParse(priorityTextBox.Text, out priority))
		{
			Template.TemplatePriority = priority;
		}

		if (cultureComboBox.SelectedIndex != -1)
		{
			Template.Culture = ((string[])cultureComboBox.SelectedItem)[0];
		}
		else
		{
			Template.Culture = cultureComboBox.Text;
		}

		// Empty boxes are skipped and the rest move up: boxes "a", "", "c" save ["a", "c"], and
		// reopening the dialog shows "c" in the second box.
		List<string> keywords = new List<string>();
		if (!string.IsNullOrEmpty(keyword1TextBox.Text))
		{
			keywords.Add(keyword1TextBox.Text);
		}
		if (!string.IsNullOrEmpty(keyword2TextBox.Text))
		{
			keywords.Add(keyword2TextBox.Text);
		}
		if (!string.IsNullOrEmpty(keyword3TextBox.Text))
		{
			keywords.Add(keyword3TextBox.Text);
		}
		Template.DetectionRules.Keywords.Clear();
		Template.DetectionRules.Keywords.AddRange(keywords);

		// The index is mapped to a stored mode string; with no selection the existing mode stays.
		switch (ocrModeComboBox.SelectedIndex)
		{
			case 0:
				Template.Options.OcrMode = StringTable.GetString(13327);
				break;
			case 1:
				Template.Options.OcrMode = StringTable.GetString(13330);
				break;
			case 2:
				Template.Options.OcrMode = StringTable.GetString(13339);
				break;
		}

		// With no selection the previous OcrLanguage is kept.
		if (ocrLanguageComboBox.SelectedIndex != -1)
		{
			Template.Options.OcrLanguage = ocrLanguages[ocrLanguageComboBox.SelectedIndex];
		}
	}

	protected override void Dispose(bool disposing)
	{
		// components owns the ToolTip, so disposing it releases the tooltip too.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Layout is suspended while controls are created and placed, then resumed once at the end. The
	/// keywords group is created hidden, yet the constructor and the OK handler still load and save
	/// its text boxes.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		ocrLanguageComboBox = new ComboBox();
		ocrLanguageLabel = new Label();
		cancelButton = new Button();
		okButton = new Button();
		toolTip = new ToolTip(components);
		keywordsGroupBox = new GroupBox();
		keyword3Label = new Label();
		keyword2Label = new Label();
		keyword1Label = new Label();
		keyword3TextBox = new TextBox();
		keyword2TextBox = new TextBox();
		keyword1TextBox = new TextBox();
		cultureComboBox = new ComboBox();
		versionTextBox = new TextBox();
		versionLabel = new Label();
		priorityLabel = new Label();
		priorityTextBox = new TextBox();
		ocrModeComboBox = new ComboBox();
		ocrModeLabel = new Label();
		cultureLabel = new Label();
		keywordsGroupBox.SuspendLayout();
		SuspendLayout();

		ocrLanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		ocrLanguageComboBox.FormattingEnabled = true;
		ocrLanguageComboBox.Location = new Point(106, 119);
		ocrLanguageComboBox.Name = StringTable.GetString(13415);
		ocrLanguageComboBox.Size = new Size(222, 21);
		ocrLanguageComboBox.TabIndex = 2;

		ocrLanguageLabel.AutoSize = true;
		ocrLanguageLabel.Location = new Point(12, 122);
		ocrLanguageLabel.Name = StringTable.GetString(13424);
		ocrLanguageLabel.Size = new Size(77, 13);
		ocrLanguageLabel.TabIndex = 3;
		ocrLanguageLabel.Text = StringTable.GetString(13433);

		cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(259, 249);
		cancelButton.Name = StringTable.GetString(13380);
		cancelButton.Size = new Size(75, 23);
		cancelButton.TabIndex = 4;
		cancelButton.Text = StringTable.GetString(13394);
		cancelButton.UseVisualStyleBackColor = true;

		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(177, 249);
		okButton.Name = StringTable.GetString(13403);
		okButton.Size = new Size(75, 23);
		okButton.TabIndex = 3;
		okButton.Text = StringTable.GetString(13405);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(okButton_Click);

		keywordsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		keywordsGroupBox.Controls.Add(keyword3Label);
		keywordsGroupBox.Controls.Add(keyword2Label);
		keywordsGroupBox.Controls.Add(keyword1Label);
		keywordsGroupBox.Controls.Add(keyword3TextBox);
		keywordsGroupBox.Controls.Add(keyword2TextBox);
		keywordsGroupBox.Controls.Add(keyword1TextBox);
		keywordsGroupBox.Location = new Point(12, 150);
		keywordsGroupBox.Name = StringTable.GetString(13474);
		keywordsGroupBox.Size = new Size(321, 97);
		keywordsGroupBox.TabIndex = 14;
		keywordsGroupBox.TabStop = false;
		keywordsGroupBox.Text = StringTable.GetString(13480);
		toolTip.SetToolTip(keywordsGroupBox, StringTable.GetString(13501));
		keywordsGroupBox.Visible = false;

		keyword3Label.AutoSize = true;
		keyword3Label.Location = new Point(5, 74);
		keyword3Label.Name = StringTable.GetString(14129);
		keyword3Label.Size = new Size(57, 13);
		keyword3Label.TabIndex = 17;
		keyword3Label.Text = StringTable.GetString(14138);

		keyword2Label.AutoSize = true;
		keyword2Label.Location = new Point(5, 48);
		keyword2Label.Name = StringTable.GetString(14080);
		keyword2Label.Size = new Size(57, 13);
		keyword2Label.TabIndex = 16;
		keyword2Label.Text = StringTable.GetString(14089);

		keyword1Label.AutoSize = true;
		keyword1Label.Location = new Point(5, 22);
		keyword1Label.Name = StringTable.GetString(14103);
		keyword1Label.Size = new Size(57, 13);
		keyword1Label.TabIndex = 15;
		keyword1Label.Text = StringTable.GetString(14104);

		keyword3TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		keyword3TextBox.Location = new Point(96, 71);
		keyword3TextBox.Name = StringTable.GetString(14182);
		keyword3TextBox.Size = new Size(220, 20);
		keyword3TextBox.TabIndex = 8;
		toolTip.SetToolTip(keyword3TextBox, StringTable.GetString(13501));

		keyword2TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		keyword2TextBox.Location = new Point(96, 45);
		keyword2TextBox.Name = StringTable.GetString(14202);
		keyword2TextBox.Size = new Size(220, 20);
		keyword2TextBox.TabIndex = 7;
		toolTip.SetToolTip(keyword2TextBox, StringTable.GetString(13501));

		keyword1TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		keyword1TextBox.Location = new Point(96, 19);
		keyword1TextBox.Name = StringTable.GetString(14158);
		keyword1TextBox.Size = new Size(220, 20);
		keyword1TextBox.TabIndex = 6;
		toolTip.SetToolTip(keyword1TextBox, StringTable.GetString(13501));

		cultureComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		cultureComboBox.FormattingEnabled = true;
		cultureComboBox.Location = new Point(106, 65);
		cultureComboBox.Name = StringTable.GetString(14242);
		cultureComboBox.Size = new Size(222, 21);
		cultureComboBox.TabIndex = 15;
		toolTip.SetToolTip(cultureComboBox, StringTable.GetString(14254));

		versionTextBox.Location = new Point(106, 13);
		versionTextBox.Name = StringTable.GetString(14329);
		versionTextBox.ReadOnly = true;
		versionTextBox.Size = new Size(50, 20);
		versionTextBox.TabIndex = 0;

		versionLabel.AutoSize = true;
		versionLabel.ForeColor = SystemColors.ControlDark;
		versionLabel.Location = new Point(12, 16);
		versionLabel.Name = StringTable.GetString(14287);
		versionLabel.Size = new Size(88, 13);
		versionLabel.TabIndex = 9;
		versionLabel.Text = StringTable.GetString(14288);

		priorityLabel.AutoSize = true;
		priorityLabel.ForeColor = SystemColors.ControlDark;
		priorityLabel.Location = new Point(12, 42);
		priorityLabel.Name = StringTable.GetString(13863);
		priorityLabel.Size = new Size(84, 13);
		priorityLabel.TabIndex = 11;
		priorityLabel.Text = StringTable.GetString(13864);

		priorityTextBox.Location = new Point(106, 39);
		priorityTextBox.Name = StringTable.GetString(13886);
		priorityTextBox.Size = new Size(50, 20);
		priorityTextBox.TabIndex = 0;

		ocrModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		ocrModeComboBox.FormattingEnabled = true;
		ocrModeComboBox.Items.AddRange(new object[] { StringTable.GetString(13843), StringTable.GetString(13846), StringTable.GetString(13855) });
		ocrModeComboBox.Location = new Point(106, 92);
		ocrModeComboBox.Name = StringTable.GetString(13930);
		ocrModeComboBox.Size = new Size(222, 21);
		ocrModeComboBox.TabIndex = 1;

		ocrModeLabel.AutoSize = true;
		ocrModeLabel.Location = new Point(12, 95);
		ocrModeLabel.Name = StringTable.GetString(13943);
		ocrModeLabel.Size = new Size(59, 13);
		ocrModeLabel.TabIndex = 13;
		ocrModeLabel.Text = StringTable.GetString(13944);

		cultureLabel.AutoSize = true;
		cultureLabel.Location = new Point(12, 68);
		cultureLabel.Name = StringTable.GetString(13895);
		cultureLabel.Size = new Size(40, 13);
		cultureLabel.TabIndex = 16;
		cultureLabel.Text = StringTable.GetString(13896);

		AcceptButton = okButton;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = cancelButton;
		ClientSize = new Size(345, 284);
		Controls.Add(cultureLabel);
		Controls.Add(cultureComboBox);
		Controls.Add(keywordsGroupBox);
		Controls.Add(ocrModeLabel);
		Controls.Add(ocrModeComboBox);
		Controls.Add(priorityLabel);
		Controls.Add(priorityTextBox);
		Controls.Add(versionLabel);
		Controls.Add(versionTextBox);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		Controls.Add(ocrLanguageLabel);
		Controls.Add(ocrLanguageComboBox);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringTable.GetString(13904);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = StringTable.GetString(13984);
		FormClosing += new FormClosingEventHandler(SettingsForm_FormClosing);
		keywordsGroupBox.ResumeLayout(false);
		keywordsGroupBox.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
