/*
 * This is the last wizard page: it runs the conversion, shows its progress and log, and then
 * offers the output folder and a choice of what to do next. The constructor loads the saved
 * settings into the controls and then subscribes to AppHost's Progress, UserActionRequired and
 * FileExists events. Done calls AppHost.ExecuteConversion. While it runs, AppHost_Progress pumps
 * messages so a Stop call can set _stop, which is passed back as cancel. OnVisibleChanged either
 * lends the preview box's HDC to AppHost or puts a placeholder label in its place. Reset clears
 * the page before it is used again.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using BytescoutSWFToVideoLib;


namespace Bytescout.SwfToVideoScout
{
    [ToolboxItem(false)]
    public class PageFinish : UserControl
    {
        /// <summary>
        /// Set by Stop and read on each progress callback. Done and Reset clear it, so an old stop
        /// request never cancels a new run.
        /// </summary>
        bool _stop = false;
		/// <summary>
		/// While this is non-null, an HDC taken from it is lent to AppHost. It must be released
		/// with ReleaseHdc before the Graphics is disposed.
		/// </summary>
		Graphics _grfx = null;
		/// <summary>
		/// Placeholder label that fills pnlPreview when live preview is off; it is null while the
		/// preview box is in use.
		/// </summary>
		Label _noPreview = null;

        private IContainer components = null;
        private Panel pnlHeader;
        private Label lblWelcome;
        private ProgressBar pbProgress;
        private Label lblFinish;
        private LinkLabel lnkOutputFolder;
        private RadioButton rbRestart;
        private RadioButton rbNothing;
        public GroupBox grpWhatsNext;
        private Label lblOverallProgress;
        private CheckBox cbExplore;
        private Button btnFinishCurrent;
        private Panel pnlPreview;
        private PictureBox preview;
        private ListView lvLog;
        private ColumnHeader columnHeader1;
        private Label lblConversionPreview;
        private Panel panel1;
        private Panel panel2;
        private Label lblLog;

        public PageFinish()
        {
            InitializeComponent();

            // The settings are copied into the controls before the change handlers are attached
            // below, so these assignments never write back to the settings.
            cbExplore.Checked = AppHost.Settings.ExploreOutputFolder;
            rbRestart.Checked = AppHost.Settings.FinalAction == FinalActions.StartAgain;
            // rbNothing is checked for every FinalAction other than StartAgain.
            rbNothing.Checked = AppHost.Settings.FinalAction != FinalActions.StartAgain;

            lnkOutputFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkOutputFolder_LinkClicked);
            cbExplore.CheckedChanged += new EventHandler(cbExplore_CheckedChanged);
            rbRestart.CheckedChanged += new EventHandler(rb_CheckedChanged);
            rbNothing.CheckedChanged += new EventHandler(rb_CheckedChanged);

            AppHost.Progress += new ProgressEventHandler(AppHost_Progress);
            AppHost.UserActionRequired += new UserActionRequiredEventHandler(AppHost_UserActionRequired);
			AppHost.FileExists += new FileExistsEventHandler(AppHost_FileExists);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                    components.Dispose();
				if(_grfx != null)
				{
					// GetHdc locks the Graphics until the matching ReleaseHdc, so the release has
					// to come before Dispose.
					_grfx.ReleaseHdc(AppHost.NativeGraphicsPreviewHdc);
					_grfx.Dispose();
					_grfx = null;
				}
            }
            base.Dispose(disposing);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if(Visible)
            {
                if(AppHost.Settings.SWFConversionModeType == SWFConversionModeType.SeekFrameSequenceRanged &&
                    AppHost.Settings.OutputFormat < OutputFormat.AVI)
                {
                    btnFinishCurrent.Enabled = true;
					preview.Visible = true;
					// The preview surface is only wired up for ranged seek-frame conversion to
					// formats below AVI. The raw HDC and the size are handed to AppHost
					// so that the converter can draw directly into the picture box.
					_grfx = preview.CreateGraphics();	
					// The HDC stays acquired for as long as the page shows the preview. It is
					// released only in the else branch on a later showing, or in Dispose.
					AppHost.NativeGraphicsPreviewHdc = _grfx.GetHdc();                    
					AppHost.NativeGraphicsPreviewSize = preview.Size;
					if(_noPreview != null)
					{
						pnlPreview.Controls.Remove(_noPreview);
						_noPreview.Dispose();
						_noPreview = null;
					}
					
                }
                else
                {
                	// Outside ranged preview mode, the finish-current button is enabled only for
                	// formats at or above AVI.
                	if( AppHost.Settings.OutputFormat >= OutputFormat.AVI)
                	{
                		btnFinishCurrent.Enabled = true;
					}
					else
					{
						btnFinishCurrent.Enabled = false;
					} 

					preview.Visible = false;
					// Releases an HDC that is still held from an earlier showing that used the
					// preview.
					if(_grfx != null)
					{
						_grfx.ReleaseHdc(AppHost.NativeGraphicsPreviewHdc);
						_grfx.Dispose();
						_grfx = null;
					}

                	// The placeholder of an earlier showing is removed before a new one is made. The
                	// panel is filled with a disabled "Not available" label instead of the hidden
                	// picture box.
                	if(_noPreview != null)
                	{
                		pnlPreview.Controls.Remove(_noPreview);
                		_noPreview.Dispose();
                	}
                	_noPreview = new Label();
					_noPreview.Dock = DockStyle.Fill;
					_noPreview.TextAlign = ContentAlignment.MiddleCenter;
					_noPreview.BorderStyle = BorderStyle.FixedSingle;

					_noPreview.Text = "Not available";
					_noPreview.BackColor = SystemColors.ControlLight;
					pnlPreview.Controls.Add(_noPreview);
					_noPreview.Enabled = false;
					
					// Docked controls lay out in reverse z-order. Sending the title to the back
					// docks it first, so it keeps the top strip and the Fill label takes the rest.
					lblConversionPreview.SendToBack();
				}
            }
            base.OnVisibleChanged (e);
        }


        /// <summary>
        /// This is raised by AppHost during conversion. DoEvents runs before and after
        /// the updates so the page repaints and the stop button can be clicked. Any click that sets
        /// _stop turns into cancel on the way out.
        /// </summary>
        void AppHost_Progress(double total, double percent, string status, string fileName, ref bool cancel)
        {
            Application.DoEvents();

            // Convert.ToInt32 rounds, so 42.6 becomes 43. ProgressBar.Value throws if the result
            // falls outside Minimum..Maximum, which is 0..100 here.
            pbProgress.Value = Convert.ToInt32(total);

            if(!string.IsNullOrEmpty(fileName))
            {
                bool found = false;

                // Rows are keyed by the full path in Tag but show only the file name. For status
                // "Converting", path "C:\a\movie.swf" and percent 37.4, the row reads "Converting
                // movie.swf (37%)".
                foreach(ListViewItem lvi in lvLog.Items)
                    if((string)lvi.Tag == fileName)
                    {
                        found = true;
                        lvi.Text = status + " " + Path.GetFileName(fileName) + " (" + Convert.ToInt32(percent) + "%)";
                    }                

                if(!found)
                {
                    ListViewItem item = new ListViewItem(status + " " + Path.GetFileName(fileName) + " (" + Convert.ToInt32(percent) + "%)");
                    item.Tag = fileName;
                    lvLog.Items.Add(item);
                }
            }
            else
            {
                // Messages with no file name are always added as a new row and are never merged
                // with earlier ones.
                lvLog.Items.Add(status);
            }

            Application.DoEvents();

            if(_stop)
                cancel = true;
        }

        void AppHost_UserActionRequired(string fileName, Exception error, ref bool cancel)
        {
            // Only a No answer sets cancel; Yes leaves it as it was.
            if(MessageBox.Show("Processing error.\nSource file: " + fileName + "\n\n" + error.Message + "\n\n Click Yes to continue, No to interrupt the processing.", "SWF To Video Scout (Pro)", MessageBoxButtons.YesNo) == DialogResult.No)
                cancel = true;
        }

        void AppHost_FileExists(string filePath, ref FileExistsAction action)
        {
        	// The dialog is modal and owned by this page. Its SelectedAction is returned through
        	// the ref parameter.
        	CustomMessageBox mb = new CustomMessageBox(filePath);
        	mb.ShowDialog(this);
        	action = mb.SelectedAction;
        }

        public void Done()
        {
            _stop = false;
            AppHost.ExecuteConversion();
            // The result area is revealed only after ExecuteConversion returns.
            grpWhatsNext.Visible = true;
            lblFinish.Visible = true;
            lnkOutputFolder.Visible = true;
            lnkOutputFolder.Text = AppHost.Settings.OutputDirectory;
        }

        void lnkOutputFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process prc = new Process();
            // The link text is the output directory written by Done. Shell execution opens it, and
            // any failure, such as a missing folder, is shown in a message box.
            prc.StartInfo.FileName = lnkOutputFolder.Text;
            prc.StartInfo.UseShellExecute = true;
            try
            {
                prc.Start();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "SWF To Video Scout (Pro)");
            }
        }

        void cbExplore_CheckedChanged(object sender, EventArgs e)
        {
            AppHost.Settings.ExploreOutputFolder = cbExplore.Checked;
        }

        void rb_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, and it fires for the one unchecked as well.
            // Reading only rbRestart gives the same result either time.
            AppHost.Settings.FinalAction = rbRestart.Checked ? FinalActions.StartAgain : FinalActions.Close;
        }

        public void Stop()
        {
            _stop = true;
        }

        public void Reset()
        {
            _stop = false;
            lblFinish.Visible = false;
            lnkOutputFolder.Text = "";
            lnkOutputFolder.Visible = false;
            grpWhatsNext.Visible = false;
            lvLog.Items.Clear();
        }

        void btnFinishCurrent_Click(object sender, EventArgs e)
        {
            // This only raises a flag on AppHost. Stop is a separate path that cancels
            // through the progress callback.
            AppHost.FinishImmediatly = true;
        }

        void lvLog_SizeChanged(object sender, EventArgs e)
        {
            // Fits the single column to the list so no horizontal scroll bar appears. With a
            // 17-pixel scroll bar, a width of 448 gives 429.
            lvLog.Columns[0].Width = lvLog.Width - SystemInformation.VerticalScrollBarWidth - 2;
        }

        /// <summary>
        /// Designer layout: the progress strip sits above the log and preview panels. The finish
        /// label, the folder link and the "What's next" group start hidden until Done shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHeader = new Panel();
            this.lblWelcome = new Label();
            this.pbProgress = new ProgressBar();
            this.lblFinish = new Label();
            this.lnkOutputFolder = new LinkLabel();
            this.rbRestart = new RadioButton();
            this.rbNothing = new RadioButton();
            this.grpWhatsNext = new GroupBox();
            this.cbExplore = new CheckBox();
            this.pnlPreview = new Panel();
            this.preview = new PictureBox();
            this.lblConversionPreview = new Label();
            this.btnFinishCurrent = new Button();
            this.lblOverallProgress = new Label();
            this.lvLog = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.lblLog = new Label();
            this.pnlHeader.SuspendLayout();
            this.grpWhatsNext.SuspendLayout();
            this.pnlPreview.SuspendLayout();
            ((ISupportInitialize)(this.preview)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = Color.White;
            this.pnlHeader.Controls.Add(this.lblWelcome);
            this.pnlHeader.Dock = DockStyle.Top;
            this.pnlHeader.Location = new Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new Size(632, 29);
            this.pnlHeader.TabIndex = 2;
            // 
            // lblWelcome
            // 
            this.lblWelcome.Dock = DockStyle.Fill;
            this.lblWelcome.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lblWelcome.Location = new Point(0, 0);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Padding = new Padding(10, 0, 0, 0);
            this.lblWelcome.Size = new Size(632, 29);
            this.lblWelcome.TabIndex = 0;
            this.lblWelcome.Text = "Conversion";
            this.lblWelcome.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pbProgress
            // 
            this.pbProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pbProgress.Location = new Point(3, 25);
            this.pbProgress.Margin = new Padding(0);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new Size(452, 25);
            this.pbProgress.TabIndex = 7;
            // 
            // lblFinish
            // 
            this.lblFinish.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblFinish.Location = new Point(12, 275);
            this.lblFinish.Name = "lblFinish";
            this.lblFinish.Size = new Size(611, 20);
            this.lblFinish.TabIndex = 9;
            this.lblFinish.Text = "Result files were saved into the folder:";
            this.lblFinish.Visible = false;
            // 
            // lnkOutputFolder
            // 
            this.lnkOutputFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lnkOutputFolder.Location = new Point(9, 295);
            this.lnkOutputFolder.Name = "lnkOutputFolder";
            this.lnkOutputFolder.Size = new Size(614, 23);
            this.lnkOutputFolder.TabIndex = 10;
            this.lnkOutputFolder.Visible = false;
            // 
            // rbRestart
            // 
            this.rbRestart.Location = new Point(12, 38);
            this.rbRestart.Name = "rbRestart";
            this.rbRestart.Size = new Size(299, 24);
            this.rbRestart.TabIndex = 1;
            this.rbRestart.Text = "Start the wizard again";
            this.rbRestart.UseVisualStyleBackColor = true;
            // 
            // rbNothing
            // 
            this.rbNothing.Checked = true;
            this.rbNothing.Location = new Point(12, 61);
            this.rbNothing.Name = "rbNothing";
            this.rbNothing.Size = new Size(299, 24);
            this.rbNothing.TabIndex = 2;
            this.rbNothing.TabStop = true;
            this.rbNothing.Text = "Nothing, just close the wizard";
            this.rbNothing.UseVisualStyleBackColor = true;
            // 
            // grpWhatsNext
            // 
            this.grpWhatsNext.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.grpWhatsNext.Controls.Add(this.cbExplore);
            this.grpWhatsNext.Controls.Add(this.rbNothing);
            this.grpWhatsNext.Controls.Add(this.rbRestart);
            this.grpWhatsNext.Location = new Point(9, 324);
            this.grpWhatsNext.Margin = new Padding(6);
            this.grpWhatsNext.Name = "grpWhatsNext";
            this.grpWhatsNext.Size = new Size(614, 94);
            this.grpWhatsNext.TabIndex = 1;
            this.grpWhatsNext.TabStop = false;
            this.grpWhatsNext.Text = "What's next...";
            this.grpWhatsNext.Visible = false;
            // 
            // cbExplore
            // 
            this.cbExplore.AutoSize = true;
            this.cbExplore.Checked = true;
            this.cbExplore.CheckState = CheckState.Checked;
            this.cbExplore.Location = new Point(12, 19);
            this.cbExplore.Name = "cbExplore";
            this.cbExplore.Size = new Size(141, 17);
            this.cbExplore.TabIndex = 0;
            this.cbExplore.Text = "Explore the output folder";
            this.cbExplore.UseVisualStyleBackColor = true;
            // 
            // pnlPreview
            // 
            this.pnlPreview.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pnlPreview.BackColor = Color.FromArgb(218, 225, 237);
            this.pnlPreview.Controls.Add(this.preview);
            this.pnlPreview.Controls.Add(this.lblConversionPreview);
            this.pnlPreview.Location = new Point(466, 94);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Padding = new Padding(3);
            this.pnlPreview.Size = new Size(160, 168);
            this.pnlPreview.TabIndex = 19;
            // 
            // preview
            // 
            this.preview.BackgroundImage = Properties.Resources.bg;
            this.preview.BorderStyle = BorderStyle.FixedSingle;
            this.preview.Dock = DockStyle.Fill;
            this.preview.Location = new Point(3, 21);
            this.preview.Name = "preview";
            this.preview.Size = new Size(154, 144);
            this.preview.TabIndex = 0;
            this.preview.TabStop = false;
            // 
            // lblConversionPreview
            // 
            this.lblConversionPreview.Dock = DockStyle.Top;
            this.lblConversionPreview.Location = new Point(3, 3);
            this.lblConversionPreview.Name = "lblConversionPreview";
            this.lblConversionPreview.Size = new Size(154, 18);
            this.lblConversionPreview.TabIndex = 20;
            this.lblConversionPreview.Text = "Conversion Preview";
            this.lblConversionPreview.TextAlign = ContentAlignment.TopCenter;
            // 
            // btnFinishCurrent
            // 
            this.btnFinishCurrent.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnFinishCurrent.Image = Properties.Resources.stop;
            this.btnFinishCurrent.Location = new Point(458, 25);
            this.btnFinishCurrent.Name = "btnFinishCurrent";
            this.btnFinishCurrent.Size = new Size(159, 25);
            this.btnFinishCurrent.TabIndex = 0;
            this.btnFinishCurrent.Text = "Finish Current Conversion ";
            this.btnFinishCurrent.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnFinishCurrent.UseVisualStyleBackColor = true;
            this.btnFinishCurrent.Click += new EventHandler(this.btnFinishCurrent_Click);
            // 
            // lblOverallProgress
            // 
            this.lblOverallProgress.Dock = DockStyle.Top;
            this.lblOverallProgress.Location = new Point(3, 3);
            this.lblOverallProgress.Name = "lblOverallProgress";
            this.lblOverallProgress.Size = new Size(614, 18);
            this.lblOverallProgress.TabIndex = 16;
            this.lblOverallProgress.Text = "Overall Progress:";
            this.lblOverallProgress.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lvLog
            // 
            this.lvLog.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1});
            this.lvLog.Dock = DockStyle.Fill;
            this.lvLog.FullRowSelect = true;
            this.lvLog.HeaderStyle = ColumnHeaderStyle.None;
            this.lvLog.Location = new Point(3, 21);
            this.lvLog.MultiSelect = false;
            this.lvLog.Name = "lvLog";
            this.lvLog.Size = new Size(448, 144);
            this.lvLog.TabIndex = 3;
            this.lvLog.UseCompatibleStateImageBehavior = false;
            this.lvLog.View = View.Details;
            this.lvLog.SizeChanged += new EventHandler(this.lvLog_SizeChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 200;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.FromArgb(218, 225, 237);
            this.panel1.Controls.Add(this.lblOverallProgress);
            this.panel1.Controls.Add(this.btnFinishCurrent);
            this.panel1.Controls.Add(this.pbProgress);
            this.panel1.Location = new Point(6, 35);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(3);
            this.panel1.Size = new Size(620, 53);
            this.panel1.TabIndex = 20;
            // 
            // panel2
            // 
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.BackColor = Color.FromArgb(218, 225, 237);
            this.panel2.Controls.Add(this.lvLog);
            this.panel2.Controls.Add(this.lblLog);
            this.panel2.Location = new Point(6, 94);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new Padding(3);
            this.panel2.Size = new Size(454, 168);
            this.panel2.TabIndex = 21;
            // 
            // lblLog
            // 
            this.lblLog.Dock = DockStyle.Top;
            this.lblLog.Location = new Point(3, 3);
            this.lblLog.Name = "lblLog";
            this.lblLog.Size = new Size(448, 18);
            this.lblLog.TabIndex = 20;
            this.lblLog.Text = "Log";
            // 
            // PageFinish
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.grpWhatsNext);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.lblFinish);
            this.Controls.Add(this.lnkOutputFolder);
            this.Name = "PageFinish";
            this.Padding = new Padding(0, 0, 0, 4);
            this.Size = new Size(632, 431);
            this.pnlHeader.ResumeLayout(false);
            this.grpWhatsNext.ResumeLayout(false);
            this.grpWhatsNext.PerformLayout();
            this.pnlPreview.ResumeLayout(false);
            ((ISupportInitialize)(this.preview)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
