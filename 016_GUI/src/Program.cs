/*
 * Holds the application's shared state in static fields and drives a Windows Forms watermarking
 * tool. Main installs exception dialogs, adds a SendTo shortcut if it is missing, fills InputFiles
 * from command-line arguments, and then opens MainForm. ExecuteWatermarking passes InputFiles,
 * Watermarks and OutputSettings to the single shared Watermarker, runs it, and shows any failure
 * in a message box. During the run, IndexOfInput is attached to each input image as its counter
 * callback, so counters follow the order of InputFiles. ClearAll empties both lists and the engine
 * together, and BuildContextMenu shows a popup menu whose items all call back into the caller's
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using System.IO;
using Microsoft.Win32;
using System.Text;
using System.Threading;
using IWshRuntimeLibrary;

static class Startup
{
	/// <summary>
	/// Application config
	/// </summary>
	public static Config AppConfig = new Config();
	/// <summary>
	/// UI language resource manager
	/// </summary>
	public static Localizer Translator = new Localizer();
	/// <summary>
	/// Returns the same Localizer instance as Translator, not a separate one.
	/// </summary>
	public static Localizer Localizer2 { get { return Translator; } }
	/// <summary>
	/// Input files list
	/// </summary>
	public static List<InputFile> InputFiles = new List<InputFile>();
	/// <summary>
	/// Watermarks list
	/// </summary>
	public static List<WatermarkBase> Watermarks = new List<WatermarkBase>();
	/// <summary>
	/// Output options
	/// </summary>
	public static OutputOptions OutputSettings = new OutputOptions();
	/// <summary>
	/// Watermarker object. Provides watermarking API.
	/// </summary>
	public static Watermarker WatermarkEngine = new Watermarker(StringTable.cyb(36143), StringTable.cyb(36313));
	public static bool CompatibleTextRendering = false;
	public static string PendingPath = null;
	public static EventHandler PreviewHandler = null;
	public static int CurrentIndex = -1;


	/// <summary>
	/// Watermark Files!
	/// </summary>
	[STAThread]
	static void Main()
	{
		AppDomain currentDomain = AppDomain.CurrentDomain;
		// These handlers are registered first, so a failure in any later startup step, including
		// command-line parsing, still reaches the exception dialog.
		currentDomain.UnhandledException += new UnhandledExceptionEventHandler(Startup.MyUnhandledException);

		Application.ThreadException += new ThreadExceptionEventHandler(Startup.MyThreadException);

		Application.EnableVisualStyles();

		bool @default = false;
		Application.SetCompatibleTextRenderingDefault(@default);

		// The language is set here, before any form is created, so MainForm is built with the
		// configured language.
		Translator.Language = AppConfig.Language;

		// SendTo link
		try
		{
			string sendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);

			string shortcutPath = sendToPath + StringTable.cyb(41029);
			// The shortcut is created only when it is missing; any COM or file error below is
			// swallowed so startup still continues.
			if (!File.Exists(shortcutPath))
			{
				// create it
				WshShell ws = new WshShell();
				IWshShortcut sc = (IWshShortcut)ws.CreateShortcut(shortcutPath);
				sc.TargetPath = Application.ExecutablePath;
				sc.Description = StringTable.cyb(41061);
				sc.Save();
			}
		}
		catch
		{
		}

		// handle command line parameters
		string[] args = Environment.GetCommandLineArgs();
		if (args.Length > 1)
		{
			// Index 0 of GetCommandLineArgs is the executable itself, so scanning starts at 1.
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == StringTable.cyb(41010))
				{
					// The prompt defaults to its second button (No). Only a Yes answer deletes the
					// registry subtree and returns, which ends Main without opening the UI; a No
					// answer just moves on to the next argument.
					if (MessageBox.Show(StringTable.cyb(40994), StringTable.cyb(38963), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						try
						{
							Registry.CurrentUser.DeleteSubKeyTree(StringTable.cyb(36876));
							MessageBox.Show(StringTable.cyb(41112));
						}
						catch
						{
						}
						return;
					}
				}
				else if (File.Exists(args[i]))
				{
					string ext = Path.GetExtension(args[i]);
					// The extension is compared case-insensitively against seven table entries; an
					// existing file whose extension matches none of these, and is not the
					// list-file extension either, is skipped silently.
					if ((((string.Compare(ext, StringTable.cyb(43532), true)) == 0) || ((string.Compare(ext, StringTable.cyb(43569), true)) == 0) || ((string.Compare(ext, StringTable.cyb(43564), true)) == 0) || ((string.Compare(ext, StringTable.cyb(43580), true)) == 0) || ((string.Compare(ext, StringTable.cyb(43553), true)) == 0) || ((string.Compare(ext, StringTable.cyb(43575), true)) == 0)) || ((string.Compare(ext, StringTable.cyb(43559), true)) == 0))
					{
						InputFiles.Add(new InputFile(args[i]));
					}
					else if ((string.Compare(ext, StringTable.cyb(41120), true)) == 0)
					{
						// A list file is read as UTF-16 text with one path per line, and lines
						// that are not existing files are dropped.
						using (TextReader reader = new StreamReader(args[i], Encoding.Unicode))
						{
							string s;
							while ((s = reader.ReadLine()) != null)
							{
								// validate if it really exists
								if (File.Exists(s))
								{
									InputFiles.Add(new InputFile(s));
								}
							}
						}

						// try to remove the list file
						try
						{
							// The list file is consumed: it is deleted once read, and a failed
							// delete is ignored.
							File.Delete(args[i]);
						}
						catch
						{
						}
					}
				}
				else
				{
					// An argument that is neither the switch nor an existing file shows a message
					// and stops processing of the remaining arguments, but the UI still opens with
					// whatever files were already added.
					MessageBox.Show(StringTable.cyb(41131), StringTable.cyb(38963));
					break;
				}
			}
		}
		// gui mode
		Application.Run(new MainForm());
	}


	/// <summary>
	/// Hook unhandled exceptions
	/// </summary>
	private static void MyUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		Exception exception = e.ExceptionObject as Exception;
		// If the thrown object is not an Exception, it is ignored and no dialog is shown.
		if (exception != null)
		{
			DialogResult result = new ThreadExceptionDialog(exception).ShowDialog();
			// The dialog's Abort result closes the application; any other result lets it keep
			// running.
			if (result == DialogResult.Abort)
			{
				Application.Exit();
			}
		}
	}


	/// <summary>
	/// Hook thread exceptions
	/// </summary>
	private static void MyThreadException(object sender, ThreadExceptionEventArgs e)
	{
		Exception exception = e.Exception;
		if (exception != null)
		{
			DialogResult result = new ThreadExceptionDialog(e.Exception).ShowDialog();
			if (result == DialogResult.Abort)
			{
				Application.Exit();
			}
		}
	}
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Perform the watermarking job according to the application settings
	/// </summary>
	public static void ExecuteWatermarking()
	{
		try
		{
			if (!Directory.Exists(OutputSettings.OutputDirectory))
			{
				DirectoryInfo outputDir = Directory.CreateDirectory(OutputSettings.OutputDirectory);
			}

			// For each input, the callback is attached to the last entry of InputImages, which
			// relies on AddInputFile appending the new image at the end.
			foreach (InputFile file in InputFiles)
			{
				string ouputFile;
				if (!string.IsNullOrEmpty(file.root))
				{
					// The output path mirrors the input's position under root. For example, root
					// "C:\in", path "C:\in\sub\a.jpg" and OutputDirectory "D:\out" give
					// "D:\out\sub\a.jpg". A path shorter than root makes Remove throw, and the
					// catch below reports it.
					ouputFile = OutputSettings.OutputDirectory
						+ file.path.Remove(0, file.root.Length);
					// add input file
					WatermarkEngine.AddInputFile(file.path, ouputFile);
				}
				else
				{
					// add input file
					WatermarkEngine.AddInputFile(file.path);
				}

				// set exclusive auto counter callback
				WatermarkEngine.InputImages[WatermarkEngine.InputImages.Length - 1].AutoCounterCallback += new AutoCounterCallbackEventHandler(IndexOfInput);
			}

			// add watermarks
			foreach (WatermarkBase watermark in Watermarks)
			{
				WatermarkEngine.AddWatermark(watermark);
			}

			// set output options
			WatermarkEngine.OutputOptions = OutputSettings;

			// OutputSettings and the engine's options are the same object after this assignment,
			// so this flag is set on the shared OutputSettings too.
			WatermarkEngine.OutputOptions.FixOutputFileExtensionIfNeeded = true;

			// run
			WatermarkEngine.Execute();

			foreach (InputImageFile img in WatermarkEngine.InputImages)
			{
				// A new delegate built from the same static method compares equal to the attached
				// one, so this detaches the handler added before the run.
				img.AutoCounterCallback -= new AutoCounterCallbackEventHandler(IndexOfInput);
			}
		}
		catch (Exception x)
		{
			string s = x.Message;
			if (x.InnerException != null)
			{
				// Only one level of InnerException is appended to the message; deeper causes are
				// not shown.
				s += StringTable.cyb(45525) + x.InnerException.Message;
			}
			System.Windows.Forms.MessageBox.Show(s, StringTable.cyb(38963));
		}
	}


	/// <summary>
	/// Index of the input file in the input files list
	/// </summary>
	public static int IndexOfInput(InputImageFile file)
	{
		// The search is linear with exact, case-sensitive string equality, so with duplicate paths
		// the first index wins. For example, paths [a, b, a] and an image named a give 0; a name
		// not in the list gives -1.
		for (int i = 0; i < InputFiles.Count; i++)
		{
			if (InputFiles[i].path == file.InputFileName)
			{
				return i;
			}
		}
		return -1;
	}


	/// <summary>
	/// Clear input files, watermarks and the watermarker
	/// </summary>
	public static void ClearAll()
	{
		InputFiles.Clear();
		Watermarks.Clear();
		WatermarkEngine.Clear();
	}


	/// <summary>
	/// Enumerate macroses
	/// </summary>
	public static string BuildContextMenu(ContainerControl container, Point loc, EventHandler Callback)
	{
		ContextMenuStrip cms = new ContextMenuStrip();
		ToolStripMenuItem macroItem = new ToolStripMenuItem(Translator.GetString(StringTable.cyb(41292), StringTable.cyb(41337)));
		// Items under this first entry carry their KeyValuePair as Tag. Macro items carry their
		// Macro as Tag, and the third entry's character items have no Tag, so Callback can tell
		// the three kinds apart.
		int addedIndex = cms.Items.Add(macroItem);

		// popuplate simple macroses
		KeyValuePair<string, string>[] simples = 
		{
			new KeyValuePair<string, string>(StringTable.cyb(41322), StringTable.cyb(41220)),
			new KeyValuePair<string, string>(StringTable.cyb(41429), StringTable.cyb(41456)),
			new KeyValuePair<string, string>(StringTable.cyb(41379), StringTable.cyb(41553)),
			new KeyValuePair<string, string>(StringTable.cyb(41575), StringTable.cyb(41478))
		};
		foreach (KeyValuePair<string, string> pair in simples)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(pair.Key, null, Callback);
			item.Tag = pair;
			macroItem.DropDownItems.Add(item);
		}

		ToolStripMenuItem date = new ToolStripMenuItem(Translator.GetString(StringTable.cyb(41678), StringTable.cyb(41725)));
		cms.Items.Add(date);
		cms.Items.Add(new ToolStripSeparator());

		// finding
		Dictionary<string, string> groups = new Dictionary<string, string>();
		// The dictionary is used only for its keys, to collect each distinct macro group once.
		foreach (Macro macro in Bytescout.Watermarking.Macros.MacrosCollection)
		{
			groups[macro.Group] = "";
		}

		foreach (KeyValuePair<string, string> group in groups)
		{
			ToolStripMenuItem submenu = new ToolStripMenuItem(group.Key);
			// The full macro collection is scanned again for every group, so each submenu gets
			// exactly the macros of its group.
			foreach (Macro macro in Bytescout.Watermarking.Macros.MacrosCollection)
			{
				if (macro.Group == group.Key)
				{
					ToolStripMenuItem item = new ToolStripMenuItem(macro.Name, null, Callback);
					item.Tag = macro;
					submenu.DropDownItems.Add(item);
				}
			}
			date.DropDownItems.Add(submenu);
		}

		ToolStripMenuItem extra = new ToolStripMenuItem(Translator.GetString(StringTable.cyb(41696), StringTable.cyb(41627)));
		cms.Items.Add(extra);
		string[] strings =
		{
			StringTable.cyb(41610), StringTable.cyb(41655), StringTable.cyb(41651), StringTable.cyb(41648),
			StringTable.cyb(41660), StringTable.cyb(41656), StringTable.cyb(41637), StringTable.cyb(41634),
			StringTable.cyb(41647), StringTable.cyb(41643), StringTable.cyb(41815), StringTable.cyb(41811),
			StringTable.cyb(41808), StringTable.cyb(41820), StringTable.cyb(41816), StringTable.cyb(41796),
			StringTable.cyb(41792), StringTable.cyb(41804), StringTable.cyb(41800), StringTable.cyb(41844),
			StringTable.cyb(41840), StringTable.cyb(41852), StringTable.cyb(41848), StringTable.cyb(41828),
			StringTable.cyb(41824), StringTable.cyb(41836)
		};
		// One 12-point Font instance is shared by all 26 character items.
		Font font = new Font(StringTable.cyb(41832), 12f);
		foreach (string s in strings)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(s, null, Callback);
			item.Font = font;
			extra.DropDownItems.Add(item);
		}

		// show it
		cms.Show(container, loc);
		return "";
	}
}
