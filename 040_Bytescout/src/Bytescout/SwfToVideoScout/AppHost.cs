using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BytescoutSWFToVideoLib;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Start of the program and the state that the wizard pages share: the settings, the input
	/// list, the conversion events and the conversion loop itself. The static fields are built
	/// before MainForm's constructor reads them.
	/// </summary>
	public static class AppHost
	{
		public static Config Settings = new Config();
		/// <summary>Kept in memory only; the list starts empty at each start.</summary>
		public static List<InputFile> InputFiles = new List<InputFile>();

		/// <summary>Speed factor reported to the main window by message 0x8001.</summary>
		public static float FastOrRealTime = 1f;
		public static IntPtr NativeGraphicsPreviewHdc = IntPtr.Zero;
		public static Size NativeGraphicsPreviewSize = Size.Empty;
		/// <summary>Set by "Finish current conversion"; the loop clears it before each file.</summary>
		public static bool FinishImmediatly;

		public static event ProgressEventHandler Progress;
		public static event UserActionRequiredEventHandler UserActionRequired;
		public static event FileExistsEventHandler FileExists;

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}

		public static void SaveSettings()
		{
			Settings.Save();
		}

		/// <summary>
		/// Clears the state of the last run before the wizard starts again; the options stay.
		/// </summary>
		public static void ResetSettings()
		{
			InputFiles.Clear();
			FinishImmediatly = false;
		}

		/// <summary>
		/// Converts every input into the output folder, one output per input. Files found by a
		/// folder scan keep their subfolder below the picked folder. Progress reports the overall
		/// percentage; a cancel from any handler ends the batch.
		/// </summary>
		public static void ExecuteConversion()
		{
			bool cancel = false;
			FileExistsAction fileExistsAction = FileExistsAction.Overwrite;
			int count = InputFiles.Count;

			for (int i = 0; i < count && !cancel; i++)
			{
				InputFile inputFile = InputFiles[i];
				FinishImmediatly = false;
				try
				{
					string outputFile = GetOutputFileName(inputFile);
					Directory.CreateDirectory(Path.GetDirectoryName(outputFile));

					if (File.Exists(outputFile))
					{
						if (fileExistsAction != FileExistsAction.OverwriteAll &&
							fileExistsAction != FileExistsAction.RenameAll &&
							fileExistsAction != FileExistsAction.SkipAll &&
							FileExists != null)
							FileExists(outputFile, ref fileExistsAction);

						if (fileExistsAction == FileExistsAction.Abort)
							break;
						if (fileExistsAction == FileExistsAction.Skip || fileExistsAction == FileExistsAction.SkipAll)
						{
							OnProgress(i + 1, count, 100, "Skipped", inputFile.Path, ref cancel);
							continue;
						}
						if (fileExistsAction == FileExistsAction.Rename || fileExistsAction == FileExistsAction.RenameAll)
							outputFile = GetNonExistentNumberedFilename(outputFile);
					}

					SWFToVideoClass converter = CreateConverter();
					int index = i;
					converter.Progress += delegate(int percent, ref bool stop)
					{
						OnProgress(index + percent / 100.0, count, percent, "Converting", inputFile.Path, ref cancel);
						stop = cancel;
						if (FinishImmediatly)
							converter.FinishNow = true;
					};
					converter.Convert(inputFile.Path, outputFile);
				}
				catch (Exception ex)
				{
					if (UserActionRequired != null)
						UserActionRequired(inputFile.Path, ex, ref cancel);
				}
			}

			bool ignored = false;
			OnProgress(count, count, 100, cancel ? "Stopped" : "Done", null, ref ignored);
		}

		private static void OnProgress(double done, int count, double percent, string status, string fileName, ref bool cancel)
		{
			double total = count == 0 ? 100 : Math.Max(0, Math.Min(100, done / count * 100));
			if (Progress != null)
				Progress(total, percent, status, fileName, ref cancel);
		}

		/// <summary>
		/// The settings that the options dialog chose, handed to a new converter.
		/// </summary>
		private static SWFToVideoClass CreateConverter()
		{
			SWFToVideoClass converter = new SWFToVideoClass();
			converter.OutputFormat = Settings.OutputFormat;
			converter.ConversionMode = Settings.SWFConversionModeType;
			converter.OutputWidth = Settings.VideoWidth;
			converter.OutputHeight = Settings.VideoHeight;
			converter.FPS = Settings.VideoFPS;
			if (Settings.OutputFormat == OutputFormat.WMV)
			{
				converter.CurrentWMVVideoCodecName = Settings.WmvVideoCodec;
				converter.CurrentWMVAudioCodecName = Settings.WmvAudioCodec;
				converter.CurrentWMVAudioFormat = Settings.WmvAudioFormat;
			}
			else
			{
				converter.CurrentVideoCodecName = Settings.AviVideoCodec;
				converter.CurrentAudioCodecName = Settings.AviAudioCodec;
			}
			converter.EnableAudio = Settings.EnableAudio;
			converter.UseAudioFromFile = Settings.UseAudioFromFile;
			converter.AudioFileName = Settings.AudioTrack;
			converter.CurrentAudioDeviceName = Settings.AudioDevice;
			converter.CurrentAudioDeviceLineName = Settings.AudioLine;
			converter.MovieAlign = Settings.MovieAlign;
			if (Settings.ChangeBackColor)
				converter.BackgroundColor = Settings.BackColor;
			converter.PreviewHdc = NativeGraphicsPreviewHdc;
			converter.PreviewSize = NativeGraphicsPreviewSize;
			return converter;
		}

		/// <summary>
		/// Output folder, then the input's subfolder below its root (for folder scans), then the
		/// input's name with the extension of the chosen format.
		/// </summary>
		private static string GetOutputFileName(InputFile inputFile)
		{
			string folder = Settings.OutputDirectory;
			if (!string.IsNullOrEmpty(inputFile.Root))
			{
				string subFolder = Path.GetDirectoryName(inputFile.Path).Substring(inputFile.Root.Length)
					.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				folder = Path.Combine(folder, subFolder);
			}
			return Path.Combine(folder, Path.GetFileNameWithoutExtension(inputFile.Path) + GetExtension(Settings.OutputFormat));
		}

		private static string GetExtension(OutputFormat format)
		{
			switch (format)
			{
				case OutputFormat.WMV: return ".wmv";
				case OutputFormat.PNG:
				case OutputFormat.PNGWithAlpha: return ".png";
				case OutputFormat.BMP: return ".bmp";
				default: return ".avi";
			}
		}

		private static string GetNonExistentNumberedFilename(string fileName)
		{
			string result;
			int number = 0;
			do
			{
				number++;
				result = Path.Combine(Path.GetDirectoryName(fileName),
					Path.GetFileNameWithoutExtension(fileName) + "(" + number + ")" + Path.GetExtension(fileName));
			}
			while (File.Exists(result));
			return result;
		}
	}
}
