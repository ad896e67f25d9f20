using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class DocumentParserForm
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.Button btnFind;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.CheckBox caseSensitiveToolStripMenuItem;
    private System.Windows.Forms.CheckBox wordOnlyToolStripMenuitem;
    private System.Windows.Forms.Label searchLabel;
    private System.Windows.Forms.Panel pnlResults;
    private EditorTextBox rtbDocumentContent;
    private System.Windows.Forms.RichTextBox rtbService;
    private System.Windows.Forms.RichTextBox rtbResultAsCSV;
    private System.Windows.Forms.RichTextBox rtbResultAsJSON;
    private System.Windows.Forms.RichTextBox rtbResultAsXML;
    private System.Windows.Forms.RichTextBox rtbResultAsYAML;
    private System.Windows.Forms.RichTextBox rtbDocumentText;
    private System.Windows.Forms.RichTextBox rtbDocumentPath;
    private System.Windows.Forms.TabControl tabsResult;
    private System.Windows.Forms.TabControl tabsRight;
    private System.Windows.Forms.TabControl tabsLeft;
    private System.Windows.Forms.TabPage tabResultFields;
    private System.Windows.Forms.TabPage tabResults;
    private System.Windows.Forms.TabPage tabDocument;
    private System.Windows.Forms.TabPage tabService;
    private System.Windows.Forms.TabPage tabResultAsCSV;
    private System.Windows.Forms.TabPage tabResultAsJSON;
    private System.Windows.Forms.TabPage tabResultPanel;
    private System.Windows.Forms.TabPage tabResultAsXML;
    private System.Windows.Forms.TabPage tabResultAsYAML;
    private System.Windows.Forms.TabPage tabDocumentText;
    private System.Windows.Forms.TabPage tabDocumentPath;
    private System.Windows.Forms.TextBox txtPatternForSearch;
    private System.Windows.Forms.ToolStrip toolStripJSON;
    private System.Windows.Forms.ToolStrip toolStripDocument;
    private System.Windows.Forms.ToolStripMenuItem copyDocumentAsCSharpStringLiteralToolStrip;
    private System.Windows.Forms.ToolTip toolTipCopySave;
    private System.Windows.Forms.ToolStripMenuItem copyAsBase64ToolStrip;
    private System.Windows.Forms.ToolStripMenuItem copyDocumentAsBase64ToolStrip;
    private System.Windows.Forms.ToolStripMenuItem copyAsCSharpStringLiteralToolStripMenu;
    private System.Windows.Forms.ToolStripSplitButton btnCopyDocument;
    private System.Windows.Forms.ToolStripMenuItem copyAsSQLToolStrip;
    private System.Windows.Forms.ToolStripMenuItem copyDocumentAsSQLToolStrip;
    private System.Windows.Forms.ToolStripSplitButton btnCopyResult;

    private void InitializeComponent()
	{
	    components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentParserForm));
        
        this.tabsResult = new System.Windows.Forms.TabControl();
        this.tabResultFields = new System.Windows.Forms.TabPage();
        this.tabsRight = new System.Windows.Forms.TabControl();
        this.tabResultPanel = new System.Windows.Forms.TabPage();
        this.pnlResults = new System.Windows.Forms.Panel();
        this.tabResultAsCSV = new System.Windows.Forms.TabPage();
        this.rtbResultAsCSV = new System.Windows.Forms.RichTextBox();
        this.tabResultAsJSON = new System.Windows.Forms.TabPage();
        this.rtbResultAsJSON = new System.Windows.Forms.RichTextBox();
        this.tabResultAsYAML = new System.Windows.Forms.TabPage();
        this.rtbResultAsYAML = new System.Windows.Forms.RichTextBox();
        this.tabResultAsXML = new System.Windows.Forms.TabPage();
        this.rtbResultAsXML = new System.Windows.Forms.RichTextBox();
        this.tabDocument = new System.Windows.Forms.TabPage();
        this.searchLabel = new System.Windows.Forms.Label();
        this.btnFind = new System.Windows.Forms.Button();
        this.caseSensitiveToolStripMenuItem = new System.Windows.Forms.CheckBox();
        this.wordOnlyToolStripMenuitem = new System.Windows.Forms.CheckBox();
        this.txtPatternForSearch = new System.Windows.Forms.TextBox();
        this.rtbDocumentContent = new EditorTextBox();
        this.tabResults = new System.Windows.Forms.TabPage();
        this.tabsLeft = new System.Windows.Forms.TabControl();
        this.tabDocumentPath = new System.Windows.Forms.TabPage();
        this.toolStripJSON = new System.Windows.Forms.ToolStrip();
        this.btnCopyResult = new System.Windows.Forms.ToolStripSplitButton();
        this.copyAsCSharpStringLiteralToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.copyAsBase64ToolStrip = new System.Windows.Forms.ToolStripMenuItem();
        this.copyAsSQLToolStrip = new System.Windows.Forms.ToolStripMenuItem();
        this.rtbDocumentPath = new System.Windows.Forms.RichTextBox();
        this.tabDocumentText = new System.Windows.Forms.TabPage();
        this.toolStripDocument = new System.Windows.Forms.ToolStrip();
        this.btnCopyDocument = new System.Windows.Forms.ToolStripSplitButton();
        this.copyDocumentAsCSharpStringLiteralToolStrip = new System.Windows.Forms.ToolStripMenuItem();
        this.copyDocumentAsBase64ToolStrip = new System.Windows.Forms.ToolStripMenuItem();
        this.copyDocumentAsSQLToolStrip = new System.Windows.Forms.ToolStripMenuItem();
        this.rtbDocumentText = new System.Windows.Forms.RichTextBox();
        this.tabService = new System.Windows.Forms.TabPage();
        this.rtbService = new System.Windows.Forms.RichTextBox();
        this.btnClose = new System.Windows.Forms.Button();
        this.toolTipCopySave = new System.Windows.Forms.ToolTip(this.components);
        this.btnSave = new System.Windows.Forms.Button();
        this.tabsResult.SuspendLayout();
        this.tabResultFields.SuspendLayout();
        this.tabsRight.SuspendLayout();
        this.tabResultPanel.SuspendLayout();
        this.tabResultAsCSV.SuspendLayout();
        this.tabResultAsJSON.SuspendLayout();
        this.tabResultAsYAML.SuspendLayout();
        this.tabResultAsXML.SuspendLayout();
        this.tabDocument.SuspendLayout();
        this.tabResults.SuspendLayout();
        this.tabsLeft.SuspendLayout();
        this.tabDocumentPath.SuspendLayout();
        this.toolStripJSON.SuspendLayout();
        this.tabDocumentText.SuspendLayout();
        this.toolStripDocument.SuspendLayout();
        this.tabService.SuspendLayout();
        this.SuspendLayout();
        // 
        // tabsResult
        // 
        this.tabsResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.tabsResult.Controls.Add(this.tabResultFields);
        this.tabsResult.Controls.Add(this.tabDocument);
        this.tabsResult.Controls.Add(this.tabResults);
        this.tabsResult.Controls.Add(this.tabService);
        this.tabsResult.Location = new System.Drawing.Point(12, 12);
        this.tabsResult.Name = "tabsResult";
        this.tabsResult.SelectedIndex = 0;
        this.tabsResult.Size = new System.Drawing.Size(891, 567);
        this.tabsResult.TabIndex = 0;
        // 
        // tabResultFields
        // 
        this.tabResultFields.Controls.Add(this.tabsRight);
        this.tabResultFields.Location = new System.Drawing.Point(4, 22);
        this.tabResultFields.Name = "tabResultFields";
        this.tabResultFields.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultFields.Size = new System.Drawing.Size(883, 541);
        this.tabResultFields.TabIndex = 0;
        this.tabResultFields.Text = "Fields";
        this.tabResultFields.UseVisualStyleBackColor = true;
        // 
        // tabsRight
        // 
        this.tabsRight.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
        this.tabsRight.Controls.Add(this.tabResultPanel);
        this.tabsRight.Controls.Add(this.tabResultAsCSV);
        this.tabsRight.Controls.Add(this.tabResultAsJSON);
        this.tabsRight.Controls.Add(this.tabResultAsYAML);
        this.tabsRight.Controls.Add(this.tabResultAsXML);
        this.tabsRight.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabsRight.Location = new System.Drawing.Point(3, 3);
        this.tabsRight.Name = "tabsRight";
        this.tabsRight.SelectedIndex = 0;
        this.tabsRight.Size = new System.Drawing.Size(877, 535);
        this.tabsRight.TabIndex = 1;
        // 
        // tabResultPanel
        // 
        this.tabResultPanel.AutoScroll = true;
        this.tabResultPanel.Controls.Add(this.pnlResults);
        this.tabResultPanel.Location = new System.Drawing.Point(4, 25);
        this.tabResultPanel.Name = "tabPage1";
        this.tabResultPanel.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultPanel.Size = new System.Drawing.Size(869, 506);
        this.tabResultPanel.TabIndex = 0;
        this.tabResultPanel.Text = "Results";
        this.tabResultPanel.UseVisualStyleBackColor = true;
        // 
        // pnlResults
        // 
        this.pnlResults.AutoSize = true;
        this.pnlResults.Location = new System.Drawing.Point(6, 6);
        this.pnlResults.Name = "pnlResults";
        this.pnlResults.Size = new System.Drawing.Size(500, 172);
        this.pnlResults.TabIndex = 0;
        // 
        // tabResultAsCSV
        // 
        this.tabResultAsCSV.Controls.Add(this.rtbResultAsCSV);
        this.tabResultAsCSV.Location = new System.Drawing.Point(4, 25);
        this.tabResultAsCSV.Name = "tabResultAsCSV";
        this.tabResultAsCSV.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultAsCSV.Size = new System.Drawing.Size(869, 506);
        this.tabResultAsCSV.TabIndex = 4;
        this.tabResultAsCSV.Text = "CSV";
        this.tabResultAsCSV.UseVisualStyleBackColor = true;
        // 
        // rtbResultAsCSV
        // 
        this.rtbResultAsCSV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbResultAsCSV.DetectUrls = false;
        this.rtbResultAsCSV.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbResultAsCSV.Location = new System.Drawing.Point(0, 0);
        this.rtbResultAsCSV.Name = "rtbResultAsCSV";
        this.rtbResultAsCSV.ReadOnly = true;
        this.rtbResultAsCSV.Size = new System.Drawing.Size(874, 519);
        this.rtbResultAsCSV.TabIndex = 3;
        this.rtbResultAsCSV.Text = "";
        this.rtbResultAsCSV.WordWrap = false;
        // 
        // tabResultAsJSON
        // 
        this.tabResultAsJSON.Controls.Add(this.rtbResultAsJSON);
        this.tabResultAsJSON.Location = new System.Drawing.Point(4, 25);
        this.tabResultAsJSON.Name = "tabResultAsJSON";
        this.tabResultAsJSON.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultAsJSON.Size = new System.Drawing.Size(869, 506);
        this.tabResultAsJSON.TabIndex = 1;
        this.tabResultAsJSON.Text = "JSON";
        this.tabResultAsJSON.UseVisualStyleBackColor = true;
        // 
        // rtbResultAsJSON
        // 
        this.rtbResultAsJSON.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbResultAsJSON.DetectUrls = false;
        this.rtbResultAsJSON.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbResultAsJSON.Location = new System.Drawing.Point(0, 0);
        this.rtbResultAsJSON.Name = "rtbResultAsJSON";
        this.rtbResultAsJSON.ReadOnly = true;
        this.rtbResultAsJSON.Size = new System.Drawing.Size(874, 519);
        this.rtbResultAsJSON.TabIndex = 0;
        this.rtbResultAsJSON.Text = "";
        this.rtbResultAsJSON.WordWrap = false;
        // 
        // tabResultAsYAML
        // 
        this.tabResultAsYAML.Controls.Add(this.rtbResultAsYAML);
        this.tabResultAsYAML.Location = new System.Drawing.Point(4, 25);
        this.tabResultAsYAML.Name = "tabResultAsYAML";
        this.tabResultAsYAML.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultAsYAML.Size = new System.Drawing.Size(869, 506);
        this.tabResultAsYAML.TabIndex = 2;
        this.tabResultAsYAML.Text = "YAML";
        this.tabResultAsYAML.UseVisualStyleBackColor = true;
        // 
        // rtbResultAsYAML
        // 
        this.rtbResultAsYAML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbResultAsYAML.DetectUrls = false;
        this.rtbResultAsYAML.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbResultAsYAML.Location = new System.Drawing.Point(0, 0);
        this.rtbResultAsYAML.Name = "rtbResultAsYAML";
        this.rtbResultAsYAML.ReadOnly = true;
        this.rtbResultAsYAML.Size = new System.Drawing.Size(874, 519);
        this.rtbResultAsYAML.TabIndex = 1;
        this.rtbResultAsYAML.Text = "";
        this.rtbResultAsYAML.WordWrap = false;
        // 
        // tabResultAsXML
        // 
        this.tabResultAsXML.Controls.Add(this.rtbResultAsXML);
        this.tabResultAsXML.Location = new System.Drawing.Point(4, 25);
        this.tabResultAsXML.Name = "tabResultAsXML";
        this.tabResultAsXML.Padding = new System.Windows.Forms.Padding(3);
        this.tabResultAsXML.Size = new System.Drawing.Size(869, 506);
        this.tabResultAsXML.TabIndex = 3;
        this.tabResultAsXML.Text = "XML";
        this.tabResultAsXML.UseVisualStyleBackColor = true;
        // 
        // rtbResultAsXML
        // 
        this.rtbResultAsXML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbResultAsXML.DetectUrls = false;
        this.rtbResultAsXML.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbResultAsXML.Location = new System.Drawing.Point(0, 0);
        this.rtbResultAsXML.Name = "rtbResultAsXML";
        this.rtbResultAsXML.ReadOnly = true;
        this.rtbResultAsXML.Size = new System.Drawing.Size(874, 519);
        this.rtbResultAsXML.TabIndex = 2;
        this.rtbResultAsXML.Text = "";
        this.rtbResultAsXML.WordWrap = false;
        // 
        // tabDocument
        // 
        this.tabDocument.Controls.Add(this.searchLabel);
        this.tabDocument.Controls.Add(this.btnFind);
        this.tabDocument.Controls.Add(this.caseSensitiveToolStripMenuItem);
        this.tabDocument.Controls.Add(this.wordOnlyToolStripMenuitem);
        this.tabDocument.Controls.Add(this.txtPatternForSearch);
        this.tabDocument.Controls.Add(this.rtbDocumentContent);
        this.tabDocument.Location = new System.Drawing.Point(4, 22);
        this.tabDocument.Name = "tabDocument";
        this.tabDocument.Padding = new System.Windows.Forms.Padding(3);
        this.tabDocument.Size = new System.Drawing.Size(883, 541);
        this.tabDocument.TabIndex = 2;
        this.tabDocument.Text = "Document";
        this.tabDocument.UseVisualStyleBackColor = true;
        // 
        // searchLabel
        // 
        this.searchLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.searchLabel.AutoSize = true;
        this.searchLabel.Location = new System.Drawing.Point(430, 10);
        this.searchLabel.Name = "lblSearch";
        this.searchLabel.Size = new System.Drawing.Size(27, 13);
        this.searchLabel.TabIndex = 6;
        this.searchLabel.Text = "Find";
        // 
        // btnFind
        // 
        this.btnFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btnFind.Location = new System.Drawing.Point(791, 5);
        this.btnFind.Name = "btnOk";
        this.btnFind.Size = new System.Drawing.Size(86, 23);
        this.btnFind.TabIndex = 3;
        this.btnFind.Text = "Find";
        this.toolTipCopySave.SetToolTip(this.btnFind, "F3");
        this.btnFind.UseVisualStyleBackColor = true;
        this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
        // 
        // caseSensitiveToolStripMenuItem
        // 
        this.caseSensitiveToolStripMenuItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.caseSensitiveToolStripMenuItem.AutoSize = true;
        this.caseSensitiveToolStripMenuItem.Location = new System.Drawing.Point(702, 9);
        this.caseSensitiveToolStripMenuItem.Name = "caseSensitiveToolStripMenuItem";
        this.caseSensitiveToolStripMenuItem.Size = new System.Drawing.Size(83, 17);
        this.caseSensitiveToolStripMenuItem.TabIndex = 2;
        this.caseSensitiveToolStripMenuItem.Text = "Match case";
        this.caseSensitiveToolStripMenuItem.UseVisualStyleBackColor = true;
        // 
        // wordOnlyToolStripMenuitem
        // 
        this.wordOnlyToolStripMenuitem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.wordOnlyToolStripMenuitem.AutoSize = true;
        this.wordOnlyToolStripMenuitem.Location = new System.Drawing.Point(602, 9);
        this.wordOnlyToolStripMenuitem.Name = "wordOnlyToolStripMenuitem";
        this.wordOnlyToolStripMenuitem.Size = new System.Drawing.Size(94, 17);
        this.wordOnlyToolStripMenuitem.TabIndex = 1;
        this.wordOnlyToolStripMenuitem.Text = "Match whole word";
        this.wordOnlyToolStripMenuitem.UseVisualStyleBackColor = true;
        // 
        // txtPatternForSearch
        // 
        this.txtPatternForSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.txtPatternForSearch.Location = new System.Drawing.Point(463, 7);
        this.txtPatternForSearch.Name = "txtPatternForSearch";
        this.txtPatternForSearch.Size = new System.Drawing.Size(133, 20);
        this.txtPatternForSearch.TabIndex = 0;
        this.txtPatternForSearch.TextChanged += new System.EventHandler(this.txtPatternForSearch_TextChanged);
        // 
        // rtbDocumentContent
        // 
        this.rtbDocumentContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbDocumentContent.DetectUrls = false;
        this.rtbDocumentContent.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbDocumentContent.Location = new System.Drawing.Point(6, 33);
        this.rtbDocumentContent.Name = "rtbDetailedTemplate";
        this.rtbDocumentContent.ReadOnly = true;
        this.rtbDocumentContent.Size = new System.Drawing.Size(871, 502);
        this.rtbDocumentContent.TabIndex = 4;
        this.rtbDocumentContent.Text = "";
        this.rtbDocumentContent.WordWrap = false;
        // 
        // tabResults
        // 
        this.tabResults.Controls.Add(this.tabsLeft);
        this.tabResults.Location = new System.Drawing.Point(4, 22);
        this.tabResults.Name = "tabResults";
        this.tabResults.Padding = new System.Windows.Forms.Padding(3);
        this.tabResults.Size = new System.Drawing.Size(883, 541);
        this.tabResults.TabIndex = 1;
        this.tabResults.Text = "Results";
        this.tabResults.UseVisualStyleBackColor = true;
        // 
        // tabsLeft
        // 
        this.tabsLeft.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
        this.tabsLeft.Controls.Add(this.tabDocumentPath);
        this.tabsLeft.Controls.Add(this.tabDocumentText);
        this.tabsLeft.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabsLeft.Location = new System.Drawing.Point(3, 3);
        this.tabsLeft.Name = "tabsLeft";
        this.tabsLeft.SelectedIndex = 0;
        this.tabsLeft.Size = new System.Drawing.Size(877, 535);
        this.tabsLeft.TabIndex = 2;
        // 
        // tabDocumentPath
        // 
        this.tabDocumentPath.Controls.Add(this.toolStripJSON);
        this.tabDocumentPath.Controls.Add(this.rtbDocumentPath);
        this.tabDocumentPath.Location = new System.Drawing.Point(4, 25);
        this.tabDocumentPath.Name = "tabPage5";
        this.tabDocumentPath.Padding = new System.Windows.Forms.Padding(3);
        this.tabDocumentPath.Size = new System.Drawing.Size(869, 506);
        this.tabDocumentPath.TabIndex = 0;
        this.tabDocumentPath.Text = "YAML";
        this.tabDocumentPath.UseVisualStyleBackColor = true;
        // 
        // toolStripJSON
        // 
        this.toolStripJSON.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.toolStripJSON.AutoSize = false;
        this.toolStripJSON.CanOverflow = false;
        this.toolStripJSON.Dock = System.Windows.Forms.DockStyle.None;
        this.toolStripJSON.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolStripJSON.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCopyResult});
        this.toolStripJSON.Location = new System.Drawing.Point(682, 3);
        this.toolStripJSON.Name = "toolStripJSON";
        this.toolStripJSON.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
        this.toolStripJSON.Size = new System.Drawing.Size(165, 25);
        this.toolStripJSON.TabIndex = 2;
        this.toolStripJSON.Text = "toolStrip2";
        // 
        // btnCopyResult
        // 
        this.btnCopyResult.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.btnCopyResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnCopyResult.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyAsCSharpStringLiteralToolStripMenu,
            this.copyAsBase64ToolStrip,
            this.copyAsSQLToolStrip});
        this.btnCopyResult.Image = (System.Drawing.Image)(resources.GetObject("btnCopyResult.Image"));
        this.btnCopyResult.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnCopyResult.Name = "btnCopyResult";
        this.btnCopyResult.Size = new System.Drawing.Size(120, 22);
        this.btnCopyResult.Text = "Copy";
        this.btnCopyResult.ToolTipText = "Copy escaped JSON";
        this.btnCopyResult.ButtonClick += new System.EventHandler(this.btnCopyResult_ButtonClick);
        // 
        // copyAsCSharpStringLiteralToolStripMenu
        // 
        this.copyAsCSharpStringLiteralToolStripMenu.Name = "copyAsCSharpStringLiteralToolStripMenu";
        this.copyAsCSharpStringLiteralToolStripMenu.Size = new System.Drawing.Size(223, 22);
        this.copyAsCSharpStringLiteralToolStripMenu.Text = "Copy as C# literal";
        this.copyAsCSharpStringLiteralToolStripMenu.Click += new System.EventHandler(this.copyTemplateAsCSharpStringLiteralToolStripMenuItem_Click);
        // 
        // copyAsBase64ToolStripMenuItem
        // 
        this.copyAsBase64ToolStrip.Name = "copyAsBase64ToolStripMenuItem";
        this.copyAsBase64ToolStrip.Size = new System.Drawing.Size(223, 22);
        this.copyAsBase64ToolStrip.Text = "Copy as Base64";
        this.copyAsBase64ToolStrip.Click += new System.EventHandler(this.copyTemplateAsBase64ToolStripMenuItem_Click);
        // 
        // copyAsSQLToolStripMenu
        // 
        this.copyAsSQLToolStrip.Name = "copyAsSQLToolStripMenu";
        this.copyAsSQLToolStrip.Size = new System.Drawing.Size(223, 22);
        this.copyAsSQLToolStrip.Text = "Copy as SQL";
        this.copyAsSQLToolStrip.Click += new System.EventHandler(this.copyTemplateAsSQLToolStripMenuItem_Click);
        // 
        // rtbDocumentPath
        // 
        this.rtbDocumentPath.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbDocumentPath.DetectUrls = false;
        this.rtbDocumentPath.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbDocumentPath.Location = new System.Drawing.Point(0, 0);
        this.rtbDocumentPath.Name = "rtbDocumentPath";
        this.rtbDocumentPath.ReadOnly = true;
        this.rtbDocumentPath.Size = new System.Drawing.Size(867, 504);
        this.rtbDocumentPath.TabIndex = 1;
        this.rtbDocumentPath.Text = "";
        this.rtbDocumentPath.WordWrap = false;
        // 
        // tabDocumentText
        // 
        this.tabDocumentText.Controls.Add(this.toolStripDocument);
        this.tabDocumentText.Controls.Add(this.rtbDocumentText);
        this.tabDocumentText.Location = new System.Drawing.Point(4, 25);
        this.tabDocumentText.Name = "tabDocumentText";
        this.tabDocumentText.Padding = new System.Windows.Forms.Padding(3);
        this.tabDocumentText.Size = new System.Drawing.Size(869, 506);
        this.tabDocumentText.TabIndex = 1;
        this.tabDocumentText.Text = "JSON";
        this.tabDocumentText.UseVisualStyleBackColor = true;
        // 
        // toolStripDocument
        // 
        this.toolStripDocument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.toolStripDocument.AutoSize = false;
        this.toolStripDocument.CanOverflow = false;
        this.toolStripDocument.Dock = System.Windows.Forms.DockStyle.None;
        this.toolStripDocument.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolStripDocument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCopyDocument});
        this.toolStripDocument.Location = new System.Drawing.Point(706, 3);
        this.toolStripDocument.Name = "toolStripDocument";
        this.toolStripDocument.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
        this.toolStripDocument.Size = new System.Drawing.Size(165, 25);
        this.toolStripDocument.TabIndex = 3;
        this.toolStripDocument.Text = "toolStrip2";
        // 
        // btnCopyDocument
        // 
        this.btnCopyDocument.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.btnCopyDocument.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnCopyDocument.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyDocumentAsCSharpStringLiteralToolStrip,
            this.copyDocumentAsBase64ToolStrip,
            this.copyDocumentAsSQLToolStrip});
        this.btnCopyDocument.Image = (System.Drawing.Image)(resources.GetObject("btnCopyDocument.Image"));
        this.btnCopyDocument.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnCopyDocument.Name = "btnCopyDocument";
        this.btnCopyDocument.Size = new System.Drawing.Size(120, 22);
        this.btnCopyDocument.Text = "Copy";
        this.btnCopyDocument.ToolTipText = "Copy escaped JSON";
        this.btnCopyDocument.ButtonClick += new System.EventHandler(this.btnCopyResult_ButtonClick);
        // 
        // copyDocumentAsCSharpStringLiteralToolStrip
        // 
        this.copyDocumentAsCSharpStringLiteralToolStrip.Name = "copyDocumentAsCSharpStringLiteralToolStrip";
        this.copyDocumentAsCSharpStringLiteralToolStrip.Size = new System.Drawing.Size(223, 22);
        this.copyDocumentAsCSharpStringLiteralToolStrip.Text = "Copy as C# literal";
        this.copyDocumentAsCSharpStringLiteralToolStrip.Click += new System.EventHandler(this.copyTemplateAsCSharpStringLiteralToolStripMenuItem_Click);
        // 
        // copyDocumentAsBase64ToolStrip
        // 
        this.copyDocumentAsBase64ToolStrip.Name = "copyDocumentAsBase64ToolStrip";
        this.copyDocumentAsBase64ToolStrip.Size = new System.Drawing.Size(223, 22);
        this.copyDocumentAsBase64ToolStrip.Text = "Copy as Base64";
        this.copyDocumentAsBase64ToolStrip.Click += new System.EventHandler(this.copyTemplateAsBase64ToolStripMenuItem_Click);
        // 
        // copyDocumentAsSQLToolStrip
        // 
        this.copyDocumentAsSQLToolStrip.Name = "copyDocumentAsSQLToolStrip";
        this.copyDocumentAsSQLToolStrip.Size = new System.Drawing.Size(223, 22);
        this.copyDocumentAsSQLToolStrip.Text = "Copy as SQL";
        this.copyDocumentAsSQLToolStrip.Click += new System.EventHandler(this.copyTemplateAsSQLToolStripMenuItem_Click);
        // 
        // rtbDocumentText
        // 
        this.rtbDocumentText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbDocumentText.DetectUrls = false;
        this.rtbDocumentText.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbDocumentText.Location = new System.Drawing.Point(0, 0);
        this.rtbDocumentText.Name = "rtbDocumentText";
        this.rtbDocumentText.ReadOnly = true;
        this.rtbDocumentText.Size = new System.Drawing.Size(874, 517);
        this.rtbDocumentText.TabIndex = 2;
        this.rtbDocumentText.Text = "";
        this.rtbDocumentText.WordWrap = false;
        // 
        // tabService
        // 
        this.tabService.Controls.Add(this.rtbService);
        this.tabService.Location = new System.Drawing.Point(4, 22);
        this.tabService.Name = "tabService";
        this.tabService.Padding = new System.Windows.Forms.Padding(3);
        this.tabService.Size = new System.Drawing.Size(883, 541);
        this.tabService.TabIndex = 3;
        this.tabService.Text = "Service";
        this.tabService.UseVisualStyleBackColor = true;
        // 
        // rtbService
        // 
        this.rtbService.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.rtbService.DetectUrls = false;
        this.rtbService.Font = new System.Drawing.Font("Courier New", 9F);
        this.rtbService.Location = new System.Drawing.Point(6, 6);
        this.rtbService.Name = "rtbService";
        this.rtbService.ReadOnly = true;
        this.rtbService.Size = new System.Drawing.Size(871, 529);
        this.rtbService.TabIndex = 2;
        this.rtbService.Text = "";
        this.rtbService.WordWrap = false;
        // 
        // closeBtn
        // 
        this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnClose.Location = new System.Drawing.Point(828, 585);
        this.btnClose.Name = "closeBtn";
        this.btnClose.Size = new System.Drawing.Size(75, 23);
        this.btnClose.TabIndex = 1;
        this.btnClose.Text = "Close";
        this.btnClose.UseVisualStyleBackColor = true;
        this.btnClose.Click += new System.EventHandler(this.closeBtn_Click);
        // 
        // btnSave
        // 
        this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnSave.Location = new System.Drawing.Point(711, 586);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new System.Drawing.Size(112, 23);
        this.btnSave.TabIndex = 2;
        this.btnSave.Text = "Save Results";
        this.toolTipCopySave.SetToolTip(this.btnSave, "Export results to file in JSON format");
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        // 
        // TestTemplateForm
        // 
        this.AcceptButton = this.btnClose;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnClose;
        this.ClientSize = new System.Drawing.Size(915, 620);
        this.Controls.Add(this.btnSave);
        this.Controls.Add(this.btnClose);
        this.Controls.Add(this.tabsResult);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "TestTemplateForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Test template and view results";
        this.tabsResult.ResumeLayout(false);
        this.tabResultFields.ResumeLayout(false);
        this.tabsRight.ResumeLayout(false);
        this.tabResultPanel.ResumeLayout(false);
        this.tabResultPanel.PerformLayout();
        this.tabResultAsCSV.ResumeLayout(false);
        this.tabResultAsJSON.ResumeLayout(false);
        this.tabResultAsYAML.ResumeLayout(false);
        this.tabResultAsXML.ResumeLayout(false);
        this.tabDocument.ResumeLayout(false);
        this.tabDocument.PerformLayout();
        this.tabResults.ResumeLayout(false);
        this.tabsLeft.ResumeLayout(false);
        this.tabDocumentPath.ResumeLayout(false);
        this.toolStripJSON.ResumeLayout(false);
        this.toolStripJSON.PerformLayout();
        this.tabDocumentText.ResumeLayout(false);
        this.toolStripDocument.ResumeLayout(false);
        this.toolStripDocument.PerformLayout();
        this.tabService.ResumeLayout(false);
        this.ResumeLayout(false);

	}
}
