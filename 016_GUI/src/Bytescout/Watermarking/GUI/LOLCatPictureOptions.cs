/*
 * A WinForms options panel edits the two captions, fonts, colors, placements and maximum width of
 * a LOLCatPicture watermark, and keeps that watermark and a Config in step. The constructor copies
 * stored Config values onto the watermark. Each time the panel gets a parent, it repeats that copy
 * and then loads the controls from the watermark with their change handlers detached. After that,
 * each handler writes a control's new value first to the watermark and then to Config. When the
 * panel loses its parent, Config is saved if its Subsection flag is true; the editor buttons and
 * macro menus change the text boxes, which then flow through the same TextChanged path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
	{
	public class LOLCatPictureOptions : UserControl
		{
		/// <summary>
		/// The watermark being configured; every user edit is written here first and then copied
		/// into _cfg.
		/// </summary>
		LOLCatPicture _watermark;
		/// <summary>
		/// Holds the stored LOLCat settings; it is read when the panel is attached and written on
		/// each user edit.
		/// </summary>
		Config _cfg;
		#region Constructor
		public LOLCatPictureOptions(LOLCatPicture watermark, Config cfg)
			{
			_watermark = watermark;
			_cfg = cfg;

			InitializeComponent();
			Startup.Translator.LocalizeForm(this);

			// The order of these items must match the numeric values of WatermarkPlacement,
			// because the selected index is cast straight to that enum (index 4 becomes placement
			// value 4).
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Left Top", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Right Top", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Right Bottom", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Left Bottom", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Center", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Top", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Bottom", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Left", "layout"));
			cmb_vAlign.Items.Add(Startup.Translator.GetString("Right", "layout"));

			// Same list and order as the first combo, for the second caption's placement.
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Left Top", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Right Top", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Right Bottom", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Left Bottom", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Center", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Top", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Bottom", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Left", "layout"));
			cmb_vAlign2.Items.Add(Startup.Translator.GetString("Right", "layout"));

			// Only the watermark is filled here; the controls get their values later, in
			// OnParentChanged, once a parent is set.
			GetConfigValues();
			}
		#endregion Constructor

		#region GetConfigValues and SetConfigValues
		/// <summary>
		/// Attaching reloads from Config and refreshes the controls, so a reused panel shows
		/// current settings; detaching saves Config only when Subsection is true.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
			{
			if (Parent != null)
				{
				GetConfigValues();
				SetConfigValues();
				}
			else if (_cfg.Subsection == true)
				_cfg.Save();

			base.OnParentChanged(e);
			}

		void GetConfigValues()
			{
			_watermark.Text1 = _cfg.LOLCatText1 ;
			_watermark.Text2 = _cfg.LOLCatText2;
			_watermark.Font1 = _cfg.LOLCatFont1;
			_watermark.Font2 = _cfg.LOLCatFont2;
			_watermark.TextColor1  = _cfg.LOLCatTextColor1;
			_watermark.TextColor2  = _cfg.LOLCatTextColor2;
			_watermark.TextPlacement1  = _cfg.LOLCatPlacement1;
			_watermark.TextPlacement2  = _cfg.LOLCatPlacement2;
			_watermark.MaxWidth = _cfg.LOLCatMaxWidth;
			}

		/// <summary>
		/// Handlers are removed first so that loading the controls does not fire them and write
		/// values back while other fields are still unloaded. Removing a handler that is not
		/// attached does nothing, so repeated calls never subscribe twice.
		/// </summary>
		void SetConfigValues()
			{
			txt_Text1.TextChanged -= new EventHandler(txt_Text_TextChanged);
			txt_Text2.TextChanged -= new EventHandler(txt_Text2_TextChanged);

			fc_Font.FontChanged -= new EventHandler(fc_Font_FontChanged);
			fc_Font2.FontChanged -= new EventHandler(fc_Font2_FontChanged);
			cc_TextColor.ForeColorChanged -= new EventHandler(cc_TextColor_ForeColorChanged);
			cc_TextColor2.ForeColorChanged -= new EventHandler(cc_TextColor2_ForeColorChanged);
			cmb_vAlign.SelectedIndexChanged -= new EventHandler(cmb_vAlign_SelectedIndexChanged);
			cmb_vAlign2.SelectedIndexChanged -= new EventHandler(cmb_vAlign2_SelectedIndexChanged);
			txtB_MaxWidth.TextChanged -= new EventHandler(txtB_MaxWidth_TextChanged);

			txt_Text1.Text = _watermark.Text1 ;
			txt_Text2.Text = _watermark.Text2;
			fc_Font.Font = _watermark.Font1;
			fc_Font2.Font = _watermark.Font2;
			cc_TextColor.ForeColor = _watermark.TextColor1;
			cc_TextColor2.ForeColor = _watermark.TextColor2;
			// The placement enum is used as a combo index, so a value outside the nine items added
			// in the constructor makes ComboBox throw.
			cmb_vAlign.SelectedIndex = (int)_watermark.TextPlacement1;
			cmb_vAlign2.SelectedIndex = (int)_watermark.TextPlacement2;
			txtB_MaxWidth.Text = _watermark.MaxWidth.ToString();

			txt_Text1.TextChanged += new EventHandler(txt_Text_TextChanged);
			txt_Text2.TextChanged += new EventHandler(txt_Text2_TextChanged);
			fc_Font.FontChanged += new EventHandler(fc_Font_FontChanged);
			fc_Font2.FontChanged += new EventHandler(fc_Font2_FontChanged);
			cc_TextColor.ForeColorChanged += new EventHandler(cc_TextColor_ForeColorChanged);
			cc_TextColor2.ForeColorChanged += new EventHandler(cc_TextColor2_ForeColorChanged);
			cmb_vAlign.SelectedIndexChanged += new EventHandler(cmb_vAlign_SelectedIndexChanged);
			cmb_vAlign2.SelectedIndexChanged += new EventHandler(cmb_vAlign2_SelectedIndexChanged);
			txtB_MaxWidth.TextChanged += new EventHandler(txtB_MaxWidth_TextChanged);
			}
		#endregion GetConfigValues and SetConfigValues

		#region User events
		/// <summary>
		/// The control's value goes to the watermark, and Config copies it from there, so both hold
		/// the same value after each edit.
		/// </summary>
		void txt_Text_TextChanged(object sender, EventArgs e)
			{
			_watermark.Text1 = txt_Text1.Text;
			_cfg.LOLCatText1 = _watermark.Text1;
			}

		void txt_Text2_TextChanged(object sender, EventArgs e)
			{
			_watermark.Text2 = txt_Text2.Text;
			_cfg.LOLCatText2 = _watermark.Text2;
			}

		void fc_Font_FontChanged(object sender, EventArgs e)
			{
			_watermark.Font1 = fc_Font.Font;
			_cfg.LOLCatFont1 = _watermark.Font1;
			}

		void fc_Font2_FontChanged(object sender, EventArgs e)
			{
			_watermark.Font2 = fc_Font2.Font;
			_cfg.LOLCatFont2 = _watermark.Font2;
			}

		void cc_TextColor_ForeColorChanged(object sender, EventArgs e)
			{
			_watermark.TextColor1 = cc_TextColor.ForeColor;
			_cfg.LOLCatTextColor1 = _watermark.TextColor1;
			}

		void cc_TextColor2_ForeColorChanged(object sender, EventArgs e)
			{
			_watermark.TextColor2 = cc_TextColor2.ForeColor;
			_cfg.LOLCatTextColor2 = _watermark.TextColor2;
			}

		void cmb_vAlign_SelectedIndexChanged(object sender, EventArgs e)
			{
			_watermark.TextPlacement1 = (WatermarkPlacement)cmb_vAlign.SelectedIndex;
			_cfg.LOLCatPlacement1 = _watermark.TextPlacement1;
			}

		void cmb_vAlign2_SelectedIndexChanged(object sender, EventArgs e)
			{
			_watermark.TextPlacement2 = (WatermarkPlacement)cmb_vAlign2.SelectedIndex;
			_cfg.LOLCatPlacement2 = _watermark.TextPlacement2;
			}

		/// <summary>
		/// Empty or non-numeric text, such as "12a", leaves the previous width in place. Any int
		/// that TryParse accepts, including "-5", is stored as is.
		/// </summary>
		void txtB_MaxWidth_TextChanged(object sender, EventArgs e)
			{
			int maxWidth;
			if (!int.TryParse(txtB_MaxWidth.Text, out maxWidth))
				return;
			_watermark.MaxWidth = maxWidth;
			_cfg.LOLCatMaxWidth = _watermark.MaxWidth;
			}

		/// <summary>
		/// The dialog starts with the current text. On OK, the result is written to the text box,
		/// whose TextChanged handler then updates the watermark and Config. Cancel leaves
		/// everything unchanged.
		/// </summary>
		void btn_Editor_1_Click(object sender, EventArgs e)
			{
			using (TextEditor editor = new TextEditor(_watermark))
				{
				editor.EditedText = txt_Text1.Text;
				if (editor.ShowDialog() == DialogResult.OK)
					txt_Text1.Text = editor.EditedText;
				}
			}

		void btn_Editor_2_Click(object sender, EventArgs e)
			{
			using (TextEditor editor = new TextEditor(_watermark))
				{
				editor.EditedText = txt_Text2.Text;
				if (editor.ShowDialog() == DialogResult.OK)
					txt_Text2.Text = editor.EditedText;
				}
			}

		/// <summary>
		/// Chooses the text to insert from the menu item: a Macro tag gives its QuotedName, and a
		/// string pair tag gives its Value. An item with no tag gives its own caption, and any
		/// other tag type inserts nothing.
		/// </summary>
		void mnu_Macro_Click(object sender, EventArgs e)
			{
			string _code = null;
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item != null)  // we have a menu
				{
				if (item.Tag != null)
					{
					if (item.Tag is Macro)
						_code = ((Macro)item.Tag).QuotedName;
					else if (item.Tag is KeyValuePair<string, string>)
						_code = ((KeyValuePair<string, string>)item.Tag).Value;
					}
				else
					_code = item.Text;

				if (!string.IsNullOrEmpty(_code))
					{
					// The code replaces the current selection and leaves the caret just after it.
					// For example, with the caret at 2 in "abcd", inserting "{x}" puts the caret
					// at 5. That position is saved before Focus and restored after it.
					txt_Text1.SelectedText = _code;

					int i = txt_Text1.SelectionStart;
					int j = txt_Text1.SelectionLength;

					txt_Text1.Focus();

					txt_Text1.SelectionStart = i;
					txt_Text1.SelectionLength = j;
					}
				}
			}

		/// <summary>
		/// Same insertion logic as mnu_Macro_Click, but it targets the second caption box.
		/// </summary>
		void mnu_Macro_Click2(object sender, EventArgs e)
			{
			string _code = null;
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item != null)  // we have a menu
				{
				if (item.Tag != null)
					{
					if (item.Tag is Macro)
						_code = ((Macro)item.Tag).QuotedName;
					else if (item.Tag is KeyValuePair<string, string>)
						_code = ((KeyValuePair<string, string>)item.Tag).Value;
					}
				else
					_code = item.Text;

				if (!string.IsNullOrEmpty(_code))
					{
					// The insertion goes through TextChanged, so the watermark and Config receive
					// the new second caption at once.
					txt_Text2.SelectedText = _code;

					int i = txt_Text2.SelectionStart;
					int j = txt_Text2.SelectionLength;

					txt_Text2.Focus();

					txt_Text2.SelectionStart = i;
					txt_Text2.SelectionLength = j;
					}
				}
			}
		#endregion User events

		#region Dispose
		/// <summary>
		/// Disposes the designer component container, if one exists, before the base control
		/// releases its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
			}
		#endregion Dispose

		#region Visual Components Generated Code
		/// <summary>
		/// Builds three stacked group boxes: caption 1 at y 3, caption 2 at y 130, and the width
		/// option at y 257. The placement combos are DropDownList, so users can only pick one of
		/// the added items.
		/// </summary>
		private void InitializeComponent()
			{
			this.gb_Text = new System.Windows.Forms.GroupBox();
			this.lbl_vAlign = new System.Windows.Forms.Label();
			this.cmb_vAlign = new System.Windows.Forms.ComboBox();
			this.txt_Text1 = new System.Windows.Forms.TextBox();
			this.lbl_Text = new System.Windows.Forms.Label();
			this.fc_Font = new Bytescout.Watermarking.GUI.FontControl();
			this.cc_TextColor = new Bytescout.Watermarking.GUI.ColorControl();
			this.lbl_Color = new System.Windows.Forms.Label();
			this.btn_Editor_1 = new System.Windows.Forms.Button();
			this.gb_Text2 = new System.Windows.Forms.GroupBox();
			this.btn_Editor_2 = new System.Windows.Forms.Button();
			this.lbl_vAlign2 = new System.Windows.Forms.Label();
			this.cmb_vAlign2 = new System.Windows.Forms.ComboBox();
			this.txt_Text2 = new System.Windows.Forms.TextBox();
			this.lbl_Text2 = new System.Windows.Forms.Label();
			this.fc_Font2 = new Bytescout.Watermarking.GUI.FontControl();
			this.cc_TextColor2 = new Bytescout.Watermarking.GUI.ColorControl();
			this.lbl_Color2 = new System.Windows.Forms.Label();
			this.gb_Options = new System.Windows.Forms.GroupBox();
			this.lbl_Pixels = new System.Windows.Forms.Label();
			this.txtB_MaxWidth = new System.Windows.Forms.TextBox();
			this.lbl_Width = new System.Windows.Forms.Label();
			this.gb_Text.SuspendLayout();
			this.gb_Text2.SuspendLayout();
			this.gb_Options.SuspendLayout();
			this.SuspendLayout();
			// 
			// gb_Text
			// 
			this.gb_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.gb_Text.Controls.Add(this.btn_Editor_1);
			this.gb_Text.Controls.Add(this.lbl_vAlign);
			this.gb_Text.Controls.Add(this.cmb_vAlign);
			this.gb_Text.Controls.Add(this.txt_Text1);
			this.gb_Text.Controls.Add(this.lbl_Text);
			this.gb_Text.Controls.Add(this.fc_Font);
			this.gb_Text.Controls.Add(this.cc_TextColor);
			this.gb_Text.Controls.Add(this.lbl_Color);
			this.gb_Text.Location = new System.Drawing.Point(3, 3);
			this.gb_Text.Name = "gb_Text";
			this.gb_Text.Size = new System.Drawing.Size(304, 121);
			this.gb_Text.TabIndex = 0;
			this.gb_Text.TabStop = false;
			this.gb_Text.Text = "LOL Cat Text Option #1";
			// 
			// lbl_vAlign
			// 
			this.lbl_vAlign.Location = new System.Drawing.Point(6, 93);
			this.lbl_vAlign.Name = "lbl_vAlign";
			this.lbl_vAlign.Size = new System.Drawing.Size(68, 13);
			this.lbl_vAlign.TabIndex = 6;
			this.lbl_vAlign.Text = "Alignment:";
			this.lbl_vAlign.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmb_vAlign
			// 
			this.cmb_vAlign.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.cmb_vAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb_vAlign.FormattingEnabled = true;
			this.cmb_vAlign.Location = new System.Drawing.Point(75, 90);
			this.cmb_vAlign.Name = "cmb_vAlign";
			this.cmb_vAlign.Size = new System.Drawing.Size(222, 21);
			this.cmb_vAlign.TabIndex = 7;
			// 
			// txt_Text1
			// 
			this.txt_Text1.AcceptsReturn = true;
			this.txt_Text1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.txt_Text1.Location = new System.Drawing.Point(75, 19);
			this.txt_Text1.Multiline = true;
			this.txt_Text1.Name = "txt_Text1";
			this.txt_Text1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt_Text1.Size = new System.Drawing.Size(222, 36);
			this.txt_Text1.TabIndex = 1;
			// 
			// lbl_Text
			// 
			this.lbl_Text.Location = new System.Drawing.Point(6, 66);
			this.lbl_Text.Name = "lbl_Text";
			this.lbl_Text.Size = new System.Drawing.Size(63, 13);
			this.lbl_Text.TabIndex = 2;
			this.lbl_Text.Text = "Font/Color:";
			this.lbl_Text.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// fc_Font
			// 
			this.fc_Font.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.fc_Font.BackColor = System.Drawing.Color.White;
			this.fc_Font.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.fc_Font.Cursor = System.Windows.Forms.Cursors.Hand;
			this.fc_Font.Location = new System.Drawing.Point(75, 61);
			this.fc_Font.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.fc_Font.Name = "fc_Font";
			this.fc_Font.Size = new System.Drawing.Size(128, 23);
			this.fc_Font.TabIndex = 3;
			// 
			// cc_TextColor
			// 
			this.cc_TextColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cc_TextColor.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.cc_TextColor.ForeColor = System.Drawing.Color.White;
			this.cc_TextColor.Location = new System.Drawing.Point(274, 61);
			this.cc_TextColor.Name = "cc_TextColor";
			this.cc_TextColor.Size = new System.Drawing.Size(23, 23);
			this.cc_TextColor.TabIndex = 5;
			this.cc_TextColor.Text = "      ";
			// 
			// lbl_Color
			// 
			this.lbl_Color.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbl_Color.Location = new System.Drawing.Point(212, 61);
			this.lbl_Color.Name = "lbl_Color";
			this.lbl_Color.Size = new System.Drawing.Size(56, 23);
			this.lbl_Color.TabIndex = 4;
			this.lbl_Color.Text = "Color:";
			this.lbl_Color.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btn_Editor_1
			// 
			this.btn_Editor_1.Location = new System.Drawing.Point(6, 19);
			this.btn_Editor_1.Name = "btn_Editor_1";
			this.btn_Editor_1.Size = new System.Drawing.Size(63, 23);
			this.btn_Editor_1.TabIndex = 0;
			this.btn_Editor_1.Text = "Editor";
			this.btn_Editor_1.UseVisualStyleBackColor = true;
			this.btn_Editor_1.Click += new System.EventHandler(this.btn_Editor_1_Click);
			// 
			// gb_Text2
			// 
			this.gb_Text2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.gb_Text2.Controls.Add(this.btn_Editor_2);
			this.gb_Text2.Controls.Add(this.lbl_vAlign2);
			this.gb_Text2.Controls.Add(this.cmb_vAlign2);
			this.gb_Text2.Controls.Add(this.txt_Text2);
			this.gb_Text2.Controls.Add(this.lbl_Text2);
			this.gb_Text2.Controls.Add(this.fc_Font2);
			this.gb_Text2.Controls.Add(this.cc_TextColor2);
			this.gb_Text2.Controls.Add(this.lbl_Color2);
			this.gb_Text2.Location = new System.Drawing.Point(3, 130);
			this.gb_Text2.Name = "gb_Text2";
			this.gb_Text2.Size = new System.Drawing.Size(304, 121);
			this.gb_Text2.TabIndex = 1;
			this.gb_Text2.TabStop = false;
			this.gb_Text2.Text = "LOL Cat Text Option #2";
			// 
			// btn_Editor_2
			// 
			this.btn_Editor_2.Location = new System.Drawing.Point(6, 19);
			this.btn_Editor_2.Name = "btn_Editor_2";
			this.btn_Editor_2.Size = new System.Drawing.Size(63, 23);
			this.btn_Editor_2.TabIndex = 0;
			this.btn_Editor_2.Text = "Editor";
			this.btn_Editor_2.UseVisualStyleBackColor = true;
			this.btn_Editor_2.Click += new System.EventHandler(this.btn_Editor_2_Click);
			// 
			// lbl_vAlign2
			// 
			this.lbl_vAlign2.Location = new System.Drawing.Point(6, 93);
			this.lbl_vAlign2.Name = "lbl_vAlign2";
			this.lbl_vAlign2.Size = new System.Drawing.Size(69, 13);
			this.lbl_vAlign2.TabIndex = 6;
			this.lbl_vAlign2.Text = "Alignment:";
			this.lbl_vAlign2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmb_vAlign2
			// 
			this.cmb_vAlign2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.cmb_vAlign2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb_vAlign2.FormattingEnabled = true;
			this.cmb_vAlign2.Location = new System.Drawing.Point(75, 90);
			this.cmb_vAlign2.Name = "cmb_vAlign2";
			this.cmb_vAlign2.Size = new System.Drawing.Size(222, 21);
			this.cmb_vAlign2.TabIndex = 7;
			// 
			// txt_Text2
			// 
			this.txt_Text2.AcceptsReturn = true;
			this.txt_Text2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.txt_Text2.Location = new System.Drawing.Point(75, 19);
			this.txt_Text2.Multiline = true;
			this.txt_Text2.Name = "txt_Text2";
			this.txt_Text2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt_Text2.Size = new System.Drawing.Size(222, 36);
			this.txt_Text2.TabIndex = 1;
			// 
			// lbl_Text2
			// 
			this.lbl_Text2.Location = new System.Drawing.Point(6, 66);
			this.lbl_Text2.Name = "lbl_Text2";
			this.lbl_Text2.Size = new System.Drawing.Size(63, 13);
			this.lbl_Text2.TabIndex = 2;
			this.lbl_Text2.Text = "Font/Color:";
			this.lbl_Text2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// fc_Font2
			// 
			this.fc_Font2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.fc_Font2.BackColor = System.Drawing.Color.White;
			this.fc_Font2.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.fc_Font2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.fc_Font2.Location = new System.Drawing.Point(75, 61);
			this.fc_Font2.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.fc_Font2.Name = "fc_Font2";
			this.fc_Font2.Size = new System.Drawing.Size(128, 23);
			this.fc_Font2.TabIndex = 3;
			// 
			// cc_TextColor2
			// 
			this.cc_TextColor2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cc_TextColor2.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.cc_TextColor2.ForeColor = System.Drawing.Color.White;
			this.cc_TextColor2.Location = new System.Drawing.Point(274, 61);
			this.cc_TextColor2.Name = "cc_TextColor2";
			this.cc_TextColor2.Size = new System.Drawing.Size(23, 23);
			this.cc_TextColor2.TabIndex = 5;
			this.cc_TextColor2.Text = "      ";
			// 
			// lbl_Color2
			// 
			this.lbl_Color2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbl_Color2.Location = new System.Drawing.Point(212, 61);
			this.lbl_Color2.Name = "lbl_Color2";
			this.lbl_Color2.Size = new System.Drawing.Size(56, 23);
			this.lbl_Color2.TabIndex = 4;
			this.lbl_Color2.Text = "Color:";
			this.lbl_Color2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// gb_Options
			// 
			this.gb_Options.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.gb_Options.Controls.Add(this.lbl_Pixels);
			this.gb_Options.Controls.Add(this.txtB_MaxWidth);
			this.gb_Options.Controls.Add(this.lbl_Width);
			this.gb_Options.Location = new System.Drawing.Point(3, 257);
			this.gb_Options.Name = "gb_Options";
			this.gb_Options.Size = new System.Drawing.Size(304, 51);
			this.gb_Options.TabIndex = 2;
			this.gb_Options.TabStop = false;
			// 
			// lbl_Pixels
			// 
			this.lbl_Pixels.Location = new System.Drawing.Point(162, 17);
			this.lbl_Pixels.Name = "lbl_Pixels";
			this.lbl_Pixels.Size = new System.Drawing.Size(96, 23);
			this.lbl_Pixels.TabIndex = 55;
			this.lbl_Pixels.Text = "Pixels";
			this.lbl_Pixels.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtB_MaxWidth
			// 
			this.txtB_MaxWidth.Location = new System.Drawing.Point(114, 19);
			this.txtB_MaxWidth.Name = "txtB_MaxWidth";
			this.txtB_MaxWidth.Size = new System.Drawing.Size(42, 20);
			this.txtB_MaxWidth.TabIndex = 0;
			// 
			// lbl_Width
			// 
			this.lbl_Width.Location = new System.Drawing.Point(6, 17);
			this.lbl_Width.Name = "lbl_Width";
			this.lbl_Width.Size = new System.Drawing.Size(102, 23);
			this.lbl_Width.TabIndex = 53;
			this.lbl_Width.Text = "Maximum Thumb Width:";
			this.lbl_Width.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LOLCatPictureOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gb_Options);
			this.Controls.Add(this.gb_Text2);
			this.Controls.Add(this.gb_Text);
			this.Name = "LOLCatPictureOptions";
			this.Size = new System.Drawing.Size(310, 318);
			this.gb_Text.ResumeLayout(false);
			this.gb_Text.PerformLayout();
			this.gb_Text2.ResumeLayout(false);
			this.gb_Text2.PerformLayout();
			this.gb_Options.ResumeLayout(false);
			this.gb_Options.PerformLayout();
			this.ResumeLayout(false);

			}

		IContainer components;
		GroupBox gb_Text;
		Label lbl_Text;
		TextBox txt_Text1;
		Label lbl_Color;
		FontControl fc_Font;
		ColorControl cc_TextColor;
		Label lbl_vAlign;
		ComboBox cmb_vAlign;
		Button btn_Editor_1;
		GroupBox gb_Text2;
		Button btn_Editor_2;
		Label lbl_vAlign2;
		ComboBox cmb_vAlign2;
		TextBox txt_Text2;
		Label lbl_Text2;
		FontControl fc_Font2;
		ColorControl cc_TextColor2;
		Label lbl_Color2;
		GroupBox gb_Options;
		TextBox txtB_MaxWidth;
		Label lbl_Width;
		Label lbl_Pixels;
		#endregion Visual Components Generated Code
		}
	}//EOF
