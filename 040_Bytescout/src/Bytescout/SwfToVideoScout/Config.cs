using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;
using BytescoutSWFToVideoLib;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Application settings, kept under HKEY_CURRENT_USER\Software\SWF To Video Scout. Values are
	/// cached in Options by property name; nothing reaches the registry until Save is called.
	/// </summary>
	public class Config
	{
		private const string RegistryPath = "Software\\SWF To Video Scout";

		public Hashtable Options = new Hashtable();

		/// <summary>
		/// The cached value if there is one, else the registry text converted with the invariant
		/// culture; a missing or unreadable value gives defaultValue.
		/// </summary>
		public T Get<T>(string optionName, T defaultValue)
		{
			if (Options.Contains(optionName))
				return (T) Options[optionName];

			string s = Registry.GetValue("HKEY_CURRENT_USER\\" + RegistryPath, optionName, null) as string;
			if (s == null)
				return defaultValue;
			try
			{
				T v = (T) TypeDescriptor.GetConverter(typeof (T)).ConvertFromString(null, CultureInfo.InvariantCulture, s);
				Options[optionName] = v;
				return v;
			}
			catch
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Writes every cached option as text.
		/// </summary>
		public void Save()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
			{
				foreach (DictionaryEntry option in Options)
				{
					string s = option.Value == null
						? ""
						: TypeDescriptor.GetConverter(option.Value).ConvertToString(null, CultureInfo.InvariantCulture, option.Value);
					key.SetValue((string) option.Key, s);
				}
				key.Flush();
			}
		}

		public Rectangle WindowPlacement
		{
			get { return Get<Rectangle>("WindowPlacement", Rectangle.Empty); }
			set { Options["WindowPlacement"] = value; }
		}

		public bool IsMaximized
		{
			get { return Get<bool>("IsMaximized", false); }
			set { Options["IsMaximized"] = value; }
		}

		public string OutputDirectory
		{
			get { return Get<string>("OutputDirectory", ""); }
			set { Options["OutputDirectory"] = value; }
		}

		public bool ExploreOutputFolder
		{
			get { return Get<bool>("ExploreOutputFolder", true); }
			set { Options["ExploreOutputFolder"] = value; }
		}

		public FinalActions FinalAction
		{
			get { return Get<FinalActions>("FinalAction", FinalActions.Close); }
			set { Options["FinalAction"] = value; }
		}

		/// <summary>Folder last picked for "Add folder".</summary>
		public string LastUsedFolder1
		{
			get { return Get<string>("LastUsedFolder1", ""); }
			set { Options["LastUsedFolder1"] = value; }
		}

		/// <summary>Folder of the files last added with "Add files".</summary>
		public string LastUsedFolder2
		{
			get { return Get<string>("LastUsedFolder2", ""); }
			set { Options["LastUsedFolder2"] = value; }
		}

		/// <summary>Folder of the audio track last browsed for.</summary>
		public string LastUsedFolder3
		{
			get { return Get<string>("LastUsedFolder3", ""); }
			set { Options["LastUsedFolder3"] = value; }
		}

		/// <summary>Folder of the last loaded or saved profile.</summary>
		public string LastUsedFolder4
		{
			get { return Get<string>("LastUsedFolder4", ""); }
			set { Options["LastUsedFolder4"] = value; }
		}

		public int Column1Width
		{
			get { return Get<int>("Column1Width", 360); }
			set { Options["Column1Width"] = value; }
		}

		public int Column2Width
		{
			get { return Get<int>("Column2Width", 80); }
			set { Options["Column2Width"] = value; }
		}

		public bool DoNotAskRemove
		{
			get { return Get<bool>("DoNotAskRemove", false); }
			set { Options["DoNotAskRemove"] = value; }
		}

		public bool DoNotAskClear
		{
			get { return Get<bool>("DoNotAskClear", false); }
			set { Options["DoNotAskClear"] = value; }
		}

		public OutputFormat OutputFormat
		{
			get { return Get<OutputFormat>("OutputFormat", OutputFormat.WMV); }
			set { Options["OutputFormat"] = value; }
		}

		public SWFConversionModeType SWFConversionModeType
		{
			get { return Get<SWFConversionModeType>("SWFConversionModeType", SWFConversionModeType.RealTime); }
			set { Options["SWFConversionModeType"] = value; }
		}

		public int VideoWidth
		{
			get { return Get<int>("VideoWidth", 640); }
			set { Options["VideoWidth"] = value; }
		}

		public int VideoHeight
		{
			get { return Get<int>("VideoHeight", 480); }
			set { Options["VideoHeight"] = value; }
		}

		public float VideoFPS
		{
			get { return Get<float>("VideoFPS", 25F); }
			set { Options["VideoFPS"] = value; }
		}

		/// <summary>An empty or unknown codec name makes the options dialog take the converter's current one.</summary>
		public string WmvVideoCodec
		{
			get { return Get<string>("WmvVideoCodec", ""); }
			set { Options["WmvVideoCodec"] = value; }
		}

		public string WmvAudioCodec
		{
			get { return Get<string>("WmvAudioCodec", ""); }
			set { Options["WmvAudioCodec"] = value; }
		}

		/// <summary>Index in the audio format list of the WMV audio codec.</summary>
		public int WmvAudioFormat
		{
			get { return Get<int>("WmvAudioFormat", 0); }
			set { Options["WmvAudioFormat"] = value; }
		}

		public string AviVideoCodec
		{
			get { return Get<string>("AviVideoCodec", ""); }
			set { Options["AviVideoCodec"] = value; }
		}

		public string AviAudioCodec
		{
			get { return Get<string>("AviAudioCodec", ""); }
			set { Options["AviAudioCodec"] = value; }
		}

		public bool EnableAudio
		{
			get { return Get<bool>("EnableAudio", false); }
			set { Options["EnableAudio"] = value; }
		}

		public bool UseAudioFromFile
		{
			get { return Get<bool>("UseAudioFromFile", false); }
			set { Options["UseAudioFromFile"] = value; }
		}

		public string AudioDevice
		{
			get { return Get<string>("AudioDevice", ""); }
			set { Options["AudioDevice"] = value; }
		}

		public string AudioLine
		{
			get { return Get<string>("AudioLine", ""); }
			set { Options["AudioLine"] = value; }
		}

		public string AudioTrack
		{
			get { return Get<string>("AudioTrack", ""); }
			set { Options["AudioTrack"] = value; }
		}

		/// <summary>One of LTRB, LT, RB or None.</summary>
		public string MovieAlign
		{
			get { return Get<string>("MovieAlign", "LTRB"); }
			set { Options["MovieAlign"] = value; }
		}

		public bool ChangeBackColor
		{
			get { return Get<bool>("ChangeBackColor", false); }
			set { Options["ChangeBackColor"] = value; }
		}

		public Color BackColor
		{
			get { return Get<Color>("BackColor", Color.White); }
			set { Options["BackColor"] = value; }
		}
	}
}
