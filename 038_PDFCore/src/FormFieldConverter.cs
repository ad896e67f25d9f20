/*
 * Turns a PDF page's annotation dictionaries into TextRun objects for form fields and stamps, and
 * keeps page-level text statistics. BuildWidgetList walks widget and stamp annotations and reads
 * the field type and flag bits from the widget or its parent. It then either takes the runs of the
 * annotation's normal appearance directly or calls BuildFieldWidgets, which builds a run holding
 * the field's value, font metrics, per-character widths and flags. Signature fields go through
 * CreateAppearance, which fits the appearance XObject's bounding box to the annotation rectangle
 * and parses its content. RefreshTextState counts non-text runs, tests whether the extracted page
 * text is shorter than minTextLength, and uses annotationCount to remember that this work is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Text;
using PDFCore.Converter;

internal partial class FormFieldConverter : IDisposable
{
	#region Public Methods O-Z
	/// <summary>
	/// Returns null for a null or empty array, and otherwise a list that may be empty. Only /Widget
	/// and /Stamp annotations contribute. A widget needs /FT on itself or on its /Parent field
	/// dictionary, and the widget's own entries are checked before the parent's.
	/// </summary>
	internal List<TextRun> BuildWidgetList(PdfDictionary[] subtypes)
	{
		if (subtypes == null || subtypes.Length == 0)
			return null;

		var list = new List<TextRun>();

		foreach (var subtypeDict in subtypes)
		{
			// if widget, process the field as usual
			if (subtypeDict.ContainsName("/Widget"))
			{

				// /Parent is resolved so that /FT and /Ff can be read from the field dictionary
				// when the widget itself lacks them.
				var parent = subtypeDict["/Parent"];

				PdfDictionary parentDict = null;
				if (parent != null)
					parentDict = ObjectStore.FindObject(parent);

				if ((subtypeDict["/FT"] != null || (parentDict != null && parentDict["/FT"] != null)))
				{

					if (subtypeDict["/FT"] == "/Ch" || (parentDict != null && (parentDict["/FT"] == "/Ch")))
					{
						string ffS = "";
						if (subtypeDict["/Ff"] != null)
							ffS = subtypeDict["/Ff"];
						else if (parentDict != null && parentDict["/Ff"] != null)
							ffS = parentDict["/Ff"];

						int ffNum = 0;
						if (!String.IsNullOrEmpty(ffS))
						{
							PdfUtil.TryParseInt(ffS, ref ffNum);
						}

						// BitArray indexes bits from zero, so index 17 is the value 131072: /Ff
						// 131072 yields a ComboBox and /Ff 0 a ListBox. A missing or unparsable
						// /Ff stays 0.
						BitArray bitArray = new BitArray(new int[] { ffNum });
						bool isEdit = (bitArray[17]);

						var choices = BuildFieldWidgets(subtypeDict, parentDict, isEdit ? ElementKind.ComboBox : ElementKind.ListBox);

						if (choices == null || choices.Length == 0)
							continue;
						list.AddRange(choices);
					}
					else if (subtypeDict["/FT"] == "/Tx" || (parentDict != null && (parentDict["/FT"] == "/Tx")))
					{
						var txs = BuildFieldWidgets(subtypeDict, parentDict, ElementKind.TextBox);

						if (txs == null || txs.Length == 0)
							continue;

						list.AddRange(txs);
					}
					else if (subtypeDict["/FT"] == "/Sig" || (parentDict != null && (parentDict["/FT"] == "/Sig")))
					{
						var sigs = BuildFieldWidgets(subtypeDict, parentDict, ElementKind.Signature);

						if (sigs == null || sigs.Length == 0)
							continue;

						list.AddRange(sigs);
					}
					else if (subtypeDict["/FT"] == "/Btn" || (parentDict != null && (parentDict["/FT"] == "/Btn")))
					{
						string ffS = "";
						if (subtypeDict["/Ff"] != null)
							ffS = subtypeDict["/Ff"];
						else if (parentDict != null && parentDict["/Ff"] != null)
							ffS = parentDict["/Ff"];

						int ffNum = 0;
						if (!String.IsNullOrEmpty(ffS))
						{
							PdfUtil.TryParseInt(ffS, ref ffNum);
						}

						BitArray bitArray = new BitArray(new int[] { ffNum });
						// Index 16 (value 65536) marks a push button and index 15 (value 32768) a
						// radio button, and with neither set the field is a check box. /Ff 98304
						// sets both, and the push-button branch wins because it is tested first.
						bool isButton = (bitArray[16]);
						bool isRadioButton = (bitArray[15]);
						bool isCheck = (!bitArray[16] && !bitArray[15]);

						// /F is parsed with Int32.Parse, so a non-integer value throws. When the
						// bit with value 2 (the annotation Hidden flag) is set, the widget is
						// skipped.
						int f = -1;
						if (subtypeDict["/F"] != null)
						{
							f = Int32.Parse(subtypeDict["/F"]);
						}
						if (f != -1)
						{
							if ((f & 2) == 2) continue;
						}

						// Push buttons bypass BuildFieldWidgets. The runs of the /N appearance are
						// taken directly and shifted by the /Rect lower-left corner, and a button
						// without /AP is dropped.
						if (isButton)
						{
							if (subtypeDict["/AP"] == null) continue;
							string apName2 = subtypeDict["/AP"];
							PdfDictionary ap2 = null;
							ap2 = ObjectStore.FindObject(apName2);
							double[] bRect = subtypeDict["/Rect"] != null ? PdfUtil.ParseDoubleArray(subtypeDict["/Rect"]) : null;
							if (ap2.ContainsKey("/N"))
							{
								var nNameA = ap2["/N"];
								foreach (var bList in GetAppearanceRunGroups(nNameA, ""))
									foreach (var al in bList)
									{
										if (bRect != null)
										{
											al.EndMatrix.X += bRect[0];
											al.EndMatrix.Y += bRect[1];
											if (al.HasGlyphPaths)
											{
												foreach (var gp in al.GlyphPaths.Paths)
												{
													// Glyph paths get the same offset multiplied by
													// ScaleX and ScaleY, with the Y part negated; e.g. a
													// Rect lower-left of (50, 100) with both scales 2
													// moves the paths by (100, -200).
													using (var tm = new Matrix())
													{
														tm.Translate((float)(bRect[0] * ScaleX), (float)-(bRect[1] * ScaleY));
														gp.Transform(tm);
													}
												}
											}
										}
										list.Add(al);
									}
							}
							continue;
						}

						if (isCheck)
						{
							var checks = BuildFieldWidgets(subtypeDict, parentDict, ElementKind.CheckBox);

							if (checks == null || checks.Length == 0)
								continue;

							list.AddRange(checks);
						}
						else if (isRadioButton)
						{
							var radios = BuildFieldWidgets(subtypeDict, parentDict, ElementKind.RadioButton);

							if (radios == null || radios.Length == 0)
								continue;

							list.AddRange(radios);
						}
					}
					// Reached after any recognised type is handled, or when /FT matches none of
					// the four types, in which case the widget adds nothing.
					continue;
				}
			}
			else if (subtypeDict.ContainsName("/Stamp"))
			{
				if (subtypeDict["/AP"] != null)
				{
					// Stamps are rendered only when includeStamps is set and /AP is present.
					if (includeStamps)
					{
						string apName1 = subtypeDict["/AP"];
						PdfDictionary ap1 = null;
						ap1 = ObjectStore.FindObject(apName1);
						if (ap1.ContainsKey("/N"))
						{
							var nNameS = ap1["/N"];
							foreach (var bList in GetAppearanceRunGroups(nNameS, ""))
							{
								if (subtypeDict.ContainsKey("/Rect"))
								{
									double[] rectArray = PdfUtil.ParseDoubleArray(subtypeDict["/Rect"]);
									foreach (var pdfRect in bList)
									{
										// The /Rect lower-left is added to the translation, but
										// the two diagonal matrix entries are overwritten with the
										// upper-right values rather than added to. For example,
										// Rect [10 20 110 70] sets [0,0] to 110 and [1,1] to 70.
										pdfRect.EndMatrix.X += rectArray[0];

										pdfRect.EndMatrix[0, 0] = rectArray[2];
										pdfRect.EndMatrix.Y += rectArray[1];
										pdfRect.EndMatrix[1, 1] = rectArray[3];

										list.Add(pdfRect);
									}
								}
								else
								{
									// Without /Rect the appearance runs keep their own
									// coordinates.
									list.AddRange(bList.ToArray());
								}
							}
						}
					}
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Renders an annotation's normal appearance (/AP, then /N, each inline or an indirect
	/// reference) into TextRuns placed in the annotation's /Rect. Returns null when /N is missing
	/// or the literal null, when the appearance has no /BBox, or when its stream has no data.
	/// </summary>
	protected List<TextRun> CreateAppearance(PdfDictionary apPdfObject, double offsetY, double offsetX, PdfObject streamObject)
	{
		var pdfName = apPdfObject["/AP"];

		PdfDictionary apFontPdfObject = null;

		if (PdfUtil.IsDictionary(pdfName))
			apFontPdfObject = new PdfDictionary(pdfName);
		else
			apFontPdfObject = ObjectStore.FindObjectByNumber(PdfUtil.ParseReference(pdfName));

		pdfName = apFontPdfObject["/N"];

		if (pdfName == null || pdfName == "null")
			return null;

		if (PdfUtil.IsDictionary(pdfName))
			apFontPdfObject = new PdfDictionary(pdfName);
		else
			apFontPdfObject = ObjectStore.FindObjectByNumber(PdfUtil.ParseReference(pdfName));

		var map = new PdfContentParser(SourceName, false, CropLeft, CropRight, CropBottom, CropTop, BoxLeft, BoxRight, BoxBottom, BoxTop, ScaleX, ScaleY, PageRotation, false);

		// Fonts come from the appearance stream's own resources; FallbackDictionary is used only
		// when that lookup returns null.
		Dictionary<string, PdfFont> usedFonts = PdfContentParser.LoadFonts(apFontPdfObject, ref ObjectStore, SourceName);

		if (usedFonts == null)
			usedFonts = PdfContentParser.LoadFonts(FallbackDictionary, ref ObjectStore, SourceName);

		var state = new AppearanceContext(ref ObjectStore, SourceName, usedFonts, CropLeft, CropRight, CropBottom, CropTop, PageRotation, BoxLeft, BoxRight, BoxBottom, BoxTop, ScaleX, ScaleY, true);
		var boundingBoxArray = apFontPdfObject["/BBox"];
		if (boundingBoxArray == null)
			return null;

		if (PdfUtil.IsIndirectReference(boundingBoxArray))
			boundingBoxArray = ObjectStore.GetDereferencedLooseValue(boundingBoxArray).Trim();

		boundingBoxArray = PdfUtil.CleanUpDictString(boundingBoxArray);

		var boundingBoxArrayVals = boundingBoxArray.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		// Defaults to the identity matrix. A /Matrix value loses its first and last characters
		// (the array brackets) before splitting, and a value of two characters or fewer keeps the
		// identity.
		string[] matrixVals = { "1", "0", "0", "1", "0", "0" };

		if (apFontPdfObject["/Matrix"] != null)
		{
			var matrix = apFontPdfObject["/Matrix"];

			if (matrix.Length > 2)
			{
				matrix = matrix.Substring(1, matrix.Length - 2).Trim();
				matrixVals = matrix.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		var xForm = new ClipPath(matrixVals);

		Point2D[] pdfPoints =
		{
			new Point2D(PdfUtil.ParseDouble(boundingBoxArrayVals[0]), PdfUtil.ParseDouble(boundingBoxArrayVals[1])),
			new Point2D(PdfUtil.ParseDouble(boundingBoxArrayVals[2]), PdfUtil.ParseDouble(boundingBoxArrayVals[1])),
			new Point2D(PdfUtil.ParseDouble(boundingBoxArrayVals[2]), PdfUtil.ParseDouble(boundingBoxArrayVals[3])),
			new Point2D(PdfUtil.ParseDouble(boundingBoxArrayVals[0]), PdfUtil.ParseDouble(boundingBoxArrayVals[3]))
		};

		// All four BBox corners are transformed because a rotating or skewing matrix can move any
		// corner to an extreme. The loop below then takes the per-axis minimum and maximum to get
		// an axis-aligned extent.
		for (int i = 0; i < pdfPoints.Length; i++)
		{
			pdfPoints[i] = xForm.Transform(pdfPoints[i]);
		}

		Point2D topLeft = pdfPoints[0];
		Point2D bottomRight = pdfPoints[2];

		for (int i = 0; i < pdfPoints.Length; i++)
		{
			if (topLeft.X > pdfPoints[i].X)
				topLeft.X = pdfPoints[i].X;

			if (topLeft.Y > pdfPoints[i].Y)
				topLeft.Y = pdfPoints[i].Y;

			if (bottomRight.X < pdfPoints[i].X)
				bottomRight.X = pdfPoints[i].X;

			if (bottomRight.Y < pdfPoints[i].Y)
				bottomRight.Y = pdfPoints[i].Y;
		}

		string rect = apPdfObject["/Rect"];

		if (PdfUtil.IsIndirectReference(rect))
			rect = ObjectStore.GetDereferencedLooseValue(rect).Trim();

		// /Rect, dereferenced if indirect, loses its brackets and is split on spaces and newlines.
		// Its first pair becomes location, and its second pair, the upper-right corner, becomes
		// size.
		rect = rect.Substring(1, rect.Length - 2).Trim();

		var rectArray = rect.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);

		Point2D location = new Point2D(PdfUtil.ParseDouble(rectArray[0]), PdfUtil.ParseDouble(rectArray[1]));
		Point2D size = new Point2D(PdfUtil.ParseDouble(rectArray[2]), PdfUtil.ParseDouble(rectArray[3]));

		// A transform is built from the transformed BBox extent and the rectangle. The form
		// matrix's translation is scaled by that transform's scale before the two are multiplied,
		// and the result is applied to the drawing state only when its X is a number.
		ClipPath ctm = ClipPath.CreateTransform(topLeft, bottomRight, location, size);

		xForm.X *= ctm.ScaleX;
		xForm.Y *= ctm.ScaleY;

		xForm = ctm * xForm;

		if (!double.IsNaN(xForm.X))
			state.Apply(xForm);

		if (apFontPdfObject["/Resources"] != null)
		{
			string resources = apFontPdfObject["/Resources"];

			PdfDictionary resourcesDict = null;

			int resObjNum = 0;
			// A value of exactly three space-separated tokens whose first is an integer is read as
			// an indirect reference such as '7 0 R' and looked up by object number. Anything else
			// is parsed as an inline dictionary.
			if (resources.Split(new[] { ' ' }).Length == 3 && PdfUtil.TryParseInt(resources.Split(new[] { ' ', '\n' })[0], ref resObjNum))
				resourcesDict = ObjectStore.FindObjectByNumber(resObjNum);
			else
				resourcesDict = new PdfDictionary(apFontPdfObject["/Resources"]);

			if (resourcesDict["/ExtGState"] != null)
			{
				state.ExtGStates = PdfUtil.GetResourceDictionary(resourcesDict["/ExtGState"], ref ObjectStore);
			}

			if (resourcesDict["/Pattern"] != null)
			{
				state.Patterns = PdfUtil.GetResourceDictionary(resourcesDict["/Pattern"], ref ObjectStore);
			}

			if (resourcesDict["/Shading"] != null)
			{
				state.Shadings = PdfUtil.GetResourceDictionary(resourcesDict["/Shading"], ref ObjectStore);
			}
		}

		List<PdfObject> usedFontRenderingModes = new List<PdfObject>();
		List<PdfObject> usedFontsBBoxes = new List<PdfObject>();

		List<string> colorSpaceNames = PdfContentParser.GetColorSpaceNames(apFontPdfObject, ObjectStore);

		if (colorSpaceNames == null)
			colorSpaceNames = PdfContentParser.GetColorSpaceNames(FallbackDictionary, ObjectStore);

		// CollectResourceObjects fills the font bounding-box and rendering-mode lists that
		// ParseOperations consumes, replacing the lists created above through its out parameters.
		PdfContentParser.CollectResourceObjects(ref apFontPdfObject, ref ObjectStore, out usedFontsBBoxes, out usedFontRenderingModes);

		// The stream's object number is the first token of /N; e.g. '12 0 R' loads object 12.
		streamObject = ObjectStore.LoadObject(PdfUtil.ParseInt(pdfName.Split(new[] { ' ', '\n' })[0]));

		if (streamObject.StreamData == null)
			return null;

		MemoryStream xFormBBoxStream = new MemoryStream(StreamDecoder.Decode(streamObject, ObjectStore));

		// OnFormXObject is given to the parser as the handler for form XObjects referenced inside
		// the appearance content.
		List<TextRun> xFormResultList = map.ParseOperations(ref xFormBBoxStream, ref usedFonts, ref state, ref usedFontRenderingModes, ref usedFontsBBoxes, ref colorSpaceNames, ref ObjectStore, true, false, new PdfContentParser.FormXObjectHandler(OnFormXObject), null);

		xFormBBoxStream.Close();
		usedFontRenderingModes.Clear();
		usedFontsBBoxes.Clear();
		usedFonts.Clear();

		xFormBBoxStream = null;
		usedFontRenderingModes = null;
		usedFontsBBoxes = null;
		usedFonts = null;
		state = null;
		map = null;

		return xFormResultList;
	}

	/// <summary>
	/// Returns the font resource value named in a default-appearance string, or null. ptSize is set
	/// from the token before each 'Tf' operator and left unchanged when there is none or it fails
	/// to parse, so '/Helv 9 Tf 0 g' sets it to 9. The match is the first key, in the resource
	/// dictionary's key order, whose text occurs anywhere in the string.
	/// </summary>
	private string FindFontResource(string line, string font, ref int ptSize)
	{
		line = line.Trim('(', ' ', ')');

		string[] tokens = line.Split();

		for (int i = 0; i < tokens.Length; i++)
		{
			var isTfOp = tokens[i] == "Tf";
			if (isTfOp)
			{
				if (i > 0)
					PdfUtil.TryParseInt(tokens[i - 1], ref ptSize);
			}
		}

		var fontDict = ObjectStore.FindObject(font);
		string[] fontNames = new string[fontDict.Count];
		fontDict.Keys.CopyTo(fontNames, 0);

		for (int i = 0; i < fontNames.Length; i++)
		{
			if (line.Contains(fontNames[i]))
				return fontDict[fontNames[i]];
		}
		return null;
	}

	/// <summary>
	/// Builds the run for one widget from its /DA, /Rect, value, appearance and /Ff entries. The
	/// parent field dictionary supplies /DA, the value and a radio button's name when the widget
	/// lacks them. Usually returns one plain run. Instead, it returns a signature's appearance runs
	/// whenever there are any, or appearance runs of other kinds outside the FlattenText and
	/// ValuesOnly modes.
	/// </summary>
	private TextRun[] BuildFieldWidgets(PdfDictionary subtypeDict, PdfDictionary parentDict, ElementKind kind)
	{
		var sourceText = subtypeDict["/DA"];

		if (sourceText == null && parentDict != null)
			sourceText = parentDict["/DA"];

		double[] markupLocation = PdfUtil.ParseDoubleArray(ObjectStore.GetDereferencedValue(subtypeDict["/Rect"]));

		// The position is taken relative to the box's lower-left corner. When ViewBox starts at
		// that same corner (within 0.01), the ViewBox origin is added back: Rect x 100, BoxLeft 10
		// and ViewBox[0] 10 give x = 100.
		double x = markupLocation[0] - BoxLeft;
		double y = markupLocation[1] - BoxBottom;

		if (ViewBox != null && 0 == (int)PdfUtil.CompareWithTolerance(ViewBox[0], BoxLeft, 0.01) && 0 == (int)PdfUtil.CompareWithTolerance(ViewBox[1], BoxBottom, 0.01))
		{
			x += ViewBox[0];
			y += ViewBox[1];
		}

		// /Rect holds the upper-right corner, so the lower-left corner is subtracted to get the
		// width and height.
		int width = (int)Math.Round(markupLocation[2] - markupLocation[0], 0);
		int height = (int)Math.Round(markupLocation[3] - markupLocation[1], 0);

		// flags is 0 only when /AS is /Off, and 1 otherwise, including when /AS is absent; it
		// becomes OnState.
		int flags = 1;

		if (subtypeDict["/AS"] != null && subtypeDict["/AS"] == "/Off")
			flags = 0;

		// The point size starts as the rectangle height. Above 12 times FontScale it drops to 10
		// times FontScale, so with FontScale 1 a height of 20 becomes 10 while 12 is kept. A Tf
		// size found in /DA by FindFontResource may replace it.
		int ptHeight = height;

		if (ptHeight > (int)(12 * FontScale))   // cap markup pt size
			ptHeight = (int)(10 * FontScale);

		string markupText = ObjectStore.GetDereferencedValue(subtypeDict["/V"]);

		List<TextRun> markups = null;

		// The value comes from /V, then /DV, then the parent's /V and /DV; an empty or whitespace
		// /V falls through to the default.
		if (markupText == null || markupText.Trim().Length == 0)
			markupText = ObjectStore.GetDereferencedValue(subtypeDict["/DV"]);

		// The parent is consulted only while the text is still null. A whitespace-only widget /V
		// with no /DV also reaches here, because the null /DV lookup replaces it.
		if (markupText == null && parentDict != null)
		{
			markupText = ObjectStore.GetDereferencedValue(parentDict["/V"]);
			if (markupText == null || markupText.Trim().Length == 0)
				markupText = ObjectStore.GetDereferencedValue(parentDict["/DV"]);

			if (markupText == null)
				markupText = "";
		}

		if (markupText == null)
			markupText = "";

		string[][] options = null;
		int[] choiceIndices = null;

		string selectedText = "";

		// Check boxes, radio buttons and buttons give GetAppearanceRuns the state names opposite
		// to /AS: '/Yes/On' when off and '/Off/No' when on.
		if (kind == ElementKind.CheckBox || kind == ElementKind.RadioButton || kind == ElementKind.Button)
		{
			StringBuilder selectText = new StringBuilder();

			if (flags == 0)
				selectText.Append("/Yes/On");
			else if (flags == 1)
				selectText.Append("/Off/No");

			var apFont = ObjectStore.FindObject(subtypeDict["/AP"]);
			if (apFont != null && apFont.ContainsKey("/N"))
			{
				var nDictDict = ObjectStore.FindObject(apFont["/N"]);

				// selectedText ends as the last non-/Off key of the normal appearance dictionary,
				// without its slash. Keys /Off and /Choice2 give Choice2, and a dictionary holding
				// only /Off leaves it empty.
				foreach (DictionaryEntry dictionaryEntry in nDictDict)
				{
					if (dictionaryEntry.Key.ToString() != "/Off")
					{
						selectedText = Convert.ToString(dictionaryEntry.Key).TrimStart('/');
					}
				}
			}

			markups = GetAppearanceRuns(subtypeDict["/AP"], selectText.ToString());
			// Without appearance runs the value text is cleared, so the plain run for these kinds
			// carries no text.
			if (markups == null || markups.Count == 0)
				markupText = "";
		}
		else if (kind == ElementKind.TextBox)
		{
			markups = GetAppearanceRuns(subtypeDict["/AP"], "");
		}
		else if (kind == ElementKind.Signature)
		{
			// Signatures use CreateAppearance and return its runs at once, skipping the FieldMode
			// check. With no runs they fall through to the plain run.
			List<TextRun> markup = CreateAppearance(subtypeDict, y, x, null);
			if (markup != null && markup.Count > 0)
			{
				return markup.ToArray();
			}
		}
		else if (kind == ElementKind.ComboBox || kind == ElementKind.ListBox)
		{
			// Choice fields read /Opt as arrays of strings and /I as selected indices,
			// dereferencing each first. Absent or empty entries leave options and choiceIndices
			// null.
			string valueS = subtypeDict["/V"];

			if (valueS != null)
				valueS = ObjectStore.GetDereferencedValue(ObjectStore.GetDereferencedLooseValue(valueS));

			var opt = subtypeDict["/Opt"];

			if (!String.IsNullOrEmpty(opt))
			{
				opt = ObjectStore.GetDereferencedLooseValue(opt);
				options = PdfUtil.ParseStringArrays(opt);
			}

			var index = subtypeDict["/I"];

			if (!String.IsNullOrEmpty(index))
			{
				index = ObjectStore.GetDereferencedLooseValue(index);
				choiceIndices = PdfUtil.ParseIntArray(index);
			}
		}

		var objectName = ObjectStore.GetDereferencedValue(subtypeDict["/T"]) ?? string.Empty;

		// A radio widget without /T takes its name from its /Parent's /T; other kinds keep an
		// empty name.
		if (objectName == string.Empty && kind == ElementKind.RadioButton)
		{
			var parentID = subtypeDict["/Parent"];
			if (parentID != null)
			{
				var parent = ObjectStore.FindObject(parentID);
				if (parent != null)
					objectName = ObjectStore.GetDereferencedValue(parent["/T"]) ?? string.Empty;
			}
		}

		var pageLocation = new ClipPath { X = x, Y = y };
		var pageSize = new ClipPath { X = x + width, Y = y + height };
		double pageHeight = pageSize.Y - pageLocation.Y;

		var tets = new global::RenderState();

		// /DR is used when it is an inline dictionary, falling back to the base font name of its
		// /Font entry. Otherwise the page's /Font resources are searched, and there only the /DA
		// string can name the font.
		string defaultFontStr = ObjectStore.GetDereferencedValue(subtypeDict["/DR"]);
		string font = "";

		if (PdfUtil.IsDictionary(defaultFontStr))
		{
			PdfDictionary defaultFont = new PdfDictionary(defaultFontStr);

			if (defaultFont.Count > 0 && defaultFont.ContainsKey("/Font"))
			{
				string defaultF = ObjectStore.GetDereferencedLooseValue(defaultFont["/Font"]);

				if (sourceText != null)
					font = FindFontResource(sourceText, defaultF, ref ptHeight);

				if (font == null || font == "")
					font = ObjectStore.FindObject(defaultF).GetBaseFontName();
			}
		}
		else if (ObjectStore.PageResources != null && ObjectStore.PageResources.ContainsKey("/Font"))
		{
			ObjectStore.FindObject(ObjectStore.PageResources["/Font"]);

			if (sourceText != null)
				font = FindFontResource(sourceText, ObjectStore.PageResources["/Font"], ref ptHeight);
		}

		PdfObject md = null;

		int fontRef = -1;
		// A font value that parses as an indirect reference loads real metrics. Otherwise,
		// including an empty name, standard TimesNewRoman metrics are used and foundFont stays
		// false, so the text is later encoded as ASCII.
		if (PdfUtil.TryParseReference(font, out fontRef))
		{
			md = ObjectStore.LoadObject(fontRef);
		}

		bool foundFont = false;

		PdfFont fontMetrics = null;
		if (md != null)
		{
			fontMetrics = new PdfFont(md, ObjectStore, "?");
			foundFont = true;
		}
		else
		{
			fontMetrics = PdfFont.CreateStandard("TimesNewRoman", ObjectStore, "?");
		}

		tets.HorizontalScale = ptHeight;
		var offsets = new List<double>();

		// avgOffset is an even share of the width per character, e.g. 40 for width 200 and
		// 'Hello', or the whole width for empty text. It is replaced by the font's width whenever
		// fontMetrics is set.
		double avgOffset = markupText.Length == 0 ? pageSize.X - pageLocation.X : (pageSize.X - pageLocation.X) / markupText.Length;

		List<byte> charCodeList = null;

		if (foundFont)
		{
			ByteBuffer pdfRec = fontMetrics.Encode(markupText);
			if (pdfRec != null && pdfRec.Position > 0)
			{
				charCodeList = new List<byte>(pdfRec.Data);
			}
		}

		if (charCodeList == null)
		{
			charCodeList = new List<byte>(Encoding.ASCII.GetBytes(markupText));
		}

		// Two bytes per character, by integer division, marks a two-byte encoding, e.g. 10 bytes
		// for 5 characters. The loop then skips the first byte of each pair and measures only the
		// second, so [0 72 0 101] reads 72 and 101.
		bool twoByte = markupText.Length > 0 && charCodeList.Count > 0 && (charCodeList.Count / markupText.Length) == 2;

		for (int i = 0; i < charCodeList.Count; i++)
		{
			double charWidth = avgOffset;
			if (twoByte)
				i++;

			if (fontMetrics != null)
			{
				charWidth = fontMetrics.GetWidth(new[] { (char)charCodeList[i] });
			}

			// Glyph widths are in thousandths of text space, so a width of 500 at size 10 gives 5.
			charWidth = (charWidth * ptHeight) / 1000;

			offsets.Add(charWidth);
		}

		FieldColors colors = new FieldColors();

		colors.ForeColor = Color.Black;
		colors.BackColor = Color.Black;

		bool readOnly = false;
		bool multiline = false;
		bool passwordProtected = false;
		bool notToExport = false;
		bool spellCheck = false;
		bool doNotScroll = false;
		bool comb = false;
		bool toggleToOff = false;
		bool RichText = false;
		bool file = false;
		bool comList = false;
		bool sorted = false;
		bool multiSelect = false;
		bool noSpell = false;
		bool radiosInUnison = false;
		bool committedOnSelChange = false;

		// Only the widget's own /Ff is read here, not the parent's. Indices are zero-based bit
		// positions: /Ff 1 sets readOnly and 4096 sets multiline. Bit 25 feeds both comb and
		// committedOnSelChange, and a value int.TryParse rejects leaves every flag false.
		var ffVal = ObjectStore.GetDereferencedValue(subtypeDict["/Ff"]);
		if (ffVal != null)
		{
			var ffNum = 0;
			if (int.TryParse(ffVal.Trim(), out ffNum))
			{
				BitArray bitArray = new BitArray(new int[] { ffNum });
				readOnly = (bitArray[0]);
				multiline = (bitArray[12]);
				passwordProtected = (bitArray[20]);
				notToExport = (bitArray[22]);
				spellCheck = (bitArray[23]);
				doNotScroll = (bitArray[24]);
				comb = (bitArray[25]);
				radiosInUnison = (bitArray[17]);
				toggleToOff = (bitArray[18]);
				noSpell = (bitArray[19]);
				file = (bitArray[21]);
				RichText = (bitArray[26]);
				comList = (bitArray[14]);
				sorted = (bitArray[15]);
				multiSelect = (bitArray[16]);
				committedOnSelChange = (bitArray[25]);
			}
		}

		// The same offsets list is passed for both width arguments, and the height is set from the
		// rectangle after construction.
		var pt = new TextRun(pageLocation, pageSize, markupText, tets, colors, fontMetrics, offsets, offsets, charCodeList);
		pt.SetHeight(pageHeight);
		pt.Kind = kind;
		pt.ChoiceIndices = choiceIndices;
		pt.ChoiceOptions = options;
		pt.Name = objectName;
		pt.OnState = flags;
		pt.SelectedValue = selectedText;

		if (readOnly)
		{
			pt.Flags |= FieldFlags.ReadOnly;
		}
		if (multiline)
		{
			pt.Flags |= FieldFlags.Multiline;
		}
		if (passwordProtected)
		{
			pt.Flags |= FieldFlags.PasswordProtected;
		}
		if (notToExport)
		{
			pt.Flags |= FieldFlags.NotToExport;
		}
		if (spellCheck)
		{
			pt.Flags |= FieldFlags.SpellCheck;
		}
		if (doNotScroll)
		{
			pt.Flags |= FieldFlags.DoNotScroll;
		}
		if (comb)
		{
			pt.Flags |= FieldFlags.Comb;
		}
		if (radiosInUnison)
		{
			pt.Flags |= FieldFlags.RadiosInUnison;
		}
		if (toggleToOff)
		{
			pt.Flags |= FieldFlags.ToggleToOff;
		}
		if (noSpell)
		{
			pt.Flags |= FieldFlags.NoSpell;
		}
		if (file)
		{
			pt.Flags |= FieldFlags.File;
		}
		if (RichText)
		{
			pt.Flags |= FieldFlags.RichText;
		}
		if (comList)
		{
			pt.Flags |= FieldFlags.Combo;
		}
		if (sorted)
		{
			pt.Flags |= FieldFlags.Sorted;
		}
		if (multiSelect)
		{
			pt.Flags |= FieldFlags.MultipleSelection;
		}
		if (committedOnSelChange)
		{
			pt.Flags |= FieldFlags.CommittedOnSelChange;
		}

		// In FlattenText and ValuesOnly modes only the plain value run is returned, even when
		// appearance runs were built.
		if (FieldMode == FieldRenderMode.FlattenText || FieldMode == FieldRenderMode.ValuesOnly)
			return new[] { pt };

		if (markups != null)
		{
			if (markups.Count > 0)
			{
				// Appearance runs are moved by the widget's offset and take over the field flags.
				// Their glyph paths are replaced by an empty list.
				foreach (var mark in markups)
				{
					mark.EndMatrix.X += x;
					mark.EndMatrix.Y += y;
					if (mark.StartMatrix != (ClipPath)null)
					{
						mark.StartMatrix.X += x;
						mark.StartMatrix.Y += y;
					}
					mark.Flags = pt.Flags;

					mark.GlyphPaths.Paths = new List<GraphicsPath>();
				}

				return markups.ToArray();
			}
		}
		return new[] { pt };
	}

	/// <summary>
	/// Copies the current locale, font, OCR and cache settings into the cached fields and updates
	/// the cached bounds. In WholePage mode the cached rectangle, grown by one unit on each side,
	/// is kept when it already contains the current bounds; cached 0..100 becomes -1..101 and still
	/// holds bounds 0..101. Any other mode always replaces it.
	/// </summary>
	private void CacheBounds()
	{
		cachedLocale = Locale;
		cachedFontFamily = FontFamily;
		cachedFontSize = FontSize;
		cachedOcrMode = OcrMode;
		cachedAutoScale = CacheEnabled;
		if (OcrCacheMode == OCRCacheMode.WholePage)
		{
			RectangleF page1 = new RectangleF((float)cachedLeft, (float)cachedTop, (float)(cachedRight - cachedLeft), (float)(cachedBottom - cachedTop));
			page1.Inflate(1, 1);
			RectangleF page2 = new RectangleF((float)BoundsLeft, (float)BottomMargin, (float)(BoundsRight - BoundsLeft), (float)(BoundsBottom - BottomMargin));
			if (!page1.Contains(page2))
			{
				cachedLeft = BoundsLeft; cachedRight = BoundsRight; cachedTop = BottomMargin; cachedBottom = BoundsBottom;
			}
		}
		else
		{
			cachedLeft = BoundsLeft; cachedRight = BoundsRight; cachedTop = BottomMargin; cachedBottom = BoundsBottom;
		}

	}
	#endregion

	#region Protected Methods
	/// <summary>
	/// Computes annotationCount and hasShortText. It does nothing when the document is closed or
	/// annotationCount is already 0 or more, so it recomputes only while annotationCount is -1 or
	/// less. Runs come from Widgets when set, and otherwise from parsing the page.
	/// </summary>
	private void RefreshTextState()
	{
		if (ObjectStore.State == DocumentState.Closed)
			return;

		if (annotationCount > -1)
			return;

		List<TextRun> localExtractedRectangles = null;

		if (Widgets != null)
		{
			localExtractedRectangles = Widgets;
		}
		else
		{
			// If parsing throws, these stay at -1 and false.
			annotationCount = -1;
			hasShortText = false;

			var parser = new PdfContentParser(SourceName, true, CropLeft, CropRight, CropBottom, CropTop, BoxLeft, BoxRight, BoxBottom, BoxTop, ScaleX, ScaleY, PageRotation, NormalizeText);
			parser.ProcessTransparencyGroups = ExcludeHidden || ExcludeReadOnly;

			// The closed state is checked again. A closed document gives an empty run list, a
			// count of 0 and short text whenever minTextLength is positive.
			if (ObjectStore.State == DocumentState.Closed)
			{
				localExtractedRectangles = new List<TextRun>();
			}
			else
			{
				bool rawLayout = Options == LayoutOptions.Raw;
				localExtractedRectangles = parser.ParsePage(ref FallbackDictionary, ref ObjectStore, true, rawLayout, new PdfContentParser.FormXObjectHandler(OnFormXObject), null);
			}
		}

		annotationCount = 0;
		StringBuilder sb = new StringBuilder();
		foreach (var rectangle in localExtractedRectangles)
		{
			// Form fields, graphics and glyph-path runs are counted, not read. Other runs add text
			// only when ClipToViewBox is off or the run lies strictly inside ViewBox, with its
			// start corner above ViewBox[0], ViewBox[1] and its end corner below ViewBox[2],
			// ViewBox[3].
			if (rectangle.IsFormField || rectangle.IsGraphic || rectangle.HasGlyphPaths)
			{
				annotationCount++;
			}
			else if (!rectangle.HasGlyphPaths)
			{
				if (!ClipToViewBox || ClipToViewBox && rectangle.StartMatrix.X > ViewBox[0] && rectangle.StartMatrix.Y > ViewBox[1] && rectangle.EndMatrix.X < ViewBox[2] && rectangle.EndMatrix.Y < ViewBox[3])
				{
					sb.Append(rectangle.Text);
				}
			}
		}
		// Run texts are joined without separators, then trimmed and passed through
		// CleanExtractedText and CleanAscii before the length test. Anything those steps drop does
		// not count toward minTextLength.
		var charsStr = sb.ToString().Trim();
		charsStr = PdfUtil.CleanExtractedText(charsStr);
		charsStr = PdfUtil.CleanAscii(charsStr);

		hasShortText = charsStr.Length < minTextLength;
	}

	/// <summary>
	/// Forwards to LayoutRuns, adding the IncludeAllGlyphs setting as the fourth argument.
	/// </summary>
	protected void ConvertFields(bool hasInformationUtilizationConfigurations, bool hasMrc, bool excludeFreetext)
	{
		LayoutRuns(hasInformationUtilizationConfigurations, hasMrc, excludeFreetext, IncludeAllGlyphs);
	}

	#endregion
}
