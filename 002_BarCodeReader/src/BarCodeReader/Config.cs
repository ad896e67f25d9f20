/*
 * Keeps the barcode reader's window layout and decoding options in an in-memory dictionary that is
 * backed by values under HKEY_CURRENT_USER in the registry. Each typed property reads through Get.
 * On first access Get loads the stored string, converts it to the requested type and caches the
 * result. Setters only change the dictionary. Nothing reaches the registry until Save runs, and
 * Save writes every cached entry back as a string, so options that were never read or set are left
 * as they are.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.BarCodeReader;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;

namespace BarCodeReader
{
	public class Config
	{
		/// <summary>
		/// Registry path relative to HKEY_CURRENT_USER. It is fixed by the constructor and shared
		/// by Get and Save.
		/// </summary>
		private readonly string _subKeyPath;
		private const string _baseSubKeyPath = @"Software\Bytescout\BarCode Reader";
		/// <summary>
		/// Set to true only by the section constructor; nothing in this class reads it.
		/// </summary>
		public bool Subsection;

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
		public string LastFile
		{
			get { return Get<string>("LastFile", ""); }
			set { Options["LastFile"] = value; }
		}
		public int TreeWidth
		{
			get { return Get<int>("TreeWidth", -1); }
			set { Options["TreeWidth"] = value; }
		}
		public int BottomPaneHeight
		{
			get { return Get<int>("BottomPaneHeight", -1); }
			set { Options["BottomPaneHeight"] = value; }
		}

		public OrientationType OrientationType
		{
			get { return Get<OrientationType>("OrientationType", OrientationType.AllOrientations); }
			set { Options["OrientationType"] = value; }
		}

		public ScanAreaType ScanArea
		{
			get { return Get<ScanAreaType>("ScanArea", ScanAreaType.BorderToBorder); }
			set { Options["ScanArea"] = value; }
		}

		public bool SearchNegative
		{
			get { return Get<bool>("SearchNegative", false); }
			set { Options["SearchNegative"] = value; }
		}

		public bool RequireQuietZones
		{
			get { return Get<bool>("RequireQuietZones", true); }
			set { Options["RequireQuietZones"] = value; }
		}

		public bool AllowOrphanedSupplementals
		{
			get { return Get<bool>("AllowOrphanedSupplementals", false); }
			set { Options["AllowOrphanedSupplementals"] = value; }
		}

		public int MinimalDataLength
		{
			get { return Get<int>("MinimalDataLength", 0); }
			set { Options["MinimalDataLength"] = value; }
		}

		public int MaxNumberOfBarcodesPerPage
		{
			get { return Get<int>("MaxNumberOfBarcodesPerPage", 0); }
			set { Options["MaxNumberOfBarcodesPerPage"] = value; }
		}

		public bool OptimizedProcessingOfLargeImages
		{
			get { return Get<bool>("OptimizedProcessingOfLargeImages", false); }
			set { Options["OptimizedProcessingOfLargeImages"] = value; }
		}

		public int OptimizedProcessingOfLargeImagesSizeLimit
		{
			get { return Get<int>("OptimizedProcessingOfLargeImagesSizeLimit", 1600); }
			set { Options["OptimizedProcessingOfLargeImagesSizeLimit"] = value; }
		}

		public PDFReadingMode PDFReadingMode
		{
			get { return Get<PDFReadingMode>("PDFReadingMode", PDFReadingMode.EmbeddedImagesOnly); }
			set { Options["PDFReadingMode"] = value; }
		}

		public bool PDFRenderText
		{
			get { return Get<bool>("PDFRenderText", true); }
			set { Options["PDFRenderText"] = value; }
		}

		public int PDFRenderingResolution
		{
			get { return Get<int>("PDFRenderingResolution", 300); }
			set { Options["PDFRenderingResolution"] = value; }
		}


		public bool RemoveNoize
		{
			get { return Get<bool>("RemoveNoize", false); }
			set { Options["RemoveNoize"] = value; }
		}


		public NoiseRemovalFilterType NoiseRemovalFilterType
		{
			get { return Get<NoiseRemovalFilterType>("NoiseRemovalFilterType", NoiseRemovalFilterType.Disperse); }
			set { Options["NoiseRemovalFilterType"] = value; }
		}


		public int NoiseRemovalFilterSize
		{
			get { return Get<int>("NoiseRemovalFilterSize", 2); }
			set { Options["NoiseRemovalFilterSize"] = value; }
		}


		public int Contrast
		{
			get { return Get<int>("Contrast", 0); }
			set { Options["Contrast"] = value; }
		}


		public string TextEncoding
		{
			get { return Get<string>("TextEncoding", Encoding.Default.WebName); }
			set { Options["TextEncoding"] = value; }
		}

		/// <summary>
		/// Cache of every option read or set so far. Because it is public, callers can add entries
		/// directly, and Save persists all of them.
		/// </summary>
		public Dictionary<string, object> Options = new Dictionary<string, object>();

		public Config()
		{
			_subKeyPath = _baseSubKeyPath;
		}

		public Config(string section)
		{
			Subsection = true;
			// The section name is appended unchanged, so section "Page" gives
			// Software\Bytescout\BarCode Reader\Print\Properties\Page.
			_subKeyPath = (@"Software\Bytescout\BarCode Reader\Print\Properties\") + section;
		}

		/// <summary>
		/// defaultValue is cast straight to T, so its runtime type must be exactly T; for example,
		/// a boxed int passed to Get&lt;long&gt; throws InvalidCastException. A missing registry
		/// value returns the default without caching it, so Save will not write that default.
		/// </summary>
		public T Get<T>(string optionName, object defaultValue)
		{
			object option;
			bool loaded = Options.TryGetValue(optionName, out option);

			if (!loaded)
			{
				// GetValue returns null when the key or value does not exist. The cast to string
				// throws if the stored value is not a string type, such as a DWORD.
				string val = (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + _subKeyPath, optionName, null);
				if (val == null)
					return (T)defaultValue;

				TypeConverter conv;
				// int[] needs its own converter because TypeDescriptor gives none for it; Save
				// makes the same choice.
				if (typeof(T) == typeof(int[]))
					conv = new IntegerArrayConverter();
				else
					conv = TypeDescriptor.GetConverter(typeof(T));

				try
				{
					option = conv.ConvertFromString(val);
				}
				catch (Exception)
				{
					// An unparsable stored string falls back to the default. That default is
					// cached, so the next Save overwrites the bad value.
					option = defaultValue;
				}
				// Add cannot hit a duplicate key here, because TryGetValue just missed.
				Options.Add(optionName, option);
			}
			// If an entry was put in Options under a different type, this cast throws.
			return (T)option;
		}

		public void Set(string optionName, object value)
		{
			Options[optionName] = value;
		}

		public void Save()
		{
			RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_subKeyPath);
			if (regKey != null)
			{
				foreach (KeyValuePair<string, object> option in Options)
				{
					// A null value is saved as an empty string.
					string strValue = "";
					if (option.Value != null)
					{
						TypeConverter conv;

						if (option.Value is int[])
						{
							conv = new IntegerArrayConverter();
						}
						else
						{
							// The converter is chosen from the value's runtime type, whereas Get
							// chooses it from T, so both directions agree only when the stored
							// object's type matches T.
							conv = TypeDescriptor.GetConverter(option.Value);
						}

						strValue = conv.ConvertToString(option.Value);
					}
					regKey.SetValue(option.Key, strValue);
				}
                regKey.Flush();
			}
		}
	}
}
