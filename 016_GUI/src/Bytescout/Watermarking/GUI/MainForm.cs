/*
 * Runs the main window of a batch image-watermarking wizard. It stacks the wizard pages as docked
 * user controls, shows one at a time, and moves between them with Back, Next and Cancel, checking
 * each page's input before leaving it. Next on the watermarks page rebuilds the shared watermark
 * list, Next on the output page makes sure the output folder exists, and arriving at the finish
 * page runs the watermarking. Window bounds and state go into the shared app configuration as the
 * form moves, and that configuration is saved on closing. A save button writes settings to an XML
 * file on the later pages and reads one on the earlier pages, using a shared pair of value
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Xml;

namespace Bytescout.Watermarking.GUI {
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public sealed class MainForm : System.Windows.Forms.Form {
		#region ------------------------------------------ Fields and constructor ------------------------------------

        /// <summary>
        /// Title text built once in the constructor. ShowPage uses it as the base for the window
        /// title, sometimes adding the single input file's name.
        /// </summary>
        private string titleBase;

		/// <summary>
		/// Position in pages, not a fixed page number. Because the welcome page is optional, the
		/// input files page sits at index 1 when the welcome page is shown and at 0 when it is not.
		/// </summary>
		private int currentPageIndex;
		/// <summary>
		/// Wizard pages in navigation order, filled by the constructor. Back and Next move through
		/// this list, and ShowPage derives the Back/Next enabled state from a page's index in it.
		/// </summary>
		private List<System.Windows.Forms.UserControl> pages = new List<UserControl>();
		/// <summary>
		/// Set once in the constructor from whether the DVD release file exists. While false,
		/// ShowPage leaves the DVD button hidden on every page.
		/// </summary>
		private bool shouldShowDvdReleasePage;
		/// <summary>
		/// Set just before the form closes from the DVD button.
		/// </summary>
		private bool upgradePageRequested;
		/// <summary>
		/// Designer container that owns the tooltip; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The six page controls are created before InitializeComponent and are added to Controls
		/// and pages only afterwards, by the constructor.
		/// </summary>
		private PageWelcome pageWelcome;
		private PageInputFiles pageFiles;
		private PageWatermarks pageWatermarks;
		private PageAdjustments pageAdjustments;
		private PageOutputOptions pageOutputOptions;
		private PageFinish pageFinish;
		private BorderPanel bottomPanel;
		private Button btcancel;
		private Button btback;
		private Button btnext;
		private LinkLabel lllicenseinfo;
		private Button btsave;
		private Button btmanual;
		private Button btShowUpgradePage;
		private ToolTip ttip;

		/// <summary>
		/// Builds the pages, applies localization and the saved window placement, then docks the
		/// pages in wizard order. It does not call ShowPage, so the first page's buttons keep their
		/// designer state until the first navigation, apart from Application_Idle's updates to
		/// Next.
		/// </summary>
		public MainForm()
		{
			// The pages are created here rather than in InitializeComponent. The constructor then
			// decides which of them join the wizard, since the welcome page depends on
			// configuration.
			pageWelcome = new PageWelcome();
			pageFiles = new PageInputFiles();
			pageWatermarks = new PageWatermarks();
			pageAdjustments = new PageAdjustments();
			pageOutputOptions = new PageOutputOptions();
			pageFinish = new PageFinish();

			// Must run before localization and before the placement code below, because those
			// touch the buttons, the panel and the form bounds that the designer creates.
			InitializeComponent();
			// --------------------------------------------------------------------
			Startup.Translator.LocalizeForm(this);

			// With visual styles the bottom button strip gets a white background.
			if((Application.RenderWithVisualStyles == true)){
				this.bottomPanel.BackColor = System.Drawing.Color.White;
			}
			// --------------------------------------------------------------------
			titleBase = String.Format("Batch Watermarker for .NET {0}", "Standard", this.ProductVersion);
			// The window title is fixed from here on except for ShowPage appending an input file
			// name. Changing titleBase later would only show up at the next ShowPage call.
			titleBase += " (Unregistered Evaluation Version)";
			// --------------------------------------------------------------------
			lllicenseinfo.Text = Startup.Translator.GetString("v3_bvinfo", "Evaluation Version");
			// Sets the initial window title to the base text.
			this.Text = titleBase;

			// --------------------------------------------------------------------
			var wp = Startup.AppConfig.WindowPlacement;
			// also check to make sure we are not being popped off the screen, the best we can do
			// is make sure the upper left is onscreen
			if (wp == Rectangle.Empty
			    || wp.Left < 0 || wp.Top < 0
			    || wp.Right > SystemInformation.WorkingArea.Right
			    || wp.Bottom > SystemInformation.WorkingArea.Bottom)
				this.StartPosition = FormStartPosition.CenterScreen;
			else
				this.Bounds = wp;
			// The maximized state is applied after the bounds. Restoring from maximized then
			// returns to the saved normal-size rectangle rather than the designer size.
			if (Startup.AppConfig.IsMaximized)
				this.WindowState = FormWindowState.Maximized;
			// --------------------------------------------------------------------
			if (Startup.AppConfig.ShowWelcomePage) {
				// Only pages added in this block and below take part in navigation. A welcome page
				// switched off in configuration is never added to Controls or pages.
				this.pageWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Controls.Add(this.pageWelcome);
				// Adding welcome first keeps it at index 0, so Back is disabled on it and Start
				// Again returns to it.
				this.pages.Add(this.pageWelcome);
			}
			// --------------------------------------------------------------------
			this.pageFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			// Each page is docked to fill, added to Controls and appended to pages, in that order.
			// The append order is the wizard order.
			this.Controls.Add(this.pageFiles);
			// Input files page.
			this.pages.Add(this.pageFiles);
			// --------------------------------------------------------------------
			this.pageWatermarks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.pageWatermarks);
			// Watermarks page.
			this.pages.Add(this.pageWatermarks);
			// --------------------------------------------------------------------
			this.pageAdjustments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.pageAdjustments);
			// Adjustments page.
			this.pages.Add(this.pageAdjustments);
			// --------------------------------------------------------------------
			this.pageOutputOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.pageOutputOptions);
			// Output options page. On this page ShowPage relabels Next as Start.
			this.pages.Add(this.pageOutputOptions);
			// --------------------------------------------------------------------
			this.pageFinish.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.pageFinish);
			// Finish page, last in the list. Arriving here triggers the watermarking run in
			// ShowPage.
			this.pages.Add(this.pageFinish);
			// --------------------------------------------------------------------
			this.bottomPanel.SendToBack();
			// --------------------------------------------------------------------
			this.SizeChanged += new EventHandler(MainForm_SizeChanged);
			// Size and location handlers copy the window placement into the shared config on every
			// change. OnClosing then persists it, and the constructor reads it back on the next
			// start.
			this.LocationChanged += new EventHandler(MainForm_LocationChanged);
			// Application.Idle fires whenever the message queue empties. The Next-button checks
			// below therefore run continuously rather than only on navigation.
			Application.Idle += new EventHandler(Application_Idle);
			// --------------------------------------------------------------------
			shouldShowDvdReleasePage = System.IO.File.Exists(dvdReleasePagePath);
			// The button is made visible here before any page is shown. ShowPage then restricts it
			// to the input files page.
			if (shouldShowDvdReleasePage)
				this.btShowUpgradePage.Visible = true;
		}

		/// <summary>
		/// Overrides the Next state that ShowPage computed for two pages. On the watermarks page at
		/// least one preset must be selected, and on the files page the list must hold at least one
		/// file. Other pages keep whatever ShowPage set.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			// if in wizard page 3 (watermarks), do a quick check to make sure that 
			// Next is disabled if pageWatermarks.SelectedWatermark == null
			if (pages[currentPageIndex] == pageWatermarks) {
				// A null or empty selection keeps Next disabled. OnClick_btnext relies on this
				// because it enumerates SelectedWatermarks without a null check.
				btnext.Enabled = pageWatermarks.SelectedWatermarks != null &&
					pageWatermarks.SelectedWatermarks.Length > 0;
			} else if (pages[currentPageIndex] == pageFiles) {
				// Reads the files page's list view directly. An empty list blocks leaving the
				// files page.
				btnext.Enabled = pageFiles.lvFiles.Items.Count > 0;
			}
		}

		#region Release For DVD Page

		/// <summary>
		/// Handles the DVD release button, shown only on the input files page when the file existed
		/// at startup.
		/// </summary>
		private void btShowUpgradePage_Click(object sender, EventArgs e)
		{
			// Sets the flag before anything else, then closes the main window.
			upgradePageRequested = true;
			// Closing runs OnClosing, which saves the configuration, before the file is opened.
			Close();
			// Opens the relative path through Process.Start. An exception here is not caught by
			// this handler.
			System.Diagnostics.Process.Start(dvdReleasePagePath);
		}

		/// <summary>
		/// Static and fixed. The constructor's File.Exists check and the Process.Start above both
		/// resolve it against the current directory.
		/// </summary>
		private static string dvdReleasePagePath = "__dvd-release-Package.png";

		#endregion

		#endregion

		#region ------------------------------------------------ Event handlers -------------------------------------

		/// <summary>
		/// Load handler wired by the designer; it does nothing.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Makes one page visible and hides the others by type, sets the Back/Next/Cancel/save
		/// button state, and updates the title. For the finish page it also runs the watermarking
		/// before returning.
		/// </summary>
		private void ShowPage(UserControl page)
		{
			// Visibility is decided by type, so every page control is set each call. Exactly one
			// matches the page passed in.
			pageWelcome.Visible = page is PageWelcome;
			pageFiles.Visible = page is PageInputFiles;
			pageWatermarks.Visible = page is PageWatermarks;
			pageAdjustments.Visible = page is PageAdjustments;
			pageOutputOptions.Visible = page is PageOutputOptions;
			pageFinish.Visible = page is PageFinish;

			// IndexOf gives the wizard position. Back is enabled from index 1 onward and Next
			// until the last page; for example with the welcome page present, the finish page at
			// index 5 gets Next disabled here.
			int pageIndex = pages.IndexOf(page);

			// Back is enabled from index 1 onward.
			btback.Enabled = (pageIndex > 0);
			// Next is enabled until the last page; the finish page block below overrides this
			// anyway.
			btnext.Enabled = (pageIndex < pages.Count - 1);
			// Cancel is re-enabled on every page, undoing the finish page disabling it after a
			// run.
			btcancel.Enabled = true;

			// Release for DVD button
			if (shouldShowDvdReleasePage) {
				// The DVD button appears only on the input files page, and only when the file
				// existed at startup.
				btShowUpgradePage.Visible = (page is PageInputFiles);
			}
			// Save Wizard / Save Output Settings button
			if (page is PageWelcome || page is PageInputFiles || page is PageWatermarks) {
				// On the three early pages the save button is labelled for the wizard.
				// OnClick_btApply loads a settings file on these pages.
				btsave.Visible = true;
				btsave.Text = Startup.Translator.GetString("backup_wizard&Save Wizard...", "Sa&ve Wizard...");
			} else if (page is PageOutputOptions || page is PageFinish) {
				// On the output and finish pages the button is labelled for output settings, and
				// OnClick_btApply writes the settings file.
				btsave.Visible = true;
				btsave.Text = Startup.Translator.GetString("backup_output&Save Output Settings...", "Sa&ve Output Settings...");
			} else {
				// The adjustments page is the only page without the button.
				btsave.Visible = false;
			}

			// Start button on the output options page
			if (page is PageOutputOptions) {
				// On the output options page Next reads Start in bold, because the next step
				// launches the run on the finish page.
				btnext.Text = Startup.Translator.GetString("backup_start&Start", "&Start");
				// Builds a new bold font at the default size each time this page is shown.
				btnext.Font = new Font("MS Sans Serif", SystemFonts.DefaultFont.Size, FontStyle.Bold);
			} else {
				// Every other page puts back the plain Next label and default font, so going Back
				// from output options restores it.
				btnext.Text = Startup.Translator.GetString("&Next >", "&Next >");
				btnext.Font = SystemFonts.DefaultFont;
			}

			// no prev, next buttons on finished page
			if (page is PageFinish) {
				// Processes pending window messages so the finish page can paint and the button
				// changes show before the run begins.
				Application.DoEvents();
				// Relabels Next as Finish before the run begins.
				btnext.Text = Startup.Translator.GetString("&Finish", "&Finish");
				// Both navigation buttons are off until the run returns. Cancel is still enabled
				// from above, and OnClick_btcancel sends it to pageFinish.Stop while this page is
				// current.
				btnext.Enabled = false;
				btback.Enabled = false;
				// ShowPage does not continue to Done until this call returns. Next is only
				// re-enabled after that, so Finish cannot be clicked before the run ends.
				Startup.ExecuteWatermarking();
				// Marks the finish page done once the run returns.
				pageFinish.Done();
				// Next, now labelled Finish, becomes the only way forward. Cancel is disabled
				// because OnClick_btnext handles leaving this page.
				btnext.Enabled = true;
				// Cancel is disabled once the run is done.
				btcancel.Enabled = false;
			}

			// --------------------------------------------------------------------
			// main form title
			if (page is PageWelcome || page is PageInputFiles) {
				// Early pages show just the base title.
				this.Text = titleBase;
			} else {
				// Later pages append the file name only when exactly one input file is loaded. For
				// example with one file the title becomes the base plus " - " plus its file name
				// without folder, and with zero or several files it stays the base.
				this.Text = Startup.InputFiles.Count == 1
					? titleBase + " - " + System.IO.Path.GetFileName(Startup.InputFiles[0].path)
					: titleBase;
			}

			// --------------------------------------------------------------------
			// set focus so that alt-n and alt-p can be used on any page
			page.Focus();
		}

		/// <summary>
		/// Cancel button and Escape key, since the designer makes btcancel the form's CancelButton.
		/// </summary>
		private void OnClick_btcancel(object sender, EventArgs e)
		{
			// On the finish page Cancel stops the run instead of closing. On any other page it
			// closes the form, which saves configuration through OnClosing.
			if (pages[currentPageIndex] == pageFinish) {
				pageFinish.Stop();
			} else {
				Close();
			}
		}

		/// <summary>
		/// Validates or commits the current page, then advances one page. A return inside a branch
		/// keeps the user on the current page. The finish page branch always returns, either
		/// restarting the wizard or closing.
		/// </summary>
		private void OnClick_btnext(object sender, EventArgs e)
		{
			// Leaving the input files page needs no check here because Application_Idle disables
			// Next while the list is empty.
			if (pages[currentPageIndex] == pageFiles) {
				// select the first input file if none is selected yet
				if (Startup.CurrentIndex == -1 && Startup.InputFiles.Count > 0) {
					Startup.CurrentIndex = 0;
				}
			} else if (pages[currentPageIndex] == pageWatermarks) {
				// Startup.Watermarks is rebuilt from scratch on every Next. Going back and forward
				// again never leaves stale entries.
				Startup.Watermarks.Clear();
				// Presets are checked in selection order. The first one that fails with a message
				// stops the loop, so the list then holds only the presets before it.
				foreach (PresetInfo p in pageWatermarks.SelectedWatermarks) {
					// Perform init checks here
					string message;
					// A preset that fails IsValid but returns an empty message is still added,
					// because the error path needs both a failed check and a non-empty message.
					if (!p.WatermarkObject.IsValid(out message) && !String.IsNullOrEmpty(message)) {
						string resultMsg = "";
						// Maps the validation codes to readable text. A code not listed leaves
						// resultMsg empty, so the box shows only the preset name.
						switch (message) {
							case "STAMP_NO_LEFT_TOP":
							case "TEXT_NO_LEFT_TOP":
								resultMsg = Startup.Translator.GetString("The top-left corner must be within both the left and top margins, with at least 1 pixel to spare!", "The top-left corner must be within both the left and top margins, with at least 1 pixel to be visible!");
								break;
							case "STAMP_TOO_BIG":
								resultMsg = Startup.Translator.GetString("This image file is too big (width + 2*margins > document width or height + 2*margins > document height).", "This image file is too big (width + 2*margins > document width or height + 2*margins > document height).");
								break;
							case "TEXT_TOO_SMALL":
								resultMsg = Startup.Translator.GetString("The font is too small", "The font is too small (line height is less than 4 pixels).");
								break;
						}

						// Prefixes the preset name so the user can see which preset failed. The
						// return keeps the wizard on the watermarks page.
						MessageBox.Show(p.Name + " " + resultMsg, "v3_bvwmarker");
						return;
					} else {
						// Only presets that pass, or fail without a message, reach the shared list
						// used by the run.
						Startup.Watermarks.Add(p.WatermarkObject);
					}
				}
			} else if (pages[currentPageIndex] == pageOutputOptions) {
				// The output folder must exist before the finish page starts the run. The user is
				// asked to create it if it does not.
				if (!System.IO.Directory.Exists(Startup.OutputSettings.OutputDirectory)) {
					String s = String.Format(Startup.Translator.GetString("backup_CreateOutputDir", "Output directory {0} does not exist. Create it?"), Startup.OutputSettings.OutputDirectory);
					// Yes creates the folder and then advances. No returns and stays on the output
					// options page.
					if (MessageBox.Show(s, "v3_bvwmarker", MessageBoxButtons.YesNo) == DialogResult.Yes) {
						System.IO.Directory.CreateDirectory(Startup.OutputSettings.OutputDirectory);
					} else {
						return;
					}
				}
			} else if (pages[currentPageIndex] == pageFinish) {
				// Both settings are read before the branch so the folder can be opened whether the
				// wizard restarts or closes.
				bool explorem = Startup.AppConfig.ExploreOutputFolder;
				FinalActions fa = Startup.AppConfig.FinalAction;

				// Opens the output folder through the shell. A failure is reported and does not
				// stop the restart or close below.
				if (explorem) {
					System.Diagnostics.Process p = new System.Diagnostics.Process();
					p.StartInfo.FileName = Startup.OutputSettings.OutputDirectory;
					p.StartInfo.UseShellExecute = true;
					try {
						p.Start();
					} catch (Exception ex) {
						MessageBox.Show(ex.Message, "v3_bvwmarker");
					}
				}

				// Start Again resets the input, watermark and finish pages and clears shared
				// state. The wizard then returns to index 0, which is the welcome page if it is
				// shown and the input files page otherwise.
				if (fa == FinalActions.StartAgain) {
					this.pageFiles.Reset();
					this.pageWatermarks.Reset();
					this.pageFinish.Reset();

					// Clears shared Startup state after the three pages have been reset.
					Startup.ClearAll();

					// Index 0 is the welcome page when shown, otherwise the input files page.
					currentPageIndex = 0;
					ShowPage(pages[currentPageIndex]);
					// Returns so the shared increment below does not skip past the first page.
					return;
				} else {
					// Any other final action closes the form.
					Close();
					return;
				}
			}

			// The bound check keeps the index inside pages. On the last page Next falls through
			// without moving.
			if (currentPageIndex + 1 < pages.Count) {
				currentPageIndex++;
				ShowPage(pages[currentPageIndex]);
			}
		}

		/// <summary>
		/// Moves back one page when not already on the first.
		/// </summary>
		private void OnClick_btback(object sender, EventArgs e)
		{
			// The loop always breaks after one pass, so it acts as a single guarded step. At index
			// 0 nothing happens.
			for (; currentPageIndex > 0; ) {
				currentPageIndex--;
				ShowPage(pages[currentPageIndex]);
				break;
			}
		}

		/// <summary>
		/// FormClosing handler.
		/// </summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			// Persists the shared configuration, including the window placement collected by the
			// size and location handlers. Every way of closing the form passes through here.
			Startup.AppConfig.Save();
		}

		/// <summary>
		/// Records maximized state and, when not maximized, the bounds.
		/// </summary>
		private void MainForm_SizeChanged(object sender, EventArgs e)
		{
			// remember settings so we can restore on next run
			Config c = Startup.AppConfig;
			// The flag is written on every size change, so it reflects the last state before
			// closing.
			c.IsMaximized = (this.WindowState == FormWindowState.Maximized);
			// if not maximised, store dimensions
			if (this.WindowState != FormWindowState.Maximized) {
				// Bounds are stored only outside the maximized state, so the restored size is the
				// last normal one. A minimized window also lands here; Windows reports it far
				// off-screen, so the constructor's negative-coordinate check would fall back to
				// centering.
				c.WindowPlacement = this.Bounds;
			}
		}

		/// <summary>
		/// Moving the window without resizing only reaches this handler. It mirrors the
		/// non-maximized rule from MainForm_SizeChanged.
		/// </summary>
		private void MainForm_LocationChanged(object sender, EventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized) {
				// Same placement store as in MainForm_SizeChanged.
				Startup.AppConfig.WindowPlacement = this.Bounds;
			}
		}

		/// <summary>
		/// Opens the download page from the license link through the shell, so the default handler
		/// for the address opens it. Start failures such as a missing handler are shown in a
		/// message box rather than thrown.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo.UseShellExecute = true;
			p.StartInfo.FileName = "http://www.vendor.example/download.html#b5";
			try {
				p.Start();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "v3_bvwmarker");
			}
		}

		#region Process form

		/// <summary>
		/// Handler of the save button. It saves settings on the output and finish pages and loads a
		/// settings file on every other page where the button is visible.
		/// </summary>
		private void OnClick_btApply(object sender, EventArgs e)
		{
			// The wait cursor is set before the file dialog opens. DoEvents lets it show first.
			this.Cursor = Cursors.WaitCursor;
			Application.DoEvents();
			try {
				// The page decides direction: the output options or finish page writes a file.
				// Returning here still runs the finally block that resets the cursor.
				if (pages[currentPageIndex] == pageOutputOptions || pages[currentPageIndex] == pageFinish) {
					SaveSettings();
					return;
				}
				// Errors from loading are shown in a box. LoadSettings also catches most of its
				// own, so this catch covers what escapes it.
				try {
					LoadSettings();
				} catch (Exception ex) {
					MessageBox.Show(ex.Message, "v3_bvwmarker");
				}
			} finally {
				// The cursor is restored in every case, including the early return after saving.
				this.Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Manual

		/// <summary>
		/// Opens the manual page through the shell. The button is hidden in the designer, and
		/// nothing in this form makes it visible.
		/// </summary>
		private void OnClick_btmanual(object sender, EventArgs e)
		{
			System.Diagnostics.Process m = new System.Diagnostics.Process();
			m.StartInfo.UseShellExecute = true;
			m.StartInfo.FileName = "http://www.vendor.example/products/desktop/batchwatermarker/index.html";
			try {
				m.Start();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "v3_bvwmarker");
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Releases the designer container, which owns the tooltip. base.Dispose then disposes the
		/// child controls, including the page controls added to Controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout. It sets the bottom panel buttons, anchors them to the lower edge,
		/// makes Next the Enter-key AcceptButton and Cancel the Escape-key CancelButton, and wires
		/// every click handler this form uses. Next and Cancel are anchored bottom-right and the
		/// save and DVD buttons bottom-left, so resizing keeps them at their edges. The form cannot
		/// shrink below the set minimum size.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.ttip = new System.Windows.Forms.ToolTip(this.components);
			this.btnext = new System.Windows.Forms.Button();
			this.btcancel = new System.Windows.Forms.Button();
			this.bottomPanel = new BorderPanel();
			this.btmanual = new System.Windows.Forms.Button();
			this.btShowUpgradePage = new System.Windows.Forms.Button();
			this.btsave = new System.Windows.Forms.Button();
			this.lllicenseinfo = new System.Windows.Forms.LinkLabel();
			this.btback = new System.Windows.Forms.Button();
			this.bottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ttip
			// 
			this.ttip.AutoPopDelay = 10000;
			this.ttip.InitialDelay = 200;
			this.ttip.IsBalloon = true;
			this.ttip.ReshowDelay = 100;
			// 
			// btnext
			// 
			this.btnext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnext.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnext.Location = new System.Drawing.Point(572, 29);
			this.btnext.Name = "btnext";
			this.btnext.Size = new System.Drawing.Size(75, 23);
			this.btnext.TabIndex = 0;
			this.btnext.Text = "&Next >";
			this.btnext.UseVisualStyleBackColor = true;
			this.btnext.Click += new System.EventHandler(this.OnClick_btnext);
			// 
			// btcancel
			// 
			this.btcancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btcancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btcancel.Location = new System.Drawing.Point(665, 29);
			this.btcancel.Name = "btcancel";
			this.btcancel.Size = new System.Drawing.Size(75, 23);
			this.btcancel.TabIndex = 2;
			this.btcancel.Text = "Cancel";
			this.btcancel.UseVisualStyleBackColor = true;
			this.btcancel.Click += new System.EventHandler(this.OnClick_btcancel);
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(this.btmanual);
			this.bottomPanel.Controls.Add(this.btShowUpgradePage);
			this.bottomPanel.Controls.Add(this.btsave);
			this.bottomPanel.Controls.Add(this.lllicenseinfo);
			this.bottomPanel.Controls.Add(this.btback);
			this.bottomPanel.Controls.Add(this.btnext);
			this.bottomPanel.Controls.Add(this.btcancel);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.LineStyle = BorderPanel.BorderLineStyle.Etched;
			this.bottomPanel.Location = new System.Drawing.Point(0, 480);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.SideSelection = BorderPanel.BorderSide.Top;
			this.bottomPanel.Size = new System.Drawing.Size(752, 64);
			this.bottomPanel.TabIndex = 0;
			// 
			// btmanual
			// 
			this.btmanual.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btmanual.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btmanual.ForeColor = System.Drawing.Color.Crimson;
			this.btmanual.Location = new System.Drawing.Point(342, 27);
			this.btmanual.Name = "btmanual";
			this.btmanual.Size = new System.Drawing.Size(143, 27);
			this.btmanual.TabIndex = 7;
			this.btmanual.Text = "Manual";
			this.ttip.SetToolTip(this.btmanual, resources.GetString("btmanual.ToolTip"));
			this.btmanual.UseVisualStyleBackColor = true;
			this.btmanual.Visible = false;
			this.btmanual.Click += new System.EventHandler(this.OnClick_btmanual);
			// 
			// btShowUpgradePage
			// 
			this.btShowUpgradePage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btShowUpgradePage.Location = new System.Drawing.Point(167, 29);
			this.btShowUpgradePage.Name = "btShowUpgradePage";
			this.btShowUpgradePage.Size = new System.Drawing.Size(169, 23);
			this.btShowUpgradePage.TabIndex = 6;
			this.btShowUpgradePage.Text = "Release for DVD";
			this.btShowUpgradePage.UseVisualStyleBackColor = true;
			this.btShowUpgradePage.Visible = false;
			this.btShowUpgradePage.Click += new System.EventHandler(this.btShowUpgradePage_Click);
			// 
			// btsave
			// 
			this.btsave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btsave.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.SaveIcon;
			this.btsave.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btsave.Location = new System.Drawing.Point(12, 29);
			this.btsave.Name = "btsave";
			this.btsave.Size = new System.Drawing.Size(149, 23);
			this.btsave.TabIndex = 5;
			this.btsave.Text = "Sa&ve Wizard...";
			this.btsave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btsave.UseVisualStyleBackColor = true;
			this.btsave.Click += new System.EventHandler(this.OnClick_btApply);
			// 
			// lllicenseinfo
			// 
			this.lllicenseinfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lllicenseinfo.Location = new System.Drawing.Point(12, 8);
			this.lllicenseinfo.Name = "lllicenseinfo";
			this.lllicenseinfo.Size = new System.Drawing.Size(324, 13);
			this.lllicenseinfo.TabIndex = 3;
			this.lllicenseinfo.TabStop = true;
			this.lllicenseinfo.Text = "Evaluation Version";
			this.lllicenseinfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// btback
			// 
			this.btback.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btback.Enabled = false;
			this.btback.Location = new System.Drawing.Point(491, 29);
			this.btback.Name = "btback";
			this.btback.Size = new System.Drawing.Size(75, 23);
			this.btback.TabIndex = 1;
			this.btback.Text = "< &Back";
			this.btback.UseVisualStyleBackColor = true;
			this.btback.Click += new System.EventHandler(this.OnClick_btback);
			// 
			// MainForm
			// 
			this.AcceptButton = this.btnext;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btcancel;
			this.ClientSize = new System.Drawing.Size(752, 544);
			this.Controls.Add(this.bottomPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(760, 550);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ttip.SetToolTip(this, "");
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.bottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region Restore Wizard Settings

		/// <summary>
		/// Picks an XML settings file and applies each known section of it. Global sections go into
		/// the shared app configuration and preset sections go into the matching preset's own
		/// configuration, after which three pages refresh their controls.
		/// </summary>
		private void LoadSettings()
		{
			// Opens a file dialog filtered to XML settings files.
			System.Windows.Forms.OpenFileDialog fdlg = new OpenFileDialog();
			fdlg.Filter = "BatchWatermarkSettings Files (.xml) |*.xml|All files (*.*)|*.*";
			fdlg.SupportMultiDottedExtensions = true;
			// Starts in the folder used last for settings files. Save shares the same setting, so
			// the two dialogs open where the other left off.
			fdlg.InitialDirectory = Startup.AppConfig.LastUsedFolder4;

			// Cancelling the dialog leaves every setting untouched.
			if(fdlg.ShowDialog() != DialogResult.OK)
				return;
			// The folder is remembered as soon as a file is chosen, even if loading it then fails.
			Startup.AppConfig.LastUsedFolder4 = System.IO.Path.GetDirectoryName(fdlg.FileName);

			try {
				XmlDocument d = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched while loading.
				d.XmlResolver = null;
				// A malformed file or an unreadable path throws here and lands in the catch below
				// with nothing applied.
				d.Load(fdlg.FileName);
				XmlElement root = d.DocumentElement;
				// Any other root name, or an empty document, is rejected with a message and no
				// changes.
				if (root != null && root.Name == "BatchWatermarkSettings") {
					// Selects only direct property children of the root. Each one's type attribute
					// picks which switch case below reads its values.
					XmlNodeList props = root.SelectNodes("property");
					PresetInfo p;
					// Sections are applied in file order. A type listed twice is applied twice,
					// with the later values overwriting the earlier ones.
					foreach (XmlElement e in props) {
						string id = e.GetAttribute("type");
						// A type that matches no case is skipped, so files holding extra sections
						// still load.
						switch (id) {
							case "global":
								// Global and shared-settings values go into Startup.AppConfig,
								// under the key the config property reads (restoreSingle's key
								// argument where it differs from the value name).
								restoreSingle<WatermarkingMode>(d, e, "mode", Startup.AppConfig, "WatermarkingMode");
								// The file's currentWatermarkTab value is stored under
								// SelectedWatermark, its name in the config.
								restoreSingle<int>(d, e, "currentWatermarkTab", Startup.AppConfig, "SelectedWatermark");
								// The selected preset indexes are stored under CheckedWatermarks.
								restoreSingle<int[]>(d, e, "selectedPresets", Startup.AppConfig, "CheckedWatermarks");
								break;
							// PlainText holds the shared watermark settings kept in the app
							// configuration. Its names match the save side, including
							// TextTransparency being stored back into TextFitsPageTransparency.
							case "PlainText":
								restoreSingle<string>(d, e, "Text", Startup.AppConfig, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", Startup.AppConfig);
								restoreSingle<Color>(d, e, "TextColor", Startup.AppConfig);
								restoreSingle<int>(d, e, "TextTransparency", Startup.AppConfig, "TextFitsPageTransparency");
								restoreSingle<int>(d, e, "LeftMargin", Startup.AppConfig);
								restoreSingle<int>(d, e, "TopMargin", Startup.AppConfig);
								restoreSingle<int>(d, e, "RightMargin", Startup.AppConfig);
								restoreSingle<int>(d, e, "BottomMargin", Startup.AppConfig);
								restoreSingle<bool>(d, e, "Antialiasing", Startup.AppConfig);
								restoreSingle<DiagonalOrientation>(d, e, "DiagonalOrientationForTextThatFitsPage", Startup.AppConfig, "TextFitsPageDiagonalOrientation");
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", Startup.AppConfig);
								restoreSingle<TextAlignment>(d, e, "TextAlignment", Startup.AppConfig);
								restoreSingle<int>(d, e, "FillRate", Startup.AppConfig);
								// The file's Filename value becomes the StampImage setting. Every
								// stamp preset below uses the same pairing.
								restoreSingle<string>(d, e, "Filename", Startup.AppConfig, "StampImage");
								restoreSingle<int>(d, e, "Transparency", Startup.AppConfig);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", Startup.AppConfig);
								restoreSingle<int>(d, e, "ImageRotation", Startup.AppConfig);
								// Scale is read as a float and stored as ImageScale.
								restoreSingle<float>(d, e, "Scale", Startup.AppConfig, "ImageScale");
								restoreSingle<int>(d, e, "ColorizeRed", Startup.AppConfig);
								restoreSingle<int>(d, e, "ColorizeGreen", Startup.AppConfig);
								restoreSingle<int>(d, e, "ColorizeBlue", Startup.AppConfig);
								restoreSingle<DiagonalOrientation>(d, e, "DiagonalOrientationForDiagonalsThatFit", Startup.AppConfig, "StampFitsPageDiagonalOrientation");
								restoreSingle<Bytescout.Watermarking.Presets.WatermarkRotation>(d, e, "VerticalRotationDirection", Startup.AppConfig);
								restoreSingle<Color>(d, e, "BackgroundColor", Startup.AppConfig);
								restoreSingle<int>(d, e, "BackgroundTransparency", Startup.AppConfig);
								restoreSingle<int>(d, e, "Roundness", Startup.AppConfig);
								restoreSingle<int>(d, e, "LeftPadding", Startup.AppConfig);
								restoreSingle<int>(d, e, "TopPadding", Startup.AppConfig);
								restoreSingle<int>(d, e, "RightPadding", Startup.AppConfig);
								restoreSingle<int>(d, e, "BottomPadding", Startup.AppConfig);
								restoreSingle<DateAndTimeFormat>(d, e, "DateAndTimeFormat", Startup.AppConfig);
								restoreSingle<FileNameFormat>(d, e, "FileNameFormat", Startup.AppConfig);
								restoreSingle<string>(d, e, "ImageFile", Startup.AppConfig);
								restoreSingle<TextLocation>(d, e, "TextLocation", Startup.AppConfig);
								restoreSingle<int>(d, e, "PaddingBetweenLogoAndText", Startup.AppConfig);
								// End of the shared settings; the cases below each target one
								// preset.
								break;
							case "Watermark from Text":
								// Preset sections are applied only when a preset with that
								// Name exists; an unknown or missing preset skips the whole
								// section rather than failing the load.
								if ((p = findPreset(id)) == null) break;
								// Each preset case reads only the value names its save branch
								// writes. Any of them missing from the section leaves that preset
								// value as it was.
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								break;
							case "Watermark from Text that fits the page":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								// Only the text-that-fits presets carry this orientation, renamed
								// to TextFitsPageDiagonalOrientation in the config.
								restoreSingle<DiagonalOrientation>(d, e, "DiagonalOrientationForTextThatFitsPage", p.Cfg, "TextFitsPageDiagonalOrientation");
								break;
							case "Watermark from Vertical Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								// Vertical presets also restore their text rotation.
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", p.Cfg);
								break;
							case "Watermark from Outlined Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								// Outlined text sections have no text color or transparency,
								// matching what save writes for them.
								break;
							case "Watermark from Vertical Text that fits the page":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<DiagonalOrientation>(d, e, "DiagonalOrientationForTextThatFitsPage", p.Cfg, "TextFitsPageDiagonalOrientation");
								break;
							case "Watermark from Vertical Outlined Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", p.Cfg);
								break;
							case "Watermark from RTF Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								// RTF text presets restore alignment and fill rate, and no
								// margins.
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<int>(d, e, "FillRate", p.Cfg);
								break;
							case "Watermark from RTF Text that fits the page":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", p.Cfg);
								restoreSingle<int>(d, e, "FillRate", p.Cfg);
								break;
							case "Watermark from Vertical RTF Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "TextTransparency", p.Cfg, "TextFitsPageTransparency");
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", p.Cfg);
								restoreSingle<int>(d, e, "FillRate", p.Cfg);
								break;
							case "Watermark from Stamp File":
								if ((p = findPreset(id)) == null) break;
								// Stamp presets store the image path under Filename in the file.
								// restoreSingle renames it to StampImage.
								restoreSingle<string>(d, e, "Filename", p.Cfg, "StampImage");
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<int>(d, e, "ImageRotation", p.Cfg);
								// For example a value element of type Scale holding 1.5 is parsed
								// as float 1.5 and written to the ImageScale key of the preset's
								// configuration.
								restoreSingle<float>(d, e, "Scale", p.Cfg, "ImageScale");
								restoreSingle<int>(d, e, "ColorizeRed", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeGreen", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeBlue", p.Cfg);
								break;
							case "Watermark from Stamp File that fits page":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Filename", p.Cfg, "StampImage");
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeRed", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeGreen", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeBlue", p.Cfg);
								break;
							case "Watermark from Stamp File that fits page, rotates diagonally":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Filename", p.Cfg, "StampImage");
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeRed", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeGreen", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeBlue", p.Cfg);
								// The diagonal stamp variant adds its orientation under
								// StampFitsPageDiagonalOrientation.
								restoreSingle<DiagonalOrientation>(d, e, "DiagonalOrientationForDiagonalsThatFit", p.Cfg, "StampFitsPageDiagonalOrientation");
								break;
							case "Watermark from Stamp File that fits page, rotates vertically":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Filename", p.Cfg, "StampImage");
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeRed", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeGreen", p.Cfg);
								restoreSingle<int>(d, e, "ColorizeBlue", p.Cfg);
								// The vertical stamp variant adds its rotation direction.
								restoreSingle<Bytescout.Watermarking.Presets.WatermarkRotation>(d, e, "VerticalRotationDirection", p.Cfg);
								break;
							case "Watermark from Background Image":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								break;
							case "Watermark from Background Image with Vertical Text":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<Bytescout.Watermarking.Presets.TextRotation>(d, e, "VerticalTextRotation", p.Cfg);
								break;
							case "Watermark from TextBox":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<Color>(d, e, "BackgroundColor", p.Cfg);
								restoreSingle<int>(d, e, "BackgroundTransparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<int>(d, e, "Roundness", p.Cfg);
								restoreSingle<int>(d, e, "LeftPadding", p.Cfg);
								restoreSingle<int>(d, e, "TopPadding", p.Cfg);
								restoreSingle<int>(d, e, "RightPadding", p.Cfg);
								restoreSingle<int>(d, e, "BottomPadding", p.Cfg);
								break;
							case "Watermark from Date and Time":
								if ((p = findPreset(id)) == null) break;
								// Date and time and file name presets each start with their own
								// format value, then share the text box styling values below.
								restoreSingle<DateAndTimeFormat>(d, e, "DateAndTimeFormat", p.Cfg);
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<Color>(d, e, "BackgroundColor", p.Cfg);
								restoreSingle<int>(d, e, "BackgroundTransparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<int>(d, e, "Roundness", p.Cfg);
								restoreSingle<int>(d, e, "LeftPadding", p.Cfg);
								restoreSingle<int>(d, e, "TopPadding", p.Cfg);
								restoreSingle<int>(d, e, "RightPadding", p.Cfg);
								restoreSingle<int>(d, e, "BottomPadding", p.Cfg);
								break;
							case "Watermark from File Name/Info":
								if ((p = findPreset(id)) == null) break;
								restoreSingle<FileNameFormat>(d, e, "FileNameFormat", p.Cfg);
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<Color>(d, e, "BackgroundColor", p.Cfg);
								restoreSingle<int>(d, e, "BackgroundTransparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<int>(d, e, "Roundness", p.Cfg);
								restoreSingle<int>(d, e, "LeftPadding", p.Cfg);
								restoreSingle<int>(d, e, "TopPadding", p.Cfg);
								restoreSingle<int>(d, e, "RightPadding", p.Cfg);
								restoreSingle<int>(d, e, "BottomPadding", p.Cfg);
								break;
							case "Watermark from query code":
								if ((p = findPreset(id)) == null) break;
								// The query code preset keeps its picture in ImageFile, not in
								// Filename or StampImage.
								restoreSingle<string>(d, e, "ImageFile", p.Cfg);
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<int>(d, e, "ImageRotation", p.Cfg);
								restoreSingle<float>(d, e, "Scale", p.Cfg, "ImageScale");
								break;
							case "Draw Text Over Background Image":
								if ((p = findPreset(id)) == null) break;
								// Text over background image combines an image file, text styling
								// and the text's position relative to the logo.
								restoreSingle<string>(d, e, "ImageFile", p.Cfg);
								restoreSingle<string>(d, e, "Text", p.Cfg, "WatermarkText");
								restoreSingle<WatermarkFont>(d, e, "Font", p.Cfg);
								restoreSingle<Color>(d, e, "TextColor", p.Cfg);
								restoreSingle<int>(d, e, "Transparency", p.Cfg);
								restoreSingle<float>(d, e, "Scale", p.Cfg, "ImageScale");
								restoreSingle<WatermarkPlacement>(d, e, "Placement", p.Cfg);
								restoreSingle<int>(d, e, "LeftMargin", p.Cfg);
								restoreSingle<int>(d, e, "TopMargin", p.Cfg);
								restoreSingle<int>(d, e, "RightMargin", p.Cfg);
								restoreSingle<int>(d, e, "BottomMargin", p.Cfg);
								restoreSingle<TextAlignment>(d, e, "TextAlignment", p.Cfg);
								restoreSingle<bool>(d, e, "Antialiasing", p.Cfg);
								restoreSingle<TextLocation>(d, e, "TextLocation", p.Cfg);
								restoreSingle<int>(d, e, "PaddingBetweenLogoAndText", p.Cfg);
								break;
							case "global_image_output":
								// Output image options go back into the app configuration. Their
								// lower-case names in the file are mapped to the config's names by
								// the key argument.
								restoreSingle<bool>(d, e, "useResize", Startup.AppConfig, "UseResize");
								restoreSingle<ResizeType>(d, e, "resizeType", Startup.AppConfig, "ResizeType");
								restoreSingle<int>(d, e, "resizeWidth_Pixels", Startup.AppConfig, "ResizeWidthInPixels");
								restoreSingle<int>(d, e, "resizeHeight_Pixels", Startup.AppConfig, "ResizeHeightInPixels");
								restoreSingle<int>(d, e, "resizePercent", Startup.AppConfig, "ResizePercent");
								restoreSingle<FitWithin>(d, e, "resizeFitWithin", Startup.AppConfig, "ResizeFitWithin");
								restoreSingle<bool>(d, e, "DontEnlargeSmallImages", Startup.AppConfig);
								restoreSingle<ActualSizeUnits>(d, e, "resizeActualUnits", Startup.AppConfig, "ResizeActualUnits");
								restoreSingle<float>(d, e, "resizeWidth_Units", Startup.AppConfig, "ResizeWidthInUnits");
								restoreSingle<float>(d, e, "resizeHeight_Units", Startup.AppConfig, "ResizeHeightInUnits");
								restoreSingle<bool>(d, e, "overrideResolution", Startup.AppConfig, "OverrideResolution");
								restoreSingle<int>(d, e, "resolutionHorizontal", Startup.AppConfig, "HorizontalResolution");
								restoreSingle<int>(d, e, "resolutionVertical", Startup.AppConfig, "VerticalResolution");
								restoreSingle<bool>(d, e, "UseEffects", Startup.AppConfig);
								restoreSingle<Effects>(d, e, "Effects", Startup.AppConfig);
								restoreSingle<bool>(d, e, "RemoveExif", Startup.AppConfig);
								break;
							case "global_output":
								// Destination folder, format, JPEG quality and destination setting
								// for the output.
								restoreSingle<string>(d, e, "OutputDirectory", Startup.AppConfig);
								restoreSingle<OutputFormats>(d, e, "OutputFormat", Startup.AppConfig);
								restoreSingle<int>(d, e, "JpegQuality", Startup.AppConfig);
								restoreSingle<Destinations>(d, e, "Destination", Startup.AppConfig);
								break;
						}
					}
					// Loading changes configuration objects but not the page controls. These three
					// refreshes make the watermarks, adjustments and output options pages show the
					// loaded values; the input files page is not refreshed.
					pageWatermarks.UpdateControls();
					pageAdjustments.UpdateControls();
					pageOutputOptions.UpdateControls();
				} else {
					// Shown for a well-formed XML file whose root is not BatchWatermarkSettings.
					MessageBox.Show("Selected file doesn't contain validWatermarker 2.x settings!", "v3_bvwmarker");
				}
			} catch (Exception ex) {
				// Values applied before an exception stay applied, because each restoreSingle call
				// writes straight into the configuration.
				MessageBox.Show(ex.Message, "v3_bvwmarker");
			}
		}

		/// <summary>
		/// Returns the first preset in presetList2 whose Name (its label in data/) equals the given name exactly,
		/// or null if none does; later presets with the same name are never found.
		/// </summary>
		private PresetInfo findPreset(string className)
		{
			// Find matching preset
			foreach (PresetInfo p in pageWatermarks.presetList2) {
				// The comparison is an exact, case-sensitive string match. A preset with a null
				// Name never matches.
				if (p.Name != className) continue;
				// Returns the first match.
				return p;
			}
			// No preset with that name; the caller skips the section.
			return null;
		}

		/// <summary>
		/// Reads one named value from a section and stores it into a config under the config's own
		/// key. The value is located by its type attribute, converted by Utils.FromStr to T, and
		/// written to cfg.options under key, or under prop when key is null. A missing value
		/// element, or one whose text fails to convert, leaves the existing setting unchanged.
		/// </summary>
		private void restoreSingle<T>(XmlDocument doc, XmlElement e, string prop, Config cfg, string key = null)
		{
			// The XPath finds the first value child whose type attribute equals prop. Callers pass
			// fixed names, so the quotes inside it are never broken by the name.
			XmlNode n = e.SelectSingleNode("value[@type='" + prop + "']");
			// A value absent from the file is not an error; the previous setting stays.
			if (n == null) return;
			try {
				// The empty catch makes a bad value silently keep the old setting. The other
				// values in the section still load.
				cfg.options[key ?? prop] = (object)Utils.FromStr<T>(n.InnerText); // key: the config name where it differs from the file's
			} catch {}
		}

		/// <summary>
		/// Writes one value element holding val converted by Utils.ToStr. restoreSingle's FromStr
		/// must accept that text back for the setting to round-trip.
		/// </summary>
		private void appendProperty(XmlDocument doc, XmlElement mainWrapper, string prop, object val)
		{
			XmlElement propValue = doc.CreateElement("value");
			// The type attribute carries the file-side name, which may differ from the config
			// name. For example Filename holds StampImage.
			propValue.SetAttribute("type", prop);
			propValue.InnerText = Utils.ToStr(val);
			mainWrapper.AppendChild(propValue);
		}

		/// <summary>
		/// Asks for a target file and writes every settings section to it as XML. The sections are
		/// global, PlainText, one per recognised preset in list order, then image output and
		/// output, which is the layout LoadSettings reads.
		/// </summary>
		private void SaveSettings()
		{
			System.Windows.Forms.SaveFileDialog fdlg = new SaveFileDialog();
			// Adds the .xml extension when the user types a name without one.
			fdlg.DefaultExt = "xml";
			fdlg.FileName = "Bytescout_Batch_Watermarker_Settings";
			fdlg.Filter = "BatchWatermarkSettings Files (.xml) |*.xml|All files (*.*)|*.*";
			fdlg.InitialDirectory = Startup.AppConfig.LastUsedFolder4;

			if(fdlg.ShowDialog() != DialogResult.OK)
				return;
			// Shares the remembered folder with LoadSettings.
			Startup.AppConfig.LastUsedFolder4 = System.IO.Path.GetDirectoryName(fdlg.FileName);

			try {
				// file
				XmlDocument d = new XmlDocument();
				// root element
				XmlElement root = d.CreateElement("BatchWatermarkSettings");
				// The document has the BatchWatermarkSettings root that LoadSettings requires.
				d.AppendChild(root);

				XmlElement propContainer;
				// --- common ---
				propContainer = d.CreateElement("property");
				// Each section is a property element tagged by type. LoadSettings switches on that
				// attribute, so changing a type string here breaks loading of files saved
				// afterwards.
				propContainer.SetAttribute("type", "global");
				root.AppendChild(propContainer);

				// watermarking mode
				appendProperty(d, propContainer, "mode", Startup.AppConfig.WatermarkingMode);
				// selected watermark tab
				appendProperty(d, propContainer, "currentWatermarkTab", Startup.AppConfig.SelectedWatermark);
				// last checked watermarks
				appendProperty(d, propContainer, "selectedPresets", Startup.AppConfig.CheckedWatermarks);

				// --- config from pageWatermarks ---

				// Plain Text

				propContainer = d.CreateElement("property");
				// PlainText holds the shared app-configuration copies of all watermark settings,
				// whichever preset they belong to.
				propContainer.SetAttribute("type", "PlainText");
				root.AppendChild(propContainer);

				appendProperty(d, propContainer, "Text", Startup.AppConfig.WatermarkText);
				appendProperty(d, propContainer, "Font", Startup.AppConfig.Font);
				appendProperty(d, propContainer, "TextColor", Startup.AppConfig.TextColor);
				// The TextTransparency key is filled from TextFitsPageTransparency here and in the
				// presets below; load puts it back into TextFitsPageTransparency.
				appendProperty(d, propContainer, "TextTransparency", Startup.AppConfig.TextFitsPageTransparency);
				// Margins, antialiasing and the remaining shared values follow, each written under
				// the file name that the PlainText load case reads.
				appendProperty(d, propContainer, "LeftMargin", Startup.AppConfig.LeftMargin);
				appendProperty(d, propContainer, "TopMargin", Startup.AppConfig.TopMargin);
				appendProperty(d, propContainer, "RightMargin", Startup.AppConfig.RightMargin);
				appendProperty(d, propContainer, "BottomMargin", Startup.AppConfig.BottomMargin);
				appendProperty(d, propContainer, "Antialiasing", Startup.AppConfig.Antialiasing);
				appendProperty(d, propContainer, "DiagonalOrientationForTextThatFitsPage", Startup.AppConfig.TextFitsPageDiagonalOrientation);
				appendProperty(d, propContainer, "VerticalTextRotation", Startup.AppConfig.VerticalTextRotation);
				appendProperty(d, propContainer, "TextAlignment", Startup.AppConfig.TextAlignment);
				appendProperty(d, propContainer, "FillRate", Startup.AppConfig.FillRate);
				// StampImage is saved under the name Filename, which restoreSingle maps back to
				// StampImage on load.
				appendProperty(d, propContainer, "Filename", Startup.AppConfig.StampImage);
				appendProperty(d, propContainer, "Transparency", Startup.AppConfig.Transparency);
				appendProperty(d, propContainer, "Placement", Startup.AppConfig.Placement);
				appendProperty(d, propContainer, "ImageRotation", Startup.AppConfig.ImageRotation);
				// ImageScale is saved as Scale.
				appendProperty(d, propContainer, "Scale", Startup.AppConfig.ImageScale);
				appendProperty(d, propContainer, "ColorizeRed", Startup.AppConfig.ColorizeRed);
				appendProperty(d, propContainer, "ColorizeGreen", Startup.AppConfig.ColorizeGreen);
				appendProperty(d, propContainer, "ColorizeBlue", Startup.AppConfig.ColorizeBlue);
				appendProperty(d, propContainer, "DiagonalOrientationForDiagonalsThatFit", Startup.AppConfig.StampFitsPageDiagonalOrientation);
				appendProperty(d, propContainer, "VerticalRotationDirection", Startup.AppConfig.VerticalRotationDirection);
				appendProperty(d, propContainer, "BackgroundColor", Startup.AppConfig.BackgroundColor);
				appendProperty(d, propContainer, "BackgroundTransparency", Startup.AppConfig.BackgroundTransparency);
				appendProperty(d, propContainer, "Roundness", Startup.AppConfig.Roundness);
				appendProperty(d, propContainer, "LeftPadding", Startup.AppConfig.LeftPadding);
				appendProperty(d, propContainer, "TopPadding", Startup.AppConfig.TopPadding);
				appendProperty(d, propContainer, "RightPadding", Startup.AppConfig.RightPadding);
				appendProperty(d, propContainer, "BottomPadding", Startup.AppConfig.BottomPadding);
				appendProperty(d, propContainer, "DateAndTimeFormat", Startup.AppConfig.DateAndTimeFormat);
				appendProperty(d, propContainer, "FileNameFormat", Startup.AppConfig.FileNameFormat);
				appendProperty(d, propContainer, "ImageFile", Startup.AppConfig.ImageFile);
				appendProperty(d, propContainer, "TextLocation", Startup.AppConfig.TextLocation);
				appendProperty(d, propContainer, "PaddingBetweenLogoAndText", Startup.AppConfig.PaddingBetweenLogoAndText);

				// --- custom presets ---

				foreach (PresetInfo preset in pageWatermarks.presetList2) {
					// Only presets whose name matches one of these branches get a section. A
					// preset with any other name is not saved, and load has no case for it either.
					if (preset.Name == "Watermark from Text") {
						// Watermark from Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						// TextTransparency is filled from TextFitsPageTransparency, and load
						// writes it back to that same key, so the value round-trips under the
						// config name.
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
					} else if (preset.Name == "Watermark from Text that fits the page") {
						// Watermark from Text that fits the page

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Text that fits the page");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						// The text-that-fits presets also save their diagonal orientation.
						appendProperty(d, propContainer, "DiagonalOrientationForTextThatFitsPage", preset.Cfg.TextFitsPageDiagonalOrientation);
					} else if (preset.Name == "Watermark from Vertical Text") {
						// Watermark from Vertical Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Vertical Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						// Vertical text presets also save their text rotation.
						appendProperty(d, propContainer, "VerticalTextRotation", preset.Cfg.VerticalTextRotation);
					} else if (preset.Name == "Watermark from Outlined Text") {
						// Watermark from Outlined Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Outlined Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						// Outlined text saves no color or transparency, which matches its load
						// case.
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
					} else if (preset.Name == "Watermark from Vertical Text that fits the page") {
						// Watermark from Vertical Text that fits the page

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Vertical Text that fits the page");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "DiagonalOrientationForTextThatFitsPage", preset.Cfg.TextFitsPageDiagonalOrientation);
					} else if (preset.Name == "Watermark from Vertical Outlined Text") {
						// Watermark from Vertical Outlined Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Vertical Outlined Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "VerticalTextRotation", preset.Cfg.VerticalTextRotation);
					} else if (preset.Name == "Watermark from RTF Text") {
						// Watermark from RTF Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from RTF Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						// RTF text presets save alignment and fill rate instead of margins.
						appendProperty(d, propContainer, "FillRate", preset.Cfg.FillRate);
					} else if (preset.Name == "Watermark from RTF Text that fits the page") {
						// Watermark from RTF Text that fits the page

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from RTF Text that fits the page");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "VerticalTextRotation", preset.Cfg.VerticalTextRotation);
						appendProperty(d, propContainer, "FillRate", preset.Cfg.FillRate);
					} else if (preset.Name == "Watermark from Vertical RTF Text") {
						// Watermark from Vertical RTF Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Vertical RTF Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "TextTransparency", preset.Cfg.TextFitsPageTransparency);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "VerticalTextRotation", preset.Cfg.VerticalTextRotation);
						appendProperty(d, propContainer, "FillRate", preset.Cfg.FillRate);
					} else if (preset.Name == "Watermark from Stamp File") {
						// Watermark from Stamp File

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Stamp File");
						root.AppendChild(propContainer);

						// Stamp presets save their image path, placement, rotation, scale and
						// colorize channels.
						appendProperty(d, propContainer, "Filename", preset.Cfg.StampImage);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "ImageRotation", preset.Cfg.ImageRotation);
						appendProperty(d, propContainer, "Scale", preset.Cfg.ImageScale);
						appendProperty(d, propContainer, "ColorizeRed", preset.Cfg.ColorizeRed);
						appendProperty(d, propContainer, "ColorizeGreen", preset.Cfg.ColorizeGreen);
						appendProperty(d, propContainer, "ColorizeBlue", preset.Cfg.ColorizeBlue);
					} else if (preset.Name == "Watermark from Stamp File that fits page") {
						// Watermark from Stamp File that fits page

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Stamp File that fits page");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Filename", preset.Cfg.StampImage);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "ColorizeRed", preset.Cfg.ColorizeRed);
						appendProperty(d, propContainer, "ColorizeGreen", preset.Cfg.ColorizeGreen);
						appendProperty(d, propContainer, "ColorizeBlue", preset.Cfg.ColorizeBlue);
					} else if (preset.Name == "Watermark from Stamp File that fits page, rotates diagonally") {
						// Watermark from Stamp File that fits page and rotates diagonally

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Stamp File that fits page, rotates diagonally");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Filename", preset.Cfg.StampImage);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "ColorizeRed", preset.Cfg.ColorizeRed);
						appendProperty(d, propContainer, "ColorizeGreen", preset.Cfg.ColorizeGreen);
						appendProperty(d, propContainer, "ColorizeBlue", preset.Cfg.ColorizeBlue);
						// The diagonal stamp variant adds its orientation.
						appendProperty(d, propContainer, "DiagonalOrientationForDiagonalsThatFit", preset.Cfg.StampFitsPageDiagonalOrientation);
					} else if (preset.Name == "Watermark from Stamp File that fits page, rotates vertically") {
						// Watermark from Stamp File that fits page and rotates vertically

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Stamp File that fits page, rotates vertically");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Filename", preset.Cfg.StampImage);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "ColorizeRed", preset.Cfg.ColorizeRed);
						appendProperty(d, propContainer, "ColorizeGreen", preset.Cfg.ColorizeGreen);
						appendProperty(d, propContainer, "ColorizeBlue", preset.Cfg.ColorizeBlue);
						// The vertical stamp variant adds its rotation direction.
						appendProperty(d, propContainer, "VerticalRotationDirection", preset.Cfg.VerticalRotationDirection);
					} else if (preset.Name == "Watermark from Background Image") {
						// Watermark from Background Image

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Background Image");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						// Background image presets save text styling and placement together with
						// the image options.
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
					} else if (preset.Name == "Watermark from Background Image with Vertical Text") {
						// Watermark from Background Image with Vertical Text

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Background Image with Vertical Text");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "VerticalTextRotation", preset.Cfg.VerticalTextRotation);
					} else if (preset.Name == "Watermark from TextBox") {
						// Watermark from TextBox

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from TextBox");
						root.AppendChild(propContainer);

						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "BackgroundColor", preset.Cfg.BackgroundColor);
						appendProperty(d, propContainer, "BackgroundTransparency", preset.Cfg.BackgroundTransparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "Roundness", preset.Cfg.Roundness);
						appendProperty(d, propContainer, "LeftPadding", preset.Cfg.LeftPadding);
						appendProperty(d, propContainer, "TopPadding", preset.Cfg.TopPadding);
						appendProperty(d, propContainer, "RightPadding", preset.Cfg.RightPadding);
						// Text box styling with roundness and four paddings; the date and file
						// name presets reuse the same values.
						appendProperty(d, propContainer, "BottomPadding", preset.Cfg.BottomPadding);
					} else if (preset.Name == "Watermark from Date and Time") {
						// Watermark from Date and Time

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from Date and Time");
						root.AppendChild(propContainer);

						// The format value comes first for the date preset, mirroring the load
						// case.
						appendProperty(d, propContainer, "DateAndTimeFormat", preset.Cfg.DateAndTimeFormat);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "BackgroundColor", preset.Cfg.BackgroundColor);
						appendProperty(d, propContainer, "BackgroundTransparency", preset.Cfg.BackgroundTransparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "Roundness", preset.Cfg.Roundness);
						appendProperty(d, propContainer, "LeftPadding", preset.Cfg.LeftPadding);
						appendProperty(d, propContainer, "TopPadding", preset.Cfg.TopPadding);
						appendProperty(d, propContainer, "RightPadding", preset.Cfg.RightPadding);
						appendProperty(d, propContainer, "BottomPadding", preset.Cfg.BottomPadding);
					} else if (preset.Name == "Watermark from File Name/Info") {
						// Watermark from File Name/Info

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from File Name/Info");
						root.AppendChild(propContainer);

						// File name preset format.
						appendProperty(d, propContainer, "FileNameFormat", preset.Cfg.FileNameFormat);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "BackgroundColor", preset.Cfg.BackgroundColor);
						appendProperty(d, propContainer, "BackgroundTransparency", preset.Cfg.BackgroundTransparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "Roundness", preset.Cfg.Roundness);
						appendProperty(d, propContainer, "LeftPadding", preset.Cfg.LeftPadding);
						appendProperty(d, propContainer, "TopPadding", preset.Cfg.TopPadding);
						appendProperty(d, propContainer, "RightPadding", preset.Cfg.RightPadding);
						appendProperty(d, propContainer, "BottomPadding", preset.Cfg.BottomPadding);
					} else if (preset.Name == "Watermark from query code") {
						// Watermark from query code

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Watermark from query code");
						root.AppendChild(propContainer);

						// The query code preset saves ImageFile, the key its load case reads.
						appendProperty(d, propContainer, "ImageFile", preset.Cfg.ImageFile);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "ImageRotation", preset.Cfg.ImageRotation);
						appendProperty(d, propContainer, "Scale", preset.Cfg.ImageScale);
					} else if (preset.Name == "Draw Text Over Background Image") {
						// Draw Text Over Background Image

						propContainer = d.CreateElement("property");
						propContainer.SetAttribute("type", "Draw Text Over Background Image");
						root.AppendChild(propContainer);

						// Text over background image saves the image, text, placement and
						// logo-to-text spacing.
						appendProperty(d, propContainer, "ImageFile", preset.Cfg.ImageFile);
						appendProperty(d, propContainer, "Text", preset.Cfg.WatermarkText);
						appendProperty(d, propContainer, "Font", preset.Cfg.Font);
						appendProperty(d, propContainer, "TextColor", preset.Cfg.TextColor);
						appendProperty(d, propContainer, "Transparency", preset.Cfg.Transparency);
						appendProperty(d, propContainer, "Scale", preset.Cfg.ImageScale);
						appendProperty(d, propContainer, "Placement", preset.Cfg.Placement);
						appendProperty(d, propContainer, "LeftMargin", preset.Cfg.LeftMargin);
						appendProperty(d, propContainer, "TopMargin", preset.Cfg.TopMargin);
						appendProperty(d, propContainer, "RightMargin", preset.Cfg.RightMargin);
						appendProperty(d, propContainer, "BottomMargin", preset.Cfg.BottomMargin);
						appendProperty(d, propContainer, "TextAlignment", preset.Cfg.TextAlignment);
						appendProperty(d, propContainer, "Antialiasing", preset.Cfg.Antialiasing);
						appendProperty(d, propContainer, "TextLocation", preset.Cfg.TextLocation);
						// Two presets sharing one of these names would each write a section.
						// findPreset on load returns the first, so both sections land on that
						// preset, with the later one winning.
						appendProperty(d, propContainer, "PaddingBetweenLogoAndText", preset.Cfg.PaddingBetweenLogoAndText);
					}
				}

				// --- common output properties ---
				propContainer = d.CreateElement("property");
				propContainer.SetAttribute("type", "global_image_output");
				root.AppendChild(propContainer);

				// Output image options are written after all preset sections. Their file names are
				// the lower-case ones the global_image_output load case maps back.
				appendProperty(d, propContainer, "useResize", Startup.AppConfig.UseResize);
				appendProperty(d, propContainer, "resizeType", Startup.AppConfig.ResizeType);
				appendProperty(d, propContainer, "resizeWidth_Pixels", Startup.AppConfig.ResizeWidthInPixels);
				appendProperty(d, propContainer, "resizeHeight_Pixels", Startup.AppConfig.ResizeHeightInPixels);
				appendProperty(d, propContainer, "resizePercent", Startup.AppConfig.ResizePercent);
				appendProperty(d, propContainer, "resizeFitWithin", Startup.AppConfig.ResizeFitWithin);
				appendProperty(d, propContainer, "DontEnlargeSmallImages", Startup.AppConfig.DontEnlargeSmallImages);
				appendProperty(d, propContainer, "resizeActualUnits", Startup.AppConfig.ResizeActualUnits);
				appendProperty(d, propContainer, "resizeWidth_Units", Startup.AppConfig.ResizeWidthInUnits);
				appendProperty(d, propContainer, "resizeHeight_Units", Startup.AppConfig.ResizeHeightInUnits);
				appendProperty(d, propContainer, "overrideResolution", Startup.AppConfig.OverrideResolution);
				appendProperty(d, propContainer, "resolutionHorizontal", Startup.AppConfig.HorizontalResolution);
				appendProperty(d, propContainer, "resolutionVertical", Startup.AppConfig.VerticalResolution);
				appendProperty(d, propContainer, "UseEffects", Startup.AppConfig.UseEffects);
				appendProperty(d, propContainer, "Effects", Startup.AppConfig.Effects);
				appendProperty(d, propContainer, "RemoveExif", Startup.AppConfig.RemoveExif);

				// --- common output options ---
				propContainer = d.CreateElement("property");
				propContainer.SetAttribute("type", "global_output");
				root.AppendChild(propContainer);

				// Output folder, format, JPEG quality and destination.
				appendProperty(d, propContainer, "OutputDirectory", Startup.AppConfig.OutputDirectory);
				appendProperty(d, propContainer, "OutputFormat", Startup.AppConfig.OutputFormat);
				appendProperty(d, propContainer, "JpegQuality", Startup.AppConfig.JpegQuality);
				appendProperty(d, propContainer, "Destination", Startup.AppConfig.Destination);
				// The file is written only after every section is built. An exception earlier
				// leaves no file, and the catch below shows the message.
				d.Save(fdlg.FileName);
			} catch (Exception ex) {
				// A failure while building or writing is shown and not rethrown, so
				// OnClick_btApply's finally still restores the cursor.
				MessageBox.Show(ex.Message, "v3_bvwmarker");
			}
		}

		#endregion
	}
}
