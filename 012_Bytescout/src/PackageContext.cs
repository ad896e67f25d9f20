using System;
using System.IO;
using System.Resources;
using System.Globalization;

using Bytescout.Spreadsheet;
using Bytescout.Zip;


internal class PackageContext: IDisposable
{
    private Workbook m_workbook;
    private ZipFile m_zipFile;
    private ResourceIndex m_krkpackage;
    private RelationshipSet m_opcinfo;
    private WorkbookPackage m_krkfc;
    private StyleSheet m_krkfi;
    private SharedStringsPart m_krkfch;
    private ThemeLoader m_krkglb;
    private SheetDrawingPart m_frmlconverter;
    private int m_cnt1;
    private int m_cnt2;
    private int m_cnt3;
    private int m_cnt4;
    private int m_cnt5;

    public PackageContext()
    {
    }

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

    public void OpenFile(string path, bool InMemory)
    {
        using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            LoadFromPPCFile(fileStream, InMemory);
        }
    }

    public void ReadStream(Stream stream, bool InMemory)
    {
        LoadFromPPCFile(stream, InMemory);
    }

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


    internal ResourceIndex Relationships
    {
        get
        {
            return m_krkpackage;
        }
    }


    internal WorkbookPackage WorkbookPart
    {
        get
        {
            if (m_krkfc == null)
            {
                m_krkfc = new WorkbookPackage(this);
            }

            return m_krkfc;
        }
    }


    internal StyleSheet Styles
    {
        get
        {
            if (m_krkfi == null)
            {
                m_krkfi = new StyleSheet(this);
            }

            return m_krkfi;
        }
    }


    internal SharedStringsPart SharedStrings
    {
        get
        {
            if (m_krkfch == null)
            {
                m_krkfch = new SharedStringsPart(this);
            }

            return m_krkfch;
        }
    }


    internal ThemeLoader Theme
    {
        get
        {
            if (m_krkglb == null)
            {
                m_krkglb = new ThemeLoader(this);
            }

            return m_krkglb;
        }
    }

    internal SheetDrawingPart Drawing
    {
        get
        {
            return m_frmlconverter;
        }
        set
        {
            m_frmlconverter = value;
        }
    }

    internal int NamedRangeCount
    {
		get
		{
            return m_cnt1;
		}
		set
		{
            m_cnt1 = value;
		}
    }

    internal int ListObjectCount
    {
		get
		{
            return m_cnt2;
		}
		set
		{
            m_cnt2 = value;
		}
    }

    internal int HyperlinkCount
    {
		get
		{
            return m_cnt3;
		}
		set
		{
            m_cnt3 = value;
		}
    }

    internal int MergeCount
    {
		get
		{
            return m_cnt4;
		}
		set
		{
            m_cnt4 = value;
		}
    }

    internal int CommentCount
    {
		get
		{
            return m_cnt5;
		}
		set
		{
            m_cnt5 = value;
		}
    }

    internal Stream FindEntryStream(string path)
    {
        for (int i = 0; i < m_zipFile.EntryCount; i++)
        {
            if (m_zipFile[i].FileName == path)
            {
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
    private void LoadFromPPCFile(Stream stream, bool InMemory)
    {
        if (m_zipFile != null)
        {
            m_zipFile.Dispose();
        }
        m_zipFile = new ZipFile(stream, InMemory);

        if (m_zipFile.EntryCount== 0)
        {
            throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 63209), 61036));
        }

        m_krkpackage = new ResourceIndex(this, "");
    }


    private void ExportToPPCFile(Spreadsheet spreadsheet, Stream stream)
    {
        SetFormulaConverter(spreadsheet);

        CreateGlobalKrkVariables();

        // convert
        ExportToPPCStream(stream, spreadsheet.Workbook);
    }

    private void SetFormulaConverter(Spreadsheet spreadsheet)
    {
        CultureInfo ENCulture;
        CultureInfo saveCulture;

        ENCulture = spreadsheet.Workbook.AddInFunctionsNamesLocale;
        spreadsheet.Workbook.AddInFunctionsNamesLocale = new CultureInfo("en-Us");

        saveCulture = spreadsheet.Workbook.Locale;
        spreadsheet.Workbook.Locale = new CultureInfo("en-Us");
        

        m_krkpackage = new ResourceIndex("");
        m_krkfch = new SharedStringsPart();
        m_krkfi = new StyleSheet();
        m_krkfc =  new WorkbookPackage(this, spreadsheet);
    
        m_krkpackage.AddEntry("user_defined_functions", m_krkfc.BasePath);

        spreadsheet.Workbook.AddInFunctionsNamesLocale = ENCulture;
        spreadsheet.Workbook.Locale = saveCulture;
    }

    private void CreateGlobalKrkVariables()
    {
        m_opcinfo = new RelationshipSet();
        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 59296), 62760), StringDecoder.Decode(XorHelper.XorString("", 62188), 61222));
        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 57558), 63451), StringDecoder.Decode(XorHelper.XorString("", 59163), 60219));
    }

    private void ExportToPPCStream(Stream PPCStream, Workbook workbook)
    {
        ZipXmlWriter writer = new ZipXmlWriter(PPCStream);

        if (workbook.DataSource != null)
        {
            for (int i = 0; i < workbook.DataSource.Count; i++)
            {
                writer.Archive.AddEntry(workbook.DataSource[i]);
                string name = workbook.DataSource[i].FileName;

                if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 59296), 62760)) >= 0)
                    continue;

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
                    m_cnt1++;
                }
                else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63260), 58026)) == 0)
                {
                    if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63357), 58577)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 61542), 58224), StringDecoder.Decode(XorHelper.XorString("", 62827), 63354));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 60409), 62919)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60559), 60140), StringDecoder.Decode(XorHelper.XorString("", 61101), 59126));
                    else if (name.IndexOf(StringDecoder.Decode(XorHelper.XorString("", 63199), 59771)) > 0)
                        m_opcinfo.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60551), 62488), StringDecoder.Decode(XorHelper.XorString("", 59651), 59591));
                    m_cnt2++;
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

        m_krkfc.Save(m_opcinfo, workbook, writer);
        m_krkfi.WriteStyles(m_opcinfo, workbook, writer);
        m_krkfch.Save(m_opcinfo, writer);

        writer.StartEntry(m_krkpackage.BasePath);
        m_krkpackage.WriteXml("", writer.ActiveWriter);

        writer.StartEntry(RelationshipSet.RelationsPartName);
        m_opcinfo.WriteTo(writer.ActiveWriter);

        writer.Close();
    }
    #endregion

}
