/*
 * Loads a zipped spreadsheet package into a Bytescout Workbook. Each constructor extracts the
 * archive into a fresh temp directory; a stream that is not a FileStream is first copied to a temp
 * file. BuildWorkbook parses one XML part from that directory, adds a worksheet per "sheet"
 * element, and hands each to ReadSheet, then ReadRow, then ReadCell, which fill cells by row and
 * column counters. Document must be set before BuildWorkbook, and Dispose or the finalizer removes
 * the temp directory and file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;

internal class WorkbookReader : IDisposable
{
    /// <summary>
    /// Unique per instance through a new Guid, so readers running at the same time never share
    /// extracted files.
    /// </summary>
    private string tempDirectory;
    /// <summary>
    /// Set only when the input stream had to be copied to disk; otherwise it stays null, and
    /// File.Exists(null) returns false, so cleanup skips it.
    /// </summary>
    private string tempFile;
    /// <summary>
    /// Created in BuildWorkbook and reused by the "x:" XPath queries in ReadSheet and ReadCell, so
    /// those need BuildWorkbook to have run first.
    /// </summary>
    private XmlNamespaceManager namespaceManager;
    private Spreadsheet spreadsheet = null;

    /// <summary>
    /// For a FileStream, the stream is closed and the archive is reopened by file name. Any other
    /// stream must be seekable with a Length that fits in an int, because it is read from position
    /// 0 into one array.
    /// </summary>
    public WorkbookReader(Stream a)
    {
        this.tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(""));
        if (a is FileStream)
        {
            string name = ((FileStream)a).Name;
            // The caller's stream is closed here, so it cannot be used after this constructor
            // returns.
            a.Close();
            Bytescout.Zip.ZipFile zipFile = new Bytescout.Zip.ZipFile(name, true);
            zipFile.Extract(this.tempDirectory);
            return;
        }
        byte[] array = new byte[a.Length];
        a.Seek(0L, SeekOrigin.Begin);
        a.Read(array, 0, (int)a.Length);
        this.tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(""));
        FileStream fileStream = new FileStream(this.tempFile, FileMode.Create, FileAccess.ReadWrite);
        fileStream.Write(array, 0, (int)a.Length);
        fileStream.Close();
        Bytescout.Zip.ZipFile zipFile2 = new Bytescout.Zip.ZipFile(fileStream.Name, true);
        zipFile2.Extract(this.tempDirectory);
    }

    /// <summary>
    /// The caller keeps ownership of the already opened archive; only the extraction is done here,
    /// and tempFile stays null.
    /// </summary>
    internal WorkbookReader(Bytescout.Zip.ZipFile a)
    {
        this.tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(""));
        a.Extract(this.tempDirectory);
    }

    /// <summary>
    /// The Spreadsheet passed to the new Workbook; it is null until assigned.
    /// </summary>
    public Spreadsheet Document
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

    public Workbook BuildWorkbook()
    {
        // The Workbook is built around the current spreadsheet field, so assign Document before
        // calling this.
        Workbook workbook = new Workbook(this.spreadsheet);
        XmlDocument xmlDocument = new XmlDocument();
        // With no resolver, DTDs or external entities named in the part are not fetched while the
        // document loads.
        xmlDocument.XmlResolver = null;
        FileStream inStream = new FileStream(this.tempDirectory + "", FileMode.Open, FileAccess.Read);
        xmlDocument.Load(inStream);
        // Each prefix is bound to a fixed namespace string taken from the package's XML
        // vocabulary.
        this.namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("x14ac", "");
        this.namespaceManager.AddNamespace("dc", "");
        this.namespaceManager.AddNamespace("dcterms", "");
        this.namespaceManager.AddNamespace("dcmitype", "");
        this.namespaceManager.AddNamespace("ns0", "");
        this.namespaceManager.AddNamespace("ns1", "");
        this.namespaceManager.AddNamespace("x15ac", "");
        this.namespaceManager.AddNamespace("ns2", "");
        this.namespaceManager.AddNamespace("ns3", "");
        this.namespaceManager.AddNamespace("xr", "");
        this.namespaceManager.AddNamespace("ns4", "");
        this.namespaceManager.AddNamespace("xr2", "");
        this.namespaceManager.AddNamespace("ns5", "");
        this.namespaceManager.AddNamespace("xr3", "");
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("xsi", "");
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("x", "");
        this.namespaceManager.AddNamespace("r", "");
        this.namespaceManager.AddNamespace("", "");
        this.namespaceManager.AddNamespace("", "");
        XmlNode xmlNode = xmlDocument["workbook"]["sheets"];
        // GetElementsByTagName searches the whole document, so every "sheet" element is found in
        // document order, whatever its parent is.
        XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("sheet");
        foreach (XmlNode node in elementsByTagName)
        {
            workbook.Worksheets.Add(node.Attributes["name"].Value);
            // The sheet just added is the last in the collection, hence Count - 1; its cells are
            // read from the children of the same "sheet" element.
            this.ReadSheet(node, workbook.Worksheets[workbook.Worksheets.Count - 1]);
        }
        inStream.Close();
        return workbook;
    }

    private void ReadSheet(XmlNode a, Worksheet b)
    {
        // Zero-based row index shared by direct "row" children and "tr" rows inside "table"
        // children, so table rows continue the same numbering.
        int num = 0;
        for (int i = 0; i < a.ChildNodes.Count; i++)
        {
            XmlNode xmlNode = a.ChildNodes[i];
            if (xmlNode.Name == "row")
            {
                // A repeated row is not read; it only moves the index forward. For example,
                // repeat="3" at row 2 makes the next row index 5. int.Parse throws on non-numeric
                // text.
                XmlAttribute xmlAttribute = xmlNode.Attributes["repeat"];
                if (xmlAttribute == null)
                {
                    this.ReadRow(xmlNode, num, b);
                    num++;
                }
                else
                {
                    int num2 = int.Parse(xmlAttribute.Value);
                    for (int j = 0; j < num2; j++)
                    {
                        num++;
                    }
                }
            }
            else if (xmlNode.Name == "table")
            {
                // Only direct "tr" children of the table in the "x" namespace are matched.
                XmlNodeList xmlNodeList = xmlNode.SelectNodes("x:tr", this.namespaceManager);
                for (int k = 0; k < xmlNodeList.Count; k++)
                {
                    XmlAttribute xmlAttribute2 = xmlNodeList[k].Attributes["repeat"];
                    if (xmlAttribute2 == null)
                    {
                        this.ReadRow(xmlNodeList[k], num, b);
                        num++;
                    }
                    else
                    {
                        int num3 = int.Parse(xmlAttribute2.Value);
                        for (int l = 0; l < num3; l++)
                        {
                            num++;
                        }
                    }
                }
            }
        }
    }

    private void ReadRow(XmlNode a, int b, Worksheet c)
    {
        // Zero-based column index within this row, passed to ReadCell along with the row index.
        int num = 0;
        for (int i = 0; i < a.ChildNodes.Count; i++)
        {
            XmlNode xmlNode = a.ChildNodes[i];
            if (xmlNode.Name == "c")
            {
                // With cnt, the same cell element is written into cnt columns in a row. For
                // example, cnt="2" at column 1 fills columns 1 and 2, and the next cell goes to 3.
                XmlAttribute xmlAttribute = xmlNode.Attributes["cnt"];
                if (xmlAttribute == null)
                {
                    this.ReadCell(xmlNode, b, num, c);
                    num++;
                }
                else
                {
                    int num2 = int.Parse(xmlAttribute.Value);
                    for (int j = 0; j < num2; j++)
                    {
                        this.ReadCell(xmlNode, b, num, c);
                        num++;
                    }
                }
            }
            else if (xmlNode.Name == "gridCol")
            {
                XmlAttribute xmlAttribute2 = xmlNode.Attributes["cnt"];
                if (xmlAttribute2 == null)
                {
                    num++;
                }
                else
                {
                    int num3 = int.Parse(xmlAttribute2.Value);
                    for (int k = 0; k < num3; k++)
                    {
                        num++;
                    }
                }
            }
        }
    }

    private void ReadCell(XmlNode a, int b, int c, Worksheet d)
    {
        // "t" selects how the value is converted; "v" holds the raw value text.
        XmlAttribute xmlAttribute = a.Attributes["t"];
        XmlAttribute xmlAttribute2 = a.Attributes["v"];
        // The type is compared against fixed strings in order, and the first match wins. A type
        // that matches none stores "v" as plain text.
        if (xmlAttribute != null)
        {
            string text = xmlAttribute.Value;
            if (text == "")
            {
                // Any "v" other than the one fixed string becomes false. This branch expects a "v"
                // attribute to be present.
                d.Cell(b, c).ValueAsBoolean = xmlAttribute2.Value == "";
            }
            else if (text == "")
            {
                // This branch takes the date from "date1904" instead of "v". Without that
                // attribute, the cell is left unchanged.
                XmlAttribute xmlAttribute3 = a.Attributes["date1904"];
                if (xmlAttribute3 != null)
                {
                    d.Cell(b, c).ValueAsDateTime = DateTime.Parse(xmlAttribute3.Value, CultureInfo.InvariantCulture);
                }
            }
            else if (text == "" || text == "")
            {
                XmlAttribute xmlAttribute4 = a.Attributes["v"];
                if (xmlAttribute4 != null)
                {
                    // Parsing with the invariant culture reads "1.5" the same way whatever the
                    // machine's locale is.
                    d.Cell(b, c).ValueAsDouble = double.Parse(xmlAttribute4.Value, CultureInfo.InvariantCulture);
                }
            }
            else if (text == "")
            {
                // Inline text comes from the nested is/t element; if it is absent, the cell is not
                // written.
                XmlNode xmlNode = a.SelectSingleNode("x:is/x:t", this.namespaceManager);
                if (xmlNode != null)
                {
                    d.Cell(b, c).Value = xmlNode.InnerText;
                }
            }
            else if (text == "")
            {
                d.Cell(b, c).ValueAsDateTime = DateTime.Parse(xmlAttribute2.Value, CultureInfo.InvariantCulture);
            }
            else if (xmlAttribute2 != null)
            {
                d.Cell(b, c).Value = xmlAttribute2.Value;
            }
            // Returning here keeps typed cells from also reaching the untyped fallback below.
            return;
        }
        // A cell with no type stores "v" as a string, and one with neither attribute leaves the
        // cell untouched.
        if (xmlAttribute2 != null)
        {
            d.Cell(b, c).Value = xmlAttribute2.Value;
        }
    }

    /// <summary>
    /// Runs the same cleanup as Dispose but without catching errors. Because Dispose does not
    /// suppress finalization, this still runs later and finds nothing left to delete.
    /// </summary>
    ~WorkbookReader()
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
    /// Deletes the extracted tree recursively and then the copied stream file. Errors such as a
    /// file still in use are swallowed, so Dispose does not throw.
    /// </summary>
    public void Dispose()
    {
        if (Directory.Exists(this.tempDirectory))
        {
            try
            {
                Directory.Delete(this.tempDirectory, true);
            }
            catch
            {
            }
        }
        if (File.Exists(this.tempFile))
        {
            try
            {
                File.Delete(this.tempFile);
            }
            catch
            {
            }
        }
    }
}
