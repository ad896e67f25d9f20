/*
 * Keeps GUI settings in a Hashtable cache and persists them as string values under one
 * HKEY_CURRENT_USER key, built from the app version and optionally a section name. Get returns a
 * cached value if there is one. Otherwise it parses the registry text with a TypeConverter chosen
 * by the requested type and caches the result; a missing or unparseable value yields the caller's
 * default, uncached. Set and every property setter touch only the cache, so nothing reaches the
 * registry until Save writes each cached entry back as text. Both directions use the invariant
 * culture and the same custom converters, so saved values parse back to their type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Stores / Gets application settings in the registry.
	/// All the settings are stored under HKEY_CURRENT_USER\Software\Bytescout Watermarking\version.x.x
	/// </summary>
	public class Config
	{
		/// <summary>
		/// Maps option name to typed value. It holds only values that were set or successfully
		/// read, and Save writes exactly these entries, so options never touched keep using their
		/// code defaults.
		/// </summary>
		public Hashtable options = new Hashtable();

		/// <summary>
		/// Path relative to HKEY_CURRENT_USER. Get prefixes the root name for Registry.GetValue,
		/// while Save opens it through Registry.CurrentUser, so both reach the same key.
		/// </summary>
		private string _registryPath;

		/// <summary>
		/// True only when built through the section constructor, whose settings sit in a child key
		/// of the version key.
		/// </summary>
		public bool Subsection = false;

		/// <summary>
		/// Uses the version key itself, with no section child.
		/// </summary>
		public Config()
		{
			_registryPath = "Software\\Bytescout Watermarking\\" + AppVersion.ShortVersion;
		}

		/// <summary>
		/// With section "Presets" the path becomes the version key plus "\Presets", so each section
		/// keeps its own values under the same option names.
		/// </summary>
		public Config(string section)
		{
			this.Subsection = true;
			this._registryPath = "Software\\Bytescout Watermarking\\" + AppVersion.ShortVersion + "\\" + section;
		}


		/// <summary>
		/// Returns the option as T, looking first in the cache, then at the registry string, then
		/// falling back to defaultValue. defaultValue is cast straight to T, so its boxed type has
		/// to match T.
		/// </summary>
		public T Get<T>(string optionName, object defaultValue)
		{
			// An entry already in the cache wins, including one placed by Set but not yet saved,
			// so a property reads back what it was last given.
			if (options.Contains(optionName))
				return (T) options[optionName];

			// Registry.GetValue yields null when the key or the value name is absent. The cast
			// expects string data, which is how Save writes every value.
			string s = (string) Registry.GetValue("HKEY_CURRENT_USER\\" + this._registryPath, optionName, null);
			// A missing value returns the default without caching it, so Save will not write this
			// option unless something sets it.
			if (s == null)
				return (T)defaultValue;

			TypeConverter converter;

			// This choice must mirror the one in Save. int[] and WatermarkFont use their own
			// converters; every other type uses its default TypeDescriptor converter, for example
			// enums by member name.
			if (typeof (T) == typeof(int[]))
				converter = new IntegerArrayConverter();
			else if (typeof (T) == typeof (WatermarkFont))
				converter = new WatermarkFontConverter();
			else
				converter = TypeDescriptor.GetConverter(typeof (T));

			try
			{
				// Parsing with the invariant culture matches Save, so a float written as "8.5"
				// reads back as 8.5 whatever decimal separator the user's locale uses.
				object v = converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, s);
				// Caching the parsed value means later reads of this option skip the registry, and
				// Save will write it back.
				options[optionName] = v;

				return (T) v;
			}
			catch
			{
				// Any conversion failure, such as an enum member name that no longer exists, falls
				// back to the default and caches nothing. The bad text then stays in the registry
				// until the option is set and saved.
				return (T) defaultValue;
			}
		}

		/// <summary>
		/// Changes only the in-memory cache; call Save to persist. The name must match the string
		/// used by the property getter, since it also becomes the registry value name.
		/// </summary>
		public void Set(string optionName, object value)
		{
			options[optionName] = value;
		}

		/// <summary>
		/// Writes every cached option, whether read or set, into the key, creating the key if it
		/// does not exist yet.
		/// </summary>
		public void Save()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(this._registryPath);
			foreach (DictionaryEntry option in options)
			{
				string s;
				// A null value, such as an unset CustomColors array, is stored as an empty string.
				if (option.Value == null)
					s = "";
				else
				{
					TypeConverter converter;
					// Picked by the runtime type of the value rather than a generic argument. It
					// has to stay in step with the branch in Get, or the text will not parse back
					// to the same type.
					if (option.Value is int[])
						converter = new IntegerArrayConverter();
					else if (option.Value is WatermarkFont)
						converter = new WatermarkFontConverter();
					else
						converter = TypeDescriptor.GetConverter(option.Value);

					// Invariant culture keeps numbers and other culture-sensitive values in one
					// format, matching the parse in Get.
					s = converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, option.Value);
				}
				// Each option name becomes the registry value name, always with string data.
				key.SetValue((string)option.Key, s);
			}
			// Flush commits the written values to the registry store right away rather than
			// leaving that to when the key is released.
			key.Flush();
		}

		#region Property Accessors

		/// <summary>
		/// Each property below is a typed view on one cache entry. The getter calls Get with the
		/// property's registry name and default, and the setter writes the cache directly, so
		/// changes need Save to persist. CustomColors defaults to null and is stored as
		/// semicolon-joined integers by IntegerArrayConverter.
		/// </summary>
		public int[] CustomColors
		{
			get { return Get<int[]>("CustomColors", null); }
			set { options["CustomColors"] = value; }
		}

		public Rectangle WindowPlacement
		{
			// Rectangle.Empty is returned until a placement has been saved or set.
			get { return Get<Rectangle>("WindowPlacement", Rectangle.Empty); }
			set { options["WindowPlacement"] = value; }
		}

		public Rectangle TextEditorPlacement
		{
			get { return Get<Rectangle>("TextEditorPlacement", Rectangle.Empty); }
			set { options["TextEditorPlacement"] = value; }
		}

		public bool IsMaximized
		{
			get { return Get<bool>("IsMaximized", false); }
			set { options["IsMaximized"] = value; }
		}

		public bool IsTextEditorMaximized
		{
			get { return Get<bool>("IsTextEditorMaximized", false); }
			set { options["IsTextEditorMaximized"] = value; }
		}

		public bool ShowWelcomePage
		{
			get { return Get<bool>("ShowWelcomePage", false); }
			set { options["ShowWelcomePage"] = value; }
		}

		public bool ExploreOutputFolder
		{
			get { return Get<bool>("ExploreOutputFolder", true); }
			set { options["ExploreOutputFolder"] = value; }
		}

		public FinalActions FinalAction
		{
			get { return Get<FinalActions>("FinalAction", FinalActions.Explore); }
			set { options["FinalAction"] = value; }
		}

		public int SelectedWatermark
		{
			get { return Get<int>("SelectedWatermark", 0); }
			set { options["SelectedWatermark"] = value; }
		}

		public DateAndTimeFormat DateAndTimeFormat
		{
			// The default is the integer 0, which the cast in Get unboxes as this enum's zero
			// value.
			get { return Get<DateAndTimeFormat>("DateAndTimeFormat", 0); }
			set { options["DateAndTimeFormat"] = value; }
		}

		public WatermarkFont Font
		{
			// Null when no font was saved, or when the saved text fails WatermarkFontConverter.
			get { return Get<WatermarkFont>("Font", null); }
			set { options["Font"] = value; }
		}

		public Color TextColor
		{
			get { return Get<Color>("TextColor", Color.White); }
			set { options["TextColor"] = value; }
		}

		public Color BackgroundColor
		{
			get { return Get<Color>("BackgroundColor", Color.Black); }
			set { options["BackgroundColor"] = value; }
		}

		public int BackgroundTransparency
		{
			get { return Get<int>("BackgroundTransparency", 75); }
			set { options["BackgroundTransparency"] = value; }
		}

		public WatermarkPlacement Placement
		{
			get { return Get<WatermarkPlacement>("Placement", WatermarkPlacement.Bottom); }
			set { options["Placement"] = value; }
		}

		public WatermarkMarginUnits MarginUnits
		{
			get { return Get<WatermarkMarginUnits>("MarginUnits", WatermarkMarginUnits.Millimeters); }
			set { options["MarginUnits"] = value; }
		}

		public int LeftMargin
		{
			get { return Get<int>("LeftMargin", 10); }
			set { options["LeftMargin"] = value; }
		}

		public int TopMargin
		{
			get { return Get<int>("TopMargin", 10); }
			set { options["TopMargin"] = value; }
		}

		public int RightMargin
		{
			get { return Get<int>("RightMargin", 10); }
			set { options["RightMargin"] = value; }
		}

		public int BottomMargin
		{
			get { return Get<int>("BottomMargin", 10); }
			set { options["BottomMargin"] = value; }
		}

		public bool Antialiasing
		{
			get { return Get<bool>("Antialiasing", true); }
			set { options["Antialiasing"] = value; }
		}

		public int Roundness
		{
			get { return Get<int>("Roundness", 10); }
			set { options["Roundness"] = value; }
		}

		public int LeftPadding
		{
			get { return Get<int>("LeftPadding", 10); }
			set { options["LeftPadding"] = value; }
		}

		public int TopPadding
		{
			get { return Get<int>("TopPadding", 10); }
			set { options["TopPadding"] = value; }
		}

		public int RightPadding
		{
			get { return Get<int>("RightPadding", 10); }
			set { options["RightPadding"] = value; }
		}

		public int BottomPadding
		{
			get { return Get<int>("BottomPadding", 10); }
			set { options["BottomPadding"] = value; }
		}

		public string ImageFile
		{
			get { return Get<string>("ImageFile", ""); }
			set { options["ImageFile"] = value; }
		}

		public int Transparency
		{
			get { return Get<int>("Transparency", 25); }
			set { options["Transparency"] = value; }
		}

		public int ImageRotation
		{
			get { return Get<int>("ImageRotation", 0); }
			set { options["ImageRotation"] = value; }
		}

		public float ImageScale
		{
			get { return Get<float>("ImageScale", 1.0f); }
			set { options["ImageScale"] = value; }
		}

		public string LastUsedFolder1
		{
			get { return Get<string>("LastUsedFolder1", ""); }
			set { options["LastUsedFolder1"] = value; }
		}

		public string LastUsedFolder2
		{
			get { return Get<string>("LastUsedFolder2", ""); }
			set { options["LastUsedFolder2"] = value; }
		}

		public string LastUsedFolder3
		{
			get { return Get<string>("LastUsedFolder3", ""); }
			set { options["LastUsedFolder3"] = value; }
		}

		public string LastUsedFolder4
		{
			get { return Get<string>("LastUsedFolder4", ""); }
			set { options["LastUsedFolder4"] = value; }
		}

		public string WatermarkText
		{
			// Defaults to a value from the Properties.Strings resources rather than a literal.
			get { return Get<string>("WatermarkText", Properties.Strings.DefaultWatermark); }
			set { options["WatermarkText"] = value; }
		}

		public TextAlignment TextAlignment
		{
			get { return Get<TextAlignment>("TextAlignment", TextAlignment.Left); }
			set { options["TextAlignment"] = value; }
		}

		public TextLocation TextLocation
		{
			get { return Get<TextLocation>("TextLocation", TextLocation.Right); }
			set { options["TextLocation"] = value; }
		}

		public int PaddingBetweenLogoAndText
		{
			get { return Get<int>("PaddingBetweenLogoAndText", 10); }
			set { options["PaddingBetweenLogoAndText"] = value; }
		}

		public TextRotation VerticalTextRotation
		{
			get { return Get<TextRotation>("VerticalTextRotation", TextRotation.Up); }
			set { options["VerticalTextRotation"] = value; }
		}

		public string StampImage
		{
			get { return Get<string>("StampImage", "stamp.png"); }
			set { options["StampImage"] = value; }
		}

		public int ColorizeRed
		{
			get { return Get<int>("ColorizeRed", 0); }
			set { options["ColorizeRed"] = value; }
		}

		public int ColorizeGreen
		{
			get { return Get<int>("ColorizeGreen", 0); }
			set { options["ColorizeGreen"] = value; }
		}

		public int ColorizeBlue
		{
			get { return Get<int>("ColorizeBlue", 0); }
			set { options["ColorizeBlue"] = value; }
		}

		public DiagonalOrientation StampFitsPageDiagonalOrientation
		{
			get { return Get<DiagonalOrientation>("StampFitsPageDiagonalOrientation", DiagonalOrientation.TopLeftBottomRight); }
			set { options["StampFitsPageDiagonalOrientation"] = value; }
		}

		public WatermarkRotation VerticalRotationDirection
		{
			get { return Get<WatermarkRotation>("VerticalRotationDirection", WatermarkRotation.Up); }
			set { options["VerticalRotationDirection"] = value; }
		}

		public DiagonalOrientation TextFitsPageDiagonalOrientation
		{
			get { return Get<DiagonalOrientation>("TextFitsPageDiagonalOrientation", DiagonalOrientation.TopLeftBottomRight); }
			set { options["TextFitsPageDiagonalOrientation"] = value; }
		}

		public int TextFitsPageTransparency
		{
			get { return Get<int>("TextFitsPageTransparency", 75); }
			set { options["TextFitsPageTransparency"] = value; }
		}

		public int FillRate
		{
			get { return Get<int>("FillRate", 75); }
			set { options["FillRate"] = value; }
		}

		public bool UseResize
		{
			get { return Get<bool>("UseResize", false); }
			set { options["UseResize"] = value; }
		}

		public ResizeType ResizeType
		{
			get { return Get<ResizeType>("ResizeType", ResizeType.FitWithin); }
			set { options["ResizeType"] = value; }
		}

		public int ResizeWidthInPixels
		{
			get { return Get<int>("ResizeWidthInPixels", 800); }
			set { options["ResizeWidthInPixels"] = value; }
		}

		public int ResizeHeightInPixels
		{
			get { return Get<int>("ResizeHeightInPixels", 600); }
			set { options["ResizeHeightInPixels"] = value; }
		}

		public int ResizePercent
		{
			get { return Get<int>("ResizePercent", 100); }
			set { options["ResizePercent"] = value; }
		}

		public FitWithin ResizeFitWithin
		{
			get { return Get<FitWithin>("ResizeFitWithin", FitWithin.MaximalDimensionInPixels); }
			set { options["ResizeFitWithin"] = value; }
		}

		public bool DontEnlargeSmallImages
		{
			get { return Get<bool>("DontEnlargeSmallImages", true); }
			set { options["DontEnlargeSmallImages"] = value; }
		}

		public ActualSizeUnits ResizeActualUnits
		{
			get { return Get<ActualSizeUnits>("ResizeActualUnits", ActualSizeUnits.Inches); }
			set { options["ResizeActualUnits"] = value; }
		}

		public float ResizeWidthInUnits
		{
			get { return Get<float>("ResizeWidthInUnits", 8.5f); }
			set { options["ResizeWidthInUnits"] = value; }
		}

		public float ResizeHeightInUnits
		{
			get { return Get<float>("ResizeHeightInUnits", 11f); }
			set { options["ResizeHeightInUnits"] = value; }
		}

		public bool OverrideResolution
		{
			get { return Get<bool>("OverrideResolution", false); }
			set { options["OverrideResolution"] = value; }
		}

		public int HorizontalResolution
		{
			get { return Get<int>("HorizontalResolution", 300); }
			set { options["HorizontalResolution"] = value; }
		}

		public int VerticalResolution
		{
			get { return Get<int>("VerticalResolution", 300); }
			set { options["VerticalResolution"] = value; }
		}

		public bool UseEffects
		{
			get { return Get<bool>("UseEffects", false); }
			set { options["UseEffects"] = value; }
		}

		public Effects Effects
		{
			get { return Get<Effects>("Effects", Effects.None); }
			set { options["Effects"] = value; }
		}

		public bool RemoveExif
		{
			get { return Get<bool>("RemoveExif", false); }
			set { options["RemoveExif"] = value; }
		}

		public bool DoNotShowWarning1
		{
			get { return Get<bool>("DoNotShowWarning1", false); }
			set { options["DoNotShowWarning1"] = value; }
		}

		public bool DoNotAskRemove
		{
			get { return Get<bool>("DoNotAskRemove", false); }
			set { options["DoNotAskRemove"] = value; }
		}

		public bool DoNotAskClear
		{
			get { return Get<bool>("DoNotAskClear", false); }
			set { options["DoNotAskClear"] = value; }
		}

		public string OutputDirectory
		{
			get { return Get<string>("OutputDirectory", ""); }
			set { options["OutputDirectory"] = value; }
		}

		public OutputFormats OutputFormat
		{
			get { return Get<OutputFormats>("OutputFormat", OutputFormats.JPEG); }
			set { options["OutputFormat"] = value; }
		}

		public int JpegQuality
		{
			get { return Get<int>("JpegQuality", 95); }
			set { options["JpegQuality"] = value; }
		}

		public Destinations Destination
		{
			get { return Get<Destinations>("Destination", Destinations.FixDetailedImage); }
			set { options["Destination"] = value; }
		}

		public WatermarkingMode WatermarkingMode
		{
			get { return Get<WatermarkingMode>("WatermarkingMode", WatermarkingMode.Single); }
			set { options["WatermarkingMode"] = value; }
		}

		public int[] CheckedWatermarks
		{
			// Like CustomColors, this is null by default and stored via IntegerArrayConverter.
			// Because Save writes null as "", a saved null reads back as an empty array, not null.
			get { return Get<int[]>("CheckedWatermarks", null); }
			set { options["CheckedWatermarks"] = value; }
		}

		public FileNameFormat FileNameFormat
		{
			get { return Get<FileNameFormat>("FileNameFormat", FileNameFormat.TitleOnly); }
			set { options["FileNameFormat"] = value; }
		}



		public string DemotivatorText1
		{
			get { return Get<string>("DemotivatorText1", ""); }
			set { options["DemotivatorText1"] = value; }
		}

		public string DemotivatorText2
		{
			get { return Get<string>("DemotivatorText2", ""); }
			set { options["DemotivatorText2"] = value; }
		}

		public WatermarkFont DemotivatorFont1
		{
			get { return Get<WatermarkFont>("DemotivatorFont1", null); }
			set { options["DemotivatorFont1"] = value; }
		}

		public WatermarkFont DemotivatorFont2
		{
			get { return Get<WatermarkFont>("DemotivatorFont2", null); }
			set { options["DemotivatorFont2"] = value; }
		}

		public Color DemotivatorTextColor1
		{
			get { return Get<Color>("DemotivatorTextColor1", Color.White); }
			set { options["DemotivatorTextColor1"] = value; }
		}

		public Color DemotivatorTextColor2
		{
			get { return Get<Color>("DemotivatorTextColor2", Color.White); }
			set { options["DemotivatorTextColor2"] = value; }
		}

		public int DemotivatorMaxWidth
		{
			get { return Get<int>("DemotivatorMaxWidth", 500); }
			set { options["DemotivatorMaxWidth"] = value; }
		}



		public string LOLCatText1
		{
			get { return Get<string>("LOLCatText1", ""); }
			set { options["LOLCatText1"] = value; }
		}

		public string LOLCatText2
		{
			get { return Get<string>("LOLCatText2", ""); }
			set { options["LOLCatText2"] = value; }
		}

		public WatermarkFont LOLCatFont1
		{
			get { return Get<WatermarkFont>("LOLCatFont1", null); }
			set { options["LOLCatFont1"] = value; }
		}

		public WatermarkFont LOLCatFont2
		{
			get { return Get<WatermarkFont>("LOLCatFont2", null); }
			set { options["LOLCatFont2"] = value; }
		}

		public Color LOLCatTextColor1
		{
			get { return Get<Color>("LOLCatTextColor1", Color.White); }
			set { options["LOLCatTextColor1"] = value; }
		}

		public Color LOLCatTextColor2
		{
			get { return Get<Color>("LOLCatTextColor2", Color.White); }
			set { options["LOLCatTextColor2"] = value; }
		}

		public WatermarkPlacement LOLCatPlacement1
		{
			// The two LOLCat lines default to opposite placements: Top for the first and Bottom
			// for the second.
			get { return Get<WatermarkPlacement>("LOLCatPlacement1", WatermarkPlacement.Top); }
			set { options["LOLCatPlacement1"] = value; }
		}

		public WatermarkPlacement LOLCatPlacement2
		{
			get { return Get<WatermarkPlacement>("LOLCatPlacement2", WatermarkPlacement.Bottom); }
			set { options["LOLCatPlacement2"] = value; }
		}

		public int LOLCatMaxWidth
		{
			get { return Get<int>("LOLCatMaxWidth", 500); }
			set { options["LOLCatMaxWidth"] = value; }
		}

		public bool UseAbsolutePositioning
		{
			get { return Get<bool>("UseAbsolutePositioning", false); }
			set { options["UseAbsolutePositioning"] = value; }
		}

		public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
		{
			get { return Get<AbsoluteCoordinateUnits>("AbsoluteCoordinateUnits", AbsoluteCoordinateUnits.Centimeters); }
			set { options["AbsoluteCoordinateUnits"] = value; }
		}

		public float AbsoluteX
		{
			get { return Get<float>("AbsoluteX", 0.0f); }
			set { options["AbsoluteX"] = value; }
		}

		public float AbsoluteY
		{
			get { return Get<float>("AbsoluteY", 0.0f); }
			set { options["AbsoluteY"] = value; }
		}

		public Color TransparentColor
		{
			get { return Get<Color>("TransparentColor", Color.Transparent); }
			set { options["TransparentColor"] = value; }
		}

		public Color DemotivatorBackColor
		{
			get { return Get<Color>("DemotivatorBackColor", Color.Black); }
			set { options["DemotivatorBackColor"] = value; }
		}

		public Color DemotivatorFrameColor
		{
			get { return Get<Color>("DemotivatorFrameColor", Color.White); }
			set { options["DemotivatorFrameColor"] = value; }
		}

		public bool OverrideExifTitle
		{
			get { return Get<bool>("OverrideExifTitle", false); }
			set { options["OverrideExifTitle"] = value; }
		}

		public string ExifTitle
		{
			get { return Get<string>("ExifTitle", ""); }
			set { options["ExifTitle"] = value; }
		}

		public bool OverrideExifDescription
		{
			get { return Get<bool>("OverrideExifDescription", false); }
			set { options["OverrideExifDescription"] = value; }
		}

		public string ExifDescription
		{
			get { return Get<string>("ExifDescription", ""); }
			set { options["ExifDescription"] = value; }
		}

		public bool OverrideExifAuthor
		{
			get { return Get<bool>("OverrideExifAuthor", false); }
			set { options["OverrideExifAuthor"] = value; }
		}

		public string ExifAuthor
		{
			get { return Get<string>("ExifAuthor", ""); }
			set { options["ExifAuthor"] = value; }
		}

		public bool OverrideExifCopyright
		{
			get { return Get<bool>("OverrideExifCopyright", false); }
			set { options["OverrideExifCopyright"] = value; }
		}

		public string ExifCopyright
		{
			get { return Get<string>("ExifCopyright", ""); }
			set { options["ExifCopyright"] = value; }
		}

		public bool OverrideExifComments
		{
			get { return Get<bool>("OverrideExifComments", false); }
			set { options["OverrideExifComments"] = value; }
		}

		public string ExifComments
		{
			get { return Get<string>("ExifComments", ""); }
			set { options["ExifComments"] = value; }
		}

		public string Language
		{
			// Defaults to "en" when nothing was saved. The stored string is returned as is, with
			// no check against known languages here.
			get { return Get<string>("Language", "en"); }
			set { options["Language"] = value; }
		}
		#endregion
	}	// class Config
}	// namespace Bytescout.Watermarking.GUI
