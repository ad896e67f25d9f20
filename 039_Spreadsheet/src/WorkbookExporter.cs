/*
 * Converts between an in-memory workbook and the workbook part of a zipped Open XML spreadsheet
 * package, in both directions. For saving, the two-argument constructor registers a relationship
 * for each chart, each worksheet-kind sheet, the styles part, an optional revision log and each
 * ahdb entry. WritePackage then writes the dependent parts, then the workbook XML, and last its
 * relationships part. For loading, the one-argument constructor only stores the package, and the
 * first read of OutputWorkbook runs Read, which parses the workbook XML and then loads every
 * sheet. The shared RelationshipCollection links the two halves: IDs recorded while saving are
 * emitted in the workbook XML, and reading resolves relationship IDs to part targets through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

internal class WorkbookExporter
{
	#region Fields

	public const string NameSpace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string RelationsType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

	SheetList _Sheets;
	/// <summary>
	/// Relationship IDs parallel to _Sheets by position; entry n is written as the r:id of the n-th
	/// sheet element.
	/// </summary>
	StringList _ParentSheetsRelationID;
	ArrayList _Charts;
	/// <summary>
	/// Relationship IDs parallel to _Charts by position, boxed as objects and cast back to string
	/// when written.
	/// </summary>
	ArrayList _ParentChartsRelationID;
	/// <summary>
	/// Created only in WritePackage, and only when the workbook has external sheets; null
	/// otherwise.
	/// </summary>
	DrawingPartList _DrawingsXml;
	/// <summary>
	/// Relationship IDs of the external link parts written by WritePackage, in the order they were
	/// added.
	/// </summary>
	StringList _ExternalLinksRelationsID;
	/// <summary>
	/// Parallel to _ExternalLinksRelationsID: the auiv value of each external sheet whose link part
	/// was written.
	/// </summary>
	StringList _DrawingTargets;
	string _RevisionLogSavedPath;
	Stream _RevisionLogStream;
	FileEntryList _Streams;
	/// <summary>
	/// While saving, it maps each ahdb key to the relationship ID created for it. After Read, it
	/// maps each cache ID to the raw relationship target instead.
	/// </summary>
	UintStringMap _SupportingWorkbookXml;
	List<string> _TablePaths;

	/// <summary>
	/// Default part path for saving; Read replaces it with the path looked up from the package
	/// properties.
	/// </summary>
	string _Path = "/xl/workbook.xml";
	Bytescout.Spreadsheet.Spreadsheet _Spreadsheet = null;
	Bytescout.Spreadsheet.Workbook _Workbook = null;
	PackageContext _XlsxFile = null;
	RelationshipCollection _XmlParts = null;

	/// <summary>
	/// Counts zip entries whose names contain one fixed substring; incremented only by Read.
	/// </summary>
	internal int partCount = 0;

	#endregion Fields

	#region Constructors

	/// <summary>
	/// Builds the relationship list up front, so that every ID referenced later by WriteWorkbook
	/// already exists before any XML is written.
	/// </summary>
	public WorkbookExporter(PackageContext file, Bytescout.Spreadsheet.Spreadsheet spreadsheet)
	{
		_XlsxFile = file;

		_XmlParts = new RelationshipCollection(_Path);

		_Sheets = new SheetList();
		_ParentSheetsRelationID = new StringList();

		_Charts = new ArrayList();
		_ParentChartsRelationID = new ArrayList();

		foreach (Bytescout.Spreadsheet.Charts.Chart workbookChart in spreadsheet.Workbook.Charts)
		{
			ChartSheetPart chart = new ChartSheetPart(_XlsxFile, workbookChart);

			_Charts.Add(chart);

			// The ID returned by Add is kept so WriteWorksheetsRelationsIDs can emit it as this
			// chart's r:id.
			string id = _XmlParts.Add(StringTable3.GetString("", 60627), chart.PartName);
			_ParentChartsRelationID.Add(id);
		}

		Bytescout.Spreadsheet.Worksheets worksheets = spreadsheet.Workbook.Worksheets;
		// The loop bound comes from agzz() rather than worksheets.Count, and only sheets whose
		// kind is Worksheet get a part. For example, with three sheets of which the second is
		// another kind, _Sheets holds parts built with indices 0 and 2.
		int count = spreadsheet.agzz();

		// save all sheets
		for (int ws = 0; ws < count; ws++)
		{
			if (worksheets[ws].ahep == SheetRecord.SheetKind.Worksheet)
			{
				// add worksheet
				SheetPart2 sheet = new SheetPart2(_XlsxFile, ws);
				_Sheets.Add(sheet);

				string id = _XmlParts.Add(StringTable3.GetString("", 58339), sheet.PartUri);
				_ParentSheetsRelationID.Add(id);
			}
		}

		// The styles relationship is added unconditionally; its target is the path the package
		// context's styles object reports.
		_XmlParts.Add(StringTable3.GetString("", 60429), _XlsxFile.Styles.StylesPartPath);

		// With an atlc stream present, the revision log's save path is fixed here, and
		// WritePackage copies the stream into that entry.
		if (spreadsheet.Workbook.atlc != null)
		{
			_RevisionLogSavedPath = StringTable3.GetString("", 60431);
			_RevisionLogStream = spreadsheet.Workbook.atlc;
			_XmlParts.Add(StringTable3.GetString("", 62400), StringTable3.GetString("", 57986));
		}

		if (spreadsheet.Workbook.ahdb != null)
		{
			_SupportingWorkbookXml = new UintStringMap();

			for (int i = 0; i < spreadsheet.Workbook.ahdb.Count; i++)
			{
				// Each ahdb value becomes a relationship target, and its key is paired with the
				// new relationship ID for WriteCacheReferences.
				string relID = _XmlParts.Add(StringTable3.GetString("", 57450), spreadsheet.Workbook.ahdb.GetValueAt(i));
				_SupportingWorkbookXml.Add(spreadsheet.Workbook.ahdb.GetKeyAt(i), relID);
			}
		}
	}

	/// <summary>
	/// Reading-side constructor: no relationships or sheet parts are created here; Read builds them
	/// lazily when OutputWorkbook is first read.
	/// </summary>
	public WorkbookExporter(PackageContext file)
	{
		_Path = "/xl/workbook.xml";
		_Spreadsheet = null;

		_Workbook = null;
		_XlsxFile = null;
		_XmlParts = null;

		partCount = 0;

		_XlsxFile = file;
	}

	#endregion Constructors

	#region Properties

	public Bytescout.Spreadsheet.Spreadsheet SourceSpreadsheet {
		get {
			return _Spreadsheet;
		}
		set {
			_Spreadsheet = value;
		}
	}

	/// <summary>
	/// The first get triggers Read. If the workbook part stream is not found, Read leaves _Workbook
	/// null, so this returns null and the next get tries again. Read passes SourceSpreadsheet to
	/// the new workbook, so set it before the first get.
	/// </summary>
	public Bytescout.Spreadsheet.Workbook OutputWorkbook {
		get {
			if (_Workbook == null) {
				Read();
			}
			return _Workbook;
		}
		set {
			_Workbook = value;
		}
	}

	internal SheetList SheetParts {
		get {
			return _Sheets;
		}
	}

	internal DrawingPartList Drawings {
		get {
			return _DrawingsXml;
		}
	}

	internal RelationshipCollection PackageOutput {
		get {
			return _XmlParts;
		}
	}

	public string PackagePath {
		get {
			return _Path;
		}
	}

	#endregion Properties

	#region Methods

	public void WritePackage(ContentTypesFile contentTypes, Bytescout.Spreadsheet.Workbook workbook, ZipXmlWriter z)
	{
		if (_RevisionLogStream != null)
		{
			z.StartEntry(_RevisionLogSavedPath);
			z.CopyToEntry(_RevisionLogStream);
			contentTypes.AddOverride(_RevisionLogSavedPath, StringTable3.GetString("", 60097));
		}

		// Only External and ExternalDde entries produce a link part, so the ID lists can be
		// shorter than externalSheets and are not aligned with its indices.
		if (workbook.externalSheets != null && workbook.externalSheets.Count > 0)
		{
			_DrawingsXml = new DrawingPartList();
			_ExternalLinksRelationsID = new StringList();
			_DrawingTargets = new StringList();

			for (int i = 0; i < workbook.externalSheets.Count; i++)
			{
				if (workbook.externalSheets[i].auiu == NameKind.External || workbook.externalSheets[i].auiu == NameKind.ExternalDde)
				{
					string path = ExternalLinkPart.WriteExternalLink(contentTypes, z, i, workbook.externalSheets[i]);
					string relID = _XmlParts.Add(StringTable3.GetString("", 60909), path);
					_ExternalLinksRelationsID.Add(relID);
					_DrawingTargets.Add(workbook.externalSheets[i].auiv);
				}
			}
		}

		if (workbook.ahby != null && workbook.ahby.Count > 0)
		{
			for (int i = 0; i < workbook.ahby.Count; i++)
			{
				// Table parts are numbered from 1, so ahby[0] is serialized with number 1.
				TablePartSerializer.SerializeTable(contentTypes, z, i + 1, workbook.ahby[i]);
			}
		}

		// create/attach charts
		for (int i = 0; i < _Charts.Count; i++)
		{
			ChartSheetPart chart = _Charts[i] as ChartSheetPart;
			chart.WriteContent(contentTypes, z);
		}

		// save worksheets
		for (int i = 0; i < SheetParts.ausb; i++)
		{
			// Sheet parts are paired with workbook.Worksheets by position, so the n-th SheetPart2
			// saves the n-th worksheet with index n.
			SheetParts[i].SaveSheet(contentTypes, z, workbook.Worksheets[i], i);
		}

		z.StartEntry(PackagePath);
		WriteWorkbook(workbook, z.TextWriter);

		// Adds one more relationship only when auof.autb is non-zero, targeting auof.ausz.
		if (_XlsxFile.auof.autb != 0) _XmlParts.Add(StringTable3.GetString("", 58107), _XlsxFile.auof.ausz);

		z.StartEntry(_XmlParts.PartPath);
		_XmlParts.WriteRelationships(PackagePath, z.TextWriter);

		// The content type registered for the workbook part depends on whether a revision log was
		// written.
		if (_RevisionLogStream != null)
			contentTypes.AddOverride(PackagePath, StringTable3.GetString("", 59657));
		else
			contentTypes.AddOverride(PackagePath, StringTable3.GetString("", 58499));
	}

	/// <summary>
	/// Writes the workbook element and its xmlns:r declaration, then calls each child writer; the
	/// children appear in the output in the order of these calls.
	/// </summary>
	private void WriteWorkbook(Bytescout.Spreadsheet.Workbook workbook, XmlWriter w)
	{
		w.WriteStartDocument(true);

		w.WriteStartElement("workbook", StringTable3.GetString("", 60937));
		w.WriteAttributeString("xmlns", "r", null, StringTable3.GetString("", 58187));

		WriteFileVersion(w);
		WorkbookFileSharingSerializer.WriteFileSharing(w, workbook);
		WorkbookProtectionXml.WriteWorkbookProtection(w, workbook);
		WorkbookViewSerializer.WriteWorkbookView(w, workbook);
		WriteWorksheetsRelationsIDs(w);
		WriteChartsRelationsIDs(w);
		WriteExternalReferences(workbook, w);
		CalcPropertiesSerializer.WriteAutoCalculation(w, workbook);
		WriteCacheReferences(w);

		w.WriteEndElement();

		w.WriteEndDocument();
	}

	/// <summary>
	/// Writes a single element whose attributes are fixed strings, except the last one, which
	/// carries the running assembly's version.
	/// </summary>
	private void WriteFileVersion(XmlWriter w)
	{
		w.WriteStartElement(StringTable3.GetString("", 62714));
		w.WriteAttributeString(StringTable3.GetString("", 59495), StringTable3.GetString("", 63732));
		w.WriteAttributeString(StringTable3.GetString("", 63023), StringTable3.GetString("", 59122));
		w.WriteAttributeString(StringTable3.GetString("", 63597), StringTable3.GetString("", 59122));
		w.WriteAttributeString(StringTable3.GetString("", 62164), TrialLicense.GetAssemblyVersion());
		w.WriteEndElement();
	}

	/// <summary>
	/// Chart sheets are listed first and numbered 1, 2, 3… by a local counter. Worksheets follow
	/// and keep their own SheetId values. A state attribute is written only for non-visible sheets.
	/// </summary>
	private void WriteWorksheetsRelationsIDs(XmlWriter writer)
	{
		writer.WriteStartElement("sheets"); // required node

		int sheetId = 0;

		for (int c = 0; c < _Charts.Count; c++)
		{
			ChartSheetPart chart = _Charts[c] as ChartSheetPart;

			writer.WriteStartElement("sheet");

			writer.WriteAttributeString("name", chart.Name);
			writer.WriteAttributeString("sheetId", (++sheetId).ToString());

			string id = _ParentChartsRelationID[c] as string;
			writer.WriteAttributeString(StringTable3.GetString("", 58810), StringTable3.GetString("", 58867), StringTable3.GetString("", 60824), id);

			if (chart.State != Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible)
				writer.WriteAttributeString("state", StyleConverter.ToCamelCase(chart.State.ToString()));

			writer.WriteEndElement(); // "sheet"
		}

		for (int ws = 0; ws < _Sheets.ausb; ws++)
		{
			SheetPart2 sheet = _Sheets[ws];

			writer.WriteStartElement("sheet");

			writer.WriteAttributeString("name", sheet.Name);
			writer.WriteAttributeString("sheetId", sheet.SheetId.ToString());
			writer.WriteAttributeString(StringTable3.GetString("", 58810), StringTable3.GetString("", 58867), StringTable3.GetString("", 60824), _ParentSheetsRelationID[ws]);

			if (sheet.State != Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible)
				writer.WriteAttributeString("state", StyleConverter.ToCamelCase(sheet.State.ToString()));

			writer.WriteEndElement(); // "sheet"
		}

		writer.WriteEndElement(); // "sheets"
	}

	/// <summary>
	/// Emits one drawing element per external-link relationship ID, and nothing at all when
	/// WritePackage recorded none.
	/// </summary>
	private void WriteChartsRelationsIDs(XmlWriter w)
	{
		if (_ExternalLinksRelationsID == null || _ExternalLinksRelationsID.auwr <= 0) return;

		w.WriteStartElement("drawings");

		for (int i = 0; i < _ExternalLinksRelationsID.auwr; i++)
		{
			w.WriteStartElement("drawing");

			w.WriteAttributeString("r", "id", StringTable3.GetString("", 58925), _ExternalLinksRelationsID[i]);

			w.WriteEndElement();
		}

		w.WriteEndElement();
	}

	/// <summary>
	/// When Names is non-empty, the container element is written even if no name qualifies. Only
	/// names whose atic is non-null with auvu &gt; 0 are serialized, each against the first
	/// worksheet.
	/// </summary>
	private void WriteExternalReferences(Bytescout.Spreadsheet.Workbook workbook, XmlWriter w)
	{
		if (workbook.Names == null || workbook.Names.Count <= 0) return;

		w.WriteStartElement("externalReferences");

		for (int i = 0; i < workbook.Names.Count; i++)
		{
			if (workbook.Names[i].atic != null && workbook.Names[i].atic.auvu > 0)
			{
				DefinedNameSerializer.WriteDefinedName(w, workbook.Names[i], workbook.Worksheets[0], this);
			}
		}

		w.WriteEndElement();
	}

	/// <summary>
	/// Writes one child per map entry: the uint key as an attribute, plus the relationship ID in
	/// the r namespace.
	/// </summary>
	private void WriteCacheReferences(XmlWriter w)
	{
		if (_SupportingWorkbookXml == null || _SupportingWorkbookXml.Count <= 0) return;

		w.WriteStartElement(StringTable3.GetString("", 62739));

		for (int i = 0; i < _SupportingWorkbookXml.Count; i++)
		{
			w.WriteStartElement(StringTable3.GetString("", 60828));
			w.WriteAttributeString(StringTable3.GetString("", 57572), _SupportingWorkbookXml.GetKeyAt(i).ToString());
			w.WriteAttributeString(StringTable3.GetString("", 58714), StringTable3.GetString("", 62829), StringTable3.GetString("", 57991), _SupportingWorkbookXml.GetValueAt(i));
			w.WriteEndElement();
		}

		w.WriteEndElement();
	}

	/// <summary>
	/// Every matching child inside one container gets the same index value. Each child's target is
	/// resolved through its relationship ID and made relative to the workbook part's folder. On
	/// Unix, "/xl/workbook.xml" with target "worksheets/sheet1.xml" gives
	/// "/xl/worksheets/sheet1.xml"; the separator replace gives the same result on Windows.
	/// </summary>
	private void ReadSheets(XmlReader reader, int index)
	{
		if (reader.IsEmptyElement) return;

		int depth = reader.Depth;

		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 60568))
			{
				string directory = Path.GetDirectoryName(_Path);
				string target = _XmlParts[reader.GetAttribute(StringTable3.GetString("", 60507))].Third;
				target = Path.Combine(directory, target);
				target = target.Replace(Path.DirectorySeparatorChar, '/');

				SheetPart2 sheet = new SheetPart2(_XlsxFile, reader, target, index);
				_Sheets.Add(sheet);
				_Workbook.Worksheets.Add(sheet.Name);
			}
		}
	}

	private void ReadCacheReference(XmlReader reader)
	{
		if (_SupportingWorkbookXml == null) _SupportingWorkbookXml = new UintStringMap();

		// uint.Parse throws if the attribute is missing or not an integer, which aborts the whole
		// Read.
		uint cacheId = uint.Parse(reader.GetAttribute(StringTable3.GetString("", 59583)), NumberStyles.Integer);
		// The raw relationship target is stored, without joining it to the workbook folder as
		// sheet targets are.
		string target = _XmlParts[reader.GetAttribute(StringTable3.GetString("", 58096))].Third;

		_SupportingWorkbookXml.Add(cacheId, target);
	}

	private void Read()
	{
		_Sheets = new SheetList();

		// Tries a second override key when the first lookup yields null.
		_Path = _XlsxFile.Properties.GetOverride(StringTable3.GetString("", 62658));
		if (_Path == null)
			_Path = _XlsxFile.Properties.GetOverride(StringTable3.GetString("", 60758));

		_XmlParts = new RelationshipCollection(_XlsxFile, _Path);

		Stream stream = _XlsxFile.FindEntryStream(_Path);
		// Returns before _Workbook is created, which leaves OutputWorkbook null.
		if (stream == null) return;

		List<Image> images = null;
		_Streams = new FileEntryList();

		// A single pass over all zip entries collects matching entries, counts parts, and decodes
		// images.
		for (int i = 0; i < _XlsxFile.ZipFile.EntryCount; i++)
		{
			string fileName = _XlsxFile.ZipFile[i].FileName;

			if (fileName.IndexOf(StringTable3.GetString("", 57391)) > -1
				|| fileName.IndexOf(StringTable3.GetString("", 61229)) > -1
				|| fileName.IndexOf(StringTable3.GetString("", 62694)) > -1
				|| fileName.IndexOf(StringTable3.GetString("", 57806)) > -1
				|| fileName.IndexOf(StringTable3.GetString("", 61399)) > -1
				|| fileName.IndexOf(StringTable3.GetString("", 62506)) > -1)
				_Streams.Add(_XlsxFile.ZipFile[i]);

			if (fileName.IndexOf(StringTable3.GetString("", 60007)) > -1) partCount++;

			if (fileName.IndexOf(StringTable3.GetString("", 57806)) > -1)
			{
				if (images == null) images = new List<Image>();

				try
				{
					// The entry stream is rewound before decoding. An entry that fails to decode
					// is skipped, so images may hold fewer items than the matching entries.
					_XlsxFile.ZipFile[i].Stream.Position = 0L;
					Image image = Image.FromStream(_XlsxFile.ZipFile[i].Stream);
					images.Add(image);
				}
				catch (Exception)
				{
				}
			}
		}

		_RevisionLogSavedPath = _XlsxFile.Properties.GetOverride(StringTable3.GetString("", 59187));
		_TablePaths = _XlsxFile.Properties.GetOverrideList(StringTable3.GetString("", 57640));

		XmlTextReader reader = new XmlTextReader(stream);
		reader.DtdProcessing = DtdProcessing.Ignore;
		reader.XmlResolver = null;

		_Workbook = new Bytescout.Spreadsheet.Workbook(_Spreadsheet);

		if (images != null) _Workbook.ahde = images;
		// The collected entries are attached only when at least one matched.
		if (_Streams.ataw > 0) _Workbook.atld = _Streams;

		// Both locales are switched to a fixed culture while parsing and restored at the end of
		// the try block. That restore runs only if parsing completes.
		CultureInfo locale = _Workbook.Locale;
		_Workbook.Locale = new CultureInfo(StringTable3.GetString("", 62852));
		CultureInfo functionsLocale = _Workbook.AddInFunctionsNamesLocale;
		_Workbook.AddInFunctionsNamesLocale = new CultureInfo(StringTable3.GetString("", 62852));

		_Workbook.DefaultFont = _XlsxFile.Styles.CellFormats[0].Font;

		if (_XlsxFile.Styles.NumberFormats != null && _XlsxFile.Styles.NumberFormats.Count > 0)
		{
			_Workbook.objectTable.CustomLocaleTable = _XlsxFile.Styles.NumberFormats;
		}

		if (_XlsxFile.Styles.Colors != null)
		{
			// Copies a window of the style colors shifted down by 8. With 66 colors, indices 8 to
			// 63 land in workbook slots 0 to 55.
			for (int i = 0; i < _XlsxFile.Styles.Colors.Length - 10; i++) _Workbook.Colors[i] = _XlsxFile.Styles.Colors[i + 8];
		}

		if (_XlsxFile.Styles.ausw != null)
		{
			_Workbook.ahbz = _XlsxFile.Styles.ausw;
		}

		if (_TablePaths != null)
		{
			// Tables are loaded only when the properties list table paths; each path is loaded
			// into the same workbook.
			_Workbook.ahby = new List<ExternalReference>();

			for (int i = 0; i < _TablePaths.Count; i++)
			{
				TablePartSerializer.LoadTables(_XlsxFile, _TablePaths[i], _Workbook);
			}
		}

		bool autoCalculation = true;
		int sheetIndex = 0;

		try
		{
			while (reader.Read())
			{
				// Skips everything until the root element is found; its direct children are then
				// dispatched by local name in the inner loop.
				if (!reader.IsStartElement() || reader.LocalName != StringTable3.GetString("", 63242)) continue;

				int depth = reader.Depth;

				// Loops on Depth so that child readers which consume their own subtree do not end
				// the scan early.
				while (reader.Read() && reader.Depth > depth)
				{
					if (!reader.IsStartElement()) continue;

					string name = reader.LocalName;

					if (name == StringTable3.GetString("", 61418))
					{
						WorkbookFileSharingSerializer.ReadFileSharing(reader, _Workbook);
					}
					else if (name == StringTable3.GetString("", 59562))
					{
						WorkbookProtectionXml.ReadWorkbookProtection(reader, _Workbook);
					}
					else if (name == StringTable3.GetString("", 61488))
					{
						WorkbookViewSerializer.ReadWorkbookView(reader, _Workbook.WorkbookView);
					}
					else if (name == StringTable3.GetString("", 63435))
					{
						ReadSheets(reader, sheetIndex);
						sheetIndex++;
					}
					else if (name == StringTable3.GetString("", 60145))
					{
						autoCalculation = CalcPropertiesSerializer.ReadAutoCalculation(reader);
					}
					else if (name == StringTable3.GetString("", 62403))
					{
						if (!reader.IsEmptyElement)
						{
							int namesDepth = reader.Depth;

							while (reader.Read() && reader.Depth > namesDepth)
							{
								if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 57762))
								{
									_Workbook.Names.Add(DefinedNameSerializer.ReadDefinedName(reader, _Workbook));
								}
							}
						}
					}
					else if (name == StringTable3.GetString("", 60156))
					{
						if (!reader.IsEmptyElement)
						{
							int linksDepth = reader.Depth;

							while (reader.Read() && reader.Depth > linksDepth)
							{
								if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 62850))
								{
									string directory = Path.GetDirectoryName(_Path);
									string target = _XmlParts[reader.GetAttribute(StringTable3.GetString("", 63051))].Third;
									target = Path.Combine(directory, target);
									target = target.Replace(Path.DirectorySeparatorChar, '/');

									ExternalLinkPart.ReadExternalLink(_XlsxFile, target, _Workbook);
								}
							}
						}
					}
					else if (name == StringTable3.GetString("", 62823))
					{
						if (!reader.IsEmptyElement)
						{
							int cachesDepth = reader.Depth;

							while (reader.Read() && reader.Depth > cachesDepth)
							{
								if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 58231)) ReadCacheReference(reader);
							}
						}
					}
				}
			}

			// Sheet content is loaded only after the whole workbook XML is parsed, so names,
			// links, tables and styles are already present.
			for (int i = 0; i < _Sheets.ausb; i++)
			{
				_Sheets[i].LoadContent(_Workbook);
			}

			if (_RevisionLogSavedPath != null) _Workbook.atlc = _XlsxFile.FindEntryStream(_RevisionLogSavedPath);
			if (_SupportingWorkbookXml != null) _Workbook.ahdb = _SupportingWorkbookXml;

			// ActiveTab is used directly as a worksheet index, so it must be less than the number
			// of worksheets read.
			_Workbook.Worksheets[(int)_Workbook.WorkbookView.ActiveTab].ViewOptions.Paged = true;

			// SelectedTabCount is recomputed from each sheet's Selected flag rather than taken
			// from the file; for example, two selected sheets give 2.
			_Workbook.WorkbookView.SelectedTabCount = 0;

			for (int i = 0; i < _Workbook.Worksheets.Count; i++)
			{
				if (_Workbook.Worksheets[i].ViewOptions.Selected) _Workbook.WorkbookView.SelectedTabCount++;
			}

			_Workbook.Locale = locale;
			_Workbook.AddInFunctionsNamesLocale = functionsLocale;
			_Workbook.AutoCalculation = autoCalculation;
		}
		finally
		{
			reader.Close();
		}
	}

	/// <summary>
	/// Uses the list filled by WritePackage from external sheets, so it applies only after that
	/// loop has run.
	/// </summary>
	internal int IndexOfDrawingTarget(string target)
	{
		return _DrawingTargets.alkx(target);
	}

	#endregion Methods
}
