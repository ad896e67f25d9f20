/*
 * Runs a three-step wizard window made of an input-files page, an output-options page and a finish
 * page, each docked to fill the form and kept in the pages list, whose order defines the steps.
 * shownPageIndex points at the current page; Next, Back and Cancel move it and call ShowPage,
 * which toggles page visibility and relabels the buttons. The window's bounds and maximized state
 * are written to AppHost.Settings as the user moves or resizes it, and the constructor restores
 * them. A profile button saves or loads the output directory as a small XML file, depending on
 * which page is shown.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NicePanels;

namespace Bytescout.SwfToVideoScout
{
	public sealed class MainForm : Form
	{
		/// <summary>
		/// Index into pages of the step on screen; it starts at 0, moves by one step in the Next
		/// and Back handlers, and returns to 0 when the finish page restarts the wizard.
		/// </summary>
		private int shownPageIndex;
		/// <summary>
		/// The order in which the constructor adds pages is the wizard order, so ShowPage's
		/// index-based Back and Next enabling depends on it.
		/// </summary>
		private readonly List<UserControl> pages = new List<UserControl>();
		private readonly PageInputFiles pageInputFiles;
		private readonly PageOutputOptions pageOutputOptions;
		private readonly PageFinish pageFinish;
		private IContainer components;
		private Panel pnlButtons;
		private Button btnProfile;
		private LinkLabel linkLabel1;
		private Button btnBack;
		private Button btnNext;
		private Button btnCancel;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;

		public MainForm()
		{
			pageInputFiles = new PageInputFiles();
			pageOutputOptions = new PageOutputOptions();
			pageFinish = new PageFinish();
			InitializeComponent();

			if (Application.RenderWithVisualStyles)
				pnlButtons.BackColor = Color.White;

			this.Text = string.Format("{0} {1}", "SWF To Video Scout (Pro)", this.ProductVersion);

			this.Text += " DEMO";
			linkLabel1.Text = "Register now and get unlock code!";

			// Rectangle.Empty is read as no saved placement, so the form is centered; otherwise
			// the stored bounds are restored, and the maximized flag is applied afterwards.
			Rectangle wp = AppHost.Settings.WindowPlacement;
			if (wp == Rectangle.Empty)
				StartPosition = FormStartPosition.CenterScreen;
			else
				Bounds = wp;
			if (AppHost.Settings.IsMaximized)
				WindowState = FormWindowState.Maximized; 

			pageInputFiles.Dock = DockStyle.Fill;
			Controls.Add(pageInputFiles);
			pages.Add(pageInputFiles);

			pageOutputOptions.Dock = DockStyle.Fill;
			Controls.Add(pageOutputOptions);
			pages.Add(pageOutputOptions);

			pageFinish.Dock = DockStyle.Fill;
			Controls.Add(pageFinish);
			pages.Add(pageFinish);

			// Sending the button panel to the back of the z-order makes it dock first, so the
			// Fill-docked pages take only the space above it.
			pnlButtons.SendToBack();

			SizeChanged += MainForm_SizeChanged;
			LocationChanged += MainForm_LocationChanged;
			Application.Idle += Application_Idle;
		}

		/// <summary>
		/// Shows only the given page and enables Back and Next from its index, so the first page
		/// has no Back and the last has no Next. On the options page, Next becomes a bold Start!.
		/// </summary>
		private void ShowPage(UserControl page)
		{
			pageInputFiles.Visible = page is PageInputFiles;
			pageOutputOptions.Visible = page is PageOutputOptions;
			pageFinish.Visible = page is PageFinish;

			int pageIndex = pages.IndexOf(page);
			btnBack.Enabled = pageIndex > 0;
			btnNext.Enabled = pageIndex < pages.Count - 1;
			btnProfile.Enabled = true;

			if (!(page is PageInputFiles || page is PageOutputOptions || page is PageFinish))
				btnProfile.Visible = false;

			if (page is PageOutputOptions)
			{
				btnNext.Text = "Start!";
				btnNext.Font = new Font("Tahoma", SystemFonts.DefaultFont.Size, FontStyle.Bold);
			}
			else
			{
				btnNext.Text = "Next";
				btnNext.Font = SystemFonts.DefaultFont;
			}

			// Reaching the finish page acts at once: DoEvents lets pending messages run first,
			// Back and Next stay disabled while settings are saved and pageFinish.Done() runs
			// synchronously, then Next becomes Finish and Cancel is disabled.
			if (page is PageFinish)
			{
				Application.DoEvents();
				btnNext.Text = "Finish";
				btnNext.Enabled = false;
				btnBack.Enabled = false;
				AppHost.SaveSettings();
				pageFinish.Done();
				btnNext.Enabled = true;
				btnCancel.Enabled = false;
			}

			page.Focus();
		}

		private void Application_Idle(object sender, EventArgs e)
		{
			// Runs each time the message queue empties, so on the first page Next tracks whether
			// the file list has any items, overriding what ShowPage set.
			if (pages[shownPageIndex] == pageInputFiles)
			{
				btnNext.Enabled = pageInputFiles.lvFiles.Items.Count > 0;
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (pages[shownPageIndex] == pageFinish)
				pageFinish.Stop();
			else
				Close();
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			// On the options page, Next (labelled Start!) checks the output folder first; if the
			// folder is missing, the user may create it or stay on the page, because declining
			// returns before the index advances.
			if (pages[shownPageIndex] == pageOutputOptions)
			{
				if (!Directory.Exists(AppHost.Settings.OutputDirectory))
				{
					if (MessageBox.Show(
						"Folder \"" + AppHost.Settings.OutputDirectory + "\" does not exist.\n" +
						"Create this folder automatically?",
						"SWF To Video Scout (Pro)",
						MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						Directory.CreateDirectory(AppHost.Settings.OutputDirectory);	
					}
					else
						return;
				}
			}
			else if (pages[shownPageIndex] == pageFinish)
			{
				bool exploreOutputFolder = AppHost.Settings.ExploreOutputFolder;
				FinalActions finalActions = AppHost.Settings.FinalAction;

				// The output folder is opened through the shell when the setting asks for it; if
				// the launch fails, only its message is shown.
				if (exploreOutputFolder)
				{
					Process process = new Process();
					process.StartInfo.FileName = AppHost.Settings.OutputDirectory;
					process.StartInfo.UseShellExecute = true;
					try
					{
						process.Start();
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
					}
				}

				// StartAgain clears both pages and the settings and jumps back to the first step.
				// Any other final action closes the form, and since the finish page is last, the
				// index check below then does nothing.
				if (finalActions == FinalActions.StartAgain)
				{
					pageInputFiles.Reset();
					pageFinish.Reset();
					AppHost.ResetSettings();
					shownPageIndex = 0;
					ShowPage(pages[shownPageIndex]);
					return;
				}
				else
				{
					Close();
				}
			}
         
			if (shownPageIndex + 1 < pages.Count)
			{
				shownPageIndex++;
				ShowPage(pages[shownPageIndex]);
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			if (shownPageIndex > 0)
			{
				shownPageIndex--;
				ShowPage(pages[shownPageIndex]);
			}
		}

		/// <summary>
		/// Settings are saved on every close; the window is hidden early, except when Task Manager
		/// or Windows shutdown closes it.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			AppHost.Settings.Save();
			if (e.CloseReason != CloseReason.TaskManagerClosing &&
				e.CloseReason != CloseReason.WindowsShutDown)
			{
				this.Hide();
			}
		}

		/// <summary>
		/// Bounds are recorded only while the window is not maximized, so the stored placement
		/// stays the normal-size rectangle and IsMaximized carries the maximized state separately.
		/// </summary>
		private void MainForm_SizeChanged(object sender, EventArgs e)
		{
			AppHost.Settings.IsMaximized = WindowState == FormWindowState.Maximized;
			if (WindowState != FormWindowState.Maximized)
				AppHost.Settings.WindowPlacement = this.Bounds;
		}

		private void MainForm_LocationChanged(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Maximized)
				AppHost.Settings.WindowPlacement = this.Bounds;
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process process = new Process();
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.FileName = "http://www.softvendor.example/buy/swftovideoscout.html";
			try
			{
				process.Start();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
			}
		}

		/// <summary>
		/// One button serves both directions: on the options or finish page it saves a profile, and
		/// on any other page it loads one. The finally block resets the wait cursor even if a
		/// dialog or file call throws.
		/// </summary>
		private void btnProfile_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			Application.DoEvents();
			try
			{
				if (pages[shownPageIndex] is PageOutputOptions ||
					pages[shownPageIndex] is PageFinish)
				{
					SaveProfile();
				}
				else
				{
					try
					{
						LoadProfile();
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Accepts only a file whose root element is Bytescout_VideoWatermarking_Profile; each
		/// settings_group named output_options supplies its OutputDirectory setting, and other
		/// groups are ignored. The last folder used is remembered before parsing, even if the file
		/// then proves invalid.
		/// </summary>
		private void LoadProfile()
		{
			openFileDialog.InitialDirectory = AppHost.Settings.LastUsedFolder4;
			if (openFileDialog.ShowDialog() != DialogResult.OK) return;
			AppHost.Settings.LastUsedFolder4 = Path.GetDirectoryName(openFileDialog.FileName);
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities referenced by
				// the file.
				doc.XmlResolver = null;
				doc.Load(openFileDialog.FileName);
				XmlElement elProfile = doc.DocumentElement;
				if (elProfile != null && elProfile.Name == "Bytescout_VideoWatermarking_Profile")
				{
					XmlNodeList settingGroups = elProfile.SelectNodes("settings_group");
					if (settingGroups != null)
						foreach (XmlElement elSettingGroup in settingGroups)
						{
							string groupName = elSettingGroup.GetAttribute("name");
							switch (groupName)
							{
								case "output_options":
									GetSetting<string>(elSettingGroup, "OutputDirectory", AppHost.Settings);
									break;
							}
						}
					pageOutputOptions.UpdateControls();
				}
				else
				{
					MessageBox.Show("Invalid profile.", "SWF To Video Scout (Pro)");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
			}
		}

		/// <summary>
		/// Finds the child setting element whose name attribute matches, converts its text with
		/// Utils.FromStr&lt;T&gt; and stores it in config.Options under the same name. A missing
		/// element, or a conversion that throws, leaves the option as it was.
		/// </summary>
		private void GetSetting<T>(XmlNode elSettingGroup, string name, Config config)
		{
			XmlNode elSetting = elSettingGroup.SelectSingleNode("setting[@name='" + name + "']");
			if (elSetting != null)
			{
				try
				{
					config.Options[name] = Utils.FromStr<T>(elSetting.InnerText);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes the form GetSetting reads back: a setting element with a name attribute and the
		/// value converted to text by Utils.ToStr.
		/// </summary>
		private void AddSetting(XmlDocument doc, XmlNode elSettingGroup, string name, object value)
		{
			XmlElement elSetting = doc.CreateElement("setting");
			elSetting.SetAttribute("name", name);
			elSetting.InnerText = Utils.ToStr(value);
         elSettingGroup.AppendChild(elSetting);
		}

		/// <summary>
		/// Builds the same layout LoadProfile reads, with one output_options group holding only
		/// OutputDirectory; write errors are shown in a message box rather than thrown.
		/// </summary>
		private void SaveProfile()
		{
			saveFileDialog.InitialDirectory = AppHost.Settings.LastUsedFolder4;
			if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
			AppHost.Settings.LastUsedFolder4 = Path.GetDirectoryName(saveFileDialog.FileName);
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement elProfile = doc.CreateElement("Bytescout_VideoWatermarking_Profile");
				doc.AppendChild(elProfile);
				XmlElement elSettingGroup;

				elSettingGroup = doc.CreateElement("settings_group");
				elSettingGroup.SetAttribute("name", "output_options");
				elProfile.AppendChild(elSettingGroup);
				AddSetting(doc, elSettingGroup, "OutputDirectory", AppHost.Settings.OutputDirectory);

				doc.Save(saveFileDialog.FileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
			}
		}

		/// <summary>
		/// For message code 0x8001 sent to this window, WParam is divided by 100 as a float, so 150
		/// sets AppHost.FastOrRealTime to 1.5. Every message still reaches base.WndProc.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.HWnd == this.Handle)
			{
				if (m.Msg == 0x8001)
					AppHost.FastOrRealTime = m.WParam.ToInt32() / 100f;
			}
			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
            typeof (MainForm));
         this.pnlButtons = new System.Windows.Forms.Panel();
         this.btnProfile = new System.Windows.Forms.Button();
         this.linkLabel1 = new System.Windows.Forms.LinkLabel();
         this.btnBack = new System.Windows.Forms.Button();
         this.btnNext = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();
         this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
         this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
         this.pnlButtons.SuspendLayout();
         this.SuspendLayout();
         // 
         // pnlButtons
         // 
         this.pnlButtons.Controls.Add(this.btnProfile);
         this.pnlButtons.Controls.Add(this.linkLabel1);
         this.pnlButtons.Controls.Add(this.btnBack);
         this.pnlButtons.Controls.Add(this.btnNext);
         this.pnlButtons.Controls.Add(this.btnCancel);
         this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.pnlButtons.Location = new System.Drawing.Point(0, 465);
         this.pnlButtons.Name = "pnlButtons";
         this.pnlButtons.Size = new System.Drawing.Size(744, 47);
         this.pnlButtons.TabIndex = 0;
         // 
         // btnProfile
         // 
         this.btnProfile.Image = global::Bytescout.SwfToVideoScout.Properties.Resources.profile;
         this.btnProfile.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.btnProfile.Location = new System.Drawing.Point(386, 12);
         this.btnProfile.Name = "btnProfile";
         this.btnProfile.Size = new System.Drawing.Size(94, 23);
         this.btnProfile.TabIndex = 10;
         this.btnProfile.Text = "Load profil&e";
         this.btnProfile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.btnProfile.UseVisualStyleBackColor = true;
         this.btnProfile.Visible = true;
         this.btnProfile.Click += new System.EventHandler(this.btnProfile_Click);
         // 
         // linkLabel1
         // 
         this.linkLabel1.AutoSize = true;
         this.linkLabel1.Location = new System.Drawing.Point(12, 17);
         this.linkLabel1.Name = "linkLabel1";
         this.linkLabel1.Size = new System.Drawing.Size(178, 13);
         this.linkLabel1.TabIndex = 9;
         this.linkLabel1.TabStop = true;
         this.linkLabel1.Text = "Register now / Suggest new feature";
         this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
         // 
         // btnBack
         // 
         this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnBack.Enabled = false;
         this.btnBack.Location = new System.Drawing.Point(486, 12);
         this.btnBack.Name = "btnBack";
         this.btnBack.Size = new System.Drawing.Size(75, 23);
         this.btnBack.TabIndex = 7;
         this.btnBack.Text = "&Back";
         this.btnBack.UseVisualStyleBackColor = true;
         this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
         // 
         // btnNext
         // 
         this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnNext.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btnNext.Location = new System.Drawing.Point(567, 12);
         this.btnNext.Name = "btnNext";
         this.btnNext.Size = new System.Drawing.Size(75, 23);
         this.btnNext.TabIndex = 6;
         this.btnNext.Text = "&Next";
         this.btnNext.UseVisualStyleBackColor = true;
         this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Location = new System.Drawing.Point(660, 12);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(75, 23);
         this.btnCancel.TabIndex = 8;
         this.btnCancel.Text = "&Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         // 
         // openFileDialog
         // 
         this.openFileDialog.Filter = "Spreadsheet Tools profiles (*.stprofile)|*.stprofile|All files (*.*)|*.*";
         this.openFileDialog.SupportMultiDottedExtensions = true;
         this.openFileDialog.Title = "Select profile to load";
         // 
         // saveFileDialog
         // 
         this.saveFileDialog.DefaultExt = "*.stprofile";
         this.saveFileDialog.FileName = "profile";
         this.saveFileDialog.Filter = "Spreadsheet Tools profiles (*.stprofile)|*.stprofile|All files (*.*)|*.*";
         this.saveFileDialog.Title = "Select profile to save to";
         // 
         // MainForm
         // 
         this.AcceptButton = this.btnNext;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(744, 512);
         this.Controls.Add(this.pnlButtons);
         this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
         this.MinimumSize = new System.Drawing.Size(760, 550);
         this.Name = "MainForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
         this.LocationChanged += new System.EventHandler(this.MainForm_LocationChanged);
         this.pnlButtons.ResumeLayout(false);
         this.pnlButtons.PerformLayout();
         this.ResumeLayout(false);

		}
	}
}
