using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Input files page: the list of Startup.InputFiles, filled from files or folders (optionally
	/// with subfolders); each row's Tag is its InputFile.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class PageInputFiles : UserControl
	{
		public ListView lvFiles;
		private Panel panelCaption;
		private Label lblCaption;
		private FlowLayoutPanel panelButtons;
		private Button btnAddFiles;
		private Button btnAddFolder;
		private Button btnAddFolderRecursive;
		private Button btnRemove;
		private Button btnClear;
		private OpenFileDialog openFileDialog;
		private FolderBrowserDialog folderBrowserDialog;

		public PageInputFiles()
		{
			InitializeComponent();
			Startup.Translator.LocalizeForm(this);
			FillList();
		}

		/// <summary>
		/// Extensions of every image format the system can decode, e.g. ".jpg", ".png".
		/// </summary>
		internal static string[] GetImageExtensions()
		{
			List<string> result = new List<string>();
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
				foreach (string pattern in codec.FilenameExtension.Split(';'))
				{
					string ext = pattern.Trim().TrimStart('*').ToLowerInvariant();
					if (ext.Length > 1 && !result.Contains(ext))
						result.Add(ext);
				}
			return result.ToArray();
		}

		private static string GetFilter()
		{
			List<string> parts = new List<string>();
			foreach (string ext in GetImageExtensions())
				parts.Add("*" + ext);
			string all = string.Join(";", parts.ToArray());
			return Startup.Translator.GetString("Image files", "Image files") + " (" + all + ")|" + all + "|" + Startup.Translator.GetString("All files", "All files") + " (*.*)|*.*";
		}

		private void FillList()
		{
			lvFiles.BeginUpdate();
			lvFiles.Items.Clear();
			foreach (InputFile file in Startup.InputFiles)
				AddItem(file);
			lvFiles.EndUpdate();
		}

		private ListViewItem AddItem(InputFile file)
		{
			string shown = string.IsNullOrEmpty(file.root) ? Path.GetFileName(file.path) : file.path.Remove(0, file.root.Length).TrimStart(Path.DirectorySeparatorChar);
			ListViewItem item = lvFiles.Items.Add(shown);
			long length = 0;
			try
			{
				length = new FileInfo(file.path).Length;
			}
			catch (IOException)
			{
			}
			item.SubItems.Add(GetFileSize(length));
			item.Tag = file;
			return item;
		}

		private static string GetFileSize(double size)
		{
			if (size < 1024)
				return "1 KB";
			return String.Format("{0:N0} KB", (size / 1024d));
		}

		private void Select(ListViewItem firstItem)
		{
			if (firstItem != null)
			{
				lvFiles.SelectedItems.Clear();
				firstItem.Selected = true;
				firstItem.EnsureVisible();
			}
			lvFiles.Select();
		}

		private void btnAddFiles_Click(object sender, EventArgs e)
		{
			string lastfolder = Startup.AppConfig.LastUsedFolder2;
			openFileDialog.InitialDirectory = String.IsNullOrEmpty(lastfolder) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : lastfolder;
			if (openFileDialog.ShowDialog() != DialogResult.OK)
				return;
			AddFiles(openFileDialog.FileNames);
		}

		/// <summary>
		/// Adds the given files to the list and to Startup.InputFiles.
		/// </summary>
		public void AddFiles(string[] fileNames)
		{
			ListViewItem firstItem = null;
			lvFiles.BeginUpdate();
			try
			{
				foreach (string file in fileNames)
				{
					InputFile inputFile = new InputFile(file);
					Startup.InputFiles.Add(inputFile);
					ListViewItem item = AddItem(inputFile);
					if (firstItem == null)
						firstItem = item;
				}
				if (firstItem != null)
					Startup.AppConfig.LastUsedFolder2 = Path.GetDirectoryName(((InputFile)firstItem.Tag).path);
			}
			finally
			{
				lvFiles.EndUpdate();
			}
			Select(firstItem);
		}

		private void btnAddFolder_Click(object sender, EventArgs e)
		{
			BrowseFolder(false);
		}

		private void btnAddFolderRecursive_Click(object sender, EventArgs e)
		{
			BrowseFolder(true);
		}

		private void BrowseFolder(bool includeSubfolders)
		{
			string lastfolder = Startup.AppConfig.LastUsedFolder1;
			folderBrowserDialog.SelectedPath = String.IsNullOrEmpty(lastfolder) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : lastfolder;
			folderBrowserDialog.ShowNewFolderButton = false;
			if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
				return;
			Startup.AppConfig.LastUsedFolder1 = folderBrowserDialog.SelectedPath;
			AddFolder(folderBrowserDialog.SelectedPath, includeSubfolders);
		}

		/// <summary>
		/// Adds the images of a folder, and of its subfolders when asked, each with the folder as
		/// its root so that the output keeps the same subfolders.
		/// </summary>
		public void AddFolder(string folder, bool includeSubfolders)
		{
			DirectoryInfo d = new DirectoryInfo(folder);
			ListViewItem firstItem = null;
			Cursor = Cursors.WaitCursor;
			lvFiles.BeginUpdate();
			try
			{
				BrowseSubFolder(d.FullName, d, GetImageExtensions(), includeSubfolders, ref firstItem);
			}
			finally
			{
				lvFiles.EndUpdate();
				Cursor = Cursors.Default;
			}
			Select(firstItem);
		}

		private void BrowseSubFolder(string root, DirectoryInfo d, string[] extensions, bool includeSubfolders, ref ListViewItem firstItem)
		{
			Application.DoEvents();
			FileInfo[] files = null;
			try
			{
				files = d.GetFiles();
			}
			catch (Exception)
			{
			}
			if (files != null)
			{
				Array.Sort(files, delegate (FileInfo a, FileInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
				foreach (FileInfo file in files)
				{
					if (Array.IndexOf(extensions, file.Extension.ToLowerInvariant()) < 0)
						continue;
					InputFile inputFile = new InputFile(file.FullName, root);
					Startup.InputFiles.Add(inputFile);
					ListViewItem item = AddItem(inputFile);
					if (firstItem == null)
						firstItem = item;
				}
			}
			if (includeSubfolders)
			{
				DirectoryInfo[] dirs = null;
				try
				{
					dirs = d.GetDirectories();
				}
				catch (Exception)
				{
				}
				if (dirs != null)
				{
					Array.Sort(dirs, delegate (DirectoryInfo a, DirectoryInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
					foreach (DirectoryInfo dd in dirs)
						BrowseSubFolder(root, dd, extensions, includeSubfolders, ref firstItem);
				}
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (lvFiles.SelectedItems.Count == 0)
				return;
			if (!Startup.AppConfig.DoNotAskRemove)
			{
				using (CustomMessageBox2 dlg = new CustomMessageBox2(Constants.Removing, Constants.ConfirmRemoving))
				{
					dlg.ShowDialog();
					if (dlg.DoNotAsk)
						Startup.AppConfig.DoNotAskRemove = true;
					if (dlg.DialogResult == DialogResult.No)
						return;
				}
			}
			lvFiles.BeginUpdate();
			try
			{
				for (int i = lvFiles.SelectedIndices.Count - 1; i >= 0; i--)
				{
					int itemIndex = lvFiles.SelectedIndices[i];
					Startup.InputFiles.Remove((InputFile)lvFiles.Items[itemIndex].Tag);
					lvFiles.Items.RemoveAt(itemIndex);
				}
			}
			finally
			{
				lvFiles.EndUpdate();
			}
			lvFiles.Select();
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			if (!Startup.AppConfig.DoNotAskClear)
			{
				using (CustomMessageBox2 dlg = new CustomMessageBox2(Constants.Clearing, Constants.ConfirmClearing))
				{
					dlg.ShowDialog();
					if (dlg.DoNotAsk)
						Startup.AppConfig.DoNotAskClear = true;
					if (dlg.DialogResult == DialogResult.No)
						return;
				}
			}
			lvFiles.Items.Clear();
			Startup.InputFiles.Clear();
		}

		private void lvFiles_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				btnRemove_Click(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Empties the list (the shared InputFiles are cleared by Startup.ClearAll).
		/// </summary>
		public void Reset()
		{
			lvFiles.Items.Clear();
		}

		private void InitializeComponent()
		{
			panelCaption = new Panel();
			lblCaption = new Label();
			lvFiles = new ListView();
			panelButtons = new FlowLayoutPanel();
			btnAddFiles = new Button();
			btnAddFolder = new Button();
			btnAddFolderRecursive = new Button();
			btnRemove = new Button();
			btnClear = new Button();
			openFileDialog = new OpenFileDialog();
			folderBrowserDialog = new FolderBrowserDialog();
			SuspendLayout();

			panelCaption.Dock = DockStyle.Top;
			panelCaption.Height = 40;
			panelCaption.BackColor = Color.White;
			panelCaption.Controls.Add(lblCaption);
			lblCaption.Dock = DockStyle.Fill;
			lblCaption.Font = new Font(Font, FontStyle.Bold);
			lblCaption.TextAlign = ContentAlignment.MiddleLeft;
			lblCaption.Name = "lblCaption";
			lblCaption.Text = Startup.Translator.GetString("Step 1: Select input images", "Select input images");

			lvFiles.Dock = DockStyle.Fill;
			lvFiles.View = View.Details;
			lvFiles.FullRowSelect = true;
			lvFiles.HideSelection = false;
			lvFiles.Name = "lvFiles";
			lvFiles.Columns.Add(Constants.FileName, 360);
			lvFiles.Columns.Add(Constants.FileSize, 100, HorizontalAlignment.Right);
			lvFiles.KeyDown += lvFiles_KeyDown;

			panelButtons.Dock = DockStyle.Right;
			panelButtons.Width = 190;
			panelButtons.FlowDirection = FlowDirection.TopDown;
			panelButtons.Padding = new Padding(6);
			foreach (Button b in new Button[] { btnAddFiles, btnAddFolder, btnAddFolderRecursive, btnRemove, btnClear })
			{
				b.Width = 175;
				b.Height = 26;
				panelButtons.Controls.Add(b);
			}
			btnAddFiles.Name = "btnAddFiles";
			btnAddFiles.Text = Startup.Translator.GetString("Add &Files...", "Add &Files...");
			btnAddFiles.Click += btnAddFiles_Click;
			btnAddFolder.Name = "btnAddFolder";
			btnAddFolder.Text = Startup.Translator.GetString("Add F&older...", "Add F&older...");
			btnAddFolder.Click += btnAddFolder_Click;
			btnAddFolderRecursive.Name = "btnAddFolderRecursive";
			btnAddFolderRecursive.Text = Startup.Translator.GetString("Add Folder with &Subfolders...", "Add Folder with &Subfolders...");
			btnAddFolderRecursive.Click += btnAddFolderRecursive_Click;
			btnRemove.Name = "btnRemove";
			btnRemove.Text = Startup.Translator.GetString("&Remove", "&Remove");
			btnRemove.Click += btnRemove_Click;
			btnClear.Name = "btnClear";
			btnClear.Text = Startup.Translator.GetString("&Clear", "&Clear");
			btnClear.Click += btnClear_Click;

			openFileDialog.Multiselect = true;
			openFileDialog.Title = Constants.SelectFiles;
			openFileDialog.Filter = GetFilter();
			folderBrowserDialog.Description = Constants.SelectFolder;

			Controls.Add(lvFiles);
			Controls.Add(panelButtons);
			Controls.Add(panelCaption);
			Name = "PageInputFiles";
			Size = new Size(640, 400);
			ResumeLayout(false);
		}
	}
}
