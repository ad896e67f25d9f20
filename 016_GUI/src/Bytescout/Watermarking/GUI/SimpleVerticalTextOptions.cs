/*
 * A WinForms options panel that edits a SimpleVerticalText watermark and a Config side by side.
 * The constructor fills the combo boxes and copies the config into the watermark. Each time the
 * panel gets a parent, it re-reads the config and pushes the watermark into the controls. After
 * that, each user edit is written to the watermark first and then copied to the config. The
 * placement grid and the placement combo box mirror each other, and both dialog buttons resync the
 * controls after the dialog closes. Detaching the panel saves the config only when it is a
 * subsection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class SimpleVerticalTextOptions : UserControl
	{
		private IContainer components;
		private TextBox textTextBox;
		private Label textLabel;
		private FontControl fontControl;
		private Label fontLabel;
		private ColorControl colorControl;
		private Button editTextButton;
		private GroupBox groupBox1;
		private Label lTransparencyValue;
		private Label lTransparencyValueRight;
		private ComboBox cmbRotate;
		private Button editTextButton2;
		private Label label1;
		private Label label7;
		private TrackBar tbTransparency;
		private GroupBox groupBox2;
		private CheckBox checkBox1;
		private Button button1;
		private PlacementControl placementControl;
		private ComboBox cmbAbsolutePosition;
		/// <summary>
		/// Localized "Transparency" prefix for the value label. It is null until updateControls
		/// runs, and the trackbar handler reuses it.
		/// </summary>
		string origTransparencyText;
		private SimpleVerticalText watermark;
		private Config config;
		/// <summary>
		/// InitializeComponent must run before localization and item filling, because both touch
		/// the created controls. readConfig comes last, so the watermark starts from the config.
		/// </summary>
		public SimpleVerticalTextOptions(SimpleVerticalText watermark, Config cfg)
		{
			this.watermark = watermark;
			this.config = cfg;

			InitializeComponent();

			Startup.Localizer2.LocalizeForm(this);

			// Item order is a mapping: index 0 means TextRotation.Rotate90 and index 1 means
			// NoRotation, in both updateControls and cmbRotate_SelectedIndexChanged.
			cmbRotate.Items.Add( Startup.Localizer2.GetString( "Rotated 90 degrees CCW", "Rotated 90 degrees CCW" ) );
			cmbRotate.Items.Add( Startup.Localizer2.GetString( "Not Rotated", "Not Rotated" ) );

			// Each item's index is cast directly to WatermarkPlacement and back. This list must
			// follow the enum's numeric order, so index 4, "Center", is (WatermarkPlacement)4.
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "TopLeft", "Top Left" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "TopCenter", "Top Center" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "TopRight", "Top Right" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "LeftCenter", "Left Center" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "Center", "Center" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "RightCenter", "Right Center" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "BottomLeft", "Bottom Left" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "BottomCenter", "Bottom Center" ) );
			cmbAbsolutePosition.Items.Add( Startup.Localizer2.GetString( "BottomRight", "Bottom Right" ) );

			readConfig();
		}

		/// <summary>
		/// On attach, the config is reloaded before the controls are filled, so edits made
		/// elsewhere while detached are shown. On detach, the config is saved only in subsection
		/// mode.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
			{
				readConfig();
				updateControls();
			}
			else if (config.Subsection)
				config.Save();

			base.OnParentChanged(e);
		}

		/// <summary>
		/// The config is the source of truth here: every listed watermark property is overwritten.
		/// The margins are rebuilt from the four config margins plus their unit.
		/// </summary>
		private void readConfig()
		{
			watermark.Text = config.WatermarkText;
			watermark.Font = config.Font;
			watermark.TextColor = config.TextColor;
			watermark.Transparency = config.Transparency;
			watermark.Placement = config.Placement;
			watermark.Margins = new WatermarkMargins(config.LeftMargin, config.TopMargin, config.RightMargin, config.BottomMargin, config.MarginUnits);
			watermark.Alignment = config.TextAlignment;
			watermark.AntialiasedText = config.Antialiasing;
			watermark.TextRotation = config.VerticalTextRotation;
			watermark.UseAbsolutePositioning = config.UseAbsolutePositioning;
			watermark.AbsoluteCoordinateUnits = config.AbsoluteCoordinateUnits;
			watermark.AbsoluteX = config.AbsoluteX;
			watermark.AbsoluteY = config.AbsoluteY;
		}

		/// <summary>
		/// Handlers are unhooked first, so filling the controls from code does not write back into
		/// the watermark and config. The value-change handlers are not wired in
		/// InitializeComponent, so they only become active once this method has run.
		/// </summary>
		private void updateControls()
		{
			textTextBox.TextChanged -= textTextBox_TextChanged;
			fontControl.FontChanged -= fontControl_FontChanged;
			colorControl.ForeColorChanged -= colorControl_ForeColorChanged;
			tbTransparency.ValueChanged -= tbTransparency_ValueChanged;
			cmbRotate.SelectedIndexChanged -= cmbRotate_SelectedIndexChanged;
			placementControl.PlacementChanged -= placementControl_PlacementChanged;
			cmbAbsolutePosition.SelectedIndexChanged -= cmbAbsolutePosition_SelectedIndexChanged;
			checkBox1.CheckedChanged -= new EventHandler(checkBox1_CheckedChanged);

			textTextBox.Text = watermark.Text;
			fontControl.Font = watermark.Font;
			colorControl.ForeColor = watermark.TextColor;

			origTransparencyText = Startup.Localizer2.GetString( "Transparency", "Transparency" );
			lTransparencyValue.Text = String.Format( "{0}: {1}", origTransparencyText, watermark.Transparency );

			// The trackbar range is 0 to 100, and TrackBar throws if Value falls outside it.
			tbTransparency.Value = watermark.Transparency;
			cmbRotate.SelectedIndex = (watermark.TextRotation == TextRotation.Rotate90) ? 0 : 1;
			placementControl.Placement = watermark.Placement;
			// ComboBox throws if this index is outside 0 to 8, the nine items added in the
			// constructor.
			cmbAbsolutePosition.SelectedIndex = (int)watermark.Placement;

			// Absolute positioning disables both placement pickers and enables the text-position
			// button; the CheckedChanged handler repeats this rule.
			checkBox1.Checked = watermark.UseAbsolutePositioning;
			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			cmbAbsolutePosition.Enabled = !watermark.UseAbsolutePositioning;
			button1.Enabled = watermark.UseAbsolutePositioning;

			textTextBox.TextChanged += textTextBox_TextChanged;
			fontControl.FontChanged += fontControl_FontChanged;
			colorControl.ForeColorChanged += colorControl_ForeColorChanged;
			tbTransparency.ValueChanged += tbTransparency_ValueChanged;
			cmbRotate.SelectedIndexChanged += cmbRotate_SelectedIndexChanged;
			placementControl.PlacementChanged += placementControl_PlacementChanged;
			cmbAbsolutePosition.SelectedIndexChanged += cmbAbsolutePosition_SelectedIndexChanged;
			checkBox1.CheckedChanged += new EventHandler(checkBox1_CheckedChanged);
		}

		private void textTextBox_TextChanged(object sender, EventArgs e)
		{
			watermark.Text = textTextBox.Text;
			config.WatermarkText = watermark.Text;
		}

		void fontControl_FontChanged(object sender, EventArgs e)
		{
			watermark.Font = fontControl.Font;
			config.Font = watermark.Font;
		}

		void colorControl_ForeColorChanged(object sender, EventArgs e)
		{
			watermark.TextColor = colorControl.ForeColor;
			config.TextColor = watermark.TextColor;
		}

		/// <summary>
		/// The label shows the raw value, for example "Transparency: 40". The equality check skips
		/// writes when nothing changed.
		/// </summary>
		void tbTransparency_ValueChanged(object sender, EventArgs e)
		{
			if (watermark.Transparency != tbTransparency.Value)
			{
				watermark.Transparency = tbTransparency.Value;
				lTransparencyValue.Text = String.Format( "{0}: {1}", origTransparencyText, watermark.Transparency );					
				config.Transparency = watermark.Transparency;
			}
		}

		void cmbRotate_SelectedIndexChanged(object sender, EventArgs e)
		{
			watermark.TextRotation = (cmbRotate.SelectedIndex == 0) ? TextRotation.Rotate90 : TextRotation.NoRotation;
			config.VerticalTextRotation = watermark.TextRotation;
		}

		/// <summary>
		/// Setting the combo index raises its own handler. That handler finds the watermark already
		/// updated and does nothing, so the two pickers do not bounce.
		/// </summary>
		void placementControl_PlacementChanged(object sender, EventArgs e)
		{
			if (watermark.Placement != placementControl.Placement)
			{
				watermark.Placement = placementControl.Placement;
				cmbAbsolutePosition.SelectedIndex = (int)watermark.Placement;
				config.Placement = watermark.Placement;
			}
		}

		/// <summary>
		/// This is the mirror of placementControl_PlacementChanged. The equality guard stops the
		/// update from looping back.
		/// </summary>
		private void cmbAbsolutePosition_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( watermark.Placement != (WatermarkPlacement)cmbAbsolutePosition.SelectedIndex )
			{
				watermark.Placement = (WatermarkPlacement)cmbAbsolutePosition.SelectedIndex;
				placementControl.Placement = watermark.Placement;
				config.Placement = watermark.Placement;
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			watermark.UseAbsolutePositioning = checkBox1.Checked;
			config.UseAbsolutePositioning = watermark.UseAbsolutePositioning;
			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			cmbAbsolutePosition.Enabled = !watermark.UseAbsolutePositioning;
			button1.Enabled = watermark.UseAbsolutePositioning;
		}

		/// <summary>
		/// The dialog gets the same watermark and config objects. Whatever it changed is pulled
		/// into the controls by updateControls after it closes.
		/// </summary>
		void editMarginsButton_Click(object sender, EventArgs e)
		{
			using (TextWatermarkForm3 dlg = new TextWatermarkForm3(watermark, config))
			{
				dlg.ShowDialog();
				updateControls();
			}
		}

		/// <summary>
		/// Assigning textTextBox.Text raises TextChanged, which stores the edited text in the
		/// watermark and the config.
		/// </summary>
		private void editTextButton_Click(object sender, EventArgs e)
		{
			using (TextEditor editor = new TextEditor( watermark ))
			{
				editor.EditedText = textTextBox.Text;
				if( editor.ShowDialog() == DialogResult.OK )
					textTextBox.Text = editor.EditedText;
			}
		}

		/// <summary>
		/// Inserts text at the caret from a menu item. A Macro tag gives its QuotedName, a string
		/// pair tag gives its Value, and no tag gives the item's caption. Any other tag or sender
		/// leaves text null, and nothing is inserted.
		/// </summary>
		private void menuItem_Click(object sender, EventArgs e)
		{
			string text = null;
			if (sender is ToolStripMenuItem)
			{
				if (((ToolStripMenuItem)sender).Tag != null)
				{
					if (((ToolStripMenuItem)sender).Tag is Macro)
						text = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
					else if (((ToolStripMenuItem)sender).Tag is KeyValuePair<string, string>)
						text = ((KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag).Value;
				}
				else
					text = ((ToolStripMenuItem)sender).Text;
			}

			if (!String.IsNullOrEmpty(text))
			{
				// Replacing SelectedText raises TextChanged, so the insert is stored like typed
				// text. The selection is saved and restored around Focus, so the caret stays after
				// the inserted text.
				textTextBox.SelectedText = text;
				int selectionStart = textTextBox.SelectionStart;
				int selectionLength = textTextBox.SelectionLength;
				textTextBox.Focus();
				textTextBox.SelectionStart = selectionStart;
				textTextBox.SelectionLength = selectionLength;
			}
		}

		/// <summary>
		/// Double-clicking the text box opens the same editor as the Text button.
		/// </summary>
		void textTextBox_DoubleClick(object sender, EventArgs e)
		{
			editTextButton_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the same dialog as editMarginsButton_Click, but on its position tab.
		/// </summary>
		private void button1_Click( object sender, EventArgs e )
		{
			using ( TextWatermarkForm3 dlg = new TextWatermarkForm3( watermark, config ) )
			{
				dlg.ShowPositionTab();
				dlg.ShowDialog();
				updateControls();
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Disposing components releases any designer-tracked components. Child controls are
		/// disposed by the base call.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Only the button clicks and the text box double-click are wired here. Value-change
		/// handlers are attached by updateControls.
		/// </summary>
		private void InitializeComponent()
		{
			this.textTextBox = new System.Windows.Forms.TextBox();
			this.textLabel = new System.Windows.Forms.Label();
			this.fontLabel = new System.Windows.Forms.Label();
			this.editTextButton2 = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.editTextButton = new System.Windows.Forms.Button();
			this.cmbRotate = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lTransparencyValue = new System.Windows.Forms.Label();
			this.fontControl = new Bytescout.Watermarking.GUI.FontControl();
			this.colorControl = new Bytescout.Watermarking.GUI.ColorControl();
			this.lTransparencyValueRight = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tbTransparency = new System.Windows.Forms.TrackBar();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.placementControl = new Bytescout.Watermarking.GUI.PlacementControl();
			this.cmbAbsolutePosition = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbTransparency)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// textTextBox
			// 
			this.textTextBox.AcceptsReturn = true;
			this.textTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textTextBox.Location = new System.Drawing.Point(85, 16);
			this.textTextBox.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
			this.textTextBox.Multiline = true;
			this.textTextBox.Name = "textTextBox";
			this.textTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textTextBox.Size = new System.Drawing.Size(210, 36);
			this.textTextBox.TabIndex = 0;
			this.textTextBox.DoubleClick += new System.EventHandler(this.textTextBox_DoubleClick);
			// 
			// textLabel
			// 
			this.textLabel.Location = new System.Drawing.Point(6, 58);
			this.textLabel.Name = "textLabel";
			this.textLabel.Size = new System.Drawing.Size(73, 23);
			this.textLabel.TabIndex = 28;
			this.textLabel.Text = "Font";
			this.textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// fontLabel
			// 
			this.fontLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fontLabel.Location = new System.Drawing.Point(216, 58);
			this.fontLabel.Name = "fontLabel";
			this.fontLabel.Size = new System.Drawing.Size(49, 23);
			this.fontLabel.TabIndex = 33;
			this.fontLabel.Text = "Color";
			this.fontLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// editTextButton2
			// 
			this.editTextButton2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.editTextButton2.Location = new System.Drawing.Point(161, 272);
			this.editTextButton2.Name = "editTextButton2";
			this.editTextButton2.Size = new System.Drawing.Size(146, 23);
			this.editTextButton2.TabIndex = 2;
			this.editTextButton2.Text = "Position in the Sample Page";
			this.editTextButton2.UseVisualStyleBackColor = true;
			this.editTextButton2.Click += new System.EventHandler(this.editMarginsButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lTransparencyValueRight);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.tbTransparency);
			this.groupBox1.Controls.Add(this.editTextButton);
			this.groupBox1.Controls.Add(this.cmbRotate);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.lTransparencyValue);
			this.groupBox1.Controls.Add(this.textTextBox);
			this.groupBox1.Controls.Add(this.textLabel);
			this.groupBox1.Controls.Add(this.fontControl);
			this.groupBox1.Controls.Add(this.colorControl);
			this.groupBox1.Controls.Add(this.fontLabel);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 177);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Text";
			// 
			// editTextButton
			// 
			this.editTextButton.Location = new System.Drawing.Point(6, 19);
			this.editTextButton.Name = "editTextButton";
			this.editTextButton.Size = new System.Drawing.Size(73, 23);
			this.editTextButton.TabIndex = 47;
			this.editTextButton.Text = "Text";
			this.editTextButton.UseVisualStyleBackColor = true;
			this.editTextButton.Click += new System.EventHandler(this.editTextButton_Click);
			// 
			// cmbRotate
			// 
			this.cmbRotate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbRotate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbRotate.FormattingEnabled = true;
			this.cmbRotate.Location = new System.Drawing.Point(85, 146);
			this.cmbRotate.Name = "cmbRotate";
			this.cmbRotate.Size = new System.Drawing.Size(209, 21);
			this.cmbRotate.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 149);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(73, 13);
			this.label1.TabIndex = 46;
			this.label1.Text = "Text Rotation";
			// 
			// lTransparencyValue
			// 
			this.lTransparencyValue.Location = new System.Drawing.Point(6, 93);
			this.lTransparencyValue.Name = "lTransparencyValue";
			this.lTransparencyValue.Size = new System.Drawing.Size(201, 13);
			this.lTransparencyValue.TabIndex = 41;
			this.lTransparencyValue.Text = "Transparency";
			// 
			// fontControl
			// 
			this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fontControl.BackColor = System.Drawing.Color.White;
			this.fontControl.BorderStyle = CustomBorderStyle.Flat;
			this.fontControl.Location = new System.Drawing.Point(85, 58);
			this.fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.fontControl.Name = "fontControl";
			this.fontControl.Size = new System.Drawing.Size(122, 23);
			this.fontControl.TabIndex = 1;
			// 
			// colorControl
			// 
			this.colorControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.colorControl.BorderStyle = CustomBorderStyle.Flat;
			this.colorControl.ForeColor = System.Drawing.Color.White;
			this.colorControl.Location = new System.Drawing.Point(271, 58);
			this.colorControl.Name = "colorControl";
			this.colorControl.Size = new System.Drawing.Size(23, 23);
			this.colorControl.TabIndex = 2;
			this.colorControl.Text = "colorControl1";
			// 
			// lTransparencyValueRight
			// 
			this.lTransparencyValueRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lTransparencyValueRight.Location = new System.Drawing.Point(243, 116);
			this.lTransparencyValueRight.Name = "lTransparencyValueRight";
			this.lTransparencyValueRight.Size = new System.Drawing.Size(52, 13);
			this.lTransparencyValueRight.TabIndex = 50;
			this.lTransparencyValueRight.Text = "100%";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(6, 116);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(64, 13);
			this.label7.TabIndex = 49;
			this.label7.Text = "0%";
			this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbTransparency
			// 
			this.tbTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbTransparency.AutoSize = false;
			this.tbTransparency.Location = new System.Drawing.Point(76, 112);
			this.tbTransparency.Maximum = 100;
			this.tbTransparency.Name = "tbTransparency";
			this.tbTransparency.Size = new System.Drawing.Size(161, 24);
			this.tbTransparency.TabIndex = 48;
			this.tbTransparency.TickFrequency = 5;
			this.tbTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.checkBox1);
			this.groupBox2.Controls.Add(this.button1);
			this.groupBox2.Controls.Add(this.placementControl);
			this.groupBox2.Controls.Add(this.cmbAbsolutePosition);
			this.groupBox2.Location = new System.Drawing.Point(3, 186);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(304, 77);
			this.groupBox2.TabIndex = 51;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Document Placement";
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(60, 47);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(92, 17);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "Absolute";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(158, 43);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(140, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "Position in the Text";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// placementControl
			// 
			this.placementControl.Location = new System.Drawing.Point(9, 19);
			this.placementControl.Name = "placementControl";
			this.placementControl.Size = new System.Drawing.Size(45, 45);
			this.placementControl.TabIndex = 0;
			// 
			// cmbAbsolutePosition
			// 
			this.cmbAbsolutePosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbAbsolutePosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAbsolutePosition.FormattingEnabled = true;
			this.cmbAbsolutePosition.Location = new System.Drawing.Point(60, 19);
			this.cmbAbsolutePosition.Name = "cmbAbsolutePosition";
			this.cmbAbsolutePosition.Size = new System.Drawing.Size(238, 21);
			this.cmbAbsolutePosition.TabIndex = 1;
			// 
			// SimpleVerticalTextOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.editTextButton2);
			this.Name = "SimpleVerticalTextOptions";
			this.Size = new System.Drawing.Size(310, 298);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbTransparency)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

	}
}
