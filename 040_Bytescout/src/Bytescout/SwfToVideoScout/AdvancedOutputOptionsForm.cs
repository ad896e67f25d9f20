/*
 * Edits the conversion output settings kept in the shared AppHost.Settings object: output format,
 * video and audio codecs, WMV audio format, frame size and rate, live or file audio source, movie
 * alignment and background color. InitForm fills the codec, format, device and line lists from a
 * converter instance. It selects the saved entry by name, or falls back to the converter's current
 * one and writes that back to settings. Most change handlers store one setting at once, and the
 * codec and format handlers then call InitForm to rebuild every control from settings. Width,
 * height, frame rate and audio track path are stored only in OnClosing, which keeps the dialog
 * open if a number fails to parse.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using BytescoutSWFToVideoLib;
using CustomBorderStyle = NicePanels.NicePanel.NicePanelBorderStyle;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Dialog with Video, Audio and Flash tabs. btnOK is both AcceptButton and CancelButton with
	/// DialogResult OK, so Enter, Escape and the button all close through OnClosing.
	/// </summary>
	public class AdvancedOutputOptionsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage pageVideo;
		private System.Windows.Forms.TabPage pageAudio;
        private System.Windows.Forms.ComboBox cmbVideoCodecs;
        private System.Windows.Forms.Label lblVideoCodec;
        private System.Windows.Forms.ComboBox cmbOutputFormat;
		private System.Windows.Forms.Label lblOutputFormat;
		private System.Windows.Forms.ComboBox cmbAudioCodecs;
		private System.Windows.Forms.Label lblAudioCodec;
		private System.Windows.Forms.ErrorProvider errProvider;
		private System.Windows.Forms.CheckBox cbEnableAudio;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox tbAudioTrack;
		private System.Windows.Forms.GroupBox grpAudio;
        private System.Windows.Forms.GroupBox grpVideoSize;
        private Button btnPickStandardSize;
        private Label lblHeight;
        private Label lblWidth;
        private TextBox tbHeight;
        private TextBox tbWidth;
		private TabPage pageFlash;
		private System.Windows.Forms.ComboBox cmbMovieAlign;
        private System.Windows.Forms.Label lblMovieAlign;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Converter instance used to enumerate codecs, WMV audio formats, audio devices and lines,
        /// and to supply default selections. The form only reads these lists and sets its
        /// Current... properties.
        /// </summary>
        private readonly SWFToVideoClass m_SwfToVideo = new SWFToVideoClass();
        private Label lblFPS;
        private ComboBox cmbFPS;
        private ComboBox cmbWmvAudioFormats;
        private Label lblWmvAudioFormats;
        private CheckBox cbChangeBackColor;
        private Label lblBackColor;
        private ColorControl ccBackColor;
        private Label label1;
        private ComboBox cmbAudioLines;
        private RadioButton rbAudioFromFile;
        private RadioButton rbLiveAudio;
        private Label label2;
        private ComboBox cmbAudioDevices;

		public AdvancedOutputOptionsForm()
		{
			InitializeComponent();

            // Must follow InitializeComponent, because InitForm fills and wires controls created
            // there.
            InitForm();
		}

		/// <summary>
		/// activeTab picks the tab after the form is fully initialised; tabs were added as Video
		/// (0), Audio (1), Flash (2).
		/// </summary>
		public AdvancedOutputOptionsForm(int activeTab) : this()
		{
			this.tabControl1.SelectedIndex = activeTab;
		}

        /// <summary>
        /// Rebuilds the whole form from AppHost.Settings. The listed handlers are detached first so
        /// that refilling lists and setting selections does not write settings or re-enter
        /// InitForm; they are attached again at the end.
        /// </summary>
        private void InitForm()
        {
            // 1. Initializing combobox with all supported outputs:
            cmbOutputFormat.SelectedIndexChanged -= cmbOutputFormat_SelectedIndexChanged;
            cmbVideoCodecs.SelectedIndexChanged -= cmbVideoCodecs_SelectedIndexChanged;
            cmbAudioCodecs.SelectedIndexChanged -= cmbAudioCodecs_SelectedIndexChanged;
            cmbWmvAudioFormats.SelectedIndexChanged -= cmbWmvAudioFormats_SelectedIndexChanged;
            cbEnableAudio.CheckedChanged -= cbEnableAudio_CheckedChanged;
            rbLiveAudio.CheckedChanged -= rbLiveAudio_CheckedChanged;
            cmbAudioLines.SelectedIndexChanged -= cmbAudioLines_SelectedIndexChanged;
            rbAudioFromFile.CheckedChanged -= rbAudioFromFile_CheckedChanged;
            cmbMovieAlign.SelectedIndexChanged -= cmbMovieAlign_SelectedIndexChanged;

            // The combo index is cast straight to and from OutputFormat, both here and in
            // cmbOutputFormat_SelectedIndexChanged, so the order of these entries must match that
            // enum's values.
            cmbOutputFormat.Items.Clear();
            cmbOutputFormat.Items.Add("WMV video (recommended)");
            cmbOutputFormat.Items.Add("AVI video");
            cmbOutputFormat.Items.Add("32-bit RGBA AVI (with alpha channel)");
            cmbOutputFormat.Items.Add("Set of PNG images");
            cmbOutputFormat.Items.Add("Set of PNG images (with alpha channel)");
            cmbOutputFormat.Items.Add("Set of BMP images");
            
            cmbOutputFormat.SelectedIndex = (int)AppHost.Settings.OutputFormat;

            // Only the WMV and AVI formats have codec lists; for the image-sequence formats
            // neither branch runs and the codec lists are not rebuilt.
            switch (cmbOutputFormat.SelectedIndex)
            {
                case (int)OutputFormat.WMV:
                    
                    // init WMV video codecs
                    cmbVideoCodecs.Items.Clear();
                    for (int i = 0; i < m_SwfToVideo.WMVVideoCodecsCount; i++)
                        cmbVideoCodecs.Items.Add(m_SwfToVideo.GetWMVVideoCodecName(i));
                    // Saved codecs are stored by display name, so the first item whose text equals
                    // the saved name is selected.
                    for (int i = 0; i < cmbVideoCodecs.Items.Count; i++)
                        if (cmbVideoCodecs.Items[i].ToString() == AppHost.Settings.WmvVideoCodec)
                        {
                            cmbVideoCodecs.SelectedIndex = i;
                            break;
                        }

                    // No saved name matched, for example on first run or when that codec is no
                    // longer installed. The converter's current codec is shown instead and written
                    // back so settings agree with the screen.
                    if (cmbVideoCodecs.SelectedIndex == -1)
                    {
                        cmbVideoCodecs.SelectedItem = m_SwfToVideo.CurrentWMVVideoCodecName;
                        AppHost.Settings.WmvVideoCodec = m_SwfToVideo.CurrentWMVVideoCodecName;
                    }

                    // init WMV audio codecs
                    cmbAudioCodecs.Items.Clear();
                    for (int i = 0; i < m_SwfToVideo.WMVAudioCodecsCount; i++)
                    {
                        cmbAudioCodecs.Items.Add(m_SwfToVideo.GetWMVAudioCodecName(i));
                    }
                    for (int i = 0; i < cmbAudioCodecs.Items.Count; i++)
                        if (cmbAudioCodecs.Items[i].ToString() == AppHost.Settings.WmvAudioCodec)
                        {
                            cmbAudioCodecs.SelectedIndex = i;
                            break;
                        }

                    if (cmbAudioCodecs.SelectedIndex == -1)
                    {
                        cmbAudioCodecs.SelectedItem = m_SwfToVideo.CurrentWMVAudioCodecName;
                        AppHost.Settings.WmvAudioCodec = m_SwfToVideo.CurrentWMVAudioCodecName;
                    }

                    // Pushes the chosen WMV audio codec into the converter before
                    // WMVAudioFormatCount and the format descriptions are read, so that
                    // enumeration runs with the saved codec selected.
                    m_SwfToVideo.CurrentWMVAudioCodecName = AppHost.Settings.WmvAudioCodec;

                    // init WMV audio formats
                    cmbWmvAudioFormats.Items.Clear();
                    for (int i = 0; i < m_SwfToVideo.WMVAudioFormatCount; i++)
                    {
                        cmbWmvAudioFormats.Items.Add(m_SwfToVideo.GetWMVAudioFormatDescription(i));
                    }
                    // The saved format is an index, not a name. Setting an index outside the
                    // refilled list throws, and the empty catch leaves the selection at -1 so the
                    // fallback below applies.
                    try
                    {
                        cmbWmvAudioFormats.SelectedIndex = AppHost.Settings.WmvAudioFormat;
                    }
                    catch
                    {
                    }

                    if (cmbWmvAudioFormats.SelectedIndex == -1)
                    {
                        cmbWmvAudioFormats.SelectedIndex = m_SwfToVideo.CurrentWMVAudioFormat;
                        AppHost.Settings.WmvAudioFormat = m_SwfToVideo.CurrentWMVAudioFormat;
                    }

                    break;

                case (int)OutputFormat.AVI:
                case (int)OutputFormat.AVIWithMatte:

                    // init AVI codecs
                    cmbVideoCodecs.Items.Clear();
                    // For the RGBA AVI format the video codec list is only cleared and stays
                    // empty; the combo is disabled for it further down.
                    if (cmbOutputFormat.SelectedIndex == (int)OutputFormat.AVI)
                    {
                        for (int i = 0; i < m_SwfToVideo.VideoCodecsCount; i++)
                            cmbVideoCodecs.Items.Add(m_SwfToVideo.GetVideoCodecName(i));
                        for (int i = 0; i < cmbVideoCodecs.Items.Count; i++)
                            if (cmbVideoCodecs.Items[i].ToString() == AppHost.Settings.AviVideoCodec)
                            {
                                cmbVideoCodecs.SelectedIndex = i;
                                break;
                            }

                        if (cmbVideoCodecs.SelectedIndex == -1)
                        {
                            cmbVideoCodecs.SelectedItem = m_SwfToVideo.CurrentVideoCodecName;
                            AppHost.Settings.AviVideoCodec = m_SwfToVideo.CurrentVideoCodecName;
                        }
                    }

                    // AVI audio
                    cmbAudioCodecs.Items.Clear();
                    // The AVI audio codec list is filled for both AVI variants, using the same
                    // match-by-name-then-fallback steps as the video list.
                    for (int i = 0; i < m_SwfToVideo.AudioCodecsCount; i++)
                    {
                        cmbAudioCodecs.Items.Add(m_SwfToVideo.GetAudioCodecName(i));
                    }
                    for (int i = 0; i < cmbAudioCodecs.Items.Count; i++)
                        if (cmbAudioCodecs.Items[i].ToString() == AppHost.Settings.AviAudioCodec)
                        {
                            cmbAudioCodecs.SelectedIndex = i;
                            break;
                        }

                    if (cmbAudioCodecs.SelectedIndex == -1)
                    {
                        cmbAudioCodecs.SelectedItem = m_SwfToVideo.CurrentAudioCodecName;
                        AppHost.Settings.AviAudioCodec = m_SwfToVideo.CurrentAudioCodecName;
                    }


                    break;
            }

            // Enabled only for formats whose value is below AVIWithMatte. With the item order
            // above, that is index 0 (WMV) and 1 (AVI); the FPS combo uses the same test.
            cmbVideoCodecs.Enabled = cmbOutputFormat.SelectedIndex < (int)OutputFormat.AVIWithMatte;
            this.lblWmvAudioFormats.Visible = cmbOutputFormat.SelectedIndex == (int)OutputFormat.WMV;
            cmbWmvAudioFormats.Visible = cmbOutputFormat.SelectedIndex == (int)OutputFormat.WMV;

            // Width and height are shown as text and parsed back only in OnClosing.
            this.tbWidth.Text = AppHost.Settings.VideoWidth.ToString();
            this.tbHeight.Text = AppHost.Settings.VideoHeight.ToString();
            this.cmbFPS.Items.Clear();
            // Items are boxed floats, so PickStandardSize can select 29.97F by value. The text is
            // set from the saved rate and need not match any item, because the combo also accepts
            // typed values.
            this.cmbFPS.Items.AddRange(new object[] { 5F, 7.5F, 10F, 12F, 14.985F, 15F, 19.98F, 20F, 23.976F, 24F, 25F, 29.97F, 30F, 50F, 59.94F, 60 });
            this.cmbFPS.Text = AppHost.Settings.VideoFPS.ToString();
            this.cmbFPS.Enabled = cmbOutputFormat.SelectedIndex < (int)OutputFormat.AVIWithMatte;
            
            // The handlers for these controls are detached at this point, so these assignments
            // only update the UI.
            cbEnableAudio.Checked = AppHost.Settings.EnableAudio;
            rbLiveAudio.Checked = !AppHost.Settings.UseAudioFromFile; ;
                
            rbAudioFromFile.Checked = AppHost.Settings.UseAudioFromFile;
            tbAudioTrack.Text = AppHost.Settings.AudioTrack;

            cmbAudioDevices.Items.Clear();
            // Selecting a device below fires cmbAudioDevices_SelectedIndexChanged, which is
            // attached at construction and not detached here. That handler is what fills the
            // audio-line list.
            for (int i = 0; i < m_SwfToVideo.AudioDeviceCount; i++)
                cmbAudioDevices.Items.Add(m_SwfToVideo.GetAudioDeviceName(i));

            for(int i = 0; i < cmbAudioDevices.Items.Count; i++)
            if(cmbAudioDevices.Items[i].ToString() == AppHost.Settings.AudioDevice)
                {
                    cmbAudioDevices.SelectedIndex = i;
                    break;
                }

            if(cmbAudioDevices.SelectedIndex == -1)
            {
                cmbAudioDevices.SelectedItem = m_SwfToVideo.CurrentAudioDeviceName;
                AppHost.Settings.AudioDevice = m_SwfToVideo.CurrentAudioDeviceName;
            }

    		// Enable rules: every audio control needs EnableAudio. Device and line apply only to
    		// live audio, and the track box and Browse only to audio from a file.
    		// cbEnableAudio_CheckedChanged and the two radio handlers repeat these rules and must
    		// be kept in step with them.
    		this.cmbAudioCodecs.Enabled = AppHost.Settings.EnableAudio;
		    this.cmbWmvAudioFormats.Enabled = AppHost.Settings.EnableAudio;
            this.rbLiveAudio.Enabled = AppHost.Settings.EnableAudio;
            this.cmbAudioDevices.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
            this.cmbAudioLines.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
            this.rbAudioFromFile.Enabled = AppHost.Settings.EnableAudio;
    		this.tbAudioTrack.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
    		this.btnBrowse.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
            

            // Matched by string equality against the fixed items LTRB, LT, RB and None set at
            // construction.
            this.cmbMovieAlign.SelectedItem = AppHost.Settings.MovieAlign;

            this.cbChangeBackColor.Checked = AppHost.Settings.ChangeBackColor;
            // ColorControl's ForeColor is the picked background color; it is read back the same
            // way in ccBackColor_ForeColorChanged.
            this.ccBackColor.ForeColor = AppHost.Settings.BackColor;
            this.ccBackColor.Enabled = AppHost.Settings.ChangeBackColor;



            // Re-attached only after all selections are in place, so from here on user changes
            // reach the handlers.
            cmbOutputFormat.SelectedIndexChanged += cmbOutputFormat_SelectedIndexChanged;
            cmbVideoCodecs.SelectedIndexChanged += cmbVideoCodecs_SelectedIndexChanged;
            cmbAudioCodecs.SelectedIndexChanged += cmbAudioCodecs_SelectedIndexChanged;
            cmbWmvAudioFormats.SelectedIndexChanged += cmbWmvAudioFormats_SelectedIndexChanged;
            cbEnableAudio.CheckedChanged += cbEnableAudio_CheckedChanged;
            rbLiveAudio.CheckedChanged += rbLiveAudio_CheckedChanged;
            cmbAudioLines.SelectedIndexChanged += cmbAudioLines_SelectedIndexChanged;
            rbAudioFromFile.CheckedChanged += rbAudioFromFile_CheckedChanged;
            cmbMovieAlign.SelectedIndexChanged += cmbMovieAlign_SelectedIndexChanged;

            cbChangeBackColor.CheckedChanged += cbChangeBackColor_CheckedChanged;
            ccBackColor.ForeColorChanged += ccBackColor_ForeColorChanged;
        }

        

        /// <summary>
        /// Codec lists and enable states depend on the format, so the new format is stored first
        /// and InitForm then rebuilds everything from it.
        /// </summary>
        private void cmbOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            AppHost.Settings.OutputFormat = (OutputFormat)cmbOutputFormat.SelectedIndex;
            
            InitForm();
        }

        /// <summary>
        /// InitForm reads everything back from settings, so the choice must be stored before it is
        /// called. For formats other than WMV and AVI nothing is stored.
        /// </summary>
        private void cmbVideoCodecs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (AppHost.Settings.OutputFormat == OutputFormat.WMV)
                AppHost.Settings.WmvVideoCodec = cmbVideoCodecs.SelectedItem.ToString();
            else if (AppHost.Settings.OutputFormat == OutputFormat.AVI)
                AppHost.Settings.AviVideoCodec = cmbVideoCodecs.SelectedItem.ToString();
            InitForm();
        }

        /// <summary>
        /// The else branch covers every non-WMV format, including RGBA AVI, which shares the AVI
        /// audio codec list.
        /// </summary>
        private void cmbAudioCodecs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (AppHost.Settings.OutputFormat == OutputFormat.WMV)
                AppHost.Settings.WmvAudioCodec = cmbAudioCodecs.SelectedItem.ToString();
            else
                AppHost.Settings.AviAudioCodec = cmbAudioCodecs.SelectedItem.ToString();
            InitForm();
        }

        /// <summary>
        /// Stores the index within the list for the current WMV audio codec; InitForm re-applies it
        /// by index after the list is rebuilt.
        /// </summary>
        private void cmbWmvAudioFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppHost.Settings.WmvAudioFormat = cmbWmvAudioFormats.SelectedIndex;
        }
        
        /// <summary>
        /// Turning audio off disables every audio control but leaves the source choice and paths in
        /// settings, so turning it on again restores the same state.
        /// </summary>
        private void cbEnableAudio_CheckedChanged(object sender, EventArgs e)
        {
            AppHost.Settings.EnableAudio = cbEnableAudio.Checked;
            this.cmbAudioCodecs.Enabled = AppHost.Settings.EnableAudio;
            this.cmbWmvAudioFormats.Enabled = AppHost.Settings.EnableAudio;
            this.rbLiveAudio.Enabled = AppHost.Settings.EnableAudio;
            this.cmbAudioDevices.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
            this.cmbAudioLines.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
            this.rbAudioFromFile.Enabled = AppHost.Settings.EnableAudio;
            this.tbAudioTrack.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
            this.btnBrowse.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
        }

        /// <summary>
        /// Switching radios raises CheckedChanged on both buttons; the Checked guard makes only the
        /// newly checked one update the setting and the enable states.
        /// </summary>
        private void rbLiveAudio_CheckedChanged(object sender, EventArgs e)
        {
            if(rbLiveAudio.Checked)
            {
                AppHost.Settings.UseAudioFromFile = false;
                this.cmbAudioDevices.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
                this.cmbAudioLines.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;

                this.tbAudioTrack.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
                this.btnBrowse.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
            }
        }

        /// <summary>
        /// Counterpart of rbLiveAudio_CheckedChanged, with the device and line controls disabled
        /// and the file controls enabled.
        /// </summary>
        private void rbAudioFromFile_CheckedChanged(object sender, EventArgs e)
        {
            if(rbAudioFromFile.Checked)
            {
                AppHost.Settings.UseAudioFromFile = true;
                this.cmbAudioDevices.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;
                this.cmbAudioLines.Enabled = AppHost.Settings.EnableAudio && !AppHost.Settings.UseAudioFromFile;

                this.tbAudioTrack.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
                this.btnBrowse.Enabled = AppHost.Settings.EnableAudio && AppHost.Settings.UseAudioFromFile;
            }
        }

        /// <summary>
        /// Items are strings, so the cast keeps the same text InitForm matches on.
        /// </summary>
        private void cmbMovieAlign_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppHost.Settings.MovieAlign = (string)cmbMovieAlign.SelectedItem;
        }

        /// <summary>
        /// The color swatch is usable only while the override is on; the stored color is kept
        /// either way.
        /// </summary>
        private void cbChangeBackColor_CheckedChanged(object sender, EventArgs e)
        {
            AppHost.Settings.ChangeBackColor = this.cbChangeBackColor.Checked;
            this.ccBackColor.Enabled = AppHost.Settings.ChangeBackColor;
        }

        /// <summary>
        /// Any change of the swatch's ForeColor is stored at once as the background color.
        /// </summary>
        private void ccBackColor_ForeColorChanged(object sender, EventArgs e)
        {
            AppHost.Settings.BackColor = ccBackColor.ForeColor;
        }


		/// <summary>
		/// Runs for every way the dialog closes, since Escape also maps to btnOK.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			try
			{
				// All three numbers are parsed before anything is stored, so one bad value saves
				// none of the four settings. For example, a width of 12.5 fails Int32.Parse and
				// the dialog stays open. float.Parse uses the current culture's decimal separator.
				int width  = Int32.Parse(this.tbWidth.Text);
				int height = Int32.Parse(this.tbHeight.Text);
				float fps  = float.Parse(this.cmbFPS.Text);

                AppHost.Settings.VideoWidth = width;
                AppHost.Settings.VideoHeight = height;
                AppHost.Settings.VideoFPS = fps;

                AppHost.Settings.AudioTrack = tbAudioTrack.Text;


			}
            catch
			{
				// Cancelling the close keeps the dialog open; the error icons set by the
				// Validating handlers show which box is wrong.
				e.Cancel = true;
			}
		}

        /// <summary>
        /// A new menu is built on each click. Its item texts must match the strings tested in
        /// PickStandardSize exactly, or a pick does nothing.
        /// </summary>
        private void btnPickStandardSize_Click(object sender, EventArgs e)
        {
            ContextMenu menu = new ContextMenu();
           
            // http://en.wikipedia.org/wiki/Flash_Video
            // http://en.wikipedia.org/wiki/720p
            // http://en.wikipedia.org/wiki/1080p

            menu.MenuItems.Add("160 x 128 (Mobiles)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("220 x 176 (Mobiles)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("320 x 240 (QVGA - iPod, Mobiles)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("480 x 320 (iPhone)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("640 x 360 (Nokia 5800, N97)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("640 x 480 (VGA)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("720 x 480 (DVD NTSC)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("720 x 576 (DVD PAL)", new EventHandler(PickStandardSize));
            menu.MenuItems.Add("1280 x 720 (HD)", new EventHandler(PickStandardSize));

            // Shown just below the button: the point is its left edge at the button's height.
            menu.Show(btnPickStandardSize, new Point(0, btnPickStandardSize.Height));
        }

        /// <summary>
        /// Sets width and height from the clicked menu item by comparing its text. The values are
        /// stored only when the dialog closes.
        /// </summary>
        protected void PickStandardSize(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            if (mi.Text == "160 x 128 (Mobiles)")
            {
                tbWidth.Text = "160";
                tbHeight.Text = "128";
            }
            else if (mi.Text == "220 x 176 (Mobiles)")
            {
                tbWidth.Text = "220";
                tbHeight.Text = "176";
            }
            else if (mi.Text == "320 x 240 (QVGA - iPod, Mobiles)")
            {
                tbWidth.Text = "320";
                tbHeight.Text = "240";
            }
            else if (mi.Text == "480 x 320 (iPhone)")
            {
                tbWidth.Text = "480";
                tbHeight.Text = "320";
            }
            else if (mi.Text == "640 x 360 (Nokia 5800, N97)")
            {
                tbWidth.Text = "640";
                tbHeight.Text = "360";
            }
            else if (mi.Text == "640 x 480 (VGA)")
            {
                tbWidth.Text = "640";
                tbHeight.Text = "480";
            }
            else if (mi.Text == "720 x 480 (DVD NTSC)")
            {
                tbWidth.Text = "720";
                tbHeight.Text = "480";
                // Only the DVD NTSC size also changes the frame rate; selecting the boxed 29.97F
                // finds the matching list item by value.
                cmbFPS.SelectedItem = 29.97F;
            }
            else if (mi.Text == "720 x 576 (DVD PAL)")
            {
                tbWidth.Text = "720";
                tbHeight.Text = "576";
            }
            else if (mi.Text == "1280 x 720 (HD)")
            {
                tbWidth.Text = "1280";
                tbHeight.Text = "720";
            }
        }


        /// <summary>
        /// Only shows or clears an error icon; e.Cancel is never set, so focus may still leave the
        /// box and OnClosing does the real check.
        /// </summary>
        private void tbVideoWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                int width = Int32.Parse(this.tbWidth.Text);
                // An empty message removes the error icon.
                errProvider.SetError(this.tbWidth, "");
            }
            catch
            {
                errProvider.SetError(this.tbWidth, "Invalid value.");
            }
        }

        private void tbVideoHeight_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                int height = Int32.Parse(this.tbHeight.Text);
                errProvider.SetError(this.tbHeight, "");
            }
            catch
            {
                errProvider.SetError(this.tbHeight, "Invalid value.");
            }
        }

        /// <summary>
        /// Same check for the frame rate, parsed as a float so values such as 23.976 pass.
        /// </summary>
        private void tbVideoFPS_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                float fps = float.Parse(this.cmbFPS.Text);
                errProvider.SetError(this.cmbFPS, "");
            }
            catch
            {
                errProvider.SetError(this.cmbFPS, "Invalid value.");
            }
        }
        
		/// <summary>
		/// Opens in the last folder used for audio files.
		/// </summary>
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory = AppHost.Settings.LastUsedFolder3;
			
			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
                tbAudioTrack.Text = openFileDialog1.FileName;
				// The folder is remembered at once, but the track path itself is stored only in
				// OnClosing.
				AppHost.Settings.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog1.FileName);
			}
        }

        /// <summary>
        /// Makes the chosen device current in the converter and lists that device's lines. When
        /// this runs from InitForm the line handler is detached, so only settings change. When the
        /// user picks a device, the line selection below also fires
        /// cmbAudioLines_SelectedIndexChanged.
        /// </summary>
        private void cmbAudioDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_SwfToVideo.CurrentAudioDeviceName = (string)cmbAudioDevices.SelectedItem;
            AppHost.Settings.AudioDevice = m_SwfToVideo.CurrentAudioDeviceName;

            // The line list belongs to the current device, so it is cleared and read from the
            // converter after CurrentAudioDeviceName is set.
            cmbAudioLines.Items.Clear();
            for (int i = 0; i < m_SwfToVideo.CurrentAudioDeviceLineCount; i++)
                cmbAudioLines.Items.Add(m_SwfToVideo.GetCurrentAudioDeviceLineName(i));

            for (int i = 0; i < cmbAudioLines.Items.Count; i++ )
                if(cmbAudioLines.Items[i].ToString() == AppHost.Settings.AudioLine)
                {
                    cmbAudioLines.SelectedIndex = i;
                    break;
                }

            // No saved line on this device: the converter's current line is used, or an empty line
            // when the device has none.
            if (cmbAudioLines.SelectedIndex == -1)
            {
                if(m_SwfToVideo.CurrentAudioDeviceLineCount > 0)
                {
                    cmbAudioLines.SelectedItem = m_SwfToVideo.CurrentAudioDeviceLineName;
                    AppHost.Settings.AudioLine = m_SwfToVideo.CurrentAudioDeviceLineName;
                }
                else
                {
                    cmbAudioLines.SelectedItem = "";
                    AppHost.Settings.AudioLine = "";
                }
            }
            
                
        }

        /// <summary>
        /// Pushes the chosen line into the converter. With zero lines the setting is forced to an
        /// empty string rather than to whatever the converter reports.
        /// </summary>
        private void cmbAudioLines_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_SwfToVideo.CurrentAudioDeviceLineName = (string)cmbAudioLines.SelectedItem;
            if (m_SwfToVideo.CurrentAudioDeviceLineCount > 0)
                AppHost.Settings.AudioLine = m_SwfToVideo.CurrentAudioDeviceLineName;
            else
                AppHost.Settings.AudioLine = "";
        }

		/// <summary>
		/// Disposes the components container, which owns the error provider, before the base form's
		/// own cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Creates and lays out the three tab pages. Only the Validating, Click and audio-device
		/// SelectedIndexChanged handlers are wired here; the rest are wired in InitForm.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnOK = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.pageVideo = new System.Windows.Forms.TabPage();
			this.cmbFPS = new System.Windows.Forms.ComboBox();
			this.lblFPS = new System.Windows.Forms.Label();
			this.grpVideoSize = new System.Windows.Forms.GroupBox();
			this.btnPickStandardSize = new System.Windows.Forms.Button();
			this.lblHeight = new System.Windows.Forms.Label();
			this.lblWidth = new System.Windows.Forms.Label();
			this.tbHeight = new System.Windows.Forms.TextBox();
			this.tbWidth = new System.Windows.Forms.TextBox();
			this.cmbVideoCodecs = new System.Windows.Forms.ComboBox();
			this.lblVideoCodec = new System.Windows.Forms.Label();
			this.cmbOutputFormat = new System.Windows.Forms.ComboBox();
			this.lblOutputFormat = new System.Windows.Forms.Label();
			this.pageAudio = new System.Windows.Forms.TabPage();
			this.grpAudio = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbAudioLines = new System.Windows.Forms.ComboBox();
			this.cbEnableAudio = new System.Windows.Forms.CheckBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.cmbAudioCodecs = new System.Windows.Forms.ComboBox();
			this.tbAudioTrack = new System.Windows.Forms.TextBox();
			this.lblAudioCodec = new System.Windows.Forms.Label();
			this.lblWmvAudioFormats = new System.Windows.Forms.Label();
			this.cmbWmvAudioFormats = new System.Windows.Forms.ComboBox();
			this.pageFlash = new System.Windows.Forms.TabPage();
			this.lblBackColor = new System.Windows.Forms.Label();
			this.ccBackColor = new ColorControl();
			this.cbChangeBackColor = new System.Windows.Forms.CheckBox();
			this.lblMovieAlign = new System.Windows.Forms.Label();
			this.cmbMovieAlign = new System.Windows.Forms.ComboBox();
			this.errProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.rbAudioFromFile = new System.Windows.Forms.RadioButton();
			this.rbLiveAudio = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbAudioDevices = new System.Windows.Forms.ComboBox();
			this.tabControl1.SuspendLayout();
			this.pageVideo.SuspendLayout();
			this.grpVideoSize.SuspendLayout();
			this.pageAudio.SuspendLayout();
			this.grpAudio.SuspendLayout();
			this.pageFlash.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(293, 280);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.pageVideo);
			this.tabControl1.Controls.Add(this.pageAudio);
			this.tabControl1.Controls.Add(this.pageFlash);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(356, 262);
			this.tabControl1.TabIndex = 2;
			// 
			// pageVideo
			// 
			this.pageVideo.BackColor = System.Drawing.SystemColors.Control;
			this.pageVideo.Controls.Add(this.cmbFPS);
			this.pageVideo.Controls.Add(this.lblFPS);
			this.pageVideo.Controls.Add(this.grpVideoSize);
			this.pageVideo.Controls.Add(this.cmbVideoCodecs);
			this.pageVideo.Controls.Add(this.lblVideoCodec);
			this.pageVideo.Controls.Add(this.cmbOutputFormat);
			this.pageVideo.Controls.Add(this.lblOutputFormat);
			this.pageVideo.Location = new System.Drawing.Point(4, 22);
			this.pageVideo.Name = "pageVideo";
			this.pageVideo.Padding = new System.Windows.Forms.Padding(3);
			this.pageVideo.Size = new System.Drawing.Size(348, 212);
			this.pageVideo.TabIndex = 1;
			this.pageVideo.Text = "Video";
			// 
			// cmbFPS
			// 
			this.cmbFPS.FormattingEnabled = true;
			this.cmbFPS.Location = new System.Drawing.Point(100, 74);
			this.cmbFPS.Name = "cmbFPS";
			this.cmbFPS.Size = new System.Drawing.Size(58, 21);
			this.cmbFPS.TabIndex = 25;
			this.cmbFPS.Validating += new System.ComponentModel.CancelEventHandler(this.tbVideoFPS_Validating);
			// 
			// lblFPS
			// 
			this.lblFPS.Location = new System.Drawing.Point(3, 77);
			this.lblFPS.Name = "lblFPS";
			this.lblFPS.Size = new System.Drawing.Size(91, 13);
			this.lblFPS.TabIndex = 24;
			this.lblFPS.Text = "FPS";
			// 
			// grpVideoSize
			// 
			this.grpVideoSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpVideoSize.Controls.Add(this.btnPickStandardSize);
			this.grpVideoSize.Controls.Add(this.lblHeight);
			this.grpVideoSize.Controls.Add(this.lblWidth);
			this.grpVideoSize.Controls.Add(this.tbHeight);
			this.grpVideoSize.Controls.Add(this.tbWidth);
			this.grpVideoSize.Location = new System.Drawing.Point(3, 105);
			this.grpVideoSize.Name = "grpVideoSize";
			this.grpVideoSize.Size = new System.Drawing.Size(339, 80);
			this.grpVideoSize.TabIndex = 23;
			this.grpVideoSize.TabStop = false;
			this.grpVideoSize.Text = "Video size";
			// 
			// btnPickStandardSize
			// 
			this.btnPickStandardSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnPickStandardSize.Location = new System.Drawing.Point(177, 19);
			this.btnPickStandardSize.Name = "btnPickStandardSize";
			this.btnPickStandardSize.Size = new System.Drawing.Size(156, 23);
			this.btnPickStandardSize.TabIndex = 19;
			this.btnPickStandardSize.Text = "<< Pick standard size";
			this.btnPickStandardSize.UseVisualStyleBackColor = true;
			this.btnPickStandardSize.Click += new System.EventHandler(this.btnPickStandardSize_Click);
			// 
			// lblHeight
			// 
			this.lblHeight.Location = new System.Drawing.Point(3, 50);
			this.lblHeight.Name = "lblHeight";
			this.lblHeight.Size = new System.Drawing.Size(88, 13);
			this.lblHeight.TabIndex = 18;
			this.lblHeight.Text = "Height";
			// 
			// lblWidth
			// 
			this.lblWidth.Location = new System.Drawing.Point(3, 24);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(88, 13);
			this.lblWidth.TabIndex = 17;
			this.lblWidth.Text = "Width";
			// 
			// tbHeight
			// 
			this.tbHeight.Location = new System.Drawing.Point(97, 47);
			this.tbHeight.Name = "tbHeight";
			this.tbHeight.Size = new System.Drawing.Size(58, 20);
			this.tbHeight.TabIndex = 16;
			this.tbHeight.Validating += new System.ComponentModel.CancelEventHandler(this.tbVideoHeight_Validating);
			// 
			// tbWidth
			// 
			this.tbWidth.Location = new System.Drawing.Point(97, 21);
			this.tbWidth.Name = "tbWidth";
			this.tbWidth.Size = new System.Drawing.Size(58, 20);
			this.tbWidth.TabIndex = 15;
			this.tbWidth.Validating += new System.ComponentModel.CancelEventHandler(this.tbVideoWidth_Validating);
			// 
			// cmbVideoCodecs
			// 
			this.cmbVideoCodecs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbVideoCodecs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbVideoCodecs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbVideoCodecs.FormattingEnabled = true;
			this.cmbVideoCodecs.Location = new System.Drawing.Point(100, 38);
			this.cmbVideoCodecs.Name = "cmbVideoCodecs";
			this.cmbVideoCodecs.Size = new System.Drawing.Size(242, 21);
			this.cmbVideoCodecs.TabIndex = 21;
			// 
			// lblVideoCodec
			// 
			this.lblVideoCodec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblVideoCodec.Location = new System.Drawing.Point(3, 41);
			this.lblVideoCodec.Name = "lblVideoCodec";
			this.lblVideoCodec.Size = new System.Drawing.Size(91, 13);
			this.lblVideoCodec.TabIndex = 22;
			this.lblVideoCodec.Text = "Video codec";
			// 
			// cmbOutputFormat
			// 
			this.cmbOutputFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOutputFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbOutputFormat.FormattingEnabled = true;
			this.cmbOutputFormat.Location = new System.Drawing.Point(100, 11);
			this.cmbOutputFormat.Name = "cmbOutputFormat";
			this.cmbOutputFormat.Size = new System.Drawing.Size(242, 21);
			this.cmbOutputFormat.TabIndex = 20;
			// 
			// lblOutputFormat
			// 
			this.lblOutputFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblOutputFormat.Location = new System.Drawing.Point(3, 14);
			this.lblOutputFormat.Name = "lblOutputFormat";
			this.lblOutputFormat.Size = new System.Drawing.Size(91, 13);
			this.lblOutputFormat.TabIndex = 19;
			this.lblOutputFormat.Text = "Output format";
			// 
			// pageAudio
			// 
			this.pageAudio.BackColor = System.Drawing.SystemColors.Control;
			this.pageAudio.Controls.Add(this.grpAudio);
			this.pageAudio.Location = new System.Drawing.Point(4, 22);
			this.pageAudio.Name = "pageAudio";
			this.pageAudio.Padding = new System.Windows.Forms.Padding(3);
			this.pageAudio.Size = new System.Drawing.Size(348, 236);
			this.pageAudio.TabIndex = 2;
			this.pageAudio.Text = "Audio";
			// 
			// grpAudio
			// 
			this.grpAudio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpAudio.Controls.Add(this.label2);
			this.grpAudio.Controls.Add(this.cmbAudioDevices);
			this.grpAudio.Controls.Add(this.rbAudioFromFile);
			this.grpAudio.Controls.Add(this.rbLiveAudio);
			this.grpAudio.Controls.Add(this.label1);
			this.grpAudio.Controls.Add(this.cbEnableAudio);
			this.grpAudio.Controls.Add(this.btnBrowse);
			this.grpAudio.Controls.Add(this.cmbAudioLines);
			this.grpAudio.Controls.Add(this.cmbAudioCodecs);
			this.grpAudio.Controls.Add(this.tbAudioTrack);
			this.grpAudio.Controls.Add(this.lblAudioCodec);
			this.grpAudio.Controls.Add(this.lblWmvAudioFormats);
			this.grpAudio.Controls.Add(this.cmbWmvAudioFormats);
			this.grpAudio.Location = new System.Drawing.Point(6, 11);
			this.grpAudio.Name = "grpAudio";
			this.grpAudio.Size = new System.Drawing.Size(336, 217);
			this.grpAudio.TabIndex = 0;
			this.grpAudio.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label1.Location = new System.Drawing.Point(6, 138);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 29;
			this.label1.Text = "Audio line";
			// 
			// cmbAudioLines
			// 
			this.cmbAudioLines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbAudioLines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAudioLines.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbAudioLines.FormattingEnabled = true;
			this.cmbAudioLines.Location = new System.Drawing.Point(97, 135);
			this.cmbAudioLines.Name = "cmbAudioLines";
			this.cmbAudioLines.Size = new System.Drawing.Size(233, 21);
			this.cmbAudioLines.TabIndex = 5;
			// 
			// cbEnableAudio
			// 
			this.cbEnableAudio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbEnableAudio.AutoSize = true;
			this.cbEnableAudio.BackColor = System.Drawing.SystemColors.Control;
			this.cbEnableAudio.Location = new System.Drawing.Point(6, 0);
			this.cbEnableAudio.Name = "cbEnableAudio";
			this.cbEnableAudio.Size = new System.Drawing.Size(88, 17);
			this.cbEnableAudio.TabIndex = 0;
			this.cbEnableAudio.Text = "Enable audio";
			this.cbEnableAudio.UseVisualStyleBackColor = false;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(306, 185);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnBrowse.TabIndex = 8;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// cmbAudioCodecs
			// 
			this.cmbAudioCodecs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbAudioCodecs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAudioCodecs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbAudioCodecs.FormattingEnabled = true;
			this.cmbAudioCodecs.Location = new System.Drawing.Point(97, 19);
			this.cmbAudioCodecs.Name = "cmbAudioCodecs";
			this.cmbAudioCodecs.Size = new System.Drawing.Size(233, 21);
			this.cmbAudioCodecs.TabIndex = 1;
			// 
			// tbAudioTrack
			// 
			this.tbAudioTrack.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbAudioTrack.Location = new System.Drawing.Point(6, 187);
			this.tbAudioTrack.Name = "tbAudioTrack";
			this.tbAudioTrack.Size = new System.Drawing.Size(294, 20);
			this.tbAudioTrack.TabIndex = 7;
			// 
			// lblAudioCodec
			// 
			this.lblAudioCodec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblAudioCodec.Location = new System.Drawing.Point(6, 22);
			this.lblAudioCodec.Name = "lblAudioCodec";
			this.lblAudioCodec.Size = new System.Drawing.Size(88, 13);
			this.lblAudioCodec.TabIndex = 22;
			this.lblAudioCodec.Text = "Audio codec";
			// 
			// lblWmvAudioFormats
			// 
			this.lblWmvAudioFormats.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblWmvAudioFormats.Location = new System.Drawing.Point(6, 49);
			this.lblWmvAudioFormats.Name = "lblWmvAudioFormats";
			this.lblWmvAudioFormats.Size = new System.Drawing.Size(88, 13);
			this.lblWmvAudioFormats.TabIndex = 23;
			this.lblWmvAudioFormats.Text = "Audio format";
			// 
			// cmbWmvAudioFormats
			// 
			this.cmbWmvAudioFormats.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbWmvAudioFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWmvAudioFormats.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbWmvAudioFormats.FormattingEnabled = true;
			this.cmbWmvAudioFormats.Location = new System.Drawing.Point(97, 46);
			this.cmbWmvAudioFormats.Name = "cmbWmvAudioFormats";
			this.cmbWmvAudioFormats.Size = new System.Drawing.Size(233, 21);
			this.cmbWmvAudioFormats.TabIndex = 2;
			// 
			// pageFlash
			// 
			this.pageFlash.BackColor = System.Drawing.SystemColors.Control;
			this.pageFlash.Controls.Add(this.lblBackColor);
			this.pageFlash.Controls.Add(this.ccBackColor);
			this.pageFlash.Controls.Add(this.cbChangeBackColor);
			this.pageFlash.Controls.Add(this.lblMovieAlign);
			this.pageFlash.Controls.Add(this.cmbMovieAlign);
			this.pageFlash.Location = new System.Drawing.Point(4, 22);
			this.pageFlash.Name = "pageFlash";
			this.pageFlash.Padding = new System.Windows.Forms.Padding(3);
			this.pageFlash.Size = new System.Drawing.Size(348, 212);
			this.pageFlash.TabIndex = 3;
			this.pageFlash.Text = "Flash";
			// 
			// lblBackColor
			// 
			this.lblBackColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblBackColor.Location = new System.Drawing.Point(6, 86);
			this.lblBackColor.Name = "lblBackColor";
			this.lblBackColor.Size = new System.Drawing.Size(92, 23);
			this.lblBackColor.TabIndex = 34;
			this.lblBackColor.Text = "Background color";
			this.lblBackColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ccBackColor
			// 
			this.ccBackColor.BorderStyle = CustomBorderStyle.Flat;
			this.ccBackColor.Location = new System.Drawing.Point(104, 84);
			this.ccBackColor.Name = "ccBackColor";
			this.ccBackColor.Size = new System.Drawing.Size(25, 25);
			this.ccBackColor.TabIndex = 3;
			// 
			// cbChangeBackColor
			// 
			this.cbChangeBackColor.AutoSize = true;
			this.cbChangeBackColor.Location = new System.Drawing.Point(6, 61);
			this.cbChangeBackColor.Name = "cbChangeBackColor";
			this.cbChangeBackColor.Size = new System.Drawing.Size(149, 17);
			this.cbChangeBackColor.TabIndex = 2;
			this.cbChangeBackColor.Text = "Change background color";
			this.cbChangeBackColor.UseVisualStyleBackColor = true;
			// 
			// lblMovieAlign
			// 
			this.lblMovieAlign.AutoSize = true;
			this.lblMovieAlign.Location = new System.Drawing.Point(3, 14);
			this.lblMovieAlign.Name = "lblMovieAlign";
			this.lblMovieAlign.Size = new System.Drawing.Size(238, 13);
			this.lblMovieAlign.TabIndex = 1;
			this.lblMovieAlign.Text = "Movie align (L=Left, T=Top, R=Right, B=Bottom):";
			// 
			// cmbMovieAlign
			// 
			this.cmbMovieAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMovieAlign.FormattingEnabled = true;
			this.cmbMovieAlign.Items.AddRange(new object[] {
				"LTRB",
				"LT",
				"RB",
				"None"});
			this.cmbMovieAlign.Location = new System.Drawing.Point(104, 34);
			this.cmbMovieAlign.Name = "cmbMovieAlign";
			this.cmbMovieAlign.Size = new System.Drawing.Size(89, 21);
			this.cmbMovieAlign.TabIndex = 0;
			// 
			// errProvider
			// 
			this.errProvider.ContainerControl = this;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Supported audio formats (*.mp3;*.wav)|*.mp3;*.wav|All files (*.*)|*.*";
			this.openFileDialog1.Title = "Select audio file";
			// 
			// rbAudioFromFile
			// 
			this.rbAudioFromFile.AutoSize = true;
			this.rbAudioFromFile.Location = new System.Drawing.Point(6, 164);
			this.rbAudioFromFile.Name = "rbAudioFromFile";
			this.rbAudioFromFile.Size = new System.Drawing.Size(142, 17);
			this.rbAudioFromFile.TabIndex = 6;
			this.rbAudioFromFile.TabStop = true;
			this.rbAudioFromFile.Text = "Use audio track from file ";
			this.rbAudioFromFile.UseVisualStyleBackColor = true;
			// 
			// rbLiveAudio
			// 
			this.rbLiveAudio.AutoSize = true;
			this.rbLiveAudio.Location = new System.Drawing.Point(6, 85);
			this.rbLiveAudio.Name = "rbLiveAudio";
			this.rbLiveAudio.Size = new System.Drawing.Size(132, 17);
			this.rbLiveAudio.TabIndex = 3;
			this.rbLiveAudio.TabStop = true;
			this.rbLiveAudio.Text = "Live sound conversion";
			this.rbLiveAudio.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label2.Location = new System.Drawing.Point(6, 111);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 13);
			this.label2.TabIndex = 32;
			this.label2.Text = "Audio device";
			// 
			// cmbAudioDevices
			// 
			this.cmbAudioDevices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbAudioDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAudioDevices.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.cmbAudioDevices.FormattingEnabled = true;
			this.cmbAudioDevices.Location = new System.Drawing.Point(97, 108);
			this.cmbAudioDevices.Name = "cmbAudioDevices";
			this.cmbAudioDevices.Size = new System.Drawing.Size(233, 21);
			this.cmbAudioDevices.TabIndex = 4;
			this.cmbAudioDevices.SelectedIndexChanged += new System.EventHandler(this.cmbAudioDevices_SelectedIndexChanged);
			// 
			// AdvancedOutputOptionsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(380, 315);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnOK);
			this.Name = "AdvancedOutputOptionsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Advanced Output Options";
			this.tabControl1.ResumeLayout(false);
			this.pageVideo.ResumeLayout(false);
			this.grpVideoSize.ResumeLayout(false);
			this.grpVideoSize.PerformLayout();
			this.pageAudio.ResumeLayout(false);
			this.grpAudio.ResumeLayout(false);
			this.grpAudio.PerformLayout();
			this.pageFlash.ResumeLayout(false);
			this.pageFlash.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
