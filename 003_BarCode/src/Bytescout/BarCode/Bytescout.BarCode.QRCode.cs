using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Bytescout.BarCode;

namespace Bytescout.BarCode
{
	//
	// Summary:
	//     Represents an exception that is thrown when barcode cannot be saved.
	public class BarcodeException : Exception
	{
		//
		// Summary:
		//     Constructs new instance of Bytescout.BarCode.BarcodeException
		public BarcodeException(string message)
			: base(message)
		{
		}

		//
		// Summary:
		//     Constructs new instance of Bytescout.BarCode.BarcodeException
		public BarcodeException(string message, Exception internalException)
			: base(message, internalException)
		{
		}
	}
}

namespace Bytescout.BarCode
{
	//
	// Summary:
	//     Represents an exception that is thrown when barcode reading profile is invalid
	public class BarcodeProfileException : BarcodeException
	{
		//
		// Summary:
		//     Constructs new instance of Bytescout.BarCode.BarcodeProfileException
		public BarcodeProfileException(string message)
			: base(message)
		{
		}

		//
		// Summary:
		//     Constructs new instance of Bytescout.BarCode.BarcodeProfileException
		public BarcodeProfileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}

namespace Bytescout.BarCode
{
	//
	// Summary:
	//     Provides information about the license - its type, content, etc.
	public class LicenseInfo
	{
		private string licenseType;

		private string updatesExpireOn;

		private string limitType;

		private string limitTerm;

		private long limit;

		private long remainder;

		private string licenseKey;

		private string dllVersion;

		private string hardwareId;

		//
		// Summary:
		//     Type of the license. Can be "Trial", "SingleSite", "MultiSite", "WideRedistribution",
		//     "ExtendedRedistribution".
		public string LicenseType
		{
			get
			{
				return licenseType;
			}
			internal set
			{
				licenseType = value;
			}
		}

		//
		// Summary:
		//     Indicates the date on which product updates subscription expires.
		public string UpdatesExpireOn
		{
			get
			{
				return updatesExpireOn;
			}
			internal set
			{
				updatesExpireOn = value;
			}
		}

		//
		// Summary:
		//     Indicates the type of encoding operation limit this license prescribes. Empty
		//     in most cases.
		public string LimitType
		{
			get
			{
				return limitType;
			}
			internal set
			{
				limitType = value;
			}
		}

		//
		// Summary:
		//     Indicates the term of the encoding limit specified in LimitType property. Empty
		//     in most cases.
		public string LimitTerm
		{
			get
			{
				return limitTerm;
			}
			internal set
			{
				limitTerm = value;
			}
		}

		//
		// Summary:
		//     Indicates the limit on encoding operations this license prescribes. Zero value
		//     means unlimited.
		public long Limit
		{
			get
			{
				return limit;
			}
			internal set
			{
				limit = value;
			}
		}

		//
		// Summary:
		//     Indicates the remaining number of operations available. Negative value means
		//     unlimited.
		public long Remainder
		{
			get
			{
				return remainder;
			}
			internal set
			{
				remainder = value;
			}
		}

		//
		// Summary:
		//     The license key this license refers to.
		public string LicenseKey
		{
			get
			{
				return licenseKey;
			}
			internal set
			{
				licenseKey = value;
			}
		}

		//
		// Summary:
		//     The version of the loaded library's DLL file.
		public string DLLVersion
		{
			get
			{
				return dllVersion;
			}
			internal set
			{
				dllVersion = value;
			}
		}

		//
		// Summary:
		//     The MD5-digest calculated over hardware parameters. Stored in license statement
		//     so that to check that license key is used on a specific machine.
		public string HardwareID
		{
			get
			{
				return hardwareId;
			}
			internal set
			{
				hardwareId = value;
			}
		}

		//
		// Summary:
		//     Returns LicenseInfo in string representation.
		public override string ToString()
		{
			return string.Format("License Type = {0}\r\nUpdates expire on = {1}\r\nLimit type = {2}\r\nLimit term = {3}\r\nOperation Limit = {4}\r\nOperations Remainder = {5}\r\nLicense Code = {6}\r\nDLL Version = {7}\r\nHardware ID = {8}", LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
		}
	}
}

internal static class Md5Hasher
{
	[ThreadStatic]
	private static MD5 md5;

	public static string HashToHex(string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!string.IsNullOrEmpty(text))
		{
			if (md5 == null)
			{
				md5 = MD5.Create();
			}
			byte[] array = md5.ComputeHash(Encoding.Default.GetBytes(text));
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				stringBuilder.Append(((int)b).ToString(""));
			}
		}
		return stringBuilder.ToString();
	}
}

namespace Bytescout.BarCode
{
	//
	// Summary:
	//     Defines the margins of the barcode in pixels
	//     left, right, top, and bottom margins
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : ICloneable, INotifyChanged
	{
		private int left;

		private int top;

		private int right;

		private int bottom;

		//
		// Summary:
		//     Fires on Margin Changed event.
		public event EventHandler Changed;

		protected virtual void FireChanged(object sender)
		{
			if (Changed != null)
			{
				Changed(sender, null);
			}
		}

		//
		// Summary:
		//     Constructs a new instance of Bytescout.BarCode.Margins
		public Margins()
		{
		}

		//
		// Summary:
		//     Constructs a new instance of Bytescout.BarCode.Margins and sets the
		//     left, top, right, bottom margin values.
		public Margins(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		//
		// Summary:
		//     Constructs a new instance of Bytescout.BarCode.Margins and sets the
		//     left, top, right, bottom margin values by parsing a string of the form [Left;Top;Right;Bottom].
		public Margins(string value)
		{
			string[] array = value.Split(new char[3]
			{
			'[',
			']',
			';'
			});
			if (array.Length == 6 && array[0].Length == 0 && array[5].Length == 0)
			{
				Left = ParseInt(array[1]);
				Top = ParseInt(array[2]);
				Right = ParseInt(array[3]);
				Bottom = ParseInt(array[4]);
				return;
			}
			throw new BarcodeException("");
		}

		private static int ParseInt(string text)
		{
			return int.Parse(text, CultureInfo.CurrentCulture);
		}

		//
		// Summary:
		//     Returns a hash code for this Bytescout.BarCode.Margins structure.
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		//
		// Summary:
		//     Tests whether the specified object is a Bytescout.BarCode.Margins structure and
		//     is equivalent to this Bytescout.BarCode.Margins structure.
		public override bool Equals(object obj)
		{
			Margins margins = obj as Margins;
			if (margins == null)
			{
				return false;
			}
			if (margins.Bottom == Bottom)
			{
				if (margins.Left == Left)
				{
					if (margins.Right == Right)
					{
						if (margins.Top == Top)
						{
							return true;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}

		//
		// Summary:
		//     Returns a System.String where the left, top, right, and bottom values are separated
		//     by a semicolon.
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[");
			stringBuilder.Append(Left.ToString());
			stringBuilder.Append(";");
			stringBuilder.Append(Top.ToString());
			stringBuilder.Append(";");
			stringBuilder.Append(Right.ToString());
			stringBuilder.Append(";");
			stringBuilder.Append(Bottom.ToString());
			stringBuilder.Append("]");
			return stringBuilder.ToString();
		}

		//
		// Summary:
		//     Creates a copy of this Bytescout.BarCode.Margins object
		public object Clone()
		{
			return MemberwiseClone();
		}

		//
		// Summary:
		//     Gets or sets the Left Margin of the barcode
		[Description("The left margin in pixels.")]
		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
				FireChanged(this);
			}
		}

		//
		// Summary:
		//     Gets or sets the Top Margin of the barcode
		[Description("The top margin in pixels.")]
		public int Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
				FireChanged(this);
			}
		}

		//
		// Summary:
		//     Gets or sets Right Margin of the barcode
		[Description("The right margin in pixels.")]
		public int Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
				FireChanged(this);
			}
		}

		//
		// Summary:
		//     Gets or sets Bottom Margin of the barcode
		[Description("The bottom margin in pixels.")]
		public int Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				bottom = value;
				FireChanged(this);
			}
		}
	}
}

internal class ElementStyle : ICloneable
{
	private bool showStartStopSymbols;

	private bool drawIntercharacterGaps = true;

	private int supplementSpace = 5;

	private Encoding characterEncoding = Encoding.Default;

	private QREncodeHint encodingHint;

	private QRErrorCorrectionLevel errorCorrectionLevel;

	private int version;

	public event EventHandler Changed;

	protected virtual void FireChanged(object sender)
	{
		if (Changed != null)
		{
			Changed(sender, null);
		}
	}

	public object Clone()
	{
		return MemberwiseClone();
	}

	//
	// Summary:
	//     A value indicating whether show start and stop symbols in caption text.
	[Description("A value indicating whether to show start and stop symbology symbols in caption text.")]
	public bool ShowStartStopSymbols
	{
		get
		{
			return showStartStopSymbols;
		}
		set
		{
			showStartStopSymbols = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     A value indicating whether draw intercharacter gaps.
	[Description("A value indicating whether to draw intercharacter gaps.")]
	public bool DrawIntercharacterGaps
	{
		get
		{
			return drawIntercharacterGaps;
		}
		set
		{
			drawIntercharacterGaps = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     The space (in pixels) between main and supplemental barcodes.
	[Description("The space (in pixels) between main and supplemental barcode.")]
	public int SupplementSpace
	{
		get
		{
			return supplementSpace;
		}
		set
		{
			supplementSpace = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     Character encoding.
	public Encoding CharacterEncoding
	{
		get
		{
			return characterEncoding;
		}
		set
		{
			characterEncoding = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     Character code page for non-Unicode character encoding.
	public int CodePage
	{
		get
		{
			return characterEncoding.CodePage;
		}
		set
		{
			characterEncoding = Encoding.GetEncoding(value);
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     Indicates if character encoding is UTF-8.
	public bool IsUtf8
	{
		get
		{
			return object.Equals(characterEncoding, Encoding.UTF8);
		}
		set
		{
			characterEncoding = (value ? Encoding.UTF8 : Encoding.Default);
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     A hint to use when encoding non-alphanumeric data while creating QR Code barcodes.
	[Description("A hint to use when encoding non-alphanumeric data while creating QR Code barcodes.")]
	public QREncodeHint EncodingHint
	{
		get
		{
			return encodingHint;
		}
		set
		{
			encodingHint = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     An error correction level for QR Code barcodes.
	[Description("An error correction level for QR Code barcodes.")]
	public QRErrorCorrectionLevel ErrorCorrectionLevel
	{
		get
		{
			return errorCorrectionLevel;
		}
		set
		{
			errorCorrectionLevel = value;
			FireChanged(this);
		}
	}

	//
	// Summary:
	//     A minimum version (size) for QR Code barcodes. Should be in [0..40] range.
	[Description("A minimum version (size) for QR Code barcodes. Should be in [0..40] range.")]
	public int Version
	{
		get
		{
			return version;
		}
		set
		{
			if (value < 0 || value > 40)
			{
				throw new BarcodeException("The value should be in the range [0..40].");
			}
			version = value;
			FireChanged(this);
		}
	}
}

namespace Bytescout.BarCode
{
	//
	// Summary:
	//     Provides functionality to compose values of certain barcode types (SMS, Email,
	//     vCard).
	public static class ValueComposer
	{
		//
		// Summary:
		//     Composes SMS string from phone number and message text without limitations.
		public static string ComposeSMS(string phoneNumber, string messageText)
		{
			return "SMSTO:" + phoneNumber + ":" + messageText;
		}

		//
		// Summary:
		//     Composes Email string from email address, message subject and message body.
		public static string ComposeEmail(string emailAddress, string messageSubject, string messageBody)
		{
			return "MATMSG:TO:" + emailAddress + ";SUB:" + messageSubject + ";BODY:" + messageBody + ";";
		}

		//
		// Summary:
		//     Composes vCard string using several fields.
		public static string ComposeVCard(string firstName, string lastName, string phone, string fax, string email, string company, string job, string street, string city, string state, string zipCode, string country)
		{
			return "MECARD:N:" + lastName + "," + firstName + ";ORG:" + firstName + " " + lastName + "\r\nTITLE:" + company + "\r\nROLE:" + job + "\r\nTEL:" + phone + "\r\nFAX:" + fax + "\r\nADR:" + street + "," + city + "," + state + "," + zipCode + "," + country + "\r\nEMAIL:" + email + ";";
		}
	}

	//
	// Summary:
	//     Draws QR Code barcode.
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class QRCode : IDisposable
	{
		private BarcodeEngine engine;

		public string RegistrationName
		{
			get
			{
				return engine.RegistrationName;
			}
			set
			{
				engine.RegistrationName = value;
			}
		}

		public string RegistrationKey
		{
			get
			{
				return engine.RegistrationKey;
			}
			set
			{
				engine.RegistrationKey = value;
			}
		}

		public bool ProduceMonochromeImages
		{
			get
			{
				return engine.ProduceMonochromeImages;
			}
			set
			{
				engine.ProduceMonochromeImages = value;
			}
		}

		public string AdditionalCaption
		{
			get
			{
				return engine.AdditionalCaption;
			}
			set
			{
				engine.AdditionalCaption = value;
			}
		}

		public string Caption
		{
			get
			{
				return engine.Caption;
			}
			set
			{
				engine.Caption = value;
			}
		}

		public bool DrawCaption
		{
			get
			{
				return engine.DrawCaption;
			}
			set
			{
				engine.DrawCaption = value;
				engine.DrawCaptionFor2D = value;
			}
		}

		public bool DrawQuietZones
		{
			get
			{
				return engine.DrawQuietZones;
			}
			set
			{
				engine.DrawQuietZones = value;
			}
		}

		public string Value
		{
			get
			{
				return engine.Value;
			}
			set
			{
				engine.Value = value;
			}
		}

		public Font AdditionalCaptionFont
		{
			get
			{
				return engine.AdditionalCaptionFont;
			}
			set
			{
				engine.AdditionalCaptionFont = value;
			}
		}

		public Font CaptionFont
		{
			get
			{
				return engine.CaptionFont;
			}
			set
			{
				engine.CaptionFont = value;
			}
		}

		public int DotSize
		{
			get
			{
				return engine.ModuleSize;
			}
			set
			{
				engine.ModuleSize = value;
			}
		}

		public CaptionPosition CaptionPosition
		{
			get
			{
				return engine.CaptionPosition;
			}
			set
			{
				engine.CaptionPosition = value;
			}
		}

		public CaptionPosition AdditionalCaptionPosition
		{
			get
			{
				return engine.AdditionalCaptionPosition;
			}
			set
			{
				engine.AdditionalCaptionPosition = value;
			}
		}

		public Color BackColor
		{
			get
			{
				return engine.BackColor;
			}
			set
			{
				engine.BackColor = value;
			}
		}

		public Color ForeColor
		{
			get
			{
				return engine.ForeColor;
			}
			set
			{
				engine.ForeColor = value;
			}
		}

		public Margins Margins
		{
			get
			{
				return engine.Margins;
			}
			set
			{
				engine.Margins = value;
			}
		}

		public bool IsGS1
		{
			get
			{
				if (engine.Symbology == SymbologyType.GS1_QRCode)
				{
					return true;
				}
				return false;
			}
			set
			{
				engine.Symbology = ((!value) ? SymbologyType.QRCode : SymbologyType.GS1_QRCode);
			}
		}

		public QREncodeHint QROption_EncodingHint
		{
			get
			{
				return engine.Options.EncodingHint;
			}
			set
			{
				engine.Options.EncodingHint = value;
			}
		}

		public QRErrorCorrectionLevel QROption_ErrorCorrectionLevel
		{
			get
			{
				return engine.Options.ErrorCorrectionLevel;
			}
			set
			{
				engine.Options.ErrorCorrectionLevel = value;
			}
		}

		public int QROption_Version
		{
			get
			{
				return engine.Options.Version;
			}
			set
			{
				engine.Options.Version = value;
			}
		}

		public Encoding CharacterEncoding
		{
			get
			{
				return engine.Options.CharacterEncoding;
			}
			set
			{
				engine.Options.CharacterEncoding = value;
			}
		}

		public string Version
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		//
		// Summary:
		//     Constructs a new instance of QRCode class.
		public QRCode()
		{
			engine = new BarcodeEngine();
			Initialize();
		}

		//
		// Summary:
		//     Constructs a new instance of QRCode class with the specified registration data.
		//
		// Parameters:
		//   registrationName:
		//     The registration name.
		//
		//   registrationKey:
		//     The registration key.
		public QRCode(string registrationName, string registrationKey)
		{
			engine = new BarcodeEngine(registrationName, registrationKey);
			Initialize();
		}

		private void Initialize()
		{
			engine.AutoFit = false;
		}

		//
		// Summary:
		//     Releases unused resources.
		public void Dispose()
		{
			engine.Dispose();
		}

		//
		// Summary:
		//     Validates a value using GS1 rules.
		public bool ValueIsValidGS1(string value)
		{
			return engine.ValueIsValidGS1(value);
		}

		//
		// Summary:
		//     Gets the minimal width of the barcode.
		public int GetMinimalSize()
		{
			return engine.GetMinimalSize().Width;
		}

		//
		// Summary:
		//     Draws the barcode onto GDI+ graphics object
		public void DrawOnGraphics(Graphics graphics, Point position)
		{
			engine.DrawOnGraphics(graphics, position);
		}

		//
		// Summary:
		//     Draws the barcode onto the specified GDI device context
		public void DrawOnHDC(IntPtr hdc, int left, int top)
		{
			engine.DrawOnHDC(hdc, left, top);
		}

		//
		// Summary:
		//     Gets image of this barcode.
		[ComVisible(false)]
		public Image GetImage()
		{
			return engine.GetImage();
		}

		//
		// Summary:
		//     Saves barcode in an image file.
		//
		// Parameters:
		//   fileName:
		//     The file to save the barcode image to. The image format is determined by the
		//     file extension.
		public void SaveImage(string fileName)
		{
			engine.SaveImage(fileName);
		}

		//
		// Summary:
		//     Saves barcode in an image file.
		[ComVisible(false)]
		public void SaveImage(string fileName, ImageFormat imageFormat)
		{
			engine.SaveImage(fileName, imageFormat);
		}

		//
		// Summary:
		//     Saves barcode image in PNG format to a stream.
		[ComVisible(false)]
		public void SaveImage(Stream stream)
		{
			engine.SaveImage(stream);
		}

		[ComVisible(false)]
		//
		// Summary:
		//     Saves barcode image to a stream in specified format.
		public void SaveImage(Stream stream, ImageFormat format)
		{
			engine.SaveImage(stream, format);
		}

		//
		// Summary:
		//     Gets the PNG image of the barcode in byte array representation.
		public byte[] GetImageBytes()
		{
			return engine.GetImageBytes();
		}

		//
		// Summary:
		//     Gets the EMF image of the barcode in byte array representation.
		public byte[] GetImageBytesEMF()
		{
			return engine.GetImageBytesEMF();
		}

		//
		// Summary:
		//     Gets the PNG image of the barcode in byte array representation.
		public byte[] GetImageBytesPNG()
		{
			return engine.GetImageBytesPNG();
		}

		//
		// Summary:
		//     Gets the GIF image of the barcode in byte array representation.
		public byte[] GetImageBytesGIF()
		{
			return engine.GetImageBytesGIF();
		}

		//
		// Summary:
		//     Gets the TIFF image of the barcode in byte array representation.
		public byte[] GetImageBytesTIFF()
		{
			return engine.GetImageBytesTIFF();
		}

		//
		// Summary:
		//     Gets the JPG image of the barcode in byte array representation.
		public byte[] GetImageBytesJPG()
		{
			return engine.GetImageBytesJPG();
		}

		//
		// Summary:
		//     Sets bottom (main) caption font by family name and size.
		public void SetCaptionFont(string familyName, int size)
		{
			engine.SetCaptionFont(familyName, size);
		}

		//
		// Summary:
		//     Sets bottom (main) caption font by family name, size and style (combination of
		//     bold, italic, underline, strikeout) and GDI (Windows) character set.
		public void SetCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			engine.SetCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
		}

		//
		// Summary:
		//     Sets the additional caption font by family name and size.
		public void SetAdditionalCaptionFont(string familyName, int size)
		{
			engine.SetAdditionalCaptionFont(familyName, size);
		}

		//
		// Summary:
		//     Sets the additional caption font by its family name, size and style (combination
		//     of bold, italic, underline, strikeout) and GDI (Windows) character set.
		public void SetAdditionalCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			engine.SetAdditionalCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
		}

		//
		// Summary:
		//     Sets style of margins. Absolute value is expected.
		public void SetMargins(float left, float top, float right, float bottom)
		{
			engine.SetMargins(left, top, right, bottom, MeasureUnit.Pixel);
		}

		//
		// Summary:
		//     Bakes barcode to specified image file.
		//
		// Parameters:
		//   x:
		//     X-coordinate of top-left barcode image corner.
		//
		//   y:
		//     Y-coordinate of top-left barcode image corner.
		public void DrawToImage(string inputFile, int pageIndex, int x, int y, string outputFile)
		{
			engine.DrawToImage(inputFile, pageIndex, x, y, outputFile);
		}

		//
		// Summary:
		//     Bakes barcode to specified image stream.
		public void DrawToImage(Stream inputStream, int pageIndex, int x, int y, Stream outputStream)
		{
			engine.DrawToImage(inputStream, pageIndex, x, y, outputStream);
		}

		//
		// Summary:
		//     Sets barcodes foreground color by providing its red, green and blue components.
		public void SetForeColor(byte r, byte g, byte b)
		{
			engine.SetForeColor(r, g, b);
		}

		//
		// Summary:
		//     Sets barcodes background color by providing its red, green and blue components.
		public void SetBackColor(byte r, byte g, byte b)
		{
			engine.SetBackColor(r, g, b);
		}

		//
		// Summary:
		//     Processes barcodes macros and return string containing corrected values.
		public string ProcessMacros(string value)
		{
			return engine.ProcessMacros(value);
		}

		//
		// Summary:
		//     Adds decoration image for a specific symbology
		public void AddDecorationImage(string imageFileName, int scale)
		{
			engine.AddDecorationImage(imageFileName, scale);
		}

		//
		// Summary:
		//     Adds decoration image.
		[ComVisible(false)]
		public void AddDecorationImage(Image image, int scale)
		{
			engine.AddDecorationImage(image, scale);
		}

		//
		// Summary:
		//     Sets barcode character encoding by specifying encoding name.
		public void SetCharacterEncoding(string encondingName)
		{
			engine.Options.CharacterEncoding = Encoding.GetEncoding(encondingName);
		}
	}
}
