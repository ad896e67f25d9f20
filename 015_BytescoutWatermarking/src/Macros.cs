/*
 * Expands placeholder macros in watermark text. The values come from the current input image file,
 * its file-system information, the clock, image property items and any XMP packet embedded in the
 * file. The static constructor pairs each Macro with a StringGetter in ms_macros. PreprocessText
 * stores the image in shared static fields, resets the per-call XMP and counter state, then makes
 * three passes over the text: named macros, counter macros with bracketed arguments, and
 * hexadecimal tag numbers between the prefix and postfix. The file, image, exif and xmp getters
 * all read that shared state, so they give meaningful values only while PreprocessText runs. The
 * little-endian readers and list formatters at the end decode raw property item bytes for those
 * getters and for the raw tag pass.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;
using System.Xml;


namespace Bytescout.Watermarking
{
	/// <summary>
	/// Contains methods for macros preprocessing. Macros contain fields which will generate
	/// custom data on the output image based on metadata and information existing in the image. This facility 
	/// allows data manipulations, until now only possible on client side.
	/// </summary>
	public class Macros
	{
		/// <summary>
		/// Delimiters for raw tag references such as {{10F}}; they are also exposed through Prefix
		/// and Postfix, and the postfix marks where a counter macro ends.
		/// </summary>
		private const string mpref = "{{", mpost = "}}";
		/// <summary>
		/// Image being processed, assigned at the start of PreprocessText and read by every file,
		/// image, exif and xmp getter, so those getters depend on that call having run first.
		/// </summary>
		private static InputImageFile s_current;
		/// <summary>
		/// XMP document parsed lazily by GetXmpValue on the first XMP macro and reused for the rest
		/// of the same PreprocessText call, which clears it again at its start.
		/// </summary>
		private static XmlDocument s_xmpDocument = null;
		/// <summary>
		/// Namespace manager paired with s_xmpDocument; it is created only when the packet loads
		/// and cleared together with the document.
		/// </summary>
		private static XmlNamespaceManager s_xmpNamespaceManager;
		/// <summary>
		/// Prefix bound to the xap/1.0 namespace and used in every XPath query; GetXmpValue picks
		/// it from the packet form it finds.
		/// </summary>
		private static string s_xmpMm;
		/// <summary>
		/// Set when no packet is found or it fails to load, so later XMP macros in the same call
		/// skip the file read and return null.
		/// </summary>
		private static bool s_xmpError = false;
		/// <summary>
		/// Composite format for counter values; the counter pass replaces it with a zero-padded
		/// form such as {0:D3}.
		/// </summary>
		private static string s_macroIndexFormat;
		/// <summary>
		/// Offset added to the file's sequence index, parsed from a counter macro's bracketed
		/// argument.
		/// </summary>
		private static int s_filenameIndex;

		/// <summary>
		/// The prefix which must preceed each macro value in text.
		/// </summary>
		public static string Prefix
		{
			get
			{
				return mpref;
			}
		}

		/// <summary>
		/// The postfix which must follow each macro value in text.
		/// </summary>
		public static string Postfix
		{
			get
			{
				return mpost;
			}
		}

	/// The collection of supported macros.
	public static readonly List<Macro> MacrosCollection = new List<Macro>();

		/* The collection of macros and its definitions*/
		private static readonly List<KeyValuePair<Macro, StringGetter>> ms_macros = new List<KeyValuePair<Macro, StringGetter>>();

		/// <summary>
		/// Runs once before the class is first used and registers every named macro with its
		/// getter. The list order is the order in which PreprocessText replaces macros and the
		/// order in which MacrosCollection exposes them. The index and counter macros share
		/// GetIndexInSequence, so both expand to the same number.
		/// </summary>
		static Macros()
		{
			// Defaults for the XMP prefix, counter format and counter offset; PreprocessText
			// resets the latter two on each call, and GetXmpValue reassigns the prefix whenever it
			// finds a packet.
			s_xmpMm = "xmpMM";
			s_macroIndexFormat = "{0}";
			s_filenameIndex = 0;

			// File macros; each getter builds a FileInfo from the input file name and returns an
			// exception's message instead of throwing.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("filepath", "file"), new StringGetter(GetFilePath)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("filename", "file"), new StringGetter(GetFileName)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("filenamenoext", "file"), new StringGetter(GetFileNameNoExt)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("filedir", "file"), new StringGetter(GetFileDir)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("dirname", "file"), new StringGetter(GetFolderName)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("filesize", "file"), new StringGetter(GetFileSize)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("index", "file"), new StringGetter(GetIndexInSequence)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("counter", "file"), new StringGetter(GetIndexInSequence)));

			// Image macros read pixel size and resolution from the loaded image; the Mm, Cm and In
			// variants convert pixel counts through dots per inch.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("width", "image"), new StringGetter(GetImageWidthInPixels)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("height", "image"), new StringGetter(GetImageHeightInPixels)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("widthMm", "image"), new StringGetter(GetImageWidthInMM)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("heightMm", "image"), new StringGetter(GetImageHeightInMM)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("widthCm", "image"), new StringGetter(GetImageWidthInCM)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("heightCm", "image"), new StringGetter(GetImageHeightInCM)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("widthIn", "image"), new StringGetter(GetImageWidthInInch)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("heightIn", "image"), new StringGetter(GetImageHeightInInch)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("hres", "image"), new StringGetter(GetImageHorizontalRes)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("vres", "image"), new StringGetter(GetImageVerticalRes)));

			// Clock macros read the local current time separately in each getter, formatted by the
			// current culture unless a fixed pattern is given.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("time", "datetime"), new StringGetter(GetCurrentTime)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("date", "datetime"), new StringGetter(GetCurrentDate)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("datelong", "datetime"), new StringGetter(GetCurrentDateLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("year", "datetime"), new StringGetter(GetCurrentYear)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("monthshort", "datetime"), new StringGetter(GetCurrentMonthShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("month", "datetime"), new StringGetter(GetCurrentMonth)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("dayshort", "datetime"), new StringGetter(GetCurrentDayShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("day", "datetime"), new StringGetter(GetCurrentDay)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("monthlong", "datetime"), new StringGetter(GetCurrentMonthLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("daylong", "datetime"), new StringGetter(GetCurrentDayLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("dayweeklong", "datetime"), new StringGetter(GetCurrentDayOfWeekLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("hour24long", "datetime"), new StringGetter(GetCurrentHour24Long)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("hour24", "datetime"), new StringGetter(GetCurrentHour24)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("minlong", "datetime"), new StringGetter(GetCurrentMinutesLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("seclong", "datetime"), new StringGetter(GetCurrentSecondsLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("ampm", "datetime"), new StringGetter(GetCurrentAMPM)));

			// Macros built from property item 0x9003 that fall back to the file's last write time
			// when the image returns no such item.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiftime", "exif"), new StringGetter(GetExifTime)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdate", "exif"), new StringGetter(GetExifDate)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdatelong", "exif"), new StringGetter(GetExifDateLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifyear", "exif"), new StringGetter(GetExifYear)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifmonthshort", "exif"), new StringGetter(GetExifMonthShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifmonth", "exif"), new StringGetter(GetExifMonth)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdayshort", "exif"), new StringGetter(GetExifDayShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifday", "exif"), new StringGetter(GetExifDay)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifmonthlong", "exif"), new StringGetter(GetExifMonthLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdaylong", "exif"), new StringGetter(GetExifDayLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdayweek", "exif"), new StringGetter(GetExifDayOfWeek)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifhour24long", "exif"), new StringGetter(GetExifHour24Long)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifhour24", "exif"), new StringGetter(GetExifHour24)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifminlong", "exif"), new StringGetter(GetExifMinutesLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifseclong", "exif"), new StringGetter(GetExifSecondsLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifampm", "exif"), new StringGetter(GetExifAMPM)));

			// Variants reading the same item with no fallback; they give an empty string or an
			// error message instead.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigintime", "exif"), new StringGetter(GetExifOrigTime)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigyear", "exif"), new StringGetter(GetExifOrigYear)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigmonthshort", "exif"), new StringGetter(GetExifOrigMonthShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigmonth", "exif"), new StringGetter(GetExifOrigMonth)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigdayshort", "exif"), new StringGetter(GetExifOrigDayShort)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigday", "exif"), new StringGetter(GetExifOrigDay)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigmonthlong", "exif"), new StringGetter(GetExifOrigMonthLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigdaylong", "exif"), new StringGetter(GetExifOrigDayLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigdayweek", "exif"), new StringGetter(GetExifOrigDayOfWeek)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforighour24long", "exif"), new StringGetter(GetExifOrigHour24Long)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforighour24", "exif"), new StringGetter(GetExifOrigHour24)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigminlong", "exif"), new StringGetter(GetExifOrigMinutesLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigseclong", "exif"), new StringGetter(GetExifOrigSecondsLong)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiforigampm", "exif"), new StringGetter(GetExifOrigAMPM)));

			// Macros for single property items, decoded as text, code tables, rationals or
			// coordinate triples.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiftitle", "exif"), new StringGetter(GetExifTitle)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifdescription", "exif"), new StringGetter(GetExifDescription)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifauthor", "exif"), new StringGetter(GetExifAuthor)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiftagcopyright", "exif"), new StringGetter(GetExifTagCopyright)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifcompany", "exif"), new StringGetter(GetExifCompany)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifmodel", "exif"), new StringGetter(GetExifModel)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifexposure", "exif"), new StringGetter(GetExifExposureTime)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifprogram", "exif"), new StringGetter(GetExifExposureProgram)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifexposurebias", "exif"), new StringGetter(GetExifExposureBiasValue)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifcompression", "exif"), new StringGetter(GetExifCompression)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifsoftware", "exif"), new StringGetter(GetExifSoftware)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifisospeed", "exif"), new StringGetter(GetExifISOSpeedRatings)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifmetering", "exif"), new StringGetter(GetExifMeteringMode)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifflash", "exif"), new StringGetter(GetExifFlash)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiffocallen", "exif"), new StringGetter(GetExifFocalLen)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifaperture", "exif"), new StringGetter(GetExifFNumber)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exifparams", "exif"), new StringGetter(GetExifUserComment)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("exiftagcoords", "exif"), new StringGetter(GetExifTagCoords)));

			// XMP macros, all served by GetXmpValue from a packet located in the raw file content.
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("xmpauthor", "xmp"), new StringGetter(GetXmpAuthor)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("xmpcreationtool", "xmp"), new StringGetter(GetXmpCreationTool)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("xmpdescription", "xmp"), new StringGetter(GetXmpDescription)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("xmpwebstatement", "xmp"), new StringGetter(GetXmpWebStatement)));
			ms_macros.Add(new KeyValuePair<Macro, StringGetter>(new Macro("xmptitle", "xmp"), new StringGetter(GetXmpTitle)));
		
			// Only the Macro keys are published; the getters stay private inside ms_macros.
			foreach( KeyValuePair<Macro, StringGetter> kv in ms_macros )
				MacrosCollection.Add(kv.Key);
		}

	/// Preprocesses macros in the input text. For each macro found in the text, macro values
	/// are generated and used to replace the macro in the text.
	/// <param name="text">Text to preprocess</param>
	/// <param name="inputFile">Image to operate on.</param>
	/// Returns the preprocessed text.
	public static string PreprocessText(string text, InputImageFile inputFile)
		{
			// Shared state must be set before any getter runs; clearing the XMP fields makes
			// GetXmpValue parse this file's packet instead of reusing one from an earlier call.
			s_current = inputFile;
	s_xmpDocument = null;
			s_xmpNamespaceManager = null;
	s_xmpError = false;

	// Getters read Image and property items, so the file is loaded here if needed; a failing Load
	// is not caught and reaches the caller, as does a null inputFile or text.
	if (!inputFile.IsLoaded)
				inputFile.Load();

	// Counter defaults of a plain number with no padding and no offset, so the named index and
	// counter macros expand to GetIndex() alone.
	s_macroIndexFormat = "{0}";
	s_filenameIndex = 0;

	// Searches run over the original text, so positions computed below stay valid while result
	// changes, and a getter runs only when its quoted name appears in that text, which avoids file
	// access and decoding for unused macros. Replace itself works on result, so text inserted by
	// an earlier macro can still be matched by a later Replace.
	StringBuilder result = new StringBuilder(text);

			/* loop for all macros */
	foreach (KeyValuePair<Macro, StringGetter> kv in ms_macros)
				if (text.IndexOf(kv.Key.QuotedName) != -1)
		result.Replace(kv.Key.QuotedName, kv.Value());

			/* special handling of counters */
			int pos = text.IndexOf(Macro.OpenFilenameMacro);
			// Visits every occurrence of the open counter marker in the original text; each search
			// restarts one character past the previous hit.
			while( pos != -1 )
			{
				if( text.Substring(pos) != Macro.CloseFilenameMacro )
				{
					// Arguments begin right after the marker, and only the bracketed form is
					// processed; other occurrences are left unchanged by this pass.
					string counterArgs = text.Substring(pos + Macro.OpenFilenameMacro.Length);
					if( counterArgs.StartsWith("[") )
					{
						// Takes the text between '[' and the first close bracket after it; with no
						// close bracket IndexOf gives -1, Substring throws, and PreprocessText
						// does not catch it.
						counterArgs = counterArgs.Substring(1, counterArgs.IndexOf(Macro.CloseFilenameBracket) - 1);
            int paramStrLen = counterArgs.Length;
						// The argument length sets the zero padding: "001" gives {0:D3}, while an
						// empty argument gives {0:D}, which pads nothing.
						s_macroIndexFormat = "{0:D" + (paramStrLen > 0 ? paramStrLen.ToString() : "") + "}";
						// The numeric argument becomes the offset: "001" gives 1, so if GetIndex()
						// returns 4 the macro expands to 005. A non-numeric argument leaves the
						// offset at 0 while its length still sets the padding.
						int.TryParse(counterArgs, out s_filenameIndex);

						// Replaces everything from the marker through the first postfix at or
						// after it, so the arguments and closing delimiters go too; Replace
						// changes every identical copy of that macro in result to the same value.
						result.Replace(text.Substring(pos, text.IndexOf(Macros.Postfix, pos) + Macros.Postfix.Length - pos), GetIndexInSequence());
					}
				}
				pos = text.IndexOf(Macro.OpenFilenameMacro, pos + 1);
			}

			/* loop for raw tag values */
			int a, b;
			// Each search continues after the last closing postfix, so every prefix and postfix
			// pair is examined once.
			int lastClosePos = 0;
			while( (a = text.IndexOf(mpref, lastClosePos)) != -1 )
			{
				// An opening prefix with no postfix after it ends the pass and leaves the rest of
				// the text unchanged.
				if( (b = text.IndexOf(mpost, a)) == -1 )
					break;
				int index;
				// Only contents that parse as plain hexadecimal become tag numbers: {{10F}} gives
				// 271 and is replaced with GetTagValue(271). A 0x prefix, spaces or other letters
				// fail the parse, and such pairs are left alone.
				if( int.TryParse(text.Substring(a + mpref.Length, b - a - mpref.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out index) )
					result.Replace(text.Substring(a, b + mpost.Length - a), GetTagValue(index));
				lastClosePos = b + mpost.Length;
			}

			return result.ToString();
		}

		/// <summary>
		/// Absolute path as resolved by FileInfo; an exception such as one for an invalid path
		/// becomes the macro value, so the watermark shows the error text instead of failing.
		/// </summary>
		private static string GetFilePath()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return fi.FullName;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// File name with its extension and no directory.
		/// </summary>
		private static string GetFileName()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return fi.Name;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// GetFileNameWithoutExtension removes only the last extension, so a.b.jpg gives a.b.
		/// </summary>
		private static string GetFileNameNoExt()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return Path.GetFileNameWithoutExtension(fi.FullName);
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Full path of the containing directory, unlike GetFolderName, which keeps only its last
		/// segment.
		/// </summary>
		private static string GetFileDir()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return fi.DirectoryName;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Only the last segment of the directory path, so photos\a.jpg gives photos.
		/// </summary>
		private static string GetFolderName()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return fi.Directory.Name;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Size in bytes without grouping; for a missing file Length throws FileNotFoundException,
		/// and its message becomes the value.
		/// </summary>
		private static string GetFileSize()
		{
			try 
			{
				FileInfo fi = new FileInfo(s_current.InputFileName);
				return fi.Length.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Pixel width of the loaded image; a null Image surfaces as the message of the resulting
		/// exception.
		/// </summary>
		private static string GetImageWidthInPixels()
		{
			try
			{
				return s_current.Image.Width.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		private static string GetImageHeightInPixels()
		{
			try
			{
				return s_current.Image.Height.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Millimetres from pixels and dots per inch: 3000 px at 300 dpi gives 3000 / (300 / 25.4)
		/// = 254.0. The value is rounded to one decimal and formatted with the current culture. A
		/// resolution of zero gives an infinite value rather than an exception.
		/// </summary>
		private static string GetImageWidthInMM()
		{
			try
			{
				return Math.Round((s_current.Image.Width / (s_current.Image.HorizontalResolution / 25.4)), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// The same millimetre conversion for height, using the vertical resolution.
		/// </summary>
		private static string GetImageHeightInMM()
		{
			try
			{
				return Math.Round((s_current.Image.Height / (s_current.Image.VerticalResolution / 25.4)), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Centimetres use 2.54 per inch, so 3000 px at 300 dpi gives 25.4.
		/// </summary>
		private static string GetImageWidthInCM()
		{
			try
			{
				return Math.Round((s_current.Image.Width / (s_current.Image.HorizontalResolution / 2.54)), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		
		/// <summary>
		/// Height in centimetres from the vertical resolution, rounded to one decimal.
		/// </summary>
		private static string GetImageHeightInCM()
		{
			try
			{
				return Math.Round((s_current.Image.Height / (s_current.Image.VerticalResolution / 2.54)), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Inches are pixels divided by dots per inch, so 3000 px at 300 dpi gives 10.
		/// </summary>
		private static string GetImageWidthInInch()
		{
			try
			{
				return Math.Round((s_current.Image.Width / s_current.Image.HorizontalResolution), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Height in inches from the vertical resolution; the float division also yields infinity
		/// for a zero resolution.
		/// </summary>
		private static string GetImageHeightInInch()
		{
			try
			{
				return Math.Round((s_current.Image.Height / s_current.Image.VerticalResolution), 1).ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Horizontal dots per inch as stored in the image, formatted with the current culture.
		/// </summary>
		private static string GetImageHorizontalRes()
		{
			try
			{
				return s_current.Image.HorizontalResolution.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Vertical dots per inch, formatted the same way.
		/// </summary>
		private static string GetImageVerticalRes()
		{
			try
			{
				return s_current.Image.VerticalResolution.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Adds the counter offset to the file's position from GetIndex() and applies the format
		/// set by the counter pass. For the named index and counter macros this is always the
		/// default {0} with no offset, because the named pass runs first.
		/// </summary>
		private static string GetIndexInSequence()
		{
			try
			{
				return string.Format(s_macroIndexFormat, s_filenameIndex + s_current.GetIndex());
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Short time pattern of the current culture.
		/// </summary>
		private static string GetCurrentTime()
		{
			return DateTime.Now.ToShortTimeString();
		}

		/// <summary>
		/// Short date pattern of the current culture.
		/// </summary>
		private static string GetCurrentDate()
		{
			return DateTime.Now.ToShortDateString();
		}

		private static string GetCurrentDateLong()
		{
			return DateTime.Now.ToLongDateString();
		}

		private static string GetCurrentYear()
		{
			// Four-digit year of the local clock.
			return DateTime.Now.ToString("yyyy");
		}

		private static string GetCurrentMonthShort()
		{
			// The % makes M a single-character custom format, giving the month without a leading
			// zero; a bare M would be the month-day standard pattern.
			return DateTime.Now.ToString("%M");
		}

		private static string GetCurrentMonth()
		{
			// Two-digit month, so 7 becomes 07.
			return DateTime.Now.ToString("MM");
		}

		private static string GetCurrentDayShort()
		{
			// The % makes d a custom day without a leading zero; a bare d would be the short date
			// pattern.
			return DateTime.Now.ToString("%d");
		}

		private static string GetCurrentDay()
		{
			// Two-digit day of the month.
			return DateTime.Now.ToString("dd");
		}

		private static string GetCurrentMonthLong()
		{
			// Abbreviated month name from the current culture, such as Jul in English.
			return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(DateTime.Now.Month);
		}

		private static string GetCurrentDayLong()
		{
			// Returns the full month name of the current culture for the current month.
			return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
		}

		private static string GetCurrentDayOfWeekLong()
		{
			// Full weekday name in the current culture.
			return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Now.DayOfWeek);
		}

		private static string GetCurrentHour24Long()
		{
			// Two-digit 24-hour value, so 7 PM gives 19.
			return DateTime.Now.ToString("HH");
		}

		private static string GetCurrentHour24()
		{
			// Uses the same HH pattern, so 7 AM gives 07.
			return DateTime.Now.ToString("HH");
		}

		private static string GetCurrentMinutesLong()
		{
			return DateTime.Now.ToString("mm");
		}

		private static string GetCurrentSecondsLong()
		{
			return DateTime.Now.ToString("ss");
		}

		/// <summary>
		/// Fixed English markers whatever the culture; hour 12 and later give PM.
		/// </summary>
		private static string GetCurrentAMPM()
		{
			DateTime dtime = DateTime.Now;
			if (dtime.Hour >= 12)
				return "PM";
			else
				return "AM";
		}

		/// <summary>
		/// Formats the short time of the date and time held as ASCII text in item 0x9003, shaped as
		/// year:month:day hour:minute:second.
		/// </summary>
		private static string GetExifTime()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					// Set before parsing, so once an item exists a parse failure leaves the result
					// empty instead of triggering the file-time fallback.
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					// Trailing NUL terminators must be removed before splitting, or the last part
					// would not parse as an integer.
					strDate = strDate.Trim(new char[]{'\0'});
					// Splitting on colons and spaces with a limit of six turns a:b:c d:e:f into
					// six parts, and extra text stays in the sixth; fewer parts make the indexing
					// throw, which the empty catch swallows.
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime tDate = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
							int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					
					result = tDate.ToShortTimeString();
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					// Fallback used only when no item is returned or the lookup throws before the
					// flag is set.
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToShortTimeString();
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;
		}

		/// <summary>
		/// Short date of the same parsed value, with the same fallback rules.
		/// </summary>
		private static string GetExifDate()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime tDate = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					
					result = tDate.ToShortDateString();
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToShortDateString();
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;
		}

		/// <summary>
		/// Long date of the parsed value, falling back to the file's last write time.
		/// </summary>
		private static string GetExifDateLong()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime tDate = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					
					result = tDate.ToLongDateString();
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToLongDateString();
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the year part as stored, without building a DateTime, so only a missing part can
		/// fail.
		/// </summary>
		private static string GetExifYear()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					result = aDateParts[0];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("yyyy");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifMonthShort()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// int.Parse removes a leading zero, so 07 becomes 7; non-numeric text throws
					// and leaves the result empty.
					result = int.Parse(aDateParts[1]).ToString();
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("%M");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifMonth()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Month part as stored, keeping any leading zero.
					result = aDateParts[1];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("MM");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifDayShort()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Day part without a leading zero, using the same int.Parse round-trip.
					result = int.Parse(aDateParts[2]).ToString();
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("%d");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifDay()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Day part as stored.
					result = aDateParts[2];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("dd");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifMonthLong()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Abbreviated month name of the current culture; a month outside 1 to 13 makes
					// GetAbbreviatedMonthName throw, leaving the result empty.
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(int.Parse(aDateParts[1]));
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(fi.LastWriteTime.Month);
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifDayLong()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Returns the full month name for the stored month.
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(int.Parse(aDateParts[1]));
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(fi.LastWriteTime.Month);
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifDayOfWeek()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime tDate = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					
					// The weekday comes from the full parsed date, so an impossible date such as a
					// day 31 in a 30-day month throws and leaves the result empty.
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(tDate.DayOfWeek);
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(fi.LastWriteTime.DayOfWeek);
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifHour24Long()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Builds a DateTime with a fixed year, month and day only to format the parsed
					// hour with two digits, so 7 becomes 07; an invalid minute also makes this
					// throw.
					DateTime tDate = new DateTime(2008, 1, 1, int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), 0);
					result = tDate.ToString("HH");
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("HH");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifHour24()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Hour part as stored, with no padding or validation.
					result = aDateParts[3];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("HH");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifMinutesLong()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Minute part as stored.
					result = aDateParts[4];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("mm");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifSecondsLong()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Second part as stored; any text beyond the sixth separator stays in it.
					result = aDateParts[5];
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					result = fi.LastWriteTime.ToString("ss");
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		private static string GetExifAMPM()
		{
			string result = "";
			bool bExifDataPresent = false;

			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					bExifDataPresent = true;

					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime dtime = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					// Hours 12 to 23 give PM and the rest AM, in English whatever the culture.
					if (dtime.Hour >= 12)
						result = "PM";
					else
						result = "AM";
				}
			}
			catch(Exception)
			{
			}

			if (!bExifDataPresent)
			{
				try
				{
					FileInfo fi = new FileInfo(s_current.InputFileName);
					if (fi.LastWriteTime.Hour >= 12)
						result = "PM";
					else
						result = "AM";
				}
				catch (Exception e)
				{
					result = e.Message;
				}
			}
			return result;		
		}

		/// <summary>
		/// Returns the whole trimmed text of item 0x9003 with no parsing and no file-time fallback;
		/// an ArgumentException gives an empty string, and other exceptions give their message.
		/// </summary>
		private static string GetExifOrigTime()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigYear()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Year text as stored; a value without separators still yields the whole text
					// here.
					result = aDateParts[0];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigMonthShort()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// A non-numeric month raises FormatException, so the value becomes its message
					// rather than an empty string.
					result = int.Parse(aDateParts[1]).ToString();
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigMonth()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Month text as stored; a value with fewer than two parts throws
					// IndexOutOfRangeException, whose message becomes the value.
					result = aDateParts[1];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigDayShort()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Day without a leading zero; non-numeric text gives the FormatException
					// message.
					result = int.Parse(aDateParts[2]).ToString();
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigDay()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					result = aDateParts[2];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigMonthLong()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// A month outside 1 to 13 throws ArgumentOutOfRangeException, an
					// ArgumentException, so the result is empty.
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(int.Parse(aDateParts[1]));
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigDayLong()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Returns the full month name for the stored month, with the same error
					// mapping.
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(int.Parse(aDateParts[1]));
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigDayOfWeek()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					// Impossible date combinations throw ArgumentOutOfRangeException and give an
					// empty string, while non-numeric parts give the FormatException message.
					DateTime tDate = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));
					
					result = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(tDate.DayOfWeek);
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigHour24Long()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// The fixed day only lets DateTime reformat the hour with two digits; the
					// minute is validated as well.
					DateTime tDate = new DateTime(2008, 1, 1, int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), 0);
					result = tDate.ToString("HH");
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigHour24()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Hour text exactly as stored.
					result = aDateParts[3];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigMinutesLong()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Minute text exactly as stored.
					result = aDateParts[4];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigSecondsLong()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					
					// Second text exactly as stored.
					result = aDateParts[5];
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifOrigAMPM()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9003);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					strDate = strDate.Trim(new char[]{'\0'});
					string[] aDateParts = strDate.Split(new char[] {':', ' '}, 6);
					DateTime dtime = new DateTime(int.Parse(aDateParts[0]), int.Parse(aDateParts[1]), int.Parse(aDateParts[2]), 
						int.Parse(aDateParts[3]), int.Parse(aDateParts[4]), int.Parse(aDateParts[5]));

					// A parsed hour of 12 or more gives PM.
					if (dtime.Hour >= 12)
						result = "PM";
					else
						result = "AM";
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		/// <summary>
		/// Item 0x0320 decoded as ASCII with trailing NULs removed; ASCII decoding turns bytes
		/// above 127 into '?', and the variable name strDate holds any text here.
		/// </summary>
		private static string GetExifTitle()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0320);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifDescription()
		{
			string result = "";
			try
			{
				// Item 0x010e as ASCII text, using the same decoding and error mapping as the
				// title.
				PropertyItem pi = s_current.GetPropertyItem(0x010e);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifAuthor()
		{
			string result = "";
			try
			{
				// Item 0x013B as ASCII text.
				PropertyItem pi = s_current.GetPropertyItem(0x013B);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifTagCopyright()
		{
			string result = "";
			try
			{
				// Item 0x8298 as ASCII text; only NULs are trimmed, so embedded NULs between
				// strings stay in the result.
				PropertyItem pi = s_current.GetPropertyItem(0x8298);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifCompany()
		{
			string result = "";
			try
			{
				// Item 0x010F as ASCII text.
				PropertyItem pi = s_current.GetPropertyItem(0x010F);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifModel()
		{
			string result = "";
			try
			{
				// Item 0x0110 as ASCII text.
				PropertyItem pi = s_current.GetPropertyItem(0x0110);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifExposureTime()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x829A);
				if (pi != null)
				{
					// The value is split into halves, the first as numerator and the second as
					// denominator; with the usual 8 bytes, 01 00 00 00 64 00 00 00 gives 1 and
					// 100. Any other length gives halves that ReadUInt32 maps to 0.
					byte[] numerator = new byte[pi.Len >> 1];
					byte[] denominator = new byte[pi.Len >> 1];
					System.Array.Copy(pi.Value, 0, numerator, 0, pi.Len >> 1);
					System.Array.Copy(pi.Value, pi.Len >> 1, denominator, 0, pi.Len >> 1);

					uint ON = Macros.ReadUInt32(numerator);
					uint OD = Macros.ReadUInt32(denominator);

					Fraction f = new Fraction(ON, OD);

					// The final text depends on Fraction.Format with a null format argument.
					result = f.Format(null);
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifExposureProgram()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x8822);
				if (pi != null)
				{
					// ReadUInt16 returns 0 unless the value is exactly two bytes, so a malformed
					// value maps to Not defined.
					switch (Macros.ReadUInt16(pi.Value))
					{
						case 0:
							result = "Not defined";
							break;
						case 1:
							result = "Manual";
							break;
						case 2:
							result = "Normal program";
							break;
						case 3:
							result = "Aperture priority";
							break;
						case 4:
							result = "Shutter priority";
							break;
						case 5:
							result = "Creative program (biased toward depth of field)";
							break;
						case 6:
							result = "Action program (biased toward fast shutter speed)";
							break;
						case 7:
							result = "Portrait mode (for closeup photos with the background out of focus";
							break;
						case 8:
							result = "Landscape mode (for landscape photos with the background in focus";
							break;
						default:
							result = "Unknown";
							break;
					}
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifExposureBiasValue()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9204);
				if (pi != null)
				{
					byte[] numerator = new byte[pi.Len >> 1];
					byte[] denominator = new byte[pi.Len >> 1];
					System.Array.Copy(pi.Value, 0, numerator, 0, pi.Len >> 1);
					System.Array.Copy(pi.Value, pi.Len >> 1, denominator, 0, pi.Len >> 1);

					uint ON = Macros.ReadUInt32(numerator);
					uint OD = Macros.ReadUInt32(denominator);

					// Unchecked casts reinterpret the unsigned words as signed, so 0xFFFFFFFF
					// becomes -1 and negative bias values keep their sign; the result uses the
					// current culture.
					Fraction f = new Fraction(unchecked((int)ON), unchecked((int)OD));
					result = f.Evaluate().ToString();
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifCompression()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0103);
				if (pi != null)
				{
					// Codes 6 and 7 both map to JPEG and 9 and 10 to JBIG; unlisted codes, and
					// values read as 0 because they are not two bytes long, give Unknown.
					switch (Macros.ReadUInt16(pi.Value))
					{
						case 1:
							result = "Uncompressed";
							break;
						case 2:
							result = "Modified Huffman";
							break;
						case 32773:
							result = "PackBits";
							break;
						case 3:
							result = "Fax compression";
							break;
						case 4:
							result = "Fax compression";
							break;
						case 5:
							result = "LZW";
							break;
						case 6:
						case 7:
							result = "JPEG";
							break;
						case 8: 
							result = "Deflate";
							break;
						case 9:
						case 10:
							result = "JBIG";
							break;
						default:
							result = "Unknown";
							break;
					}
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifSoftware()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0131);
				if (pi != null)
				{
					string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifISOSpeedRatings()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x8827);
				if (pi != null)
				{
					// A value holding more than one 16-bit entry is not two bytes long, so
					// ReadUInt16 returns 0 and the text is 0.
					result = Macros.ReadUInt16(pi.Value).ToString();
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifMeteringMode()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9207);
				if (pi != null)
				{
					// Zero, unlisted codes and malformed values all give Unknown.
					switch(Macros.ReadUInt16(pi.Value))
					{
						case 0:
							result = "Unknown";
							break;
						case 1:
							result = "Average";
							break;
						case 2:
							result = "CenterWeightedAverage";
							break;
						case 3:
							result = "Spot";
							break;
						case 4:
							result = "MultiSpot";
							break;
						case 5:
							result = "Pattern";
							break;
						case 6:
							result = "Partial";
							break;
						default:
							result = "Unknown";
							break;
							
					}
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifFlash()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9209);
				if (pi != null)
				{
					// Unlisted codes give Unknown., and a value that is not exactly two bytes
					// reads as 0, giving Flash did not fire.
					switch(Macros.ReadUInt16(pi.Value))
					{
						case 0x0:
							result = "Flash did not fire.";
							break;
						case 0x1:
							result = "Flash fired.";
							break;
						case 0x5:
							result = "Flash fired, strobe return light not detected.";
							break;
						case 0x7:
							result = "Flash fired, strobe return light detected.";
							break;
						case 0x9:
							result = "Flash fired, compulsory flash mode.";
							break;
						case 0xd:
							result = "Flash fired, compulsory flash mode, return light not detected.";
							break;
						case 0xf:
							result = "Flash fired, compulsory flash mode, return light detected.";
							break;
						case 0x10:
							result = "Flash did not fire, compulsory flash mode.";
							break;
						case 0x18:
							result = "Flash did not fire, auto mode.";
							break;
						case 0x19:
							result = "Flash fired, auto mode.";
							break;
						case 0x1d:
							result = "Flash fired, auto mode, return light not detected.";
							break;
						case 0x1f:
							result = "Flash fired, auto mode, return light detected.";
							break;
						case 0x20:
							result = "No flash function.";
							break;
						case 0x41:
							result = "Flash fired, red-eye reduction mode.";
							break;
						case 0x45:
							result = "Flash fired, red-eye reduction mode, return light not detected.";
							break;
						case 0x47:
							result = "Flash fired, red-eye reduction mode, return light detected.";
							break;
						case 0x49:
							result = "Flash fired, compulsory flash mode, red-eye reduction mode.";
							break;
						case 0x4d:
							result = "Flash fired, compulsory flash mode, red-eye reduction mode, return light not detected.";
							break;
						case 0x4f:
							result = "Flash fired, compulsory flash mode, red-eye reduction mode, return light detected.";
							break;
						case 0x59:
							result = "Flash fired, auto mode, red-eye reduction mode.";
							break;
						case 0x5d:
							result = "Flash fired, auto mode, return light not detected, red-eye reduction mode.";
							break;
						case 0x5f:
							result = "Flash fired, auto mode, return light detected, red-eye reduction mode.";
							break;
						default:
							result = "Unknown.";
							break;
					}				
				}
			}			
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}

			return result;
		}

		private static string GetExifFocalLen()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x920A);
				if (pi != null)
				{
					byte[] numerator = new byte[pi.Len >> 1];
					byte[] denominator = new byte[pi.Len >> 1];
					System.Array.Copy(pi.Value, 0, numerator, 0, pi.Len >> 1);
					System.Array.Copy(pi.Value, pi.Len >> 1, denominator, 0, pi.Len >> 1);

					uint ON = Macros.ReadUInt32(numerator);
					uint OD = Macros.ReadUInt32(denominator);

					Fraction f = new Fraction(ON, OD);
					// en-US formatting keeps a period as the decimal separator whatever the
					// current culture.
					result = f.Evaluate().ToString(CultureInfo.CreateSpecificCulture("en-US"));
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}

			return result;
		}

		private static string GetExifFNumber()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x829D);
				if (pi != null)
				{
					byte[] numerator = new byte[pi.Len >> 1];
					byte[] denominator = new byte[pi.Len >> 1];
					System.Array.Copy(pi.Value, 0, numerator, 0, pi.Len >> 1);
					System.Array.Copy(pi.Value, pi.Len >> 1, denominator, 0, pi.Len >> 1);

					uint ON = Macros.ReadUInt32(numerator);
					uint OD = Macros.ReadUInt32(denominator);

					Fraction f = new Fraction(ON, OD);

					// The aperture ratio is evaluated and formatted with en-US rules, so 28 over
					// 10 gives 2.8.
					result = f.Evaluate().ToString(CultureInfo.CreateSpecificCulture("en-US"));
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetExifUserComment()
		{
			string result = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x9286);
				if (pi != null)
				{
					// the first 8 bytes name the character code; the comment follows them
					string strDate = pi.Value.Length > 8 ? System.Text.Encoding.ASCII.GetString(pi.Value, 8, pi.Value.Length - 8) : "";
					result = strDate.Trim(new char[]{'\0'});
				}
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		/// <summary>
		/// Builds latitude and then longitude, each as degrees, minutes and seconds followed by the
		/// reference text from its companion item; a part is left out when its item is not returned
		/// or its bytes are too short.
		/// </summary>
		private static string GetExifTagCoords()
		{
			string result = "";
			string latitudeRef = "";
			try
			{
				// A missing or unreadable reference leaves it empty, because the bare catch
				// swallows every exception.
				PropertyItem pi = s_current.GetPropertyItem(0x0001);
				if (pi != null)
				{
					string strRef = System.Text.Encoding.ASCII.GetString(pi.Value);
					latitudeRef = strRef.Trim(new char[]{'\0'});
				}
			}
			catch
			{
			}
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0002);
				if (pi != null)
				{
					// The value holds three 8-byte rationals: degrees at 0, minutes at 8 and 12,
					// and seconds at 16 and 20. The degrees denominator at 4 is not read, so the
					// degrees numerator is used as is.
					byte[] degrees = new byte[4];
					byte[] minutes = new byte[4];
					byte[] minutesDen = new byte[4];
					byte[] secondsNum = new byte[4];
					byte[] secondsDen = new byte[4];
					System.Array.Copy(pi.Value, 0, degrees, 0, 4);
					System.Array.Copy(pi.Value, 8, minutes, 0, 4);
					System.Array.Copy(pi.Value, 12, minutesDen, 0, 4);
					System.Array.Copy(pi.Value, 16, secondsNum, 0, 4);
					System.Array.Copy(pi.Value, 20, secondsDen, 0, 4);

					double deg = Macros.ReadUInt32(degrees);
					// Minutes keep their fraction, so 51 over 2 gives 25.5; the cast to double
					// avoids integer division.
					double min = (double)Macros.ReadUInt32(minutes) / Macros.ReadUInt32(minutesDen);
					double secN = Macros.ReadUInt32(secondsNum);
					double secD = Macros.ReadUInt32(secondsDen);

					// Degrees 10, minutes 20 over 1, seconds 3050 over 100 and reference N yield
					// 10°20'30.5"N, with seconds shown to at most two decimals. A value shorter
					// than 24 bytes makes Array.Copy throw ArgumentException, which drops the
					// latitude.
					result = result + string.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0}\u00b0{1}'{2:0.##}\"{3}", deg, min, secN / secD, latitudeRef);
				}
			}
			catch(ArgumentException)
			{
			}
			catch (Exception e)
			{
				// Other exceptions append their message, which then comes before any longitude
				// text.
				result += e.Message;
			}

			string longitudeRef = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0003);
				if (pi != null)
				{
					string strRef = System.Text.Encoding.ASCII.GetString(pi.Value);
					longitudeRef = strRef.Trim(new char[]{'\0'});
				}
			}
			catch
			{
			}
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(0x0004);
				if (pi != null)
				{
					byte[] degrees = new byte[4];
					byte[] minutes = new byte[4];
					byte[] minutesDen = new byte[4];
					byte[] secondsNum = new byte[4];
					byte[] secondsDen = new byte[4];
					System.Array.Copy(pi.Value, 0, degrees, 0, 4);
					System.Array.Copy(pi.Value, 8, minutes, 0, 4);
					System.Array.Copy(pi.Value, 12, minutesDen, 0, 4);
					System.Array.Copy(pi.Value, 16, secondsNum, 0, 4);
					System.Array.Copy(pi.Value, 20, secondsDen, 0, 4);

					double deg = Macros.ReadUInt32(degrees);
					double min = (double)Macros.ReadUInt32(minutes) / Macros.ReadUInt32(minutesDen);
					double secN = Macros.ReadUInt32(secondsNum);
					double secD = Macros.ReadUInt32(secondsDen);

					// Longitude follows after a space; all of its exceptions are swallowed, so a
					// failure leaves only the latitude part.
					result = result + string.Format(CultureInfo.CreateSpecificCulture("en-US"), " {0}\u00b0{1}'{2:0.##}\"{3}", deg, min, secN / secD, longitudeRef);
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Formats the item chosen by number in the raw tag pass according to its type code;
		/// unlisted types give an empty string, and both exception branches return the message.
		/// </summary>
		private static string GetTagValue(int tag)
		{
			string asResult = "";
			try
			{
				PropertyItem pi = s_current.GetPropertyItem(tag);
				if (pi != null)
				{
					short t = pi.Type;	
					switch (t)
					{
						case PropertyTagTypeByte:
							// Byte values appear as hex, such as 0x01,0x02.
							asResult = FormatByteList(pi.Value);
							break;
						case PropertyTagTypeASCII:
							string strDate = System.Text.Encoding.ASCII.GetString(pi.Value);
							// ASCII values have trailing NULs removed, as in the named text
							// getters.
							asResult = strDate.Trim(new char[]{'\0'});
							break;
						case PropertyTagTypeShort:
							// Short values are read as signed 16-bit, so FF FF shows as -1.
							asResult = FormatIntegerList(pi.Value,2);
							break;
						case PropertyTagTypeLong:
							// Long values go through ReadInt32, so values above int.MaxValue show
							// as negative.
							asResult = FormatIntegerList(pi.Value,4);
							break;
						case PropertyTagTypeRational:
							// Rational values come out as raw numerator and denominator words, so
							// 1/100 gives 1,100.
							asResult = FormatIntegerList(pi.Value,4);
							break;
						case PropertyTagTypeSByte:
							asResult = FormatByteList(pi.Value);
							break;
						case PropertyTagTypeUndefined:
							// Undefined data is read as 4-byte integers, so a length not divisible
							// by 4 makes FormatIntegerList throw, and the message becomes the
							// value.
							asResult = FormatIntegerList(pi.Value,4);
							break;
						case PropertyTagTypeSRational:
							asResult = FormatIntegerList(pi.Value,4);
							break;
					}
				}				
			}
			catch (ArgumentException e)
			{
				asResult = e.Message;
			}
			catch (Exception e)
			{
				asResult = e.Message;
			}
			return asResult;
		}

		private static string GetXmpAuthor()
		{
			string result = "";

			try
			{
				result = GetXmpValue("{xmp}:creator");
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetXmpCreationTool()
		{
			string result = "";
			try
			{
				result = GetXmpValue("{xmp}:CreatorTool");
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetXmpDescription()
		{
			string result = "";
			try
			{
				result = GetXmpValue("{xmp}:Description");
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetXmpWebStatement()
		{
			string result = "";
			try
			{
				result = GetXmpValue("{xmp}:WebStatement");
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		private static string GetXmpTitle()
		{
			string result = "";
			try
			{
				result = GetXmpValue("{xmp}:title");
			}
			catch(ArgumentException)
			{
				result = "";
			}
			catch (Exception e)
			{
				result = e.Message;
			}
			return result;
		}

		/// <summary>
		/// Returns the inner texts of all matching nodes joined by single spaces, loading the XMP
		/// packet from the raw file on first use in a PreprocessText call. It returns null once an
		/// earlier attempt in the same call has recorded an error, and an empty string when nothing
		/// matches.
		/// </summary>
		private static string GetXmpValue(string val)
		{
			string sres = string.Empty;

			if (s_xmpError)
				return null;

			if (s_xmpDocument == null)
			{
				// Without a file name no parse is attempted and nothing is cached, so each later
				// call checks again and returns an empty string.
				if (s_current != null && !string.IsNullOrEmpty(s_current.InputFileName))
				{
					string strData;
					// The whole file is read as text with StreamReader's default encoding; the
					// packet markers are plain ASCII, so they survive decoding even inside binary
					// image data.
					using (StreamReader sr = new StreamReader(s_current.InputFileName))
					{
						strData = sr.ReadToEnd();
					}

					// First form: from <?xpacket to the first ?> anywhere in the data, with xmpMM
					// as the prefix for the xap/1.0 namespace.
					int headerStartPos = strData.IndexOf("<?xpacket");
					int headerEndPos = -1;
					if (headerStartPos != -1)
					{
						headerEndPos = strData.IndexOf("?>");
						if (headerEndPos != -1)
						{
							headerEndPos += "?>".Length;
							s_xmpMm = "xmpMM";
						}
					}
					// Second form, tried when the first is incomplete: an x:xmpmeta element
					// through its closing tag, with MM as that prefix.
					if (headerStartPos == -1 || headerEndPos == -1)
					{
						headerStartPos = strData.IndexOf("<x:xmpmeta");
						if (headerStartPos != -1)
						{
							headerEndPos = strData.IndexOf("</x:xmpmeta>");
							if (headerEndPos != -1)
							{
								headerEndPos += "</x:xmpmeta>".Length;
								s_xmpMm = "MM";
							}
						}
					}
					if (headerStartPos != -1 && headerEndPos != -1)
					{
						// The slice is taken from the original string, so it keeps any text
						// between the two markers.
						string strXmpData = strData.Substring(headerStartPos, headerEndPos - headerStartPos);

						s_xmpDocument = new XmlDocument();
						// With a null XmlResolver, loading does not fetch external resources the
						// packet refers to.
						s_xmpDocument.XmlResolver = null;
						try
						{
							s_xmpDocument.LoadXml(strXmpData);

							// Registers the prefixes used by the XPath query below; s_xmpMm must
							// already be chosen, because it is bound here.
							s_xmpNamespaceManager = new XmlNamespaceManager(s_xmpDocument.NameTable);
							s_xmpNamespaceManager.AddNamespace("x", "adobe:ns:meta/");
							s_xmpNamespaceManager.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
							s_xmpNamespaceManager.AddNamespace(s_xmpMm, "http://ns.adobe.com/xap/1.0/");
							s_xmpNamespaceManager.AddNamespace("xapMM", "http://ns.adobe.com/xap/1.0/mm/");
							s_xmpNamespaceManager.AddNamespace("xapRights", "http://ns.adobe.com/xap/1.0/rights/");
							s_xmpNamespaceManager.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
						}
						catch
						{
							// A packet that fails to load disables XMP for the rest of this call,
							// so further XMP macros return null without rereading the file.
							s_xmpDocument = null;
							s_xmpNamespaceManager = null;
							s_xmpError = true;
						}
					}
					else
						s_xmpError = true;
				}
			}
			if (!s_xmpError && s_xmpDocument != null)
			{
				// Matches the property under any rdf:Description inside rdf:RDF anywhere in the
				// document, using the prefix chosen for the packet form.
				string p = "//rdf:RDF/rdf:Description/" + s_xmpMm + ":" + val;

				XmlNodeList list = s_xmpDocument.SelectNodes(p, s_xmpNamespaceManager);
				if (list != null)
				{
					foreach (XmlNode node in list)
					{
						// Separators go only between values, so a single match has no leading
						// space.
						if (!string.IsNullOrEmpty(sres))
							sres += " ";
						sres += node.InnerText;
					}
				}
			}

			return sres;
		}

		/// <summary>
		/// Little-endian, so bytes 01 02 give 0x0201 = 513. Any array not exactly two bytes long
		/// gives 0 rather than an error, and the code-table getters map that through their 0 or
		/// default cases.
		/// </summary>
		internal static ushort ReadUInt16(byte[] Bytes)
		{
			if (Bytes.Length != 2)
				return 0;
			else
				return System.Convert.ToUInt16((Bytes[1] << 8) | Bytes[0]);
		}

		/// <summary>
		/// Same byte order, read as signed, so FF FF gives -1.
		/// </summary>
		internal static short ReadInt16(byte[] Bytes)
		{
			if (Bytes.Length != 2)
				return 0;
			else
				return unchecked((short)((Bytes[1] << 8) | Bytes[0]));
		}

		/// <summary>
		/// Little-endian 32-bit, so 64 00 00 00 gives 100; unchecked keeps values with the top bit
		/// set, and FF FF FF FF gives 4294967295.
		/// </summary>
		internal static uint ReadUInt32(byte[] Bytes)
		{
			if (Bytes.Length != 4)
				return 0;
			else
				return unchecked((uint)((Bytes[3] << 24) | (Bytes[2] << 16) | (Bytes[1] << 8) | Bytes[0]));
		}

		/// <summary>
		/// The shifted int already carries the sign, so FF FF FF FF gives -1; arrays not four bytes
		/// long give 0.
		/// </summary>
		internal static int ReadInt32(byte[] Bytes)
		{
			if (Bytes.Length != 4)
				return 0;
			else
				return System.Convert.ToInt32((Bytes[3] << 24) | (Bytes[2] << 16) | (Bytes[1] << 8) | Bytes[0]);
		}

		/// <summary>
		/// Reads consecutive integers of nCountBytes bytes and joins them with commas, so 01 00 02
		/// 00 with size 2 gives 1,2. A length not divisible by the size makes Array.Copy throw
		/// ArgumentException on the last partial entry, and an empty array gives an empty string. A
		/// size of 1 appends each byte as a decimal number.
		/// </summary>
		internal static string FormatIntegerList(byte[] Bytes, int nCountBytes)
		{
			StringBuilder sb = new StringBuilder();
			int bPos = 0;
			while (bPos < Bytes.Length)
			{
				switch (nCountBytes)
				{
					case 2:
						byte[] bits = new byte[2];
						System.Array.Copy(Bytes, bPos, bits, 0, 2);
						sb.Append(ReadInt16(bits));
						break;
					
					case 4:
						byte[] bitl = new byte[4];
						System.Array.Copy(Bytes, bPos, bitl, 0, 4);
						sb.Append(ReadInt32(bitl));
						break;
					
					default:
						sb.Append(Bytes[bPos]);
						break;
				}
				// A comma follows every entry, and TrimEnd removes the final one.
				sb.Append(',');
				bPos = bPos + nCountBytes;
			}
			return sb.ToString().TrimEnd(new char[]{','});
		}

		/// <summary>
		/// Writes each byte as lowercase two-digit hex with a 0x prefix, comma separated, so 0A FF
		/// gives 0x0a,0xff; an empty array gives an empty string.
		/// </summary>
		internal static string FormatByteList(byte[] Bytes)
		{
			StringBuilder sb = new StringBuilder();
			int bPos = 0;
			while (bPos < Bytes.Length)
			{
				sb.Append(string.Format("0x{0}", Bytes[bPos].ToString("x2")));
				if (bPos < Bytes.Length - 1)
					sb.Append(',');
				bPos = bPos + 1;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Type codes compared with PropertyItem.Type in GetTagValue; any code not listed here
		/// falls through that switch and yields an empty string.
		/// </summary>
		private const short PropertyTagTypeByte = 1;
		private const short PropertyTagTypeASCII = 2;
		private const short PropertyTagTypeShort = 3;
		private const short PropertyTagTypeLong = 4;
		private const short PropertyTagTypeRational = 5;
		private const short PropertyTagTypeSByte = 6;
		private const short PropertyTagTypeUndefined = 7;
		private const short PropertyTagTypeSRational = 10;
	}
}
