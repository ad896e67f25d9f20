/*
 * Expands placeholders written between {{ and }} in watermark text into values taken from one
 * input image: file path and size, pixel and physical dimensions, the current local time, the
 * file's stored or last-write date, EXIF properties and XMP/IPTC fields. A static constructor
 * registers each placeholder with the parameterless getter that produces its text. PreprocessText
 * walks that registry, then handles the parameterised AUTOCOUNTER(nnn) and EXIF_TAG_hex forms. All
 * state is static: PreprocessText stores the current file and resets the counter and XMP cache at
 * the start of each call, and the getters read those fields. Most getters turn failures into text,
 * giving an empty string or the exception message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Text;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// Has only static members. The registry built by the static constructor stays the same for the
	/// life of the process, while the per-file fields below are overwritten by every PreprocessText
	/// call.
	/// </summary>
	public class Macros
	{
		/// <summary>
		/// Opening delimiter, exposed through Prefix. PreprocessText joins it to AUTOCOUNTER and
		/// EXIF_TAG_ to find the parameterised forms in the text.
		/// </summary>
		private const string _suffix = "{{";
		/// <summary>
		/// Closing delimiter, exposed through Postfix. The parameterised scans search for it to
		/// find where a macro ends, and use its length of 2 to step past it.
		/// </summary>
		private const string _postfix = "}}";

		public static string Prefix
		{
			get
			{
				return Macros._suffix;
			}
		}

		public static string Postfix
		{
			get
			{
				return Macros._postfix;
			}
		}

		/// <summary>
		/// File whose values the getters report. Every PreprocessText call sets it before any
		/// getter runs, and nothing clears it afterwards. Getters that catch all exceptions turn a
		/// failure to reach it into message text.
		/// </summary>
		private static InputImageFile _inputFile;

		// the file metadata as XMP (IPTC)
		private static XmlDocument iptcData;

		/// <summary>
		/// Prefix table for the XPath queries run against iptcData. GetIptcTag builds it together
		/// with the document, and both it and PreprocessText clear the two together, so they are
		/// either both set or both null.
		/// </summary>
		private static XmlNamespaceManager iptcNamespaceManager;

		/// <summary>
		/// Prefix that GetIptcTag binds to adobe:ns:meta/ and puts before xmpmeta in every query
		/// path. It is x or xmp, depending on which complete wrapper element was found.
		/// PreprocessText does not reset it, but GetIptcTag sets it again each time it finds a
		/// complete wrapper.
		/// </summary>
		static string iptcNamespace = "x";

		// if this flag is set and iptcData is empty - then no iptc data available
		static bool hasNoIptcData = false;

		// auto counter format
		private static string _autoCounterFormat = "{0:d3}";

		// auto counter initial value
		private static int _autoCounterInitialValue = 0;

		/// <summary>
		/// Dictioanry of all available macros
		/// </summary>
		private static readonly List<KeyValuePair<Macro, MacroProc>> _macros = new List<KeyValuePair<Macro, MacroProc>>();

		/// <summary>
		/// Lists the registered Macro objects only, without their getters. The end of the static
		/// constructor fills it from _macros, so both lists hold the same entries in the same
		/// order. The field is readonly but the list itself is not, and PreprocessText reads
		/// _macros, so entries added here are never expanded.
		/// </summary>
		public static readonly List<Macro> MacrosCollection = new List<Macro>();

		// Initialize dictionary of available macros
		static Macros()
		{
			// Each entry pairs a Macro, built from a name and a group label, with the getter that
			// PreprocessText calls when that name appears. The list is scanned in this order, so
			// it is also the order in which replacements are made.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("FULL_PATH", "File Info"), GetFullPath));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("FILENAME", "File Info"), GetFileName));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("FILENAME_NO_EXT", "File Info"), GetFileNameWithoutExtension));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DIRECTORY", "File Info"), GetDirectory));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DIRECTORY_NAME", "File Info"), GetDirectoryName));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("SIZE", "File Info"), GetSize));
			// Both counter entries share GetAutoCounter. The first scan expands them with the
			// three-digit format and zero start that PreprocessText sets beforehand, so a literal
			// AUTOCOUNTER(000) is already replaced when the parameterised loop reaches it.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("AUTOCOUNTER", "File Info"), GetAutoCounter));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("AUTOCOUNTER(000)", "File Info"), GetAutoCounter));

			// These getters read pixel size and resolution from the loaded image. The _MM, _CM and
			// _INCH variants divide the pixel count by the resolution converted to pixels per
			// unit.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("WIDTH", "Dimensions"), GetWidth));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("HEIGHT", "Dimensions"), GetHeight));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("WIDTH_MM", "Dimensions"), GetWidthMM));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("HEIGHT_MM", "Dimensions"), GetHeightMM));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("WIDTH_CM", "Dimensions"), GetWidthCM));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("HEIGHT_CM", "Dimensions"), GetHeightCM));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("WIDTH_INCH", "Dimensions"), GetWidthInch));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("HEIGHT_INCH", "Dimensions"), GetHeightInch));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("HORZ_RESOLUTION", "Dimensions"), GetHorizontalResultion));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("VERT_RESOLUTION", "Dimensions"), GetVerticalResultion));

			// These report the moment of processing, not anything stored in the file. Each getter
			// reads DateTime.Now on its own.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_TIME", "Local Date and Time"), GetLocalTime));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_SHORT", "Local Date and Time"), GetLocalDateShort));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_LONG", "Local Date and Time"), GetLocalDateLong));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_YEAR", "Local Date and Time"), GetLocalDateYear));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_MONTH", "Local Date and Time"), GetLocalDateMonth));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_MONTH_2DIGIT", "Local Date and Time"), GetLocalDateMonth2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_DAY", "Local Date and Time"), GetLocalDateDay));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_DAY_2DIGIT", "Local Date and Time"), GetLocalDateDay2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_MONTH_NAME_SHORT", "Local Date and Time"), GetLocalDateMonthNameShort));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_MONTH_NAME_LONG", "Local Date and Time"), GetLocalDateMonthNameLong));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_DAYOFWEEK", "Local Date and Time"), GetLocalDateDayOfWeek));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_HOUR_12", "Local Date and Time"), GetLocalDateHour12));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_HOUR_24", "Local Date and Time"), GetLocalDateHour24));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_MINUTE", "Local Date and Time"), GetLocalDateMinute));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_SECOND", "Local Date and Time"), GetLocalDateSecond));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("LOCAL_DATE_AMPM", "Local Date and Time"), GetLocalDateAMPM));

			// These prefer the date stored in property 0x9003. They fall back to the file's
			// last-write time only when that property is absent or cannot be fetched.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("TIME", "File Date and Time"), GetTime));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_SHORT", "File Date and Time"), GetDateShort));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_LONG", "File Date and Time"), GetDateLong));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_YEAR", "File Date and Time"), GetDateYear));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_MONTH", "File Date and Time"), GetDateMonth));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_MONTH_2DIGIT", "File Date and Time"), GetDateMonth2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_DAY", "File Date and Time"), GetDateDay));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_DAY_2DIGIT", "File Date and Time"), GetDateDay2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_MONTH_NAME_SHORT", "File Date and Time"), GetDateMonthNameShort));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_MONTH_NAME_LONG", "File Date and Time"), GetDateMonthNameLong));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_DAYOFWEEK", "File Date and Time"), GetDateDayOfWeek));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_HOUR_12", "File Date and Time"), GetDateHour12));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_HOUR_24", "File Date and Time"), GetDateHour24));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_MINUTE", "File Date and Time"), GetDateMinute));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_SECOND", "File Date and Time"), GetDateSecond));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("DATE_AMPM", "File Date and Time"), GetDateAMPM));

			// These report only what the image's property items hold and have no file-system
			// fallback. A property that is absent gives an empty result.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE", "EXIF"), GetExifOriginalDate));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_YEAR", "EXIF"), GetExifOriginalDateYear));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_MONTH", "EXIF"), GetExifOriginalDateMonth));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_MONTH_2DIGIT", "EXIF"), GetExifOriginalDateMonth2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_DAY", "EXIF"), GetExifOriginalDateDay));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_DAY_2DIGIT", "EXIF"), GetExifOriginalDateDay2Digit));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_MONTH_NAME_SHORT", "EXIF"), GetExifOriginalDateMonthNameShort));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_MONTH_NAME_LONG", "EXIF"), GetExifOriginalDateMonthNameLong));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_DAYOFWEEK", "EXIF"), GetExifOriginalDateDayOfWeek));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_HOUR_12", "EXIF"), GetExifOriginalDateHour12));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_HOUR_24", "EXIF"), GetExifOriginalDateHour24));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_MINUTE", "EXIF"), GetExifOriginalDateMinute));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_SECOND", "EXIF"), GetExifOriginalDateSecond));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ORIGINAL_DATE_AMPM", "EXIF"), GetExifOriginalDateAMPM));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_IMAGE_TITLE", "EXIF"), GetExifImageTitle));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_IMAGE_DESCRIPTION", "EXIF"), GetExifImageDescription));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_IMAGE_AUTHOR", "EXIF"), GetExifImageAuthor));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_IMAGE_COPYRIGHT", "EXIF"), GetExifImageCopyright));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_EQUIPMENT_MANUFACTURER", "EXIF"), GetExifEquipmentManufacturer));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_EQUIPMENT_MODEL", "EXIF"), GetExifEquipmentModel));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_EXPOSURE_TIME", "EXIF"), GetExifExposureTime));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_EXPOSURE_PROGRAM", "EXIF"), GetExifExposureProgram));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_EXPOSURE_BIAS", "EXIF"), GetExifExposureBias));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_COMPRESSION", "EXIF"), GetExifCompression));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_SOFTWARE_USED", "EXIF"), GetExifSoftwareUsed));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_ISO_SPEED", "EXIF"), GetExifISOSpeed));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_METERING_MODE", "EXIF"), GetExifMeteringMode));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_FLASH", "EXIF"), GetExifFlash));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_FOCAL_LENGTH", "EXIF"), GetExifFocalLength));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_F_NUMBER", "EXIF"), GetExifFNumber));

			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_USER_COMMENT", "EXIF"), GetExifUserComment));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("EXIF_GEOTAG", "EXIF"), GetExifGeotag));

			// These are read from XMP text found inside the file, not from image property items.
			// They share one parsed document per PreprocessText call.
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("IPTC_TITLE", "IPTC"), GetIptcTitle));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("IPTC_CREATOR", "IPTC"), GetIptcCreator));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("IPTC_DESCRIPTION", "IPTC"), GetIptcDescription));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("IPTC_SUBJECT", "IPTC"), GetIptcSubject));
			_macros.Add(new KeyValuePair<Macro, MacroProc>(new Macro("IPTC_RIGHTS", "IPTC"), GetIptcRights));

			// Initialize macros collection
			foreach (KeyValuePair<Macro, MacroProc> pr in _macros)
				MacrosCollection.Add(pr.Key);

		}

		/// <summary>
		/// Replaces macro inside the text with actual metadata values
		/// </summary>
		/// <param name="text">input text</param>
		/// <param name="inputFile">Input image file</param>
		/// <returns>Text with repalced macro values</returns>
		public static string PreprocessText(string text, InputImageFile inputFile)
		{
			// Store the file first. Every getter the scans below invoke reads it from this static
			// field instead of taking a parameter.
			_inputFile = inputFile;

			// Drop the XMP document parsed for the previous file. GetIptcTag then parses this
			// file's data on first use and reuses it for the remaining IPTC macros in this call.
			iptcData = null;
			iptcNamespaceManager = null;
			hasNoIptcData = false; // this seems to be a first access attempt for this file - have to get data

			// Load the image before any getter runs, because the dimension and property getters go
			// through inputFile. A file that is already loaded is not loaded again.
			if (!inputFile.IsLoaded)
				inputFile.Load();

			// Restore the counter defaults before the first scan. The parameterised loop below
			// overwrites these fields, and without this reset a plain AUTOCOUNTER would take the
			// width and start value left by the previous call.
			_autoCounterFormat = "{0:d3}";
			_autoCounterInitialValue = 0;

			// some macros are case sensetif
			StringBuilder sb = new StringBuilder(text);

			// First replace simple macros
			foreach (KeyValuePair<Macro, MacroProc> pr in _macros)
			{
				// get macro name 
				int index = text.IndexOf(pr.Key.QuotedName);
				// The search runs on the unchanged input while replacements go to sb. A getter is
				// called only for a name that occurs in the input, so absent macros cost no file
				// or metadata access. Every occurrence receives the one value that the getter
				// returns. A null return, as GetIptcTag can give, makes StringBuilder.Replace
				// remove the macro.
				if (index != -1)
				{
					// get property value
					sb.Replace(pr.Key.QuotedName, pr.Value());
				}
			}

			// Now for AUTOCOUNTER(nnn): the digits give the width and the initial value
			for (int counterPos = text.IndexOf(_suffix + "AUTOCOUNTER"); counterPos != -1; counterPos = text.IndexOf(_suffix + "AUTOCOUNTER", counterPos + 1))
			{
				// An occurrence whose remaining text is exactly the bare macro is skipped. Any
				// other occurrence is parsed only when an opening parenthesis follows the name.
				if (text.Substring(counterPos) != _suffix + "AUTOCOUNTER" + _postfix)
				{
					// counterArgs first takes everything after the name up to the end of the text.
					// The next step cuts it down to the characters between that parenthesis and
					// the first closing parenthesis after it.
					string counterArgs = text.Substring(counterPos + (_suffix + "AUTOCOUNTER").Length);
					if (counterArgs.StartsWith("("))
					{
						counterArgs = counterArgs.Substring(1, counterArgs.IndexOf(")") - 1);
						int digits = counterArgs.Length;
						// The number of characters sets the zero-padded width, and their value
						// sets the start. For AUTOCOUNTER(005), digits is 3, the format becomes
						// {0:d3} and the start is 5, so a file whose GetIndex is 2 gets 007. Empty
						// brackets give {0:d}, which adds no padding.
						_autoCounterFormat = "{0" + (digits > 0 ? ":d" + digits : ":d") + "}";
						// A non-numeric argument makes TryParse store 0. The counter then starts
						// from zero but keeps the width taken from the character count.
						int.TryParse(counterArgs, out _autoCounterInitialValue);
						// Replaces the whole span from the opening delimiter through the first
						// closing delimiter after it, such as {{AUTOCOUNTER(005)}}, with the
						// counter just formatted. A span the first scan already replaced is no
						// longer in sb, so nothing changes for it.
						sb.Replace(text.Substring(counterPos, text.IndexOf(_postfix, counterPos) + _postfix.Length - counterPos), GetAutoCounter());
					}
				}
			}

			// Now for EXIF_TAG_xxxxxx
			// if there no specific macros then replace numeric values

			int pos = 0; // start search position

            // Each pass finds the next {{EXIF_TAG_ in the original text from pos. pos then moves
            // past that macro's closing delimiter, so the loop always advances and stops when no
            // more starts are found.
            while ((pos = text.IndexOf(_suffix + "EXIF_TAG_", pos)) != -1)
			{
				// postPos is the first closing delimiter after the macro start. The characters
				// between EXIF_TAG_ and postPos are parsed as hexadecimal, so {{EXIF_TAG_010F}}
				// gives tag id 0x10F, which is 271. Non-hex characters make int.Parse throw, and
				// that exception leaves PreprocessText uncaught.
				int postPos;
				// find where the macro ends
				if ((postPos = text.IndexOf(_postfix, pos)) == -1) // end not found
					break;	// exit loop

                // find macro start after "EXIF_TAG_"
                int tagId = int.Parse(text.Substring(pos + _suffix.Length + "EXIF_TAG_".Length,
                    postPos - pos - _suffix.Length - "EXIF_TAG_".Length), System.Globalization.NumberStyles.AllowHexSpecifier);

				// replace macro with property with such id
				sb.Replace(text.Substring(pos, postPos + _postfix.Length - pos), GetExifTag(tagId));

				// Resume after the closing delimiter. A tag written twice is fully replaced on the
				// first pass. The second pass still calls GetExifTag but finds nothing left in sb
				// to replace.
				pos = postPos + _postfix.Length;
			}

			// Text with no recognised macros comes back unchanged.
			return sb.ToString();
		}

		// ==== Final macro processing methods

		#region File metadata

		private static string GetFullPath()
		{
			// FileInfo resolves a relative InputFileName against the process's current directory,
			// so FULL_PATH can differ from the name the file was given. Errors such as an invalid
			// path come back as message text in place of the macro.
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				return fi.FullName;
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetFileName()
		{
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				// Name is the last path segment with its extension.
				return fi.Name;
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetFileNameWithoutExtension()
		{
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				// Works from the full path and removes only the final extension, so a.b.jpg gives
				// a.b.
				return Path.GetFileNameWithoutExtension(fi.FullName);
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetDirectory()
		{
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				// DirectoryName is the full path of the containing folder. DIRECTORY_NAME below
				// gives only that folder's own name, such as summer for a file inside a folder
				// called summer.
				return fi.DirectoryName;
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetDirectoryName()
		{
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				// Directory.Name is the last segment of the folder path, not the full path.
				return fi.Directory.Name;
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetSize()
		{
			try
			{
				FileInfo fi = new FileInfo(_inputFile.InputFileName);
				// Length is the size in bytes, read when the getter is called. For a file that no
				// longer exists it throws, and that message becomes the text.
				return fi.Length.ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}


		private static string GetWidth()
		{
			try
			{
				// Pixel width of the image that Load produced. If the image cannot be reached, the
				// exception message is returned.
				return _inputFile.Image.Width.ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetHeight()
		{
			try
			{
				return _inputFile.Image.Height.ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetWidthMM()
		{
			try
			{
				// Divides the pixel width by pixels per millimetre (dpi / 25.4), then rounds to
				// one decimal in the current culture's format. For example, 3000 px at 300 dpi
				// gives 3000 / 11.811 = 254, printed as 254 because Math.Round leaves no trailing
				// zero.
				return Math.Round(_inputFile.Image.Width / (_inputFile.Image.HorizontalResolution / 25.4), 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetHeightMM()
		{
			try
			{
				// Uses VerticalResolution, so an image with different horizontal and vertical
				// resolution has each axis converted with its own value.
				return Math.Round(_inputFile.Image.Height / (_inputFile.Image.VerticalResolution / 25.4), 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetWidthCM()
		{
			try
			{
				// Same as the millimetre form but with 2.54 for centimetres: 3000 px at 300 dpi
				// gives 25.4.
				return Math.Round(_inputFile.Image.Width / (_inputFile.Image.HorizontalResolution / 2.54), 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetHeightCM()
		{
			try
			{
				return Math.Round(_inputFile.Image.Height / (_inputFile.Image.VerticalResolution / 2.54), 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetWidthInch()
		{
			try
			{
				// Divides pixels by dots per inch directly. 3000 px at 300 dpi gives 10, and 1000
				// px at 300 dpi gives 3.333…, rounded to 3.3.
				return Math.Round(_inputFile.Image.Width / _inputFile.Image.HorizontalResolution, 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetHeightInch()
		{
			try
			{
				return Math.Round(_inputFile.Image.Height / _inputFile.Image.VerticalResolution, 1).ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetHorizontalResultion()
		{
			try
			{
				// The resolution is printed as stored, without rounding, in the current culture's
				// number format.
				return _inputFile.Image.HorizontalResolution.ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetVerticalResultion()
		{
			try
			{
				return _inputFile.Image.VerticalResolution.ToString();
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		// Auto counter
		private static string GetAutoCounter()
		{
			try
			{
				// The counter is the start value plus the file's position from GetIndex, padded by
				// the current format. With the defaults, index 0 gives 000 and index 12 gives 012.
				// A number wider than the format, such as 1234 under d3, is printed in full.
				return String.Format(_autoCounterFormat,
					_autoCounterInitialValue + _inputFile.GetIndex());
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		#endregion

		#region Local date and time

		// Get local time
		private static string GetLocalTime()
		{
			// return only time
			return DateTime.Now.ToShortTimeString();
		}

		// get local date in short format
		private static string GetLocalDateShort()
		{
			// Uses the current culture's short date pattern, so the layout and separators depend
			// on the machine settings.
			return DateTime.Now.ToShortDateString();
		}

		// Get local date in long format
		private static string GetLocalDateLong()
		{
			return DateTime.Now.ToLongDateString();
		}

		// Get year
		private static string GetLocalDateYear()
		{
			// yyyy pads the year to at least four digits.
			return DateTime.Now.ToString("yyyy");
		}

		// Get numeric month without zero
		private static string GetLocalDateMonth()
		{
			// The % makes M a custom specifier; M on its own would be read as the standard
			// month-day pattern. So the third month gives 3 here, while MM below gives 03.
			return DateTime.Now.ToString("%M");
		}

		// Get numeric month with zero
		private static string GetLocalDateMonth2Digit()
		{
			return DateTime.Now.ToString("MM");
		}

		// Get day without zero
		private static string GetLocalDateDay()
		{
			// %d likewise avoids the standard short-date pattern d, so day 5 gives 5 and dd below
			// gives 05.
			return DateTime.Now.ToString("%d");
		}

		// Get day with zero
		private static string GetLocalDateDay2Digit()
		{
			return DateTime.Now.ToString("dd");
		}

		// Get month name abbreviated
		private static string GetLocalDateMonthNameShort()
		{
			// Names come from the current culture, so the text follows the machine's language
			// settings.
			return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(DateTime.Now.Month);
		}

		// Get month name
		private static string GetLocalDateMonthNameLong()
		{
			return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
		}

		// Get day name
		private static string GetLocalDateDayOfWeek()
		{
			return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Now.DayOfWeek);
		}

		// Get hour in 12-hour format
		private static string GetLocalDateHour12()
		{
			// %h is the 12-hour clock without padding: hour 0 gives 12 and hour 15 gives 3.
			return DateTime.Now.ToString("%h");
		}

		// Get hour in 24-hour format
		private static string GetLocalDateHour24()
		{
			// HH is the zero-padded 24-hour clock, so hour 9 gives 09.
			return DateTime.Now.ToString("HH");
		}

		// Get minute
		private static string GetLocalDateMinute()
		{
			// Each of these getters reads DateTime.Now separately. Values for different macros in
			// one text can therefore come from different instants, so a minute and a second can
			// fall on either side of a rollover.
			return DateTime.Now.ToString("mm");
		}

		// Get second
		private static string GetLocalDateSecond()
		{
			return DateTime.Now.ToString("ss");
		}

		// Get AM or PM
		private static string GetLocalDateAMPM()
		{
			// Decided from the hour instead of the culture's AM/PM designators, so the text is AM
			// or PM whatever the culture.
			if (DateTime.Now.Hour < 12)
				return "AM";
			else
				return "PM";
		}

		#endregion

		#region File date and time

		// Get file date and time
		private static string GetTime()
		{
			// date stays empty only when the property exists but its text cannot be turned into a
			// DateTime.
			string date = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				// A null result, or an exception thrown before gotValue is set, both lead to the
				// last-write fallback below.
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					// gotValue is set before parsing. A tag that exists but cannot be parsed, such
					// as a month of 13 or a blank date, therefore gives an empty result instead of
					// the file time.
					gotValue = true;
					// The property bytes are read as ASCII text, and trailing NUL characters are
					// trimmed before splitting.
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					// Splitting on both colon and space gives six fields: year, month, day, hour,
					// minute, second. The limit of 6 keeps anything after the fifth separator
					// inside the seconds field.
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// The DateTime constructor checks ranges. An hour of 24 or a day past the end
					// of the month throws, which leaves date empty.
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// Formatted with the current culture's short time pattern.
					date = fileDate.ToShortTimeString();
				}
			}
			catch (System.Exception)
			{
				// do nothing

			}

			// Fallback to the file system's last write time, which changes whenever the file is
			// rewritten.
			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					date = fi.LastWriteTime.ToShortTimeString();
				}
				catch (System.Exception ex)
				{
					// Errors raised through FileInfo, such as an invalid path, put their message
					// in place of the value.
					date = ex.Message;
				}
			}

			return date;
		}

		// Get file date in short format
		private static string GetDateShort()
		{
			string date = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					// As in GetTime, the flag is set before parsing, so a property whose text
					// cannot be used gives an empty result.
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// Current culture's short date pattern; the fallback uses the same pattern on
					// the last write time.
					date = fileDate.ToShortDateString();
				}
			}
			catch (System.Exception)
			{
				// do nothing

			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					date = fi.LastWriteTime.ToShortDateString();
				}
				catch (System.Exception ex)
				{
					date = ex.Message;
				}
			}

			return date;
		}

		// Get file date in long format
		private static string GetDateLong()
		{
			string date = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// Current culture's long date pattern, applied in the same way by the
					// fallback.
					date = fileDate.ToLongDateString();
				}
			}
			catch (System.Exception)
			{
				// do nothing

			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					date = fi.LastWriteTime.ToLongDateString();
				}
				catch (System.Exception ex)
				{
					date = ex.Message;
				}
			}

			return date;
		}

		// Get four digit year
		private static string GetDateYear()
		{
			string year = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					// Unlike the other file date getters, this one catches only ArgumentException.
					// Any other exception from reading the property leaves the getter and
					// PreprocessText.
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// The year field is used as stored, without being parsed or checked.
					year = parts[0];
				}
			}
			catch (ArgumentException)
			{
				// do nothing

			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					year = fi.LastWriteTime.ToString("yyyy");
				}
				catch (System.Exception ex)
				{
					year = ex.Message;
				}
			}

			return year;
		}

		// Get numeric month
		private static string GetDateMonth()
		{
			string month = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Parsing and reprinting removes a leading zero, so 07 gives 7. A non-numeric
					// field throws after gotValue is set, so the result is empty.
					month = Int32.Parse(parts[1]).ToString();
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					month = fi.LastWriteTime.ToString("%M");
				}
				catch (System.Exception ex)
				{
					month = ex.Message;
				}
			}

			return month;
		}

		// Get numeric month with 2 digits
		private static string GetDateMonth2Digit()
		{
			string month = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Returns the stored month field as it is, so its padding depends on the file.
					// The fallback always pads with MM.
					month = parts[1];
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					month = fi.LastWriteTime.ToString("MM");
				}
				catch (System.Exception ex)
				{
					month = ex.Message;
				}
			}

			return month;
		}

		// Get day 
		private static string GetDateDay()
		{
			string day = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Parsed and reprinted like the month, so 05 gives 5.
					day = Int32.Parse(parts[2]).ToString();
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					day = fi.LastWriteTime.ToString("%d");
				}
				catch (System.Exception ex)
				{
					day = ex.Message;
				}
			}

			return day;
		}

		// Get day with 2 digits
		private static string GetDateDay2Digit()
		{
			string day = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Stored day field returned as it is.
					day = parts[2];
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					day = fi.LastWriteTime.ToString("dd");
				}
				catch (System.Exception ex)
				{
					day = ex.Message;
				}
			}

			return day;
		}

		// Get month naem abbreviated
		private static string GetDateMonthNameShort()
		{
			string mon = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// GetAbbreviatedMonthName accepts 1 to 13. A month of 0 or above 13 throws
					// ArgumentOutOfRangeException, which leaves mon empty.
					mon = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(Int32.Parse(parts[1]));
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					mon = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(fi.LastWriteTime.Month);
				}
				catch (System.Exception ex)
				{
					mon = ex.Message;
				}
			}

			return mon;
		}

		// Get full month name
		private static string GetDateMonthNameLong()
		{
			string mon = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Same range rule as the abbreviated name. Month 13 gives an empty name in a
					// twelve-month calendar.
					mon = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Int32.Parse(parts[1]));
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					mon = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(fi.LastWriteTime.Month);
				}
				catch (System.Exception ex)
				{
					mon = ex.Message;
				}
			}

			return mon;
		}

		// Get day of week
		private static string GetDateDayOfWeek()
		{
			string day = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// The weekday needs the full date, so all six fields are parsed and checked,
					// not just the date part.
					day = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(fileDate.DayOfWeek);
				}
			}
			catch (System.Exception)
			{
				// do nothing

			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					day = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(fi.LastWriteTime.DayOfWeek);
				}
				catch (System.Exception ex)
				{
					day = ex.Message;
				}
			}

			return day;
		}

		// Get hour in 12-hour format
		private static string GetDateHour12()
		{
			string hour = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Only hour and minute are taken from the property. The calendar day is fixed
					// because it does not change the hour text, and seconds are ignored. An hour
					// field of 15 gives 3.
					DateTime fileDate = new DateTime(2008, 1, 1,
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						0);
					hour = fileDate.ToString("%h");
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					hour = fi.LastWriteTime.ToString("%h");
				}
				catch (System.Exception ex)
				{
					hour = ex.Message;
				}
			}

			return hour;
		}

		// Get hour in 24-hour format
		private static string GetDateHour24()
		{
			string hour = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Stored hour field returned as it is, not reparsed.
					hour = parts[3];
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					hour = fi.LastWriteTime.ToString("HH");
				}
				catch (System.Exception ex)
				{
					hour = ex.Message;
				}
			}

			return hour;
		}

		// Get minutes
		private static string GetDateMinute()
		{
			string minute = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Stored minute field returned as it is.
					minute = parts[4];
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					minute = fi.LastWriteTime.ToString("mm");
				}
				catch (System.Exception ex)
				{
					minute = ex.Message;
				}
			}

			return minute;
		}

		// Get seconds
		private static string GetDateSecond()
		{
			string second = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Stored seconds field. Because of the split limit, it carries any trailing
					// text that follows.
					second = parts[5];
				}
			}
			catch (System.Exception)
			{
				// do nothing
			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					second = fi.LastWriteTime.ToString("ss");
				}
				catch (System.Exception ex)
				{
					second = ex.Message;
				}
			}

			return second;
		}

		// Get AM/PM
		private static string GetDateAMPM()
		{
			string ampm = string.Empty;

			bool gotValue = false; // value was find at least

			// get time from the EXIF if any
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					gotValue = true;
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// The full date is built first, so a date field that is not valid gives an
					// empty result even though only the hour matters. Hour 12 counts as PM and
					// hour 0 as AM.
					ampm = fileDate.Hour >= 12 ? "PM" : "AM";
				}
			}
			catch (System.Exception)
			{
				// do nothing

			}

			if (!gotValue)
			{
				// get time from the file
				try
				{
					FileInfo fi = new FileInfo(_inputFile.InputFileName);
					// The fallback applies the same 12-hour split to the last write time.
					ampm = fi.LastWriteTime.Hour >= 12 ? "PM" : "AM";
				}
				catch (System.Exception ex)
				{
					ampm = ex.Message;
				}
			}

			return ampm;
		}

		#endregion

		#region EXIF

		#region EXIF date and time

		// Get date and time when photo was taken
		private static string GetExifOriginalDate()
		{
			// Empty unless the property exists. The raw ASCII text is returned after NULs are
			// trimmed, with no reformatting.
			string date = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
					date = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				// An ArgumentException gives an empty result and any other exception gives its
				// message. Most of the EXIF getters below follow the same rule.
				date = "";
			}
			catch (System.Exception ex)
			{
				date = ex.Message;
			}

			return date;
		}

		// Get year of image capturing
		private static string GetExifOriginalDateYear()
		{
			string date = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Year field exactly as stored.
					date = parts[0];
				}
			}
			catch (ArgumentException)
			{
				date = "";
			}
			catch (System.Exception ex)
			{
				date = ex.Message;
			}

			return date;
		}

		// Get numeric month
		private static string GetExifOriginalDateMonth()
		{
			string date = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// A non-numeric field raises FormatException, which is not an
					// ArgumentException, so its message becomes the macro text. The file date
					// variant gives an empty result instead.
					date = Int32.Parse(parts[1]).ToString();
				}
			}
			catch (ArgumentException)
			{
				date = "";
			}
			catch (System.Exception ex)
			{
				date = ex.Message;
			}

			return date;
		}

		// Get numeric month with 2 digits
		private static string GetExifOriginalDateMonth2Digit()
		{
			string date = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Month field exactly as stored, so 07 stays 07.
					date = parts[1];
				}
			}
			catch (ArgumentException)
			{
				date = "";
			}
			catch (System.Exception ex)
			{
				date = ex.Message;
			}

			return date;
		}

		// Get day 
		private static string GetExifOriginalDateDay()
		{
			string day = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Parsed and reprinted, so 05 gives 5. Non-numeric text gives the
					// FormatException message.
					day = Int32.Parse(parts[2]).ToString();
				}
			}
			catch (ArgumentException)
			{
				day = "";
			}
			catch (System.Exception ex)
			{
				day = ex.Message;
			}

			return day;
		}

		// Get day with 2 digits
		private static string GetExifOriginalDateDay2Digit()
		{
			string day = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Day field exactly as stored.
					day = parts[2];
				}
			}
			catch (ArgumentException)
			{
				day = "";
			}
			catch (System.Exception ex)
			{
				day = ex.Message;
			}

			return day;
		}

		// Get abbreviated month name
		private static string GetExifOriginalDateMonthNameShort()
		{
			string mon = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// A month such as 0 raises ArgumentOutOfRangeException, which derives from
					// ArgumentException, so the result is empty instead of an error message.
					mon = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(Int32.Parse(parts[1]));
				}
			}
			catch (ArgumentException)
			{
				mon = "";
			}
			catch (System.Exception ex)
			{
				mon = ex.Message;
			}

			return mon;
		}

		// Get full month name
		private static string GetExifOriginalDateMonthNameLong()
		{
			string mon = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Same month rule as the abbreviated form; only the name length differs.
					mon = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Int32.Parse(parts[1]));
				}
			}
			catch (ArgumentException)
			{
				mon = "";
			}
			catch (System.Exception ex)
			{
				mon = ex.Message;
			}

			return mon;
		}

		// Get day of week
		private static string GetExifOriginalDateDayOfWeek()
		{
			string day = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Building the DateTime checks every field. An impossible date raises
					// ArgumentOutOfRangeException and gives an empty result, while a non-numeric
					// field gives the FormatException message.
					DateTime dat = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					day = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dat.DayOfWeek);
				}
			}
			catch (ArgumentException)
			{
				day = "";
			}
			catch (System.Exception ex)
			{
				day = ex.Message;
			}

			return day;
		}

		// Get hour in 12-hour format
		private static string GetExifOriginalDateHour12()
		{
			string hour = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Same fixed calendar day as GetDateHour12; only the hour reaches the output.
					DateTime fileDate = new DateTime(2008, 1, 1,
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						0);
					hour = fileDate.ToString("%h");
				}
			}
			catch (ArgumentException)
			{
				hour = "";
			}
			catch (System.Exception ex)
			{
				hour = ex.Message;
			}

			return hour;
		}

		// Get hour in 24-hour format
		private static string GetExifOriginalDateHour24()
		{
			string hour = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Hour field exactly as stored, in 24-hour form.
					hour = parts[3];
				}
			}
			catch (ArgumentException)
			{
				hour = "";
			}
			catch (System.Exception ex)
			{
				hour = ex.Message;
			}

			return hour;
		}


		// Get minutes
		private static string GetExifOriginalDateMinute()
		{
			string val = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Minute field exactly as stored.
					val = parts[4];
				}
			}
			catch (ArgumentException)
			{
				val = "";
			}
			catch (System.Exception ex)
			{
				val = ex.Message;
			}

			return val;
		}

		// Get seconds
		private static string GetExifOriginalDateSecond()
		{
			string val = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					// Seconds field, including any trailing text the six-part split leaves in it.
					val = parts[5];
				}
			}
			catch (ArgumentException)
			{
				val = "";
			}
			catch (System.Exception ex)
			{
				val = ex.Message;
			}

			return val;
		}

		// Get AM/PM
		private static string GetExifOriginalDateAMPM()
		{
			string ampm = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9003);
				if (prop != null)
				{
					string strDate = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
					string[] parts = strDate.Split(new char[] { ':', ' ' }, 6);
					DateTime fileDate = new DateTime(int.Parse(parts[0]),
						int.Parse(parts[1]),
						int.Parse(parts[2]),
						int.Parse(parts[3]),
						int.Parse(parts[4]),
						int.Parse(parts[5]));
					// As in GetDateAMPM, an invalid date gives an empty result even though only
					// the hour is used.
					ampm = fileDate.Hour >= 12 ? "PM" : "AM";
				}
			}
			catch (ArgumentException)
			{
				ampm = "";
			}
			catch (System.Exception ex)
			{
				ampm = ex.Message;
			}

			return ampm;
		}

		#endregion

		#region Image attributes

		// Get image title
		private static string GetExifImageTitle()
		{
			string title = "";

			try
			{
				// Tag id 800 is written in decimal, unlike the hexadecimal ids used elsewhere.
				PropertyItem prop = _inputFile.GetPropertyItem(800);
				if (prop != null)
					title = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				title = "";
			}
			catch (System.Exception ex)
			{
				title = ex.Message;
			}

			return title;
		}


		// Get image description
		private static string GetExifImageDescription()
		{
			string description = "";

			try
			{
				// Same text handling as the title: ASCII bytes with NULs trimmed.
				PropertyItem prop = _inputFile.GetPropertyItem(0x10e);
				if (prop != null)
					description = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				description = "";
			}
			catch (System.Exception ex)
			{
				description = ex.Message;
			}

			return description;
		}

		// Get image author
		private static string GetExifImageAuthor()
		{
			string author = "";

			try
			{
				// Plain ASCII text as well; a missing property leaves the empty default.
				PropertyItem prop = _inputFile.GetPropertyItem(0x13b);
				if (prop != null)
					author = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				author = "";
			}
			catch (System.Exception ex)
			{
				author = ex.Message;
			}

			return author;
		}

		// Get copyright text
		private static string GetExifImageCopyright()
		{
			string copyright = "";

			try
			{
				// ASCII text, trimmed of NULs like the other string properties.
				PropertyItem prop = _inputFile.GetPropertyItem(0x8298);
				if (prop != null)
					copyright = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				copyright = "";
			}
			catch (System.Exception ex)
			{
				copyright = ex.Message;
			}

			return copyright;
		}

		#endregion

		#region EXIF equipment info

		// Get device manufacturer
		private static string GetExifEquipmentManufacturer()
		{
			string manufacturer = "";

			try
			{
				// ASCII text with NULs trimmed.
				PropertyItem prop = _inputFile.GetPropertyItem(0x10f);
				if (prop != null)
					manufacturer = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				manufacturer = "";
			}
			catch (System.Exception ex)
			{
				manufacturer = ex.Message;
			}

			return manufacturer;
		}

		// Get device model
		private static string GetExifEquipmentModel()
		{
			string model = "";

			try
			{
				// ASCII text with NULs trimmed, read independently of the manufacturer.
				PropertyItem prop = _inputFile.GetPropertyItem(0x110);
				if (prop != null)
					model = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				model = "";
			}
			catch (System.Exception ex)
			{
				model = ex.Message;
			}

			return model;
		}

		#endregion

		#region EXIF other info

		// Get exposure time
		private static string GetExifExposureTime()
		{
			string tm = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x829a);
				if (prop != null)
				{
					// The value is split into two equal halves: numerator first, then denominator.
					// With an 8-byte value each half is 4 bytes. Any other length gives halves
					// that ConvertToInt32U turns into 0.
					byte[] nu = new byte[prop.Len / 2];
					byte[] de = new byte[prop.Len / 2];

					Array.Copy(prop.Value, 0, nu, 0, prop.Len / 2);
					Array.Copy(prop.Value, prop.Len / 2, de, 0, prop.Len / 2);

					// Bytes are read lowest first, so 01 00 00 00 and 3C 00 00 00 give 1 and 60.
					uint num = ConvertToInt32U(nu);
					uint den = ConvertToInt32U(de);

					Rational val = new Rational(num, den);
					// Formatting is left to Rational, called with a null format argument.
					tm = val.ToString(null);
				}
			}
			catch (ArgumentException)
			{
				tm = "";
			}
			catch (System.Exception ex)
			{
				tm = ex.Message;
			}

			return tm;
		}

		// Get exposure program value
		private static string GetExifExposureProgram()
		{
			string prog = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x8822);
				if (prop != null)
				{
					// ConvertToInt16U needs exactly two bytes. A value of any other length reads
					// as 0 and so shows Not defined.
					switch (ConvertToInt16U(prop.Value))
					{
						case 0: prog = "Not defined"; break;
						case 1: prog = "Manual"; break;
						case 2: prog = "Normal program"; break;
						case 3: prog = "Aperture priority"; break;
						case 4: prog = "Shutter priority"; break;
						case 5: prog = "Creative program (biased toward depth of field)"; break;
						case 6: prog = "Action program (biased toward fast shutter speed)"; break;
						case 7: prog = "Portrait mode (for closeup photos with the background out of focus)"; break;
						case 8: prog = "Landscape mode (for landscape photos with the background in focus)"; break;
						// Any code above 8 prints reserved.
						default: prog = "reserved"; break;
					}
				}
			}
			catch (ArgumentException)
			{
				prog = "";
			}
			catch (System.Exception ex)
			{
				prog = ex.Message;
			}

			return prog;
		}

		// Get exposure bias
		private static string GetExifExposureBias()
		{
			string bias = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9204);
				if (prop != null)
				{
					// Same two-half split as the exposure time.
					byte[] nu = new byte[prop.Len / 2];
					byte[] de = new byte[prop.Len / 2];

					Array.Copy(prop.Value, 0, nu, 0, prop.Len / 2);
					Array.Copy(prop.Value, prop.Len / 2, de, 0, prop.Len / 2);

					uint num = ConvertToInt32U(nu);
					uint den = ConvertToInt32U(de);

					Rational val = new Rational(num, den);
					// Both halves are read as signed 32-bit values before dividing, so a negative
					// bias keeps its sign. Numerator bytes FE FF FF FF (-2) over 3 give about
					// -0.667 in the current culture's format. Division by zero is done in double,
					// so it gives infinity or NaN text instead of throwing.
					bias = ((double)unchecked((int)num) / unchecked((int)den)).ToString();
				}
			}
			catch (ArgumentException)
			{
				bias = "";
			}
			catch (System.Exception ex)
			{
				bias = ex.Message;
			}

			return bias;
		}

		// Get image compression
		private static string GetExifCompression()
		{
			string compression = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x103);
				if (prop != null)
				{
					// A code not listed, or a value that is not two bytes long and so reads as 0,
					// gives unknown. The order of the cases has no effect.
					switch (ConvertToInt16U(prop.Value))
					{
						case 1: compression = "No compression"; break;
						case 2: compression = "CCITT modified Huffman RLE"; break;
						case 0x8005: compression = "PackBits compression (Macintosh RLE)"; break;
						case 3: compression = "CCITT Group 3 fax encoding"; break;
						case 4: compression = "CCITT Group 4 fax encoding"; break;
						case 5: compression = "LZW"; break;
						case 6:
						case 7: compression = "JPEG"; break;
						case 8: compression = "Deflate (Adobe)"; break;
						case 9:
						case 10: compression = "JBIG"; break;
						default: compression = "unknown"; break;
					}
				}
			}
			catch (ArgumentException)
			{
				compression = "";
			}
			catch (System.Exception ex)
			{
				compression = ex.Message;
			}

			return compression;
		}

		// Get name of software used
		private static string GetExifSoftwareUsed()
		{
			string sw = "";

			try
			{
				// ASCII text with NULs trimmed, like the other string properties.
				PropertyItem prop = _inputFile.GetPropertyItem(0x131);
				if (prop != null)
					sw = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch (ArgumentException)
			{
				sw = "";
			}
			catch (System.Exception ex)
			{
				sw = ex.Message;
			}

			return sw;
		}

		// Get ISO speed 
		private static string GetExifISOSpeed()
		{
			string iso = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x8827);
				if (prop != null)
				{
					// The two bytes are read as one unsigned number, so 64 00 gives 100. A value
					// of any other length reads as 0.
					iso = ConvertToInt16U(prop.Value).ToString();
				}
			}
			catch (ArgumentException)
			{
				iso = "";
			}
			catch (System.Exception ex)
			{
				iso = ex.Message;
			}

			return iso;
		}

		// Get metering mode
		private static string GetExifMeteringMode()
		{
			string mod = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9207);
				if (prop != null)
				{
					// 0 gives unknown and any code above 6 gives reserved. A value not two bytes
					// long reads as 0.
					switch (ConvertToInt16U(prop.Value))
					{
						case 0: mod = "unknown"; break;
						case 1: mod = "Average"; break;
						case 2: mod = "CenterWeightedAverage"; break;
						case 3: mod = "Spot"; break;
						case 4: mod = "MultiSpot"; break;
						case 5: mod = "Pattern"; break;
						case 6: mod = "Partial"; break;
						default: mod = "reserved"; break;
					}
				}
			}
			catch (ArgumentException)
			{
				mod = "";
			}
			catch (System.Exception ex)
			{
				mod = ex.Message;
			}

			return mod;
		}

		// Get flash info
		private static string GetExifFlash()
		{
			string flash = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x9209);
				if (prop != null)
				{
					// Only the listed combinations are named. Any other code, such as 0x0003,
					// prints reserved.
					switch (ConvertToInt16U(prop.Value))
					{
						case 0x0000: flash = "Flash did not fire"; break;
						case 0x0001: flash = "Flash fired"; break;
						case 0x0005: flash = "Strobe return light not detected"; break;
						case 0x0007: flash = "Strobe return light detected"; break;
						case 0x0009: flash = "Flash fired, compulsory flash mode"; break;
						case 0x000D: flash = "Flash fired, compulsory flash mode, return light not detected"; break;
						case 0x000F: flash = "Flash fired, compulsory flash mode, return light detected"; break;
						case 0x0010: flash = "Flash did not fire, compulsory flash mode"; break;
						case 0x0018: flash = "Flash did not fire, auto mode"; break;
						case 0x0019: flash = "Flash fired, auto mode"; break;
						case 0x001D: flash = "Flash fired, auto mode, return light not detected"; break;
						case 0x001F: flash = "Flash fired, auto mode, return light detected"; break;
						case 0x0020: flash = "No flash function"; break;
						case 0x0041: flash = "Flash fired, red-eye reduction mode"; break;
						case 0x0045: flash = "Flash fired, red-eye reduction mode, return light not detected"; break;
						case 0x0047: flash = "Flash fired, red-eye reduction mode, return light detected"; break;
						case 0x0049: flash = "Flash fired, compulsory flash mode, red-eye reduction mode"; break;
						case 0x004D: flash = "Flash fired, compulsory flash mode, red-eye reduction mode, return light not detected"; break;
						case 0x004F: flash = "Flash fired, compulsory flash mode, red-eye reduction mode, return light detected"; break;
						case 0x0059: flash = "Flash fired, auto mode, red-eye reduction mode"; break;
						case 0x005D: flash = "Flash fired, auto mode, return light not detected, red-eye reduction mode"; break;
						case 0x005F: flash = "Flash fired, auto mode, return light detected, red-eye reduction mode"; break;
						default: flash = "reserved"; break;
					}
				}
			}
			catch (ArgumentException)
			{
				flash = "";
			}
			catch (System.Exception ex)
			{
				flash = ex.Message;
			}

			return flash;
		}

		// Get focal length
		private static string GetExifFocalLength()
		{
			string focalLength = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x920a);
				if (prop != null)
				{
					byte[] nu = new byte[prop.Len / 2];
					byte[] de = new byte[prop.Len / 2];

					Array.Copy(prop.Value, 0, nu, 0, prop.Len / 2);
					Array.Copy(prop.Value, prop.Len / 2, de, 0, prop.Len / 2);

					uint num = ConvertToInt32U(nu);
					uint den = ConvertToInt32U(de);

					Rational val = new Rational(num, den);
					focalLength = val.ToDouble().ToString(CultureInfo.CreateSpecificCulture("en-US"));
				}
			}
			catch (ArgumentException)
			{
				focalLength = "";
			}
			catch (System.Exception ex)
			{
				focalLength = ex.Message;
			}

			return focalLength;
		}

		// Get F number
		private static string GetExifFNumber()
		{
			string fnumber = "";

			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x829d);
				if (prop != null)
				{
					byte[] nu = new byte[prop.Len / 2];
					byte[] de = new byte[prop.Len / 2];

					Array.Copy(prop.Value, 0, nu, 0, prop.Len / 2);
					Array.Copy(prop.Value, prop.Len / 2, de, 0, prop.Len / 2);

					uint num = ConvertToInt32U(nu);
					uint den = ConvertToInt32U(de);

					Rational val = new Rational(num, den);
					// Same two-half split and en-US formatting as the focal length.
					fnumber = val.ToDouble().ToString(CultureInfo.CreateSpecificCulture("en-US"));
				}
			}
			catch (ArgumentException)
			{
				fnumber = "";
			}
			catch (System.Exception ex)
			{
				fnumber = ex.Message;
			}

			return fnumber;
		}

		// Get user comment
		private static string GetExifUserComment()
		{
			string usercomment = "";

			try
			{
				// A value of eight bytes or fewer gives an empty comment instead of an exception.
				PropertyItem prop = _inputFile.GetPropertyItem(0x9286);
				if (prop != null)
					// The first 8 bytes name the character code, so the comment text follows them.
					usercomment = prop.Value.Length > 8 ? Encoding.ASCII.GetString(prop.Value, 8, prop.Value.Length - 8).Trim(new char[] { '\0' }) : "";
			}
			catch (ArgumentException)
			{
				usercomment = "";
			}
			catch (System.Exception ex)
			{
				usercomment = ex.Message;
			}

			return usercomment;
		}

		#endregion

		#region Geotag

		// Get geotag
		private static string GetExifGeotag()
		{
			// The latitude and then the longitude are appended to geotag. Either can be missing,
			// so the result may be empty, only the latitude, or a longitude with a leading space.
			string geotag = "";
			string latitdeDirection = "";

			// Get latitude direction
			try
			{
				// Direction letter read as ASCII. Any failure is ignored and leaves it empty, so
				// the coordinate is printed without it.
				PropertyItem prop = _inputFile.GetPropertyItem(0x1);
				if (prop != null)
					latitdeDirection = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch
			{
			}

			// Get latitude
			try
			{
				PropertyItem prop = _inputFile.GetPropertyItem(0x02);
				if (prop != null)
				{
					// Six 4-byte buffers cover the first 24 bytes of the value. A shorter value
					// makes Array.Copy throw ArgumentException, which leaves the latitude out.
					byte[] h1 = new byte[4];
					byte[] m1 = new byte[4];
					byte[] s1 = new byte[4];
					byte[] ss1 = new byte[4];
					byte[] s2 = new byte[4];
					byte[] ss2 = new byte[4];

					Array.Copy(prop.Value, 0, h1, 0, 4);
					Array.Copy(prop.Value, 4, m1, 0, 4);
					Array.Copy(prop.Value, 8, s1, 0, 4);
					Array.Copy(prop.Value, 12, ss1, 0, 4);
					Array.Copy(prop.Value, 16, s2, 0, 4);
					Array.Copy(prop.Value, 20, ss2, 0, 4);

					// The value holds three 8-byte rationals, each a numerator followed by a
					// denominator, for degrees, minutes and seconds. Degrees use their numerator
					// alone. Minutes and seconds are divided by their denominators. For example,
					// 51/1, 30/1 and 2615/100 with direction "N" give 51°30'26.15"N.
					double hh = ConvertToInt32U(h1);
					double mm = (double)ConvertToInt32U(s1) / ConvertToInt32U(ss1);
					double ss = ConvertToInt32U(s2);
					double ssss = ConvertToInt32U(ss2);

					// en-US formatting keeps a point as the decimal separator in all three
					// numbers, the same as in the longitude part.
					geotag += String.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0}°{1}'{2}\"{3}", hh, mm, ss / ssss, latitdeDirection);
				}
			}
			catch (ArgumentException)
			{
				// An ArgumentException leaves geotag unchanged. Other exceptions append their
				// message, and the longitude may follow it.
				if (geotag == null)
					geotag = "";
			}
			catch (System.Exception ex)
			{
				geotag += ex.Message;
			}

			// Get longitude direction
			string longitudeDirection = "";
			try
			{
				// Read the same way as the latitude direction; failures are ignored.
				PropertyItem prop = _inputFile.GetPropertyItem(0x03);
				if (prop != null)
					longitudeDirection = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' });
			}
			catch
			{
			}

			// Get longitude
			try
			{
				// Unlike the latitude, every failure here is swallowed, so a longitude that cannot
				// be read leaves only the latitude text.
				PropertyItem prop = _inputFile.GetPropertyItem(0x04);
				if (prop != null)
				{
					byte[] h1 = new byte[4];
					byte[] m1 = new byte[4];
					byte[] s1 = new byte[4];
					byte[] ss1 = new byte[4];
					byte[] s2 = new byte[4];
					byte[] ss2 = new byte[4];

					Array.Copy(prop.Value, 0, h1, 0, 4);
					Array.Copy(prop.Value, 4, m1, 0, 4);
					Array.Copy(prop.Value, 8, s1, 0, 4);
					Array.Copy(prop.Value, 12, ss1, 0, 4);
					Array.Copy(prop.Value, 16, s2, 0, 4);
					Array.Copy(prop.Value, 20, ss2, 0, 4);

					double hh = ConvertToInt32U(h1);
					double mm = (double)ConvertToInt32U(s1) / ConvertToInt32U(ss1);
					double ss = ConvertToInt32U(s2);
					double ssss = ConvertToInt32U(ss2);

					// The leading space separates the longitude from a latitude written before it.
					geotag += String.Format(CultureInfo.CreateSpecificCulture("en-US"), " {0}°{1}'{2}\"{3}", hh, mm, ss / ssss, longitudeDirection);
				}
			}
			catch
			{
			}

			return geotag;
		}


		#endregion

		// Get EXIF tag value by tag id
		private static string GetExifTag(int tagId)
		{
			string val = "";

			try
			{
				// tagId comes straight from the hex text in the macro, so any id can be requested.
				// A null property gives an empty result.
				PropertyItem prop = _inputFile.GetPropertyItem(tagId);
				if (prop != null)
				{
					// The output depends on the property's type code. Codes 1 and 6 give hex
					// bytes, 2 gives ASCII text, 3 gives two-byte signed integers, and 4, 5, 7 and
					// 10 give four-byte signed integers. Any other type code leaves the result
					// empty.
					switch (prop.Type)
					{
						case 1: val = Macros.ConvertToHexString(prop.Value); break;
						case 2: val = Encoding.ASCII.GetString(prop.Value).Trim(new char[] { '\0' }); break;
						case 3: val = Macros.ConvertToString(prop.Value, 2); break;
						case 4: val = Macros.ConvertToString(prop.Value, 4); break;
						// The bytes are read in 4-byte steps here too, so an 8-byte value prints
						// as two integers such as 1,60.
						case 5: val = Macros.ConvertToString(prop.Value, 4); break;
						case 6: val = Macros.ConvertToHexString(prop.Value); break;
						case 7: val = Macros.ConvertToString(prop.Value, 4); break;
						case 10: val = Macros.ConvertToString(prop.Value, 4); break;
					}
				}
			}
			catch (ArgumentException ex)
			{
				// Here an ArgumentException also gives its message, unlike the named EXIF getters.
				// A value whose length is not a multiple of the step size makes Array.Copy in
				// ConvertToString throw one.
				val = ex.Message;
			}
			catch (System.Exception ex)
			{
				val = ex.Message;
			}

			return val;
		}

		#endregion

		#region IPTC

		private static string GetIptcTitle()
		{
			try
			{
				// Returns whatever GetIptcTag gives, including null once the file is known to have
				// no XMP. PreprocessText's StringBuilder.Replace treats null as an empty
				// replacement.
				return GetIptcTag("/rdf:RDF/rdf:Description/dc:title/rdf:Alt/rdf:li");
			}
			catch (ArgumentException)
			{
				// An ArgumentException gives an empty result. Other failures, such as the file
				// being unreadable, give their message.
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetIptcCreator()
		{
			try
			{
				// Creators are stored in an rdf:Seq, so several of them are joined with a
				// semicolon and a space.
				return GetIptcTag("/rdf:RDF/rdf:Description/dc:creator/rdf:Seq/rdf:li");
			}
			catch (ArgumentException)
			{
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetIptcDescription()
		{
			try
			{
				return GetIptcTag("/rdf:RDF/rdf:Description/dc:description/rdf:Alt/rdf:li");
			}
			catch (ArgumentException)
			{
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetIptcSubject()
		{
			try
			{
				// Subjects are a bag of keywords. With two items, sea and sky, the result is sea;
				// sky.
				return GetIptcTag("/rdf:RDF/rdf:Description/dc:subject/rdf:Bag/rdf:li");
			}
			catch (ArgumentException)
			{
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetIptcRights()
		{
			try
			{
				// Same alternative-list path as the title and description, under dc:rights.
				return GetIptcTag("/rdf:RDF/rdf:Description/dc:rights/rdf:Alt/rdf:li");
			}
			catch (ArgumentException)
			{
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.Message;
			}
		}

		// Get IPTC tag value by tag path
		// eg. "/rdf:RDF/rdf:Description/dc:title/rdf:Alt/rdf:li"
		private static string GetIptcTag(string tagName)
		{
			// value collects the text of every matching node and stays empty when nothing matches.
			string value = string.Empty;

			// After one IPTC macro has found no usable XMP, later ones in the same PreprocessText
			// call return null without reading the file again.
			if (hasNoIptcData)
				return null;	// no data

			// The document is parsed at most once per PreprocessText call. Later IPTC macros reuse
			// iptcData until PreprocessText clears it.
			if (iptcData == null)
			{
				// load XMP XML 
				if (_inputFile != null && !String.IsNullOrEmpty(_inputFile.InputFileName))
				{
					string inputStr;
					// The whole file is read as text with StreamReader's default decoding, so the
					// image data is decoded along with the embedded XMP. Only the XMP span is used
					// afterwards.
					using (StreamReader sr = new StreamReader(_inputFile.InputFileName))
					{
						inputStr = sr.ReadToEnd();
					}

					// try to find xmp metadata
					int xmpPos = inputStr.IndexOf("<x:xmpmeta");
					// The x-prefixed wrapper is searched for first. The end index is moved past
					// the closing tag so that Substring takes the complete element.
					int xmpEndPos = -1;
					if (xmpPos != -1)
					{
						xmpEndPos = inputStr.IndexOf("</x:xmpmeta>");
						if (xmpEndPos != -1)
						{
							// Moves the end index forward by the 12 characters of the closing tag.
							xmpEndPos += "</x:xmpmeta>".Length;
							iptcNamespace = "x";
						}
					}

					// The xmp prefix is tried only when the x form is not complete. iptcNamespace
					// records which wrapper was found; it is bound to adobe:ns:meta/ and used in
					// the query path.
					if (xmpPos == -1 || xmpEndPos == -1)
					{
						xmpPos = inputStr.IndexOf("<xmp:xmpmeta");
						if (xmpPos != -1)
						{
							xmpEndPos = inputStr.IndexOf("</xmp:xmpmeta>");
							if (xmpEndPos != -1)
							{
								xmpEndPos += "</xmp:xmpmeta>".Length;
								iptcNamespace = "xmp";
							}
						}
					}

					// found something?
					if (xmpPos != -1 || xmpEndPos != -1)
					{
						// Cuts out only the wrapper element, from its opening tag to the end of
						// its closing tag. An opening tag at 1000 and a closing tag ending at 1500
						// give a 500-character string.
						string iptc = inputStr.Substring(xmpPos, xmpEndPos - xmpPos);
						iptcData = new XmlDocument();
						// With no resolver, LoadXml does not fetch external DTDs or entities
						// referenced by the embedded text.
						iptcData.XmlResolver = null;
						try
						{
  							iptcData.LoadXml(iptc);
							iptcNamespaceManager = new XmlNamespaceManager(iptcData.NameTable);
							// XPath prefixes are matched by namespace URI through this manager,
							// not by the prefixes written in the file. A file that binds the same
							// Dublin Core URI under another prefix therefore still matches the dc
							// paths.
							iptcNamespaceManager.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
							iptcNamespaceManager.AddNamespace("exif", "http://ns.adobe.com/exif/1.0/");
							iptcNamespaceManager.AddNamespace(iptcNamespace, "adobe:ns:meta/");
							iptcNamespaceManager.AddNamespace("xap", "http://ns.adobe.com/xap/1.0/");
							iptcNamespaceManager.AddNamespace("tiff", "http://ns.adobe.com/tiff/1.0/");
							iptcNamespaceManager.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
						}
						catch
						{
							// Text that is not well-formed XML marks the file as having no XMP.
							// The remaining IPTC macros in this call then return null at once.
							iptcData = null;
							iptcNamespaceManager = null;
							hasNoIptcData = true;
						}
					}
					else
						hasNoIptcData = true;
				}
			}

			// iptcData is still null here when there is no input file name. The result is then the
			// empty string, and the next IPTC macro looks at the file again.
			if (!hasNoIptcData && iptcData != null)
			{
				// xml path for tag name
				string xmlPath = "/"+iptcNamespace+":xmpmeta" + tagName;

				// could be more than one node in XML file
				XmlNodeList nodeList = iptcData.SelectNodes(xmlPath, iptcNamespaceManager);

				// For the title, the query becomes
				// /x:xmpmeta/rdf:RDF/rdf:Description/dc:title/rdf:Alt/rdf:li when the x wrapper
				// was found.
				if (nodeList != null)
				{
					foreach (XmlNode node in nodeList)
					{
						// Several nodes, such as multiple rdf:li entries, are joined with a
						// semicolon and a space. If the first node's text is empty, the next one
						// starts without a separator.
						if(!String.IsNullOrEmpty(value))
							value += "; ";
						value += node.InnerText;
					}
				}
			}

			return value;
		}

		#endregion

		#region Helper conversion routines

		// convert the Caller-supplied byte array of length 2 from INTEL to MOTOROLA representation
		internal static UInt16 ConvertToInt16U(byte[] arr)
		{
			// Little-endian layout: arr[0] is the low byte, so {0x10, 0x27} gives 0x2710, which is
			// 10000. Any length other than 2, including an empty array, returns 0 instead of
			// throwing.
			if (arr.Length != 2)
				return 0;

			return Convert.ToUInt16((arr[1] << 8) | arr[0]);
		}

		// convert the Caller-supplied byte array of length 2 from INTEL to MOTOROLA representation
		internal static Int16 ConvertToInt16(byte[] arr)
		{
			if (arr.Length != 2)
				return 0;

			// Same layout, but the result is read as signed: {0xFF, 0xFF} gives -1, where the
			// unsigned form gives 65535.
			return unchecked((Int16)((arr[1] << 8) | arr[0]));
		}

		// convert the Caller-supplied byte array of length 4 from INTEL to MOTOROLA representation
		internal static UInt32 ConvertToInt32U(byte[] arr)
		{
			if (arr.Length != 4)
				return 0;

			// Four bytes, lowest first: {0x2C, 0x01, 0x00, 0x00} gives 300. The unchecked cast
			// keeps a top byte of 0x80 or more as a large unsigned value instead of a negative
			// one.
			return unchecked((UInt32)((arr[3] << 24) | (arr[2] << 16) | (arr[1] << 8) | arr[0]));
		}

		// convert the Caller-supplied byte array of length 4 from INTEL to MOTOROLA representation
		internal static Int32 ConvertToInt32(byte[] arr)
		{
			if (arr.Length != 4)
				return 0;

			// The shifted expression is already an int, so a top byte of 0x80 or more gives a
			// negative result: {0xFE, 0xFF, 0xFF, 0xFF} gives -2.
			return Convert.ToInt32((arr[3] << 24) | (arr[2] << 16) | (arr[1] << 8) | arr[0]);
		}

		// convert the Caller-supplied byte array (in INTEL byte-align order) to a comma separated list of signed integers
		internal static string ConvertToString(byte[] arr, int numberLength)
		{
			StringBuilder buffer = new StringBuilder();
			// Walks the array in steps of numberLength and reads each step as a signed
			// little-endian number; {0x01, 0x00, 0x02, 0x00} with step 2 gives 1,2. For any step
			// other than 2 or 4, the byte at the start of each step is printed.
			for (int byteIndex = 0; byteIndex < arr.Length; byteIndex += numberLength)
			{
				if (numberLength == 2)
				{
					byte[] tmp = new byte[2];
					// If fewer than numberLength bytes remain, Array.Copy throws
					// ArgumentException, which reaches the caller.
					Array.Copy(arr, byteIndex, tmp, 0, 2);
					buffer.Append(ConvertToInt16(tmp));
				}
				else if (numberLength == 4)
				{
					byte[] tmp = new byte[4];
					Array.Copy(arr, byteIndex, tmp, 0, 4);
					buffer.Append(ConvertToInt32(tmp));
				}
				else
					buffer.Append(arr[byteIndex]);

				// A comma follows every number, and the last one is trimmed afterwards, so an
				// empty array gives an empty string.
				buffer.Append(',');
			}

			return buffer.ToString().TrimEnd(new char[] { ',' });
		}

		// convert the Caller-supplied byte array to a comma separated list of hex values
		internal static string ConvertToHexString(byte[] arr)
		{
			StringBuilder buffer = new StringBuilder();
			for (int byteIndex = 0; byteIndex < arr.Length; byteIndex++)
			{
				// Hex digits are not padded, so {0x01, 0xFF} gives 0x1,0xFF. Commas go only
				// between bytes, so no trimming is needed, and an empty array gives an empty
				// string.
				buffer.Append(String.Format("0x{0}", arr[byteIndex].ToString("X")));
				if (byteIndex < arr.Length - 1)
					buffer.Append(',');
			}

			return buffer.ToString();
		}
		#endregion
	}
}
