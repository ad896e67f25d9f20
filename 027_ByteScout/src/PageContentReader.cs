/*
 * Turns a PDF page's content streams into a flat, ordered list of PageElement objects for drawn
 * paths, text, images, inline images and nested forms. RenderContent gathers what a pass needs:
 * the decoded content bytes with per-stream segments, fonts, form and image XObjects, and color
 * space names from the page or its inherited resources. It then hands a fresh ContentRenderState
 * to ProcessOperators, which pulls operators one at a time from ReadOperator and routes each one
 * to the state, to the color space lookup, to DrawXObject or to the text-block loop. DrawXObject
 * re-enters ProcessOperators for form XObjects, guarded by activeForms. ReadOperator and
 * ProcessOperators share the inTextBlock and inline-image fields, so the two must run as a pair on
 * one stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

internal partial class PageContentReader
{
	/// <summary>
	/// When set, copied into ContentRenderState.aftg for every page-level state built by
	/// RenderContent.
	/// </summary>
	public bool IsolateGroups = false;
	private string fontFolder;
	/// <summary>
	/// Copied into ContentRenderState.aftw before operators are processed.
	/// </summary>
	private bool textMode;
	/// <summary>
	/// Switches ReadOperator between its two keyword tables. ReadOperator sets it on BT, and
	/// ProcessOperators clears it after the matching ET loop ends.
	/// </summary>
	private bool inTextBlock;
	/// <summary>
	/// Entries built by GetColorSpaceNames as resource key plus resolved space, such as
	/// "/CS0/DeviceRGB". The cs/CS handling in ProcessOperators searches this list by key prefix,
	/// and forms without their own list fall back to it.
	/// </summary>
	private List<string> colorSpaceNames;
	private List<PdfFont> fonts;
	private List<PageObject> images;
	private List<PageObject> forms;
	private int rotation;
	private double pageWidth;
	private double pageHeight;
	private double cropLeft;
	private double cropBottom;
	private double cropRight;
	private double cropTop;
	private double resolutionY;
	private double resolutionX;
	private double offsetX;
	private double offsetY;
	/// <summary>
	/// Filled by ReadOperator through afog when it meets BI. It is emitted as an element on the
	/// next pass of the ProcessOperators loop.
	/// </summary>
	private PageObject inlineImage;
	/// <summary>
	/// Handoff flag from ReadOperator to ProcessOperators. While it is true, the next loop pass
	/// emits inlineImage instead of handling the returned operator.
	/// </summary>
	private bool inlineImagePending;
	internal bool ShouldFlush;
	/// <summary>
	/// The first ContentRenderState built by RenderContent. Later passes whose own state has no
	/// afty borrow the root's afty.
	/// </summary>
	internal ContentRenderState RootContext;
	internal bool PreserveImages;
	/// <summary>
	/// Invoked by AddElement each time the target list reaches a multiple of 100 elements.
	/// </summary>
	public PageContentReader.ProgressCallback Progress;
	/// <summary>
	/// Operator kinds that ProcessOperators passes straight to ContentRenderState.afvc, which may
	/// return a PageElement.
	/// </summary>
	private OperatorSet<OperatorKind> graphicsOperators;
	internal bool SkipImages;
	/// <summary>
	/// Counter used to give each inline image a distinct name within this reader's lifetime. It is
	/// never reset between pages.
	/// </summary>
	private int inlineImageCount = 0;
	/// <summary>
	/// Object numbers of forms currently being expanded by DrawXObject. A form that draws itself,
	/// directly or through another form, is not expanded again while it is already on this set.
	/// </summary>
	private HashSet<int> activeForms = new HashSet<int>();
	public List<PdfFont> Fonts => fonts;
	public double ZoomX = 1.0;
	public double ZoomY = 1.0;
	public bool UseGroupHandler = true;

	/// <summary>
	/// Only stores geometry, resolution, crop box and offsets. These are handed unchanged to every
	/// ContentRenderState built here, both for the page and for each nested form.
	/// </summary>
	public PageContentReader(string fontFolder, bool textMode, int rotation, double pageWidth, double pageHeight, double resolutionX, double cropLeft, double cropBottom, double cropRight, double cropTop, double offsetX, double offsetY, double resolutionY, bool skipImages = false)
	{
		this.resolutionY = resolutionY;
		this.resolutionX = resolutionX;
		this.offsetX = offsetX;
		this.offsetY = offsetY;
		this.cropLeft = cropLeft;
		this.cropBottom = cropBottom;
		this.cropRight = cropRight;
		this.cropTop = cropTop;
		this.rotation = rotation;
		this.pageWidth = pageWidth;
		this.pageHeight = pageHeight;
		this.textMode = textMode;
		this.fontFolder = fontFolder;
		SkipImages = skipImages;
		// Path construction, painting, clipping, color, line style, graphics-state and a few font
		// and spacing operators go through ContentRenderState.afvc. Any operator kind not listed
		// here and not handled explicitly in ProcessOperators is skipped.
		graphicsOperators = new OperatorSet<OperatorKind>();
		graphicsOperators.Add(OperatorKind.LineTo);
		graphicsOperators.Add(OperatorKind.MoveTo);
		graphicsOperators.Add(OperatorKind.ConcatMatrix);
		graphicsOperators.Add(OperatorKind.SaveState);
		graphicsOperators.Add(OperatorKind.RestoreState);
		graphicsOperators.Add(OperatorKind.SetMiterLimit);
		graphicsOperators.Add(OperatorKind.SetTextRenderingMode);
		graphicsOperators.Add(OperatorKind.SetHorizontalScaling);
		graphicsOperators.Add(OperatorKind.SetFillColor);
		graphicsOperators.Add(OperatorKind.SetFillColorN);
		graphicsOperators.Add(OperatorKind.SetStrokeColor);
		graphicsOperators.Add(OperatorKind.SetStrokeColorN);
		graphicsOperators.Add(OperatorKind.SetFillRgb);
		graphicsOperators.Add(OperatorKind.SetStrokeRgb);
		graphicsOperators.Add(OperatorKind.SetFillGray);
		graphicsOperators.Add(OperatorKind.SetStrokeGray);
		graphicsOperators.Add(OperatorKind.SetFillCmyk);
		graphicsOperators.Add(OperatorKind.SetStrokeCmyk);
		graphicsOperators.Add(OperatorKind.SetLineWidth);
		graphicsOperators.Add(OperatorKind.SetGraphicsState);
		graphicsOperators.Add(OperatorKind.SetDash);
		graphicsOperators.Add(OperatorKind.SetLineJoin);
		graphicsOperators.Add(OperatorKind.SetLineCap);
		graphicsOperators.Add(OperatorKind.Rectangle);
		graphicsOperators.Add(OperatorKind.CurveTo);
		graphicsOperators.Add(OperatorKind.CurveToInitial);
		graphicsOperators.Add(OperatorKind.CurveToFinal);
		graphicsOperators.Add(OperatorKind.FillPath);
		graphicsOperators.Add(OperatorKind.FillEvenOdd);
		graphicsOperators.Add(OperatorKind.FillStrokePath);
		graphicsOperators.Add(OperatorKind.CloseStrokePath);
		graphicsOperators.Add(OperatorKind.StrokePath);
		graphicsOperators.Add(OperatorKind.ClosePath);
		graphicsOperators.Add(OperatorKind.ClipNonZero);
		graphicsOperators.Add(OperatorKind.EndPath);
		graphicsOperators.Add(OperatorKind.CloseFillStroke);
		graphicsOperators.Add(OperatorKind.CloseFillStrokeEvenOdd);
		graphicsOperators.Add(OperatorKind.FillStrokePath);
		graphicsOperators.Add(OperatorKind.FillStrokeEvenOdd);
		graphicsOperators.Add(OperatorKind.ClipEvenOdd);
		graphicsOperators.Add(OperatorKind.SetFlatness);
		graphicsOperators.Add(OperatorKind.SetRenderingIntent);
		graphicsOperators.Add(OperatorKind.SetCharWidth);
		graphicsOperators.Add(OperatorKind.SetCharWidthBounds);
		graphicsOperators.Add(OperatorKind.Shading);
		graphicsOperators.Add(OperatorKind.SetFont);
		graphicsOperators.Add(OperatorKind.SetWordSpacing);
	}

	/// <summary>
	/// Resources come from the page itself, or else from the nearest ancestor in the /Parent chain
	/// that has /Resources. When no resources or no /XObject entry is found, both out lists stay
	/// empty rather than null.
	/// </summary>
	public static void CollectXObjects(ref PdfDictionary page, ref PdfDocument document, out List<PageObject> formList, out List<PageObject> imageList)
	{
		formList = new List<PageObject>();
		imageList = new List<PageObject>();
		PdfDictionary resources = null;
		// A value for which aexh(…,'<') is false is treated as an indirect reference: aevn yields
		// the object number and adyw loads it. Otherwise the text is parsed as an inline
		// dictionary.
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			if (!ImageKinds.aexh(reference, '<'))
			{
				int objectNumber = ImageKinds.aevn(reference);
				resources = document.adyw(objectNumber);
			}
			else
			{
				resources = new PdfDictionary(page["/Resources"]);
			}
		}
		else if (page["/Parent"] != null)
		{
			// Walks upward one /Parent at a time. It stops at the first node with /Resources or at
			// a node with no /Parent, in which case resources stays null.
			string parentReference = page["/Parent"];
			while (true)
			{
				PdfDictionary parent = ResolveDictionary(parentReference, ref document);
				if (parent["/Resources"] != null)
				{
					string parentResources = parent["/Resources"];
					if (!ImageKinds.aexh(parentResources, '<'))
					{
						int parentNumber = ImageKinds.aevn(parentResources);
						resources = document.adyw(parentNumber);
						break;
					}
					resources = new PdfDictionary(parent["/Resources"]);
					break;
				}
				if (parent["/Parent"] == null)
				{
					break;
				}
				parentReference = parent["/Parent"];
			}
		}
		// If neither the page nor any ancestor has resources, or those resources have no /XObject,
		// the method returns with both lists empty.
		if (resources == null || resources["/XObject"] == null)
		{
			return;
		}
		string xObjects = resources["/XObject"];
		PdfDictionary xObjectDictionary = null;
		if (!ImageKinds.aexh(xObjects, '<'))
		{
			int xObjectNumber = ImageKinds.aevn(xObjects);
			xObjectDictionary = document.adyw(xObjectNumber);
		}
		else
		{
			xObjectDictionary = new PdfDictionary(xObjects);
		}
		// -1 disables the exclusion check, so every entry of the top-level XObject dictionary is
		// considered.
		CollectXObjectEntries(ref document, xObjectDictionary, ref formList, ref imageList, -1);
	}

	/// <summary>
	/// Classifies each entry of an XObject dictionary into forms or images, naming each PageObject
	/// after its key through aezf. Entries whose object cannot be loaded, or that are neither form
	/// nor image, are skipped.
	/// </summary>
	private static void CollectXObjectEntries(ref PdfDocument document, PdfDictionary xObjects, ref List<PageObject> formList, ref List<PageObject> imageList, int excludedObject)
	{
		foreach (DictionaryEntry entry in xObjects)
		{
			int objectNumber = ImageKinds.aevn((string)entry.Value);
			string name = ImageKinds.aezf((string)entry.Key);
			// Used by the mask recursion below so that an image's own object number is not
			// collected a second time from its synthetic mask dictionary.
			if (excludedObject > -1 && excludedObject == objectNumber)
			{
				continue;
			}
			PdfDictionary dictionary = document.adyw(objectNumber);
			if (dictionary == null)
			{
				continue;
			}
			if (dictionary.IsForm)
			{
				PageObject form = document.adzc(objectNumber);
				form.Name = name;
				formList.Add(form);
				continue;
			}
			if (!dictionary.IsImage)
			{
				continue;
			}
			PageObject image = document.adzc(objectNumber);
			image.Name = name;
			imageList.Add(image);
			// Only when the image has /Mask and aevl accepts that value is the mask followed.
			// Otherwise the loop moves to the next entry.
			if (dictionary["/Mask"] == null || !ImageKinds.aevl(dictionary["/Mask"]))
			{
				continue;
			}
			// Wraps the mask value in a one-entry dictionary so the same routine can collect it.
			// The mask object lands in imageList under the name aezf gives for "/Mask".
			PdfDictionary mask = new PdfDictionary("<</Mask " + dictionary["/Mask"] + ">>");
			CollectXObjectEntries(ref document, mask, ref formList, ref imageList, objectNumber);
		}
	}

	/// <summary>
	/// Turns a reference string into its object number with aevn and loads that object through
	/// adyw.
	/// </summary>
	private static PdfDictionary ResolveDictionary(string reference, ref PdfDocument document)
	{
		int objectNumber = ImageKinds.aevn(reference);
		return document.adyw(objectNumber);
	}

	/// <summary>
	/// Returns null when no resources are found on the page or its ancestors, and an empty list
	/// when resources exist without /ColorSpace. Callers such as DrawXObject use ?? to fall back to
	/// the page list.
	/// </summary>
	public static List<string> GetColorSpaceNames(PdfDictionary page, PdfDocument document)
	{
		List<string> names = new List<string>();
		PdfDictionary resources = null;
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			if (ImageKinds.aexh(reference, '<'))
			{
				resources = new PdfDictionary(reference);
			}
			else
			{
				int objectNumber = ImageKinds.aevn(reference);
				resources = document.adyw(objectNumber);
			}
		}
		else if (page["/Parent"] != null)
		{
			// Same ancestor walk as in CollectXObjects: the first node with /Resources wins, and
			// reaching a node with no /Parent leaves resources null.
			string parentReference = page["/Parent"];
			while (true)
			{
				PdfDictionary parent = ResolveDictionary(parentReference, ref document);
				if (parent["/Resources"] != null)
				{
					string parentResources = parent["/Resources"];
					if (ImageKinds.aexh(parentResources, '<'))
					{
						resources = new PdfDictionary(parentResources);
						break;
					}
					int parentNumber = ImageKinds.aevn(parentResources);
					resources = document.adyw(parentNumber);
					break;
				}
				if (parent["/Parent"] == null)
				{
					break;
				}
				parentReference = parent["/Parent"];
			}
		}
		if (resources == null)
		{
			return null;
		}
		// Each entry is turned into one string of key followed by the resolved space.
		// ProcessOperators later matches cs/CS operands against these strings by prefix.
		if (resources["/ColorSpace"] != null)
		{
			PdfDictionary colorSpaces = null;
			string colorSpaceReference = resources["/ColorSpace"];
			if (!ImageKinds.aexh(colorSpaceReference, '<'))
			{
				int colorSpaceNumber = ImageKinds.aevn(colorSpaceReference);
				colorSpaces = document.adyw(colorSpaceNumber);
			}
			else
			{
				colorSpaces = new PdfDictionary(resources["/ColorSpace"]);
			}
			foreach (DictionaryEntry entry in colorSpaces)
			{
				string value = (string)entry.Value;
				string definition = "";
				string key = (string)entry.Key;
				string[] parts = value.Split(new char[1]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				// A value of three tokens ending in "R", such as "7 0 R", is an indirect reference
				// whose definition text is fetched by object number.
				if (parts.Length == 3 && parts[2] == "R")
				{
					int objectNumber = ImageKinds.aevq(parts[0]);
					long offset = document.adzd(objectNumber);
					// A negative offset from adzd means the object is not at a file position. Its
					// text is then looked up by number, as an invariant-culture string, in each
					// PdfResourceMap of document.advu until one contains it.
					if (offset < 0)
					{
						foreach (PdfResourceMap map in document.advu)
						{
							if (map.aedo(objectNumber.ToString(CultureInfo.InvariantCulture)))
							{
								definition = map[objectNumber.ToString(CultureInfo.InvariantCulture)];
								break;
							}
						}
					}
					else
					{
						// Seeks the document stream advz to the object's offset and reads it with
						// aeaq. An empty or null result falls back to reading with aeap at the
						// same offset.
						PdfDictionary objectDictionary = null;
						document.advz.Seek(offset, SeekOrigin.Begin);
						definition = document.aeaq(out objectNumber, out objectDictionary);
						if (definition == null || definition.Length == 0)
						{
							definition = document.aeap(offset);
						}
					}
				}
				else if (parts[0] == "[/ICCBased" && parts.Length >= 4 && parts[3][0] == 'R')
				{
					// For an array starting "[/ICCBased" with an "R" in the fourth token, parts[1]
					// is the profile's object number, e.g. "[/ICCBased 5 0 R]" gives 5. The
					// definition comes from afcc applied to that profile dictionary.
					int profileNumber = ImageKinds.aevq(parts[1]);
					if (document.adzd(profileNumber) < 0)
					{
						foreach (PdfResourceMap map in document.advu)
						{
							if (map.aedo(profileNumber.ToString(CultureInfo.InvariantCulture)))
							{
								definition = ImageKinds.afcc(new PdfDictionary(map[profileNumber.ToString(CultureInfo.InvariantCulture)]));
								break;
							}
						}
					}
					else
					{
						definition = ImageKinds.afcc(document.adyw(profileNumber));
					}
				}
				else
				{
					// Indexed arrays keep their full value as the definition, and any other direct
					// value falls back to the key itself.
					definition = ((!(parts[0] == "[/Indexed")) ? ((string)entry.Key) : value);
				}
				// The definition is wrapped as "<</ColorSpace …>>" in a throwaway PageObject so
				// that document.adzu can resolve it to a name.
				PdfDictionary wrapper = new PdfDictionary("<</ColorSpace " + definition + ">>");
				PageObject wrapperObject = new PageObject(0L, 0, wrapper, null);
				string resolved = document.adzu(ref wrapperObject);
				// When the aevx-processed definition satisfies aexf with "/Sep", or adzu returned
				// nothing, the definition itself is used as the resolved name.
				definition = ImageKinds.aevx(definition);
				if (ImageKinds.aexf(definition, "/Sep") || resolved.Length == 0)
				{
					resolved = definition;
				}
				// Entries whose key equals the resolved name and is "/CSpg" or "/CSp" are left
				// out. Otherwise the key is joined with the resolved name, or with the raw value
				// when the two are equal. For example, key "/CS0" resolving to "/DeviceRGB" gives
				// "/CS0/DeviceRGB".
				if (!(key == resolved && (resolved == "/CSpg" || resolved == "/CSp")))
				{
					key = ((!(key == resolved)) ? (key + resolved) : (key + value));
					names.Add(key);
				}
			}
		}
		return names;
	}

	/// <summary>
	/// Builds PdfFont objects for every /Font entry visible to the page, using the same resource
	/// lookup as the methods above. Returns null when no resources are found, which DrawXObject
	/// replaces with the page fonts. When document.bebd is set, it also checks each font and
	/// records warnings.
	/// </summary>
	public static List<PdfFont> LoadFonts(PdfDictionary page, ref PdfDocument document, string fontFolder)
	{
		List<PdfFont> fontList = new List<PdfFont>();
		PdfDictionary resources = null;
		if (page["/Resources"] != null)
		{
			string reference = page["/Resources"];
			if (ImageKinds.aexh(reference, '<'))
			{
				resources = new PdfDictionary(reference);
			}
			else
			{
				int objectNumber = ImageKinds.aevn(reference);
				resources = document.adyw(objectNumber);
			}
		}
		else if (page["/Parent"] != null)
		{
			string parentReference = page["/Parent"];
			while (true)
			{
				PdfDictionary parent = ResolveDictionary(parentReference, ref document);
				if (parent["/Resources"] != null)
				{
					string parentResources = parent["/Resources"];
					if (ImageKinds.aexh(parentResources, '<'))
					{
						resources = new PdfDictionary(parentResources);
						break;
					}
					int parentNumber = ImageKinds.aevn(parentResources);
					resources = document.adyw(parentNumber);
					break;
				}
				if (parent["/Parent"] == null)
				{
					break;
				}
				parentReference = parent["/Parent"];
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
			if (!ImageKinds.aexh(fontReference, '<'))
			{
				int fontDictionaryNumber = ImageKinds.aevn(fontReference);
				fontDictionary = document.adyw(fontDictionaryNumber);
			}
			else
			{
				fontDictionary = new PdfDictionary(resources["/Font"]);
			}
			foreach (DictionaryEntry entry in fontDictionary)
			{
				// A font written inline as a dictionary is built from a PageObject with offset 0
				// and number 0. Its Name is not set, unlike the referenced fonts below.
				if (ImageKinds.aexf((string)entry.Value, "<<") && ImageKinds.aexu((string)entry.Value, ">>"))
				{
					PdfFont item = new PdfFont(new PageObject(0L, 0, new PdfDictionary((string)entry.Value), null), document, fontFolder);
					fontList.Add(item);
				}
				else
				{
					// For a referenced font, a negative offset means its source text is looked up
					// by number in the document.advu maps. Otherwise the object at that offset is
					// loaded with adzb. Both paths name the font after its resource key through
					// aezf.
					int objectNumber = ImageKinds.aevn((string)entry.Value);
					long offset = document.adzd(objectNumber);
					if (offset < 0)
					{
						foreach (PdfResourceMap map in document.advu)
						{
							if (map.aedo(objectNumber.ToString(CultureInfo.InvariantCulture)))
							{
								string fontSource = map[objectNumber.ToString(CultureInfo.InvariantCulture)];
								PdfFont item2 = new PdfFont(new PageObject(offset, objectNumber, new PdfDictionary(fontSource), null), document, fontFolder);
								item2.Name = ImageKinds.aezf((string)entry.Key);
								fontList.Add(item2);
								break;
							}
						}
					}
					else
					{
						PdfFont item3 = new PdfFont(document.adzb(offset), document, fontFolder);
						item3.Name = ImageKinds.aezf((string)entry.Key);
						fontList.Add(item3);
					}
				}
			}
		}
		// Each check below that fails sets document.bebe to false and records a FontWarnings
		// message through adxb. The loop visits every font, so one font can add several warnings.
		if (document.bebd)
		{
			int index = 0;
			while (index < fontList.Count)
			{
				// Triggers when a CIDFontType2 font, either the font itself or its bemo, has no
				// /CIDToGIDMap in its bedk dictionary.
				if (fontList[index].Type == PDFCore.Font.FontType.CIDFontType2 && !fontList[index].bedk.Contains("/CIDToGIDMap") || (fontList[index].bemo != null && fontList[index].bemo.Type == PDFCore.Font.FontType.CIDFontType2 && !fontList[index].bemo.bedk.Contains("/CIDToGIDMap")))
				{
					document.bebe = false;
					document.adxb(FontWarnings.aetr);
				}
				// Applies to CID fonts directly or through bemo. Without aghz, the /Encoding must
				// be /Identity-H or /Identity-V. With aghz, the /WMode in aghi is compared against
				// every /WMode line of the decoded aghz stream.
				if (fontList[index].Type == PDFCore.Font.FontType.CIDFontType0 || fontList[index].Type == PDFCore.Font.FontType.CIDFontType2 || (fontList[index].bemo != null && (fontList[index].bemo.Type == PDFCore.Font.FontType.CIDFontType0 || fontList[index].bemo.Type == PDFCore.Font.FontType.CIDFontType2)))
				{
					if (fontList[index].aghz == null)
					{
						if (fontList[index].bedk["/Encoding"] != "/Identity-H" && fontList[index].bedk["/Encoding"] != "/Identity-V")
						{
							document.bebe = false;
							document.adxb(FontWarnings.aets);
						}
					}
					else if (fontList[index].aghi.Contains("/WMode"))
					{
						// Each line holding /WMode is split on spaces, and its second token must
						// equal the aghi value. For example, the line "/WMode 1 def" checked
						// against aghi "/WMode 0" fails.
						string writingMode = fontList[index].aghi["/WMode"];
						string[] lines = Encoding.ASCII.GetString(PdfStreamDecoder.aety(fontList[index].aghz, document)).Split(new char[1]
						{
							'\n'
						});
						for (int j = 0; j < lines.Length; j++)
						{
							if (lines[j].Contains("/WMode"))
							{
								string[] tokens = lines[j].Trim().Split(new char[1]
								{
									' '
								});
								if (writingMode != tokens[1])
								{
									document.bebe = false;
									document.adxb(FontWarnings.aett);
								}
							}
						}
					}
				}
				// For fonts whose Type is 0 or a CID type: when bedl is null on the font and on
				// bemo, and bemg has no /FontFile, /FontFile2 or /FontFile3, the warning names the
				// font by bemg's /FontName or else by belz.
				if (fontList[index].Type == 0 || fontList[index].Type == PDFCore.Font.FontType.CIDFontType0 || fontList[index].Type == PDFCore.Font.FontType.CIDFontType2)
				{
					if (fontList[index].bedl == null && (fontList[index].bemo == null || fontList[index].bemo.bedl == null) && (fontList[index].bemg == null || (!fontList[index].bemg.Contains("/FontFile") && !fontList[index].bemg.Contains("/FontFile2") && !fontList[index].bemg.Contains("/FontFile3"))))
					{
						document.bebe = false;
						string fontName;
						if (fontList[index].bemg != null && fontList[index].bemg.Contains("/FontName"))
						{
							fontName = fontList[index].bemg["/FontName"];
						}
						else
						{
							fontName = fontList[index].belz;
						}
						document.adxb(string.Format(FontWarnings.aetu, fontName));
					}
				}
				// A Type1 font with a bemg dictionary that lacks /CharSet also fails the check.
				if (fontList[index].Type == PDFCore.Font.FontType.Type1 && fontList[index].bemg != null && !fontList[index].bemg.Contains("/CharSet"))
				{
					document.bebe = false;
					document.adxb(FontWarnings.aetv);
				}
				index++;
			}
			return fontList;
		}
		return fontList;
	}

	/// <summary>
	/// Concatenates every decoded content stream of the page into one MemoryStream positioned at 0.
	/// For each stream it appends a CellAddress of object number, start offset and length, so
	/// operator positions can be mapped back to their source stream.
	/// </summary>
	private MemoryStream ReadContentStreams(PdfDictionary page, ref PdfDocument document, ref List<CellAddress> segments)
	{
		MemoryStream memoryStream = new MemoryStream();
		string contents = page["/Contents"];
		if (contents != null)
		{
			PageObject contentObject = null;
			// When /Contents is a single reference, the object's own form decides the reference
			// list: text from bedl when there is no dictionary, an /ObjectAsArray entry when
			// present, or the reference wrapped in brackets.
			if (!ImageKinds.aexh(contents, '['))
			{
				int objectNumber = ImageKinds.aevn(contents);
				contentObject = document.adzc(objectNumber);
				if (contentObject.bedk == null)
				{
					contents = ImageKinds.aeww(contentObject.bedl);
					contents = ImageKinds.aezb(contents).Trim();
				}
				else if (contentObject.bedk["/ObjectAsArray"] != null)
				{
					contents = contentObject.bedk["/ObjectAsArray"];
				}
				else
				{
					contents = "[" + contents + "]";
				}
			}
			// afas turns the contents text into object references, and each one is decoded in
			// order.
			List<PdfObjectReference> references = ImageKinds.afas(contents, document);
			foreach (PdfObjectReference reference in references)
			{
				PageObject streamObject = document.adzc(reference.aedk);
				if (contentObject == null || contentObject.bedj != reference.aedk)
				{
					streamObject = document.adzc(reference.aedk);
				}
				else
				{
					streamObject = contentObject;
				}
				// Streams with no data are skipped and get no segment, so segment offsets only
				// cover bytes actually written.
				if (streamObject.bedl != null && streamObject.bedl.Length != 0)
				{
					byte[] data = PdfStreamDecoder.aety(streamObject, document);
					// For example, two streams of 50 and 30 bytes give segments (obj1, 0, 50) and
					// (obj2, 50, 30). An operator at byte 60 then falls in the second stream at
					// offset 10.
					CellAddress segment = new CellAddress(streamObject.bedj, (int)memoryStream.Length, data.Length);
					segments.Add(segment);
					memoryStream.Write(data, 0, data.Length);
				}
			}
		}
		memoryStream.Seek(0L, SeekOrigin.Begin);
		return memoryStream;
	}

	/// <summary>
	/// Convenience entry that renders without options or color overrides.
	/// </summary>
	public List<PageElement> Render(ref PdfDictionary page, ref PdfDocument document, bool detailed, bool topLevel, PageContentReader.GroupRenderHandler groupHandler, ContentRenderState inherited = null)
	{
		return RenderContent(ref page, ref document, detailed, null, null, null, topLevel, groupHandler, inherited);
	}

	/// <summary>
	/// Order matters here: the content bytes, fonts, XObjects and color space names are gathered
	/// before the state is built, and the state must be fully configured before ProcessOperators
	/// reads its first operator.
	/// </summary>
	public List<PageElement> RenderContent(ref PdfDictionary page, ref PdfDocument document, bool detailed, RenderOptions2 options, object fillColor, object strokeColor, bool topLevel, PageContentReader.GroupRenderHandler groupHandler, ContentRenderState inherited = null)
	{
		List<CellAddress> segments = new List<CellAddress>();
		MemoryStream memoryStream = ReadContentStreams(page, ref document, ref segments);
		fonts = LoadFonts(page, ref document, fontFolder);
		forms = new List<PageObject>();
		images = new List<PageObject>();
		CollectXObjects(ref page, ref document, out forms, out images);
		colorSpaceNames = GetColorSpaceNames(page, document);
		// Each call builds a fresh state with the reader's geometry. Only afub and afty may be
		// taken from an inherited state, below.
		ContentRenderState state = new ContentRenderState(ref document, fontFolder, fonts, rotation, pageWidth, pageHeight, resolutionX, resolutionY, cropLeft, cropBottom, cropRight, cropTop, offsetX, offsetY, detailed);
		state.aftg = IsolateGroups;
		state.afui = PreserveImages;
		state.afuj = SkipImages;
		state.aftw = textMode;
		// Options are applied before the inherited state is copied, so inherited afub and afty
		// overwrite whatever afuy set for them.
		if (options != null)
		{
			state.afuy(options);
		}
		if (inherited != null)
		{
			state.afub = inherited.afub;
			state.afty = inherited.afty;
		}
		// Unlike the helper methods, this looks only at the page and its immediate parent.
		// ExtGState, Pattern and Shading resources are loaded into afty, afua and aftz through
		// aevi.
		if (page["/Resources"] != null)
		{
			string text = page["/Resources"];
			int resourcesNumber = 0;
			PdfDictionary resources;
			// A value of three space-separated parts whose first part aevs parses as a number is
			// treated as an indirect reference. Anything else is parsed as an inline dictionary.
			if (text.Split(' ').Length == 3 && ImageKinds.aevs(text.Split(' ')[0], ref resourcesNumber))
			{
				resources = document.adyw(resourcesNumber);
			}
			else
			{
				resources = new PdfDictionary(page["/Resources"]);
			}
			if (resources["/ExtGState"] != null)
			{
				state.afty = ImageKinds.aevi(resources["/ExtGState"], ref document);
			}
			if (resources["/Pattern"] != null)
			{
				state.afua = ImageKinds.aevi(resources["/Pattern"], ref document);
			}
			if (resources["/Shading"] != null)
			{
				state.aftz = ImageKinds.aevi(resources["/Shading"], ref document);
			}
		}
		else if (page["/Parent"] != null)
		{
			// Fallback when the page has no /Resources: only the direct parent is read, and a
			// grandparent's resources are never reached here.
			int parentNumber = ImageKinds.aevn(page["/Parent"]);
			PdfDictionary parent = document.adyw(parentNumber);
			if (parent["/Resources"] != null)
			{
				string text2 = parent["/Resources"];
				int parentResourcesNumber = 0;
				PdfDictionary parentResources;
				if (text2.Split(' ').Length == 3 && ImageKinds.aevs(text2.Split(' ')[0], ref parentResourcesNumber))
				{
					parentResources = document.adyw(parentResourcesNumber);
				}
				else
				{
					parentResources = new PdfDictionary(parent["/Resources"]);
				}
				if (parentResources["/ExtGState"] != null)
				{
					state.afty = ImageKinds.aevi(parentResources["/ExtGState"], ref document);
				}
				if (parentResources["/Pattern"] != null)
				{
					state.afua = ImageKinds.aevi(parentResources["/Pattern"], ref document);
				}
				if (parentResources["/Shading"] != null)
				{
					state.aftz = ImageKinds.aevi(parentResources["/Shading"], ref document);
				}
			}
		}
		// Color overrides are applied last, after resources and inheritance, so they always win
		// over inherited stroke and fill colors.
		if (strokeColor != null)
		{
			state.afub.afqf = (Color)strokeColor;
		}
		if (fillColor != null)
		{
			state.afub.afqe = (Color)fillColor;
		}
		// The first render through this reader becomes RootContext. Later renders whose resources
		// supplied no ExtGState borrow the root's afty.
		if (RootContext != null)
		{
			if (state.afty == null)
			{
				state.afty = RootContext.afty;
			}
		}
		else if (state == null || RootContext == null)
		{
			RootContext = state;
		}
		// The fields fonts, images, forms and colorSpaceNames are passed by ref, so nested form
		// processing works on the same lists.
		return ProcessOperators(ref memoryStream, ref fonts, ref state, ref images, ref forms, ref colorSpaceNames, ref document, detailed, topLevel, groupHandler, segments);
	}

	/// <summary>
	/// Looks up the ExtGState entry whose key equals name, inline or indirect, and applies it. If
	/// no key matches, an empty dictionary is applied and the state is left unchanged. A null table
	/// does nothing.
	/// </summary>
	public static void ApplyExtGStateEntry(ref GraphicsState state, ref Hashtable extGStates, ref PdfDocument document, string name)
	{
		if (extGStates != null)
		{
			PdfDictionary dictionary = new PdfDictionary("<<>>");
			foreach (DictionaryEntry item in extGStates)
			{
				if (!object.Equals(item.Key, name))
				{
					continue;
				}
				if (ImageKinds.aexf((string)item.Value, "<<"))
				{
					dictionary = new PdfDictionary((string)item.Value);
				}
				else
				{
					dictionary = document.adyw(ImageKinds.aevn((string)item.Value));
				}
				break;
			}
			ApplyGraphicsStateDictionary(ref state, ref document, dictionary);
		}
	}

	/// <summary>
	/// Copies each graphics-state key that is present into the matching GraphicsState field. Keys
	/// that are absent leave the current values untouched.
	/// </summary>
	public static void ApplyGraphicsStateDictionary(ref GraphicsState state, ref PdfDocument document, PdfDictionary dictionary)
	{
		// /OP sets afqa and also afqb, unless /op is present. In that case the /op block below
		// sets afqb on its own.
		if (dictionary["/OP"] != null)
		{
			state.afqa = ImageKinds.aexh(dictionary["/OP"].ToLower(), 't');
			if (dictionary["/op"] == null)
			{
				state.afqb = ImageKinds.aexh(dictionary["/OP"].ToLower(), 't');
			}
		}
		if (dictionary["/SMask"] != null)
		{
			state.afpw = dictionary["/SMask"];
		}
		// Runs after the /OP block, so an explicit /op always decides afqb.
		if (dictionary["/op"] != null)
		{
			state.afqb = ImageKinds.aexf(dictionary["/op"].ToLower(), "true");
		}
		if (dictionary["/OPM"] != null)
		{
			state.afpz = ImageKinds.aevq(dictionary["/OPM"]);
		}
		if (dictionary["/CA"] != null)
		{
			state.bekb = ImageKinds.aewu(dictionary["/CA"]);
		}
		if (dictionary["/ca"] != null)
		{
			state.bekc = ImageKinds.aewu(dictionary["/ca"]);
		}
		if (dictionary["/LW"] != null)
		{
			state.afqk = ImageKinds.aewu(dictionary["/LW"]);
		}
		if (dictionary["/LC"] != null)
		{
			state.afqi = ImageKinds.aevq(dictionary["/LC"]);
		}
		if (dictionary["/SA"] != null)
		{
			state.afql = ImageKinds.aexf(dictionary["/SA"].ToLower(), "true");
		}
		if (dictionary["/SM"] != null)
		{
			state.afqn = ImageKinds.aewu(dictionary["/SM"]);
		}
		if (dictionary["/TR"] != null)
		{
			state.afqm = dictionary["/TR"];
		}
		// Checked after /TR, so when both keys exist the /TR2 value is the one kept in afqm.
		if (dictionary["/TR2"] != null)
		{
			state.afqm = dictionary["/TR2"];
		}
		if (dictionary["/LJ"] != null)
		{
			state.afqj = ImageKinds.aevq(dictionary["/LJ"]);
		}
		if (dictionary["/ML"] != null)
		{
			state.afqg = ImageKinds.aewu(dictionary["/ML"]);
		}
		// Parses a "[[dash array] phase]" value. For example "[[3 0] 2]" loses its outer brackets
		// to become "[3 0] 2", giving phase 2 and array items "3" and "0".
		if (dictionary["/D"] != null)
		{
			string text = dictionary["/D"];
			// Assumes the value starts and ends with brackets and holds an inner "]". Text without
			// that shape makes Substring or IndexOf fail.
			text = text.Substring(1, text.Length - 2).Trim();
			double phase = ImageKinds.aewu(text.Substring(text.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
			text = text.Substring(1, text.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
			string[] array = text.Split(new char[1]
			{
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			// The array gets one extra slot for the phase, so "[[3 0] 2]" ends as afqh = {3, 1,
			// 2}.
			state.afqh = new float[array.Length + 1];
			for (int i = 0; i < array.Length; i++)
			{
				// A zero-length dash entry is replaced by 1 before storing, which is why the "0"
				// above becomes 1.
				if (array[i] == "0")
				{
					array[i] = "1";
				}
				state.afqh[i] = ImageKinds.aewu(array[i]);
			}
			state.afqh[array.Length] = (float)phase;
		}
		// The leading slash is dropped and the rest is parsed as a PDFBlendModes name, e.g.
		// "/Multiply" is tried as "Multiply". Any name that fails to parse falls back to Normal.
		if (dictionary["/BM"] != null)
		{
			try
			{
				state.bekd = (PDFCore.Rendering.PDFBlendModes)Enum.Parse(typeof(PDFCore.Rendering.PDFBlendModes), dictionary["/BM"].Substring(1));
			}
			catch (Exception)
			{
				state.bekd = PDFCore.Rendering.PDFBlendModes.Normal;
			}
		}
	}

	/// <summary>
	/// Main dispatch loop: reads operators until ReadOperator returns null and appends the
	/// resulting elements in order. Each element's afxs is set to the list index it gets. start and
	/// end hold the byte range of the operator just read, which is mapped through segments to its
	/// source stream.
	/// </summary>
	public List<PageElement> ProcessOperators(ref MemoryStream stream, ref List<PdfFont> fontList, ref ContentRenderState state, ref List<PageObject> imageList, ref List<PageObject> formList, ref List<string> colorSpaces, ref PdfDocument document, bool detailed, bool topLevel, PageContentReader.GroupRenderHandler groupHandler, List<CellAddress> segments)
	{
		List<PageElement> list = new List<PageElement>();
		// Tracks only whether a BMC/BDC is open. Nesting is not counted, so the first EMC after
		// any begin clears it.
		bool inMarkedContent = false;
		long start = 0L;
		long end = 0L;
		ContentOperator current = ReadOperator(ref stream, ref colorSpaces);
		try
		{
			while (current != null)
			{
				// ReadOperator read an inline image on the previous call, so it is emitted now
				// with the current matrix and a copy of the graphics state. The BI operator
				// returned alongside it is discarded.
				if (inlineImagePending)
				{
					inlineImagePending = false;
					inlineImageCount++;
					PageElement inlineElement = new PageElement(state.afux().afru(), inlineImage, document.beaw + ".inlineimage" + inlineImageCount + ".", state.aftx.agcg(), state.afub.afra());
					inlineElement.afxs = list.Count;
					AddElement(list, inlineElement);
					current = ReadOperator(ref stream, ref colorSpaces);
					continue;
				}
				// The EMC that closes marked content also clears state.aftu, which lets the start
				// position below advance again.
				if (inMarkedContent && current.Type == OperatorKind.EndMarkedContent)
				{
					inMarkedContent = false;
					state.aftu = null;
				}
				// MP and DP operators are ignored entirely, and only BMC/BDC open marked content.
				if (current.Type != OperatorKind.MarkedPointProperties && current.Type != OperatorKind.MarkedPoint)
				{
					if (current.Type == OperatorKind.BeginMarkedContent || current.Type == OperatorKind.BeginMarkedContentProperties)
					{
						inMarkedContent = true;
					}
					else if (graphicsOperators.afgm(current.Type))
					{
						// Operands are normalised with aezb and trimmed before afvc sees the
						// operator text.
						current.begw = ImageKinds.aezb(current.begw).Trim();
						try
						{
							// afvc returns null when an operator produces no element, such as a
							// state change.
							PageElement element = state.afvc(current, detailed, topLevel);
							if (element != null)
							{
								// Finds the segment holding start and records the element's
								// position relative to that stream. For example, start 60 in
								// segment (obj2, 50, 30) gives (obj2, 10, end - 50).
								if (segments != null)
								{
									for (int j = 0; j < segments.Count; j++)
									{
										if (start >= (long)segments[j].Y && start < (long)segments[j].Y + segments[j].Z)
										{
											element.bekr.Add(new CellAddress(segments[j].X, (int)start - segments[j].Y, (int)end - segments[j].Y));
											break;
										}
									}
								}
								element.afxs = list.Count;
								AddElement(list, element);
							}
						}
						catch (Exception exception)
						{
							// The document's cwcp handler decides whether a failing operator stops
							// extraction. It leaves rethrow true to propagate, or sets it false to
							// skip that operator and continue.
							bool rethrow = true;
							document.cwcp(exception.ToString(), ref rethrow);
							if (rethrow)
							{
								throw;
							}
						}
					}
					else if (current.Type == OperatorKind.SetFillColorSpace || current.Type == OperatorKind.SetStrokeColorSpace)
					{
						// For "/CS0 cs" the last "/" gives "/CS0 cs", which is cut at the first
						// space to "/CS0". An operand without a space after its name makes IndexOf
						// return -1 and Substring throw.
						string name = current.begw.Substring(current.begw.LastIndexOf("/", StringComparison.Ordinal));
						name = name.Substring(0, name.IndexOf(" ", StringComparison.Ordinal));
						if (name == "/Pattern")
						{
							if (current.Type == OperatorKind.SetFillColorSpace)
							{
								state.afub.beka = name;
							}
							else
							{
								state.afub.afqc = name;
							}
						}
						else
						{
							// Takes the first list entry that begins with the name followed by "/"
							// or "[", e.g. "/CS0/DeviceRGB", drops the name and trims "]". The
							// result, "/DeviceRGB", becomes the fill (beka) or stroke (afqc)
							// space.
							foreach (string item in colorSpaces)
							{
								if (!item.StartsWith(name + "/") && !item.StartsWith(name + "["))
								{
									continue;
								}
								string colorSpace = item.Substring(name.Length);
								colorSpace = colorSpace.Substring(colorSpace.IndexOf("/", StringComparison.Ordinal));
								colorSpace = colorSpace.Trim(new char[1]
								{
									']'
								});
								if (current.Type == OperatorKind.SetFillColorSpace)
								{
									state.afub.beka = colorSpace;
								}
								else
								{
									state.afub.afqc = colorSpace;
								}
								break;
							}
						}
					}
					else if (current.Type == OperatorKind.DrawXObject)
					{
						// Forms and images share the same start/end range, so their elements are
						// mapped to the Do operator's bytes.
						DrawXObject(current, list, ref start, ref end, state, imageList, formList, document, detailed, groupHandler, segments);
					}
					else
					{
						// Operators not handled above are skipped here by reading the next one and
						// continuing. This bypasses the start/end update at the bottom of the
						// loop.
						if (current.Type != OperatorKind.BeginText)
						{
							current = ReadOperator(ref stream, ref colorSpaces);
							continue;
						}
						// Prepares the state for a new text object before any text operator inside
						// BT is applied.
						state.afuz();
						// textStart and textEnd bracket each operator read inside the text block,
						// and serve as its source range in place of start and end.
						long textStart = stream.Position;
						current = ReadOperator(ref stream, ref colorSpaces);
						long textEnd = stream.Position;
						if (current != null && current.begw != null)
						{
							current.begw = ImageKinds.aezb(current.begw).Trim();
						}
						// actualText holds a pending /ActualText replacement from a /Span
						// operator. It is consumed by the next text element whose text length
						// matches.
						string actualText = "";
						bool hasActualText = false;
						// Sum of horizontal shifts applied for tab replacements. It is undone once
						// a later text element arrives after an /ActualText that decoded to
						// nothing.
						double tabShift = 0.0;
						// Reads operators until ET. If the stream ends first, the loop stops on
						// null and the outer loop then ends too.
						while (current != null && current.Type != OperatorKind.EndText)
						{
							if (current.Type == OperatorKind.DrawXObject)
							{
								DrawXObject(current, list, ref start, ref end, state, imageList, formList, document, detailed, groupHandler, segments);
							}
							else if (current.Type == OperatorKind.SetFillColorSpace || current.Type == OperatorKind.SetStrokeColorSpace)
							{
								// Same name extraction as outside text, but the matched entry's
								// remainder is passed through aevx instead of being cut at its
								// first "/".
								string spaceName = current.begw.Substring(current.begw.LastIndexOf("/", StringComparison.Ordinal));
								spaceName = spaceName.Substring(0, spaceName.IndexOf(" ", StringComparison.Ordinal));
								if (spaceName == "/Pattern")
								{
									if (current.Type == OperatorKind.SetFillColorSpace)
									{
										state.afub.beka = spaceName;
									}
									else
									{
										state.afub.afqc = spaceName;
									}
								}
								else
								{
									// The first entry starting with the name plus "/" or "[" wins.
									// Later matches are not considered.
									foreach (string item2 in colorSpaces)
									{
										if (item2.StartsWith(spaceName + "/") || item2.StartsWith(spaceName + "["))
										{
											string resolvedSpace = ImageKinds.aevx(item2.Substring(spaceName.Length));
											if (current.Type == OperatorKind.SetFillColorSpace)
											{
												state.afub.beka = resolvedSpace;
											}
											else
											{
												state.afub.afqc = resolvedSpace;
											}
											break;
										}
									}
								}
							}
							else if (ImageKinds.aexf(current.begw, "/Span"))
							{
								// ReadOperator returns /Span properties as one BeginMarkedContent
								// operator ending in ">>". Its /ActualText value is decoded here
								// either from a literal or from a hex string.
								int actualTextIndex = current.begw.IndexOf("/ActualText");
								if (actualTextIndex > -1)
								{
									hasActualText = true;
									// Skips the 11 characters of "/ActualText", leaving the value
									// text after the key.
									string rawText = current.begw.Substring(actualTextIndex + 11);
									if (rawText.IndexOf("(") > -1 && rawText.IndexOf(")") > 0)
									{
										// The literal form is cut at its first ")" and split on
										// backslashes, so escaped octal codes such as "\101"
										// become separate pieces.
										rawText = rawText.Substring(0, rawText.IndexOf(")"));
										string[] pieces = rawText.Split(new char[1]
										{
											'\\'
										});
										StringBuilder stringBuilder = new StringBuilder();
										// Pieces from the fourth onward are used. A three-digit
										// piece is read as an octal character code, e.g. "101"
										// gives 65, 'A'. Any other three-character piece is kept
										// as is, and other pieces add only their last character.
										for (int pieceIndex = 3; pieceIndex < pieces.Length; pieceIndex++)
										{
											if (pieces[pieceIndex].Length == 3)
											{
												if (char.IsDigit(pieces[pieceIndex][0]) && char.IsDigit(pieces[pieceIndex][1]) && char.IsDigit(pieces[pieceIndex][2]))
												{
													int code = Convert.ToInt32(pieces[pieceIndex], 8);
													stringBuilder.Append((char)code);
												}
												else
												{
													stringBuilder.Append(pieces[pieceIndex]);
												}
											}
											else
											{
												stringBuilder.Append(pieces[pieceIndex][pieces[pieceIndex].Length - 1]);
											}
										}
										actualText = stringBuilder.ToString();
									}
									else if (rawText.IndexOf("<") > -1 && rawText.IndexOf(">") > 0)
									{
										// For a hex value like "<FEFF0041>", the text between the
										// first character and ">" is kept, giving "FEFF0041".
										rawText = rawText.Substring(1, rawText.IndexOf(">") - 1);
										// A leading FEFF marker is dropped and the digits up to
										// any "FFFD" go through aewo, then are decoded as
										// big-endian UTF-16. "FEFF0041" thus decodes "0041" to
										// "A". A leading FFFE marker is handled the same way but
										// decoded little-endian.
										if (rawText.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
										{
											int stop = rawText.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
											stop = ((stop == -1) ? rawText.Length : stop);
											rawText = rawText.Substring(4, stop - 4);
											byte[] bytes = ImageKinds.aewo(rawText);
											actualText = Encoding.BigEndianUnicode.GetString(bytes);
										}
										else if (rawText.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
										{
											int stop2 = rawText.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
											stop2 = ((stop2 == -1) ? rawText.Length : stop2);
											rawText = rawText.Substring(4, stop2 - 4);
											byte[] bytes2 = ImageKinds.aewo(rawText);
											actualText = Encoding.Unicode.GetString(bytes2);
										}
									}
								}
							}
							else
							{
								// Text operators are passed with topLevel false. A non-null result
								// is a text element mapped to the range between textStart and
								// textEnd.
								PageElement textElement = state.afvc(current, detailed, false);
								if (textElement != null)
								{
									if (segments != null)
									{
										for (int index = 0; index < segments.Count; index++)
										{
											if (textStart >= (long)segments[index].Y && textStart < (long)segments[index].Y + segments[index].Z)
											{
												textElement.bekr.Add(new CellAddress(segments[index].X, (int)textStart - segments[index].Y, (int)textEnd - segments[index].Y));
												break;
											}
										}
									}
									// An /ActualText that decoded to nothing ends the replacement
									// run and moves the text position back by the accumulated tab
									// shift.
									if (actualText == "" && hasActualText)
									{
										hasActualText = false;
										state.afuf = state.afuf.afrw(0.0 - tabShift);
										tabShift = 0.0;
									}
									// A replacement is applied only when its length equals the
									// element text length. A single space paired with "\t" is not
									// replaced but shifts the text position instead.
									if (actualText != "" && textElement.bekt.Length == actualText.Length)
									{
										if (textElement.bekt == " " && actualText == "\t")
										{
											if (textElement.belh.agbw != 0.0)
											{
												// The shift is agbw scaled by agby percent, e.g.
												// agbw 10 and agby 50 give 5. It is applied through
												// afrw and added to tabShift so it can be reversed
												// later.
												double shift = textElement.belh.agbw * (double)textElement.belh.agby / 100.0;
												state.afuf = state.afuf.afrw(shift);
												tabShift += shift;
											}
										}
										else
										{
											textElement.bekt = actualText;
										}
										actualText = "";
										textElement.afxs = list.Count;
									}
									else if (actualText != "" && textElement.bekt.Length > 0)
									{
										// A pending replacement of a different length is dropped
										// once any non-empty text element arrives, so it never
										// applies to a later element.
										actualText = "";
									}
									textElement.afxs = list.Count;
									AddElement(list, textElement);
								}
							}
							// Positions are captured around each read so the next element's source
							// range is its own operator's bytes.
							textStart = stream.Position;
							current = ReadOperator(ref stream, ref colorSpaces);
							textEnd = stream.Position;
							if (current != null && current.begw != null)
							{
								current.begw = ImageKinds.aezd(current.begw).Trim();
							}
						}
						// Reset here rather than in ReadOperator so the next operator after ET is
						// read with the outer keyword table.
						inTextBlock = false;
					}
				}
				// start advances only while no marked content is tagged in state.aftu. While aftu
				// is set, elements keep the earlier start.
				if (state.aftu == null)
				{
					start = stream.Position;
				}
				current = ReadOperator(ref stream, ref colorSpaces);
				end = stream.Position;
			}
		}
		catch (PdfParseException)
		{
			// Parse errors propagate unchanged. Every other failure is wrapped with the current
			// operator text, the inner exception and the stack trace.
			throw;
		}
		catch (Exception error)
		{
			throw new ContentExtractionException("Failed during extraction, line value = \"" + (current == null ? null : current.ToString()) + "\", (" + error.Message + "|" + (error.InnerException == null ? null : error.InnerException.ToString()) + ")\r\n" + error.StackTrace + "\r\n");
		}
		// The stream is closed only when processing ends normally. Nested form streams are also
		// closed by DrawXObject after this returns.
		stream.Close();
		return list;
	}

	/// <summary>
	/// Handles a Do operator: a matching form is either handed to the group handler or expanded by
	/// re-entering ProcessOperators with its own state and resources. Otherwise a matching image
	/// becomes an element, followed by its mask when present. Forms are searched before images.
	/// </summary>
	private void DrawXObject(ContentOperator drawOperator, List<PageElement> elements, ref long start, ref long end, ContentRenderState state, List<PageObject> imageList, List<PageObject> formList, PdfDocument document, bool detailed, PageContentReader.GroupRenderHandler groupHandler, List<CellAddress> segments)
	{
		// For "/Im1 Do" the text before the last space is "/Im1". A bare operand with no slash,
		// such as "1", is prefixed to become "/Im1".
		string name = drawOperator.begw.Substring(0, drawOperator.begw.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
		int slash = name.LastIndexOf("/", StringComparison.Ordinal);
		if (slash <= -1)
		{
			name = "/Im" + name;
		}
		else
		{
			name = name.Substring(slash);
		}
		// Set once a form matches, even when no elements are produced, so a form name never falls
		// through to the image search.
		bool found = false;
		foreach (PageObject form in formList)
		{
			if (form.Name != name)
			{
				continue;
			}
			// Forms with /Group go to groupHandler when UseGroupHandler is set. If the handler is
			// null, the form produces nothing.
			if (UseGroupHandler && form.bedk["/Group"] != null)
			{
				if (groupHandler != null)
				{
					// Copied before calling the handler, so returned elements that lack a graphics
					// state (beli) get the state as it was at the Do.
					GraphicsState groupState = state.afub.afra();
					PageElement[] array = groupHandler(this, form.bedk, form.bedj, ref document, state);
					if (array != null)
					{
						// Returned elements are numbered consecutively from the current list size,
						// and each matrix (bell) is multiplied by the current state's matrix from
						// afux.
						int order = elements.Count;
						foreach (PageElement item in array)
						{
							if (item.beli == null)
							{
								item.beli = groupState.afra();
							}
							// Places the group's output in the page's coordinate space at the
							// point of the Do.
							item.bell = item.bell * state.afux();
							item.afxs = order;
							order++;
							AddElement(elements, item);
						}
					}
				}
			}
			else
			{
				// A form without its own resources uses the page fonts. Fonts are reloaded for
				// every Do of a form that has them.
				List<PdfFont> formFonts = LoadFonts(form.bedk, ref document, fontFolder) ?? fonts;
				// The form state starts from the same page geometry, inherits the pattern table
				// (afua) and a copy of the current graphics state, then loads the form's own
				// ExtGState, Pattern and Shading.
				ContentRenderState formState = new ContentRenderState(ref document, fontFolder, formFonts, rotation, pageWidth, pageHeight, resolutionX, resolutionY, cropLeft, cropBottom, cropRight, cropTop, offsetX, offsetY, detailed);
				formState.afua = state.afua;
				formState.afub = state.afub.afra();
				if (form.bedk["/Resources"] != null)
				{
					string resourcesText = form.bedk["/Resources"];
					int resourcesNumber = 0;
					PdfDictionary resources;
					string[] parts = resourcesText.Split(' ');
					if (parts.Length == 3 && ImageKinds.aevs(parts[0], ref resourcesNumber))
					{
						resources = document.adyw(resourcesNumber);
					}
					else
					{
						resources = new PdfDictionary(form.bedk["/Resources"]);
					}
					if (resources["/ExtGState"] != null)
					{
						formState.afty = ImageKinds.aevi(resources["/ExtGState"], ref document);
					}
					if (resources["/Pattern"] != null)
					{
						formState.afua = ImageKinds.aevi(resources["/Pattern"], ref document);
					}
					if (resources["/Shading"] != null)
					{
						formState.aftz = ImageKinds.aevi(resources["/Shading"], ref document);
					}
				}
				// The current matrix is set on the form state first. A /Matrix entry is then
				// turned into a synthetic "a b c d e f cm" operator and applied through afvc, so
				// it composes with the current matrix.
				if (form.bedk["/Matrix"] != null)
				{
					formState.afuy(state.afux());
					string matrix = form.bedk["/Matrix"];
					matrix = matrix.Substring(1, matrix.Length - 2).Trim();
					matrix += " cm";
					ContentOperator matrixOperator = new ConcatMatrixOperator();
					matrixOperator.begw = matrix;
					formState.afvc(matrixOperator, false, false);
				}
				else
				{
					formState.afuy(state.afux());
				}
				PdfDictionary formDictionary = form.bedk;
				// Forms without stream data are skipped. activeForms.Add returns false for a form
				// already being expanded, which stops a form from recursing into itself.
				if (form.bedl != null && activeForms.Add(form.bedj))
				{
					List<PageObject> formImages = new List<PageObject>();
					List<PageObject> formForms = new List<PageObject>();
					// Falls back to the page color space names when the form dictionary yields no
					// resources.
					List<string> formColorSpaces = GetColorSpaceNames(form.bedk, document) ?? colorSpaceNames;
					CollectXObjects(ref formDictionary, ref document, out formForms, out formImages);
					byte[] data = PdfStreamDecoder.aety(form, document);
					List<CellAddress> formSegments = new List<CellAddress>();
					// The form stream is its own single segment starting at 0, so nested element
					// positions are relative to the form's stream.
					CellAddress segment = new CellAddress(form.bedj, 0, data.Length);
					formSegments.Add(segment);
					MemoryStream formStream = new MemoryStream(data);
					List<PageElement> formElements;
					try
					{
						// Recursive call with topLevel false. The try/finally removes the form
						// from activeForms even when processing throws.
						formElements = ProcessOperators(ref formStream, ref formFonts, ref formState, ref formImages, ref formForms, ref formColorSpaces, ref document, detailed, false, groupHandler, formSegments);
					}
					finally
					{
						activeForms.Remove(form.bedj);
					}
					// Every nested element is numbered consecutively from the current list size.
					// Only those with a non-null beli are then added, so the order numbers can
					// skip values.
					int order2 = elements.Count;
					foreach (PageElement item2 in formElements)
					{
						item2.afxs = order2;
						order2++;
					}
					for (int j = 0; j < formElements.Count; j++)
					{
						if (formElements[j].beli != null)
						{
							AddElement(elements, formElements[j]);
						}
					}
					formStream.Close();
				}
			}
			found = true;
			break;
		}
		// Image lookup runs only when no form matched the name.
		if (found)
		{
			return;
		}
		// Image names are compared after trimming, while form names are compared as they stand.
		foreach (PageObject image in imageList)
		{
			if (image.Name.Trim() != name)
			{
				continue;
			}
			// The image element stores its transformed matrix from afrz with page size and
			// rotation, the image object number, the resource name and a copy of the graphics
			// state. It is mapped to the Do operator's byte range.
			PageElement imageElement = new PageElement(state.afux().afrz(pageWidth, pageHeight, rotation), image.bedj, name, state.aftx.agcg(), state.afub.afra());
			if (segments != null)
			{
				for (int index = 0; index < segments.Count; index++)
				{
					if (start >= (long)segments[index].Y && start < (long)segments[index].Y + segments[index].Z)
					{
						imageElement.bekr.Add(new CellAddress(segments[index].X, (int)start - segments[index].Y, (int)end - segments[index].Y));
						break;
					}
				}
			}
			imageElement.afxs = elements.Count;
			AddElement(elements, imageElement);
			// Without /Mask only this one element is added. With one, a second element named
			// "/Mask" for the mask object follows, but only when aevn yields a positive number.
			if (image.bedk["/Mask"] == null)
			{
				break;
			}
			int maskNumber = ImageKinds.aevn(image.bedk["/Mask"]);
			if (maskNumber > 0)
			{
				PageObject mask = document.adzc(maskNumber);
				AddElement(elements, new PageElement(state.afux().afrz(pageWidth, pageHeight, rotation), mask.bedj, "/Mask", state.aftx.agcg(), state.afub.afra()));
			}
			return;
		}
	}

	/// <summary>
	/// Every element is added through here so that Progress fires at each multiple of 100, e.g. at
	/// 100 and 200 elements. Nested form lists report their own counts.
	/// </summary>
	private void AddElement(IList elements, PageElement element)
	{
		int index = elements.Add(element);
		// The check uses the list size after the add, so the callback sees the exact count just
		// reached.
		if (Progress != null && elements.Count % 100 == 0)
		{
			Progress(elements.Count);
		}
	}

	/// <summary>
	/// Reads one operator with its operands from the current stream position and returns it with
	/// begw holding the trimmed operand-and-operator text. Returns null at end of stream. Bytes
	/// accumulate until, outside strings and arrays, the text forms a known keyword. Trailing
	/// whitespace is consumed before returning.
	/// </summary>
	private ContentOperator ReadOperator(ref MemoryStream stream, ref List<string> colorSpaces)
	{
		ContentOperator result = null;
		// Also returns null when only one byte is left and it is a space, CR or LF, so trailing
		// whitespace does not produce an operator.
		if (stream.Position >= stream.Length)
		{
			return null;
		}
		long position = stream.Position;
		long lastPosition = stream.Length - 1;
		if (position == lastPosition)
		{
			byte lastByte = (byte)stream.ReadByte();
			if (lastByte == 32 || lastByte == 13 || lastByte == 10)
			{
				return null;
			}
			stream.Seek(-1L, SeekOrigin.Current);
		}
		StringBuilder stringBuilder = new StringBuilder();
		// Remembers a pending backslash inside a string literal so the next byte is treated as an
		// escape.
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
			byte value = (byte)current;
			char character = Convert.ToChar(value);
			// A "%" outside strings starts a comment. Everything up to CR, LF or end of stream is
			// skipped, and the line break itself is then handled as whitespace.
			if (value == 37 && stringDepth == 0)
			{
				current = stream.ReadByte();
				while (current != 13 && current != 10)
				{
					current = stream.ReadByte();
					if (current == -1)
					{
						break;
					}
				}
				continue;
			}
			// Outside strings, brackets change arrayDepth and "(" opens a string. An operator is
			// only recognised when both depths are zero.
			if (stringDepth == 0)
			{
				switch (character)
				{
				case '[':
					arrayDepth++;
					break;
				case ']':
					arrayDepth--;
					break;
				case '(':
					stringDepth++;
					break;
				}
				// LF becomes a single space.
				if (character == '\n')
				{
					stringBuilder.Append(' ');
				}
				else if (value >= 0 && value < 32)
				{
					// Other control bytes also become a space. A CR followed by LF is consumed as
					// one break, so "\r\n" yields a single space.
					if (stream.Position < stream.Length)
					{
						char following = Convert.ToChar(stream.ReadByte());
						if (following != '\n')
						{
							stream.Seek(-1L, SeekOrigin.Current);
						}
					}
					stringBuilder.Append(' ');
				}
				else
				{
					stringBuilder.Append(character);
				}
				// Names are read directly up to a delimiter. The byte that ends the name is pushed
				// back below so the main loop still sees it.
				if (character == '/')
				{
					char nameChar;
					for (nameChar = Convert.ToChar(stream.ReadByte()); nameChar != ']' && nameChar != '[' && nameChar != '>' && nameChar != ' ' && nameChar != '\r' && nameChar != '\n' && stream.Position < stream.Length; nameChar = Convert.ToChar(stream.ReadByte()))
					{
						// A "#" in a name introduces two hex digits, so "/A#20B" is read as "/A
						// B".
						if (nameChar == '#')
						{
							char high = Convert.ToChar(stream.ReadByte());
							char low = Convert.ToChar(stream.ReadByte());
							nameChar = Convert.ToChar(byte.Parse(new string(new char[2]
							{
								high,
								low
							}), NumberStyles.AllowHexSpecifier));
						}
						stringBuilder.Append(nameChar);
					}
					// When the whole token so far is "/Span", everything up to the closing ">>" is
					// taken as one BeginMarkedContent operator. This gives ProcessOperators the
					// complete property text, including /ActualText.
					if (stringBuilder.ToString() == "/Span")
					{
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
									result = new BeginMarkedContentOperator();
									result.begw = stringBuilder.ToString().Trim();
									return result;
								}
							}
							stringBuilder.Append(nameChar);
						}
					}
					stream.Seek(-1L, SeekOrigin.Current);
				}
			}
			else
			{
				// Escapes are rewritten as three-digit octal codes, e.g. "\(" becomes "\050" and
				// "\n" becomes "\012". A backslash before CR or LF is dropped as a line
				// continuation. Unknown escapes keep the backslash.
				if (previous == '\\')
				{
					switch (character)
					{
					case ')':
						stringBuilder.Append("\\051");
						break;
					case '(':
						stringBuilder.Append("\\050");
						break;
					case 't':
						stringBuilder.Append("\\011");
						break;
					case 'b':
						stringBuilder.Append("\\010");
						break;
					case 'f':
						stringBuilder.Append("\\014");
						break;
					case 'r':
						stringBuilder.Append("\\015");
						break;
					case 'n':
						stringBuilder.Append("\\012");
						break;
					case '\\':
						stringBuilder.Append("\\134");
						break;
					case '\n':
					case '\r':
						break;
					default:
						stringBuilder.Append("\\").Append(character);
						break;
					}
					previous = ' ';
					current = stream.ReadByte();
					continue;
				}
				// Unescaped parentheses inside a string adjust the depth, so balanced nested
				// parentheses stay within one literal.
				if (character == ')')
				{
					stringDepth--;
				}
				else if (character == '(')
				{
					stringDepth++;
				}
				else if (character == '\\')
				{
					previous = '\\';
					current = stream.ReadByte();
					continue;
				}
				// Printable ASCII is copied. Any other byte becomes a backslash and three octal
				// digits, e.g. 7 gives "\007" and 200 gives "\310".
				if (' ' <= character && character <= '~')
				{
					stringBuilder.Append(character);
				}
				else
				{
					stringBuilder.Append($"\\{int.Parse(Convert.ToString((int)character, 8)),3:000}");
				}
			}
			// A keyword check is attempted only at depth zero and when the last appended character
			// is not a space. Until a keyword matches, bytes keep accumulating, so operands and
			// operator end up in one text.
			if (stringDepth == 0 && arrayDepth == 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
			{
				string text = stringBuilder.ToString();
				bool complete = true;
				// Outside BT/ET, path, color, state, XObject and marked-content keywords are
				// checked. Inside a text block, the table below adds the text operators.
				if (!inTextBlock)
				{
					// BT sets inTextBlock here, so the following reads use the text-block table
					// until ProcessOperators clears the flag.
					if (ImageKinds.aexw(text, "BT"))
					{
						inTextBlock = true;
						result = new BeginTextOperator();
					}
					else if (ImageKinds.aexw(text, "BI") && (text.Length == 2 || (text.Length > 2 && (char.IsWhiteSpace(text[text.Length - 2]) || char.IsControl(text[text.Length - 2]) || !char.IsLetterOrDigit(text[text.Length - 2])))))
					{
						// The inline image data is read by afog right away and the builder is
						// reset. ProcessOperators sees the pending flag and emits the image on its
						// next pass.
						inlineImage = afog(ref stream, ref colorSpaces);
						inlineImagePending = true;
						stringBuilder = new StringBuilder();
						result = new BeginInlineImageOperator();
					}
					else if (ImageKinds.aexw(text, "c"))
					{
						// One byte of lookahead separates "cm" and "cs" from a plain "c" curve.
						// Any other byte is pushed back.
						char next = Convert.ToChar(stream.ReadByte());
						switch (next)
						{
						case 'm':
							result = new ConcatMatrixOperator();
							stringBuilder.Append(next);
							break;
						case 's':
							result = new SetFillColorSpaceOperator();
							stringBuilder.Append(next);
							break;
						default:
							stream.Seek(-1L, SeekOrigin.Current);
							result = new CurveToOperator();
							break;
						}
					}
					else if (text == "h" || text == "S" || text == "n" || text == "s" || text == "F")
					{
						// Single-letter painting operators are accepted only when followed by
						// whitespace or end of stream. Otherwise the byte is pushed back and
						// accumulation continues, since the letter may be part of a longer token.
						bool atEnd = false;
						char next;
						if (stream.Position < stream.Length)
						{
							next = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							next = '\n';
							atEnd = true;
						}
						// At end of stream nothing was read, so nothing is pushed back.
						if (next == ' ' || next == '\r' || next == '\n')
						{
							switch (text[0])
							{
							case 'h':
								result = new ClosePathOperator();
								break;
							case 'S':
								result = new StrokePathOperator();
								break;
							case 'n':
								result = new EndPathOperator();
								break;
							case 's':
								result = new CloseStrokePathOperator();
								break;
							case 'F':
								result = new FillPathOperator();
								break;
							}
							if (!atEnd)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							complete = false;
						}
					}
					else if (text == "f" || text == "b" || text == "B" || text == "W")
					{
						bool atEnd = false;
						char next;
						if (stream.Position < stream.Length)
						{
							next = Convert.ToChar(stream.ReadByte());
						}
						else
						{
							next = '\n';
							atEnd = true;
						}
						// f, b, B and W followed by "*" become their even-odd variants, and the
						// "*" is added to the operator text.
						if (next == ' ' || next == '\r' || next == '\n')
						{
							switch (text[0])
							{
							case 'b':
								result = new CloseFillStrokeOperator();
								break;
							case 'B':
								result = new FillStrokePathOperator();
								break;
							case 'W':
								result = new ClipNonZeroOperator();
								break;
							case 'f':
								result = new FillPathOperator();
								break;
							}
							if (!atEnd)
							{
								stream.Seek(-1L, SeekOrigin.Current);
							}
						}
						else if (next == '*')
						{
							switch (text[0])
							{
							case 'b':
								result = new CloseFillStrokeEvenOddOperator();
								break;
							case 'B':
								result = new FillStrokeEvenOddOperator();
								break;
							case 'W':
								result = new ClipEvenOddOperator();
								break;
							case 'f':
								result = new FillEvenOddOperator();
								break;
							}
							stringBuilder.Append(next);
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							complete = false;
						}
					}
					else if (ImageKinds.aexw(text, "l"))
					{
						result = new LineToOperator();
					}
					else if (ImageKinds.aexw(text, "m"))
					{
						result = new MoveToOperator();
					}
					else if (ImageKinds.aexw(text, "M"))
					{
						// "M" followed by whitespace is the miter limit and "MP" is a marked
						// point. Any other next byte keeps accumulating.
						char next = Convert.ToChar(stream.ReadByte());
						if (next == ' ' || next == '\r' || next == '\n')
						{
							stream.Seek(-1L, SeekOrigin.Current);
							result = new SetMiterLimitOperator();
						}
						else if (next == 'P')
						{
							result = new MarkedPointOperator();
							stringBuilder.Append(next);
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							complete = false;
						}
					}
					else if (ImageKinds.aexw(text, "sh"))
					{
						result = new ShadingOperator();
					}
					else if (ImageKinds.aexw(text, "re"))
					{
						result = new RectangleOperator();
					}
					else if (ImageKinds.aexw(text, "v"))
					{
						result = new CurveToInitialOperator();
					}
					else if (ImageKinds.aexw(text, "y"))
					{
						result = new CurveToFinalOperator();
					}
					else if (ImageKinds.aexw(text, "d"))
					{
						// "d" at end of stream is a dash. Otherwise "d0" and "d1" are told apart
						// from "d" by one byte of lookahead.
						if (stream.Position == stream.Length)
						{
							result = new SetDashOperator();
						}
						else
						{
							char next = Convert.ToChar(stream.ReadByte());
							if (next == ' ' || next == '\r' || next == '\n')
							{
								stream.Seek(-1L, SeekOrigin.Current);
								result = new SetDashOperator();
							}
							else if (next == '0')
							{
								stringBuilder.Append(next);
								result = new SetCharWidthOperator();
							}
							else if (next == '1')
							{
								stringBuilder.Append(next);
								result = new SetCharWidthBoundsOperator();
							}
							else
							{
								stream.Seek(-1L, SeekOrigin.Current);
								complete = false;
							}
						}
					}
					else if (ImageKinds.aexw(text, "w"))
					{
						result = new SetLineWidthOperator();
					}
					else if (ImageKinds.aexw(text, "J"))
					{
						result = new SetLineCapOperator();
					}
					else if (ImageKinds.aexw(text, "j"))
					{
						result = new SetLineJoinOperator();
					}
					else if (ImageKinds.aexw(text, "CS"))
					{
						result = new SetStrokeColorSpaceOperator();
					}
					else if (ImageKinds.aexw(text, "i"))
					{
						result = new SetFlatnessOperator();
					}
					else if (ImageKinds.aexw(text, "ri"))
					{
						result = new SetRenderingIntentOperator();
					}
					else if (ImageKinds.aexw(text, "q"))
					{
						result = new SaveStateOperator();
					}
					else if (ImageKinds.aexw(text, "Q") || text == "Q")
					{
						// The extra exact comparison also accepts a bare "Q" token.
						result = new RestoreStateOperator();
					}
					else if (ImageKinds.aexw(text, "Do"))
					{
						result = new DrawXObjectOperator();
					}
					else if (ImageKinds.aexw(text, "Tc"))
					{
						result = new SetCharSpacingOperator();
					}
					else if (ImageKinds.aexw(text, "Tf"))
					{
						result = new SetFontOperator();
					}
					else if (ImageKinds.aexw(text, "Tr"))
					{
						result = new SetTextRenderingModeOperator();
					}
					else if (ImageKinds.aexw(text, "Tw"))
					{
						result = new SetWordSpacingOperator();
					}
					else if (ImageKinds.aexw(text, "Tz"))
					{
						result = new SetHorizontalScalingOperator();
					}
					else if (ImageKinds.aexw(text, "TL"))
					{
						result = new SetLeadingOperator();
					}
					else if (ImageKinds.aexw(text, "SC"))
					{
						// "SC" followed by whitespace sets the stroke color, and "SCN" appends the
						// N.
						char next = Convert.ToChar(stream.ReadByte());
						if (next == ' ' || next == '\r' || next == '\n')
						{
							result = new SetStrokeColorOperator();
						}
						else if (next == 'N')
						{
							stringBuilder.Append('N');
							result = new SetStrokeColorNOperator();
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							complete = false;
						}
					}
					else if (ImageKinds.aexw(text, "sc"))
					{
						char next = Convert.ToChar(stream.ReadByte());
						if (next == ' ' || next == '\r' || next == '\n')
						{
							result = new SetFillColorOperator();
						}
						else if (next == 'n')
						{
							stringBuilder.Append('n');
							result = new SetFillColorNOperator();
						}
						else
						{
							stream.Seek(-1L, SeekOrigin.Current);
							complete = false;
						}
					}
					else if (ImageKinds.aexw(text, "RG"))
					{
						result = new SetStrokeRgbOperator();
					}
					else if (ImageKinds.aexw(text, "rg"))
					{
						result = new SetFillRgbOperator();
					}
					else if (ImageKinds.aexw(text, "K"))
					{
						result = new SetStrokeCmykOperator();
					}
					else if (ImageKinds.aexw(text, "k"))
					{
						result = new SetFillCmykOperator();
					}
					else if (ImageKinds.aexw(text, "g"))
					{
						// "g" at end of stream returns SetFillGray immediately, without the
						// trailing whitespace skip or setting begw.
						current = stream.ReadByte();
						if (current == -1)
						{
							result = new SetFillGrayOperator();
							return result;
						}
						char next = Convert.ToChar(current);
						if (next == 's')
						{
							result = new SetGraphicsStateOperator();
							stringBuilder.Append(next);
						}
						else
						{
							result = new SetFillGrayOperator();
							stream.Seek(-1L, SeekOrigin.Current);
						}
					}
					else if (ImageKinds.aexw(text, "G"))
					{
						// "GS" appends the S without choosing an operator. A plain "G" becomes
						// SetStrokeGray, and at end of stream it returns at once like "g".
						current = stream.ReadByte();
						if (current == -1)
						{
							result = new SetStrokeGrayOperator();
							return result;
						}
						char next = Convert.ToChar(current);
						if (next == 'S')
						{
							stringBuilder.Append(next);
						}
						else
						{
							result = new SetStrokeGrayOperator();
							stream.Seek(-1L, SeekOrigin.Current);
						}
					}
					else if (ImageKinds.aexw(text, "BMC"))
					{
						result = new BeginMarkedContentOperator();
					}
					else if (ImageKinds.aexw(text, "BDC"))
					{
						result = new BeginMarkedContentPropertiesOperator();
					}
					else if (ImageKinds.aexw(text, "EMC"))
					{
						result = new EndMarkedContentOperator();
					}
					else if (ImageKinds.aexw(text, "BX"))
					{
						result = new BeginCompatibilityOperator();
					}
					else if (ImageKinds.aexw(text, "EX"))
					{
						result = new EndCompatibilityOperator();
					}
					else
					{
						// No keyword matched, so the token is still incomplete and reading
						// continues with the next byte.
						complete = false;
					}
				}
				else if (ImageKinds.aexw(text, "ET"))
				{
					// Inside a text block, ET ends the text object, and ProcessOperators' text
					// loop stops on it.
					result = new EndTextOperator();
				}
				else if (ImageKinds.aexw(text, "q"))
				{
					result = new SaveStateOperator();
				}
				else if (ImageKinds.aexw(text, "Q") || text == "Q")
				{
					result = new RestoreStateOperator();
				}
				else if (ImageKinds.aexw(text, "Do"))
				{
					result = new DrawXObjectOperator();
				}
				else if (ImageKinds.aexw(text, "Tm"))
				{
					result = new SetTextMatrixOperator();
				}
				else if (ImageKinds.aexw(text, "Tj"))
				{
					result = new ShowTextOperator();
				}
				else if (ImageKinds.aexw(text, "TJ"))
				{
					result = new ShowTextArrayOperator();
				}
				else if (ImageKinds.aexw(text, "Td"))
				{
					result = new MoveTextOperator();
				}
				else if (ImageKinds.aexw(text, "TD"))
				{
					result = new MoveTextSetLeadingOperator();
				}
				else if (ImageKinds.aexw(text, "Tr"))
				{
					result = new SetTextRenderingModeOperator();
				}
				else if (ImageKinds.aexw(text, "Tf"))
				{
					result = new SetFontOperator();
				}
				else if (ImageKinds.aexu(text, "T*"))
				{
					// T*, ' and " are matched through aexu rather than aexw.
					result = new NextLineOperator();
				}
				else if (ImageKinds.aexw(text, "Tc"))
				{
					result = new SetCharSpacingOperator();
				}
				else if (ImageKinds.aexw(text, "Tw"))
				{
					result = new SetWordSpacingOperator();
				}
				else if (ImageKinds.aexw(text, "Tz"))
				{
					result = new SetHorizontalScalingOperator();
				}
				else if (ImageKinds.aexw(text, "TL"))
				{
					result = new SetLeadingOperator();
				}
				else if (ImageKinds.aexw(text, "Ts"))
				{
					result = new SetTextRiseOperator();
				}
				else if (ImageKinds.aexw(text, "DP"))
				{
					result = new MarkedPointPropertiesOperator();
				}
				else if (ImageKinds.aexw(text, "MP"))
				{
					result = new MarkedPointOperator();
				}
				else if (ImageKinds.aexw(text, "BMC"))
				{
					result = new BeginMarkedContentOperator();
				}
				else if (ImageKinds.aexw(text, "BDC"))
				{
					result = new BeginMarkedContentPropertiesOperator();
				}
				else if (ImageKinds.aexw(text, "EMC"))
				{
					result = new EndMarkedContentOperator();
				}
				else if (ImageKinds.aexw(text, "SCN"))
				{
					result = new SetStrokeColorNOperator();
				}
				else if (ImageKinds.aexw(text, "scn"))
				{
					result = new SetFillColorNOperator();
				}
				else if (ImageKinds.aexw(text, "w"))
				{
					result = new SetLineWidthOperator();
				}
				else if (ImageKinds.aexu(text, "'"))
				{
					result = new NextLineShowTextOperator();
				}
				else if (ImageKinds.aexu(text, "\""))
				{
					result = new NextLineShowSpacedTextOperator();
				}
				else if (ImageKinds.aexw(text, "c"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					switch (next)
					{
					case 'm':
						stringBuilder.Append(next);
						result = new ConcatMatrixOperator();
						break;
					case 's':
						stringBuilder.Append(next);
						result = new SetFillColorSpaceOperator();
						break;
					default:
						stream.Seek(-1L, SeekOrigin.Current);
						result = new CurveToOperator();
						break;
					}
				}
				else if (ImageKinds.aexw(text, "CS"))
				{
					result = new SetStrokeColorSpaceOperator();
				}
				else if (ImageKinds.aexw(text, "SC"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == ' ' || next == '\r' || next == '\n')
					{
						result = new SetStrokeColorOperator();
					}
					else if (next == 'N')
					{
						stringBuilder.Append('N');
						result = new SetStrokeColorNOperator();
					}
					else
					{
						stream.Seek(-1L, SeekOrigin.Current);
						complete = false;
					}
				}
				else if (ImageKinds.aexw(text, "sc"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == ' ' || next == '\r' || next == '\n')
					{
						result = new SetFillColorOperator();
					}
					else if (next == 'n')
					{
						stringBuilder.Append('n');
						result = new SetFillColorNOperator();
					}
					else
					{
						stream.Seek(-1L, SeekOrigin.Current);
						complete = false;
					}
				}
				else if (ImageKinds.aexw(text, "RG"))
				{
					result = new SetStrokeRgbOperator();
				}
				else if (ImageKinds.aexw(text, "rg"))
				{
					result = new SetFillRgbOperator();
				}
				else if (ImageKinds.aexw(text, "K"))
				{
					result = new SetStrokeCmykOperator();
				}
				else if (ImageKinds.aexw(text, "k"))
				{
					result = new SetFillCmykOperator();
				}
				else if (ImageKinds.aexw(text, "g"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == 's')
					{
						result = new SetGraphicsStateOperator();
						stringBuilder.Append(next);
					}
					else
					{
						result = new SetFillGrayOperator();
						stream.Seek(-1L, SeekOrigin.Current);
					}
				}
				else if (ImageKinds.aexw(text, "G"))
				{
					char next = Convert.ToChar(stream.ReadByte());
					if (next == 'S')
					{
						stringBuilder.Append(next);
					}
					else
					{
						result = new SetStrokeGrayOperator();
						stream.Seek(-1L, SeekOrigin.Current);
					}
				}
				else
				{
					// Nothing in the text-block table matched, so accumulation continues.
					complete = false;
				}
				if (complete)
				{
					break;
				}
			}
			// Reached after every accumulated character that did not complete an operator, and
			// after escape handling restarts the loop.
			current = stream.ReadByte();
		}
		// Skips spaces, CR and LF after the operator, then steps back one byte so the next call
		// starts on the first non-whitespace byte.
		if (stream.Position < stream.Length)
		{
			while (true)
			{
				byte next = (byte)stream.ReadByte();
				if (next != 32 && next != 13 && next != 10)
				{
					break;
				}
			}
			stream.Seek(-1L, SeekOrigin.Current);
		}
		result.begw = stringBuilder.ToString().Trim();
		return result;
	}

	/// <summary>
	/// Receives the element count reached, as sent by AddElement at each multiple of 100.
	/// </summary>
	public delegate void ProgressCallback(double count);

	/// <summary>
	/// Called by DrawXObject for form XObjects with /Group. It receives the form dictionary, its
	/// object number and the current render state, and its returned elements are transformed and
	/// appended in order.
	/// </summary>
	public delegate PageElement[] GroupRenderHandler(PageContentReader reader, PdfDictionary group, int objectNumber, ref PdfDocument document, ContentRenderState state);
}
