/*
 * Edits a TextFitsPage watermark's text, font, color and transparency, opens dialogs for margins
 * and for the text, and keeps a Config object in step. Values flow from Config into the watermark
 * in SetWatermarkParams, then from the watermark into the widgets in UpdateControls. Each widget
 * handler writes the watermark first and then copies the watermark's value into Config. Both load
 * steps run again whenever the control is placed in a parent. When it is removed from its parent,
 * Config is saved if Subsection is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
    public class TextFitsPageOptions : UserControl
    {
        /// <summary>
        /// The watermark being edited; both dialogs below receive this same object.
        /// </summary>
        readonly TextFitsPage _watermark;
        readonly Config _cfg;

        /// <summary>
        /// Translated word shown before the transparency value. UpdateControls sets it before it
        /// attaches the trackbar handler, so the handler never reads it unset.
        /// </summary>
        string _sPercent;

        private System.ComponentModel.IContainer components;
        private TextBox _tbContent;
        private Label _lblCaption1;
        private FontControl _fcFont;
        private Label _lblCaption2;
        private ColorControl _ccForeColor;
        private Button _btnMargins;
        private GroupBox _grpText;
        private Button _btnShowTextEditor;
        private Label _lblHeight;
        private Label _lblWidth;
        private Label _lblTransparency;
        private TrackBar _trkTransparency;


        public TextFitsPageOptions(TextFitsPage watermark, Config cfg)
        {
            _watermark = watermark;
            _cfg = cfg;
            InitializeComponent();

            Startup.Translator.LocalizeForm(this);
            SetWatermarkParams();
        }

        /// <summary>
        /// Re-reads Config each time the control gets a parent, so changes made to the same Config
        /// elsewhere reach the widgets.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent != null)
            {
                SetWatermarkParams();
                UpdateControls();
            }
            else if (_cfg.Subsection)
                _cfg.Save();
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Overwrites the watermark's settings from Config, rebuilding the margins from the four
        /// values and their units.
        /// </summary>
        private void SetWatermarkParams()
        {
            _watermark.Text = _cfg.WatermarkText;
            _watermark.Font = _cfg.Font;
            _watermark.TextColor = _cfg.TextColor;
            _watermark.Transparency = _cfg.TextFitsPageTransparency;
            _watermark.Margins = new WatermarkMargins(_cfg.LeftMargin, _cfg.TopMargin, _cfg.RightMargin, _cfg.BottomMargin, _cfg.MarginUnits);
            _watermark.AntialiasedText = _cfg.Antialiasing;
        }

        /// <summary>
        /// Loads the widgets from the watermark with handlers detached, so these assignments are
        /// not written back. The trackbar runs from 0 to 100 and setting Value outside that range
        /// throws, so the watermark's transparency must already lie in that range.
        /// </summary>
        private void UpdateControls()
        {
            _tbContent.TextChanged -= new EventHandler(_tbContent_TextChanged);
            _fcFont.FontChanged -= new EventHandler(_fcFont_FontChanged);
            _ccForeColor.ForeColorChanged -= new EventHandler(_ccForeColor_ForeColorChanged);
            _trkTransparency.ValueChanged -= new EventHandler(_trkTransparency_ValueChanged);

            _tbContent.Text = _watermark.Text;
            _fcFont.Font = _watermark.Font;
            _ccForeColor.ForeColor = _watermark.TextColor;
            _sPercent = Startup.Translator.GetString("Percent", "Percent");
            _lblTransparency.Text = string.Format("{0}, {1}", _sPercent, _watermark.Transparency);
            _trkTransparency.Value = _watermark.Transparency;

            _tbContent.TextChanged += new EventHandler(_tbContent_TextChanged);
            _fcFont.FontChanged += new EventHandler(_fcFont_FontChanged);
            _ccForeColor.ForeColorChanged += new EventHandler(_ccForeColor_ForeColorChanged);
            _trkTransparency.ValueChanged += new EventHandler(_trkTransparency_ValueChanged);
        }

        private void _tbContent_TextChanged(object sender, EventArgs e)
        {
            _watermark.Text = _tbContent.Text;
            // Config receives the value read back from the watermark, not the raw widget text.
            _cfg.WatermarkText = _watermark.Text;
        }

        private void _fcFont_FontChanged(object sender, EventArgs e)
        {
            _watermark.Font = _fcFont.Font;
            _cfg.Font = _watermark.Font;
        }

        private void _ccForeColor_ForeColorChanged(object sender, EventArgs e)
        {
            _watermark.TextColor = _ccForeColor.ForeColor;
            _cfg.TextColor = _watermark.TextColor;
        }

        private void _trkTransparency_ValueChanged(object sender, EventArgs e)
        {
            // Skips redundant work: moving back to the current value, say 40, changes neither the
            // label ("Percent, 40") nor Config.
            if (_watermark.Transparency != _trkTransparency.Value)
            {
                _watermark.Transparency = _trkTransparency.Value;
                _lblTransparency.Text = string.Format("{0}, {1}", _sPercent, _watermark.Transparency);
                _cfg.TextFitsPageTransparency = _watermark.Transparency;
            }
        }

        private void _btnMargins_Click(object sender, EventArgs e)
        {
            // The dialog result is ignored, and the widgets are reloaded afterwards so that any
            // change the dialog made to the shared watermark shows here.
            using (WatermarkTextForm marginsDialog = new WatermarkTextForm(_watermark, _cfg))
            {
                marginsDialog.ShowDialog();
                UpdateControls();
            }
        }

        private void _btnShowTextEditor_Click(object sender, EventArgs e)
        {
            using (TextEditor editor = new TextEditor(_watermark))
            {
                // On OK, setting the text box fires _tbContent_TextChanged, which carries the
                // edited text into the watermark and Config. Cancel discards the edit.
                editor.EditedText = _tbContent.Text;

                if (editor.ShowDialog() == DialogResult.OK)
                {
                    _tbContent.Text = editor.EditedText;
                }
            }
        }

        /// <summary>
        /// Inserts menu-chosen text at the caret, replacing any selection. A Macro tag gives its
        /// QuotedName, a string-pair tag gives its Value, and no tag gives the item's own text. Any
        /// other tag, or a sender that is not a menu item, inserts nothing.
        /// </summary>
        private void InsertMacro(object sender, EventArgs e)
        {
            string textToInsert = null;

            if (sender is ToolStripMenuItem)
            {
                if (((ToolStripMenuItem)sender).Tag != null)
                {
                    if (((ToolStripMenuItem)sender).Tag is Macro)
                    {
                        textToInsert = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
                    }
                    else if (((ToolStripMenuItem)sender).Tag is System.Collections.Generic.KeyValuePair<string, string>)
                    {
                        textToInsert = ((System.Collections.Generic.KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag).Value;
                    }
                }
                else
                {
                    textToInsert = ((ToolStripMenuItem)sender).Text;
                }
                if (!string.IsNullOrEmpty(textToInsert))
                {
                    // Assigning SelectedText fires TextChanged, which updates the watermark and
                    // Config, and leaves the caret after the inserted text. That caret is saved
                    // before Focus and restored after it.
                    _tbContent.SelectedText = textToInsert;
                    
                    int selStart = _tbContent.SelectionStart;
                    int selLength = _tbContent.SelectionLength;
                    _tbContent.Focus();
                    _tbContent.SelectionStart = selStart;
                    _tbContent.SelectionLength = selLength;
                }
            }
        }

        // shortcut for double-click
        void _tbContent_DoubleClick(object sender, EventArgs e)
        {
            // The click handler ignores its sender, so passing this is enough.
            _btnShowTextEditor_Click(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._tbContent = new System.Windows.Forms.TextBox();
            this._lblCaption1 = new System.Windows.Forms.Label();
            this._lblCaption2 = new System.Windows.Forms.Label();
            this._btnMargins = new System.Windows.Forms.Button();
            this._grpText = new System.Windows.Forms.GroupBox();
            this._btnShowTextEditor = new System.Windows.Forms.Button();
            this._lblHeight = new System.Windows.Forms.Label();
            this._lblWidth = new System.Windows.Forms.Label();
            this._lblTransparency = new System.Windows.Forms.Label();
            this._trkTransparency = new System.Windows.Forms.TrackBar();
            this._fcFont = new Bytescout.Watermarking.GUI.FontControl();
            this._ccForeColor = new Bytescout.Watermarking.GUI.ColorControl();
            this._grpText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trkTransparency)).BeginInit();
            this.SuspendLayout();
            // 
            // _tbContent
            // 
            this._tbContent.AcceptsReturn = true;
            this._tbContent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._tbContent.Location = new System.Drawing.Point(85, 16);
            this._tbContent.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
            this._tbContent.Multiline = true;
            this._tbContent.Name = "_tbContent";
            this._tbContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._tbContent.Size = new System.Drawing.Size(209, 36);
            this._tbContent.TabIndex = 0;
            this._tbContent.DoubleClick += new System.EventHandler(this._tbContent_DoubleClick);
            // 
            // _lblCaption1
            // 
            this._lblCaption1.Location = new System.Drawing.Point(6, 58);
            this._lblCaption1.Name = "_lblCaption1";
            this._lblCaption1.Size = new System.Drawing.Size(73, 23);
            this._lblCaption1.TabIndex = 28;
            this._lblCaption1.Text = "Font:";
            this._lblCaption1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _lblCaption2
            // 
            this._lblCaption2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lblCaption2.Location = new System.Drawing.Point(216, 58);
            this._lblCaption2.Name = "_lblCaption2";
            this._lblCaption2.Size = new System.Drawing.Size(49, 23);
            this._lblCaption2.TabIndex = 33;
            this._lblCaption2.Text = "Color:";
            this._lblCaption2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _btnMargins
            // 
            this._btnMargins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnMargins.Location = new System.Drawing.Point(161, 245);
            this._btnMargins.Name = "_btnMargins";
            this._btnMargins.Size = new System.Drawing.Size(146, 23);
            this._btnMargins.TabIndex = 2;
            this._btnMargins.Text = "Margins...";
            this._btnMargins.UseVisualStyleBackColor = true;
            this._btnMargins.Click += new System.EventHandler(this._btnMargins_Click);
            // 
            // _grpText
            // 
            this._grpText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._grpText.Controls.Add(this._lblHeight);
            this._grpText.Controls.Add(this._lblWidth);
            this._grpText.Controls.Add(this._lblTransparency);
            this._grpText.Controls.Add(this._trkTransparency);
            this._grpText.Controls.Add(this._btnShowTextEditor);
            this._grpText.Controls.Add(this._tbContent);
            this._grpText.Controls.Add(this._lblCaption1);
            this._grpText.Controls.Add(this._fcFont);
            this._grpText.Controls.Add(this._ccForeColor);
            this._grpText.Controls.Add(this._lblCaption2);
            this._grpText.Location = new System.Drawing.Point(3, 3);
            this._grpText.Name = "_grpText";
            this._grpText.Size = new System.Drawing.Size(304, 144);
            this._grpText.TabIndex = 0;
            this._grpText.TabStop = false;
            this._grpText.Text = "Text";
            // 
            // _btnShowTextEditor
            // 
            this._btnShowTextEditor.Location = new System.Drawing.Point(6, 19);
            this._btnShowTextEditor.Name = "_btnShowTextEditor";
            this._btnShowTextEditor.Size = new System.Drawing.Size(73, 23);
            this._btnShowTextEditor.TabIndex = 44;
            this._btnShowTextEditor.Text = "Text";
            this._btnShowTextEditor.UseVisualStyleBackColor = true;
            this._btnShowTextEditor.Click += new System.EventHandler(this._btnShowTextEditor_Click);
            // 
            // _lblHeight
            // 
            this._lblHeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._lblHeight.Location = new System.Drawing.Point(243, 115);
            this._lblHeight.Name = "_lblHeight";
            this._lblHeight.Size = new System.Drawing.Size(52, 13);
            this._lblHeight.TabIndex = 61;
            this._lblHeight.Text = "opaque";
            // 
            // _lblWidth
            // 
            this._lblWidth.Location = new System.Drawing.Point(6, 115);
            this._lblWidth.Name = "_lblWidth";
            this._lblWidth.Size = new System.Drawing.Size(64, 13);
            this._lblWidth.TabIndex = 60;
            this._lblWidth.Text = "transparent";
            this._lblWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _lblTransparency
            // 
            this._lblTransparency.Location = new System.Drawing.Point(6, 92);
            this._lblTransparency.Name = "_lblTransparency";
            this._lblTransparency.Size = new System.Drawing.Size(201, 13);
            this._lblTransparency.TabIndex = 59;
            this._lblTransparency.Text = "Percent, 0";
            // 
            // _trkTransparency
            // 
            this._trkTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._trkTransparency.AutoSize = false;
            this._trkTransparency.Location = new System.Drawing.Point(76, 111);
            this._trkTransparency.Maximum = 100;
            this._trkTransparency.Name = "_trkTransparency";
            this._trkTransparency.Size = new System.Drawing.Size(161, 24);
            this._trkTransparency.TabIndex = 58;
            this._trkTransparency.TickFrequency = 5;
            this._trkTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // _fcFont
            // 
            this._fcFont.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._fcFont.BackColor = System.Drawing.Color.White;
            this._fcFont.BorderStyle = CustomBorderStyle.Flat;
            this._fcFont.Cursor = System.Windows.Forms.Cursors.Hand;
            this._fcFont.IgnoreFontSize = true;
            this._fcFont.Location = new System.Drawing.Point(85, 58);
            this._fcFont.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this._fcFont.Name = "_fcFont";
            this._fcFont.Size = new System.Drawing.Size(122, 23);
            this._fcFont.TabIndex = 1;
            // 
            // _ccForeColor
            // 
            this._ccForeColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._ccForeColor.BorderStyle = CustomBorderStyle.Flat;
            this._ccForeColor.ForeColor = System.Drawing.Color.White;
            this._ccForeColor.Location = new System.Drawing.Point(271, 58);
            this._ccForeColor.Name = "_ccForeColor";
            this._ccForeColor.Size = new System.Drawing.Size(23, 23);
            this._ccForeColor.TabIndex = 2;
            this._ccForeColor.Text = "        ";
            // 
            // TextFitsPageOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._grpText);
            this.Controls.Add(this._btnMargins);
            this.Name = "TextFitsPageOptions";
            this.Size = new System.Drawing.Size(310, 271);
            this._grpText.ResumeLayout(false);
            this._grpText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._trkTransparency)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
