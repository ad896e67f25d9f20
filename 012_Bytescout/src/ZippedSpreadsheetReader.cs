/*
 * Unpacks a zipped spreadsheet package into a temporary directory and turns its workbook.xml into
 * a workbook object. The constructor does the extraction, so ReadWorkbook must be called after it,
 * and the Spreadsheet property must be set first because it becomes the owner of the new workbook.
 * ReadWorkbook visits each Worksheet element, ReadRows walks that sheet's rows, ReadCells walks
 * each row's cells, and ReadCell writes one value into the target worksheet. All of them share the
 * namespace manager that ReadWorkbook builds. Dispose and the finalizer delete the temporary
 * directory and file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

internal class ZippedSpreadsheetReader : IDisposable
{
    /// <summary>
    /// Extraction target. It reuses a unique temp file name whose file is deleted at once, so that
    /// name can serve as a directory.
    /// </summary>
    private string tempDirectory;

    /// <summary>
    /// Set only when the input is not a FileStream. Otherwise it stays null, and File.Exists(null)
    /// returns false, so cleanup skips it.
    /// </summary>
    private string tempFile;

    /// <summary>
    /// Stays null until ReadWorkbook runs; ReadRows, ReadCells and ReadCell need it to resolve the
    /// ss prefix in their XPath queries.
    /// </summary>
    private XmlNamespaceManager namespaceManager;

    /// <summary>
    /// The constructor never assigns this, so the caller sets it through the property before
    /// calling ReadWorkbook.
    /// </summary>
    private Bytescout.Spreadsheet.Spreadsheet spreadsheet;

    public Bytescout.Spreadsheet.Spreadsheet Spreadsheet
    {
        get
        {
            return this.spreadsheet;
        }
        set
        {
            this.spreadsheet = value;
        }
    }

    public ZippedSpreadsheetReader(Stream stream)
    {
        this.tempDirectory = Path.GetTempFileName();
        // GetTempFileName creates an empty file; deleting it frees the unique name so Extract can
        // create a directory there.
        File.Delete(this.tempDirectory);
        // A FileStream is reopened by its file name, so the caller's stream is closed here and
        // cannot be used after construction.
        if (stream as FileStream != null)
        {
            string name = ((FileStream)stream).Name;
            stream.Close();
            Bytescout.Zip.ZipFile zipFile = new Bytescout.Zip.ZipFile(name, true);
            zipFile.Extract(this.tempDirectory);
        }
        else
        {
            // Any other stream is buffered whole in memory, so it must be seekable and report a
            // Length; the int casts cap it at int.MaxValue bytes.
            byte[] numArray = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(numArray, 0, (int)stream.Length);
            this.tempFile = Path.GetTempFileName();
            // FileMode.Open succeeds because GetTempFileName already created the file.
            FileStream fileStream = new FileStream(this.tempFile, FileMode.Open, FileAccess.ReadWrite);
            fileStream.Write(numArray, 0, (int)stream.Length);
            fileStream.Close();
            // Name still holds the path after Close, so the zip is read from the temp copy.
            Bytescout.Zip.ZipFile zipFile1 = new Bytescout.Zip.ZipFile(fileStream.Name, true);
            zipFile1.Extract(this.tempDirectory);
        }
    }

    public Bytescout.Spreadsheet.Workbook ReadWorkbook()
    {
        Bytescout.Spreadsheet.Workbook workbook = new Bytescout.Spreadsheet.Workbook(this.spreadsheet);
        XmlDocument xmlDocument = new XmlDocument();
        // A null resolver keeps the loader from fetching external DTDs or entities.
        xmlDocument.XmlResolver = null;
        // workbook.xml is expected at the root of the extracted archive; if it is absent, the
        // FileStream constructor throws.
        FileStream fileStream = new FileStream(String.Concat(this.tempDirectory, Path.DirectorySeparatorChar, "workbook.xml"), FileMode.Open, FileAccess.Read);
        XmlDocument xmlDocument1 = xmlDocument;
        Stream stream = fileStream;
        xmlDocument1.Load(stream);
        // Of these prefixes, only ss appears in this class's queries: ss:Table/ss:Row, ss:Cell and
        // ss:Data.
        this.namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
        this.namespaceManager.AddNamespace("i5", "urn:schemas-microsoft-com:office:i5");
        this.namespaceManager.AddNamespace("ie", "urn:schemas-microsoft-com:office:excel");
        this.namespaceManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
        this.namespaceManager.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
        this.namespaceManager.AddNamespace("t", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
        this.namespaceManager.AddNamespace("x2", "http://schemas.microsoft.com/office/excel/2003/xml");
        this.namespaceManager.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
        this.namespaceManager.AddNamespace("msxsl", "urn:schemas-microsoft-com:xslt");
        this.namespaceManager.AddNamespace("G5I", "SpreadSheetGmbH");
        this.namespaceManager.AddNamespace("vml", "urn:schemas-microsoft-com:vml");
        this.namespaceManager.AddNamespace("str", "http://exslt.org/strings");
        this.namespaceManager.AddNamespace("mx", "http://schemas.microsoft.com/office/mac/excel/2008/main");
        this.namespaceManager.AddNamespace("math", "http://www.w3.org/1998/Math/MathML");
        this.namespaceManager.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
        this.namespaceManager.AddNamespace("sti", "#RowSummary");
        this.namespaceManager.AddNamespace("msadc", "urn:schemas-microsoft-com:office:msadc");
        this.namespaceManager.AddNamespace("mv", "http://macVmL");
        this.namespaceManager.AddNamespace("c", "urn:schemas-microsoft-com:office:component:spreadsheet");
        this.namespaceManager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
        this.namespaceManager.AddNamespace("main", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
        this.namespaceManager.AddNamespace("fo", "http://www.w3.org/1999/XSL/Format");
        this.namespaceManager.AddNamespace("ns22", "urn:unknown:ns22");
        this.namespaceManager.AddNamespace("ns23", "urn:unknown:ns23");
        this.namespaceManager.AddNamespace("ns24", "http://schemas.microsoft.com/office/mac/excel/2008/main");
        // The chained indexers need a root element named Workbook; if it is absent, the first
        // lookup returns null and the second one throws.
        XmlNode item = xmlDocument["Workbook"]["Styles"];
        // Matches elements by qualified name at any depth, in document order, so sheets are added
        // in the order they appear.
        XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("Worksheet");
        foreach (XmlNode itemOf in elementsByTagName)
        {
            // The sheet just added is the last one, hence Count - 1. A Worksheet without ss:Name
            // throws here.
            workbook.Worksheets.Add(itemOf.Attributes["ss:Name"].Value);
            this.ReadRows(itemOf, workbook.Worksheets[workbook.Worksheets.Count - 1]);
        }
        fileStream.Close();
        return workbook;
    }

    /// <summary>
    /// Rows are numbered from zero. A row carrying ss:Index is read that many times in a row, so
    /// the counter advances by the index value. For example, a plain row fills row 0, then a row
    /// with ss:Index="3" fills rows 1, 2 and 3, and the next row lands on row 4. An index of zero
    /// or less skips the row without advancing, and a non-numeric index makes Int32.Parse throw.
    /// </summary>
    private void ReadRows(XmlNode node, Bytescout.Spreadsheet.Worksheet worksheet)
    {
        int row = 0;
        XmlNodeList xmlNodeLists = node.SelectNodes("ss:Table/ss:Row", this.namespaceManager);
        for (int i = 0; i < xmlNodeLists.Count; i++)
        {
            XmlAttribute item = xmlNodeLists[i].Attributes["ss:Index"];
            if (item != null)
            {
                int index = Int32.Parse(item.Value);
                for (int j = 0; j < index; j++)
                {
                    this.ReadCells(xmlNodeLists[i], row, worksheet);
                    row++;
                }
            }
            else
            {
                this.ReadCells(xmlNodeLists[i], row, worksheet);
                row++;
            }
        }
    }

    /// <summary>
    /// Columns restart at zero for every row and follow the same ss:Index rule as rows. For
    /// example, a plain cell fills column 0, then a cell with ss:Index="2" fills columns 1 and 2.
    /// </summary>
    private void ReadCells(XmlNode node, int row, Bytescout.Spreadsheet.Worksheet worksheet)
    {
        int column = 0;
        XmlNodeList xmlNodeLists = node.SelectNodes("ss:Cell", this.namespaceManager);
        for (int i = 0; i < xmlNodeLists.Count; i++)
        {
            XmlAttribute item = xmlNodeLists[i].Attributes["ss:Index"];
            if (item != null)
            {
                int index = Int32.Parse(item.Value);
                for (int j = 0; j < index; j++)
                {
                    this.ReadCell(xmlNodeLists[i], row, column, worksheet);
                    column++;
                }
            }
            else
            {
                this.ReadCell(xmlNodeLists[i], row, column, worksheet);
                column++;
            }
        }
    }

    /// <summary>
    /// The ss:StyleID value picks the branch through the lookup table. If StyleID is missing or its
    /// value is not in the table, control falls through to the last block, which stores the
    /// ss:MergeAcross text as the cell value.
    /// </summary>
    private void ReadCell(XmlNode node, int row, int column, Bytescout.Spreadsheet.Worksheet worksheet)
    {
        XmlAttribute item = node.Attributes["ss:StyleID"];
        XmlAttribute xmlAttributes = node.Attributes["ss:MergeAcross"];
        if (item != null)
        {
            string value = item.Value;
            if (value != null)
            {
                // Built once, on the first call, and then shared through the static field by every
                // reader.
                if (LookupTables.LookupTable13 == null)
                {
                    Dictionary<string, int> strs = new Dictionary<string, int>(6)
                    {
                        { "Boolean", 0 },
                        { "DateTime", 1 },
                        { "Number", 2 },
                        { "Formula", 3 },
                        { "CDATA", 4 },
                        { "String", 5 }
                    };
                    LookupTables.LookupTable13 = strs;
                }
                int typeIndex;
                if (LookupTables.LookupTable13.TryGetValue(value, out typeIndex))
                {
                    switch (typeIndex)
                    {
                        // "1" gives true and any other text gives false; ss:MergeAcross must be
                        // present here or its Value access throws.
                        case 0:
                        {
                            if (xmlAttributes.Value != "1")
                            {
                                worksheet.Cell(row, column).ValueAsBoolean = false;
                                return;
                            }
                            else
                            {
                                worksheet.Cell(row, column).ValueAsBoolean = true;
                                return;
                            }
                        }
                        case 1:
                        {
                            // The unqualified AlternateText attribute supplies the date; without
                            // it the cell is left unset. Text that does not match the exact format
                            // throws FormatException.
                            XmlAttribute xmlAttributes1 = node.Attributes["AlternateText"];
                            if (xmlAttributes1 == null)
                            {
                                return;
                            }
                            worksheet.Cell(row, column).ValueAsDateTime = DateTime.ParseExact(xmlAttributes1.Value, "yyyy-MM-ddThh:mm:ss.S", CultureInfo.InvariantCulture);
                            return;
                        }
                        // Number and Formula share this path: the double comes from ss:MergeAcross
                        // with invariant culture, so "2.5" parses as 2.5 whatever the machine's
                        // locale.
                        case 2:
                        case 3:
                        {
                            XmlAttribute xmlAttributes2 = node.Attributes["ss:MergeAcross"];
                            if (xmlAttributes2 != null)
                            {
                                worksheet.Cell(row, column).ValueAsDouble = Double.Parse(xmlAttributes2.Value, CultureInfo.InvariantCulture);
                            }
                            return;
                        }
                        case 4:
                        {
                            // InnerText joins all text under the ss:Data child; a cell without
                            // ss:Data is left unset.
                            XmlNode xmlNodes = node.SelectSingleNode("ss:Data", this.namespaceManager);
                            if (xmlNodes != null)
                            {
                                worksheet.Cell(row, column).Value = xmlNodes.InnerText;
                            }
                            return;
                        }
                        case 5:
                        {
                            // Parsed with invariant culture; a missing ss:MergeAcross throws here,
                            // because this branch has no null check.
                            worksheet.Cell(row, column).ValueAsDateTime = DateTime.Parse(xmlAttributes.Value, CultureInfo.InvariantCulture);
                            return;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }
            }
        }
        // Reached only when no switch case returned; with no ss:MergeAcross either, the cell stays
        // untouched.
        if (xmlAttributes != null)
        {
            worksheet.Cell(row, column).Value = xmlAttributes.Value;
        }
    }

    /// <summary>
    /// The Exists checks let this finalizer run after Dispose, or after a constructor that failed
    /// before extraction, without throwing.
    /// </summary>
    ~ZippedSpreadsheetReader()
    {
        if (Directory.Exists(this.tempDirectory))
        {
            Directory.Delete(this.tempDirectory, true);
        }
        if (File.Exists(this.tempFile))
        {
            File.Delete(this.tempFile);
        }
    }

    /// <summary>
    /// Deletes the extracted tree recursively, so ReadWorkbook can no longer find workbook.xml
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
        if (Directory.Exists(this.tempDirectory))
        {
            Directory.Delete(this.tempDirectory, true);
        }
        if (File.Exists(this.tempFile))
        {
            File.Delete(this.tempFile);
        }
    }

}
