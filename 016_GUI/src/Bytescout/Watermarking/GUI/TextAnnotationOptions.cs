/*
 * A WinForms user control edits a text watermark by keeping three things in step: a Config holding
 * the saved settings, the TextAnnotation watermark, and the on-screen controls. Whenever the
 * control gets a parent, ResetAllParams copies the Config values into the watermark and
 * ResetGUIData shows them in the controls. Each edit handler then writes the new value to the
 * watermark and to the Config. When the control loses its parent, the Config is saved if it is a
 * subsection. The buttons open further editors that share the same watermark and Config, then
 * refresh the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;
using System.Collections.Generic;

namespace Bytescout.Watermarking.GUI {
    public class TextAnnotationOptions : UserControl {

        #region GUI variables

        private TextBox txtText;
        private Label lblText;
        private FontControl fontPanel;
        private Label fontLabel;
        private ColorControl colorPanel;
        private ColorControl colorBackPanel;
        private Label colorBackLabel;
        private TrackBar backTrackbar;
        private Button okBtn;
        private GroupBox textGroup;
        private GroupBox bkGroup;
        private Label backgroundTransparencyLabel;
        private Label label1;
        private Label label2;
        private Button macrosBtn;
        private GroupBox placementGroup;
        private CheckBox absolutePositioningChk;
        private Button absolutePositioningBtn;
        private PlacementControl placementControl;
        private ComboBox placementCbo;

        #endregion

        /// <summary>
        /// The watermark being edited; this same instance is passed to the TextEditor and
        /// WatermarkTextForm4 dialogs, so their changes show up here after ResetGUIData.
        /// </summary>
        private Presets.TextAnnotation wm;
        /// <summary>
        /// Settings store that ResetAllParams reads from; every edit handler writes its value back
        /// here so the next reload reproduces it.
        /// </summary>
        private Config cfg;
        /// <summary>
        /// Localized caption for the background label, cached by ResetGUIData and reused by the
        /// trackbar handler, which is only attached after the caption is set.
        /// </summary>
        private string colorLabel;

        /// <summary>
        /// InitializeComponent must run before localization and before items are added, because
        /// both use the designer-created controls.
        /// </summary>
        public TextAnnotationOptions( Presets.TextAnnotation watermark, Config cfg ) {
            wm = watermark;
            this.cfg = cfg;
            InitializeComponent();
            Startup.Translator.LocalizeForm( this );

            // The nine items must stay in the order of the WatermarkPlacement values, because
            // SelectedIndex is cast to and from that enum.
            placementCbo.Items.Add( Startup.Translator.GetString( "Top left" , "Вгорі зліва" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Top center" , "Вгорі посередні" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Top right" , "Вгорі праворуч" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Left" , "Зліва" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Center" , "В центрі" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Right" , "Праворуч" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Bottom left" , "Внизу зліва" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Bottom center" , "Внизу посередні" ) );
            placementCbo.Items.Add( Startup.Translator.GetString( "Bottom right" , "Внизу праворуч" ) );

            // Only the watermark is filled here; the controls are filled, and their change
            // handlers attached, the first time OnParentChanged runs with a parent.
            ResetAllParams();
        }

        protected override void OnParentChanged( EventArgs e ) {                        
            // Attaching reloads from cfg, which drops any watermark values that were never copied
            // into cfg. Detaching saves cfg only when it is a subsection.
            if( Parent != null ) {
                ResetAllParams();
                ResetGUIData();
            } else if( cfg.Subsection ) {
                cfg.Save();
            }
            base.OnParentChanged( e );
        }

        private void ResetAllParams() {
            wm.Text = cfg.WatermarkText;
            wm.Font = cfg.Font;
            wm.TextColor = cfg.TextColor;
            wm.BackgroundColor = cfg.BackgroundColor;
            wm.BackgroundTransparency = cfg.BackgroundTransparency;
            wm.Placement = cfg.Placement;
            // Margins and padding are built as new objects from their four separate cfg values, so
            // the watermark never shares these objects with cfg.
            wm.Margins = new WatermarkMargins( cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits );
            wm.AntialiasedText = cfg.Antialiasing;
            wm.Radius = cfg.Roundness;
            wm.Padding = new WatermarkPadding( cfg.LeftPadding, cfg.TopPadding, cfg.RightPadding, cfg.BottomPadding );
            wm.UseAbsolutePositioning = cfg.UseAbsolutePositioning;                        
            wm.AbsoluteCoordinateUnits = cfg.AbsoluteCoordinateUnits;
            wm.AbsoluteX = cfg.AbsoluteX;
            wm.AbsoluteY = cfg.AbsoluteY;
        }

        private void ResetGUIData() {
            // Handlers are removed first so that filling the controls below does not fire them and
            // write the values straight back. Removing and re-adding also keeps repeated calls
            // from adding duplicate subscriptions, and removing a handler that was never attached
            // does nothing.
            txtText.TextChanged -= new EventHandler( txtText_TextChanged );
            fontPanel.FontChanged -= new EventHandler( fontPanel_FontChanged );
            colorPanel.ForeColorChanged -= new EventHandler( colorPanel_ForeColorChanged );
            colorBackPanel.ForeColorChanged -= new EventHandler( colorBackPanel_ForeColorChanged );
            backTrackbar.ValueChanged -= new EventHandler( backTrackbar_ValueChanged );
            placementControl.PlacementChanged -= new EventHandler( placementControl_PlacementChanged );
            placementCbo.SelectedIndexChanged -= new EventHandler( placementCbo_SelectedIndexChanged );
            absolutePositioningChk.CheckedChanged -= new EventHandler( absolutePositioningChk_CheckedChanged );


            txtText.Text = wm.Text;
            fontPanel.Font = wm.Font;
            colorPanel.ForeColor = wm.TextColor;
            colorBackPanel.ForeColor = wm.BackgroundColor;
            colorLabel = Startup.Translator.GetString( "Підкладка", "Підкладка" );
            // For a transparency of 40, this shows the caption followed by " (40%)".
            colorBackLabel.Text = string.Format( "{0} ({1}%)", colorLabel, wm.BackgroundTransparency );
            // The designer limits the trackbar to 0–100, so a stored transparency outside that
            // range would throw here.
            backTrackbar.Value = wm.BackgroundTransparency;

            placementControl.Placement = wm.Placement;
            // The watermark's Placement is cast to an int here to pick the combo box item, so the
            // two enum-to-index conversions rely on the same item order.
            placementCbo.SelectedIndex = (int)wm.Placement;
            absolutePositioningChk.Checked = wm.UseAbsolutePositioning;
            // Absolute positioning turns off the nine-position selectors and turns on the
            // coordinates button; the checkbox handler applies the same rule.
            placementControl.Enabled = !wm.UseAbsolutePositioning;
            placementCbo.Enabled = !wm.UseAbsolutePositioning;
            absolutePositioningBtn.Enabled = wm.UseAbsolutePositioning;


            txtText.TextChanged += new EventHandler( txtText_TextChanged );
            fontPanel.FontChanged += new EventHandler( fontPanel_FontChanged );
            colorPanel.ForeColorChanged += new EventHandler( colorPanel_ForeColorChanged );
            colorBackPanel.ForeColorChanged += new EventHandler( colorBackPanel_ForeColorChanged );
            backTrackbar.ValueChanged += new EventHandler( backTrackbar_ValueChanged );

            placementControl.PlacementChanged += new EventHandler( placementControl_PlacementChanged );
            placementCbo.SelectedIndexChanged += new EventHandler( placementCbo_SelectedIndexChanged );
            absolutePositioningChk.CheckedChanged += new EventHandler( absolutePositioningChk_CheckedChanged );
        }

        /// <summary>
        /// Each simple handler copies the control's value into the watermark first and then into
        /// cfg.
        /// </summary>
        private void txtText_TextChanged( object e, EventArgs m ) {
            wm.Text = txtText.Text;
            cfg.WatermarkText = wm.Text;
        }

        private void fontPanel_FontChanged( object e, EventArgs m ) {
            wm.Font = fontPanel.Font;
            cfg.Font = wm.Font;
        }

        private void colorPanel_ForeColorChanged( object e, EventArgs m ) {
            wm.TextColor = colorPanel.ForeColor;
            cfg.TextColor = wm.TextColor;
        }

        private void colorBackPanel_ForeColorChanged( object e, EventArgs m ) {
            wm.BackgroundColor = colorBackPanel.ForeColor;
            cfg.BackgroundColor = wm.BackgroundColor;
        }

        private void backTrackbar_ValueChanged( object e, EventArgs m ) {
            // The equality check skips the label update and cfg write when the value has not
            // actually changed.
            if( wm.BackgroundTransparency != backTrackbar.Value ) {
                wm.BackgroundTransparency = backTrackbar.Value;
                colorBackLabel.Text = string.Format( "{0} ({1}%)", colorLabel, wm.BackgroundTransparency );
                cfg.BackgroundTransparency = wm.BackgroundTransparency;
            }
        }

        private void placementControl_PlacementChanged( object e, EventArgs m ) {
            // The grid and the combo box update each other. For example, picking position 2 on the
            // grid sets wm.Placement to 2, then sets SelectedIndex to 2, which fires the combo
            // handler; that handler sees wm.Placement already equal to 2 and stops. So wm must be
            // updated before the other control is set.
            if( wm.Placement != placementControl.Placement ) {
                wm.Placement = placementControl.Placement;
                placementCbo.SelectedIndex = (int)wm.Placement;
                cfg.Placement = wm.Placement;
            }
        }

        private void placementCbo_SelectedIndexChanged( object e, EventArgs m ) {
            // Same loop guard as above, running from the combo box side to the grid.
            if( wm.Placement != (WatermarkPlacement)placementCbo.SelectedIndex ) {
                wm.Placement = (WatermarkPlacement)placementCbo.SelectedIndex;
                placementControl.Placement = wm.Placement;
                cfg.Placement = wm.Placement;
            }
        }

        private void absolutePositioningChk_CheckedChanged( object e, EventArgs m ) {
            wm.UseAbsolutePositioning = absolutePositioningChk.Checked;
            cfg.UseAbsolutePositioning = wm.UseAbsolutePositioning;
            placementControl.Enabled = !wm.UseAbsolutePositioning;
            placementCbo.Enabled = !wm.UseAbsolutePositioning;
            absolutePositioningBtn.Enabled = wm.UseAbsolutePositioning;
        }

        /// <summary>
        /// The dialog edits wm and cfg directly, so the controls are refreshed afterwards whatever
        /// result the dialog returns.
        /// </summary>
        private void okBtn_Click( object e, EventArgs m ) {
            using( WatermarkTextForm4 dlg = new WatermarkTextForm4( wm, cfg ) ) {
                dlg.ShowDialog();
                ResetGUIData();
            }
        }

        /// <summary>
        /// The editor works on a copy of the box text. Only OK writes it back, and that triggers
        /// TextChanged, which updates wm and cfg.
        /// </summary>
        private void txtEditBtn_Click( object sender, EventArgs e ) {
            using( TextEditor dlg = new TextEditor( wm ) ) {
                dlg.EditedText = txtText.Text;
                if( dlg.ShowDialog() == DialogResult.OK ) {
                    txtText.Text = dlg.EditedText;
                }
            }
        }

        private void macro_Click( object e, EventArgs m ) {            
            string text = null;

            // Inserted text comes from the menu item's Tag: a Macro gives its QuotedName, a string
            // pair gives its Value, and no Tag gives the item's caption. A Tag of any other type
            // leaves text null, so nothing is inserted.
            if( e is ToolStripMenuItem ) {
                object tag = ( (ToolStripMenuItem)e ).Tag;
                if( tag != null ) {
                    if( ( (ToolStripMenuItem)e ).Tag is Macro ) {
                        text = ( (Macro)( (ToolStripMenuItem)e ).Tag ).QuotedName;
                    } else if( ( (ToolStripMenuItem)e ).Tag is KeyValuePair<string, string> ) {
                        text = ( (KeyValuePair<string, string>)( (ToolStripMenuItem)e ).Tag ).Value;
                    }
                } else {
                    text = ( (ToolStripMenuItem)e ).Text;
                }
                if( !string.IsNullOrEmpty( text ) ) {
                    // The new text replaces the current selection. The caret position after it is
                    // saved and restored around Focus so that focusing the box does not move it.
                    txtText.SelectedText = text;
                    int selStart = txtText.SelectionStart;
                    int selLength = txtText.SelectionLength;

                    txtText.Focus();
                    txtText.SelectionStart = selStart;
                    txtText.SelectionLength = selLength;
                }
            }

        }

        /// <summary>
        /// Double-clicking the text box opens the same editor as the Text button.
        /// </summary>
        private void txt_DoubleClick( object e, EventArgs m ) {
            txtEditBtn_Click( this, new EventArgs() );
        }

        private void settingsBtn_abs_Click( object e, EventArgs m ) {
            // Same dialog as the advanced-edit button, but opened directly on its position tab.
            using( WatermarkTextForm4 dlg = new WatermarkTextForm4( wm, cfg ) ) {
                dlg.ShowPositionTab();
                dlg.ShowDialog();                
                ResetGUIData();
            }
        }

        #region Служебные функции

        /// <summary>
        /// Освобождение всех используемых ресурсов.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent() {
            this.txtText = new System.Windows.Forms.TextBox();
            this.lblText = new System.Windows.Forms.Label();
            this.fontLabel = new System.Windows.Forms.Label();
            this.backTrackbar = new System.Windows.Forms.TrackBar();
            this.backgroundTransparencyLabel = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.textGroup = new System.Windows.Forms.GroupBox();
            this.macrosBtn = new System.Windows.Forms.Button();
            this.fontPanel = new Bytescout.Watermarking.GUI.FontControl();
            this.colorPanel = new Bytescout.Watermarking.GUI.ColorControl();
            this.bkGroup = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.colorBackLabel = new System.Windows.Forms.Label();
            this.colorBackPanel = new Bytescout.Watermarking.GUI.ColorControl();
            this.placementGroup = new System.Windows.Forms.GroupBox();
            this.absolutePositioningChk = new System.Windows.Forms.CheckBox();
            this.absolutePositioningBtn = new System.Windows.Forms.Button();
            this.placementControl = new Bytescout.Watermarking.GUI.PlacementControl();
            this.placementCbo = new System.Windows.Forms.ComboBox();
            ( (System.ComponentModel.ISupportInitialize)( this.backTrackbar ) ).BeginInit();
            this.textGroup.SuspendLayout();
            this.bkGroup.SuspendLayout();
            this.placementGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtText
            // 
            this.txtText.AcceptsReturn = true;
            this.txtText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtText.Location = new System.Drawing.Point( 85, 16 );
            this.txtText.Margin = new System.Windows.Forms.Padding( 3, 10, 6, 3 );
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtText.Size = new System.Drawing.Size( 210, 36 );
            this.txtText.TabIndex = 0;
            this.txtText.DoubleClick += new System.EventHandler( this.txt_DoubleClick );
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point( 6, 58 );
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size( 73, 23 );
            this.lblText.TabIndex = 28;
            this.lblText.Text = "Шрифт";
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // fontLabel
            // 
            this.fontLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.fontLabel.Location = new System.Drawing.Point( 216, 58 );
            this.fontLabel.Name = "fontLabel";
            this.fontLabel.Size = new System.Drawing.Size( 50, 23 );
            this.fontLabel.TabIndex = 33;
            this.fontLabel.Text = "Колір";
            this.fontLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // backTrackbar
            // 
            this.backTrackbar.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.backTrackbar.AutoSize = false;
            this.backTrackbar.Location = new System.Drawing.Point( 76, 41 );
            this.backTrackbar.Maximum = 100;
            this.backTrackbar.Name = "backTrackbar";
            this.backTrackbar.Size = new System.Drawing.Size( 161, 24 );
            this.backTrackbar.TabIndex = 0;
            this.backTrackbar.TickFrequency = 5;
            this.backTrackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // backgroundTransparencyLabel
            // 
            this.backgroundTransparencyLabel.Location = new System.Drawing.Point( 6, 71 );
            this.backgroundTransparencyLabel.Name = "backgroundTransparencyLabel";
            this.backgroundTransparencyLabel.Size = new System.Drawing.Size( 73, 23 );
            this.backgroundTransparencyLabel.TabIndex = 31;
            this.backgroundTransparencyLabel.Text = "Колір";
            this.backgroundTransparencyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // okBtn
            // 
            this.okBtn.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.okBtn.Location = new System.Drawing.Point( 161, 298 );
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size( 146, 23 );
            this.okBtn.TabIndex = 3;
            this.okBtn.Text = "Редагувати додатково...";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler( this.okBtn_Click );
            // 
            // textGroup
            // 
            this.textGroup.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.textGroup.Controls.Add( this.macrosBtn );
            this.textGroup.Controls.Add( this.txtText );
            this.textGroup.Controls.Add( this.lblText );
            this.textGroup.Controls.Add( this.fontPanel );
            this.textGroup.Controls.Add( this.colorPanel );
            this.textGroup.Controls.Add( this.fontLabel );
            this.textGroup.Location = new System.Drawing.Point( 3, 3 );
            this.textGroup.Name = "textGroup";
            this.textGroup.Size = new System.Drawing.Size( 304, 91 );
            this.textGroup.TabIndex = 0;
            this.textGroup.TabStop = false;
            this.textGroup.Text = "Текст";
            // 
            // macrosBtn
            // 
            this.macrosBtn.Location = new System.Drawing.Point( 6, 19 );
            this.macrosBtn.Name = "macrosBtn";
            this.macrosBtn.Size = new System.Drawing.Size( 73, 23 );
            this.macrosBtn.TabIndex = 34;
            this.macrosBtn.Text = "Текст";
            this.macrosBtn.UseVisualStyleBackColor = true;
            this.macrosBtn.Click += new System.EventHandler( this.txtEditBtn_Click );
            // 
            // fontPanel
            // 
            this.fontPanel.BackColor = System.Drawing.Color.White;
            this.fontPanel.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.fontPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.fontPanel.Location = new System.Drawing.Point( 85, 58 );
            this.fontPanel.Margin = new System.Windows.Forms.Padding( 3, 3, 6, 3 );
            this.fontPanel.Name = "fontPanel";
            this.fontPanel.Size = new System.Drawing.Size( 122, 23 );
            this.fontPanel.TabIndex = 1;
            // 
            // colorPanel
            // 
            this.colorPanel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.colorPanel.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.colorPanel.ForeColor = System.Drawing.Color.White;
            this.colorPanel.Location = new System.Drawing.Point( 272, 58 );
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new System.Drawing.Size( 23, 23 );
            this.colorPanel.TabIndex = 2;
            this.colorPanel.Text = "...";
            // 
            // bkGroup
            // 
            this.bkGroup.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.bkGroup.Controls.Add( this.label2 );
            this.bkGroup.Controls.Add( this.label1 );
            this.bkGroup.Controls.Add( this.colorBackLabel );
            this.bkGroup.Controls.Add( this.colorBackPanel );
            this.bkGroup.Controls.Add( this.backgroundTransparencyLabel );
            this.bkGroup.Controls.Add( this.backTrackbar );
            this.bkGroup.Location = new System.Drawing.Point( 3, 100 );
            this.bkGroup.Name = "bkGroup";
            this.bkGroup.Size = new System.Drawing.Size( 304, 105 );
            this.bkGroup.TabIndex = 1;
            this.bkGroup.TabStop = false;
            this.bkGroup.Text = "Підкладка";
            // 
            // label2
            // 
            this.label2.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.label2.Location = new System.Drawing.Point( 243, 45 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 55, 13 );
            this.label2.TabIndex = 39;
            this.label2.Text = "Невидим.";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point( 6, 45 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 64, 13 );
            this.label1.TabIndex = 38;
            this.label1.Text = "Прозорість:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // colorLabel
            // 
            this.colorBackLabel.AutoSize = true;
            this.colorBackLabel.Location = new System.Drawing.Point( 6, 22 );
            this.colorBackLabel.Name = "colorLabel";
            this.colorBackLabel.Size = new System.Drawing.Size( 72, 13 );
            this.colorBackLabel.TabIndex = 37;
            this.colorBackLabel.Text = "Підкладка";
            // 
            // colorBackPanel
            // 
            this.colorBackPanel.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.colorBackPanel.ForeColor = System.Drawing.Color.Black;
            this.colorBackPanel.Location = new System.Drawing.Point( 85, 71 );
            this.colorBackPanel.Name = "colorBackPanel";
            this.colorBackPanel.Size = new System.Drawing.Size( 23, 23 );
            this.colorBackPanel.TabIndex = 1;
            this.colorBackPanel.Text = "...";
            // 
            // placementGroup
            // 
            this.placementGroup.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.placementGroup.Controls.Add( this.absolutePositioningChk );
            this.placementGroup.Controls.Add( this.absolutePositioningBtn );
            this.placementGroup.Controls.Add( this.placementControl );
            this.placementGroup.Controls.Add( this.placementCbo );
            this.placementGroup.Location = new System.Drawing.Point( 3, 211 );
            this.placementGroup.Name = "placementGroup";
            this.placementGroup.Size = new System.Drawing.Size( 304, 77 );
            this.placementGroup.TabIndex = 4;
            this.placementGroup.TabStop = false;
            this.placementGroup.Text = "Розміщення";
            // 
            // absolutePositioningChk
            // 
            this.absolutePositioningChk.Location = new System.Drawing.Point( 60, 47 );
            this.absolutePositioningChk.Name = "absolutePositioningChk";
            this.absolutePositioningChk.Size = new System.Drawing.Size( 92, 17 );
            this.absolutePositioningChk.TabIndex = 2;
            this.absolutePositioningChk.Text = "Координати";
            this.absolutePositioningChk.UseVisualStyleBackColor = true;
            // 
            // absolutePositioningBtn
            // 
            this.absolutePositioningBtn.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.absolutePositioningBtn.Location = new System.Drawing.Point( 158, 43 );
            this.absolutePositioningBtn.Name = "absolutePositioningBtn";
            this.absolutePositioningBtn.Size = new System.Drawing.Size( 140, 23 );
            this.absolutePositioningBtn.TabIndex = 3;
            this.absolutePositioningBtn.Text = "Точне встановлення";
            this.absolutePositioningBtn.UseVisualStyleBackColor = true;
            this.absolutePositioningBtn.Click += new System.EventHandler( this.settingsBtn_abs_Click );
            // 
            // placementControl
            // 
            this.placementControl.Location = new System.Drawing.Point( 9, 19 );
            this.placementControl.Name = "placementControl";
            this.placementControl.Size = new System.Drawing.Size( 45, 45 );
            this.placementControl.TabIndex = 0;
            // 
            // placementCbo
            // 
            this.placementCbo.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.placementCbo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.placementCbo.FormattingEnabled = true;
            this.placementCbo.Location = new System.Drawing.Point( 60, 19 );
            this.placementCbo.Name = "placementCbo";
            this.placementCbo.Size = new System.Drawing.Size( 238, 21 );
            this.placementCbo.TabIndex = 1;
            // 
            // TextAnnotationOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.placementGroup );
            this.Controls.Add( this.bkGroup );
            this.Controls.Add( this.textGroup );
            this.Controls.Add( this.okBtn );
            this.Name = "TextWatermarkingOptions";
            this.Size = new System.Drawing.Size( 310, 324 );
            ( (System.ComponentModel.ISupportInitialize)( this.backTrackbar ) ).EndInit();
            this.textGroup.ResumeLayout( false );
            this.textGroup.PerformLayout();
            this.bkGroup.ResumeLayout( false );
            this.bkGroup.PerformLayout();
            this.placementGroup.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
