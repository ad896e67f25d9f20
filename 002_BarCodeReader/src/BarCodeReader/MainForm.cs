using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Bytescout.BarCodeReader;

namespace BarCodeReader
{
    /// <summary>
    /// Main window: opens an image, shows its pages, lets the user choose barcode types and
    /// decodes them; the results go to the FinalWizard.
    /// </summary>
    public class MainForm : Form
    {
        private readonly Config config = new Config();
        private readonly Reader reader = new Reader();

        private SplitContainer splitMain;
        private SplitContainer splitTop;
        private TreeView treeTypes;
        private PictureBox pbPage;
        private ToolStripLabel lblPage;
        private ToolStripButton btnPrevPage;
        private ToolStripButton btnNextPage;
        /// <summary>
        /// Summary of the reader settings that differ from the defaults.
        /// </summary>
        public Label lblAdjustments;

        private string fileName;
        private List<Bitmap> pages = new List<Bitmap>();
        private int pageIndex;

        public MainForm()
        {
            InitializeComponent();
            FillTypeTree();
            LoadSettings();
            UpdateAdjustments();
        }

        private void InitializeComponent()
        {
            Text = "BarCode Reader";
            ClientSize = new Size(900, 620);
            StartPosition = FormStartPosition.WindowsDefaultLocation;

            ToolStrip tools = new ToolStrip();
            tools.Items.Add(new ToolStripButton("Open...", null, (s, e) => OpenFile()));
            tools.Items.Add(new ToolStripButton("Decode", null, (s, e) => DecodeBarcodes()));
            tools.Items.Add(new ToolStripSeparator());
            btnPrevPage = new ToolStripButton("<", null, (s, e) => ShowPage(pageIndex - 1));
            lblPage = new ToolStripLabel();
            btnNextPage = new ToolStripButton(">", null, (s, e) => ShowPage(pageIndex + 1));
            tools.Items.Add(btnPrevPage);
            tools.Items.Add(lblPage);
            tools.Items.Add(btnNextPage);
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add(new ToolStripButton("Options...", null, (s, e) => ShowOptions()));
            tools.Items.Add(new ToolStripButton("About...", null, (s, e) => { using (AboutForm about = new AboutForm()) about.ShowDialog(this); }));

            treeTypes = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };
            treeTypes.AfterCheck += TreeTypes_AfterCheck;
            pbPage = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
            lblAdjustments = new Label { Dock = DockStyle.Fill, AutoSize = false };

            splitTop = new SplitContainer { Dock = DockStyle.Fill, Orientation = System.Windows.Forms.Orientation.Vertical };
            splitTop.Panel1.Controls.Add(treeTypes);
            splitTop.Panel2.Controls.Add(pbPage);
            splitMain = new SplitContainer { Dock = DockStyle.Fill, Orientation = System.Windows.Forms.Orientation.Horizontal };
            splitMain.Panel1.Controls.Add(splitTop);
            splitMain.Panel2.Controls.Add(lblAdjustments);

            Controls.Add(splitMain);
            Controls.Add(tools);
            UpdatePageControls();
        }

        #region Barcode types

        // The tree lists the selector's bool properties by name (its ToString texts are hidden),
        // grouped by the selector's own 1D / 2D / OMR tests.
        private void FillTypeTree()
        {
            TreeNode node1D = treeTypes.Nodes.Add("1D");
            TreeNode node2D = treeTypes.Nodes.Add("2D");
            TreeNode nodeOMR = treeTypes.Nodes.Add("OMR");
            foreach (PropertyInfo property in typeof(BarcodeTypeSelector).GetProperties())
            {
                if (property.PropertyType != typeof(bool) || !property.CanWrite || property.Name.StartsWith("All"))
                    continue;
                BarcodeTypeSelector probe = new BarcodeTypeSelector();
                property.SetValue(probe, true, null);
                TreeNode parent = probe.IsAnyOMRElementsSelected() ? nodeOMR : probe.IsAny2DSelected() ? node2D : node1D;
                parent.Nodes.Add(new TreeNode(property.Name) { Tag = property });
            }
        }

        private IEnumerable<TreeNode> TypeNodes()
        {
            foreach (TreeNode group in treeTypes.Nodes)
                foreach (TreeNode node in group.Nodes)
                    yield return node;
        }

        private bool updatingTree;

        private void TreeTypes_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (updatingTree)
                return;
            updatingTree = true;
            if (e.Node.Parent == null)
            {
                foreach (TreeNode child in e.Node.Nodes)
                    child.Checked = e.Node.Checked;
            }
            updatingTree = false;
        }

        private void SetTypesFromSelector(BarcodeTypeSelector selector)
        {
            updatingTree = true;
            foreach (TreeNode node in TypeNodes())
                node.Checked = (bool)((PropertyInfo)node.Tag).GetValue(selector, null);
            foreach (TreeNode group in treeTypes.Nodes)
                group.Checked = new List<TreeNode>(TypeNodes()).TrueForAll(n => n.Parent != group || n.Checked);
            updatingTree = false;
        }

        // Options' OK resets the reader's type selection, so the tree is copied in before every decode.
        private void ApplyTypesToReader()
        {
            foreach (TreeNode node in TypeNodes())
                ((PropertyInfo)node.Tag).SetValue(reader.BarcodeTypesToFind, node.Checked, null);
        }

        private string SelectedTypeNames()
        {
            List<string> names = new List<string>();
            foreach (TreeNode node in TypeNodes())
                if (node.Checked) names.Add(node.Text);
            return string.Join(", ", names.ToArray());
        }

        #endregion

        #region Pages

        private void OpenFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Open image or PDF document";
                dlg.Filter = "Images and PDF documents (*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.pdf)|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.pdf|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    LoadFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Opens an image file or a PDF document (pages as the reader loads them) and shows its first page.
        /// </summary>
        public void LoadFile(string path)
        {
            List<Bitmap> loaded;
            try
            {
                loaded = reader.LoadPages(path);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Unable to open " + path + ": " + e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            pbPage.Image = null;
            foreach (Bitmap page in pages)
                page.Dispose();
            pages = loaded;
            fileName = path;
            config.LastFile = path;
            Text = "BarCode Reader - " + Path.GetFileName(path);
            ShowPage(0);
        }

        private void ShowPage(int index)
        {
            if (fileName == null || index < 0 || index >= pages.Count)
                return;
            pageIndex = index;
            pbPage.Image = pages[index];
            UpdatePageControls();
        }

        private void UpdatePageControls()
        {
            lblPage.Text = fileName == null ? "No file" : string.Format("Page {0} of {1}", pageIndex + 1, pages.Count);
            btnPrevPage.Enabled = fileName != null && pageIndex > 0;
            btnNextPage.Enabled = fileName != null && pageIndex < pages.Count - 1;
        }

        /// <summary>
        /// Returns a raster file of the current page: the open file itself for a single image,
        /// otherwise (a TIFF frame or a PDF page) the page saved to a temporary PNG file.
        /// </summary>
        public string GetPageImageFileName()
        {
            if (fileName == null)
                OpenFile();
            if (fileName == null)
                throw new InvalidOperationException("Open an image first.");
            if (pages.Count == 1 && !string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
                return fileName;
            string pageFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(fileName) + "_page" + (pageIndex + 1) + ".png");
            pages[pageIndex].Save(pageFile, ImageFormat.Png);
            return pageFile;
        }

        #endregion

        #region Decoding and settings

        private void DecodeBarcodes()
        {
            if (fileName == null)
                OpenFile();
            if (fileName == null)
                return;
            while (true)
            {
                ApplyTypesToReader();
                FoundBarcode[] found;
                Cursor = Cursors.WaitCursor;
                try
                {
                    found = reader.Decode(fileName);
                }
                catch (BarcodeException e)
                {
                    MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
                DialogResult result;
                using (FinalWizard wizard = new FinalWizard(this, reader, found, reader.LastDecodingTime))
                    result = wizard.ShowDialog(this);
                UpdateAdjustments();
                if (result != DialogResult.OK)
                    return;
            }
        }

        private void ShowOptions()
        {
            using (Options options = new Options(this, reader))
                options.ShowDialog(this);
            UpdateAdjustments();
        }

        /// <summary>
        /// True when the reader settings differ from the defaults that <see cref="ResetOptions"/> applies.
        /// </summary>
        public bool IsModified()
        {
            return Adjustments().Count > 0;
        }

        /// <summary>
        /// Puts the reader settings back to their defaults (as Options' Reset shows them).
        /// </summary>
        public void ResetOptions()
        {
            reader.Orientation = OrientationType.BottomLeft | OrientationType.BottomRight;
            reader.ScanArea = ScanAreaType.BorderToBorder;
            reader.RequireQuietZones = true;
            reader.AllowOrphanedSupplementals = false;
            reader.MinimalDataLength = 0;
            reader.DecodingTimeOut = 0;
            reader.MaxNumberOfBarcodesPerPage = 0;
            reader.HeuristicMode = false;
            reader.ImagePreprocessingFilters.Clear();
            reader.PDFReadingMode = PDFReadingMode.AutoDetect;
            reader.PDFRenderText = true;
            reader.PDFRenderingResolution = 150;
            reader.ColorConversionMode = ColorConversionMode.ImageBlocks;
            reader.TextEncoding = Encoding.Default;
            UpdateAdjustments();
        }

        private List<string> Adjustments()
        {
            List<string> list = new List<string>();
            if (reader.Orientation != (OrientationType.BottomLeft | OrientationType.BottomRight)) list.Add("Orientation: " + reader.Orientation);
            if (reader.ScanArea != ScanAreaType.BorderToBorder) list.Add("Scan area: " + reader.ScanArea);
            if (!reader.RequireQuietZones) list.Add("Quiet zones not required");
            if (reader.AllowOrphanedSupplementals) list.Add("Orphaned supplementals allowed");
            if (reader.MinimalDataLength != 0) list.Add("Minimal data length: " + reader.MinimalDataLength);
            if (reader.DecodingTimeOut != 0) list.Add("Decoding timeout: " + reader.DecodingTimeOut + " ms");
            if (reader.MaxNumberOfBarcodesPerPage != 0) list.Add("Max barcodes per page: " + reader.MaxNumberOfBarcodesPerPage);
            if (reader.HeuristicMode) list.Add("Heuristic mode");
            foreach (ImageProcessingFilterType filter in Enum.GetValues(typeof(ImageProcessingFilterType)))
                if (reader.ImagePreprocessingFilters.Contains(filter)) list.Add("Filter: " + filter);
            if (reader.PDFReadingMode != PDFReadingMode.AutoDetect) list.Add("PDF reading mode: " + reader.PDFReadingMode);
            if (!reader.PDFRenderText) list.Add("PDF text not rendered");
            if (reader.PDFRenderingResolution != 150) list.Add("PDF resolution: " + reader.PDFRenderingResolution + " dpi");
            if (reader.ColorConversionMode != ColorConversionMode.ImageBlocks) list.Add("Colour conversion: " + reader.ColorConversionMode);
            if (reader.TextEncoding.WebName != Encoding.Default.WebName) list.Add("Text encoding: " + reader.TextEncoding.WebName);
            return list;
        }

        private void UpdateAdjustments()
        {
            List<string> list = Adjustments();
            lblAdjustments.Text = list.Count == 0 ? "Default settings" : "Changed settings: " + string.Join("; ", list.ToArray());
        }

        private void LoadSettings()
        {
            Rectangle placement = config.WindowPlacement;
            if (!placement.IsEmpty)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = placement;
            }
            if (config.IsMaximized)
                WindowState = FormWindowState.Maximized;
            if (config.TreeWidth > 0)
                splitTop.SplitterDistance = config.TreeWidth;
            else
                splitTop.SplitterDistance = 220;
            splitMain.SplitterDistance = Math.Max(0, splitMain.Height - (config.BottomPaneHeight > 0 ? config.BottomPaneHeight : 60));

            reader.Orientation = config.OrientationType;
            reader.ScanArea = config.ScanArea;
            reader.RequireQuietZones = config.RequireQuietZones;
            reader.AllowOrphanedSupplementals = config.AllowOrphanedSupplementals;
            reader.MinimalDataLength = config.MinimalDataLength;
            reader.MaxNumberOfBarcodesPerPage = config.MaxNumberOfBarcodesPerPage;
            reader.PDFReadingMode = config.PDFReadingMode;
            reader.PDFRenderText = config.PDFRenderText;
            reader.PDFRenderingResolution = config.PDFRenderingResolution;
            if (config.Contrast != 0)
                reader.ImagePreprocessingFilters.AddContrast(config.Contrast);
            try { reader.TextEncoding = Encoding.GetEncoding(config.TextEncoding); }
            catch (ArgumentException) { reader.TextEncoding = Encoding.Default; }

            BarcodeTypeSelector types = BarcodeTypeSelector.FromString(config.Get<string>("BarcodeTypes", null));
            if (!types.IsAnySelected())
                types.SetAll();
            SetTypesFromSelector(types);

            string lastFile = config.LastFile;
            if (!string.IsNullOrEmpty(lastFile) && File.Exists(lastFile))
                LoadFile(lastFile);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            config.IsMaximized = WindowState == FormWindowState.Maximized;
            if (WindowState == FormWindowState.Normal)
                config.WindowPlacement = Bounds;
            config.TreeWidth = splitTop.SplitterDistance;
            config.BottomPaneHeight = splitMain.Height - splitMain.SplitterDistance;
            config.OrientationType = reader.Orientation;
            config.ScanArea = reader.ScanArea;
            config.RequireQuietZones = reader.RequireQuietZones;
            config.AllowOrphanedSupplementals = reader.AllowOrphanedSupplementals;
            config.MinimalDataLength = reader.MinimalDataLength;
            config.MaxNumberOfBarcodesPerPage = reader.MaxNumberOfBarcodesPerPage;
            config.PDFReadingMode = reader.PDFReadingMode;
            config.PDFRenderText = reader.PDFRenderText;
            config.PDFRenderingResolution = reader.PDFRenderingResolution;
            config.Contrast = reader.ImagePreprocessingFilters.Contains(ImageProcessingFilterType.Contrast)
                ? reader.ImagePreprocessingFilters.GetFilterOptions<ContrastFilterOptions>(ImageProcessingFilterType.Contrast).Contrast : 0;
            config.TextEncoding = reader.TextEncoding.WebName;
            config.Set("BarcodeTypes", SelectedTypeNames());
            config.Save();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                reader.Dispose();
                pbPage.Image = null;
                foreach (Bitmap page in pages)
                    page.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
