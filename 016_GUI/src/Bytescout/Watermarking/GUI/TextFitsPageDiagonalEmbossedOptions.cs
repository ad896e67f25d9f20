/*
 * Edits an embossed text watermark that fits the page diagonal, keeping a shared watermark object
 * and a Config in step with a text box, a font picker and an orientation list. Config values are
 * copied into the watermark at construction and each time the control gets a parent, and the
 * controls are then refreshed from the watermark. User edits flow from the controls into the
 * watermark and then into the config. When the control leaves its parent and the config is a
 * subsection, the config is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class TextFitsPageDiagonalEmbossedOptions : UserControl
	{
		public TextFitsPageDiagonalEmbossedOptions(TextFitsPageDiagonal watermark, Config cfg)
		{
			this.watermark = watermark;
			this.config = cfg;
			this.InitializeComponent();
			Startup.Translator.LocalizeForm(this);
			// Items must be added in this order, because the combo box index is cast straight to
			// DiagonalOrientation, so indexes 0 and 1 must match that enum's values.
			this.orientationComboBox.Items.Add(Startup.Translator.GetString("35886", "Down"));
			this.orientationComboBox.Items.Add(Startup.Translator.GetString("36031", "Up"));
			this.ApplyConfig();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			if (base.Parent != null)
			{
				this.ApplyConfig();
				this.UpdateControls();
			}
			else if (this.config.Subsection)
			{
				this.config.Save();
			}
			base.OnParentChanged(e);
		}

		private void ApplyConfig()
		{
			this.watermark.Text = this.config.WatermarkText;
			this.watermark.Font = this.config.Font;
			this.watermark.Margins = new WatermarkMargins(this.config.LeftMargin, this.config.TopMargin, this.config.RightMargin, this.config.BottomMargin, this.config.MarginUnits);
			this.watermark.AntialiasedText = this.config.Antialiasing;
			this.watermark.Orientation = this.config.TextFitsPageDiagonalOrientation;
			// Emboss is set on regardless of the config, so this panel always produces embossed
			// text.
			this.watermark.EmbossedText = true;
		}

		private void UpdateControls()
		{
			// Handlers are detached while the controls are filled from the watermark, so these
			// assignments do not write back into the watermark and config. They are attached only
			// here, so user edits take effect only after the control has first been given a
			// parent.
			this.textBox.TextChanged -= this.TextBox_TextChanged;
			this.fontControl.FontChanged -= this.FontControl_FontChanged;
			this.orientationComboBox.SelectedIndexChanged -= this.OrientationComboBox_SelectedIndexChanged;
			this.textBox.Text = this.watermark.Text;
			this.fontControl.Font = this.watermark.Font;
			this.orientationComboBox.SelectedIndex = (int)this.watermark.Orientation;
			this.textBox.TextChanged += this.TextBox_TextChanged;
			this.fontControl.FontChanged += this.FontControl_FontChanged;
			this.orientationComboBox.SelectedIndexChanged += this.OrientationComboBox_SelectedIndexChanged;
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			this.watermark.Text = this.textBox.Text;
			this.config.WatermarkText = this.watermark.Text;
		}

		private void FontControl_FontChanged(object sender, EventArgs e)
		{
			this.watermark.Font = this.fontControl.Font;
			this.config.Font = this.watermark.Font;
		}

		private void OrientationComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			DiagonalOrientation orientation = this.watermark.Orientation;
			int selectedIndex = this.orientationComboBox.SelectedIndex;
			if (orientation != (DiagonalOrientation)selectedIndex)
			{
				this.watermark.Orientation = (DiagonalOrientation)this.orientationComboBox.SelectedIndex;
				this.config.TextFitsPageDiagonalOrientation = this.watermark.Orientation;
			}
		}

		private void AdvancedToolButton_Click(object sender, EventArgs e)
		{
			using (DiagonalWatermarkDialog dialog = new DiagonalWatermarkDialog(this.watermark, this.config))
			{
				dialog.ShowDialog();
				// The dialog edits the same watermark and config, so the controls are reloaded
				// from the watermark even when the dialog is cancelled, because its result is not
				// checked.
				this.UpdateControls();
			}
		}

		private void TextButton_Click(object sender, EventArgs e)
		{
			using (TextEditor textEditor = new TextEditor(this.watermark))
			{
				TextEditor textEditor2 = textEditor;
				textEditor2.EditedText = this.textBox.Text;
				if (textEditor.ShowDialog() == DialogResult.OK)
				{
					// Setting the text box raises TextChanged, which carries the edited text on
					// into the watermark and config.
					this.textBox.Text = textEditor.EditedText;
				}
			}
		}

		private void InsertMacroMenuItem_Click(object sender, EventArgs e)
		{
			// The text to insert comes from the menu item's Tag: a Macro gives its quoted name, a
			// string pair gives its value, and no tag gives the item's caption. Any other tag type
			// leaves the text null, so nothing is inserted.
			string text = null;
			if (sender is ToolStripMenuItem)
			{
				object tag = ((ToolStripMenuItem)sender).Tag;
				if (tag != null)
				{
					if (((ToolStripMenuItem)sender).Tag is Macro)
					{
						text = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
					}
					else if (((ToolStripMenuItem)sender).Tag is KeyValuePair<string, string>)
					{
						text = ((KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag).Value;
					}
				}
				else
				{
					text = ((ToolStripMenuItem)sender).Text;
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				this.textBox.SelectedText = text;
				// After SelectedText replaces the selection, the selection is an empty caret just
				// past the inserted text. It is saved before Focus and restored afterwards so the
				// caret stays there.
				int selectionStart = this.textBox.SelectionStart;
				int selectionLength = this.textBox.SelectionLength;
				this.textBox.Focus();
				this.textBox.SelectionStart = selectionStart;
				this.textBox.SelectionLength = selectionLength;
			}
		}

		private void TextBox_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the text box opens the same text editor as the Text button.
			this.TextButton_Click(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.advancedToolButton = new Button();
			this.fontControl = new FontControl();
			this.fontLabel = new Label();
			this.textBox = new TextBox();
			this.textButton = new Button();
			this.orientationLabel = new Label();
			this.orientationComboBox = new ComboBox();
			this.textGroupBox = new GroupBox();
			this.textGroupBox.SuspendLayout();
			base.SuspendLayout();
			this.advancedToolButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.advancedToolButton.Location = new Point(161, 245);
			this.advancedToolButton.Name = "TextFitsPageDiagonalEmbossedOptions.AdvancedTool";
			this.advancedToolButton.Size = new Size(146, 23);
			this.advancedToolButton.TabIndex = 1;
			this.advancedToolButton.Text = "Advanced Tool...";
			this.advancedToolButton.UseVisualStyleBackColor = true;
			this.advancedToolButton.Click += this.AdvancedToolButton_Click;
			this.fontControl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.fontControl.BackColor = Color.White;
			this.fontControl.BorderStyle = CustomBorderStyle.Flat;
			this.fontControl.Cursor = Cursors.Hand;
			this.fontControl.IgnoreFontSize = true;
			this.fontControl.Location = new Point(85, 58);
			this.fontControl.Margin = new Padding(3, 3, 6, 3);
			this.fontControl.Name = "TextFitsPageDiagonalEmbossedOptions.Font";
			this.fontControl.Size = new Size(210, 23);
			this.fontControl.TabIndex = 2;
			this.fontLabel.Location = new Point(6, 58);
			this.fontLabel.Name = "TextFitsPageDiagonalEmbossedOptions.FontLabel";
			this.fontLabel.Size = new Size(73, 23);
			this.fontLabel.TabIndex = 28;
			this.fontLabel.Text = "&Font:";
			this.fontLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.textBox.AcceptsReturn = true;
			this.textBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textBox.Location = new Point(85, 16);
			this.textBox.Margin = new Padding(3, 10, 6, 3);
			this.textBox.Multiline = true;
			this.textBox.Name = "TextFitsPageDiagonalEmbossedOptions.Text";
			this.textBox.ScrollBars = ScrollBars.Vertical;
			this.textBox.Size = new Size(210, 36);
			this.textBox.TabIndex = 0;
			this.textBox.DoubleClick += this.TextBox_DoubleClick;
			this.textButton.Location = new Point(6, 19);
			this.textButton.Name = "TextFitsPageDiagonalEmbossedOptions.TextLabel";
			this.textButton.Size = new Size(73, 23);
			this.textButton.TabIndex = 1;
			this.textButton.Text = "&Text:";
			this.textButton.UseVisualStyleBackColor = true;
			this.textButton.Click += this.TextButton_Click;
			this.orientationLabel.Location = new Point(6, 94);
			this.orientationLabel.Name = "TextFitsPageDiagonalEmbossedOptions.OrientationLabel";
			this.orientationLabel.Size = new Size(73, 13);
			this.orientationLabel.TabIndex = 53;
			this.orientationLabel.Text = "&Orientation:";
			this.orientationComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.orientationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.orientationComboBox.FormattingEnabled = true;
			this.orientationComboBox.Location = new Point(85, 91);
			this.orientationComboBox.Name = "TextFitsPageDiagonalEmbossedOptions.Orientation";
			this.orientationComboBox.Size = new Size(209, 21);
			this.orientationComboBox.TabIndex = 5;
			this.textGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textGroupBox.Controls.Add(this.orientationComboBox);
			this.textGroupBox.Controls.Add(this.orientationLabel);
			this.textGroupBox.Controls.Add(this.textButton);
			this.textGroupBox.Controls.Add(this.textBox);
			this.textGroupBox.Controls.Add(this.fontLabel);
			this.textGroupBox.Controls.Add(this.fontControl);
			this.textGroupBox.Location = new Point(3, 3);
			this.textGroupBox.Name = "TextFitsPageDiagonalEmbossedOptions.TextBoxResizeGroup";
			this.textGroupBox.Size = new Size(304, 126);
			this.textGroupBox.TabIndex = 0;
			this.textGroupBox.TabStop = false;
			this.textGroupBox.Text = "Text";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.textGroupBox);
			base.Controls.Add(this.advancedToolButton);
			base.Name = "TextFitsPageDiagonalEmbossedOptions";
			base.Size = new Size(310, 271);
			this.textGroupBox.ResumeLayout(false);
			this.textGroupBox.PerformLayout();
			base.ResumeLayout(false);
		}

		private readonly TextFitsPageDiagonal watermark;

		private readonly Config config;

		private IContainer components;

		private Button advancedToolButton;

		private FontControl fontControl;

		private Label fontLabel;

		private TextBox textBox;

		private Button textButton;

		private Label orientationLabel;

		private ComboBox orientationComboBox;

		private GroupBox textGroupBox;
	}
}
