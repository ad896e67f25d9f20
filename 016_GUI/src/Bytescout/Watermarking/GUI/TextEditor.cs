/*
 * Provides an editing form for watermark text, with toolbar drop-downs that insert system
 * variables, macro names and symbol characters at the caret. The constructor builds these menus
 * from a fixed variable list, the shared macro collection and a symbol list. It also restores the
 * saved window bounds and maximized state from the application config, then hooks the size,
 * location and idle events. Each insertable menu item goes through one click handler, which picks
 * the string to insert from the item's Tag. The Preview button pushes the edited text into the
 * watermark through reflection, runs the shared preview handler, and then puts the old text back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Timer=System.Windows.Forms.Timer;

namespace Bytescout.Watermarking.GUI
{
   public class TextEditor : Form
   {
      /// <summary>
      /// The watermark being edited may be null; in that case Preview stays disabled and its click
      /// does nothing.
      /// </summary>
      private readonly WatermarkBase _watermark;
      private IContainer components;
      private ToolStrip _toolStrip;
      private ToolStripDropDownButton systemVariablesToolStripDropDownButton;
      private ToolStripDropDownButton macrosToolStripDropDownButton;
      private ToolStripDropDownButton symbolsToolStripDropDownButton;
      private Button buttonCancel;
      private Button buttonOK;
      private Panel panelButtons;
      private TextBox _textBox;
      private Button buttonPreview;

      /// <summary>
      /// Reads and writes the text box content directly, so callers set it before showing the form
      /// and read it back afterwards.
      /// </summary>
      public string EditedText
      {
         get { return _textBox.Text; }
         set { _textBox.Text = value; }
      }

      public TextEditor(WatermarkBase watermark)
      {
         this._watermark = watermark;
         InitializeComponent();

         Startup.Translator.LocalizeForm(this);

         systemVariablesToolStripDropDownButton.Text = Startup.Translator.GetString("Button_SystemVariables", "System Variables");
         macrosToolStripDropDownButton.Text = Startup.Translator.GetString("Button_Macros", "Macros");
         symbolsToolStripDropDownButton.Text = Startup.Translator.GetString("Button_Symbols", "Symbols");


         // The key is the menu caption and the value is the inserted text. An Environment.NewLine
         // key marks a separator rather than an item, so its empty value is never used.
         var systemVariables = new[]
                     {
                        new KeyValuePair<string, string>("$PageIndex", "$PageIndex"),
                        new KeyValuePair<string, string>(Environment.NewLine, ""),
                        new KeyValuePair<string, string>("$PageCount", "$PageCount"),
                        new KeyValuePair<string, string>("$FileNumber", "$FileNumber"),
                        new KeyValuePair<string, string>("$FileCount", "$FileCount"),
                        new KeyValuePair<string, string>("$FileName", "$FileName"),
                        new KeyValuePair<string, string>(Environment.NewLine, ""),
                        new KeyValuePair<string, string>("$AuthorName", "$AuthorName"),
                        new KeyValuePair<string, string>("$DocumentTitle", "$DocumentTitle"),
                        new KeyValuePair<string, string>("$DocumentKeywords", "$DocumentKeywords"),
                        new KeyValuePair<string, string>("$DocumentSubject", "$DocumentSubject"),
                        new KeyValuePair<string, string>("$CurrentDate", "$CurrentDate")
                     };
         foreach (var item in systemVariables)
         {
            if (item.Key == Environment.NewLine) systemVariablesToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            else
            {
               // The whole pair is stored in Tag so the click handler can tell variables apart
               // from macros and insert the pair's Value.
               var tm = new ToolStripMenuItem(item.Key, null, toolStripItem_Click)
                           {
                              Tag = item
                           };
               systemVariablesToolStripDropDownButton.DropDownItems.Add(tm);
            }
         }

         // create groups for macros
         var groupNames = new Dictionary<string, string>();
         // The dictionary serves as a set: assigning by key keeps one entry per distinct Group, so
         // duplicate groups collapse without an exception.
         foreach (var macro in Macros.MacrosCollection)
            groupNames[macro.Group] = "";

         // create menu items for macros
         foreach (var group in groupNames)
         {
            var tsm = new ToolStripMenuItem(group.Key);
            // Scans the whole collection once per group so each macro lands under its own group
            // submenu; the cost is groups times macros.
            foreach (var macro in Macros.MacrosCollection)
            {
               if (macro.Group == group.Key)
               {
                  var tsi = new ToolStripMenuItem(macro.Name, null, toolStripItem_Click) {Tag = macro};
                  tsm.DropDownItems.Add(tsi);
                  // Quoted macro names also feed the text box's Suggest auto-complete list.
                  _textBox.AutoCompleteCustomSource.Add(macro.QuotedName);
               }
            }

            macrosToolStripDropDownButton.DropDownItems.Add(tsm);
         }

         // These items are drawn in Wingdings. The menu shows that font's glyphs, but the raw
         // character is what gets inserted into the text box.
         var symbols = new[]
                     {
                        "˹","˺","Ⱦ","ʾ","˾","ʼ","˼",
                        "Ϣ","϶","Π","Ш","ϴ","ϰ","Ѧ",
                        "ל","פ","ף","ע","ץ","ӧ","ӳ",
                        "ӷ","ӯ","Ӽ","Ӹ","ӿ"
                     };

         // One Font instance is shared by all symbol items.
         Font font = new Font("Wingdings", 12);
         foreach (var s in symbols)
         {
            var tsi = new ToolStripMenuItem(s, null, toolStripItem_Click);
            tsi.Font = font;
            symbolsToolStripDropDownButton.DropDownItems.Add(tsi);
         }

         Rectangle placement = Startup.AppConfig.TextEditorPlacement;
         // Rectangle.Empty means no placement has been saved yet, so the form centers on its
         // parent. Otherwise the saved bounds override the Manual start position set in
         // InitializeComponent.
         if (placement == Rectangle.Empty) StartPosition = FormStartPosition.CenterParent;
         else Bounds = placement;
         if (Startup.AppConfig.IsTextEditorMaximized) WindowState = FormWindowState.Maximized;

         // These handlers are attached after the bounds are applied, so restoring the placement
         // does not write back to the config during construction.
         SizeChanged += TextEditor_SizeChanged;
         LocationChanged += TextEditor_LocationChanged;

         // Application.Idle is a static event, so Dispose must unhook it or the form stays
         // referenced.
         Application.Idle += Application_Idle;
      }

      private void Application_Idle(object sender, EventArgs e)
      {
         buttonPreview.Enabled = _watermark != null;
      }

      /// <summary>
      /// Picks the string to insert: a Macro gives its QuotedName, a variable pair gives its Value,
      /// and an untagged symbol item gives its caption. Other senders insert nothing.
      /// </summary>
      private void toolStripItem_Click(object sender, EventArgs e)
      {
         string s = null;
         if (sender is ToolStripMenuItem)
         {
            if (((ToolStripMenuItem) sender).Tag is Macro)
            {
               s = ((Macro) ((ToolStripMenuItem) sender).Tag).QuotedName;
            }
            else if (((ToolStripMenuItem) sender).Tag is KeyValuePair<string, string>)
            {
               s = ((KeyValuePair<string, string>) ((ToolStripMenuItem) sender).Tag).Value;
            }
            else if (((ToolStripMenuItem) sender).Tag == null)
            {
               s = ((ToolStripMenuItem) sender).Text;
            }
         }

         if (!string.IsNullOrEmpty(s))
         {
            // Replacing SelectedText inserts at the caret or overwrites the current selection. The
            // resulting selection is captured and reapplied after Focus, so the caret ends up
            // where the insertion left it.
            _textBox.SelectedText = s;
            int start = _textBox.SelectionStart;
            int len = _textBox.SelectionLength;
            _textBox.Focus();
            _textBox.SelectionStart = start;
            _textBox.SelectionLength = len;
         }
      }

      private void TextEditor_SizeChanged(object sender, EventArgs e)
      {
         Config c = Startup.AppConfig;
         // Records the maximized state and keeps only the normal-state bounds, so restoring from
         // maximized reuses the last normal size.
         c.IsTextEditorMaximized = WindowState == FormWindowState.Maximized;
         if (WindowState != FormWindowState.Maximized) Startup.AppConfig.TextEditorPlacement = Bounds;
      }

      private void TextEditor_LocationChanged(object sender, EventArgs e)
      {
         // Bounds are never saved while maximized.
         if (WindowState != FormWindowState.Maximized) Startup.AppConfig.TextEditorPlacement = Bounds;
      }

      /// <summary>
      /// Any watermark type with a Text property gets the editor text for the duration of
      /// PreviewHandler. The previous text is then put back.
      /// </summary>
      private void buttonPreview_Click(object sender, EventArgs e)
      {
         var ev = Startup.PreviewHandler;
         if (ev != null && _watermark != null)
         {
            string text = null;
            // The property is found by name at runtime, so a watermark type without a public Text
            // property is previewed unchanged.
            var property = _watermark.GetType().GetProperty("Text");
            if (property != null)
            {
               text = (string) property.GetValue(_watermark, null);
               property.SetValue(_watermark, _textBox.Text, null);
            }

            Startup.PreviewHandler(this, EventArgs.Empty);

            // Puts back the text read before the preview whenever one was read.
            if (text != null) property.SetValue(_watermark, text, null);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // Unhooks the static Idle handler before disposing the child components.
            Application.Idle -= Application_Idle;
            if (components != null) components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Lays out the form: the toolbar at the top, the text box filling the middle, and a bottom
      /// panel holding Preview, OK and Cancel. OK and Cancel are the form's accept and cancel
      /// buttons and return their DialogResult.
      /// </summary>
      private void InitializeComponent()
      {
         var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (TextEditor));
         this._toolStrip = new System.Windows.Forms.ToolStrip();
         this.systemVariablesToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
         this.macrosToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
         this.symbolsToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.buttonOK = new System.Windows.Forms.Button();
         this.panelButtons = new System.Windows.Forms.Panel();
         this.buttonPreview = new System.Windows.Forms.Button();
         this._textBox = new System.Windows.Forms.TextBox();
         this._toolStrip.SuspendLayout();
         this.panelButtons.SuspendLayout();
         this.SuspendLayout();
         // 
         // toolStrip
         // 
         this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemVariablesToolStripDropDownButton,
            this.macrosToolStripDropDownButton,
            this.symbolsToolStripDropDownButton});
         this._toolStrip.Location = new System.Drawing.Point(0, 0);
         this._toolStrip.Name = "_toolStrip";
         this._toolStrip.Size = new System.Drawing.Size(581, 25);
         this._toolStrip.TabIndex = 0;
         this._toolStrip.Text = "toolStrip1";
         // 
         // systemVariablesToolStripDropDownButton
         // 
         this.systemVariablesToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.systemVariablesToolStripDropDownButton.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("systemVariablesToolStripDropDownButton.Image")));
         this.systemVariablesToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.systemVariablesToolStripDropDownButton.Name = "systemVariablesToolStripDropDownButton";
         this.systemVariablesToolStripDropDownButton.Size = new System.Drawing.Size(91, 22);
         this.systemVariablesToolStripDropDownButton.Text = "System Variables";
         // 
         // macrosToolStripDropDownButton
         // 
         this.macrosToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.macrosToolStripDropDownButton.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("macrosToolStripDropDownButton.Image")));
         this.macrosToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.macrosToolStripDropDownButton.Name = "macrosToolStripDropDownButton";
         this.macrosToolStripDropDownButton.Size = new System.Drawing.Size(90, 22);
         this.macrosToolStripDropDownButton.Text = "Macros";
         // 
         // symbolsToolStripDropDownButton
         // 
         this.symbolsToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.symbolsToolStripDropDownButton.Image = ((System.Drawing.Image)(componentResourceManager.GetObject("symbolsToolStripDropDownButton.Image")));
         this.symbolsToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.symbolsToolStripDropDownButton.Name = "symbolsToolStripDropDownButton";
         this.symbolsToolStripDropDownButton.Size = new System.Drawing.Size(105, 22);
         this.symbolsToolStripDropDownButton.Text = "Special Symbols";
         // 
         // buttonCancel
         // 
         this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Location = new System.Drawing.Point(494, 10);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new System.Drawing.Size(75, 23);
         this.buttonCancel.TabIndex = 1;
         this.buttonCancel.Text = "Cancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         // 
         // buttonOK
         // 
         this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonOK.Location = new System.Drawing.Point(413, 10);
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Size = new System.Drawing.Size(75, 23);
         this.buttonOK.TabIndex = 2;
         this.buttonOK.Text = "OK";
         this.buttonOK.UseVisualStyleBackColor = true;
         // 
         // panelButtons
         // 
         this.panelButtons.Controls.Add(this.buttonPreview);
         this.panelButtons.Controls.Add(this.buttonCancel);
         this.panelButtons.Controls.Add(this.buttonOK);
         this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.panelButtons.Location = new System.Drawing.Point(0, 366);
         this.panelButtons.Name = "panelButtons";
         this.panelButtons.Size = new System.Drawing.Size(581, 45);
         this.panelButtons.TabIndex = 12;
         // 
         // buttonPreview
         // 
         this.buttonPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                           ((byte)(204)));
         this.buttonPreview.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.preview;
         this.buttonPreview.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.buttonPreview.Location = new System.Drawing.Point(12, 10);
         this.buttonPreview.Name = "buttonPreview";
         this.buttonPreview.Size = new System.Drawing.Size(190, 23);
         this.buttonPreview.TabIndex = 0;
         this.buttonPreview.Text = "Watermark Preview";
         this.buttonPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.buttonPreview.UseVisualStyleBackColor = true;
         this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
         // 
         // textBox
         // 
         this._textBox.AcceptsReturn = true;
         this._textBox.AcceptsTab = true;
         this._textBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
         this._textBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
         this._textBox.Dock = System.Windows.Forms.DockStyle.Fill;
         this._textBox.Location = new System.Drawing.Point(0, 25);
         this._textBox.Multiline = true;
         this._textBox.Name = "_textBox";
         this._textBox.Size = new System.Drawing.Size(581, 341);
         this._textBox.TabIndex = 0;
         // 
         // TextEditor
         // 
         this.AcceptButton = this.buttonOK;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.buttonCancel;
         this.ClientSize = new System.Drawing.Size(581, 411);
         this.Controls.Add(this._textBox);
         this.Controls.Add(this.panelButtons);
         this.Controls.Add(this._toolStrip);
         this.Name = "TextEditor";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "Enter Text";
         this._toolStrip.ResumeLayout(false);
         this._toolStrip.PerformLayout();
         this.panelButtons.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
