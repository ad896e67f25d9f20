/*
 * Reads and writes one worksheet part of a SpreadsheetML package together with its relationships.
 * On load, the reading constructor takes the name, sheet id and visibility state from a workbook
 * 'sheet' node. LoadContent then opens the worksheet part, loads its relationship collection first
 * and hands each recognized child of the root element to a reader that fills the Worksheet.
 * Relationship targets found while reading are copied onto the worksheet (atlk, atll, atlm) so
 * that the Prepare steps of SaveSheet can register them again. SaveSheet rebuilds the
 * relationships, writes the sheet XML and then the relationships entry, drawings, background image
 * and format parts, registering content types along the way.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Drawing;
using Bytescout.Spreadsheet;
using SheetState = Bytescout.Spreadsheet.OpenXML.Types.SheetState;
using CellRangeAddress = Bytescout.Spreadsheet.BaseClasses.CellRangeAddress;

/// <summary>
/// One instance per worksheet; its fields carry values from the Prepare steps to WriteWorksheetXml
/// on save, and from the element readers to the final copy onto the Worksheet in LoadContent.
/// </summary>
internal class SheetPart2
{
	#region CONSTANTS

	public const string MainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string WorksheetRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";

	#endregion CONSTANTS

	#region FIELDS

	/// <summary>
	/// The first constructor, ImportWorksheet and SaveSheet pass this value to string.Format with
	/// the one-based sheet number; the reading constructor replaces it with the URI given by the
	/// workbook.
	/// </summary>
	private string partUri = StringTable3.GetString("", 60184);
	private string name;
	private PackageContext packageContext = null;
	private RelationshipCollection relationships = null;
	/// <summary>
	/// Set together with backgroundImagePath by PrepareBackground or ReadBackground;
	/// WriteWorksheetXml writes a background reference and SaveSheet writes an image entry only
	/// when this is non-null.
	/// </summary>
	private byte[] backgroundImageData = null;
	private string backgroundImagePath = null;
	private Bytescout.Spreadsheet.OpenXML.Types.SheetState state;
	/// <summary>
	/// Created in both constructors, so Extras is not null after construction.
	/// </summary>
	private cri extras = null;

	private DrawingPart drawingPart = null;
	/// <summary>
	/// Drawing target that is passed through without a DrawingPart: taken from the relationship on
	/// load and from worksheet.atlk on save, and registered as a new relationship while the sheet
	/// XML is written.
	/// </summary>
	private string drawingPath = null;

	/// <summary>
	/// Taken from worksheet.atll in PrepareAggregate; when non-empty it adds namespace declarations
	/// and a relationship-backed element in WriteWorksheetXml.
	/// </summary>
	private string aggregatePath;

	private uint sheetId;

	/// <summary>
	/// Row span from the dimension element, used only to scale load progress; it stays 0 without
	/// that element and is -1 when the range could not be parsed.
	/// </summary>
	private int rowCount = 0;

	/// <summary>
	/// Zero-based position of the sheet, used as the whole-number part of the progress value in
	/// ReadSheetData.
	/// </summary>
	private int sheetIndex;

	/// <summary>
	/// Returned by cog.AddPrinterSettingsPart in SaveSheet and handed to cog.WritePageSetup, so it
	/// must be set before WriteWorksheetXml runs.
	/// </summary>
	private string printerSettingsId;

	#endregion FIELDS

	#region CONSTRUCTION

	/// <summary>
	/// Initializes new instance of Sheet class.
	/// </summary>
	/// <param name="package">Package context.</param>
	/// <param name="id">Sheet/worksheet ordered number.</param>
	public SheetPart2(PackageContext package, int id)
	{
		packageContext = package;

		extras = new cri();

		// With id 0 the value 1 is substituted, so part numbers are one-based while sheetIndex
		// stays zero-based.
		partUri = string.Format(partUri, id + 1);
		sheetIndex = id;
	}

	/// <summary>
	/// Initializes new instance of Sheet class.
	/// </summary>
	/// <param name="package">Package context.</param>
	/// <param name="reader">Xml reader with current position of 'sheet' node.</param>
	/// <param name="sheetNodeUri">Sheet XML node URI.</param>
	/// <param name="id">Sheet/worksheet ordered number.</param>
	public SheetPart2(PackageContext package, XmlReader reader, string sheetNodeUri, int id)
	{
		partUri = StringTable3.GetString("", 59813);

		packageContext = null;
		relationships = null;
		backgroundImageData = null;
		backgroundImagePath = null;
		extras = null;
		drawingPart = null;
		drawingPath = null;
		rowCount = 0;

		packageContext = package;

		extras = new cri();

		sheetIndex = id;

		// A leading slash is dropped, so '/a/b.xml' is stored as 'a/b.xml'; an empty sheetNodeUri
		// throws here because index 0 does not exist.
		if (sheetNodeUri[0] == '/')
			partUri = sheetNodeUri.Substring(1);
		else
			partUri = sheetNodeUri;

		name = reader.GetAttribute(StringTable3.GetString("", 63691));
		// A missing attribute makes uint.Parse throw; NumberStyles.Integer accepts digits with an
		// optional sign and surrounding white space, read the same way in any culture.
		sheetId = uint.Parse(reader.GetAttribute(StringTable3.GetString("", 62962)), NumberStyles.Integer, CultureInfo.InvariantCulture);
		// The reader must still be on the 'sheet' node, because ReadState reads another attribute
		// of it.
		ReadState(reader);
	}

	#endregion CONSTRUCTION

	#region METHODS

	/// <summary>
	/// Runs the same preparation as SaveSheet for the worksheet at index id of another Spreadsheet,
	/// without writing anything.
	/// </summary>
	public void ImportWorksheet(int id, Spreadsheet spreadsheet, bool flag)
	{
		Worksheet sourceWorksheet = spreadsheet.Workbook.Worksheets[id];

		StoreVisibility(sourceWorksheet);

		partUri = string.Format(partUri, id + 1);
		name = sourceWorksheet.Name;
		sheetId = sourceWorksheet.sheetId;

		// A new collection each call, so ids added by earlier calls are not kept; the Prepare
		// steps below add to it in this order.
		relationships = new RelationshipCollection(partUri);

		PrepareDrawing(sourceWorksheet);
		PrepareAggregate(sourceWorksheet);
		PrepareBackground(sourceWorksheet);
		PrepareFormatRelationships(sourceWorksheet);

		if (sourceWorksheet.atlm != null && sourceWorksheet.atlm.Length > 0)
			relationships.Add(StringTable3.GetString("", 59163), StringTable3.GetString("", 61609) + sourceWorksheet.atlm);
	}

	public string Name
	{
		get { return name; }
	}

	public uint SheetId
	{
		get { return sheetId; }
	}

	internal RelationshipCollection Relationships
	{
		get
		{
			return relationships;
		}
	}

	internal DrawingPart DrawingPart
	{
		get
		{
			return drawingPart;
		}
		set
		{
			drawingPart = value;
		}
	}

	public string PartUri
	{
		get { return partUri; }
	}

	public SheetState State
	{
		get { return state; }
		set { state = value; }
	}

	public cri Extras
	{
		get
		{
			return extras;
		}
	}

	private void PrepareDrawing(Worksheet worksheet)
	{
		// Any picture or chart builds a new DrawingPart and registers it; drawingPath is left as
		// it was on this branch, but WriteWorksheetXml checks drawingPart first, so drawingPath is
		// not written then.
		if (worksheet.Pictures.Count > 0 || worksheet.Charts.Count != 0)
		{
			drawingPart = new DrawingPart(packageContext, worksheet);
			relationships.Add(StringTable3.GetString("", 60476), drawingPart.PartName);
			return;
		}

		// Without pictures or charts, a drawing target kept from loading (atlk) is passed through
		// instead.
		drawingPath = null;

		if (worksheet.atlk == null || worksheet.atlk.Length == 0)
			return;

		drawingPath = worksheet.atlk;
	}

	/// <summary>
	/// Resolves the drawing element's relationship id to a part path, remembers it in drawingPath
	/// for LoadContent, and parses that part into a DrawingPart.
	/// </summary>
	private void ReadDrawing(XmlReader reader)
	{
		string partPath;

		drawingPath = null;

		{
			string ruriId = reader.GetAttribute(StringTable3.GetString("", 62802));

			// No relationship attribute leaves drawingPath null and reads no part.
			if (ruriId == null)
				return;

			// The indexer must know the id taken from the sheet XML; the target is rewritten by a
			// string replacement before it is used as a package path.
			partPath = relationships[ruriId].Third.Replace(StringTable3.GetString("", 59972), StringTable3.GetString("", 62528));
			drawingPath = partPath;
		}

		Stream packagePartStream = packageContext.FindEntryStream(partPath);
		XmlTextReader xrpps = new XmlTextReader(packagePartStream);
		// A null XmlResolver keeps the reader from fetching external resources named in the part.
		xrpps.XmlResolver = null;

		DrawingPart dw = new DrawingPart(packageContext, xrpps, drawingPath);
	}

	private void PrepareAggregate(Worksheet worksheet)
	{
		aggregatePath = null;

		if (worksheet.atll == null || worksheet.atll.Length == 0)
			return;

		aggregatePath = worksheet.atll;
	}

	private void ReadAggregate(XmlReader reader)
	{
		string aggregate;

		aggregatePath = null;

		aggregate = reader.GetAttribute(StringTable3.GetString("", 61100));

		if (aggregate == null)
			return;

		// Only the target is kept; PrepareAggregate and WriteWorksheetXml later write it back as a
		// relationship.
		aggregatePath = relationships[aggregate].Third;
	}

	private void PrepareFormatRelationships(Worksheet worksheet)
	{
		if (worksheet.atli == null || worksheet.atli.Count == 0)
			return;

		for (int i = 0; i < worksheet.atli.Count; i++)
		{
			// The id returned by Add is stored in atfk.aupf of each entry, tying that entry to the
			// relationship created for this save.
			worksheet.atli[i].atfk.aupf = relationships.Add(worksheet.atli[i].atfk.Type, StringTable3.GetString("", 61744) + worksheet.atli[i].atfk.Third);
		}
	}

	private void ReadFormats(PackageContext package, XmlReader reader, Worksheet worksheet)
	{
		// The list is created even for an empty element, so after this call worksheet.atli is
		// non-null.
		if (worksheet.atli == null)
			worksheet.atli = new FormatList();

		if (reader.IsEmptyElement)
			return;

		int eleDepth = reader.Depth;

		// Reads only inside this element's subtree; the loop ends at the first node whose depth is
		// not greater than the element's own.
		while (reader.Read() && reader.Depth > eleDepth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 62756))
			{
				worksheet.atli.Add(cnm.ajjp(package, relationships, reader));
			}
		}
	}

	private void PrepareBackground(Worksheet worksheet)
	{
		if (worksheet.BackgroundPicture != null)
		{
			string piExt;
			// Converts the bitmap to bytes and reports an extension, which is placed into the
			// image path.
			StyleConverter.ImageToBytes(worksheet.BackgroundPicture, out piExt, out backgroundImageData);

			// The shared package counter auoj is increased before use, so each background image in
			// the package gets its own number; when the counter starts at 0 the first image gets
			// 1.
			backgroundImagePath = string.Format(StringTable3.GetString("", 61225), ++packageContext.auoj, piExt);
			relationships.Add(StringTable3.GetString("", 58889), backgroundImagePath);
		}
	}

	private void ReadBackground(XmlReader reader)
	{
		backgroundImageData = null;
		backgroundImagePath = null;

		string ruriId = reader.GetAttribute(StringTable3.GetString("", 59598));

		if (ruriId == null)
			return;

		FormatInfo pq = relationships[ruriId];

		// The relationship target is relative to the worksheet part, so it is combined with
		// PartUri to form the package path.
		backgroundImagePath = StyleConverter.CombineRelativePath(PartUri, pq.Third);

		Stream packagePartStream = packageContext.FindEntryStream(backgroundImagePath);
		// The buffer length is the full stream length and a single Read call fills it.
		backgroundImageData = new byte[packagePartStream.Length];

		packagePartStream.Read(backgroundImageData, 0, backgroundImageData.Length);
	}

	private void StoreVisibility(Worksheet worksheet)
	{
		switch (worksheet.Visible)
		{
		case Constants.SHEETVISIBILITY.Visible:
			state = SheetState.visible;
			break;

		case Constants.SHEETVISIBILITY.Hidden:
			state = SheetState.hidden;
			break;

		case Constants.SHEETVISIBILITY.VeryHidden:
			state = SheetState.veryHidden;
			break;

		// Only the three known visibility values map to a sheet state; any other value throws
		// before the state changes.
		default:
			throw new Exception(StringTable3.GetString("", 61756));
		}
	}

	private void ReadState(XmlReader reader)
	{
		// Used when the attribute is missing or its value fails to parse.
		state = SheetState.visible; // default by schema

		string stateValue = reader.GetAttribute(StringTable3.GetString("", 58688));

		if (stateValue == null)
			return;

		try
		{
			// Parsing is case-sensitive, so a value such as 'Hidden' fails and the state stays
			// visible; both parse exceptions are swallowed.
			state = (SheetState)Enum.Parse(typeof(SheetState), stateValue, false);
		}
		catch (ArgumentNullException)
		{
		}
		catch (ArgumentException)
		{
		}
	}

	private void ApplyVisibility(Worksheet worksheet)
	{
		switch (state)
		{
		case SheetState.visible:
			worksheet.Visible = Constants.SHEETVISIBILITY.Visible;
			break;

		case SheetState.hidden:
			worksheet.Visible = Constants.SHEETVISIBILITY.Hidden;
			break;

		case SheetState.veryHidden:
			worksheet.Visible = Constants.SHEETVISIBILITY.VeryHidden;
			break;

		// Any other state leaves worksheet.Visible unchanged.
		default:
			break;
		}
	}

	/// <summary>
	/// Fills the worksheet whose name matches this part: it applies visibility and sheet id, loads
	/// relationships, parses the worksheet XML, then copies relationship-based settings onto the
	/// worksheet.
	/// </summary>
	public void LoadContent(Workbook workbook)
	{
		Worksheet w;
		// The workbook must already hold a worksheet with this name.
		w = workbook.Worksheets[name];

		ApplyVisibility(w);
		w.sheetId = sheetId;

		// Loaded before parsing because the drawing, aggregate link, hyperlink, background, format
		// and page setup readers look up relationship ids in it.
		relationships = new RelationshipCollection(packageContext, partUri);

		Stream packagePartStream = packageContext.FindEntryStream(partUri);
		// A part missing from the package ends loading with an exception that includes the sheet
		// name.
		if (packagePartStream == null)
			throw new OpenXMLParserException(string.Format(StringTable3.GetString("", 62899), name));

		XmlTextReader xrpps = new XmlTextReader(packagePartStream);
		xrpps.XmlResolver = null;

		try
		{
			while (xrpps.Read())
			{
				// Only children of the root element named by this string are dispatched; other
				// top-level content is skipped.
				if (xrpps.IsStartElement() && xrpps.LocalName == StringTable3.GetString("", 58001))
				{
					// make refference to child nodes
					int wsDepth = xrpps.Depth;

					// Each branch gets the reader on a child start element; the loop stops when
					// the reader leaves the root's subtree.
					while (xrpps.Read() && xrpps.Depth > wsDepth)
					{
						if (xrpps.IsStartElement())
						{
							string xmlnm = xrpps.LocalName;

							if (xmlnm == StringTable3.GetString("", 62323))
							{
								PrintSetupSerializer.ReadPrintSetup(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 62934))
							{
								rowCount = ReadDimensionRowCount(xrpps);
							}
							else if (xmlnm == StringTable3.GetString("", 58157))
							{
								SheetViewsSerializer.ReadSheetViews(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 63047))
							{
								cqb.ReadSheetFormat(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 62887))
							{
								ColumnSerializer.ReadColumns(packageContext, xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 61492))
							{
								ReadSheetData(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 59085))
							{
								cnn.ajjr(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60546))
							{
								SheetProtectionXml.ReadSheetProtection(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60333))
							{
								cpd.ajvo(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 58054))
							{
								SheetPropertiesSerializer.ReadFromXml(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60805))
							{
								// Each matching element adds one item, so the list grows in
								// document order.
								if (w.ahfz == null)
									w.ahfz = new SheetItemList();
								w.ahfz.Add(RangeGroupSerializer.ReadRangeGroup(xrpps));
							}
							else if (xmlnm == StringTable3.GetString("", 59980))
							{
								ReadDrawing(xrpps);
							}
							else if (xmlnm == StringTable3.GetString("", 58216))
							{
								ReadAggregateLink(relationships, xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60759))
							{
								ReadBackgroundPicture(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60981))
							{
								cnj.ajjj(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 62930))
							{
								PageSetupSerializer2.ReadPageSetup(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 59543))
							{
								cog.ReadPageSetup(packageContext, relationships, xrpps, w.PageSetup);
							}
							else if (xmlnm == StringTable3.GetString("", 57919))
							{
								cnf.ajjb(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 62065))
							{
								WorksheetHyperlinksSerializer.ReadHyperlinks(relationships, xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 59450))
							{
								cnk.ajjl(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 61707))
							{
								cmz.ajio(xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 62165))
							{
								w.atlj = NamedRangesSerializer.ReadNamedRanges(xrpps);
							}
							else if (xmlnm == StringTable3.GetString("", 60159))
							{
								ReadFormats(packageContext, xrpps, w);
							}
							else if (xmlnm == StringTable3.GetString("", 60807))
							{
								ReadUnitReferences(relationships, xrpps, w);
							}
						}
					}
				}
			}
		}
		finally
		{
			// The reader is closed even when one of the element readers throws.
			xrpps.Close();
		}

		if (relationships != null)
		{
			// After parsing, relationships of two specific types are looked up by type rather than
			// by an id in the sheet XML.
			FormatInfo templatePhisicalName = relationships.FindByType(StringTable3.GetString("", 57945));
			if (templatePhisicalName != null)
			{
				// The target is rewritten by a string replacement before crz opens it.
				crz templatePart = new crz(packageContext, templatePhisicalName.Third.Replace(StringTable3.GetString("", 58140), StringTable3.GetString("", 62124)));

				w.ahga = templatePart.ausc;
			}

			FormatInfo backgroundPhisicalName = relationships.FindByType(StringTable3.GetString("", 57898));
			if (backgroundPhisicalName != null)
			{
				w.atlm = backgroundPhisicalName.Third;
			}
		}

		// Stored so that a later save can register the same drawing target through PrepareDrawing
		// when the worksheet has no pictures or charts.
		if (drawingPath != null && drawingPath.Length > 0)
			w.atlk = drawingPath;
	}

	private static int ReadDimensionRowCount(XmlReader reader)
	{
		try
		{
			string sqref = reader.GetAttribute(StringTable3.GetString("", 58285));

			CellRangeAddress cra = CellRangeAddress.GetCellRangeAddress(sqref);

			// Inclusive span, so a range from row 1 to row 10 gives 10 - 1 + 1 = 10 rows.
			return cra.LastRow - cra.FirstRow + 1;
		}
		catch (Exception)
		{
			// Any failure, including a missing attribute, gives -1 instead of an exception.
			return -1;
		}
	}

	private void ReadSheetData(XmlReader reader, Worksheet w)
	{
		if (reader.IsEmptyElement)
			return;

		int cfsDepth = reader.Depth;

		// Counts rows only while a progress callback is set.
		int id = 0;
		while (reader.Read() && reader.Depth > cfsDepth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 60402))
			{
				cqc.ReadRowElement(packageContext, this, reader, w);

				if (packageContext.WorkbookPart.Spreadsheet.LoadProgress != null)
				{
					// Reports every rowLimit rows and only when a row count is known; with
					// rowLimit 100 it reports at rows 0, 100, 200 and so on.
					if (id % packageContext.WorkbookPart.Spreadsheet.rowLimit == 0 && rowCount != 0)
					{
						// Sheet fraction plus sheet index, divided by akyw and halved, as a
						// percentage: with id 50, rowCount 100, sheetIndex 1 and akyw 4 it gives
						// (0.5 + 1) / 4 / 2 * 100 = 18.75.
						packageContext.WorkbookPart.Spreadsheet.LoadProgress(((double)id / (double)rowCount + sheetIndex) / packageContext.WorkbookPart.akyw / 2 * 100);
					}
					id++;
				}
			}
		}
		if (packageContext.WorkbookPart.Spreadsheet.LoadProgress != null)
		{
			// Without a known row count, one value is reported after the sheet: with sheetIndex 1
			// and akyw 4 that is 2 / 4 / 2 * 100 = 25.
			if (rowCount == 0)
			{
				packageContext.WorkbookPart.Spreadsheet.LoadProgress((1 + (double)sheetIndex) / packageContext.WorkbookPart.akyw / 2 * 100);
			}
		}
	}

	private static void ReadAggregateLink(RelationshipCollection rels, XmlReader reader, Worksheet worksheet)
	{
		string fl = reader.GetAttribute(StringTable3.GetString("", 59339));
		if (fl == null)
			return;

		// The relationship id must exist in rels; only its target is stored on the worksheet.
		worksheet.atll = rels[fl].Third;
	}

	private static void ReadUnitReferences(RelationshipCollection rels, XmlReader reader, Worksheet worksheet)
	{
		int fcsDepth = reader.Depth;
		while (reader.Read() && reader.Depth > fcsDepth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 61787))
			{
				if (worksheet.ahge == null)
					worksheet.ahge = new List<int>();

				string attrval = reader.GetAttribute(StringTable3.GetString("", 60783));
				if (attrval != null)
				{
					string propval = rels[attrval].Third;

					for (int i = 0; i < worksheet.parentWorkbook.ahby.Count; i++)
					{
						// Targets are compared from their third character on, so two targets that
						// differ only in their first two characters count as equal; the first
						// matching index is recorded and the search stops.
						if (propval.Substring(2) == worksheet.parentWorkbook.ahby[i].atha.Substring(2))
						{
							worksheet.ahge.Add(i);
							break;
						}
					}
				}
			}
		}
	}

	private void ReadBackgroundPicture(XmlReader reader, Worksheet worksheet)
	{
		string uriId = reader.GetAttribute(StringTable3.GetString("", 61336));
		if (uriId == null)
			return;

		FormatInfo pq = relationships[uriId];
		string pName = StyleConverter.CombineRelativePath(PartUri, pq.Third);

		Stream packagePartStream = packageContext.FindEntryStream(pName);
		byte[] contents = new byte[packagePartStream.Length];

		packagePartStream.Read(contents, 0, contents.Length);

		// The background is decoded from an in-memory copy of the whole part.
		worksheet.BackgroundPicture = new Bitmap(new MemoryStream(contents));
	}

	/// <summary>
	/// Writes this worksheet's part, its relationships, drawings, background image and format parts
	/// into the zip writer and registers their content types.
	/// </summary>
	public void SaveSheet(ContentTypesFile contentTypes, ZipXmlWriter writer, Worksheet worksheet, int index)
	{
		StoreVisibility(worksheet);

		// index 0 becomes part number 1, as in the first constructor.
		partUri = string.Format(partUri, index + 1);
		name = worksheet.Name;
		sheetId = worksheet.sheetId;

		relationships = new RelationshipCollection(partUri);

		PrepareDrawing(worksheet);
		PrepareAggregate(worksheet);
		PrepareBackground(worksheet);
		PrepareFormatRelationships(worksheet);

		if (worksheet.atlm != null && worksheet.atlm.Length > 0)
			relationships.Add(StringTable3.GetString("", 58478), StringTable3.GetString("", 60865) + worksheet.atlm);

		// Written before the sheet entry starts, since each StartEntry begins a new entry and the
		// returned id is needed inside the sheet XML.
		printerSettingsId = cog.AddPrinterSettingsPart(packageContext, writer, worksheet.PageSetup);

		writer.StartEntry(PartUri);
		// Must run before the relationships entry is written, because WriteWorksheetXml itself
		// adds relationships for drawingPath, aggregatePath and the ahge entries.
		WriteWorksheetXml(writer.TextWriter, worksheet);

		contentTypes.AddOverride(PartUri, StringTable3.GetString("", 61043));

		if (Relationships != null)
		{
			writer.StartEntry(Relationships.PartPath);
			Relationships.WriteRelationships(PartUri, writer.TextWriter);
		}

		if (DrawingPart != null)
			DrawingPart.WriteDrawings(contentTypes, writer);

		if (backgroundImageData != null)
		{
			writer.StartEntry(backgroundImagePath);
			writer.WriteRawBytes(backgroundImageData);

			// Registered whenever image data is present, once per saved sheet with a background.
			contentTypes.AddDefault(StringTable3.GetString("", 61420), StringTable3.GetString("", 58925));
			contentTypes.AddDefault(StringTable3.GetString("", 62680), StringTable3.GetString("", 59698));
		}

		if (worksheet.atli == null)
			return;

		for (int i = 0; i < worksheet.atli.Count; i++)
		{
			// Only entries with an atfn value get a part of their own; its path comes from the
			// entry's relationship target after a string replacement.
			if (worksheet.atli[i].atfn != null)
			{
				string uriId = worksheet.atli[i].atfk.Third.Replace(StringTable3.GetString("", 62841), StringTable3.GetString("", 63360));

				writer.StartEntry(uriId);
				worksheet.atli[i].atfn.afwv(writer.TextWriter);

				contentTypes.AddOverride(uriId, StringTable3.GetString("", 57489));
			}
		}
	}

	private void WriteWorksheetXml(XmlWriter writer, Worksheet worksheet)
	{
		writer.WriteStartDocument(true);
		// The call order below sets the order of child elements; the worksheet schema defines a
		// fixed sequence, so moving a call can produce a file other readers reject.
		writer.WriteStartElement(StringTable3.GetString("", 59434), StringTable3.GetString("", 62435));

		writer.WriteAttributeString(StringTable3.GetString("", 61834), StringTable3.GetString("", 58460), null, StringTable3.GetString("", 63140));

		// The extra namespace declarations are emitted only when an aggregate path or format
		// entries will be written.
		if ((aggregatePath != null && aggregatePath.Length > 0) || (worksheet.atli != null && worksheet.atli.Count > 0))
		{
			writer.WriteAttributeString(StringTable3.GetString("", 61834), StringTable3.GetString("", 61259), null, StringTable3.GetString("", 58797));
			writer.WriteAttributeString(StringTable3.GetString("", 61834), StringTable3.GetString("", 58350), null, StringTable3.GetString("", 58411));
			writer.WriteAttributeString(StringTable3.GetString("", 61834), StringTable3.GetString("", 58537), null, StringTable3.GetString("", 58828));
			writer.WriteAttributeString(StringTable3.GetString("", 58537), StringTable3.GetString("", 61795), null, StringTable3.GetString("", 59671));
			writer.WriteAttributeString(StringTable3.GetString("", 61834), StringTable3.GetString("", 59671), null, StringTable3.GetString("", 62674));
		}

		// Worksheet parameters
		PrintSetupSerializer.WritePrintSetup(writer, worksheet.PageSetup);
		SheetViewsSerializer.WriteSheetViews(writer, worksheet);
		cqb.WriteSheetFormat(writer, worksheet);
		ColumnSerializer.WriteColumns(packageContext, writer, worksheet);

		WriteSheetData(packageContext, writer, worksheet);

		if (worksheet.atle != null)
			cnn.ajjs(writer, worksheet.atle);
		SheetProtectionXml.WriteSheetProtection(writer, worksheet);
		NamedRangesSerializer.WriteNamedRanges(writer, worksheet.atlj);
		cpd.ajvp(writer, worksheet);

		if (worksheet.ahfz != null)
		{
			for (int j = 0; j < worksheet.ahfz.Count; j++)
			{
				RangeGroupSerializer.WriteRangeGroup(writer, worksheet.ahfz[j]);
			}
		}

		SheetPropertiesSerializer.WriteToXml(packageContext.WorkbookPart, writer, worksheet.validations);
		WorksheetHyperlinksSerializer.WriteHyperlinks(relationships, writer, worksheet);
		cnj.ajjk(writer, worksheet.PageSetup);
		PageSetupSerializer2.WritePageSetup(writer, worksheet.PageSetup);
		cog.WritePageSetup(relationships, writer, worksheet.PageSetup, printerSettingsId);
		cnf.ajjc(writer, worksheet.PageSetup);

		cnk.ajjm(writer, worksheet.HPageBreaks);
		cmz.ajip(writer, worksheet.VPageBreaks);

		if (drawingPart != null)
		{
			writer.WriteStartElement(StringTable3.GetString("", 59912));
			// Relies on PrepareDrawing having added a relationship for drawingPart.PartName.
			FormatInfo rId = relationships.FindByTarget(drawingPart.PartName);
			writer.WriteAttributeString(StringTable3.GetString("", 58460), StringTable3.GetString("", 57646), null, rId.aupf);
			writer.WriteEndElement();
		}
		else if (drawingPath != null && drawingPath.Length > 0)
		{
			writer.WriteStartElement(StringTable3.GetString("", 59912));
			// This relationship is created during writing rather than in PrepareDrawing.
			string rId = relationships.Add(StringTable3.GetString("", 62027), drawingPath);
			writer.WriteAttributeString(StringTable3.GetString("", 58460), StringTable3.GetString("", 57646), null, rId);
			writer.WriteEndElement();
		}

		if (aggregatePath != null && aggregatePath.Length > 0)
		{
			writer.WriteStartElement(StringTable3.GetString("", 63648));
			string rId = relationships.Add(StringTable3.GetString("", 61565), StringTable3.GetString("", 61944) + aggregatePath);
			writer.WriteAttributeString(StringTable3.GetString("", 58460), StringTable3.GetString("", 57646), null, rId);
			writer.WriteEndElement();
		}

		if (backgroundImageData != null)
		{
			writer.WriteStartElement(StringTable3.GetString("", 58118));
			// Relies on PrepareBackground having added a relationship for backgroundImagePath.
			FormatInfo p = relationships.FindByTarget(backgroundImagePath);
			writer.WriteAttributeString(StringTable3.GetString("", 58460), StringTable3.GetString("", 57646), null, p.aupf);
			writer.WriteEndElement();
		}

		if (worksheet.atli != null && worksheet.atli.Count > 0)
		{
			writer.WriteStartElement(StringTable3.GetString("", 63420));
			writer.WriteAttributeString(StringTable3.GetString("", 59528), StringTable3.GetString("", 58828));

			writer.WriteStartElement(StringTable3.GetString("", 62035));
			writer.WriteAttributeString(StringTable3.GetString("", 60025), StringTable3.GetString("", 58350));

			writer.WriteStartElement(StringTable3.GetString("", 63389));

			// Each format entry is wrapped in its own pair of nested elements around the output of
			// cnm.ajjq.
			for (int i = 0; i < worksheet.atli.Count; i++)
			{
				writer.WriteStartElement(StringTable3.GetString("", 63420));
				writer.WriteAttributeString(StringTable3.GetString("", 59528), StringTable3.GetString("", 58828));

				writer.WriteStartElement(StringTable3.GetString("", 62035));
				writer.WriteAttributeString(StringTable3.GetString("", 60025), StringTable3.GetString("", 58350));
				cnm.ajjq(writer, worksheet.atli[i]);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}

			// These three calls close the three elements opened before the loop.
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		if (worksheet.ahge != null && worksheet.ahge.Count > 0)
		{
			writer.WriteStartElement(StringTable3.GetString("", 59275));
			// The count attribute equals the number of child elements written below.
			writer.WriteAttributeString(StringTable3.GetString("", 60857), worksheet.ahge.Count.ToString());

			for (int j = 0; j < worksheet.ahge.Count; j++)
			{
				writer.WriteStartElement(StringTable3.GetString("", 63491));
				// A new relationship is added per entry, targeting parentWorkbook.ahby at the loop
				// position j.
				string rId = relationships.Add(StringTable3.GetString("", 61663), worksheet.parentWorkbook.ahby[j].atha);
				writer.WriteAttributeString(StringTable3.GetString("", 58460), StringTable3.GetString("", 57646), null, rId);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		// end of the file
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	private static void WriteSheetData(PackageContext package, XmlWriter writer, Worksheet w)
	{
		writer.WriteStartElement(StringTable3.GetString("", 59474));

		// A NotEmptyRowMin of -1 means no rows, leaving the sheet data element empty.
		if (w.NotEmptyRowMin != -1)
		{
			// Every row from min to max inclusive is written, so a minimum of 3 and a maximum of 5
			// write rows 3, 4 and 5.
			for (int r = w.NotEmptyRowMin; r <= w.NotEmptyRowMax; r++)
			{
				cqc.WriteRow(package, writer, w, r);
			}
		}

		writer.WriteEndElement();
	}

	#endregion METHODS
}
