using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

internal partial class AppearanceBuilder
{
	/// <summary>
	/// Progress callback signature; AddItem calls it with the item list's count, widened to double,
	/// after every hundredth item.
	/// </summary>
	public delegate void Handler(double p0);

	/// <summary>
	/// Called by ProcessXObject for a form whose dictionary has /Group while processGroups is true.
	/// It receives this builder, the form's dictionary and object number, the document and the
	/// calling parser, and returns ready-made items that the caller stamps with the current matrix
	/// and appends. A null return adds nothing.
	/// </summary>
	public delegate ContentItem[] GroupCallback(AppearanceBuilder builder, PdfDictionary dictionary, int number, ref PdfDocument2 document, ContentStreamParser parser);

	/// <summary>
	/// Passed unchanged to every FontInfo and ContentStreamParser built here, including the ones
	/// made for nested forms.
	/// </summary>
	private string fontFolder;

	/// <summary>
	/// Copied onto the page-level parser's ShouldEmitText in ExtractPageInternal; the form parsers
	/// created in ProcessXObject are not given this value here.
	/// </summary>
	private bool emitText;

	/// <summary>
	/// Result of GetColorSpaceNames for the current page; a form without its own resources falls
	/// back to this list.
	/// </summary>
	private List<string> colorSpaceNames;

	/// <summary>
	/// Font table of the page last handled by ExtractPageInternal, keyed by the name PdfUtil.gaw
	/// yields from each resource key; also the fallback for a form whose LoadFonts call returns
	/// null.
	/// </summary>
	private Dictionary<string, FontInfo> fonts;

	/// <summary>
	/// Image XObjects found by CollectXObjects for the current page; ProcessXObject matches Do
	/// operands against their Name.
	/// </summary>
	private List<PdfObject> imageObjects;

	/// <summary>
	/// Form XObjects found for the current page; ProcessXObject searches these before the images.
	/// </summary>
	private List<PdfObject> formObjects;

	/// <summary>
	/// Rotation and page size are forwarded to every parser and, through gtu, used to place image
	/// items.
	/// </summary>
	private int rotation;

	private double pageWidth;

	private double pageHeight;

	/// <summary>
	/// Numeric settings forwarded to each ContentStreamParser; the parser receives them in the
	/// order setting1, setting8, setting2 through setting7, not in numeric order.
	/// </summary>
	private double setting2;

	private double setting3;

	private double setting4;

	private double setting5;

	private double setting8;

	private double setting1;

	private double setting6;

	private double setting7;

	/// <summary>
	/// Holds the first parser created by ExtractPageInternal on this builder; parsers made by later
	/// calls take its ExtGStatesByName table when their own resources supply none.
	/// </summary>
	internal ContentStreamParser parentState;

	/// <summary>
	/// Operator types that InterpretContent, outside text blocks, forwards straight to
	/// ContentStreamParser.ProcessOperation; membership is tested with gih.
	/// </summary>
	private ErrorList<ContentOperator> directOperators;

	/// <summary>
	/// Copied to the parser's IsReversedText.
	/// </summary>
	internal bool useLegacyOperators;

	public Dictionary<string, FontInfo> Fonts => fonts;

	/// <summary>
	/// Copied to the parser's UseRelativeTransform.
	/// </summary>
	public bool hasClipping = false;

	public double horizontalDpi = 1.0;

	public double verticalDpi = 1.0;

	/// <summary>
	/// When true, forms carrying /Group go to the GroupCallback instead of being interpreted
	/// inline; when false every form is interpreted inline.
	/// </summary>
	public bool processGroups = true;

	/// <summary>
	/// Set by ReadNextOperator when it returns BT and cleared by InterpretContent after the
	/// matching ET; while it is set the lexer uses its text-block operator table.
	/// </summary>
	private bool inTextBlock = false;

	/// <summary>
	/// Inline image read by gqb when the lexer meets BI; InterpretContent turns it into an item at
	/// the start of the next loop pass.
	/// </summary>
	private PdfObject inlineImage = null;

	/// <summary>
	/// Raised together with inlineImage and lowered once InterpretContent has emitted that image.
	/// </summary>
	private bool inlineImagePending = false;

	internal bool isTextOpen = false;

	/// <summary>
	/// Copied to the parser's IsTextSuppressed.
	/// </summary>
	internal bool ignoreBlendModes = false;

	public Handler progressCallback = null;

	/// <summary>
	/// Counts inline images across all calls on this builder, so each one gets a distinct name
	/// suffix.
	/// </summary>
	private int inlineImageCount = 0;

	/// <summary>
	/// Object numbers of the forms whose content is being interpreted right now; it blocks re-entry
	/// into a form that draws itself.
	/// </summary>
	private HashSet<int> activeForms = new HashSet<int>();

	/// <summary>
	/// Stores the settings and builds the fixed operator set that InterpretContent hands directly
	/// to the parser. Text-showing, BT/ET, Do, color-space and marked-content operators are not in
	/// the set, because InterpretContent handles them itself.
	/// </summary>
	public AppearanceBuilder(string fontFolder, bool emitText, int rotation, double pageWidth, double pageHeight, double setting1, double setting2, double setting3, double setting4, double setting5, double setting6, double setting7, double setting8, bool useLegacyOperators = false)
	{
		this.setting8 = setting8;
		this.setting1 = setting1;
		this.setting6 = setting6;
		this.setting7 = setting7;
		this.setting2 = setting2;
		this.setting3 = setting3;
		this.setting4 = setting4;
		this.setting5 = setting5;
		this.rotation = rotation;
		this.pageWidth = pageWidth;
		this.pageHeight = pageHeight;
		this.emitText = emitText;
		this.fontFolder = fontFolder;
		this.useLegacyOperators = useLegacyOperators;
		directOperators = new ErrorList<ContentOperator>();
		directOperators.Add(ContentOperator.LineTo);
		directOperators.Add(ContentOperator.MoveTo);
		directOperators.Add(ContentOperator.ConcatMatrix);
		directOperators.Add(ContentOperator.SaveState);
		directOperators.Add(ContentOperator.RestoreState);
		directOperators.Add(ContentOperator.SetMiterLimit);
		directOperators.Add(ContentOperator.SetTextRenderMode);
		directOperators.Add(ContentOperator.SetHorizontalScaling);
		directOperators.Add(ContentOperator.SetFillColor);
		directOperators.Add(ContentOperator.SetFillColorN);
		directOperators.Add(ContentOperator.SetStrokeColor);
		directOperators.Add(ContentOperator.SetStrokeColorN);
		directOperators.Add(ContentOperator.SetFillRgb);
		directOperators.Add(ContentOperator.SetStrokeRgb);
		directOperators.Add(ContentOperator.SetFillGray);
		directOperators.Add(ContentOperator.SetStrokeGray);
		directOperators.Add(ContentOperator.SetFillCmyk);
		directOperators.Add(ContentOperator.SetStrokeCmyk);
		directOperators.Add(ContentOperator.SetLineWidth);
		directOperators.Add(ContentOperator.SetExtGState);
		directOperators.Add(ContentOperator.SetDash);
		directOperators.Add(ContentOperator.SetLineJoin);
		directOperators.Add(ContentOperator.SetLineCap);
		directOperators.Add(ContentOperator.Rectangle);
		directOperators.Add(ContentOperator.CurveTo);
		directOperators.Add(ContentOperator.CurveToV);
		directOperators.Add(ContentOperator.CurveToY);
		directOperators.Add(ContentOperator.Fill);
		directOperators.Add(ContentOperator.FillEvenOdd);
		directOperators.Add(ContentOperator.FillStroke);
		directOperators.Add(ContentOperator.CloseStroke);
		directOperators.Add(ContentOperator.Stroke);
		directOperators.Add(ContentOperator.ClosePath);
		directOperators.Add(ContentOperator.Clip);
		directOperators.Add(ContentOperator.EndPath);
		directOperators.Add(ContentOperator.CloseFillStroke);
		directOperators.Add(ContentOperator.CloseFillStrokeEvenOdd);
		directOperators.Add(ContentOperator.FillStroke);
		directOperators.Add(ContentOperator.FillStrokeEvenOdd);
		directOperators.Add(ContentOperator.ClipEvenOdd);
		directOperators.Add(ContentOperator.SetFlatness);
		directOperators.Add(ContentOperator.SetRenderingIntent);
		directOperators.Add(ContentOperator.SetGlyphWidth);
		directOperators.Add(ContentOperator.SetGlyphWidthAndBox);
		directOperators.Add(ContentOperator.Shading);
		directOperators.Add(ContentOperator.SetFont);
		directOperators.Add(ContentOperator.SetWordSpacing);
	}

	/// <summary>
	/// Finds the page's resource dictionary and splits its /XObject entries into forms and images.
	/// Inline /Resources are parsed as they stand and a reference is resolved through the document.
	/// Without /Resources, the /Parent chain is climbed until some ancestor has them. Both output
	/// lists are created on entry, so they are empty rather than null when nothing is found.
	/// </summary>
	public static void CollectXObjects(ref PdfDictionary page, ref PdfDocument2 document, out List<PdfObject> forms, out List<PdfObject> images)
	{
		forms = new List<PdfObject>();
		images = new List<PdfObject>();
		PdfDictionary resources = null;
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			// PdfUtil.fyw against '<' chooses between an inline dictionary and an indirect
			// reference; if PdfUtil.fwx cannot produce an object number, resources stays null and
			// the method returns with empty lists.
			if (!PdfUtil.fyw(reference, '<'))
			{
				int number = -1;
				if (PdfUtil.fwx(reference, out number))
				{
					resources = document.GetDictionary(number);
				}
			}
			else
			{
				resources = new PdfDictionary(page["/Resources"]);
			}
		}
		else if (page["/Parent"] != null)
		{
			string parent = page["/Parent"];
			// visitedParents ends the climb when the /Parent chain loops; for example, page→5→7→5
			// stops at the second visit to 5 instead of cycling.
			HashSet<int> visitedParents = new HashSet<int>();
			while (visitedParents.Add(PdfUtil.fwz(parent)))
			{
				PdfDictionary parentDictionary = GetReferencedDictionary(parent, ref document);
				if (parentDictionary["/Resources"] != null)
				{
					string reference = parentDictionary["/Resources"];
					if (!PdfUtil.fyw(reference, '<'))
					{
						resources = document.GetDictionary(PdfUtil.fwz(reference));
					}
					else
					{
						resources = new PdfDictionary(parentDictionary["/Resources"]);
					}
					break;
				}
				if (parentDictionary["/Parent"] == null)
				{
					break;
				}
				parent = parentDictionary["/Parent"];
			}
		}
		if (resources == null || resources["/XObject"] == null)
		{
			return;
		}
		string xobjects = resources["/XObject"];
		// The /XObject value may itself be inline or a reference; passing -1 means no entry is
		// skipped.
		PdfDictionary xobjectDictionary = PdfUtil.fyw(xobjects, '<') ? new PdfDictionary(xobjects) : document.GetDictionary(PdfUtil.fwz(xobjects));
		CollectXObjectsFromDictionary(ref document, xobjectDictionary, ref forms, ref images, -1);
	}

	/// <summary>
	/// Loads each entry's object. Dictionaries flagged aldb become forms and those flagged aldc
	/// become images, and each PdfObject takes the entry's name so ProcessXObject can match Do
	/// operands against it. An image whose /Mask passes PdfUtil.fww is recursed into through a
	/// one-entry /Mask dictionary. skipNumber is then the image's own number, so a mask that points
	/// back at its image is not added a second time.
	/// </summary>
	private static void CollectXObjectsFromDictionary(ref PdfDocument2 document, PdfDictionary dictionary, ref List<PdfObject> forms, ref List<PdfObject> images, int skipNumber)
	{
		foreach (DictionaryEntry item in dictionary)
		{
			int number = PdfUtil.fwz(item.Value as string);
			string name = PdfUtil.gaw(item.Key as string);
			if (skipNumber > -1 && skipNumber == number)
			{
				continue;
			}
			// Entries whose object cannot be loaded as a dictionary are skipped silently.
			PdfDictionary objectDictionary = document.GetDictionary(number);
			if (objectDictionary != null)
			{
				if (objectDictionary.aldb)
				{
					PdfObject form = document.GetObject(number);
					form.Name = name;
					forms.Add(form);
				}
				else if (objectDictionary.aldc)
				{
					PdfObject image = document.GetObject(number);
					image.Name = name;
					images.Add(image);
					if (objectDictionary["/Mask"] != null && PdfUtil.fww(objectDictionary["/Mask"]))
					{
						PdfDictionary maskDictionary = new PdfDictionary("<</Mask " + objectDictionary["/Mask"] + ">>");
						CollectXObjectsFromDictionary(ref document, maskDictionary, ref forms, ref images, number);
					}
				}
			}
		}
	}

	private static PdfDictionary GetReferencedDictionary(string reference, ref PdfDocument2 document)
	{
		int number = PdfUtil.fwz(reference);
		return document.GetDictionary(number);
	}

	/// <summary>
	/// Builds one string per /ColorSpace resource entry: the resource key followed by the resolved
	/// color-space name, or by the raw value when the resolved name equals the key. Resource lookup
	/// follows the same steps as CollectXObjects. The method returns null when no resources
	/// dictionary is found and an empty list when there is no /ColorSpace. InterpretContent later
	/// finds SetFillColorSpace/SetStrokeColorSpace names by matching the start of these strings.
	/// </summary>
	public static List<string> GetColorSpaceNames(PdfDictionary page, PdfDocument2 document)
	{
		List<string> list = new List<string>();
		PdfDictionary resources = null;
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			if (PdfUtil.fyw(reference, '<'))
			{
				resources = new PdfDictionary(reference);
			}
			else
			{
				int number = -1;
				if (PdfUtil.fwx(reference, out number))
				{
					resources = document.GetDictionary(number);
				}
			}
		}
		else if (page["/Parent"] != null)
		{
			string parent = page["/Parent"];
			HashSet<int> visitedParents = new HashSet<int>();
			while (visitedParents.Add(PdfUtil.fwz(parent)))
			{
				PdfDictionary parentDictionary = GetReferencedDictionary(parent, ref document);
				if (parentDictionary["/Resources"] != null)
				{
					string reference = parentDictionary["/Resources"];
					if (PdfUtil.fyw(reference, '<'))
					{
						resources = new PdfDictionary(reference);
					}
					else
					{
						resources = document.GetDictionary(PdfUtil.fwz(reference));
					}
					break;
				}
				if (parentDictionary["/Parent"] == null)
				{
					break;
				}
				parent = parentDictionary["/Parent"];
			}
		}
		if (resources == null)
		{
			return null;
		}
		if (resources["/ColorSpace"] == null)
		{
			return list;
		}
		string colorSpaces = resources["/ColorSpace"];
		PdfDictionary colorSpaceDictionary = PdfUtil.fyw(colorSpaces, '<') ? new PdfDictionary(resources["/ColorSpace"]) : document.GetDictionary(PdfUtil.fwz(colorSpaces));
		foreach (DictionaryEntry entry in colorSpaceDictionary)
		{
			string text = entry.Value as string;
			string text2 = "";
			string text3 = entry.Key as string;
			// Splitting on spaces tells an indirect reference such as '12 0 R' (three parts, last
			// 'R') apart from an inline array.
			string[] array = text.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 3 && array[2] == "R")
			{
				// For a reference, the object's text is read; if that is empty, its /ColorSpace
				// entry is used instead.
				int number = PdfUtil.fxd(array[0]);
				PdfDictionary objectDictionary = null;
				text2 = document.ReadObjectById(number, out objectDictionary);
				if ((text2 == null || text2.Length == 0) && objectDictionary.ContainsKey("/ColorSpace"))
				{
					text2 = objectDictionary["/ColorSpace"];
				}
			}
			else if (array[0] == "[/ICCBased" && array.Length >= 4 && array[3][0] == 'R')
			{
				int number = PdfUtil.fxd(array[1]);
				PdfObject profile = document.GetObject(number);
				text2 = PdfUtil.gdt(profile.Dictionary);
			}
			else if (array[0] == "[/Indexed")
			{
				text2 = text;
			}
			else
			{
				text2 = entry.Key as string;
			}
			// The candidate is wrapped as a /ColorSpace entry in a throwaway object so
			// document.GetColorSpaceName can resolve it. When fyu matches the candidate against
			// '/Sep', or no name comes back, the fxk-processed candidate is used as the name
			// instead.
			PdfDictionary wrapper = new PdfDictionary("<</ColorSpace " + text2 + ">>");
			PdfObject wrapperObject = new PdfObject(0L, 0, wrapper, null);
			string arg = document.GetColorSpaceName(ref wrapperObject);
			text2 = PdfUtil.fxk(text2);
			if (PdfUtil.fyu(text2, "/Sep") || arg.Length == 0)
			{
				arg = text2;
			}
			// An entry is dropped when its key already equals a resolved /CSpg or /CSp name.
			// Otherwise, a key /CS0 that resolves to /DeviceRGB is stored as '/CS0/DeviceRGB';
			// when key and name coincide, the raw value is appended instead.
			if (!(text3 == arg && (arg == "/CSpg" || arg == "/CSp")))
			{
				text3 = ((text3 == arg) ? (text3 + text) : (text3 + arg));
				list.Add(text3);
			}
		}
		return list;
	}

	/// <summary>
	/// Resolves the page's or form's font resources into FontInfo objects keyed by resource name.
	/// In StrictMode it then records conformance errors on the document. Resource lookup follows
	/// the same steps as CollectXObjects. The method returns null when no resources are found,
	/// which ProcessXObject treats as a signal to use the page fonts.
	/// </summary>
	public static Dictionary<string, FontInfo> LoadFonts(PdfDictionary page, ref PdfDocument2 document, string fontFolder)
	{
		Dictionary<string, FontInfo> dictionary = new Dictionary<string, FontInfo>();
		PdfDictionary resources = null;
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			if (PdfUtil.fyw(reference, '<'))
			{
				resources = new PdfDictionary(reference);
			}
			else
			{
				int number = -1;
				if (PdfUtil.fwx(reference, out number))
				{
					resources = document.GetDictionary(number);
				}
			}
		}
		else if (page["/Parent"] != null)
		{
			string parent = page["/Parent"];
			HashSet<int> visitedParents = new HashSet<int>();
			while (visitedParents.Add(PdfUtil.fwz(parent)))
			{
				PdfDictionary parentDictionary = GetReferencedDictionary(parent, ref document);
				if (parentDictionary["/Resources"] != null)
				{
					string reference = parentDictionary["/Resources"];
					if (PdfUtil.fyw(reference, '<'))
					{
						resources = new PdfDictionary(reference);
					}
					else
					{
						resources = document.GetDictionary(PdfUtil.fwz(reference));
					}
					break;
				}
				if (parentDictionary["/Parent"] == null)
				{
					break;
				}
				parent = parentDictionary["/Parent"];
			}
		}
		if (resources == null)
		{
			return null;
		}
		if (resources["/Font"] != null)
		{
			PdfDictionary fontDictionary = null;
			string fontReference = resources["/Font"];
			if (!PdfUtil.fyw(fontReference, '<'))
			{
				fontDictionary = document.GetDictionary(PdfUtil.fwz(fontReference));
			}
			else
			{
				fontDictionary = new PdfDictionary(resources["/Font"]);
			}
			foreach (DictionaryEntry item in fontDictionary)
			{
				string name = PdfUtil.gaw(item.Key as string);
				// A font dictionary written inline (fyu matches '<<' and fzj matches '>>') gets a
				// FontInfo built on a PdfObject with number 0 and is not cached.
				if (PdfUtil.fyu(item.Value as string, "<<") && PdfUtil.fzj(item.Value as string, ">>"))
				{
					PdfObject inlineFont = new PdfObject(0L, 0, new PdfDictionary(item.Value as string), null);
					FontInfo font = new FontInfo(inlineFont, document, fontFolder);
					font.Name = name;
					dictionary.Add(name, font);
				}
				else
				{
					// Referenced fonts are cached in document.ObjectsByKey as FontInfo, so each
					// font object is parsed once per document. A cached plain PdfObject is wrapped
					// in a new FontInfo but not re-cached. Name is set only when a FontInfo is
					// first created, so a cached font keeps the name of the resource that first
					// loaded it. Entries whose key fwy cannot parse are skipped.
					ObjectKey key;
					if (!PdfUtil.fwy(item.Value as string, out key))
					{
						continue;
					}
					FontInfo fontInfo;
					if (document.ObjectsByKey.ContainsKey(key))
					{
						PdfObject cached = document.ObjectsByKey[key];
						fontInfo = ((cached is FontInfo) ? (cached as FontInfo) : new FontInfo(cached, document, fontFolder));
					}
					else
					{
						PdfObject fontObject = document.GetObjectByKey(key);
						fontInfo = new FontInfo(fontObject, document, fontFolder);
						fontInfo.Name = name;
						document.ObjectsByKey.Add(key, fontInfo);
					}
					dictionary.Add(name, fontInfo);
				}
			}
		}
		// Every StrictMode rule looks at the font itself and, when present, at its almw font. Each
		// failing rule marks the document non-compliant and adds one error, so a single font can
		// add several errors.
		if (document.StrictMode)
		{
			foreach (FontInfo value in dictionary.Values)
			{
				// Rule: a CIDFontType2, direct or through almw, must have /CIDToGIDMap.
				if ((value.Type == PDFCore.Font.FontType.CIDFontType2 && !value.Dictionary.Contains("/CIDToGIDMap")) || (value.almw != null && value.almw.Type == PDFCore.Font.FontType.CIDFontType2 && !value.almw.Dictionary.Contains("/CIDToGIDMap")))
				{
					document.IsCompliant = false;
					document.AddError(LogCategory.fuz);
				}
				// For CID-keyed fonts: when hkp is null, /Encoding must be /Identity-H or
				// /Identity-V. Otherwise the hkp stream is decoded, and each of its lines that
				// mentions /WMode must carry, as its second space-separated token, the same value
				// as hjw's /WMode.
				if ((value.Type == PDFCore.Font.FontType.CIDFontType0 || value.Type == PDFCore.Font.FontType.CIDFontType2) || (value.almw != null && (value.almw.Type == PDFCore.Font.FontType.CIDFontType0 || value.almw.Type == PDFCore.Font.FontType.CIDFontType2)))
				{
					if (value.hkp == null)
					{
						if (value.Dictionary["/Encoding"] != "/Identity-H" && value.Dictionary["/Encoding"] != "/Identity-V")
						{
							document.IsCompliant = false;
							document.AddError(LogCategory.fva);
						}
					}
					else if (value.hjw.Contains("/WMode"))
					{
						string writingMode = value.hjw["/WMode"];
						string[] array = Encoding.ASCII.GetString(StreamFilters.ApplyFilters(value.hkp, document)).Split('\n');
						for (int index = 0; index < array.Length; index++)
						{
							if (array[index].Contains("/WMode"))
							{
								string[] array2 = array[index].Trim().Split(' ');
								if (writingMode != array2[1])
								{
									document.IsCompliant = false;
									document.AddError(LogCategory.fvb);
								}
							}
						}
					}
				}
				// Type0 and CID fonts with no data of their own, none in almw, and no /FontFile,
				// /FontFile2 or /FontFile3 in almo are reported under almo's /FontName, or under
				// almg when that is absent.
				if ((value.Type == PDFCore.Font.FontType.Type0 || value.Type == PDFCore.Font.FontType.CIDFontType0 || value.Type == PDFCore.Font.FontType.CIDFontType2) && value.Data == null && (value.almw == null || value.almw.Data == null) && (value.almo == null || (!value.almo.Contains("/FontFile") && !value.almo.Contains("/FontFile2") && !value.almo.Contains("/FontFile3"))))
				{
					document.IsCompliant = false;
					string fontName = ((value.almo != null && value.almo.Contains("/FontName")) ? value.almo["/FontName"] : value.almg);
					document.AddError(string.Format(LogCategory.fvc, fontName));
				}
				// Rule: a Type1 font whose almo dictionary lacks /CharSet is reported.
				if (value.Type == PDFCore.Font.FontType.Type1 && value.almo != null && !value.almo.Contains("/CharSet"))
				{
					document.IsCompliant = false;
					document.AddError(LogCategory.fvd);
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Decodes the page's /Contents streams and concatenates them into one MemoryStream rewound to
	/// 0. For each stream it adds to ranges a RunCharacter holding the object number and the
	/// stream's [start, end) offsets in the combined buffer. For example, streams of 100 and 40
	/// decoded bytes give (n1, 0, 100) and (n2, 100, 140). InterpretContent later maps operator
	/// positions back to a stream and local offset through these ranges. Streams with no data are
	/// skipped and add no range.
	/// </summary>
	private MemoryStream ReadContentStreams(PdfDictionary page, ref PdfDocument2 document, ref List<RunCharacter> ranges)
	{
		MemoryStream memoryStream = new MemoryStream();
		string text = page["/Contents"];
		if (text != null)
		{
			PdfObject contentsObject = null;
			// When fyw does not match '[', /Contents is a single reference. If its object has no
			// dictionary, its data holds the array text; if it is a stream, it is wrapped as a
			// one-element array unless /ObjectAsArray supplies the array.
			if (!PdfUtil.fyw(text, '['))
			{
				int number = PdfUtil.fwz(text);
				contentsObject = document.GetObject(number);
				if (contentsObject.Dictionary == null)
				{
					text = PdfUtil.fyj(contentsObject.Data);
					text = PdfUtil.gas(text).Trim();
				}
				else
				{
					text = ((contentsObject.Dictionary["/ObjectAsArray"] == null) ? ("[" + text + "]") : contentsObject.Dictionary["/ObjectAsArray"]);
				}
			}
			List<NameTreeEntry> list = PdfUtil.gcj(text, document);
			foreach (NameTreeEntry item in list)
			{
				// The object already loaded above is reused when an entry has the same number,
				// which avoids loading it twice.
				PdfObject streamObject = ((contentsObject == null || contentsObject.Number != item.Id.Number) ? document.GetObject(item.Id.Number) : contentsObject);
				if (streamObject.Data == null || streamObject.Data.Length == 0)
				{
					continue;
				}
				byte[] data = StreamFilters.ApplyFilters(streamObject, document);
				RunCharacter range = new RunCharacter(streamObject.Number, (int)memoryStream.Length, (int)(memoryStream.Length + data.Length));
				ranges.Add(range);
				memoryStream.Write(data, 0, data.Length);
			}
		}
		memoryStream.Seek(0L, SeekOrigin.Begin);
		return memoryStream;
	}

	/// <summary>
	/// Entry point that starts without an outer matrix or preset colors.
	/// </summary>
	public List<ContentItem> ExtractPage(ref PdfDictionary page, ref PdfDocument2 document, bool extractText, bool topLevel, GroupCallback groupCallback, ContentStreamParser parentParser = null)
	{
		return ExtractPageInternal(ref page, ref document, extractText, null, null, null, topLevel, groupCallback, parentParser);
	}

	/// <summary>
	/// Loads all per-page inputs, configures a new parser and runs InterpretContent on the combined
	/// stream. The fields fonts, formObjects, imageObjects and colorSpaceNames are overwritten on
	/// each call, so one builder handles one page at a time.
	/// </summary>
	public List<ContentItem> ExtractPageInternal(ref PdfDictionary page, ref PdfDocument2 document, bool extractText, Matrix2 matrix, object primaryColor, object secondaryColor, bool topLevel, GroupCallback groupCallback, ContentStreamParser parentParser = null)
	{
		List<RunCharacter> ranges = new List<RunCharacter>();
		MemoryStream stream = ReadContentStreams(page, ref document, ref ranges);
		fonts = LoadFonts(page, ref document, fontFolder);
		formObjects = new List<PdfObject>();
		imageObjects = new List<PdfObject>();
		CollectXObjects(ref page, ref document, out formObjects, out imageObjects);
		colorSpaceNames = GetColorSpaceNames(page, document);
		ContentStreamParser parser = new ContentStreamParser(ref document, fontFolder, fonts, rotation, pageWidth, pageHeight, setting1, setting8, setting2, setting3, setting4, setting5, setting6, setting7, extractText);
		parser.UseRelativeTransform = hasClipping;
		parser.IsTextSuppressed = ignoreBlendModes;
		parser.IsReversedText = useLegacyOperators;
		parser.ShouldEmitText = emitText;
		// A supplied matrix replaces the parser's starting transform, which places the page's
		// content inside an outer transform given by the caller.
		if (matrix != null)
		{
			parser.SetCurrentMatrix(matrix);
		}
		// Graphics state and ExtGState table are taken from the parent parser, so content drawn
		// from a callback starts in the caller's state.
		if (parentParser != null)
		{
			parser.GraphicsState = parentParser.GraphicsState;
			parser.ExtGStatesByName = parentParser.ExtGStatesByName;
		}
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			PdfDictionary resources = null;
			int number = 0;
			// A value that splits into three parts with a number first, for example '12 0 R', is
			// read as a reference to object 12; anything else is parsed as an inline dictionary.
			// Each of /ExtGState, /Pattern and /Shading that is present replaces the table taken
			// from the parent.
			resources = ((reference.Split(' ', '\n').Length == 3 && PdfUtil.fxf(reference.Split(' ', '\n')[0], ref number)) ? document.GetDictionary(number) : new PdfDictionary(page["/Resources"]));
			if (resources["/ExtGState"] != null)
			{
				parser.ExtGStatesByName = PdfUtil.fwt(resources["/ExtGState"], ref document);
			}
			if (resources["/Pattern"] != null)
			{
				parser.PatternsByName = PdfUtil.fwt(resources["/Pattern"], ref document);
			}
			if (resources["/Shading"] != null)
			{
				parser.ShadingsByName = PdfUtil.fwt(resources["/Shading"], ref document);
			}
		}
		else if (page["/Parent"] != null)
		{
			int parentNumber = PdfUtil.fwz(page["/Parent"]);
			PdfDictionary parentDictionary = document.GetDictionary(parentNumber);
			if (parentDictionary["/Resources"] != null)
			{
				string reference2 = parentDictionary["/Resources"];
				PdfDictionary resources2 = null;
				int number2 = 0;
				resources2 = ((reference2.Split(' ', '\n').Length == 3 && PdfUtil.fxf(reference2.Split(' ', '\n')[0], ref number2)) ? document.GetDictionary(number2) : new PdfDictionary(parentDictionary["/Resources"]));
				if (resources2["/ExtGState"] != null)
				{
					parser.ExtGStatesByName = PdfUtil.fwt(resources2["/ExtGState"], ref document);
				}
				if (resources2["/Pattern"] != null)
				{
					parser.PatternsByName = PdfUtil.fwt(resources2["/Pattern"], ref document);
				}
				if (resources2["/Shading"] != null)
				{
					parser.ShadingsByName = PdfUtil.fwt(resources2["/Shading"], ref document);
				}
			}
		}
		// Preset colors must be System.Drawing.Color; any other object makes the cast throw
		// InvalidCastException.
		if (secondaryColor != null)
		{
			parser.GraphicsState.gsa = (System.Drawing.Color)secondaryColor;
		}
		if (primaryColor != null)
		{
			parser.GraphicsState.grz = (System.Drawing.Color)primaryColor;
		}
		// The first parser made by this builder becomes parentState. Later parsers that ended up
		// with no ExtGState table borrow that parser's table.
		if (parentState != null)
		{
			if (parser.ExtGStatesByName == null)
			{
				parser.ExtGStatesByName = parentState.ExtGStatesByName;
			}
		}
		else if (parser != null && parentState == null)
		{
			parentState = parser;
		}
		return InterpretContent(ref stream, ref fonts, ref parser, ref imageObjects, ref formObjects, ref colorSpaceNames, ref document, extractText, topLevel, groupCallback, ranges);
	}

	/// <summary>
	/// Looks up name in the ExtGState table by exact key equality and applies the dictionary found.
	/// An unknown name applies an empty dictionary, which changes nothing. A null table does
	/// nothing at all.
	/// </summary>
	public static void ApplyNamedExtGState(ref GraphicsState2 state, ref Hashtable extGStates, ref PdfDocument2 document, string name)
	{
		if (extGStates != null)
		{
			PdfDictionary dictionary = new PdfDictionary("<<>>");
			foreach (DictionaryEntry item in extGStates)
			{
				if (object.Equals(item.Key, name))
				{
					// Inline entries are parsed as they stand; others are resolved as object
					// references.
					dictionary = (PdfUtil.fyu(item.Value as string, "<<") ? new PdfDictionary(item.Value as string) : document.GetDictionary(PdfUtil.fwz(item.Value as string)));
					break;
				}
			}
			ApplyExtGStateDictionary(ref state, ref document, dictionary);
		}
	}

	/// <summary>
	/// Copies each ExtGState key that is present into its state field; absent keys leave their
	/// fields unchanged. Order matters here. /OP sets grv and also sets grw only when /op is
	/// absent, so an explicit /op always decides grw. /TR2 is applied after /TR and overrides it.
	/// </summary>
	public static void ApplyExtGStateDictionary(ref GraphicsState2 state, ref PdfDocument2 document, PdfDictionary dictionary)
	{
		if (dictionary["/OP"] != null)
		{
			// fyw is tested against 't' on the lower-cased value, so 'true' and 'True' both count
			// as set.
			state.grv = PdfUtil.fyw(dictionary["/OP"].ToLower(), 't');
			if (dictionary["/op"] == null)
			{
				state.grw = PdfUtil.fyw(dictionary["/OP"].ToLower(), 't');
			}
		}
		if (dictionary["/SMask"] != null)
		{
			state.grr = dictionary["/SMask"];
		}
		if (dictionary["/op"] != null)
		{
			state.grw = PdfUtil.fyu(dictionary["/op"].ToLower(), "true");
		}
		if (dictionary["/OPM"] != null)
		{
			state.gru = PdfUtil.fxd(dictionary["/OPM"]);
		}
		if (dictionary["/CA"] != null)
		{
			state.alke = PdfUtil.fyh(dictionary["/CA"]);
		}
		if (dictionary["/ca"] != null)
		{
			state.alkf = PdfUtil.fyh(dictionary["/ca"]);
		}
		if (dictionary["/LW"] != null)
		{
			state.gsf = PdfUtil.fyh(dictionary["/LW"]);
		}
		if (dictionary["/LC"] != null)
		{
			state.gsd = PdfUtil.fxd(dictionary["/LC"]);
		}
		if (dictionary["/SA"] != null)
		{
			state.gsg = PdfUtil.fyu(dictionary["/SA"].ToLower(), "true");
		}
		if (dictionary["/SM"] != null)
		{
			state.gsi = PdfUtil.fyh(dictionary["/SM"]);
		}
		if (dictionary["/TR"] != null)
		{
			state.gsh = dictionary["/TR"];
		}
		if (dictionary["/TR2"] != null)
		{
			state.gsh = dictionary["/TR2"];
		}
		if (dictionary["/LJ"] != null)
		{
			state.gse = PdfUtil.fxd(dictionary["/LJ"]);
		}
		if (dictionary["/ML"] != null)
		{
			state.gsb = PdfUtil.fyh(dictionary["/ML"]);
		}
		// /D has the form '[[array] phase]'. The outer brackets are stripped, the phase is the
		// text after the inner ']', and the array elements fill gsc with the phase stored last.
		// For example, '[[3 0 2] 1]' gives gsc = {3, 1, 2, 1}, because an element that is exactly
		// '0' becomes '1'. An empty array gives just {phase}.
		if (dictionary["/D"] != null)
		{
			string text = dictionary["/D"];
			text = text.Trim();
			text = text.Substring(1, text.Length - 2).Trim();
			double phase = PdfUtil.fyh(text.Substring(text.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
			text = text.Substring(1, text.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
			string[] array = text.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			state.gsc = new float[array.Length + 1];
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == "0")
				{
					array[i] = "1";
				}
				state.gsc[i] = PdfUtil.fyh(array[i]);
			}
			state.gsc[array.Length] = (float)phase;
		}
		// /BM is parsed by its name without the leading '/'. A name not in PDFBlendModes, or an
		// array value, makes Enum.Parse throw, and the mode falls back to Normal.
		if (dictionary["/BM"] == null)
		{
			return;
		}
		try
		{
			state.alkg = (PDFCore.Rendering.PDFBlendModes)Enum.Parse(typeof(PDFCore.Rendering.PDFBlendModes), dictionary["/BM"].Substring(1));
		}
		catch (Exception)
		{
			state.alkg = PDFCore.Rendering.PDFBlendModes.Normal;
		}
	}

	/// <summary>
	/// Reads operators until ReadNextOperator returns null, dispatches each by type and appends any
	/// items produced. Each item gets gzn equal to the list count at the time it is appended and,
	/// when ranges are given, its source stream number and local byte span. The stream is closed on
	/// normal completion. Any exception other than CancelException is rethrown as
	/// FeatureDisabledException carrying the failing operator's text. Errors inside a direct
	/// operator first go to document.RaiseException, which may clear rethrow so that operator is
	/// skipped.
	/// </summary>
	public List<ContentItem> InterpretContent(ref MemoryStream stream, ref Dictionary<string, FontInfo> fontTable, ref ContentStreamParser parser, ref List<PdfObject> images, ref List<PdfObject> forms, ref List<string> colorSpaces, ref PdfDocument2 document, bool extractText, bool topLevel, GroupCallback groupCallback, List<RunCharacter> ranges)
	{
		List<ContentItem> list = new List<ContentItem>();
		bool inMarkedContent = false;
		long operatorStart = 0L;
		long operatorEnd = 0L;
		// A non-null seed lets the loop start; the first real operator is read at the bottom of
		// the first pass.
		ContentStream op = new gl();
		try
		{
			while (op != null)
			{
				// An inline image queued by the lexer on the previous read is emitted before
				// anything else. It uses the current matrix through gtp, the text state and the
				// gsv() graphics state. Its name joins the file name with the running counter, for
				// example 'doc.pdf.inlineimage3.'.
				if (inlineImagePending)
				{
					inlineImagePending = false;
					inlineImageCount++;
					ContentItem imageItem = new ContentItem(parser.GetCurrentMatrix().gtp(), inlineImage, document.FileName + ".inlineimage" + inlineImageCount + ".", parser.TextState.hel(), parser.GraphicsState.gsv());
					imageItem.gzn = list.Count;
					AddItem(list, imageItem);
					op = ReadNextOperator(ref stream, ref colorSpaces);
					continue;
				}
				// EMC clears the parser's CurrentTextObject, which also lets operatorStart advance
				// again at the bottom of the loop.
				if (inMarkedContent && op.Type == ContentOperator.EndMarkedContent)
				{
					inMarkedContent = false;
					parser.CurrentTextObject = null;
				}
				// Marked points (MP, DP) are deliberately ignored.
				if (op.Type == ContentOperator.MarkedPointProperties || op.Type == ContentOperator.MarkedPoint)
				{
				}
				else if (op.Type == ContentOperator.BeginMarkedContent || op.Type == ContentOperator.BeginMarkedContentProperties)
				{
					inMarkedContent = true;
				}
				else if (directOperators.gih(op.Type))
				{
					op.algz = PdfUtil.gas(op.algz).Trim();
					try
					{
						ContentItem item = parser.ProcessOperation(op, extractText, topLevel);
						if (item != null)
						{
							if (ranges != null)
							{
								// Finds the range that holds operatorStart and records offsets
								// relative to that stream. With ranges (n1, 0, 100) and (n2, 100,
								// 140), an operator spanning bytes 120–130 records (n2, 20, 30).
								for (int k = 0; k < ranges.Count; k++)
								{
									if (operatorStart >= ranges[k].alkr && operatorStart < ranges[k].alks)
									{
										item.alku.Add(new RunCharacter(ranges[k].alkq, (int)operatorStart - ranges[k].alkr, (int)operatorEnd - ranges[k].alkr));
										break;
									}
								}
							}
							item.gzn = list.Count;
							AddItem(list, item);
						}
					}
					catch (Exception ex)
					{
						bool rethrow = true;
						document.RaiseException(ex.ToString(), ref rethrow);
						if (rethrow)
						{
							throw;
						}
					}
				}
				else if (op.Type == ContentOperator.SetFillColorSpace || op.Type == ContentOperator.SetStrokeColorSpace)
				{
					// The color-space operand is the text from the last '/' up to the next space,
					// so '/CS0 cs' gives '/CS0'. /Pattern is stored directly. Any other name is
					// looked up as the first GetColorSpaceNames entry that begins with the name
					// plus '/' or '['. The part of that entry from the first '/' after the name is
					// stored with ']' trimmed from both ends, so '/CS0/DeviceRGB' yields
					// '/DeviceRGB'. With no match, the state is left unchanged.
					string name = op.algz.Substring(op.algz.LastIndexOf("/", StringComparison.Ordinal));
					name = name.Substring(0, name.IndexOf(" ", StringComparison.Ordinal));
					if (name == "/Pattern")
					{
						if (op.Type == ContentOperator.SetFillColorSpace)
						{
							parser.GraphicsState.alkd = name;
						}
						else
						{
							parser.GraphicsState.grx = name;
						}
					}
					else
					{
						foreach (string colorSpace in colorSpaces)
						{
							if (colorSpace.StartsWith(name + "/") || colorSpace.StartsWith(name + "["))
							{
								string value = colorSpace.Substring(name.Length);
								value = value.Substring(value.IndexOf("/", StringComparison.Ordinal));
								value = value.Trim(']');
								if (op.Type == ContentOperator.SetFillColorSpace)
								{
									parser.GraphicsState.alkd = value;
								}
								else
								{
									parser.GraphicsState.grx = value;
								}
								break;
							}
						}
					}
				}
				else if (op.Type == ContentOperator.PaintXObject)
				{
					// Do outside a text block goes through the same XObject handling as inside
					// one.
					ProcessXObject(op, list, ref operatorStart, ref operatorEnd, parser, images, forms, document, extractText, groupCallback, ranges);
				}
				else
				{
					// Any other operator outside BT is discarded; the continue also skips the
					// operatorStart update at the bottom of the loop.
					if (op.Type != ContentOperator.BeginText)
					{
						op = ReadNextOperator(ref stream, ref colorSpaces);
						continue;
					}
					// For a text block, the parser state is reset and every operator up to ET is
					// handled in this inner loop. Because operatorStart is not updated inside,
					// position and position2 bracket each operator for its source range.
					parser.ResetState();
					long position = stream.Position;
					op = ReadNextOperator(ref stream, ref colorSpaces);
					long position2 = stream.Position;
					if (op != null && op.algz != null)
					{
						op.algz = PdfUtil.gas(op.algz).Trim();
					}
					string actualText = "";
					bool hasActualText = false;
					double shift = 0.0;
					while (op != null && op.Type != ContentOperator.EndText)
					{
						if (op.Type == ContentOperator.PaintXObject)
						{
							ProcessXObject(op, list, ref operatorStart, ref operatorEnd, parser, images, forms, document, extractText, groupCallback, ranges);
						}
						else if (op.Type == ContentOperator.SetFillColorSpace || op.Type == ContentOperator.SetStrokeColorSpace)
						{
							string text2 = op.algz.Substring(op.algz.LastIndexOf("/", StringComparison.Ordinal));
							text2 = text2.Substring(0, text2.IndexOf(" ", StringComparison.Ordinal));
							if (text2 == "/Pattern")
							{
								if (op.Type == ContentOperator.SetFillColorSpace)
								{
									parser.GraphicsState.alkd = text2;
								}
								else
								{
									parser.GraphicsState.grx = text2;
								}
							}
							else
							{
								foreach (string item2 in colorSpaces)
								{
									if (item2.StartsWith(text2 + "/") || item2.StartsWith(text2 + "["))
									{
										string text3 = PdfUtil.fxk(item2.Substring(text2.Length));
										if (op.Type == ContentOperator.SetFillColorSpace)
										{
											parser.GraphicsState.alkd = text3;
										}
										else
										{
											parser.GraphicsState.grx = text3;
										}
										break;
									}
								}
							}
						}
						else if (PdfUtil.fyu(op.algz, "/Span"))
						{
							int num6 = op.algz.IndexOf("/ActualText");
							if (num6 > -1)
							{
								hasActualText = true;
								string text4 = op.algz.Substring(num6 + 11);
								if (text4.IndexOf("(") > -1 && text4.IndexOf(")") > 0)
								{
									text4 = text4.Substring(0, text4.IndexOf(")"));
									string[] array = text4.Split('\\');
									StringBuilder stringBuilder = new StringBuilder();
									for (int j = 3; j < array.Length; j++)
									{
										if (array[j].Length == 3)
										{
											if (char.IsDigit(array[j][0]) && char.IsDigit(array[j][1]) && char.IsDigit(array[j][2]))
											{
												int value = Convert.ToInt32(array[j], 8);
												stringBuilder.Append(value.ToString());
											}
											else
											{
												stringBuilder.Append(array[j]);
											}
										}
										else
										{
											stringBuilder.Append(array[j][array[j].Length - 1]);
										}
									}
									actualText = stringBuilder.ToString();
								}
								else if (text4.IndexOf("<") > -1 && text4.IndexOf(">") > 0)
								{
									text4 = text4.Substring(1, text4.IndexOf(">") - 1);
									if (text4.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										int num7 = text4.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
										num7 = ((num7 != -1) ? num7 : text4.Length);
										text4 = text4.Substring(4, num7 - 4);
										byte[] bytes = PdfUtil.fyb(text4);
										actualText = Encoding.BigEndianUnicode.GetString(bytes);
									}
									else if (text4.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										int num8 = text4.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
										num8 = ((num8 != -1) ? num8 : text4.Length);
										text4 = text4.Substring(4, num8 - 4);
										byte[] bytes2 = PdfUtil.fyb(text4);
										actualText = Encoding.Unicode.GetString(bytes2);
									}
								}
							}
						}
						else
						{
							// Every other operator inside the block goes to the parser with
							// topLevel false.
							ContentItem textItem = parser.ProcessOperation(op, extractText, false);
							if (textItem != null)
							{
								if (ranges != null)
								{
									for (int k = 0; k < ranges.Count; k++)
									{
										if (position >= ranges[k].alkr && position < ranges[k].alks)
										{
											textItem.alku.Add(new RunCharacter(ranges[k].alkq, (int)position - ranges[k].alkr, (int)position2 - ranges[k].alkr));
											break;
										}
									}
								}
								// Once the ActualText has been used up, the next text item undoes
								// the total shift added for tabs and clears the flag.
								if (actualText == "" && hasActualText)
								{
									hasActualText = false;
									parser.PendingTransform = parser.PendingTransform.gtr(0.0 - shift);
									shift = 0.0;
								}
								// When the item's text has the same length as the ActualText, the
								// item's text is replaced. The one exception is a single space
								// standing in for a tab: the space is kept and the pending
								// transform is shifted by heb*hed/100 instead, so heb 10 and hed
								// 100 shift it by 10. The shift is summed so it can be undone
								// later.
								if (actualText != "" && textItem.alkw.Length == actualText.Length)
								{
									if (textItem.alkw == " " && actualText == "\t")
									{
										if (textItem.allk.heb != 0.0)
										{
											double tabShift = textItem.allk.heb * textItem.allk.hed / 100.0;
											parser.PendingTransform = parser.PendingTransform.gtr(tabShift);
											shift += tabShift;
										}
									}
									else
									{
										textItem.alkw = actualText;
									}
									actualText = "";
									textItem.gzn = list.Count;
								}
								else if (actualText != "" && textItem.alkw.Length > 0)
								{
									actualText = "";
								}
								textItem.gzn = list.Count;
								AddItem(list, textItem);
							}
						}
						// position and position2 bracket the next operator's bytes, including the
						// whitespace that ReadNextOperator consumes after it.
						position = stream.Position;
						op = ReadNextOperator(ref stream, ref colorSpaces);
						position2 = stream.Position;
						if (op != null && op.algz != null)
						{
							op.algz = PdfUtil.gau(op.algz).Trim();
						}
					}
					// Leaving the text block switches the lexer back to its outside table,
					// including when the inner loop ended at end of stream.
					inTextBlock = false;
				}
				// operatorStart advances only while the parser has no CurrentTextObject, so items
				// produced while one is open share the earlier start.
				if (parser.CurrentTextObject == null)
				{
					operatorStart = stream.Position;
				}
				op = ReadNextOperator(ref stream, ref colorSpaces);
				operatorEnd = stream.Position;
			}
		}
		catch (CancelException)
		{
			throw;
		}
		catch (Exception ex2)
		{
			string message = "Failed during extraction, line value = \"" + (op == null ? null : op.ToString()) + "\", (" + ex2.Message + "|" + ex2.InnerException?.ToString() + ")\r\n" + ex2.StackTrace + "\r\n";
			throw new FeatureDisabledException(message);
		}
		// The stream is closed only on this path; the exception paths above leave it open.
		stream.Close();
		return list;
	}

	/// <summary>
	/// Resolves a Do operand against the form list first, then the image list. The operand is the
	/// text before the last space, taken from its last '/', so '/Fm1 Do' gives '/Fm1'; an operand
	/// with no '/' gets '/Im' prefixed. A name that matches neither list adds nothing.
	/// </summary>
	private void ProcessXObject(ContentStream op, List<ContentItem> items, ref long operatorStart, ref long operatorEnd, ContentStreamParser parser, List<PdfObject> images, List<PdfObject> forms, PdfDocument2 document, bool extractText, GroupCallback groupCallback, List<RunCharacter> ranges)
	{
		string text = op.algz.Substring(0, op.algz.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
		int num = text.LastIndexOf("/", StringComparison.Ordinal);
		text = ((num > -1) ? text.Substring(num) : ("/Im" + text));
		bool found = false;
		foreach (PdfObject item in forms)
		{
			string text2 = item.Name;
			if (text2 == text)
			{
				if (processGroups && item.Dictionary["/Group"] != null)
				{
					if (groupCallback != null)
					{
						// Items returned with no graphics state get the state captured before the
						// callback ran. Each item is multiplied by the current matrix and numbered
						// consecutively from the current item count.
						GraphicsState2 state = parser.GraphicsState.gsv();
						ContentItem[] array = groupCallback(this, item.Dictionary, item.Number, ref document, parser);
						if (array != null)
						{
							int num2 = items.Count;
							ContentItem[] array2 = array;
							foreach (ContentItem groupItem in array2)
							{
								if (groupItem.alll == null)
								{
									groupItem.alll = state.gsv();
								}
								groupItem.allq *= parser.GetCurrentMatrix();
								groupItem.gzn = num2;
								num2++;
								AddItem(items, groupItem);
							}
						}
					}
				}
				else
				{
					// A separate parser runs the form. It uses the form's own fonts, or the page's
					// fonts when the form has no resources, and takes the caller's patterns and a
					// gsv() copy of the caller's graphics state.
					Dictionary<string, FontInfo> formFonts = LoadFonts(item.Dictionary, ref document, fontFolder) ?? fonts;
					ContentStreamParser formParser = new ContentStreamParser(ref document, fontFolder, formFonts, rotation, pageWidth, pageHeight, setting1, setting8, setting2, setting3, setting4, setting5, setting6, setting7, extractText);
					formParser.PatternsByName = parser.PatternsByName;
					formParser.GraphicsState = parser.GraphicsState.gsv();
					if (item.Dictionary["/Resources"] != null)
					{
						string reference = item.Dictionary["/Resources"];
						PdfDictionary resources = null;
						int num3 = 0;
						string[] parts = reference.Split(' ');
						resources = ((parts.Length == 3 && PdfUtil.fxf(parts[0], ref num3)) ? document.GetDictionary(num3) : new PdfDictionary(item.Dictionary["/Resources"]));
						if (resources["/ExtGState"] != null)
						{
							formParser.ExtGStatesByName = PdfUtil.fwt(resources["/ExtGState"], ref document);
						}
						if (resources["/Pattern"] != null)
						{
							formParser.PatternsByName = PdfUtil.fwt(resources["/Pattern"], ref document);
						}
						if (resources["/Shading"] != null)
						{
							formParser.ShadingsByName = PdfUtil.fwt(resources["/Shading"], ref document);
						}
					}
					// The form starts from the caller's transform, followed by its /Matrix, which
					// is applied by giving ProcessOperation the matrix text with ' cm' appended;
					// '[1 0 0 1 50 20]' becomes '1 0 0 1 50 20 cm'.
					if (item.Dictionary["/Matrix"] != null)
					{
						formParser.SetCurrentMatrix(parser.GetCurrentMatrix());
						string line = item.Dictionary["/Matrix"];
						line = line.Substring(1, line.Length - 2).Trim() + " cm";
						ContentStream value = new ha
						{
							algz = line
						};
						formParser.ProcessOperation(value, false, false);
					}
					else
					{
						formParser.SetCurrentMatrix(parser.GetCurrentMatrix());
					}
					PdfDictionary formDictionary = item.Dictionary;
					// activeForms.Add fails when this form is already being interpreted further
					// up, so a form that invokes itself directly or through other forms is skipped
					// instead of recursing without end. The finally block removes it, so later
					// separate uses of the form still run. A form with no data is skipped.
					if (item.Data != null && activeForms.Add(item.Number))
					{
						try
						{
							List<PdfObject> formImages = new List<PdfObject>();
							List<PdfObject> formForms = new List<PdfObject>();
							// Form color spaces come from the form's own resources or, when it has
							// none, from the page list.
							List<string> formColorSpaces = GetColorSpaceNames(item.Dictionary, document) ?? colorSpaceNames;
							CollectXObjects(ref formDictionary, ref document, out formForms, out formImages);
							byte[] bytes = StreamFilters.ApplyFilters(item, document);
							// A single range covers the form's whole decoded stream, so its items
							// record offsets within the form object rather than within the page.
							List<RunCharacter> formRanges = new List<RunCharacter>
							{
								new RunCharacter(item.Number, 0, bytes.Length)
							};
							MemoryStream formStream = new MemoryStream(bytes);
							List<ContentItem> list = InterpretContent(ref formStream, ref formFonts, ref formParser, ref formImages, ref formForms, ref formColorSpaces, ref document, extractText, false, groupCallback, formRanges);
							// Numbering counts every item from the nested list, but only items
							// that carry a graphics state (alll) are appended, so gzn values can
							// skip numbers.
							int num4 = items.Count;
							foreach (ContentItem item2 in list)
							{
								item2.gzn = num4;
								num4++;
							}
							for (int k = 0; k < list.Count; k++)
							{
								if (list[k].alll != null)
								{
									AddItem(items, list[k]);
								}
							}
							formStream.Close();
						}
						finally
						{
							activeForms.Remove(item.Number);
						}
					}
				}
				found = true;
				break;
			}
		}
		if (found)
		{
			return;
		}
		// Image names are trimmed before comparison. The item's matrix is the current transform
		// passed through gtu with the page size and rotation, and its source range uses
		// operatorStart and operatorEnd.
		foreach (PdfObject item3 in images)
		{
			string text3 = item3.Name.Trim();
			if (text3 == text)
			{
				ContentItem imageItem = new ContentItem(parser.GetCurrentMatrix().gtu(pageWidth, pageHeight, rotation), item3.Number, text, parser.TextState.hel(), parser.GraphicsState.gsv());
				if (ranges != null)
				{
					for (int l = 0; l < ranges.Count; l++)
					{
						if (operatorStart >= ranges[l].alkr && operatorStart < ranges[l].alks)
						{
							imageItem.alku.Add(new RunCharacter(ranges[l].alkq, (int)operatorStart - ranges[l].alkr, (int)operatorEnd - ranges[l].alkr));
							break;
						}
					}
				}
				imageItem.gzn = items.Count;
				AddItem(items, imageItem);
				found = true;
				// A /Mask given as an object reference adds a second item for the mask object,
				// named '/Mask' and placed the same way; that item gets no gzn or source range.
				if (item3.Dictionary["/Mask"] != null)
				{
					int m = -1;
					if (PdfUtil.fwx(item3.Dictionary["/Mask"], out m))
					{
						PdfObject maskObject = document.GetObject(m);
						AddItem(items, new ContentItem(parser.GetCurrentMatrix().gtu(pageWidth, pageHeight, rotation), maskObject.Number, "/Mask", parser.TextState.hel(), parser.GraphicsState.gsv()));
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Appends the item and reports progress at every hundredth item of this list: counts 100 and
	/// 200 call the callback, while 99 and 150 do not.
	/// </summary>
	private void AddItem(IList list, ContentItem item)
	{
		list.Add(item);
		if (progressCallback == null)
		{
			return;
		}
		if (list.Count % 100 == 0)
		{
			progressCallback(list.Count);
		}
	}

	/// <summary>
	/// Reads bytes from the current position until the text gathered so far ends in a recognized
	/// operator. It returns an operator object whose algz is all the trimmed text read, operands
	/// and operator together, or null at end of stream. Comments are skipped, control bytes become
	/// spaces, #xx escapes in names are decoded, and escapes inside literal strings are rewritten
	/// as three-digit octal. inTextBlock selects which operator table is used. Some tokens peek at
	/// the next byte to tell apart operators that share a prefix, such as 'c', 'cm' and 'cs', and
	/// seek back one byte when it does not belong.
	/// </summary>
	private ContentStream ReadNextOperator(ref MemoryStream stream, ref List<string> colorSpaces)
	{
		ContentStream op = null;
		if (stream.Position >= stream.Length)
		{
			return null;
		}
		// A single trailing space, CR or LF byte counts as end of stream.
		if (stream.Position == stream.Length - 1)
		{
			byte last = (byte)stream.ReadByte();
			if (last == 32 || last == 13 || last == 10)
			{
				return null;
			}
			stream.Seek(-1L, SeekOrigin.Current);
		}
		StringBuilder stringBuilder = new StringBuilder();
		char previous = ' ';
		int stringDepth = 0;
		int arrayDepth = 0;
		int current = stream.ReadByte();
		while (true)
		{
			if (current == -1)
			{
				return null;
			}
			byte b = (byte)current;
			char c = Convert.ToChar(b);
			// '%' outside a string starts a comment. Bytes up to CR or LF are dropped, and the
			// line break itself is processed on the next pass, where it becomes a space.
			if (b == 37 && stringDepth == 0)
			{
				for (current = stream.ReadByte(); current != 13 && current != 10; current = stream.ReadByte())
				{
					if (current == -1)
					{
						break;
					}
				}
				continue;
			}
			// Outside strings, bracket depth and '(' are tracked, so a match is tried only when no
			// array or string is open.
			if (stringDepth == 0)
			{
				if (c == '[')
				{
					arrayDepth++;
				}
				else if (c == ']')
				{
					arrayDepth--;
				}
				else if (c == '(')
				{
					stringDepth++;
				}
				// A CR that is followed by LF consumes the LF, so CR LF yields a single space.
				if (c == '\n')
				{
					stringBuilder.Append(' ');
				}
				else if (b < 32)
				{
					if (stream.Position < stream.Length && Convert.ToChar(stream.ReadByte()) != '\n')
					{
						stream.Seek(-1L, SeekOrigin.Current);
					}
					stringBuilder.Append(' ');
				}
				else
				{
					stringBuilder.Append(c);
				}
				// After '/', the name's bytes are read up to ']', '[', '>', a space or a line
				// break, with #xx decoded, so '/A#42' becomes '/AB'. The delimiter is pushed back.
				if (c == '/')
				{
					char nameChar = Convert.ToChar(stream.ReadByte());
					while (nameChar != ']' && nameChar != '[' && nameChar != '>' && nameChar != ' ' && nameChar != '\r' && nameChar != '\n' && stream.Position < stream.Length)
					{
						if (nameChar == '#')
						{
							char high = Convert.ToChar(stream.ReadByte());
							char low = Convert.ToChar(stream.ReadByte());
							char[] hex = new char[2] { high, low };
							byte decoded = byte.Parse(new string(hex), NumberStyles.AllowHexSpecifier);
							nameChar = Convert.ToChar(decoded);
						}
						stringBuilder.Append(nameChar);
						nameChar = Convert.ToChar(stream.ReadByte());
					}
					// When the text so far is exactly '/Span', the property dictionary through
					// '>>' is captured as one marked-content operator. If BMC or BDC shows up
					// first, the stream moves back four bytes and a bare '/Span' operator is
					// returned.
					if (stringBuilder.ToString() == "/Span")
					{
						stringBuilder.Append(' ');
						while (true)
						{
							nameChar = Convert.ToChar(stream.ReadByte());
							if (nameChar == '>')
							{
								stringBuilder.Append(nameChar);
								nameChar = Convert.ToChar(stream.ReadByte());
								if (nameChar == '>')
								{
									stringBuilder.Append(nameChar);
									return new ik
									{
										algz = stringBuilder.ToString().Trim()
									};
								}
							}
							stringBuilder.Append(nameChar);
							if (PdfUtil.fzl(stringBuilder.ToString(), "BMC") || PdfUtil.fzl(stringBuilder.ToString(), "BDC"))
							{
								stream.Seek(-4L, SeekOrigin.Current);
								return new ik
								{
									algz = "/Span"
								};
							}
						}
					}
					stream.Seek(-1L, SeekOrigin.Current);
				}
			}
			else
			{
				// Escapes in strings become three-digit octal, so '\)' becomes '\051' and '\n'
				// becomes '\012', which keeps later stages from seeing bare parentheses. A
				// backslash before a line break is a continuation and is dropped; other escaped
				// characters keep their backslash.
				if (previous == '\\')
				{
					if (c == ')')
					{
						stringBuilder.Append("\\051");
					}
					else if (c == '(')
					{
						stringBuilder.Append("\\050");
					}
					else if (c == 't')
					{
						stringBuilder.Append("\\011");
					}
					else if (c == 'b')
					{
						stringBuilder.Append("\\010");
					}
					else if (c == 'f')
					{
						stringBuilder.Append("\\014");
					}
					else if (c == 'r')
					{
						stringBuilder.Append("\\015");
					}
					else if (c == 'n')
					{
						stringBuilder.Append("\\012");
					}
					else if (c == '\\')
					{
						stringBuilder.Append("\\134");
					}
					else if (c != '\n' && c != '\r')
					{
						stringBuilder.Append("\\").Append(c);
					}
					previous = ' ';
					current = stream.ReadByte();
					continue;
				}
				if (c == ')')
				{
					stringDepth--;
				}
				else if (c == '(')
				{
					stringDepth++;
				}
				else if (c == '\\')
				{
					previous = '\\';
					current = stream.ReadByte();
					continue;
				}
				// Non-printable string bytes are written as a backslash plus three octal digits;
				// byte 200 becomes '\310'.
				if (' ' <= c && c <= '~')
				{
					stringBuilder.Append(c);
				}
				else
				{
					stringBuilder.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)c, 8))));
				}
			}
			// A match is tried only at top level and just after a non-space byte; fzl tests how
			// the gathered text ends.
			if (stringDepth == 0 && arrayDepth == 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
			{
				string token = stringBuilder.ToString();
				if (!inTextBlock)
				{
					if (PdfUtil.fzl(token, "BT"))
					{
						inTextBlock = true;
						op = new gm();
						break;
					}
					// BI counts only when the byte before it is not a letter or digit, so 'xBI' is
					// not matched. gqb reads the image, it is queued for InterpretContent's next
					// pass, and the gathered text is discarded.
					if (PdfUtil.fzl(token, "BI") && (token.Length == 2 || (token.Length > 2 && (char.IsWhiteSpace(token[token.Length - 2]) || char.IsControl(token[token.Length - 2]) || !char.IsLetterOrDigit(token[token.Length - 2])))))
					{
						inlineImage = gqb(ref stream, ref colorSpaces);
						inlineImagePending = true;
						stringBuilder = new StringBuilder();
						op = new go();
						break;
					}
					if (PdfUtil.fzl(token, "c"))
					{
						char c4 = Convert.ToChar(stream.ReadByte());
						switch (c4)
						{
						case 'm':
							op = new ha();
							stringBuilder.Append(c4);
							break;
						case 's':
							op = new hc();
							stringBuilder.Append(c4);
							break;
						default:
							stream.Seek(-1L, SeekOrigin.Current);
							op = new gt();
							break;
						}
						break;
					}
					// A single-letter path operator is accepted only when a space, CR, LF or end
					// of stream follows it. Otherwise the peeked byte is pushed back and reading
					// continues, so 'sh' is not taken for 's'.
					if (token == "h" || token == "S" || token == "n" || token == "s" || token == "F")
					{
						bool atEnd = false;
						char c5;
						if (stream.Position < stream.Length)
						{
							c5 = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							c5 = '\n';
							atEnd = true;
						}
						if (c5 == ' ' || c5 == '\r' || c5 == '\n')
						{
							switch (token[0])
							{
							case 'h':
								op = new ClosePathOperator();
								break;
							case 'S':
								op = new hn();
								break;
							case 'n':
								op = new hv();
								break;
							case 's':
								op = new ho();
								break;
							case 'F':
								op = new FillPathOperator();
								break;
							}
							if (!atEnd)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (token == "f" || token == "b" || token == "B" || token == "W")
					{
						bool atEnd2 = false;
						char c7;
						if (stream.Position < stream.Length)
						{
							c7 = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							c7 = '\n';
							atEnd2 = true;
						}
						if (c7 == ' ' || c7 == '\r' || c7 == '\n')
						{
							switch (token[0])
							{
							case 'b':
								op = new ht();
								break;
							case 'B':
								op = new hr();
								break;
							case 'W':
								op = new hw();
								break;
							case 'f':
								op = new FillPathOperator();
								break;
							}
							if (!atEnd2)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
						if (c7 == '*')
						{
							switch (token[0])
							{
							case 'b':
								op = new hu();
								break;
							case 'B':
								op = new hs();
								break;
							case 'W':
								op = new hx();
								break;
							case 'f':
								op = new hq();
								break;
							}
							stringBuilder.Append(c7);
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else
					{
						if (PdfUtil.fzl(token, "l"))
						{
							op = new LineToOperator2();
							break;
						}
						if (PdfUtil.fzl(token, "m"))
						{
							op = new MoveToOperator2();
							break;
						}
						// 'M' is told apart from 'MP' by peeking one byte; any other following
						// byte is pushed back and reading continues.
						if (PdfUtil.fzl(token, "M"))
						{
							char c9 = Convert.ToChar(stream.ReadByte());
							if (c9 == ' ' || c9 == '\r' || c9 == '\n')
							{
								stream.Seek(-1L, SeekOrigin.Current);
								op = new ib();
								break;
							}
							if (c9 == 'P')
							{
								op = new ii();
								stringBuilder.Append(c9);
								break;
							}
							stream.Seek(-1L, SeekOrigin.Current);
						}
						else
						{
							if (PdfUtil.fzl(token, "sh"))
							{
								op = new io();
								break;
							}
							if (PdfUtil.fzl(token, "re"))
							{
								op = new RectangleOperator2();
								break;
							}
							if (PdfUtil.fzl(token, "v"))
							{
								op = new gu();
								break;
							}
							if (PdfUtil.fzl(token, "y"))
							{
								op = new gv();
								break;
							}
							// 'd' is told apart from 'd0' and 'd1' by peeking one byte; at end of
							// stream the plain 'd' operator is taken.
							if (PdfUtil.fzl(token, "d"))
							{
								if (stream.Position == stream.Length)
								{
									op = new ic();
									break;
								}
								char c10 = Convert.ToChar(stream.ReadByte());
								if (c10 == ' ' || c10 == '\r' || c10 == '\n')
								{
									stream.Seek(-1L, SeekOrigin.Current);
									op = new ic();
									break;
								}
								if (c10 == '0')
								{
									stringBuilder.Append(c10);
									op = new ip();
									break;
								}
								if (c10 == '1')
								{
									stringBuilder.Append(c10);
									op = new iq();
									break;
								}
								stream.Seek(-1L, SeekOrigin.Current);
							}
							else
							{
								if (PdfUtil.fzl(token, "w"))
								{
									op = new LineWidthOperator2();
									break;
								}
								if (PdfUtil.fzl(token, "J"))
								{
									op = new hz();
									break;
								}
								if (PdfUtil.fzl(token, "j"))
								{
									op = new ia();
									break;
								}
								if (PdfUtil.fzl(token, "CS"))
								{
									op = new hb();
									break;
								}
								if (PdfUtil.fzl(token, "re"))
								{
									op = new RectangleOperator2();
									break;
								}
								if (PdfUtil.fzl(token, "i"))
								{
									op = new ig();
									break;
								}
								if (PdfUtil.fzl(token, "ri"))
								{
									op = new ie();
									break;
								}
								if (PdfUtil.fzl(token, "q"))
								{
									op = new SaveStateOperator();
									break;
								}
								if (PdfUtil.fzl(token, "Q") || token == "Q")
								{
									op = new RestoreStateOperator();
									break;
								}
								if (PdfUtil.fzl(token, "Do"))
								{
									op = new XObjectOperator();
									break;
								}
								if (PdfUtil.fzl(token, "Tc"))
								{
									op = new TcOperator();
									break;
								}
								if (PdfUtil.fzl(token, "Tf"))
								{
									op = new iy();
									break;
								}
								if (PdfUtil.fzl(token, "Tr"))
								{
									op = new iz();
									break;
								}
								if (PdfUtil.fzl(token, "Tw"))
								{
									op = new TwordOperator();
									break;
								}
								if (PdfUtil.fzl(token, "Tz"))
								{
									op = new iv();
									break;
								}
								if (PdfUtil.fzl(token, "TL"))
								{
									op = new iw();
									break;
								}
								// 'SC' and 'SCN', and likewise 'sc' and 'scn', are separated by
								// peeking one byte.
								if (PdfUtil.fzl(token, "SC"))
								{
									char c11 = Convert.ToChar(stream.ReadByte());
									if (c11 == ' ' || c11 == '\r' || c11 == '\n')
									{
										op = new hd();
										break;
									}
									if (c11 == 'N')
									{
										stringBuilder.Append('N');
										op = new he();
										break;
									}
									stream.Seek(-1L, SeekOrigin.Current);
								}
								else if (PdfUtil.fzl(token, "sc"))
								{
									char c12 = Convert.ToChar(stream.ReadByte());
									if (c12 == ' ' || c12 == '\r' || c12 == '\n')
									{
										op = new hf();
										break;
									}
									if (c12 == 'n')
									{
										stringBuilder.Append('n');
										op = new hg();
										break;
									}
									stream.Seek(-1L, SeekOrigin.Current);
								}
								else
								{
									if (PdfUtil.fzl(token, "RG"))
									{
										op = new hj();
										break;
									}
									if (PdfUtil.fzl(token, "rg"))
									{
										op = new hk();
										break;
									}
									if (PdfUtil.fzl(token, "K"))
									{
										op = new hl();
										break;
									}
									if (PdfUtil.fzl(token, "k"))
									{
										op = new hm();
										break;
									}
									// 'g' is told apart from 'gs' by peeking one byte. At end of
									// stream the operator is returned at once, before algz is
									// filled and without skipping trailing whitespace.
									if (PdfUtil.fzl(token, "g"))
									{
										current = stream.ReadByte();
										if (current == -1)
										{
											op = new hi();
											return op;
										}
										char c13 = Convert.ToChar(current);
										if (c13 == 's')
										{
											op = new ih();
											stringBuilder.Append(c13);
										}
										else
										{
											op = new hi();
											stream.Seek(-1L, SeekOrigin.Current);
										}
										break;
									}
									// 'G' followed by 'S' appends the 'S' to the text; any other
									// byte is pushed back.
									if (PdfUtil.fzl(token, "G"))
									{
										current = stream.ReadByte();
										if (current == -1)
										{
											op = new hh();
											return op;
										}
										char c14 = Convert.ToChar(current);
										if (c14 == 'S')
										{
											stringBuilder.Append(c14);
										}
										else
										{
											op = new hh();
											stream.Seek(-1L, SeekOrigin.Current);
										}
										break;
									}
									if (PdfUtil.fzl(token, "BMC"))
									{
										op = new ik();
										break;
									}
									if (PdfUtil.fzl(token, "BDC"))
									{
										op = new il();
										break;
									}
									if (PdfUtil.fzl(token, "EMC"))
									{
										op = new im();
										break;
									}
									if (PdfUtil.fzl(token, "BX"))
									{
										op = new jj();
										break;
									}
									if (PdfUtil.fzl(token, "EX"))
									{
										op = new jk();
										break;
									}
								}
							}
						}
					}
				}
				else
				{
					// Inside BT…ET only this table is used. It covers text, state, color,
					// marked-content and a few other operators, and path operators such as 'l' or
					// 're' are not matched here.
					if (PdfUtil.fzl(token, "ET"))
					{
						op = new gn();
						break;
					}
					if (PdfUtil.fzl(token, "q"))
					{
						op = new SaveStateOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Q") || token == "Q")
					{
						op = new RestoreStateOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Do"))
					{
						op = new XObjectOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Tm"))
					{
						op = new jd();
						break;
					}
					if (PdfUtil.fzl(token, "Tj"))
					{
						op = new TjStringOperator();
						break;
					}
					if (PdfUtil.fzl(token, "TJ"))
					{
						op = new jg();
						break;
					}
					if (PdfUtil.fzl(token, "Td"))
					{
						op = new EmptyToken();
						break;
					}
					if (PdfUtil.fzl(token, "TD"))
					{
						op = new jc();
						break;
					}
					if (PdfUtil.fzl(token, "Tr"))
					{
						op = new iz();
						break;
					}
					if (PdfUtil.fzl(token, "Tf"))
					{
						op = new iy();
						break;
					}
					// T*, ' and " are checked with fzj rather than fzl.
					if (PdfUtil.fzj(token, "T*"))
					{
						op = new TStarOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Tc"))
					{
						op = new TcOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Tw"))
					{
						op = new TwordOperator();
						break;
					}
					if (PdfUtil.fzl(token, "Tz"))
					{
						op = new iv();
						break;
					}
					if (PdfUtil.fzl(token, "TL"))
					{
						op = new iw();
						break;
					}
					if (PdfUtil.fzl(token, "Ts"))
					{
						op = new ja();
						break;
					}
					if (PdfUtil.fzl(token, "DP"))
					{
						op = new ij();
						break;
					}
					if (PdfUtil.fzl(token, "MP"))
					{
						op = new ii();
						break;
					}
					if (PdfUtil.fzl(token, "BMC"))
					{
						op = new ik();
						break;
					}
					if (PdfUtil.fzl(token, "BDC"))
					{
						op = new il();
						break;
					}
					if (PdfUtil.fzl(token, "EMC"))
					{
						op = new im();
						break;
					}
					if (PdfUtil.fzl(token, "SCN"))
					{
						op = new he();
						break;
					}
					if (PdfUtil.fzl(token, "scn"))
					{
						op = new hg();
						break;
					}
					if (PdfUtil.fzl(token, "w"))
					{
						op = new LineWidthOperator2();
						break;
					}
					if (PdfUtil.fzj(token, "'"))
					{
						op = new TjOperator();
						break;
					}
					if (PdfUtil.fzj(token, "\""))
					{
						op = new ji();
						break;
					}
					// Inside text blocks, 'c', 'cm' and 'cs' are told apart the same way as
					// outside.
					if (PdfUtil.fzl(token, "c"))
					{
						char c15 = Convert.ToChar(stream.ReadByte());
						if (c15 == 'm')
						{
							stringBuilder.Append(c15);
							op = new ha();
						}
						else if (c15 == 's')
						{
							stringBuilder.Append(c15);
							op = new hc();
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							op = new gt();
						}
						break;
					}
					if (PdfUtil.fzl(token, "CS"))
					{
						op = new hb();
						break;
					}
					if (PdfUtil.fzl(token, "SC"))
					{
						char c16 = Convert.ToChar(stream.ReadByte());
						if (c16 == ' ' || c16 == '\r' || c16 == '\n')
						{
							op = new hd();
							break;
						}
						if (c16 == 'N')
						{
							stringBuilder.Append('N');
							op = new he();
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else if (PdfUtil.fzl(token, "sc"))
					{
						char c17 = Convert.ToChar(stream.ReadByte());
						if (c17 == ' ' || c17 == '\r' || c17 == '\n')
						{
							op = new hf();
							break;
						}
						if (c17 == 'n')
						{
							stringBuilder.Append('n');
							op = new hg();
							break;
						}
						stream.Seek(-1L, SeekOrigin.Current);
					}
					else
					{
						if (PdfUtil.fzl(token, "RG"))
						{
							op = new hj();
							break;
						}
						if (PdfUtil.fzl(token, "rg"))
						{
							op = new hk();
							break;
						}
						if (PdfUtil.fzl(token, "K"))
						{
							op = new hl();
							break;
						}
						if (PdfUtil.fzl(token, "k"))
						{
							op = new hm();
							break;
						}
						if (PdfUtil.fzl(token, "g"))
						{
							char c18 = Convert.ToChar(stream.ReadByte());
							if (c18 == 's')
							{
								op = new ih();
								stringBuilder.Append(c18);
							}
							else
							{
								op = new hi();
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
						if (PdfUtil.fzl(token, "G"))
						{
							char c19 = Convert.ToChar(stream.ReadByte());
							if (c19 == 'S')
							{
								stringBuilder.Append(c19);
							}
							else
							{
								op = new hh();
								stream.Seek(-1L, SeekOrigin.Current);
							}
							break;
						}
					}
				}
			}
			current = stream.ReadByte();
		}
		// Whitespace after the operator is consumed, so the next call, and InterpretContent's
		// position marks, start at the next token.
		if (stream.Position < stream.Length)
		{
			byte next;
			do
			{
				next = (byte)stream.ReadByte();
			}
			while (next == 32 || next == 13 || next == 10);
			stream.Seek(-1L, SeekOrigin.Current);
		}
		// algz keeps the operands and the operator as one trimmed string; each consumer takes the
		// parts it needs from it.
		op.algz = stringBuilder.ToString().Trim();
		return op;
	}
}
