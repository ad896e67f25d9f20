/*
 * Reads and writes a zip-based spreadsheet package through one shared context. Loading goes
 * through OpenFile or ReadStream, which replace any open archive, reject one with no entries and
 * build the root ResourceIndex; Workbook, Properties and the part properties then create their
 * objects lazily on first use. Saving goes through SaveToFile or SaveToStream, which build fresh
 * parts, seed a new RelationshipSet and copy the workbook's data-source entries while registering
 * them. The parts are then written, followed by the two index entries. The counters are shared
 * state for the parts, and the export loop also increments two of them.
 */
using System;
using System.IO;
using System.Resources;
using System.Globalization;

using Bytescout.Spreadsheet;
using Bytescout.Zip;


/// <summary>
/// Owns the ZipFile it loads, and Dispose releases only that archive; the parts it creates receive
/// this context so they can reach the archive and one another.
/// </summary>
internal class PackageContext: IDisposable
{
    /// <summary>
    /// Set either by the Spreadsheet constructor or lazily from WorkbookPart once an archive is
    /// loaded.
    /// </summary>
    private Workbook m_workbook;
    /// <summary>
    /// Null until a load succeeds; each new load disposes the previous archive before replacing it.
    /// </summary>
    private ZipFile m_zipFile;
    private ResourceIndex m_relationships;
    private RelationshipSet m_opcinfo;
    private WorkbookPackage m_workbookPart;
    private StyleSheet m_styles;
    private SharedStringsPart m_sharedStrings;
    private ThemeLoader m_theme;
    private SheetDrawingPart m_drawing;
    /// <summary>
    /// Counters exposed through the properties below; the export loop increments the named-range
    /// and list-object counts for matching entry names.
    /// </summary>
    private int m_namedRangeCount;
    private int m_listObjectCount;
    private int m_hyperlinkCount;
    private int m_mergeCount;
    private int m_commentCount;

    /// <summary>
    /// Leaves every field unset, so Workbook and Properties return null until a file or stream is
    /// loaded.
    /// </summary>
    public PackageContext()
    {
    }

    /// <summary>
    /// Only stores the workbook; the parts used for export are built later by SetFormulaConverter.
    /// </summary>
    public PackageContext(Spreadsheet spreadsheet)
    {
        m_workbook = spreadsheet.Workbook;
    }

    ~PackageContext()
    {
        Dispose();
    }

    public void Dispose()
    {
        if (m_zipFile != null)
        {
            m_zipFile.Dispose();
        }
    }

    /// <summary>
    /// The file is opened with FileShare.Read and closed as soon as LoadFromPPCFile returns.
    /// </summary>
    public void OpenFile(string path, bool InMemory)
    {
        using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            LoadFromPPCFile(fileStream, InMemory);
        }
    }

    /// <summary>
    /// The caller keeps ownership of the stream, since it is not closed here.
    /// </summary>
    public void ReadStream(Stream stream, bool InMemory)
    {
        LoadFromPPCFile(stream, InMemory);
    }

    /// <summary>
    /// FileMode.Create truncates an existing file before the package is written.
    /// </summary>
    public void SaveToFile(Spreadsheet spreadsheet, string filename)
    {
        using (FileStream fileStream = File.Open(filename, FileMode.Create, FileAccess.Write))
        {
            ExportToPPCFile(spreadsheet, fileStream);
        }
    }

    public void SaveToStream(Spreadsheet spreadsheet, Stream stream)
    {
        ExportToPPCFile(spreadsheet, stream);
    }



    /// <summary>
    /// Checks in order: the cached workbook, then null when no archive is loaded, then the workbook
    /// taken from WorkbookPart and cached. A context built from a Spreadsheet therefore returns its
    /// workbook without any archive.
    /// </summary>
    public Workbook Workbook
    {
        get
        {
            if (m_workbook != null)
                return m_workbook;

            if (m_zipFile == null)
                return null;

            m_workbook = WorkbookPart.Workbook;
            return m_workbook;
        }
    }


    /// <summary>
    /// After an export this returns the set built by CreateGlobalKrkVariables; otherwise it is
    /// built from this context on first access, and only once an archive exists.
    /// </summary>
    internal RelationshipSet Properties
    {
        get
        {
            if (m_opcinfo != null)
                return m_opcinfo;

            if (m_zipFile == null)
                return null;

            m_opcinfo = new RelationshipSet(this);
            return m_opcinfo;
        }
    }


    /// <summary>
    /// Not lazy, so it stays null until a load or an export assigns it.
    /// </summary>
    internal ResourceIndex Relationships
    {
        get
        {
            return m_relationships;
        }
    }


    /// <summary>
    /// Unlike Workbook and Properties, this creates the part even when no archive is loaded.
    /// </summary>
    internal WorkbookPackage WorkbookPart
    {
        get
        {
            if (m_workbookPart == null)
            {
                m_workbookPart = new WorkbookPackage(this);
            }

            return m_workbookPart;
        }
    }


    internal StyleSheet Styles
    {
        get
        {
            if (m_styles == null)
            {
                m_styles = new StyleSheet(this);
            }

            return m_styles;
        }
    }


    internal SharedStringsPart SharedStrings
    {
        get
        {
            if (m_sharedStrings == null)
            {
                m_sharedStrings = new SharedStringsPart(this);
            }

            return m_sharedStrings;
        }
    }


    internal ThemeLoader Theme
    {
        get
        {
            if (m_theme == null)
            {
                m_theme = new ThemeLoader(this);
            }

            return m_theme;
        }
    }

    /// <summary>
    /// Plain holder that this class never reads; other parts set and read it.
    /// </summary>
    internal SheetDrawingPart Drawing
    {
        get
        {
            return m_drawing;
        }
        set
        {
            m_drawing = value;
        }
    }

    internal int NamedRangeCount
    {
		get
		{
            return m_namedRangeCount;
		}
		set
		{
            m_namedRangeCount = value;
		}
    }

    internal int ListObjectCount
    {
		get
		{
            return m_listObjectCount;
		}
		set
		{
            m_listObjectCount = value;
		}
    }

    internal int HyperlinkCount
    {
		get
		{
            return m_hyperlinkCount;
		}
		set
		{
            m_hyperlinkCount = value;
		}
    }

    internal int MergeCount
    {
		get
		{
            return m_mergeCount;
		}
		set
		{
            m_mergeCount = value;
		}
    }

    internal int CommentCount
    {
		get
		{
            return m_commentCount;
		}
		set
		{
            m_commentCount = value;
		}
    }

    /// <summary>
    /// Linear scan that returns the first entry whose name equals path exactly and
    /// case-sensitively, or null when none matches. It uses m_zipFile without a check, so an
    /// archive must be loaded first.
    /// </summary>
    internal Stream FindEntryStream(string path)
    {
        for (int i = 0; i < m_zipFile.EntryCount; i++)
        {
            if (m_zipFile[i].FileName == path)
            {
                // Rewinds the entry's stream so each caller reads from the start; callers share
                // that stream and its position.
                m_zipFile[i].Stream.Seek(0, SeekOrigin.Begin);
                return m_zipFile[i].Stream;
            }
        }

        return null;
    }

    internal ZipFile ZipFile
    {
        get
        {
            return m_zipFile;
        }
    }

    #region Implementation
    /// <summary>
    /// Disposes any earlier archive first, so a context can be reloaded without leaking it.
    /// </summary>
    private void LoadFromPPCFile(Stream stream, bool InMemory)
    {
        if (m_zipFile != null)
        {
            m_zipFile.Dispose();
        }
        m_zipFile = new ZipFile(stream, InMemory);

        if (m_zipFile.EntryCount== 0)
        {
            // When the check fails, the rejected archive stays in m_zipFile and m_relationships
            // keeps its earlier value.
            throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 63209), 61036));
        }

        m_relationships = new ResourceIndex(this, "");
    }


    /// <summary>
    /// The order matters: SetFormulaConverter creates the parts and CreateGlobalKrkVariables
    /// creates m_opcinfo, and ExportToPPCStream needs both.
    /// </summary>
    private void ExportToPPCFile(Spreadsheet spreadsheet, Stream stream)
    {
        SetFormulaConverter(spreadsheet);

        CreateGlobalKrkVariables();

        // convert
        ExportToPPCStream(stream, spreadsheet.Workbook);
    }

    /// <summary>
    /// Both workbook locales are switched to en-US only while WorkbookPackage is constructed, and
    /// are then set back to their saved values.
    /// </summary>
    private void SetFormulaConverter(Spreadsheet spreadsheet)
    {
        CultureInfo ENCulture;
        CultureInfo saveCulture;

        ENCulture = spreadsheet.Workbook.AddInFunctionsNamesLocale;
        spreadsheet.Workbook.AddInFunctionsNamesLocale = new CultureInfo("en-Us");

        saveCulture = spreadsheet.Workbook.Locale;
        spreadsheet.Workbook.Locale = new CultureInfo("en-Us");
        

        // Fresh instances replace anything left from a load, so an export never writes parts read
        // from an archive.
        m_relationships = new ResourceIndex("");
        m_sharedStrings = new SharedStringsPart();
        m_styles = new StyleSheet();
        m_workbookPart =  new WorkbookPackage(this, spreadsheet);
    
        m_relationships.AddEntry("user_defined_functions", m_workbookPart.BasePath);

        spreadsheet.Workbook.AddInFunctionsNamesLocale = ENCulture;
        spreadsheet.Workbook.Locale = saveCulture;
    }

    /// <summary>
    /// Replaces m_opcinfo with a new set holding two default entries; the first default's key is
    /// reused in the export loop to skip names.
    /// </summary>
    private void CreateGlobalKrkVariables()
    {
        m_opcinfo = new RelationshipSet();
        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 59296), 62760), StringDecoder.Decode(XorHelper.XorString("", 62188), 61222));
        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 57558), 63451), StringDecoder.Decode(XorHelper.XorString("", 59163), 60219));
    }

    private void ExportToPPCStream(Stream PPCStream, Workbook workbook)
    {
        ZipXmlWriter writer = new ZipXmlWriter(PPCStream);

        // When DataSource is null, nothing is copied and only the generated parts are written.
        if (workbook.DataSource != null)
        {
            for (int i = 0; i < workbook.DataSource.Count; i++)
            {
                // Every entry is copied into the archive before its name is classified, so names
                // that match no prefix are still written, just not registered.
                writer.Archive.AddEntry(workbook.DataSource[i]);
                string name = workbook.DataSource[i].FileName;

                if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59296), 62760)) >= 0)
                    continue;

                // Outer tests need the prefix at position 0, while inner tests use > 0, so they
                // match only when the text occurs after the start of the name. If the inner text
                // sits at index 0, IndexOf returns 0 and that branch is not taken.
                if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59024), 61423)) == 0)
                {
                    if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 60768), 63203)) > 0)
                        m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 60526), 57868));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 60815), 58529)) > 0)
                        m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 62872), 60921));
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63430), 62059)) == 0)
                {
                    m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 57954), 62226));
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 61498), 61670)) == 0)
                {
                    if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 58824), 62688)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 63636), 59501), StringDecoder.Decode(XorHelper.XorString("", 60371), 63355));
                    else
                        m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 63550), 62629));
                    // Counts every entry under this prefix, whichever of the two inner branches
                    // ran.
                    m_namedRangeCount++;
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63260), 58026)) == 0)
                {
                    if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63357), 58577)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 61542), 58224), StringDecoder.Decode(XorHelper.XorString("", 62827), 63354));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 60409), 62919)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60559), 60140), StringDecoder.Decode(XorHelper.XorString("", 61101), 59126));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63199), 59771)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60551), 62488), StringDecoder.Decode(XorHelper.XorString("", 59651), 59591));
                    // Counts every entry under this prefix, even when none of the three inner
                    // tests matched.
                    m_listObjectCount++;
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 57855), 61622)) == 0)
                {
                    if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 61245), 58179)) > 0)
                        m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 61928), 58714));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 61526), 59634)) > 0)
                        m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 57362), 61571));
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 58158), 62242)) == 0)
                {
                    m_opcinfo.AddTarget(name, StringDecoder.Decode(XorHelper.XorString("", 59889), 63226));
                }
            }
        }

        // Each part receives m_opcinfo so it can register what it writes; the parts are written
        // first so that the two index entries below include all of them.
        m_workbookPart.Save(m_opcinfo, workbook, writer);
        m_styles.WriteStyles(m_opcinfo, workbook, writer);
        m_sharedStrings.Save(m_opcinfo, writer);

        writer.StartEntry(m_relationships.BasePath);
        m_relationships.WriteXml("", writer.ActiveWriter);

        writer.StartEntry(RelationshipSet.RelationsPartName);
        m_opcinfo.WriteTo(writer.ActiveWriter);

        // Writing ends here, and the context keeps its export parts until the next export or load
        // replaces them.
        writer.Close();
    }
    #endregion

}
