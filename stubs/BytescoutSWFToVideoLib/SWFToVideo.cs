// Stand-in for the Windows COM Flash-to-video converter that the wizard drives. That renderer
// cannot run on this machine, so this class lists codecs, audio formats and devices from its own
// small tables, keeps the selections, and writes one placeholder output per input: a blank frame
// of the chosen size and back colour (PNG/BMP image; AVI and WMV as a one-frame uncompressed AVI,
// since no WMV encoder is here). The input movie is not played and a URL is not fetched.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace BytescoutSWFToVideoLib
{
	/// <summary>
	/// Output kinds, in the order of the wizard's format lists.
	/// </summary>
	public enum OutputFormat
	{
		WMV,
		AVI,
		AVIWithMatte,
		PNG,
		PNGWithAlpha,
		BMP
	}

	public enum SWFConversionModeType
	{
		RealTime,
		SeekFrameSequenceRanged
	}

	public delegate void ConversionProgressEventHandler(int percent, ref bool cancel);

	public class SWFToVideoClass
	{
		private static readonly string[] WmvVideoCodecs = { "Stand-in WMV video codec", "Stand-in WMV screen codec" };
		private static readonly string[] WmvAudioCodecs = { "Stand-in WMV audio codec", "Stand-in WMV voice codec" };
		private static readonly string[][] WmvAudioFormats =
		{
			new[] { "44 kHz, stereo, 128 kbps", "44 kHz, stereo, 64 kbps", "22 kHz, mono, 32 kbps" },
			new[] { "16 kHz, mono, 16 kbps", "8 kHz, mono, 8 kbps" }
		};
		private static readonly string[] AviVideoCodecs = { "Uncompressed RGB", "Full frames (uncompressed)" };
		private static readonly string[] AviAudioCodecs = { "PCM", "IMA ADPCM" };
		private static readonly string[] AudioDevices = { "Default sound device", "Line-in device" };
		private static readonly string[][] AudioDeviceLines =
		{
			new[] { "Stereo mix", "Microphone" },
			new[] { "Line in" }
		};

		private int _wmvVideoCodec, _wmvAudioCodec, _wmvAudioFormat, _aviVideoCodec, _aviAudioCodec, _audioDevice, _audioLine;

		public event ConversionProgressEventHandler Progress;

		public OutputFormat OutputFormat { get; set; }
		public SWFConversionModeType ConversionMode { get; set; }
		public int OutputWidth { get; set; } = 640;
		public int OutputHeight { get; set; } = 480;
		public float FPS { get; set; } = 25;
		public Color BackgroundColor { get; set; } = Color.White;
		public string MovieAlign { get; set; }
		public bool EnableAudio { get; set; }
		public bool UseAudioFromFile { get; set; }
		public string AudioFileName { get; set; }
		public IntPtr PreviewHdc { get; set; }
		public Size PreviewSize { get; set; }
		/// <summary>Set during a conversion to end the current file with what is rendered so far.</summary>
		public bool FinishNow { get; set; }

		public int WMVVideoCodecsCount { get { return WmvVideoCodecs.Length; } }
		public int WMVAudioCodecsCount { get { return WmvAudioCodecs.Length; } }
		public int WMVAudioFormatCount { get { return WmvAudioFormats[_wmvAudioCodec].Length; } }
		public int VideoCodecsCount { get { return AviVideoCodecs.Length; } }
		public int AudioCodecsCount { get { return AviAudioCodecs.Length; } }
		public int AudioDeviceCount { get { return AudioDevices.Length; } }
		public int CurrentAudioDeviceLineCount { get { return AudioDeviceLines[_audioDevice].Length; } }

		public string GetWMVVideoCodecName(int index) { return WmvVideoCodecs[index]; }
		public string GetWMVAudioCodecName(int index) { return WmvAudioCodecs[index]; }
		public string GetWMVAudioFormatDescription(int index) { return WmvAudioFormats[_wmvAudioCodec][index]; }
		public string GetVideoCodecName(int index) { return AviVideoCodecs[index]; }
		public string GetAudioCodecName(int index) { return AviAudioCodecs[index]; }
		public string GetAudioDeviceName(int index) { return AudioDevices[index]; }
		public string GetCurrentAudioDeviceLineName(int index) { return AudioDeviceLines[_audioDevice][index]; }

		// A name that is not in the table leaves the current selection as it is.
		public string CurrentWMVVideoCodecName
		{
			get { return WmvVideoCodecs[_wmvVideoCodec]; }
			set { _wmvVideoCodec = Find(WmvVideoCodecs, value, _wmvVideoCodec); }
		}

		/// <summary>Choosing another codec switches the audio format list and selects its first entry.</summary>
		public string CurrentWMVAudioCodecName
		{
			get { return WmvAudioCodecs[_wmvAudioCodec]; }
			set
			{
				int codec = Find(WmvAudioCodecs, value, _wmvAudioCodec);
				if (codec != _wmvAudioCodec)
					_wmvAudioFormat = 0;
				_wmvAudioCodec = codec;
			}
		}

		public int CurrentWMVAudioFormat
		{
			get { return _wmvAudioFormat; }
			set
			{
				if (value >= 0 && value < WMVAudioFormatCount)
					_wmvAudioFormat = value;
			}
		}

		public string CurrentVideoCodecName
		{
			get { return AviVideoCodecs[_aviVideoCodec]; }
			set { _aviVideoCodec = Find(AviVideoCodecs, value, _aviVideoCodec); }
		}

		public string CurrentAudioCodecName
		{
			get { return AviAudioCodecs[_aviAudioCodec]; }
			set { _aviAudioCodec = Find(AviAudioCodecs, value, _aviAudioCodec); }
		}

		/// <summary>Choosing another device switches the line list and selects its first line.</summary>
		public string CurrentAudioDeviceName
		{
			get { return AudioDevices[_audioDevice]; }
			set
			{
				int device = Find(AudioDevices, value, _audioDevice);
				if (device != _audioDevice)
					_audioLine = 0;
				_audioDevice = device;
			}
		}

		public string CurrentAudioDeviceLineName
		{
			get { return AudioDeviceLines[_audioDevice][_audioLine]; }
			set { _audioLine = Find(AudioDeviceLines[_audioDevice], value, _audioLine); }
		}

		private static int Find(string[] table, string name, int current)
		{
			int index = Array.IndexOf(table, name);
			return index >= 0 ? index : current;
		}

		/// <summary>
		/// Converts one input into outputFile. Progress is raised at 0, at the rendered frame (unless
		/// FinishNow is set) and at 100; a cancel before the file is written leaves no output.
		/// </summary>
		public void Convert(string inputFile, string outputFile)
		{
			bool isUrl = inputFile.IndexOf("://", StringComparison.Ordinal) > 0;
			if (!isUrl && !File.Exists(inputFile))
				throw new FileNotFoundException("Input file not found: " + inputFile, inputFile);

			bool cancel = false;
			RaiseProgress(0, ref cancel);
			if (cancel)
				return;

			bool alpha = OutputFormat == OutputFormat.AVIWithMatte || OutputFormat == OutputFormat.PNGWithAlpha;
			using (Bitmap frame = new Bitmap(OutputWidth, OutputHeight, alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(frame))
					g.Clear(BackgroundColor);

				if (!FinishNow)
				{
					RaiseProgress(50, ref cancel);
					if (cancel)
						return;
				}

				switch (OutputFormat)
				{
					case OutputFormat.PNG:
					case OutputFormat.PNGWithAlpha:
						frame.Save(outputFile, ImageFormat.Png);
						break;
					case OutputFormat.BMP:
						frame.Save(outputFile, ImageFormat.Bmp);
						break;
					default:
						WriteOneFrameAvi(frame, outputFile);
						break;
				}
			}
			RaiseProgress(100, ref cancel);
		}

		private void RaiseProgress(int percent, ref bool cancel)
		{
			if (Progress != null)
				Progress(percent, ref cancel);
		}

		/// <summary>
		/// RIFF AVI with one video stream holding one uncompressed bottom-up DIB frame and an index.
		/// </summary>
		private void WriteOneFrameAvi(Bitmap frame, string outputFile)
		{
			int bitCount = Image.GetPixelFormatSize(frame.PixelFormat);
			int stride = (frame.Width * bitCount / 8 + 3) & ~3;
			byte[] pixels = new byte[stride * frame.Height];
			BitmapData data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, frame.PixelFormat);
			try
			{
				for (int y = 0; y < frame.Height; y++)
					Marshal.Copy(data.Scan0 + y * data.Stride, pixels, (frame.Height - 1 - y) * stride, stride);
			}
			finally
			{
				frame.UnlockBits(data);
			}

			int fpsScale = 1000;
			int fpsRate = (int)Math.Round(FPS * fpsScale);
			using (BinaryWriter w = new BinaryWriter(File.Create(outputFile), Encoding.ASCII))
			{
				int hdrlSize = 4 + (8 + 56) + (8 + 4 + (8 + 56) + (8 + 40));
				int moviSize = 4 + 8 + pixels.Length;
				int riffSize = 4 + (8 + hdrlSize) + (8 + moviSize) + (8 + 16);

				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(riffSize); w.Write(Encoding.ASCII.GetBytes("AVI "));
				w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(hdrlSize); w.Write(Encoding.ASCII.GetBytes("hdrl"));

				w.Write(Encoding.ASCII.GetBytes("avih")); w.Write(56);
				w.Write(fpsRate > 0 ? (int)(1000000L * fpsScale / fpsRate) : 0); // microseconds per frame
				w.Write(pixels.Length);          // max bytes per second
				w.Write(0);                      // padding granularity
				w.Write(0x10);                   // AVIF_HASINDEX
				w.Write(1);                      // total frames
				w.Write(0);                      // initial frames
				w.Write(1);                      // streams
				w.Write(pixels.Length);          // suggested buffer size
				w.Write(frame.Width); w.Write(frame.Height);
				w.Write(0); w.Write(0); w.Write(0); w.Write(0);

				w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(4 + (8 + 56) + (8 + 40)); w.Write(Encoding.ASCII.GetBytes("strl"));
				w.Write(Encoding.ASCII.GetBytes("strh")); w.Write(56);
				w.Write(Encoding.ASCII.GetBytes("vids")); w.Write(Encoding.ASCII.GetBytes("DIB "));
				w.Write(0);                      // flags
				w.Write((short)0); w.Write((short)0); // priority, language
				w.Write(0);                      // initial frames
				w.Write(fpsScale); w.Write(fpsRate);
				w.Write(0);                      // start
				w.Write(1);                      // length in frames
				w.Write(pixels.Length);          // suggested buffer size
				w.Write(-1);                     // quality
				w.Write(0);                      // sample size
				w.Write((short)0); w.Write((short)0); w.Write((short)frame.Width); w.Write((short)frame.Height);

				w.Write(Encoding.ASCII.GetBytes("strf")); w.Write(40);
				w.Write(40); w.Write(frame.Width); w.Write(frame.Height);
				w.Write((short)1); w.Write((short)bitCount);
				w.Write(0);                      // BI_RGB
				w.Write(pixels.Length);
				w.Write(0); w.Write(0); w.Write(0); w.Write(0);

				w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(moviSize); w.Write(Encoding.ASCII.GetBytes("movi"));
				w.Write(Encoding.ASCII.GetBytes("00db")); w.Write(pixels.Length); w.Write(pixels);

				w.Write(Encoding.ASCII.GetBytes("idx1")); w.Write(16);
				w.Write(Encoding.ASCII.GetBytes("00db")); w.Write(0x10); w.Write(4); w.Write(pixels.Length);
			}
		}
	}
}
