/*
 * Hosts the watermark-selection page. Presets are read from a localized XML file in the data
 * folder and turned into two parallel sets of watermark objects and options panes: one set for a
 * single-selection list and one for a check-box list, each on its own tab. Selecting an item docks
 * its options pane into the settings panel, while the mode, the selection and the checked items
 * are mirrored into the shared application config. Previews render the current input file with the
 * chosen watermarks into a temporary file, show it full-screen and let the viewer step through the
 * other input files. LoadPresets must run before the lists are filled, and UpdateControls restores
 * saved state with its handlers detached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using Bytescout.Watermarking;
using TEx = Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Page of watermarks.
	/// </summary>
	[ToolboxItem(false)]
	public class PageWatermarks : UserControl
	{
		/// <summary>
		/// Designer container; Dispose releases it if the designer created one.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Label lblPresetsList;
        private Label lblSettings;
        /// <summary>
        /// Hosts the options pane of the currently selected preset; list_SelectedIndexChanged keeps
        /// it at one pane or none.
        /// </summary>
        private BorderPanel panelSettings;
        private Button btnPreview;
        private Panel panel2;
        /// <summary>
        /// Single-selection list filled from presetList; its selected index is persisted as the
        /// config's SelectedWatermark.
        /// </summary>
        public WatermarksListBox lbPresets;
        /// <summary>
        /// Backing field for Mode; its integer value is also used as the tab index.
        /// </summary>
        private WatermarkingMode wmode = WatermarkingMode.SingleWatermark;        
        private TabControl tabPresets;
        private TabPage tabSingle;
        private TabPage tabMulti;
        /// <summary>
        /// Check-box list filled from presetList2; its checked indices are persisted as the
        /// config's CheckedWatermarks.
        /// </summary>
        public WatermarksListBox lbPresetsMulti;

        /// <summary>
        /// Presets for the single list, built with the shared Startup.AppConfig as their Cfg.
        /// </summary>
        public List<PresetInfo> presetList = new List<PresetInfo>();
        /// <summary>
        /// Presets for the check-box list, built from the same XML elements but each with its own
        /// Config object.
        /// </summary>
        public List<PresetInfo> presetList2 = new List<PresetInfo>();

        /// <summary>
        /// Current watermarking mode.
        /// </summary>
        public WatermarkingMode Mode
        {
            // Returns the cached mode, which can briefly differ from the tab while UpdateControls
            // runs.
            get { return wmode; }
            set 
            {
                // The enum value doubles as the tab index, so the enum order must match the order
                // of the tabs added in the constructor: single first, multiple second.
                wmode = value;
                // Assigning only when the value differs means that a Mode set from
                // tabPresets_SelectedIndexChanged does not reassign the tab that just changed.
                if (tabPresets.SelectedIndex != (int)wmode)
                    tabPresets.SelectedIndex = (int)wmode;
            }
        }

        /// <summary>
        /// Gets currently selected watermarks (typically one watermark, may be more than one, too).
        /// </summary>
        public PresetInfo[] SelectedWatermarks
        {
            get
            {
                // In single mode the result always has exactly one element, read from the first
                // selected item; in any other mode it is whatever the check-box list reports as
                // checked, which may be empty.
                switch (Mode)
                {
                    case WatermarkingMode.SingleWatermark:
                        return new PresetInfo[] { lbPresets.SelectedItems[0] as PresetInfo };
                    default:
                        return lbPresetsMulti.CheckedItems;
                }
            }
        }

		/// <summary>
		/// Creates the page.
		/// </summary>
		public PageWatermarks()
		{
			// Must run first because it creates panel2, which the tab control is added to below.
			InitializeComponent();

            // The tab pages and list boxes are created after this call, so their captions are
            // fetched from the translator directly further down.
            Startup.Translator.LocalizeForm(this);

            // properties of list box 1 (summary of selected watermarks:
            lbPresets = new WatermarksListBox();
            // Rows are owner-drawn at a fixed 130 pixels, so the list box's own drawing code
            // renders each preset's thumbnail and text.
            lbPresets.BackColor = Color.White;
            lbPresets.Dock = DockStyle.Fill;            
            lbPresets.DrawMode = DrawMode.OwnerDrawFixed;
            // IntegralHeight off lets the docked list fill the tab exactly instead of snapping to
            // whole rows.
            lbPresets.IntegralHeight = false;
            lbPresets.ItemHeight = 130;
            tabPresets = new TabControl();
            tabSingle = new TabPage();
            tabMulti = new TabPage();
            lbPresetsMulti = new WatermarksListBox();
            // Layout is suspended on every container being built and resumed after all children
            // are attached, so docking is computed once rather than once per property change.
            tabSingle.SuspendLayout();
            tabMulti.SuspendLayout();
            tabPresets.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();

            // properties of tab control:
            tabPresets.Controls.Add(tabSingle);
            // The tab order here fixes the index mapping used by Mode: tabSingle is index 0 and
            // tabMulti is index 1.
            tabPresets.Controls.Add(tabMulti);
            tabPresets.Dock = DockStyle.Fill;
            tabPresets.SelectedIndex = 0;
            tabSingle.Controls.Add(lbPresets);
            tabSingle.Padding = new Padding(3);
            tabSingle.Text = Startup.Translator.GetString("tabLblSingle", "Single watermark");
            tabMulti.Controls.Add(lbPresetsMulti);
            tabMulti.Padding = new Padding(3);
            tabMulti.Text = Startup.Translator.GetString("tabLblMultiple", "Multiple watermarks");

            // properties of list box 2 (watermarks selectable as check boxes):
            lbPresetsMulti.BackColor = Color.White;
            // This flag puts the second list into check-box mode, which CheckedItems and
            // CheckedIndices rely on.
            lbPresetsMulti.CheckListBoxMode = true;
            lbPresetsMulti.Dock = DockStyle.Fill;
            lbPresetsMulti.DrawMode = DrawMode.OwnerDrawFixed;
            lbPresetsMulti.IntegralHeight = false;
            lbPresetsMulti.ItemHeight = 130;

            // Each menu item's Tag holds a fixed key that menuHandler switches on, because the
            // Text is localized and changes with the language.
            MenuItem mnuNone = new MenuItem();
            mnuNone.Text = Startup.Translator.GetString("cmnNone", "None");
            mnuNone.Tag = "None";
            mnuNone.Click += new EventHandler(menuHandler);
            MenuItem mnuInvert = new MenuItem();
            mnuInvert.Text = Startup.Translator.GetString("cmnInvert", "Invert");
            mnuInvert.Tag = "Invert";
            mnuInvert.Click += new EventHandler(menuHandler);
            MenuItem mnuClear = new MenuItem();
            mnuClear.Text = Startup.Translator.GetString("cmnClear", "Clear");
            mnuClear.Tag = "Clear";
            mnuClear.Click += new EventHandler(menuHandler);
            MenuItem mnuAll = new MenuItem();
            mnuAll.Text = Startup.Translator.GetString("cmnAll", "All");
            mnuAll.Tag = "All";
            mnuAll.Click += new EventHandler(menuHandler);
            // The context menu is attached only to the check-box list, since every action in it
            // edits checked items.
            lbPresetsMulti.ContextMenu = new ContextMenu(new MenuItem[] { mnuNone, mnuInvert, mnuClear, mnuAll });

            panel2.Controls.Add(tabPresets);

            // finish panel & layout editing:
            tabSingle.ResumeLayout(false);
            tabMulti.ResumeLayout(false);
            tabPresets.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);            
            
            // Builds presetList and presetList2; errors are shown in a message box inside
            // LoadPresets, so the lists may be partly filled or empty.
            LoadPresets();

            // fill lists of watermarks (in single selectable mode / multi selectable mode):
            foreach (PresetInfo pi in presetList)
                lbPresets.Items.Add(pi);
            // Both lists are filled in the same XML order, so an index means the same preset in
            // either list.
            foreach (PresetInfo pi in presetList2)
                lbPresetsMulti.Items.Add(pi);

            // init selected indices and update panels:

            UpdateControls();

            // On create / on idle: update control states:
            Startup.PreviewHandler = new EventHandler(btnPreview_Click);
            // The preview button's enabled state is recomputed whenever the message loop goes idle
            // rather than on each selection change.
            Application.Idle += new EventHandler(theApplication_Idle);
		}
        
        /// <summary>
        /// Updates controls on page.
        /// </summary>
        public void UpdateControls()
        {
            // Detaching first stops the assignments below from firing handlers that would write
            // the values straight back into the config; removing a freshly created delegate works
            // because delegates with the same target and method compare equal, and on the first
            // call the removals do nothing.
            tabPresets.SelectedIndexChanged -= new EventHandler(tabPresets_SelectedIndexChanged);
            lbPresetsMulti.SelectedIndexChanged -= new EventHandler(list_SelectedIndexChanged);            
            lbPresetsMulti.ItemChecked -= new EventHandler(lbPresetsMulti_ItemChecked);
            lbPresets.SelectedIndexChanged -= new EventHandler(list_SelectedIndexChanged);

            // Restores the mode saved in the config, which also switches the tab through the Mode
            // setter.
            Mode = Startup.AppConfig.WatermarkingMode;
            lbPresets.SelectedIndex = Startup.AppConfig.SelectedWatermark;
            lbPresetsMulti.CheckedIndices = Startup.AppConfig.CheckedWatermarks;
            // Selects the first checked-list row so that it has a current item whose options pane
            // can be shown.
            lbPresetsMulti.SelectedIndex = 0;
            // Forces a repaint so that the restored check marks appear.
            lbPresetsMulti.Invalidate();

            // Handlers are reattached before the manual calls below, which then load the options
            // panes for the restored selections.
            tabPresets.SelectedIndexChanged += new EventHandler(tabPresets_SelectedIndexChanged);
            lbPresetsMulti.SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);
            lbPresetsMulti.ItemChecked += new EventHandler(lbPresetsMulti_ItemChecked);
            // The check-box list's pane is loaded first and then replaced by the single list's
            // pane at the next call, because each call leaves only the latest pane in
            // panelSettings.
            list_SelectedIndexChanged(lbPresetsMulti, EventArgs.Empty);

            lbPresets.SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);
            list_SelectedIndexChanged(lbPresets, EventArgs.Empty);
        }
        
        /// <summary>
        /// Updates controls when application is idle.
        /// </summary>
        private void theApplication_Idle(Object sender, EventArgs e)
        {
            // Enable the Preview button if we have enough information to perform it
            btnPreview.Enabled = (Mode == WatermarkingMode.SingleWatermark && (lbPresets.SelectedIndex >= 0)) || (Mode != WatermarkingMode.SingleWatermark);
        }

        /// <summary>
        /// Reads the presets.
        /// </summary>
        private void LoadPresets()
        { 
            // The outer try turns any failure, such as missing attributes or thumbnails, into a
            // message box, so the page still opens with whatever presets were added before the
            // error.
            try
            {
                // Presets are looked for in a "data" folder next to the executable.
                string datadir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "data");
                if (!Directory.Exists(datadir))
                {
                    // When that folder is missing, the working directory is set to the
                    // executable's folder and the relative path "data" is used instead.
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(Application.ExecutablePath));
                    datadir = "data";
                }

                // load list of presets (fairly simple at the moment, since it is "guaranteed" to work!)
                string[] presets = Directory.GetFiles(datadir, "Bytescout.Watermarking.Presets.*.doc.xml");

                // The first description file that declares a preset for the current language wins;
                // for example, with the language "de-DE" a file with a preset lang="de-DE" ends
                // the scan, and an empty language is treated as "en-US".
                XmlDocument xdoc = null;
                try
                {
                    foreach (string s in presets)
                    {
                        xdoc = new XmlDocument();
                        // A null resolver stops the document from fetching external DTDs or
                        // entities while it loads.
                        xdoc.XmlResolver = null;
                        xdoc.Load(s);
                        string l = Startup.Translator.Language == "" ? "en-US" : Startup.Translator.Language;
                        if (xdoc.SelectSingleNode("//langs/preset[@lang='" + l + "']") != null)
                            break;
                        else
                            xdoc = null;
                    }
                    // With no language match, the fixed US English file in the same folder is
                    // used.
                    if (xdoc == null)
                    {
                        // If Load throws here or in the loop, the empty catch below swallows it; a
                        // document created before the failure stays non-null, so the code below
                        // finds no presets instead of throwing.
                        xdoc = new XmlDocument();
                        xdoc.XmlResolver = null;
                        xdoc.Load(Path.Combine(datadir, "Watermarks-en-US.xml"));
                    }
                }
                catch { }

                // in case of some catastrohpic error, exit in a panic:
                if (xdoc == null)
                    throw new Exception("Unable to load watermark preset information.");

                // Each XML preset element yields two independent PresetInfo objects, each with its
                // own thumbnail image, watermark object and options pane, so that editing a preset
                // in one list does not change the other.
                PresetInfo pi;
                PresetInfo pi2;

                // now that we have an XML document, collect watermark templates to populate array:
                XmlNodeList nl = xdoc.GetElementsByTagName("preset");

                // load presets:
                foreach (XmlElement bmp in nl)
                {
                    // create the watermark object 1
                    pi = new PresetInfo();
                    // A missing label, classname or thumb attribute makes the indexer return null,
                    // and the resulting exception ends the loop in the outer catch.
                    pi.Name = bmp.Attributes["label"].Value;
                    pi.ClassName = bmp.Attributes["classname"].Value;
                    pi.Image = Image.FromFile(Path.Combine(datadir, bmp.Attributes["thumb"].Value));
                    pi.Description = bmp.InnerText;
                    pi.check = false;
                    // create options page & watermark object:
                    MakePreset(pi, true);
                    presetList.Add(pi);
                                       
                    // create the watermark object 2
                    pi2 = new PresetInfo();
                    pi2.Name = bmp.Attributes["label"].Value;
                    pi2.ClassName = bmp.Attributes["classname"].Value;
                    pi2.Image = Image.FromFile(Path.Combine(datadir, bmp.Attributes["thumb"].Value));
                    pi2.Description = bmp.InnerText;
                    pi2.check = false;
                    // create options page & watermark object:
                    MakePreset(pi2, false);
                    presetList2.Add(pi2);
                }
            }
            catch (Exception ex) 
            {
                MessageBox.Show("Problem loading presets : "+ex.Message, "Bytescout Watermarking Suite");
            }
        }

        /// <summary>
        /// Initializes the widgets of PresetInfo object.
        /// </summary>
        /// <param name="pi">Info about preset to initialize.</param>
        /// <param name="bCheckBoxMode">Mode for list:  true - single select list / false - multiple select list.</param>
        private void MakePreset(PresetInfo pi, bool bCheckBoxMode)
        {
            // The watermark object is created only once per PresetInfo, by reflection from the
            // assembly that defines WatermarkBase.
            if (pi.WatermarkObject == null)
            {
                // embossed presets share the watermark class of their plain variant
                string className = pi.ClassName;
                // Embossed variants have no class of their own, so they are created from the plain
                // class, while pi.ClassName keeps the embossed name for choosing the options pane
                // below.
                switch (className)
                {
                    case "Bytescout.Watermarking.Presets.TextFitsPageEmbossed":
                        className = "Bytescout.Watermarking.Presets.TextFitsPage";
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageDiagonalEmbossed":
                        className = "Bytescout.Watermarking.Presets.TextFitsPageDiagonal";
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageVerticalEmbossed":
                        className = "Bytescout.Watermarking.Presets.TextFitsPageVertical";
                        break;
                }
                // An unknown class name makes CreateInstance throw, which the outer catch in
                // LoadPresets reports.
                pi.WatermarkObject = (WatermarkBase)Activator.CreateInstance(typeof(WatermarkBase).Assembly.FullName, className).Unwrap();
            }

            // Single-list presets all share Startup.AppConfig, so their settings are read from and
            // saved to the application config; check-list presets get a Config keyed by their own
            // class name.
            pi.Cfg = bCheckBoxMode ? Startup.AppConfig : new Config(pi.ClassName);

            // The options pane is picked by the original class name, so the embossed variants get
            // embossed panes wrapping the plain watermark types.
            if (pi.WatermarkObject != null && pi.OptionsPane == null)
            {
                // set class-specific panel / options:
                switch (pi.ClassName)
                {
                    case "Bytescout.Watermarking.Presets.LogoImage":
                        pi.OptionsPane = new LogoImageOptions((TEx.LogoImage)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.SimpleText":
                        pi.OptionsPane = new SimpleTextOptions((TEx.SimpleText)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.SimpleVerticalText":
                        pi.OptionsPane = new SimpleVerticalTextOptions((TEx.SimpleVerticalText)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextAnnotation":
                        pi.OptionsPane = new TextAnnotationOptions((TEx.TextAnnotation)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPage":
                        pi.OptionsPane = new TextFitsPageOptions((TEx.TextFitsPage)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageDiagonal":
                        pi.OptionsPane = new TextFitsPageDiagonalOptions((TEx.TextFitsPageDiagonal)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageVertical":
                        pi.OptionsPane = new TextFitsPageVerticalOptions((TEx.TextFitsPageVertical)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.LogoWithText":
                        pi.OptionsPane = new LogoWithTextOptions((TEx.LogoWithText)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TiledText":
                        pi.OptionsPane = new TiledTextOptions((TEx.TiledText)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TiledTextVertical":
                        pi.OptionsPane = new TiledTextVerticalOptions((TEx.TiledTextVertical)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TiledTextDiagonal":
                        pi.OptionsPane = new TiledTextDiagonalOptions((TEx.TiledTextDiagonal)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.DateAndTime":
                        pi.OptionsPane = new DateAndTimeOptions((TEx.DateAndTime)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.FileName":
                        pi.OptionsPane = new FileNameOptions((TEx.FileName)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.Stamp":
                        pi.OptionsPane = new StampOptions((TEx.Stamp)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.StampFitsPage":
                        pi.OptionsPane = new StampFitsPageOptions((TEx.StampFitsPage)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.StampFitsPageDiagonal":
                        pi.OptionsPane = new StampFitsPageDiagonalOptions((TEx.StampFitsPageDiagonal)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.StampFitsPageVertical":
                        pi.OptionsPane = new StampFitsPageVerticalOptions((TEx.StampFitsPageVertical)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageEmbossed":
                        pi.OptionsPane = new TextFitsPageEmbossedOptions((TEx.TextFitsPage)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageDiagonalEmbossed":
                        pi.OptionsPane = new TextFitsPageDiagonalEmbossedOptions((TEx.TextFitsPageDiagonal)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.TextFitsPageVerticalEmbossed":
                        pi.OptionsPane = new TextFitsPageVerticalEmbossedOptions((TEx.TextFitsPageVertical)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.DemotivationPoster":
                        pi.OptionsPane = new DemotivationPosterOptions((TEx.DemotivationPoster)pi.WatermarkObject, pi.Cfg);
                        break;
                    case "Bytescout.Watermarking.Presets.LOLCatPicture":
                        pi.OptionsPane = new LOLCatPictureOptions((TEx.LOLCatPicture)pi.WatermarkObject, pi.Cfg);
                        break;
                }
            }
        }
        
        /// <summary>
        /// On list index changed: flip page, adjust widget columns, and flush options panel.
        /// </summary>
        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shared by both lists and also called directly by UpdateControls and the tab handler
            // to show the right pane for whichever list is current.
            WatermarksListBox l = (WatermarksListBox)sender;

            int i = l.SelectedIndex;
            if (i != -1)
            {
                PresetInfo pi = (PresetInfo)l.SelectedItem;

                if (pi.OptionsPane != null)
                {
                    pi.OptionsPane.Dock = DockStyle.Fill;

                    // Adding the new pane before removing the old one at index 0 keeps
                    // panelSettings at exactly one pane after a switch.
                    panelSettings.Controls.Add(pi.OptionsPane);
                    if (panelSettings.Controls.Count > 1)
                        panelSettings.Controls.RemoveAt(0);
                }
                else panelSettings.Controls.Clear();

                // Only the single list's selection is persisted; the check-box list saves its
                // checked items instead.
                if (sender == lbPresets)
                    Startup.AppConfig.SelectedWatermark = lbPresets.SelectedIndex;
            }
            else
                panelSettings.Controls.Clear();
        }

        #region Preview

        /// <summary>
        /// Generates preview image for selected watermark.
        /// </summary>
        /// <param name="sender">Sender widget.</param>
        /// <param name="e">Event arguments.</param>
        public void btnPreview_Click(Object sender, EventArgs e)
        {
            PresetInfo[] pis = null;
            // The same mode switch as in SelectedWatermarks, except that single mode reads
            // SelectedItem, which is null when nothing is selected.
            switch (Mode)
            {
                case WatermarkingMode.SingleWatermark:
                    pis = new PresetInfo[] { lbPresets.SelectedItem as PresetInfo };
                    break;
                default:
                    pis = lbPresetsMulti.CheckedItems;
                    break;
            }


            // Check the presets for needed format to preview (PDF / JPEG)
            if (pis.Length>0)
            {
                // Each preset reports through IsValid which input format it needs; the first
                // invalid preset that names a format stops the preview, while an invalid preset
                // with an empty name is passed over.
                foreach (PresetInfo pi in pis)
                {
                    string s;
                    if (!pi.WatermarkObject.IsValid(out s))
                        if (!string.IsNullOrEmpty(s))
                        {
                            string str = "";
                            // Maps the format key to a localized description; an unlisted key
                            // leaves the message with an empty format text.
                            switch (s)
                            {
                                case "Text":
                                case "Annotation":
                                    str = Startup.Translator.GetString("TextMarks", "Text watermarks (including text annotations)");
                                    break;
                                case "PDF":
                                    str = Startup.Translator.GetString("PDFMarks", "PDF watermarks");
                                    break;
                                case "Image":
                                    str = Startup.Translator.GetString("ImageMarks", "Image watermarks, including logos, images, graphics, charts, etc.");
                                    break;
                            }
                            MessageBox.Show(pi.Name + " watermark preset can only operate on data of format: " + str, "Bytescout Watermarking Suite");
                            return;
                        }
                }

                // Render preview
                this.Cursor = Cursors.WaitCursor;

                // Lets the wait cursor paint before the blocking render starts.
                Application.DoEvents();

                try
                {
                    string tmpfile = MakePreviewImage();

                    // Show preview
                    using (FullScreenViewer fsv = new FullScreenViewer())
                    {
                        // The viewer asks this page for neighbouring input files through this
                        // event, and the handler is removed once the dialog closes.
                        fsv.NextPrevImageRequired += fsv_NextPrevImageRequired;
                        fsv.LoadFromFile(tmpfile);
                        fsv.ShowDialog();
                        fsv.NextPrevImageRequired -= fsv_NextPrevImageRequired;
                    }

                    // Delete preview file
                    try
                    {
                        // The temporary file is needed only while the viewer is open, and a failed
                        // delete is ignored.
                        File.Delete(tmpfile);
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Bytescout Watermarking Suite");
                }
                finally
                {
                    // Restores the cursor whether rendering and viewing succeeded or failed.
                    this.Cursor = Cursors.Default;
                }
            }
            else
                MessageBox.Show(Startup.Translator.GetString("prevNothing", "Select at least one watermark to preview."), "Bytescout Watermarking Suite");
        }

        /// <summary>
        /// Creates an image preview. Uses the values of currently selected watermark.
        /// </summary>
        public string MakePreviewImage()
        {
            // Each preview builds a new Watermarker, so no state carries over between previews
            // except Startup.CurrentIndex.
            Watermarker w = new Watermarker("Demo", "Bytescout");
            int cur = Startup.CurrentIndex;
            int ct = Startup.InputFiles.Count;

            // Wraps a stale index back to the first input file, for example index 5 with 3 inputs
            // becomes 0; with no inputs the indexer below throws, and the callers show that in a
            // message box.
            if (cur >= ct)
                Startup.CurrentIndex = 0;

            // GetTempFileName creates an empty file on disk, which is why the output options are
            // set to overwrite it.
            string file = Path.GetTempFileName();

            w.AddInputFile(Startup.InputFiles[Startup.CurrentIndex].path, file);
            // The counter callback is attached to the image just added and detached after Execute,
            // so Startup.IndexOfInput is not left subscribed to that image.
            w.InputImages[w.InputImages.Length - 1].AutoCounterCallback += new AutoCounterCallbackEventHandler(Startup.IndexOfInput);
            w.OutputOptions.FileExistsAction = FileExistsAction.Overwrite;
            w.OutputOptions.ImageFormat = OutputFormats.Auto;

            PresetInfo[] pis = null;
            switch (Mode)
            {
                case WatermarkingMode.SingleWatermark:
                    pis = new PresetInfo[] { lbPresets.SelectedItem as PresetInfo };
                    break;
                default:
                    pis = lbPresetsMulti.CheckedItems;
                    break;
            }

            // multiple watermarks:
            foreach (PresetInfo pi in pis)
                w.AddWatermark(pi.WatermarkObject);
            // An extra translucent red text watermark with the product name and version, 2 cm bold
            // and rotated -45 degrees, is always added after the chosen watermarks.
            w.AddWatermark(new TEx.SimpleText
            {
                Text = String.Format("{0} {1}", "Bytescout Watermarking Suite", ProductVersion),
                Font = new WatermarkFont("Tahoma", FontStyle.Bold, FontSizeType.Cm, 2),
                Angle = -45,
                Placement = WatermarkPlacement.MiddleCenter,
                TextColor = Color.Red,
                Transparency = 50
            });

            // Renders synchronously; the output file path is returned to the caller, which must
            // delete it.
            w.Execute();

            w.InputImages[w.InputImages.Length - 1].AutoCounterCallback -= new AutoCounterCallbackEventHandler(Startup.IndexOfInput);
            return file;
        }

        void fsv_NextPrevImageRequired(object sender, bool next)
        {
            // Moves Startup.CurrentIndex one step within the input list and reloads the viewer; at
            // either end the request is ignored and the current image stays.
            if (next)
            {
                if (Startup.CurrentIndex < Startup.InputFiles.Count - 1)
                {
                    Startup.CurrentIndex++;
                    this.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    try
                    {
                        string tmpfile = MakePreviewImage();
                        ((FullScreenViewer)sender).LoadFromFile(tmpfile);
                        // The viewer has already loaded the file, so the temporary copy is removed
                        // right away and a failed delete is ignored.
                        try { File.Delete(tmpfile); }
                        catch { }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ex.Message, "Bytescout Watermarking Suite");
                    }
                }
            }
            else
            {
                if (Startup.CurrentIndex > 0)
                {
                    // Decrementing the shared index before rendering makes MakePreviewImage use
                    // the previous input file.
                    Startup.CurrentIndex = Startup.CurrentIndex - 1;

                    this.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    try
                    {
                        string tmpfile = MakePreviewImage();
                        ((FullScreenViewer)sender).LoadFromFile(tmpfile);
                        try { File.Delete(tmpfile); }
                        catch { }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ex.Message, "Bytescout Watermarking Suite");
                    }
                }
            }
        }

        #endregion

        #region event handers

        private void tabPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Mode is set first so that the pane shown next comes from the list on the newly
            // selected tab, then the mode is saved to the config.
            Mode = (WatermarkingMode)tabPresets.SelectedIndex;
            list_SelectedIndexChanged(Mode == WatermarkingMode.SingleWatermark ? lbPresets : lbPresetsMulti, EventArgs.Empty);
            Startup.AppConfig.WatermarkingMode = Mode;
        }
      
        /// <summary>
        /// Reset this exit.
        /// </summary>
        public void Reset()
        { }
        
        /// <summary>
        /// If item is checked, update the check list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbPresetsMulti_ItemChecked(Object sender, EventArgs e)
        {
            // Saves the full set of checked indices, replacing the previous saved set, whenever
            // any check box changes.
            Startup.AppConfig.CheckedWatermarks = this.lbPresetsMulti.CheckedIndices;
        }

        /// <summary>
        /// Context menu functinality
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuHandler(Object sender, EventArgs e)
        {
            MenuItem mnu = (MenuItem)sender;
            // Every branch repaints the list and saves CheckedIndices to the config, so the check
            // marks drawn and the saved state match.
            switch((string)mnu.Tag)
            {
                case "None":
                    // Marks the current item as checked by setting its check flag directly.
                    if (lbPresetsMulti.SelectedItem != null)
                    {
                        ((PresetInfo)lbPresetsMulti.SelectedItem).check = true;
                        lbPresetsMulti.Invalidate();
                        Startup.AppConfig.CheckedWatermarks = lbPresetsMulti.CheckedIndices;
                    }
                    break;
                case "Invert":
                    if (lbPresetsMulti.SelectedItem != null)
                    {
                        // Replaces all checks with the current item alone.
                        lbPresetsMulti.CheckedIndices = new int[] { lbPresetsMulti.SelectedIndex };
                        lbPresetsMulti.Invalidate();
                        Startup.AppConfig.CheckedWatermarks = lbPresetsMulti.CheckedIndices;
                    }
                    break;
                case "Clear":
                    // An empty index array unchecks every item.
                    lbPresetsMulti.CheckedIndices = new int[0];
                    lbPresetsMulti.Invalidate();
                    Startup.AppConfig.CheckedWatermarks = lbPresetsMulti.CheckedIndices;
                    break;
                case "All":
                    // Sets the check flag on every preset in the list, so CheckedIndices then
                    // covers all items.
                    foreach (PresetInfo pi in lbPresetsMulti.Items)
                        pi.check = true;
                    lbPresetsMulti.Invalidate();
                    Startup.AppConfig.CheckedWatermarks = lbPresetsMulti.CheckedIndices;
                    break;

            }


        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Only managed components are released here, and only when called from Dispose rather
			// than from a finalizer.
			if( disposing )
			{
				if(components != null)
				{ components.Dispose();  }
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();            
            this.lblPresetsList = new System.Windows.Forms.Label();
            this.lblSettings = new System.Windows.Forms.Label();
            this.btnPreview = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelSettings = new global::BorderPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.lblPresetsList);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(690, 29);
            this.panel1.TabIndex = 2;
            //
            // lblPresetsList
            //
            this.lblPresetsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPresetsList.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblPresetsList.Location = new System.Drawing.Point(0, 0);
            this.lblPresetsList.Name = "lblPresetsList";
            this.lblPresetsList.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblPresetsList.Size = new System.Drawing.Size(690, 29);
            this.lblPresetsList.TabIndex = 0;
            this.lblPresetsList.Text = "Select watermark presets";
            this.lblPresetsList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // lblSettings
            //
            this.lblSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSettings.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblSettings.ForeColor = System.Drawing.Color.White;
            this.lblSettings.Location = new System.Drawing.Point(372, 35);
            this.lblSettings.Margin = new System.Windows.Forms.Padding(6, 6, 6, 3);
            this.lblSettings.Name = "lblSettings";
            this.lblSettings.Size = new System.Drawing.Size(312, 21);
            this.lblSettings.TabIndex = 15;
            this.lblSettings.Text = "Settings";
            this.lblSettings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // btnPreview
            //
            this.btnPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPreview.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnPreview.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.dcf;
            this.btnPreview.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPreview.Location = new System.Drawing.Point(372, 380);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(312, 23);
            this.btnPreview.TabIndex = 2;
            this.btnPreview.Text = "Preview watermark";
            this.btnPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            //
            // panel2
            //
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Location = new System.Drawing.Point(6, 35);
            this.panel2.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(360, 368);
            this.panel2.TabIndex = 17;
            //
            // panelSettings
            //
            this.panelSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSettings.LineStyle = global::BorderPanel.BorderLineStyle.Bump;
            this.panelSettings.Location = new System.Drawing.Point(372, 62);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Padding = new System.Windows.Forms.Padding(3);
            this.panelSettings.Size = new System.Drawing.Size(312, 312);
            this.panelSettings.TabIndex = 1;
            //
            // PageWatermarks
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.lblSettings);
            this.Controls.Add(this.panelSettings);
            this.Controls.Add(this.panel1);
            this.Name = "PageWatermarks";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.Size = new System.Drawing.Size(690, 410);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

    }
}
