/*
 * A WinForms options panel that edits a vertical tiled text watermark and mirrors each edit into a
 * shared Config. The constructor, and each attach to a parent, copy Config values into the
 * watermark; UpdateView then fills the controls from the watermark with their handlers detached.
 * Each control handler writes to the watermark first, then copies the watermark's value into
 * Config. When the panel is removed from its parent, Config is saved only if its Subsection flag
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class TiledTextVerticalOptions : UserControl
	{
		/// <summary>
		/// Watermark object edited in place; the advanced dialog and the multiline text editor
		/// receive this same instance.
		/// </summary>
		private readonly TiledTextVertical _watermark;
		private readonly Config _config;

		/// <summary>
		/// Localized label prefixes cached by UpdateView and reused by the trackbar handlers; they
		/// stay null until UpdateView first runs, which only happens once the panel has a parent.
		/// </summary>
		private string _transparencyLabel;
		private string _fillRateLabel;

		public TiledTextVerticalOptions(TiledTextVertical watermark, Config cfg)
		{
			_watermark = watermark;
			_config = cfg;
			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);
			// Item order is a contract: index 0 means Left and index 1 means Right in both
			// UpdateView and OnVerticalRotationChanged.
			comboRotation.Items.Add(Startup.Localizer2.GetString("Left", "Left"));
			comboRotation.Items.Add(Startup.Localizer2.GetString("Right", "Right"));

			// Only the watermark is loaded here; the controls are filled when the panel is
			// attached to a parent.
			UpdateSettings();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
			{
				// Reloading from Config on each attach picks up any Config changes made while the
				// panel was detached.
				UpdateSettings();
				UpdateView();
			}
			else
			{
				// Detaching is treated as leaving the page, so that is when Config is persisted.
				if (_config.Subsection)
				{
					_config.Save();
				}
			}

			base.OnParentChanged(e);
		}

		private void UpdateSettings()
		{
			_watermark.Text = _config.WatermarkText;
			_watermark.Font = _config.Font;
			_watermark.TextColor = _config.TextColor;
			_watermark.Transparency = _config.TextFitsPageTransparency;
			_watermark.Alignment = _config.TextAlignment;
			_watermark.AntialiasedText = _config.Antialiasing;
			_watermark.TextRotation = _config.VerticalTextRotation;
			_watermark.FillRate = _config.FillRate;
		}

		private void UpdateView()
		{
			// Handlers are removed so the assignments below don't write values back into the
			// watermark and Config. Removing them before adding also keeps repeated UpdateView
			// calls from subscribing twice.
			textText.TextChanged -= OnTextChanged;
			fontControl.FontChanged -= OnFontChanged;
			colorControl.ForeColorChanged -= OnForeColorChanged;
			trackTransparency.ValueChanged -= OnTransparencyChanged;
			comboRotation.SelectedIndexChanged -= OnVerticalRotationChanged;
			trackRate.ValueChanged -= OnRateChanged;

			textText.Text = _watermark.Text;
			fontControl.Font = _watermark.Font;
			colorControl.ForeColor = _watermark.TextColor;
			_transparencyLabel = Startup.Localizer2.GetString("Transparency", "Transparency");
			lblTransparency.Text = string.Format("{0}: {1}%", _transparencyLabel, _watermark.Transparency);
			trackTransparency.Value = _watermark.Transparency;
			// Any rotation other than Left is shown as Right.
			comboRotation.SelectedIndex = _watermark.TextRotation == TextRotation.Left ? 0 : 1;
			_fillRateLabel = Startup.Localizer2.GetString("FillRt", "Fill Rate");
			lblFillRate.Text = string.Format("{0}: {1}%", _fillRateLabel, _watermark.FillRate);
			trackRate.Value = _watermark.FillRate;

			textText.TextChanged += OnTextChanged;
			fontControl.FontChanged += OnFontChanged;
			colorControl.ForeColorChanged += OnForeColorChanged;
			trackTransparency.ValueChanged += OnTransparencyChanged;
			comboRotation.SelectedIndexChanged += OnVerticalRotationChanged;
			trackRate.ValueChanged += OnRateChanged;
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			_watermark.Text = textText.Text;
			_config.WatermarkText = _watermark.Text;
		}

		private void OnFontChanged(object sender, EventArgs e)
		{
			_watermark.Font = fontControl.Font;
			_config.Font = _watermark.Font;
		}

		private void OnForeColorChanged(object sender, EventArgs e)
		{
			_watermark.TextColor = colorControl.ForeColor;
			_config.TextColor = _watermark.TextColor;
		}

		private void OnTransparencyChanged(object sender, EventArgs e)
		{
			int oldValue = _watermark.Transparency;
			int newValue = trackTransparency.Value;

			// Example: the watermark holds 40 and the slider moves to 55, so the label reads
			// "Transparency: 55%" and 55 is stored in Config.
			if (oldValue != newValue)
			{
				_watermark.Transparency = trackTransparency.Value;
				lblTransparency.Text = string.Format("{0}: {1}%", _transparencyLabel, _watermark.Transparency);
				// The value is saved to TextFitsPageTransparency, which UpdateSettings loads.
				_config.TextFitsPageTransparency = _watermark.Transparency;
			}
		}

		private void OnVerticalRotationChanged(object sender, EventArgs e)
		{
			_watermark.TextRotation = comboRotation.SelectedIndex == 0 ? TextRotation.Left : TextRotation.Right;
			_config.VerticalTextRotation = _watermark.TextRotation;
		}

		private void OnRateChanged(object sender, EventArgs e)
		{
			int oldValue = _watermark.FillRate;
			int newValue = trackRate.Value;

			if (oldValue != newValue)
			{
				_watermark.FillRate = trackRate.Value;
				lblFillRate.Text = string.Format("{0}: {1}%", _fillRateLabel, _watermark.FillRate);
				_config.FillRate = _watermark.FillRate;
			}
		}

		private void btnTextAdvanced_Click(object sender, EventArgs e)
		{
			// The dialog gets the same watermark and Config. The controls are refreshed after it
			// closes whatever its result is.
			using (TextWatermarkDialog editor = new TextWatermarkDialog(_watermark, _config))
			{
				editor.ShowDialog();
				UpdateView();
			}
		}

		private void btnEditText_Click(object sender, EventArgs e)
		{
			using (TextEditor editor = new TextEditor(_watermark))
			{
				editor.EditedText = textText.Text;
				if (editor.ShowDialog() == DialogResult.OK)
				{
					// Assigning the text fires OnTextChanged, which passes the text on to the
					// watermark and Config. Cancel leaves everything unchanged.
					textText.Text = editor.EditedText;
				}
			}
		}

		/// <summary>
		/// Inserts macro text at the caret. A Macro tag gives its QuotedName, a string pair tag
		/// gives its Value and no tag gives the menu text. Any other tag type inserts nothing.
		/// </summary>
		private void macroItem_Click(object sender, EventArgs e)
		{
			string item = null;
		    var menu = sender as ToolStripMenuItem;
		    if (menu != null)
		    {
		        object tag = menu.Tag;
		        if (tag != null)
		        {
		            if (menu.Tag is Macro)
		            {
		                item = ((Macro)menu.Tag).QuotedName;
		            }
		            else if (menu.Tag is KeyValuePair<string, string>)
		            {
		                item = ((KeyValuePair<string, string>)menu.Tag).Value;
		            }
		        }
		        else
		        {
		            item = menu.Text;
		        }
		    }

		    if (!string.IsNullOrEmpty(item))
			{
				textText.SelectedText = item;
				// The selection left after the insert is saved and reapplied after Focus, so the
				// caret stays where the item ended.
				int selectionStartPos = textText.SelectionStart;
				int selectionLength = textText.SelectionLength;
				textText.Focus();

				textText.SelectionStart = selectionStartPos;
				textText.SelectionLength = selectionLength;
			}
		}

		private void textText_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the text box opens the same multiline editor as the button.
			btnEditText_Click(this, EventArgs.Empty);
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

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TextBox textText;
		private Label lblEditText;
		private FontControl fontControl;
		private Label lblForeColor;
		private ColorControl colorControl;
		private Button btnEditText;
		private GroupBox groupBoxText;
		private Button btnAdvanced;
		private Label label7;
		private Label lblLeft;
		private Label lblTransparency;
		private TrackBar trackTransparency;
		private ComboBox comboRotation;
		private Label lblRotation;
		private GroupBox groupBox1;
		private Label lblRate;
		private TrackBar trackRate;
		private Label lblSlow;
		private Label lblFillRate;

		#endregion Component Designer generated code

		/// <summary>
		/// Designer layout. Only the double-click and the two button clicks are wired here;
		/// value-change handlers are attached in UpdateView. Both trackbars run from 0 to 100,
		/// matching the percent labels.
		/// </summary>
		private void InitializeComponent()
		{
			textText = new TextBox();
			lblEditText = new Label();
			lblForeColor = new Label();
			btnEditText = new Button();
			groupBoxText = new GroupBox();
			label7 = new Label();
			lblLeft = new Label();
			lblTransparency = new Label();
			trackTransparency = new TrackBar();
			comboRotation = new ComboBox();
			lblRotation = new Label();
			btnAdvanced = new Button();
			fontControl = new FontControl();
			colorControl = new ColorControl();
			groupBox1 = new GroupBox();
			lblRate = new Label();
			trackRate = new TrackBar();
			lblSlow = new Label();
			lblFillRate = new Label();
			groupBoxText.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)trackTransparency).BeginInit();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)trackRate).BeginInit();
			SuspendLayout();
			// 
			// textText
			// 
			textText.AcceptsReturn = true;
			textText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			textText.Location = new System.Drawing.Point(85, 16);
			textText.Margin = new Padding(3, 10, 6, 3);
			textText.Multiline = true;
			textText.Name = "textText";
			textText.ScrollBars = ScrollBars.Vertical;
			textText.Size = new System.Drawing.Size(209, 36);
			textText.TabIndex = 0;
			textText.DoubleClick += textText_DoubleClick;
			// 
			// lblEditText
			// 
			lblEditText.Location = new System.Drawing.Point(6, 58);
			lblEditText.Name = "lblEditText";
			lblEditText.Size = new System.Drawing.Size(73, 23);
			lblEditText.TabIndex = 28;
			lblEditText.Text = "f&t";
			lblEditText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblForeColor
			// 
			lblForeColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			lblForeColor.Location = new System.Drawing.Point(216, 58);
			lblForeColor.Name = "lblForeColor";
			lblForeColor.Size = new System.Drawing.Size(49, 23);
			lblForeColor.TabIndex = 33;
			lblForeColor.Text = "Colo&r:";
			lblForeColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnEditText
			// 
			btnEditText.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnEditText.Location = new System.Drawing.Point(161, 264);
			btnEditText.Name = "btnEditText";
			btnEditText.Size = new System.Drawing.Size(146, 23);
			btnEditText.TabIndex = 2;
			btnEditText.Text = "&Edit as multiline...";
			btnEditText.UseVisualStyleBackColor = true;
			btnEditText.Click += btnEditText_Click;
			// 
			// groupBoxText
			// 
			groupBoxText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			groupBoxText.Controls.Add(label7);
			groupBoxText.Controls.Add(lblLeft);
			groupBoxText.Controls.Add(lblTransparency);
			groupBoxText.Controls.Add(trackTransparency);
			groupBoxText.Controls.Add(comboRotation);
			groupBoxText.Controls.Add(lblRotation);
			groupBoxText.Controls.Add(btnAdvanced);
			groupBoxText.Controls.Add(textText);
			groupBoxText.Controls.Add(lblEditText);
			groupBoxText.Controls.Add(fontControl);
			groupBoxText.Controls.Add(colorControl);
			groupBoxText.Controls.Add(lblForeColor);
			groupBoxText.Location = new System.Drawing.Point(3, 3);
			groupBoxText.Name = "groupBoxText";
			groupBoxText.Size = new System.Drawing.Size(304, 175);
			groupBoxText.TabIndex = 0;
			groupBoxText.TabStop = false;
			groupBoxText.Text = "Edit...";
			// 
			// label7
			// 
			label7.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			label7.Location = new System.Drawing.Point(243, 115);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(52, 13);
			label7.TabIndex = 58;
			label7.Text = "Transparent";
			// 
			// lblLeft
			// 
			lblLeft.Location = new System.Drawing.Point(6, 115);
			lblLeft.Name = "lblLeft";
			lblLeft.Size = new System.Drawing.Size(64, 13);
			lblLeft.TabIndex = 57;
			lblLeft.Text = "Opaque";
			lblLeft.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTransparency
			// 
			lblTransparency.Location = new System.Drawing.Point(6, 93);
			lblTransparency.Name = "lblTransparency";
			lblTransparency.Size = new System.Drawing.Size(201, 13);
			lblTransparency.TabIndex = 56;
			lblTransparency.Text = "Transparency";
			// 
			// trackTransparency
			// 
			trackTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			trackTransparency.AutoSize = false;
			trackTransparency.Location = new System.Drawing.Point(76, 112);
			trackTransparency.Maximum = 100;
			trackTransparency.Name = "trackTransparency";
			trackTransparency.Size = new System.Drawing.Size(161, 24);
			trackTransparency.TabIndex = 55;
			trackTransparency.TickFrequency = 5;
			trackTransparency.TickStyle = TickStyle.None;
			// 
			// comboRotation
			// 
			comboRotation.DropDownStyle = ComboBoxStyle.DropDownList;
			comboRotation.FormattingEnabled = true;
			comboRotation.Location = new System.Drawing.Point(85, 144);
			comboRotation.Name = "comboRotation";
			comboRotation.Size = new System.Drawing.Size(144, 21);
			comboRotation.TabIndex = 53;
			// 
			// lblRotation
			// 
			lblRotation.Location = new System.Drawing.Point(6, 147);
			lblRotation.Name = "lblRotation";
			lblRotation.Size = new System.Drawing.Size(73, 13);
			lblRotation.TabIndex = 54;
			lblRotation.Text = "&Rotation";
			// 
			// btnAdvanced
			// 
			btnAdvanced.Location = new System.Drawing.Point(6, 19);
			btnAdvanced.Name = "btnAdvanced";
			btnAdvanced.Size = new System.Drawing.Size(73, 23);
			btnAdvanced.TabIndex = 3;
			btnAdvanced.Text = "Edit...";
			btnAdvanced.UseVisualStyleBackColor = true;
			btnAdvanced.Click += btnTextAdvanced_Click;
			// 
			// fontControl
			// 
			fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			fontControl.BackColor = System.Drawing.Color.White;
			fontControl.BorderStyle = CustomBorderStyle.Flat;
			fontControl.Cursor = Cursors.Hand;
			fontControl.Location = new System.Drawing.Point(85, 58);
			fontControl.Margin = new Padding(3, 3, 6, 3);
			fontControl.Name = "fontControl";
			fontControl.Size = new System.Drawing.Size(122, 23);
			fontControl.TabIndex = 1;
			// 
			// colorControl
			// 
			colorControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			colorControl.BorderStyle = CustomBorderStyle.Flat;
			colorControl.ForeColor = System.Drawing.Color.White;
			colorControl.Location = new System.Drawing.Point(271, 58);
			colorControl.Name = "colorControl";
			colorControl.Size = new System.Drawing.Size(23, 23);
			colorControl.TabIndex = 2;
			colorControl.Text = "Black";
			// 
			// groupBox1
			// 
			groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			groupBox1.Controls.Add(lblRate);
			groupBox1.Controls.Add(trackRate);
			groupBox1.Controls.Add(lblSlow);
			groupBox1.Controls.Add(lblFillRate);
			groupBox1.Location = new System.Drawing.Point(3, 184);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(304, 75);
			groupBox1.TabIndex = 3;
			groupBox1.TabStop = false;
			groupBox1.Text = "Fill rate";
			// 
			// lblRate
			// 
			lblRate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			lblRate.Location = new System.Drawing.Point(243, 44);
			lblRate.Name = "lblRate";
			lblRate.Size = new System.Drawing.Size(55, 13);
			lblRate.TabIndex = 47;
			lblRate.Text = "Few spots";
			// 
			// trackRate
			// 
			trackRate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			trackRate.AutoSize = false;
			trackRate.LargeChange = 10;
			trackRate.Location = new System.Drawing.Point(76, 41);
			trackRate.Maximum = 100;
			trackRate.Name = "trackRate";
			trackRate.Size = new System.Drawing.Size(161, 24);
			trackRate.TabIndex = 44;
			trackRate.TickStyle = TickStyle.None;
			// 
			// lblSlow
			// 
			lblSlow.Location = new System.Drawing.Point(6, 44);
			lblSlow.Name = "lblSlow";
			lblSlow.Size = new System.Drawing.Size(64, 13);
			lblSlow.TabIndex = 46;
			lblSlow.Text = "Many spots";
			lblSlow.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblFillRate
			// 
			lblFillRate.Location = new System.Drawing.Point(6, 22);
			lblFillRate.Name = "lblFillRate";
			lblFillRate.Size = new System.Drawing.Size(235, 13);
			lblFillRate.TabIndex = 45;
			lblFillRate.Text = "Fill Rate";
			// 
			// TiledTextVerticalOptions
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(groupBox1);
			Controls.Add(groupBoxText);
			Controls.Add(btnEditText);
			Name = "TiledTextVerticalOptions";
			Size = new System.Drawing.Size(310, 290);
			groupBoxText.ResumeLayout(false);
			groupBoxText.PerformLayout();
			((System.ComponentModel.ISupportInitialize)trackTransparency).EndInit();
			groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)trackRate).EndInit();
			ResumeLayout(false);
		}
	}
}
