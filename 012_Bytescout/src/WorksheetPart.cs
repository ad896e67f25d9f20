/*
 * Loads a worksheet part from an Open XML spreadsheet package into a Worksheet and writes a
 * Worksheet back out as such a part. A part is built either for a new sheet, with its part name
 * filled from the one-based sheet number, or from a sheet entry of the workbook XML, which
 * supplies name, id and state. LoadFromPackage builds the relationship index, streams the sheet
 * XML and hands each recognised child element to its reader, then applies relationship-based
 * settings afterwards. Save first fills a fresh relationship index for drawings, the background
 * image, style settings and printer settings, then writes the sheet XML, its relationship part,
 * any drawing part and any image bytes. Writing depends on that preparation, because
 * WriteWorksheet looks up ids registered earlier.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class WorksheetPart
{
	/// <summary>
	/// Main namespace URI of the Open XML spreadsheet schema.
	/// </summary>
	public const string SpreadsheetNamespace =
		"http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	/// <summary>
	/// Relationship type URI that identifies a worksheet part in package relationships.
	/// </summary>
	public const string WorksheetRelationshipType =
		"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";

	/// <summary>
	/// Child elements that LoadFromPackage dispatches; element local names map to these members
	/// through GetSheetElements.
	/// </summary>
	private enum SheetElement
	{
		Dimension,
		SheetViews,
		SheetFormat,
		Columns,
		SheetData,
		Background,
		SheetProtection,
		MergeCells,
		CellRules,
		SheetRecords,
		Drawing,
		LegacyDrawing,
		Picture,
		PageSetup,
		PageSetupDetails,
		PageSetupOptions,
		Hyperlinks,
		HorizontalBreaks,
		VerticalBreaks,
		Entries,
		Values
	}

	/// <summary>
	/// Name-to-element map shared by every instance, built on the first call to GetSheetElements.
	/// </summary>
	private static Dictionary<string, SheetElement> sheetElements;

	/// <summary>
	/// Shared package state: entry lookup, the list-object counter, the workbook part and the
	/// load-progress callback.
	/// </summary>
	private PackageContext packageContext;
	/// <summary>
	/// Null until LoadFromPackage, LoadFromSpreadsheet or Save assigns a new index; each of those
	/// replaces any earlier one.
	/// </summary>
	private ResourceIndex relationships;
	private string sheetName;
	/// <summary>
	/// Set only by PrepareBackgroundPicture, together with backgroundImagePath; Save writes these
	/// bytes to that path.
	/// </summary>
	private byte[] backgroundImageData;
	private string backgroundImagePath;
	private SheetState state;
	private LookupTable sheetProperties;
	private SheetDrawingPart drawing;
	/// <summary>
	/// Target of a drawing carried over from a loaded sheet, used by WriteWorksheet only when no
	/// new drawing part was built.
	/// </summary>
	private string drawingPath;
	private string legacyDrawingPath;
	private uint sheetId;
	/// <summary>
	/// Row span taken from the dimension element and used as the progress denominator; -1 if that
	/// range failed to parse, 0 if the element is absent.
	/// </summary>
	private int rowCount;
	/// <summary>
	/// Zero-based sheet position; it offsets load progress so that each sheet covers its own slice.
	/// </summary>
	private int sheetIndex;
	/// <summary>
	/// Id returned by PageSetupSerializer.SavePrinterSettings and handed to
	/// PageSetupSerializer.WritePageSetup.
	/// </summary>
	private string printerSettingsId;
	/// <summary>
	/// Starts as a format pattern; string.Format fills its placeholder with the one-based sheet
	/// number.
	/// </summary>
	private string partName = StringDecoder.Decode(XorHelper.XorString("", 59390), 60500);

	/// <summary>
	/// Part for a new sheet; idx is zero-based, so idx 0 gives sheet number 1 in the part name.
	/// </summary>
	public WorksheetPart(PackageContext workbookWriter, int idx)
	{
		this.packageContext = workbookWriter;
		this.sheetProperties = new LookupTable();
		this.partName = string.Format(this.partName, idx + 1);
		this.sheetIndex = idx;
	}

	/// <summary>
	/// Reader must be positioned on a sheet entry of the workbook XML. relId is the part path and
	/// must be non-empty; a missing or non-integer id attribute makes uint.Parse throw.
	/// </summary>
	public WorksheetPart(PackageContext workbookWriter, XmlReader wreader, string relId, int idx)
	{
		this.packageContext = workbookWriter;
		this.sheetProperties = new LookupTable();
		this.sheetIndex = idx;

		// A leading slash is dropped so the name matches package entry names, as FindEntryStream
		// expects.
		if (relId[0] == '/')
			this.partName = relId.Substring(1);
		else
			this.partName = relId;

		this.sheetName = wreader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134));
		this.sheetId = uint.Parse(wreader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 63088), 62028)), NumberStyles.Integer, CultureInfo.InvariantCulture);
		this.ReadState(wreader);
	}

	/// <summary>
	/// Prepares this part for writing the worksheet at workSheetIdx, with the same steps that open
	/// Save.
	/// </summary>
	public void LoadFromSpreadsheet(int workSheetIdx, Spreadsheet spreadSheet, bool fpOpen)
	{
		Worksheet worksheet = spreadSheet.Workbook.Worksheets[workSheetIdx];

		this.StoreVisibility(worksheet);
		// string.Format only changes the name while it still holds a placeholder, so the number
		// given here has no effect after the first constructor's call.
		this.partName = string.Format(this.partName, workSheetIdx + 1);
		this.sheetName = worksheet.Name;
		this.sheetId = worksheet.sheetId;

		// The index has to exist before the Prepare calls, since each of them may add entries to
		// it.
		this.relationships = new ResourceIndex(this.partName);
		this.PrepareDrawing(worksheet);
		this.PrepareLegacyDrawing(worksheet);
		this.PrepareBackgroundPicture(worksheet);
		this.PrepareLinks(worksheet);

		// A printer-settings relationship is added only for a non-empty path; its target is that
		// path behind a fixed prefix.
		if (worksheet.printerSettingsPath == null)
			return;

		if (worksheet.printerSettingsPath.Length == 0)
			return;

		this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 59876), 57907), StringDecoder.Decode(XorHelper.XorString("", 59386), 63014) + worksheet.printerSettingsPath);
	}

	public string SheetName
	{
		get
		{
			return this.sheetName;
		}
	}

	public uint SheetId
	{
		get
		{
			return this.sheetId;
		}
	}

	/// <summary>
	/// Null until one of the load or save methods creates the index.
	/// </summary>
	internal ResourceIndex Relationships
	{
		get
		{
			return this.relationships;
		}
	}

	internal SheetDrawingPart Drawing
	{
		get
		{
			return this.drawing;
		}
		set
		{
			this.drawing = value;
		}
	}

	/// <summary>
	/// Package path of the sheet XML, used both to find it when loading and as its zip entry when
	/// saving.
	/// </summary>
	public string PartName
	{
		get
		{
			return this.partName;
		}
	}

	public SheetState State
	{
		get
		{
			return this.state;
		}
		set
		{
			this.state = value;
		}
	}

	public LookupTable SheetProperties
	{
		get
		{
			return this.sheetProperties;
		}
	}

	/// <summary>
	/// With charts or pictures, a new drawing part is built and linked, and drawingPath is left
	/// unchanged. Otherwise drawingPath is copied from the worksheet when non-empty and cleared
	/// when not.
	/// </summary>
	private void PrepareDrawing(Worksheet worksheet)
	{
		if ((worksheet.Charts.Count > 0) || (worksheet.Pictures.Count > 0))
		{
			this.drawing = new SheetDrawingPart(this.packageContext, worksheet);
			this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 60328), 57887), this.drawing.PartName);
			return;
		}

		this.drawingPath = null;

		if (worksheet.drawingPath == null)
			return;

		if (worksheet.drawingPath.Length == 0)
			return;

		this.drawingPath = worksheet.drawingPath;
	}

	/// <summary>
	/// Resolves the element's relationship-id attribute through this.relationships, which
	/// LoadFromPackage has already built; the entry's Third value is the target path.
	/// </summary>
	private void ReadDrawing(XmlReader reader)
	{
		this.drawingPath = null;

		string img = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986));
		if (img == null)
			return;

		// The path stays on this part until LoadFromPackage ends, and only then is copied onto the
		// worksheet.
		this.drawingPath = this.relationships[img].Third;
	}

	/// <summary>
	/// Copies a non-empty legacy drawing path for WriteWorksheet to re-link; null or empty leaves
	/// it null.
	/// </summary>
	private void PrepareLegacyDrawing(Worksheet worksheet)
	{
		this.legacyDrawingPath = null;

		if (worksheet.legacyDrawingPath == null)
			return;

		if (worksheet.legacyDrawingPath.Length == 0)
			return;

		this.legacyDrawingPath = worksheet.legacyDrawingPath;
	}

	/// <summary>
	/// For each style setting, registers its image relationship from Second and a prefixed Third,
	/// and stores the id this index returns into First.
	/// </summary>
	private void PrepareLinks(Worksheet worksheet)
	{
		if (worksheet.StyleSettings == null)
			return;

		if (worksheet.StyleSettings.Count == 0)
			return;

		for (int i = 0; i < worksheet.StyleSettings.Count; i++)
		{
			worksheet.StyleSettings[i].imageRelationship.First = this.relationships.AddEntry(worksheet.StyleSettings[i].imageRelationship.Second,
				StringDecoder.Decode(XorHelper.XorString("", 59386), 63014) + worksheet.StyleSettings[i].imageRelationship.Third);
		}
	}

	/// <summary>
	/// Encodes the picture into backgroundImageData and builds its package path from a pattern, the
	/// incremented shared ListObjectCount and the returned image type. Each saved image therefore
	/// gets its own number within the package.
	/// </summary>
	private void PrepareBackgroundPicture(Worksheet worksheet)
	{
		if (worksheet.BackgroundPicture == null)
			return;

		string imageType;
		XlsxStyleConverter.SaveImageAsPng(worksheet.BackgroundPicture, out imageType, out this.backgroundImageData);

		this.backgroundImagePath = string.Format(StringDecoder.Decode(XorHelper.XorString("", 58507), 62686), ++this.packageContext.ListObjectCount, imageType);
		this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 59301), 61619), this.backgroundImagePath);
	}

	/// <summary>
	/// Maps the worksheet's visibility onto the package state; any value outside the three handled
	/// ones throws.
	/// </summary>
	private void StoreVisibility(Worksheet worksheet)
	{
		switch (worksheet.Visible)
		{
			case SHEETVISIBILITY.Hidden:
				this.state = SheetState.hidden;
				return;

			case SHEETVISIBILITY.VeryHidden:
				this.state = SheetState.veryHidden;
				return;

			case SHEETVISIBILITY.Visible:
				this.state = SheetState.visible;
				return;

			default:
				throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 57573), 58170));
		}
	}

	/// <summary>
	/// Defaults to visible. A present attribute is parsed case-sensitively into SheetState, and a
	/// value naming no member is ignored, so the state stays visible.
	/// </summary>
	private void ReadState(XmlReader reader)
	{
		this.state = SheetState.visible;

		string val = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 60378), 59255));

		if (val == null)
			return;

		try
		{
			this.state = (SheetState) Enum.Parse(typeof (Bytescout.Spreadsheet.OpenXML.Types.SheetState), val, false);
		}
		catch (ArgumentNullException)
		{
		}
		catch (ArgumentException)
		{
		}
	}

	/// <summary>
	/// A state outside the three cases leaves the worksheet's visibility unchanged.
	/// </summary>
	private void ApplyVisibility(Worksheet worksheet)
	{
		switch (this.state)
		{
			case SheetState.visible:
				worksheet.Visible = SHEETVISIBILITY.Visible;
				return;

			case SheetState.veryHidden:
				worksheet.Visible = SHEETVISIBILITY.VeryHidden;
				return;

			case SheetState.hidden:
				worksheet.Visible = SHEETVISIBILITY.Hidden;
				return;
		}
	}

	/// <summary>
	/// Builds the map once, with capacity 21 and one entry per SheetElement member. Dictionary.Add
	/// throws if two entries share a key, and lookups compare local names case-sensitively.
	/// </summary>
	private static Dictionary<string, SheetElement> GetSheetElements()
	{
		if (sheetElements == null)
		{
			Dictionary<string, SheetElement> elements = new Dictionary<string, SheetElement>(21);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 61078), 59273), SheetElement.Dimension);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59221), 57693), SheetElement.SheetViews);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 58228), 58716), SheetElement.SheetFormat);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 57452), 60522), SheetElement.Columns);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 61228), 61920), SheetElement.SheetData);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 57547), 57975), SheetElement.Background);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 63043), 60210), SheetElement.SheetProtection);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60982), 61971), SheetElement.MergeCells);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 62540), 62978), SheetElement.CellRules);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 63639), 59467), SheetElement.SheetRecords);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60362), 58898), SheetElement.Drawing);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 58941), 60902), SheetElement.LegacyDrawing);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 57568), 62751), SheetElement.Picture);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 63265), 62368), SheetElement.PageSetup);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59651), 60739), SheetElement.PageSetupDetails);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 62446), 58149), SheetElement.PageSetupOptions);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 62493), 63108), SheetElement.Hyperlinks);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60104), 61963), SheetElement.HorizontalBreaks);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59360), 58472), SheetElement.VerticalBreaks);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 61583), 61492), SheetElement.Entries);
			elements.Add(StringDecoder.Decode(XorHelper.XorString("", 58567), 60331), SheetElement.Values);
			sheetElements = elements;
		}

		return sheetElements;
	}

	/// <summary>
	/// The worksheet is found by this part's sheet name, so the constructor that reads the workbook
	/// entry must have run. Visibility and id are applied first, and relationships are loaded
	/// before any child reader resolves an id.
	/// </summary>
	public void LoadFromPackage(Workbook workbook)
	{
		Worksheet worksheet = workbook.Worksheets[this.sheetName];

		this.ApplyVisibility(worksheet);
		worksheet.sheetId = this.sheetId;

		this.relationships = new ResourceIndex(this.packageContext, this.partName);
		Stream wstream = this.packageContext.FindEntryStream(this.partName);

		// A missing sheet entry is reported as a parse error that names the sheet.
		if (wstream == null)
			throw new OpenXMLParserException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 61595), 62136), this.sheetName));

		XmlTextReader xmlTextReader = new XmlTextReader(wstream);
		// Clearing the resolver stops the reader from fetching external DTDs or entities named in
		// the part.
		xmlTextReader.XmlResolver = null;

		try
		{
			while (xmlTextReader.Read())
			{
				if (!xmlTextReader.IsStartElement())
					continue;

				// The root is the element named with the same arguments that WriteWorksheet uses
				// for its root.
				if (xmlTextReader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 62601), 57662))
					continue;

				// The inner loop visits every start element deeper than the root, not only direct
				// children. A nested element whose name is in the map is dispatched as well unless
				// the reader of its parent has consumed that subtree.
				int depth = xmlTextReader.Depth;

				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
						continue;

					SheetElement element;
					// Names that are not in the map are skipped, so unknown elements are
					// tolerated.
					if (!GetSheetElements().TryGetValue(xmlTextReader.LocalName, out element))
						continue;

					switch (element)
					{
						case SheetElement.Dimension:
							this.rowCount = ReadDimension(xmlTextReader);
							break;

						case SheetElement.SheetViews:
							SheetViewsXml.ReadSheetViews(xmlTextReader, worksheet);
							break;

						case SheetElement.SheetFormat:
							SheetFormatXml.ReadSheetFormat(xmlTextReader, worksheet);
							break;

						case SheetElement.Columns:
							ColumnListSerializer.ReadColumns(this.packageContext, xmlTextReader, worksheet);
							break;

						case SheetElement.SheetData:
							this.ReadSheetData(xmlTextReader, worksheet);
							break;

						case SheetElement.Background:
							BackgroundImages.ReadBackground(xmlTextReader, worksheet);
							break;

						case SheetElement.SheetProtection:
							SheetProtectionXml.ReadSheetProtection(xmlTextReader, worksheet);
							break;

						case SheetElement.MergeCells:
							MergeCellsSerializer.ReadMergeCells(xmlTextReader, worksheet);
							break;

						case SheetElement.CellRules:
							DataValidationsXml.ReadDataValidations(xmlTextReader, worksheet);
							break;

						case SheetElement.SheetRecords:
							// The list is created on first use, and each such element appends one
							// entry.
							if (worksheet.hyperlinkRanges == null)
								worksheet.hyperlinkRanges = new KeyList();

							worksheet.hyperlinkRanges.Add(WorksheetReader.ReadSheet(xmlTextReader));
							break;

						case SheetElement.Drawing:
							this.ReadDrawing(xmlTextReader);
							break;

						case SheetElement.LegacyDrawing:
							ReadLegacyDrawing(this.relationships, xmlTextReader, worksheet);
							break;

						case SheetElement.Picture:
							this.ReadBackgroundPicture(xmlTextReader, worksheet);
							break;

						case SheetElement.PageSetup:
							PageSetupSerializer.ReadPageSetup(this.packageContext, this.relationships, xmlTextReader, worksheet.PageSetup);
							break;

						case SheetElement.PageSetupDetails:
							PageSetupXml.ReadPageSetup(xmlTextReader, worksheet);
							break;

						case SheetElement.PageSetupOptions:
							PageSetupXml2.ReadPageSetup(xmlTextReader, worksheet);
							break;

						case SheetElement.Hyperlinks:
							HyperlinksSerializer.ReadHyperlinks(this.relationships, xmlTextReader, worksheet);
							break;

						case SheetElement.HorizontalBreaks:
							PageBreakXml.ReadPageBreaks(xmlTextReader, worksheet);
							break;

						case SheetElement.VerticalBreaks:
							PageBreakSerializer2.ReadPageBreaks(xmlTextReader, worksheet);
							break;

						case SheetElement.Entries:
							worksheet.RangeStyleTable = EntryListXmlCodec.ReadEntries(xmlTextReader);
							break;

						case SheetElement.Values:
							// The list is created on first use, and each such element appends one
							// ValueXml entry resolved against this part's relationships.
							if (worksheet.StyleSettings == null)
								worksheet.StyleSettings = new ReferenceList3();

							worksheet.StyleSettings.Add(ValueXml.ReadValue(this.relationships, xmlTextReader));
							break;
					}
				}
			}
		}
		finally
		{
			// Runs even when a child reader throws, so the package stream is closed on failure
			// too.
			xmlTextReader.Close();
		}

		if (this.relationships != null)
		{
			// A relationship found by a fixed name has its target rewritten by one string
			// replacement and passed to CellAddressReader, whose addresses become sortSettings.
			LinkInfo addressLink = this.relationships.FindByName(StringDecoder.Decode(XorHelper.XorString("", 62748), 59652));
			if (addressLink != null)
			{
				CellAddressReader addressReader = new CellAddressReader(this.packageContext,
					addressLink.Third.Replace(StringDecoder.Decode(XorHelper.XorString("", 58686), 59264), StringDecoder.Decode(XorHelper.XorString("", 60567), 61127)));
				worksheet.sortSettings = addressReader.Addresses;
			}

			// Found by the same name that Save and LoadFromSpreadsheet use to add it, so the path
			// can be linked again on save.
			LinkInfo link = this.relationships.FindByName(StringDecoder.Decode(XorHelper.XorString("", 59876), 57907));
			if (link != null)
				worksheet.printerSettingsPath = link.Third;
		}

		// Only a non-empty drawing path reaches the worksheet, where PrepareDrawing picks it up on
		// a later save.
		if (this.drawingPath == null)
			return;

		if (this.drawingPath.Length == 0)
			return;

		worksheet.drawingPath = this.drawingPath;
	}

	/// <summary>
	/// Row count of the dimension range: rows 4 through 10 give 10 - 4 + 1 = 7. Any failure,
	/// including a missing attribute, gives -1.
	/// </summary>
	private static int ReadDimension(XmlReader reader)
	{
		try
		{
			CellRangeAddress cra = CellRangeAddress.GetCellRangeAddress(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 58228), 60936)));
			return (cra.LastRow - cra.FirstRow) + 1;
		}
		catch (Exception)
		{
			return -1;
		}
	}

	/// <summary>
	/// Passes each row child to SheetDataXml.ReadSheetData. When a progress callback is set, it
	/// reports every rowLimit rows; rowLimit must be non-zero for the modulo.
	/// </summary>
	private void ReadSheetData(XmlReader reader, Worksheet worksheet)
	{
		if (reader.IsEmptyElement)
			return;

		int depth = reader.Depth;

		int i = 0;

		while (reader.Read())
		{
			// The first node at or above the start depth is the end of the sheet data element,
			// which ends the loop.
			if (reader.Depth <= depth)
				break;

			if (!reader.IsStartElement())
				continue;

			if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 61480), 63384))
				continue;

			SheetDataXml.ReadSheetData(this.packageContext, this, reader, worksheet);

			Progress progress = this.packageContext.WorkbookPart.Spreadsheet.LoadProgress;
			if (progress == null)
				continue;

			// Loading fills the first half of the overall range. For sheet index 1 of 2, rowCount
			// 100 and i 50, ((50/100) + 1) / 2 / 2 * 100 gives 37.5. The counter i grows only
			// while a callback is set.
			if (i % this.packageContext.WorkbookPart.Spreadsheet.rowLimit == 0 && this.rowCount != 0)
				this.packageContext.WorkbookPart.Spreadsheet.LoadProgress(((i / (double)this.rowCount) + this.sheetIndex) / this.packageContext.WorkbookPart.Workbook.Worksheets.Count / 2.0 * 100.0);

			i++;
		}

		// if zero rows in worksheet
		if (this.packageContext.WorkbookPart.Spreadsheet.LoadProgress != null && this.rowCount == 0)
			this.packageContext.WorkbookPart.Spreadsheet.LoadProgress((1.0 + this.sheetIndex) / this.packageContext.WorkbookPart.Workbook.Worksheets.Count / 2.0 * 100.0);
	}

	/// <summary>
	/// Unlike ReadDrawing, this writes the resolved target straight onto the worksheet.
	/// </summary>
	private static void ReadLegacyDrawing(ResourceIndex group, XmlReader reader, Worksheet worksheet)
	{
		string img = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986));

		if (img == null)
			return;

		worksheet.legacyDrawingPath = group[img].Third;
	}

	private void ReadBackgroundPicture(XmlReader reader, Worksheet worksheet)
	{
		string img = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986));

		if (img == null)
			return;

		LinkInfo link = this.relationships[img];
		// The relationship target is relative to this part, so it is combined with PartName before
		// the package lookup.
		string path = XlsxStyleConverter.CombineRelativePath(this.PartName, link.Third);

		Stream stream = this.packageContext.FindEntryStream(path);
		// The whole entry is read into a buffer with one Read call, then decoded into a Bitmap
		// from a MemoryStream.
		byte[] data = new byte[stream.Length];
		stream.Read(data, 0, data.Length);

		worksheet.BackgroundPicture = new Bitmap(new MemoryStream(data));
	}

	/// <summary>
	/// Runs LoadFromSpreadsheet's preparation, then writes the sheet XML, its relationships, any
	/// drawing part and any background image. The relationship part comes after the sheet because
	/// WriteWorksheet still adds drawing and legacy-drawing entries while writing.
	/// </summary>
	public void Save(RelationshipSet relationshipSet, ZipXmlWriter zipWriter, Worksheet worksheet, int workSheetIdx)
	{
		this.StoreVisibility(worksheet);
		this.partName = string.Format(this.partName, workSheetIdx + 1);
		this.sheetName = worksheet.Name;
		this.sheetId = worksheet.sheetId;

		this.relationships = new ResourceIndex(this.partName);
		this.PrepareDrawing(worksheet);
		this.PrepareLegacyDrawing(worksheet);
		this.PrepareBackgroundPicture(worksheet);
		this.PrepareLinks(worksheet);

		if (worksheet.printerSettingsPath != null && worksheet.printerSettingsPath.Length > 0)
			this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 59876), 57907), StringDecoder.Decode(XorHelper.XorString("", 59386), 63014) + worksheet.printerSettingsPath);

		// Printer settings are saved first, because their id is needed while the page setup is
		// written inside the sheet XML.
		this.printerSettingsId = PageSetupSerializer.SavePrinterSettings(this.packageContext, zipWriter, worksheet.PageSetup);

		zipWriter.StartEntry(this.PartName);
		this.WriteWorksheet(zipWriter.ActiveWriter, worksheet);
		relationshipSet.AddTarget(this.PartName, StringDecoder.Decode(XorHelper.XorString("", 58437), 59946));

		if (this.Relationships != null)
		{
			zipWriter.StartEntry(this.Relationships.BasePath);
			this.Relationships.WriteXml(this.PartName, zipWriter.ActiveWriter);
		}

		// The drawing part is written only when PrepareDrawing built one this time.
		if (this.Drawing != null)
			this.Drawing.Save(relationshipSet, zipWriter);

		if (this.backgroundImageData == null)
			return;

		zipWriter.StartEntry(this.backgroundImagePath);
		zipWriter.WriteBytes(this.backgroundImageData);
		// Two default entries are registered whenever a background image is written.
		relationshipSet.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 61542), 58224), StringDecoder.Decode(XorHelper.XorString("", 62827), 63354));
		relationshipSet.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60559), 60140), StringDecoder.Decode(XorHelper.XorString("", 61101), 59126));
	}

	/// <summary>
	/// Child elements are written in the order of these calls, and that order fixes their sequence
	/// in the output. WriteStartDocument(true) marks the document standalone.
	/// </summary>
	private void WriteWorksheet(XmlWriter writer, Worksheet worksheet)
	{
		bool flg = true;
		writer.WriteStartDocument(flg);

		// Root element in the spreadsheet namespace, plus one prefixed namespace attribute that
		// the relationship-id attributes below use.
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62601), 57662), StringDecoder.Decode(XorHelper.XorString("", 60045), 62975));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425),
			StringDecoder.Decode(XorHelper.XorString("", 58553), 62553),
			null,
			StringDecoder.Decode(XorHelper.XorString("", 63312), 62865));

		SheetViewsXml.WriteSheetViews(writer, worksheet);
		SheetFormatXml.WriteSheetFormat(writer, worksheet);
		ColumnListSerializer.WriteColumns(this.packageContext, writer, worksheet);
		WriteSheetData(this.packageContext, writer, worksheet);

		if (worksheet.StateInfo != null)
			BackgroundImages.WriteBackground(writer, worksheet.StateInfo);

		SheetProtectionXml.WriteSheetProtection(writer, worksheet);
		EntryListXmlCodec.WriteEntries(writer, worksheet.RangeStyleTable);
		MergeCellsSerializer.WriteMergeCells(writer, worksheet);
		DataValidationsXml.WriteDataValidations(this.packageContext.WorkbookPart, writer, worksheet.validations);
		HyperlinksSerializer.WriteHyperlinks(this.relationships, writer, worksheet);
		PageSetupXml2.WritePageSetup(writer, worksheet.PageSetup);
		PageSetupSerializer.WritePageSetup(this.relationships, writer, worksheet.PageSetup, this.printerSettingsId);
		PageSetupXml.WritePageSetup(writer, worksheet.PageSetup);
		PageBreakXml.WritePageBreaks(writer, worksheet.HPageBreaks);
		PageBreakSerializer2.WritePageBreaks(writer, worksheet.VPageBreaks);

		// A drawing built this time uses the id PrepareDrawing registered. A carried-over drawing
		// path instead gets a new relationship here, which is why the relationship part is written
		// after the sheet.
		if (this.drawing != null)
		{
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60362), 58898));
			LinkInfo relationship = this.relationships.FindByPath(this.drawing.PartName);
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), null, relationship.First);
			writer.WriteEndElement();
		}
		else if (this.drawingPath != null && this.drawingPath.Length > 0)
		{
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60362), 58898));
			string rName = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 60328), 57887), StringDecoder.Decode(XorHelper.XorString("", 59386), 63014) + this.drawingPath);
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), null, rName);
			writer.WriteEndElement();
		}

		// A legacy drawing always gets its relationship added here, during writing, not in
		// preparation.
		if (this.legacyDrawingPath != null && this.legacyDrawingPath.Length > 0)
		{
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58941), 60902));
			string rName = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 60670), 63208), StringDecoder.Decode(XorHelper.XorString("", 59386), 63014) + this.legacyDrawingPath);
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), null, rName);
			writer.WriteEndElement();
		}

		LinkInfo rel;
		// Uses the entry that PrepareBackgroundPicture added for backgroundImagePath; image data
		// present means that entry exists.
		if (this.backgroundImageData != null)
		{
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57568), 62751));
			rel = this.relationships.FindByPath(this.backgroundImagePath);
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), null, rel.First);
			writer.WriteEndElement();
		}

		// All style settings go inside one wrapper element; a non-null empty list still writes an
		// empty wrapper.
		if (worksheet.StyleSettings != null)
		{
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58567), 60331));

			for (int t = 0; t < worksheet.StyleSettings.Count; t++)
				ValueXml.WriteValue(writer, worksheet.StyleSettings[t]);

			writer.WriteEndElement();
		}

		writer.WriteEndElement();

		writer.WriteEndDocument();
	}

	/// <summary>
	/// One WriteRow call per index from NotEmptyRowMin to NotEmptyRowMax inclusive, so min 2 and
	/// max 5 write rows 2 to 5. A minimum of -1 means no rows and leaves the element empty.
	/// </summary>
	private static void WriteSheetData(PackageContext context, XmlWriter writer, Worksheet worksheet)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61228), 61920));

		if (worksheet.NotEmptyRowMin != -1)
			for (int iRow = worksheet.NotEmptyRowMin; iRow <= worksheet.NotEmptyRowMax; iRow++)
				SheetDataXml.WriteRow(context, writer, worksheet, iRow);

		writer.WriteEndElement();
	}
}
