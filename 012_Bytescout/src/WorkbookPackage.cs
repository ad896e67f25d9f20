/*
 * Reads and writes the workbook part of a zipped SpreadsheetML package, along with the
 * relationship part next to it. For writing, the first constructor walks an in-memory Spreadsheet
 * and registers its chart sheets, its worksheets with location 0, the styles part, an optional
 * data stream and any pivot caches in one relationship index. Save then emits those parts, the
 * workbook XML whose elements cite the same relationship ids, and finally the relationship part
 * itself. For reading, the second constructor only keeps the package, and the first read of
 * Workbook runs Load. Load finds the workbook part, parses its XML into a new Workbook, and then
 * has each WorksheetPart fill in its sheet.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.OpenXML.Types;

/// <summary>
/// Holds the state shared by the write path (constructor, then Save) and the read path (Load via
/// the Workbook getter); the two paths fill the same fields in different ways.
/// </summary>
internal class WorkbookPackage {
    public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    public const string OfficeDocumentRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

    /// <summary>
    /// Default part path used when writing; Load replaces it with the target found in the package
    /// properties.
    /// </summary>
    private string basePath = "xl/workbook.xml";
    private Spreadsheet spreadsheet;
    private Workbook workbook;

    private PackageContext package;
    /// <summary>
    /// Relationship index for the workbook part; AddEntry returns the id that the XML writers later
    /// put in r:id attributes.
    /// </summary>
    private ResourceIndex relationships;
    private NamedStyleList sheets;
    /// <summary>
    /// Parallel to sheets: entry i is the relationship id of sheets[i], written by WriteSheets.
    /// </summary>
    private StringList sheetRelationIds;
    private ArrayList charts;
    /// <summary>
    /// Parallel to charts: entry i is the relationship id of charts[i].
    /// </summary>
    private ArrayList chartRelationIds;
    /// <summary>
    /// Created only in Save when the workbook has external sheets, so it stays null otherwise.
    /// </summary>
    private MergeItemList styles;
    /// <summary>
    /// Filled together with externalNames, one entry each per written external link, so an index in
    /// one matches the other.
    /// </summary>
    private StringList externalRelationIds;
    private StringList externalNames;
    private string dataPartName;
    private Stream dataStream;
    private DataSourceInfo dataSource;
    private PivotCacheTable pivotCaches;
    /// <summary>
    /// Set by Load, which adds one for each zip entry whose name contains a fixed substring.
    /// </summary>
    internal int externalCount;

    /// <summary>
    /// The order of AddEntry calls (charts, worksheets, styles, data, pivot caches) sets the order
    /// of entries in the relationship index.
    /// </summary>
    public WorkbookPackage(PackageContext package, Spreadsheet spreadsheet) {
        this.package = package;
        this.relationships = new ResourceIndex(basePath);
        this.sheets = new NamedStyleList();
        this.sheetRelationIds = new StringList();
        this.charts = new ArrayList();
        this.chartRelationIds = new ArrayList();

        foreach (Chart chart in spreadsheet.Workbook.Charts) {
            ChartSheetPart chartPart = new ChartSheetPart(this.package, chart);
            this.charts.Add(chartPart);
            string relationshipsId = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 60937), 63182), chartPart.FileName);
            this.chartRelationIds.Add(relationshipsId);
        }

        Worksheets worksheets = spreadsheet.Workbook.Worksheets;
        int count = spreadsheet.GetWorksheetCount();
        for (int index = 0; index < count; ++index) {
            // Only worksheets whose location is 0 get a WorksheetPart and a relationship; every
            // other worksheet is left out of sheets.
            if (worksheets[index].location == 0) {
                WorksheetPart sheet = new WorksheetPart(this.package, index);
                this.sheets.Add(sheet);
                string relationshipsId = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 57975), 61285), sheet.PartName);
                this.sheetRelationIds.Add(relationshipsId);
            }
        }
        this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 60476), 58722), this.package.Styles.StylesPartPath);
        // With a data stream, its part name and stream are kept so Save can write the entry and
        // register it with the package relations.
        if (spreadsheet.Workbook.DataStream != null) {
            this.dataPartName = StringDecoder.Decode(XorHelper.XorString("", 62545), 61096);
            this.dataStream = spreadsheet.Workbook.DataStream;
            this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 58582), 60132), StringDecoder.Decode(XorHelper.XorString("", 59547), 59583));
        }

        // Without pivot caches, pivotCaches stays null and WritePivotCaches writes nothing.
        if (spreadsheet.Workbook.pivotCaches == null) {
            return;
        }
        this.pivotCaches = new PivotCacheTable();
        int index1 = 0;
        // Each cache value is a part target; the relationship id it receives is stored under the
        // cache's key, and WritePivotCaches later writes that key and id.
        while (index1 < spreadsheet.Workbook.pivotCaches.Count) {
            string relationshipsId = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 58024), 59321), spreadsheet.Workbook.pivotCaches.GetValueByIndex(index1));
            this.pivotCaches.Add(spreadsheet.Workbook.pivotCaches.GetKeyByIndex(index1), relationshipsId);
            ++index1;
        }
    }

    /// <summary>
    /// Read-side constructor: sheets, relationships and the other lists stay unset until Load runs
    /// on the first Workbook read.
    /// </summary>
    public WorkbookPackage(PackageContext package) {
        this.package = package;
    }

    public Spreadsheet Spreadsheet {
        get {
            return this.spreadsheet;
        }
        set {
            this.spreadsheet = value;
        }
    }

    /// <summary>
    /// Lazy load: the first read parses the package. If Load finds no workbook stream, this stays
    /// null and later reads try again.
    /// </summary>
    public Workbook Workbook {
        get {
            if (this.workbook == null)
                this.Load();
            return this.workbook;
        }
        set {
            this.workbook = value;
        }
    }

    internal NamedStyleList Sheets {
        get {
            return this.sheets;
        }
    }

    internal MergeItemList Styles {
        get {
            return this.styles;
        }
    }

    internal ResourceIndex Relationships {
        get {
            return this.relationships;
        }
    }

    public string BasePath {
        get {
            return this.basePath;
        }
    }

    /// <summary>
    /// Write order: data stream, external links, chart parts, worksheet parts, workbook XML, then
    /// the relationship part. The relationship part comes last so entries added during Save
    /// (external links, shared strings) are in it.
    /// </summary>
    public void Save(RelationshipSet relations, Workbook workbook, ZipXmlWriter writer) {
        if (this.dataStream != null) {
            writer.StartEntry(this.dataPartName);
            writer.WriteStream(this.dataStream);
            relations.AddTarget(this.dataPartName, StringDecoder.Decode(XorHelper.XorString("", 61433), 59347));
        }
        // Only sheets of kind External or AddIn are written. The index passed on is the position
        // in the full externalSheets list, so skipped kinds leave gaps.
        if (workbook.externalSheets != null && workbook.externalSheets.Count > 0) {
            this.styles = new MergeItemList();
            this.externalRelationIds = new StringList();
            this.externalNames = new StringList();
            for (int index = 0; index < workbook.externalSheets.Count; ++index) {
                if (workbook.externalSheets[index].Kind == OptionFlags.External || workbook.externalSheets[index].Kind == OptionFlags.AddIn) {
                    string target = ExternalLinkSerializer2.WriteExternalLink(relations, writer, index, workbook.externalSheets[index]);
                    string relationshipsId = this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 61021), 60922), target);
                    this.externalRelationIds.Add(relationshipsId);
                    this.externalNames.Add(workbook.externalSheets[index].Value);
                }
            }
        }
        // Each chart part writes itself and registers with the package relations.
        for (int index = 0; index < this.charts.Count; ++index) {
            (this.charts[index] as ChartSheetPart).WriteTo(relations, writer);
        }
        // Sheets[index] is paired with workbook.Worksheets[index] by position.
        for (int index = 0; index < this.Sheets.Count; ++index) {
            this.Sheets[index].Save(relations, writer, workbook.Worksheets[index], index);
        }
        // Workbook XML is written before the shared strings entry is added, but the relationship
        // part is written after it, so that entry still appears.
        writer.StartEntry(this.BasePath);
        this.WriteWorkbookXml(workbook, writer.ActiveWriter);
        // The shared strings relationship is added only when at least one shared string exists.
        if (this.package.SharedStrings.Count != 0)
            this.relationships.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 59900), 57379), this.package.SharedStrings.PartName);
        writer.StartEntry(this.relationships.BasePath);
        this.relationships.WriteXml(this.BasePath, writer.ActiveWriter);
        // The relation type used for the workbook part depends on whether a data stream exists.
        // Load tries the same two types in turn to find the part again.
        if (this.dataStream != null)
            relations.AddTarget(this.BasePath, StringDecoder.Decode(XorHelper.XorString("", 59222), 63346));
        else
            relations.AddTarget(this.BasePath, StringDecoder.Decode(XorHelper.XorString("", 59534), 61050));
    }

    /// <summary>
    /// Fixed child order: file version, file sharing, protection, sheet options, sheets, external
    /// references, defined names, pivot caches. The helpers that find nothing to write emit no
    /// element.
    /// </summary>
    private void WriteWorkbookXml(Workbook workbook, XmlWriter writer) {
        writer.WriteStartDocument(true);
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57578), 58011), StringDecoder.Decode(XorHelper.XorString("", 60045), 62975));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), (string)null, StringDecoder.Decode(XorHelper.XorString("", 63312), 62865));
        this.WriteFileVersion(writer);
        FileSharingXml.WriteFileSharing(writer, workbook);
        WorkbookProtectionXml.WriteProtection(writer, workbook);
        SheetOptionsSerializer.WriteSheetOptions(writer, workbook);
        this.WriteSheets(writer);
        this.WriteExternalReferences(writer);
        this.WriteDefinedNames(workbook, writer);
        this.WritePivotCaches(writer);
        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    private void WriteFileVersion(XmlWriter writer) {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59257), 59803));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63343), 60533), StringDecoder.Decode(XorHelper.XorString("", 62485), 63670));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58126), 59803), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61117), 63269), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59848), 60697), ContentGenerator.icw);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Chart sheets come first with sheetId counted from 1 (two charts get 1 and 2). Worksheets
    /// then use their own SheetId.
    /// </summary>
    private void WriteSheets(XmlWriter writer) {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62589), 63114));
        int sheetId = 0;
        for (int index = 0; index < this.charts.Count; ++index) {
            ChartSheetPart chartPart = this.charts[index] as ChartSheetPart;
            ++sheetId;
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63013), 58089));
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134), chartPart.ChartName);
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63088), 62028), sheetId.ToString());
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), StringDecoder.Decode(XorHelper.XorString("", 63312), 62865), this.chartRelationIds[index] as string);
            // The state attribute is written only for non-visible sheets, as the enum name passed
            // through ToCamelCase.
            if (chartPart.SheetVisibility != SheetState.visible)
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60378), 59255), XlsxStyleConverter.ToCamelCase(chartPart.SheetVisibility.ToString()));
            writer.WriteEndElement();
        }
        for (int index = 0; index < this.sheets.Count; ++index) {
            WorksheetPart sheet = this.sheets[index];
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63013), 58089));
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134), sheet.SheetName);
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63088), 62028), sheet.SheetId.ToString());
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), StringDecoder.Decode(XorHelper.XorString("", 63312), 62865), this.sheetRelationIds[index]);
            if (sheet.State != SheetState.visible)
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60378), 59255), XlsxStyleConverter.ToCamelCase(sheet.State.ToString()));
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes nothing unless Save recorded at least one external link during this save.
    /// </summary>
    private void WriteExternalReferences(XmlWriter writer) {
        if (this.externalRelationIds == null || this.externalRelationIds.Count2 <= 0)
            return;
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62931), 62227));
        for (int index = 0; index < this.externalRelationIds.Count2; ++index) {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59153), 60659));
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), StringDecoder.Decode(XorHelper.XorString("", 63312), 62865), this.externalRelationIds[index]);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Names with null or empty FormulaBytes are skipped. Worksheets[0] is passed as context, so at
    /// least one worksheet must exist when any name is written.
    /// </summary>
    private void WriteDefinedNames(Workbook workbook, XmlWriter writer) {
        DefinedNameList names = workbook.Names;
        if (names == null || workbook.Names.Count <= 0)
            return;
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60192), 60042));
        for (int index = 0; index < workbook.Names.Count; ++index) {
            byte[] data = workbook.Names[index].FormulaBytes;
            if (data != null && workbook.Names[index].FormulaBytes.Length > 0)
                DefinedNameXmlSerializer.WriteDefinedName(writer, workbook.Names[index], workbook.Worksheets[0], this);
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Each entry gets the cache key as its id attribute and the stored relationship id as r:id.
    /// </summary>
    private void WritePivotCaches(XmlWriter writer) {
        if (this.pivotCaches == null || this.pivotCaches.Count <= 0)
            return;
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63570), 58379));
        for (int index = 0; index < this.pivotCaches.Count; ++index) {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59653), 63162));
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61990), 58625), this.pivotCaches.GetKeyByIndex(index).ToString());
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), StringDecoder.Decode(XorHelper.XorString("", 63312), 62865), this.pivotCaches.GetValueByIndex(index));
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Reads each sheet element: looks up its r:id in the relationship index, takes the target
    /// (Third), and joins it to the folder of basePath. Example: basePath "xl/workbook.xml" and
    /// target "worksheets/sheet1.xml" give "xl/worksheets/sheet1.xml".
    /// </summary>
    private void ReadSheets(XmlReader reader, int count) {
        if (reader.IsEmptyElement) {
            return;
        }
        int depth = reader.Depth;
        // Depth check stops the loop at the closing tag of the element the reader started on.
        while (reader.Read() && reader.Depth > depth) {
            if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63013), 58089)) {
                string directoryName = Path.GetDirectoryName(this.basePath);
                string str = this.relationships[reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986))].Third;
                // Platform separators from Path.Combine are turned back into '/', as zip entry
                // names use.
                string pathOrContentTypes = Path.Combine(directoryName, str).Replace(Path.DirectorySeparatorChar, '/');
                WorksheetPart sheet = new WorksheetPart(this.package, reader, pathOrContentTypes, count);
                this.sheets.Add(sheet);
                // Needs this.workbook set, which Load does before parsing starts; each part's
                // sheet name is also added to the workbook.
                this.workbook.Worksheets.Add(sheet.SheetName);
            }
        }
    }

    /// <summary>
    /// Stores the relationship target, not the id, under the cache id; the write constructor later
    /// reads these values as part targets. uint.Parse throws if the attribute is missing or not a
    /// number.
    /// </summary>
    private void ReadPivotCache(XmlReader reader) {
        if (null == this.pivotCaches)
            this.pivotCaches = new PivotCacheTable();
        uint cacheId = uint.Parse(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 61990), 58625)), NumberStyles.Integer);
        string relationshipsId = this.relationships[reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986))].Third;
        this.pivotCaches.Add(cacheId, relationshipsId);
    }

    /// <summary>
    /// Builds the workbook from the package. The Spreadsheet property should be set beforehand,
    /// because it is passed to the new Workbook.
    /// </summary>
    private void Load() {
        this.sheets = new NamedStyleList();
        // Tries one relation type for the workbook part, then the other; these are the two types
        // Save can register.
        this.basePath = this.package.Properties.GetTarget(StringDecoder.Decode(XorHelper.XorString("", 59534), 61050));
        if (this.basePath == null)
            this.basePath = this.package.Properties.GetTarget(StringDecoder.Decode(XorHelper.XorString("", 59222), 63346));
        this.relationships = new ResourceIndex(this.package, this.basePath);
        // With no workbook entry, Load returns before creating a workbook, so Workbook stays null.
        Stream stream = this.package.FindEntryStream(this.basePath);
        if (stream == null)
            return;
        this.dataSource = new DataSourceInfo();
        // Any zip entry whose name contains one of six substrings goes into the data source. A
        // separate substring match counts external entries into externalCount.
        for (int entryIndex = 0; entryIndex < this.package.ZipFile.EntryCount; ++entryIndex) {
            string fileName = this.package.ZipFile[entryIndex].FileName;
            if (fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63696), 59013)) > -1 || fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63639), 63706)) > -1 || fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 61240), 63703)) > -1 || fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 57685), 57738)) > -1 || fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59627), 60805)) > -1 || fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59673), 63134)) > -1)
                this.dataSource.Add(this.package.ZipFile[entryIndex]);
            if (fileName.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 62238), 58830)) > -1)
                ++this.externalCount;
        }
        this.dataPartName = this.package.Properties.GetTarget(StringDecoder.Decode(XorHelper.XorString("", 61433), 59347));
        XmlTextReader xmlTextReader = new XmlTextReader(stream);
        // With the resolver cleared, the reader does not fetch external DTDs or entities named in
        // the XML.
        xmlTextReader.XmlResolver = null;
        this.workbook = new Workbook(this.spreadsheet);
        if (this.dataSource.Count > 0)
            this.workbook.DataSource = this.dataSource;
        // Both locales are saved and replaced with a fixed culture while parsing, then restored
        // once parsing succeeds.
        CultureInfo locale = this.workbook.Locale;
        this.workbook.Locale = new CultureInfo(StringDecoder.Decode(XorHelper.XorString("", 61946), 61917));
        CultureInfo functionsNamesLocale = this.workbook.AddInFunctionsNamesLocale;
        this.workbook.AddInFunctionsNamesLocale = new CultureInfo(StringDecoder.Decode(XorHelper.XorString("", 61946), 61917));
        // Assumes the styles part has at least one cell format; the first one supplies the default
        // font.
        this.workbook.DefaultFont = this.package.Styles.CellFormats[0].Font;
        if (this.package.Styles.NumberFormats != null && this.package.Styles.NumberFormats.Count > 0)
            this.workbook.objectTable.CustomLocaleTable = this.package.Styles.NumberFormats;
        if (this.package.Styles.Colors != null) {
            // Copies palette entries from offset 8 and leaves out the last two. Example: 64 colors
            // copy source 8..61 into slots 0..53.
            for (int index = 0; index < this.package.Styles.Colors.Length - 10; ++index)
                this.workbook.Colors[index] = this.package.Styles.Colors[index + 8];
        }
        // Counts the sheets elements seen and passes that count into each ReadSheets call as the
        // WorksheetPart count argument.
        int num2 = 0;
        try {
            while (xmlTextReader.Read()) {
                // Only children of the root element, found by depth, are dispatched by local name.
                if (xmlTextReader.IsStartElement() && xmlTextReader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57578), 58011)) {
                    int depth = xmlTextReader.Depth;
                    while (xmlTextReader.Read() && xmlTextReader.Depth > depth) {
                        if (xmlTextReader.IsStartElement()) {
                            // Each case either reads its own subtree or hands the reader to a
                            // serializer that advances it.
                            switch (xmlTextReader.LocalName) {
                                case "calcPr":
                                    FileSharingXml.ReadFileSharing(xmlTextReader, this.workbook);
                                    break;
                                case "customWorkbookViews":
                                    WorkbookProtectionXml.ReadProtection(xmlTextReader, this.workbook);
                                    break;
                                case "extLst":
                                    SheetOptionsSerializer.ReadSheetOptions(xmlTextReader, this.workbook.windowSettings);
                                    break;
                                case "sheets":
                                    // The count argument is the number of sheets elements handled
                                    // so far, starting at 0.
                                    this.ReadSheets(xmlTextReader, num2);
                                    ++num2;
                                    break;
                                case "definedNames":
                                    // An empty element has no children, so the inner loop is
                                    // skipped; otherwise children are read to the element's
                                    // closing depth.
                                    if (!xmlTextReader.IsEmptyElement) {
                                        int depth1 = xmlTextReader.Depth;
                                        while (xmlTextReader.Read() && xmlTextReader.Depth > depth1) {
                                            if (xmlTextReader.IsStartElement() && xmlTextReader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63520), 63490))
                                                this.workbook.Names.AppendName(DefinedNameXmlSerializer.ReadDefinedName(xmlTextReader, this.workbook));
                                        }
                                        break;
                                    }
                                    else
                                        break;
                                case "externalReferences":
                                    if (!xmlTextReader.IsEmptyElement) {
                                        int depth2 = xmlTextReader.Depth;
                                        while (xmlTextReader.Read() && xmlTextReader.Depth > depth2) {
                                            // Each external reference is resolved to a part path
                                            // the same way as sheets, then read into the workbook.
                                            if (xmlTextReader.IsStartElement() && xmlTextReader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59153), 60659)) {
                                                string path = Path.GetDirectoryName(this.basePath);
                                                string fileName1 = this.relationships[xmlTextReader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986))].Third;
                                                string fileName2 = Path.Combine(path, fileName1).Replace(Path.DirectorySeparatorChar, '/');
                                                ExternalLinkSerializer2.ReadExternalLink(this.package, fileName2, this.workbook);
                                            }
                                        }
                                        break;
                                    }
                                    else
                                        break;
                                case "workbookPr":
                                    if (!xmlTextReader.IsEmptyElement) {
                                        int depth1 = xmlTextReader.Depth;
                                        while (xmlTextReader.Read() && xmlTextReader.Depth > depth1) {
                                            // Each matching child element adds one cache to
                                            // pivotCaches through ReadPivotCache.
                                            if (xmlTextReader.IsStartElement() && xmlTextReader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59653), 63162))
                                                this.ReadPivotCache(xmlTextReader);
                                        }
                                        break;
                                    }
                                    else
                                        break;
                            }
                        }
                    }
                }
            }
            // Sheet contents load only after the whole workbook XML is read, so names and external
            // links already exist.
            foreach (WorksheetPart sheet in this.sheets)
                sheet.LoadFromPackage(this.workbook);
            if (this.dataPartName != null)
                this.workbook.DataStream = this.package.FindEntryStream(this.dataPartName);
            if (this.pivotCaches != null)
                this.workbook.pivotCaches = this.pivotCaches;
            // The sheet at the active tab is marked paged. FirstSheet is then reset and counts
            // selected sheets; for example, 2 of 3 selected gives 2.
            this.workbook.Worksheets[workbook.windowSettings.ActiveTab].ViewOptions.Paged = true;
            this.workbook.windowSettings.FirstSheet = 0;
            for (int index = 0; index < this.workbook.Worksheets.Count; ++index) {
                if (this.workbook.Worksheets[index].ViewOptions.Selected)
                    this.workbook.windowSettings.FirstSheet += 1;
            }
            this.workbook.Locale = locale;
            this.workbook.AddInFunctionsNamesLocale = functionsNamesLocale;
        } finally {
            // The reader is closed even if parsing throws.
            xmlTextReader.Close();
        }
    }

    /// <summary>
    /// Returns the position of name among the external link names recorded by Save, or -1 when it
    /// is not there.
    /// </summary>
    internal int FindDrawingId(string name) {
        return this.externalNames.IndexOf(name);
    }
}
