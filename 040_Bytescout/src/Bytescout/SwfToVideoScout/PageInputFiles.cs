/*
 * Builds and maintains the list of movies to convert on a WinForms page, keeping the list view and
 * the shared AppHost.InputFiles collection in step. The constructor lays out the controls,
 * rebuilds rows from whatever AppHost.InputFiles already holds, and restores column widths from
 * AppHost.Settings. Entries come from a multi-select file dialog, a folder scan (flat or recursive
 * through BrowseSubFolder), or a typed URL. Each path appends an InputFile first and then adds a
 * row whose Tag points at that same entry; removing and clearing use the same pairing, after a
 * confirmation the user can turn off. An Application.Idle handler enables Remove, Clear and View
 * only when they have something to act on.
 */
namespace Bytescout.SwfToVideoScout
{
	using System;
	using System.Windows.Forms;
	using System.IO;
	using System.Diagnostics;
	using System.Drawing;
	using System.ComponentModel;

	/// <summary>
	/// Page where the user builds the list of input movies. Every row's Tag is the matching
	/// InputFile in AppHost.InputFiles, and every add or remove path changes both together.
	/// </summary>
	public class PageInputFiles : UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnAddFolderRecursive;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		/// <summary>
		/// Public, unlike the other controls, so it can be reached from outside this class; column
		/// 0 holds a display name and column 1 a size text.
		/// </summary>
		public InputFilesListView lvFiles;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAddFolder;
		private System.Windows.Forms.Button btnAddFiles;
		private System.Windows.Forms.Button btnAbout;
		private System.Windows.Forms.Panel pnlHeader;
		private LinkLabel linkOpenOutputFolder;
		private Label lblWelcome;
		private Button btnView;
		private ColumnHeader ch1;
		private ColumnHeader ch2;
		private Button btnAddFromURL;

		public PageInputFiles()
		{
            panel2 = new Panel();
            btnAddFolderRecursive = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            openFileDialog1 = new OpenFileDialog();
            btnClear = new Button();
            btnRemove = new Button();
            btnAddFiles = new Button();
            btnAddFolder = new Button();
            btnAbout = new Button();
            pnlHeader = new Panel();
            linkOpenOutputFolder = new LinkLabel();
            lblWelcome = new Label();
            btnView = new Button();
            lvFiles = new InputFilesListView();
            ch1 = new ColumnHeader();
            ch2 = new ColumnHeader();
            btnAddFromURL = new Button();
            // Layout is suspended while bounds and children are set and resumed at the end of the
            // layout block, so the page lays itself out once.
            panel2.SuspendLayout();
            pnlHeader.SuspendLayout();
            SuspendLayout();
            // 
            // panel2
            // 
            panel2.Anchor =  AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel2.BorderStyle = BorderStyle.FixedSingle;
            // The list sits inside a bordered panel and docks to fill it (see its Dock setting),
            // so it grows with the panel's four-way anchor.
            panel2.Controls.Add(lvFiles);
            panel2.Location = new Point(6, 39);
            panel2.Name = "panel2";
            panel2.Size = new Size(693, 306);
            panel2.TabIndex = 22;

            // 
            // btnAddFolderRecursive
            // 
            btnAddFolderRecursive.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFolderRecursive.Image = Properties.Resources.add3;
            btnAddFolderRecursive.ImageAlign = ContentAlignment.MiddleRight;
            btnAddFolderRecursive.Location = new Point(144, 380);
            btnAddFolderRecursive.Name = "btnAddFolderRecursive";
            btnAddFolderRecursive.Size = new Size(185, 23);
            btnAddFolderRecursive.TabIndex = 25;
            btnAddFolderRecursive.Text = "Add folder with &subfolders";
            btnAddFolderRecursive.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnAddFolderRecursive.UseVisualStyleBackColor = true;
            btnAddFolderRecursive.Click += new EventHandler(btnAddFolderRecursive_Click);
            // 
            // folderBrowserDialog1
            // 
            folderBrowserDialog1.Description = "Select Folder";
            // 
            // openFileDialog1
            // 
            openFileDialog1.Filter = "All supported formats (*.SWF;*.FLV)|*.SWF;*.FLV|SWF files (*.SWF)|*.SWF|FLV files (*.FLV)|*.FLV|All files (*.*)|*.*";
            // Multiselect makes FileNames hold every picked path, which btnAddFiles_Click loops
            // over.
            openFileDialog1.Multiselect = true;
            openFileDialog1.SupportMultiDottedExtensions = true;
            openFileDialog1.Title = "Select Files";
            // 
            // btnClear
            // 
            btnClear.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnClear.Image = Properties.Resources.clear;
            btnClear.ImageAlign = ContentAlignment.MiddleRight;
            btnClear.Location = new Point(426, 351);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(85, 23);
            btnClear.TabIndex = 27;
            btnClear.Text = "&Clear";
            btnClear.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new EventHandler(btnClear_Click);
            // 
            // btnRemove
            // 
            btnRemove.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnRemove.Image = Properties.Resources.remove;
            btnRemove.ImageAlign = ContentAlignment.MiddleRight;
            btnRemove.Location = new Point(335, 351);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(85, 23);
            btnRemove.TabIndex = 26;
            btnRemove.Text = "&Remove";
            btnRemove.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += new EventHandler(btnRemove_Click);
            // 
            // btnAddFiles
            // 
            btnAddFiles.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFiles.Image = Properties.Resources.add1;
            btnAddFiles.ImageAlign = ContentAlignment.MiddleRight;
            btnAddFiles.Location = new Point(7, 351);
            btnAddFiles.Name = "btnAddFiles";
            btnAddFiles.Size = new Size(131, 23);
            btnAddFiles.TabIndex = 21;
            btnAddFiles.Text = "&Add files";
            btnAddFiles.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnAddFiles.UseVisualStyleBackColor = true;
            btnAddFiles.Click += new EventHandler(btnAddFiles_Click);
            // 
            // btnAddFolder
            // 
            btnAddFolder.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFolder.Image = Properties.Resources.add2;
            btnAddFolder.ImageAlign = ContentAlignment.MiddleRight;
            btnAddFolder.Location = new Point(7, 381);
            btnAddFolder.Name = "btnAddFolder";
            btnAddFolder.Size = new Size(131, 23);
            btnAddFolder.TabIndex = 23;
            btnAddFolder.Text = "Add &folder";
            btnAddFolder.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnAddFolder.UseVisualStyleBackColor = true;
            btnAddFolder.Click += new EventHandler(btnAddFolder_Click);
            // 
            // btnAbout
            // 
            btnAbout.Anchor =  AnchorStyles.Top | AnchorStyles.Right;
            btnAbout.Image = Properties.Resources.about;
            btnAbout.Location = new Point(673, 3);
            btnAbout.Name = "btnAbout";
            btnAbout.Size = new Size(26, 23);
            btnAbout.TabIndex = 1;
            btnAbout.UseVisualStyleBackColor = true;
            btnAbout.Click += new EventHandler(btnAbout_Click);
            // 
            // pnlHeader
            // 
            pnlHeader.BackColor = Color.White;
            pnlHeader.Controls.Add(btnAbout);
            pnlHeader.Controls.Add(linkOpenOutputFolder);
            pnlHeader.Controls.Add(lblWelcome);
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Size = new Size(705, 29);
            pnlHeader.TabIndex = 24;
            // 
            // linkOpenOutputFolder
            // 
            linkOpenOutputFolder.Anchor =  AnchorStyles.Top | AnchorStyles.Right;
            linkOpenOutputFolder.Location = new Point(408, 3);
            linkOpenOutputFolder.Name = "linkOpenOutputFolder";
            linkOpenOutputFolder.Size = new Size(259, 23);
            linkOpenOutputFolder.TabIndex = 0;
            linkOpenOutputFolder.TabStop = true;
            linkOpenOutputFolder.Text = "Open folder with output files";
            linkOpenOutputFolder.TextAlign = ContentAlignment.MiddleRight;
            linkOpenOutputFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(linkOpenOutputFolder_LinkClicked);
            // 
            // lblWelcome
            // 
            lblWelcome.Dock = DockStyle.Fill;
            lblWelcome.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point,  (byte)(204));
            lblWelcome.Location = new Point(0, 0);
            lblWelcome.Name = "lblWelcome";
            lblWelcome.Padding = new Padding(10, 0, 0, 0);
            lblWelcome.Size = new Size(705, 29);
            lblWelcome.TabIndex = 0;
            lblWelcome.Text = "Select files to convert";
            lblWelcome.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnView
            // 
            btnView.Anchor =  AnchorStyles.Bottom | AnchorStyles.Right;
            btnView.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point,  (byte)(204));
            btnView.Image = Properties.Resources.fullscreen;
            btnView.ImageAlign = ContentAlignment.MiddleRight;
            btnView.Location = new Point(532, 351);
            btnView.Name = "btnView";
            btnView.Size = new Size(167, 23);
            btnView.TabIndex = 28;
            btnView.Text = "&View... (Alt+V)";
            btnView.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnView.UseVisualStyleBackColor = true;
            btnView.Click += new EventHandler(btnView_Click);
            // 
            // lvFiles
            // 
            lvFiles.BorderStyle = BorderStyle.None;
            lvFiles.Columns.AddRange(new ColumnHeader[] {
            ch1,
            ch2});
            lvFiles.Dock = DockStyle.Fill;
            lvFiles.Location = new Point(0, 0);
            lvFiles.Name = "lvFiles";
            lvFiles.Size = new Size(691, 304);
            lvFiles.TabIndex = 0;
            lvFiles.UseCompatibleStateImageBehavior = false;
            lvFiles.View = View.Details;
            lvFiles.DoubleClick += new EventHandler(lvFiles_DoubleClick);
            lvFiles.MouseUp += new MouseEventHandler(lvFiles_MouseUp);
            // 
            // ch1
            // 
            ch1.Text = "File Name";
            ch1.Width = 360;
            // 
            // ch2
            // 
            ch2.Text = "File Size";
            ch2.TextAlign = HorizontalAlignment.Right;
            ch2.Width = 80;
            // 
            // btnAddFromURL
            // 
            btnAddFromURL.Anchor =  AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFromURL.Image = Properties.Resources.add1;
            btnAddFromURL.ImageAlign = ContentAlignment.MiddleRight;
            btnAddFromURL.Location = new Point(144, 351);
            btnAddFromURL.Name = "btnAddFromURL";
            btnAddFromURL.Size = new Size(185, 23);
            btnAddFromURL.TabIndex = 29;
            btnAddFromURL.Text = "Add from &URL";
            btnAddFromURL.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnAddFromURL.UseVisualStyleBackColor = true;
            btnAddFromURL.Click += new EventHandler(btnAddFromURL_Click);
            // 
            // PageInputFiles
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnAddFromURL);
            Controls.Add(btnView);
            Controls.Add(panel2);
            Controls.Add(btnAddFolderRecursive);
            Controls.Add(btnClear);
            Controls.Add(btnRemove);
            Controls.Add(btnAddFiles);
            Controls.Add(btnAddFolder);
            Controls.Add(pnlHeader);
            Name = "PageInputFiles";
            Size = new Size(705, 407);
            panel2.ResumeLayout(false);
            pnlHeader.ResumeLayout(false);
            ResumeLayout(false);

            // Saved widths are applied before ColumnWidthChanged is hooked further down, so
            // restoring them does not write back to settings.
            lvFiles.Columns[0].Width = AppHost.Settings.Column1Width;
            lvFiles.Columns[1].Width = AppHost.Settings.Column2Width;
            // Rebuilds rows for entries already held in AppHost.InputFiles; these rows show only
            // the file name, not the path relative to a scanned folder.
            if (AppHost.InputFiles.Count > 0)
            {
                for (int i = 0; i < AppHost.InputFiles.Count; i++)
                {
                    InputFile inputFile = AppHost.InputFiles[i];
                    // On Windows, Path.GetFileName also splits on '/', so a URL entry shows only
                    // its last segment here, while btnAddFromURL shows the whole text.
                    ListViewItem item = lvFiles.Items.Add(Path.GetFileName(inputFile.Path));
                    // Entries added from a URL, or files removed since they were listed, have no
                    // readable size, so "?" stands in the size column.
                    string fileSize = "?";
                    try
                    {
                        fileSize = GetFileSize(new FileInfo(inputFile.Path).Length);
                    }
                    catch{}
                    item.SubItems.Add(fileSize);
                    // The Tag is the same InputFile instance stored in the list, which
                    // btnRemove_Click relies on to remove by reference.
                    item.Tag = AppHost.InputFiles[i];
                }
                // Selecting the first row means the idle handler enables Remove and View right
                // away.
                lvFiles.Items[0].Selected = true;
                lvFiles.Items[0].EnsureVisible();
            }
            lvFiles.ColumnWidthChanged += new ColumnWidthChangedEventHandler(lvFiles_ColumnWidthChanged);
            lvFiles.KeyDown += new KeyEventHandler(lvFiles_KeyDown);
            // Idle fires whenever the message loop runs out of messages, so button states are
            // recomputed after every user action.
            Application.Idle += new EventHandler(Application_Idle);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		private void lvFiles_KeyDown(object sender, KeyEventArgs e)
		{
			// Plain Delete removes the selection, Shift+Delete clears the whole list (both with
			// their usual confirmation), and Ctrl+A selects every row; the returns stop a handled
			// key from reaching the later checks.
			if (e.KeyCode == Keys.Delete && !e.Alt && !e.Control && !e.Shift)
			{
				btnRemove_Click(this, EventArgs.Empty);
				return;
			}
			if (e.KeyCode == Keys.Delete && e.Shift)
			{
				btnClear_Click(this, EventArgs.Empty);
				return;
			}
			if (e.KeyCode == Keys.A && e.Control)
			{
				foreach (ListViewItem item in lvFiles.Items)
				{
					item.Selected = true;
				}
			}
		}

		private void btnAddFolder_Click(object sender, System.EventArgs e)
		{
            BrowseFolder(false);
		}

		private void btnAddFolderRecursive_Click(object sender, EventArgs e)
		{
			BrowseFolder(true);
		}

        /// <summary>
        /// Shared by the two folder buttons; the flag decides whether BrowseSubFolder descends into
        /// nested folders.
        /// </summary>
        private void BrowseFolder(bool includeSubfolders)
	    {
            // LastUsedFolder1 is kept apart from LastUsedFolder2, which the file dialog uses, so
            // each dialog reopens where it was last used; with neither set, both start in My
            // Documents.
            string lastfolder = AppHost.Settings.LastUsedFolder1;
	        if (String.IsNullOrEmpty(lastfolder))
	        {
                folderBrowserDialog1.SelectedPath =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
	        }
	        else
	        {
                folderBrowserDialog1.SelectedPath = lastfolder;
	        }
	        

			// Hides the dialog's new-folder button, since only existing folders are scanned.
			folderBrowserDialog1.ShowNewFolderButton = false;
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
                string[] extensions = { ".swf",".flv" };
			    // The folder is remembered as soon as it is picked, even if the scan then finds no
			    // files.
			    AppHost.Settings.LastUsedFolder1 = folderBrowserDialog1.SelectedPath;
				DirectoryInfo d = new DirectoryInfo( folderBrowserDialog1.SelectedPath );
				ListViewItem firstItem = null;
				// The wait cursor is set and DoEvents lets it show before a possibly long scan
				// starts.
				this.Cursor = Cursors.WaitCursor;
				Application.DoEvents();
				// BeginUpdate stops the list repainting on each add; the finally block runs
				// EndUpdate and restores the cursor even if the scan throws.
				lvFiles.BeginUpdate();
				try
				{
                    // d.FullName, rather than the dialog text, is passed as the root so its form
                    // matches the file.FullName values that BrowseSubFolder trims it from.
                    BrowseSubFolder(d.FullName, d, extensions, includeSubfolders, ref firstItem);
                    // When the scan finds nothing, firstItem stays null and the existing selection
                    // is left alone.
                    if (firstItem != null)
                    {
                        // The old selection is dropped so only the first newly added row ends up
                        // selected and scrolled into view.
                        lvFiles.SelectedItems.Clear();
                        firstItem.Selected = true;
                        firstItem.EnsureVisible();
                    }
				}
				finally
				{
					lvFiles.EndUpdate();
					this.Cursor = Cursors.Default;
				}
				// Returns keyboard focus to the list after the dialog closes.
				lvFiles.Select();
			}
		}

        /// <summary>
        /// Add every .swf and .flv file in d, and in all nested folders when includeSubfolders is
        /// set. rootFolder stays the root picked by the user on every recursive call, so each
        /// entry records the root and a path relative to it.
        /// </summary>
        private void BrowseSubFolder(string rootFolder, DirectoryInfo d, string[] extensions, bool includeSubfolders, ref ListViewItem firstItem)
		{
			// Runs queued messages once per folder visited, so the page keeps repainting during a
			// deep recursive scan.
			Application.DoEvents();
            // check files
			foreach (string extension in extensions)
			{
                // If GetFiles throws, for example on a folder the user may not read, files stays
                // null and this extension is skipped for this folder only.
                FileInfo[] files = null;
				try
				{
					files = d.GetFiles("*" + extension);
				}
				catch{}

			    if (files != null)
			    {
			        foreach (FileInfo file in files)
			        {
                        // A search pattern with a three-letter extension also matches longer
                        // extensions that begin with it, so "*.swf" can return x.swfx; this
                        // case-insensitive exact compare keeps only real .swf and .flv files.
                        if (String.Compare(Path.GetExtension(file.FullName), extension, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            AppHost.InputFiles.Add(new InputFile(file.FullName, rootFolder));
                            // Strip the root folder and the following separator so the list shows
                            // a path relative to the picked folder. For example, root C:\m and
                            // file C:\m\a\x.swf gives a\x.swf. This relies on every scanned file
                            // lying under rootFolder.
                            string filePath = file.FullName.Remove(0, rootFolder.Length+1);
                            ListViewItem item = lvFiles.Items.Add(filePath);
                            item.SubItems.Add(GetFileSize(file.Length));
                            // The Tag is the entry appended just above, read back as the last
                            // element of AppHost.InputFiles.
                            item.Tag = AppHost.InputFiles[AppHost.InputFiles.Count - 1];

                            // firstItem is passed by ref through every recursive call, so it ends
                            // up holding the first row added in the whole scan, not the first row
                            // of each folder.
                            if (firstItem == null)
                                firstItem = item;
                        }
			        }
			    }
			}
				
            // check folders
			if (includeSubfolders)
			{
			    DirectoryInfo[] dirs = null;
				try
				{
					// A folder whose subfolders cannot be listed is still scanned for files, but
					// its subtree is skipped.
					dirs = d.GetDirectories();
				}
				catch{}
				if (dirs != null)
				{
					foreach (DirectoryInfo dd in dirs)
					{
                        BrowseSubFolder(rootFolder, dd, extensions, includeSubfolders, ref firstItem);
					}
				}
			}
		}

		/// <summary>
		/// Adds the files picked in a multi-select dialog, each shown by name only and with no root
		/// folder passed to InputFile.
		/// </summary>
		private void btnAddFiles_Click(object sender, System.EventArgs e)
		{
			ListViewItem firstItem = null;
		    string lastfolder = AppHost.Settings.LastUsedFolder2;
			if (String.IsNullOrEmpty(lastfolder))
			{
				openFileDialog1.InitialDirectory =
					Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			else
			{
				openFileDialog1.InitialDirectory = lastfolder;
			}
			// Cancelling the dialog leaves both the list and the saved folder unchanged.
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.Cursor = Cursors.WaitCursor;
				lvFiles.BeginUpdate();
				try
				{
					foreach (String file in openFileDialog1.FileNames)
					{
						AppHost.InputFiles.Add(new InputFile(file));
						ListViewItem item = lvFiles.Items.Add(Path.GetFileName(file));
						item.SubItems.Add(GetFileSize(new FileInfo(file).Length));
						// Same pairing as the folder scan: the row's Tag is the entry just
						// appended to AppHost.InputFiles.
						item.Tag = AppHost.InputFiles[AppHost.InputFiles.Count - 1];

					    if (firstItem == null)
					        firstItem = item;
					}
					if (firstItem != null)
					{
						lvFiles.SelectedItems.Clear();
						firstItem.Selected = true;
						firstItem.EnsureVisible();
						// All files from one dialog share a folder, so the first file's directory
						// is saved as the next starting folder; this only happens when at least
						// one file was added.
						AppHost.Settings.LastUsedFolder2 = Path.GetDirectoryName(((InputFile)firstItem.Tag).Path);
                    }
				}
				finally
				{
					lvFiles.EndUpdate();
					this.Cursor = Cursors.Default;
				}
				lvFiles.Select();
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// Does nothing when no row is selected, so the Delete key on an empty selection shows
			// no prompt.
			if (lvFiles.SelectedItems.Count > 0)
			{
			    if (!AppHost.Settings.DoNotAskRemove)
			    {
                    using (CustomMessageBox2 dlg = new CustomMessageBox2("Remove", "Are you sure to remove selected files from the list?"))
                    {
                        dlg.ShowDialog();
                        // The "do not ask" choice is saved even when the user then answers No;
                        // only No cancels, and any other result goes on to remove.
                        if (dlg.DoNotAsk)
                            AppHost.Settings.DoNotAskRemove = true;

                        if (dlg.DialogResult == DialogResult.No)
                            return;
                    }
			    }
			    lvFiles.BeginUpdate();
				try
				{
					// Walks the selected indices from last to first, so removing a row never
					// shifts an index still to be read. For example, with rows 1 and 3 selected,
					// row 3 goes first and row 1 keeps its index; going forward, removing row 1
					// would move row 3 to index 2.
					for (int i = lvFiles.SelectedIndices.Count - 1; i >= 0; i--)
					{
						int itemIndex = lvFiles.SelectedIndices[i];
                        // Tag holds the same InputFile object that was added to
                        // AppHost.InputFiles, so the settings list and the view stay in step.
                        AppHost.InputFiles.Remove((InputFile) lvFiles.Items[itemIndex].Tag);
						lvFiles.Items.RemoveAt(itemIndex);
					} 
					// Focus goes back to the list so keyboard commands keep working after removal.
					lvFiles.Select();
				}
				finally
				{
					lvFiles.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Uses the same confirmation rules as removal, with its own DoNotAskClear setting; on
		/// confirm both the view and the shared list are emptied.
		/// </summary>
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			if (!AppHost.Settings.DoNotAskClear)
			{
                using (CustomMessageBox2 dlg = new CustomMessageBox2("Clear", "Are you sure to clear the list?"))
                {
                    dlg.ShowDialog();
                    if (dlg.DoNotAsk)
                        AppHost.Settings.DoNotAskClear = true;

                    if (dlg.DialogResult == DialogResult.No)
                        return;
                }
			}
			lvFiles.Items.Clear();
            AppHost.InputFiles.Clear();
		}

		/// <summary>
		/// Any size under 1024 bytes, including 0, shows as "1 KB". Larger sizes are kilobytes
		/// rounded to whole numbers with the current culture's group separators: 1536 bytes is 1.5
		/// and shows "2 KB", and 5,000,000 bytes is about 4882.8 and shows "4,883 KB".
		/// </summary>
		private static string GetFileSize(double size)
		{
			if (size < 1024)
				return "1 KB";
			return String.Format("{0:N0} KB", (size / 1024d));
		}

		/// <summary>
		/// Opens only the first selected entry, through its shell association; with UseShellExecute
		/// a URL entry is handed to the shell the same way as a file path.
		/// </summary>
		private void btnView_Click(object sender, System.EventArgs e)
		{
			if (lvFiles.SelectedItems.Count > 0)
			{
				this.Cursor = Cursors.WaitCursor;
				Application.DoEvents();
                Process app = new Process();
				app.StartInfo.FileName = ((InputFile) lvFiles.SelectedItems[0].Tag).Path;
				app.StartInfo.UseShellExecute = true;
				try
				{
					app.Start();
				}
				catch (Exception ex)
				{
					// Any start failure, such as no program registered for the type, is shown to
					// the user instead of being thrown.
					MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}		
		}

        private void Application_Idle(object sender, EventArgs e)
		{
			// Remove and View need a selection, while Clear needs only a non-empty list.
			btnRemove.Enabled = lvFiles.SelectedItems.Count > 0;
			btnClear.Enabled = lvFiles.Items.Count > 0;
			btnView.Enabled = lvFiles.SelectedItems.Count > 0;
		}

		/// <summary>
		/// A double-click goes through the View button's handler, so it acts on the first selected
		/// row.
		/// </summary>
		private void lvFiles_DoubleClick(object sender, System.EventArgs e)
		{
			btnView_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Empties both the shared list and the view without any confirmation, unlike
		/// btnClear_Click.
		/// </summary>
		public void Reset()
		{
            AppHost.InputFiles.Clear();
			lvFiles.Items.Clear();
		}

		private void linkOpenOutputFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            // Falls back to a fixed folder under My Documents when no output directory is set, and
            // opens the folder through the shell.
            string folder = AppHost.Settings.OutputDirectory;
            if (String.IsNullOrEmpty(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                         @"\Bytescout Spreadsheet Tools";
            }
			Process app = new Process();
			app.StartInfo.FileName = folder;
			app.StartInfo.UseShellExecute = true;
			try
			{
				app.Start();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
			}
		}

		private void btnAbout_Click(object sender, EventArgs e)
		{
            using (AboutForm dlg = new AboutForm())
            {
                dlg.ShowDialog();
            }
		}

		/// <summary>
		/// A left click on an empty list opens the add-files dialog directly; on a non-empty list
		/// with nothing selected it selects the first row so the buttons become active.
		/// </summary>
		private void lvFiles_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (lvFiles.Items.Count == 0)
				{
					btnAddFiles_Click(this, EventArgs.Empty);
				}
				else
				{
					if (lvFiles.SelectedIndices.Count == 0 && lvFiles.Items.Count > 0)
					{
						lvFiles.Items[0].Selected = true;
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				// A new menu is built on each right-click; its items reuse the button handlers,
				// which ignore their sender.
				ContextMenuStrip context = new ContextMenuStrip();
				context.Items.Add("Add files", Properties.Resources.add1).Click += btnAddFiles_Click;
			    context.Items.Add("Add from URL", Properties.Resources.add1).Click += btnAddFromURL_Click;
				context.Items.Add("Add folder", Properties.Resources.add2).Click += btnAddFolder_Click;
				context.Items.Add("Add folder with subfolders", Properties.Resources.add2).Click += btnAddFolderRecursive_Click;
				context.Show(lvFiles, e.Location);
			}
		}

	    /// <summary>
	    /// The typed text is stored as entered, checked only for being non-empty, and shown in full
	    /// with "?" as its size; the new row is not selected.
	    /// </summary>
	    private void btnAddFromURL_Click(object sender, EventArgs e)
	    {
            using (InputMessageBox dlg = new InputMessageBox("Add from URL", "Please enter URL of flash movie to convert:", ""))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (!String.IsNullOrEmpty(dlg.InputText))
                    {
                        string path = dlg.InputText;
                        AppHost.InputFiles.Add(new InputFile(path));
                        ListViewItem item = lvFiles.Items.Add(path);
                        item.SubItems.Add("?");
                        item.Tag = AppHost.InputFiles[AppHost.InputFiles.Count - 1];
                    }
                }

            }
	    }

		/// <summary>
		/// Both widths are saved on every change, whichever column was resized, so the constructor
		/// can restore them next time.
		/// </summary>
		private void lvFiles_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			AppHost.Settings.Column1Width = lvFiles.Columns[0].Width;
            AppHost.Settings.Column2Width = lvFiles.Columns[1].Width;
		}
	}
}
