using System;
using System.Drawing.Imaging;
using System.Xml.Serialization;

/// <summary>
/// Represents the PDF page label range. Use this class to define ranges of pages
/// and define different label style for each range.
/// </summary>
internal class PageLabel
{
    private readonly PdfDictionary m_dict;
    private int _PageIndex;

    /// <summary>
    /// Gets or sets the label numbering style.
    /// </summary>
    public PdfObject2 Action
    {
        get
        {
            PdfName o = m_dict[StringDecryptor.DecryptString("", 59717)] as PdfName;
            return PdfEnumMapper.NameToBorderStyle(o);
        }
        set
        {
            m_dict.Add(StringDecryptor.DecryptString("", 63479), PdfEnumMapper.BorderStyleToName(value));
        }
    }

    /// <summary>
    /// Gets or sets the label prefix.
    /// </summary>
    public string Prefix
    {
        get
        {
            PdfString o = m_dict[StringDecryptor.DecryptString("", 60393)] as PdfString;
            if (o == null)
                return "";
            return o.DecodeText();
        }
        set
        {
            // Set the empty prefix if null value supplied.
            if (value == null)
                value = "";
            m_dict.Add(StringDecryptor.DecryptString("", 59039), new PdfString(value, false));
        }
    }

    /// <summary>
    /// Gets or sets the label number.
    /// </summary>
    public int Start
    {
        get
        {
            PdfNumber n = m_dict[StringDecryptor.DecryptString("", 62558)] as PdfNumber;
            if (n == null)
                return 1;

            return (int)n.GetValue();
        }
        set
        {
            // Set the number specified by the standard if given value is out of range
            if (value < 1)
                value = 1;
            m_dict.Add(StringDecryptor.DecryptString("", 58401), new PdfNumber(value));
        }
    }

    /// <summary>
    /// Gets or sets the index of the page represented by this instance of PageLabel.
    /// </summary>
    public int PageIndex
    {
        get
        { 
            return _PageIndex;
        }

        set
        {
            // Set zero if out of range
            if (value < 0)
                value = 0;
            _PageIndex = value;
        }
    }
    

    /// <summary>
    /// Initializes a new instance of the PageLabel class representing the range 
    /// of pages starting with the given page.
    /// </summary>
    /// <param name="pageIndex">A number of the first page in the range.</param>
    /// <param name="style">The style of label numbering.</param>
    /// <exception cref="T:System.IndexOutOfRangeException">pageIndex &lt; 0</exception>
    public PageLabel(int pageIndex, PdfObject2 style)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();

        _PageIndex = pageIndex;
        m_dict = new PdfDictionary();
        m_dict.Add(StringDecryptor.DecryptString("", 58914), PdfEnumMapper.BorderStyleToName(style));
    }

    /// <summary>
    /// Initializes a new instance of the PageLabel class representing the range of 
    /// pages starting with specified page, defining the label numbering style and 
    /// the label starting number.
    /// </summary>
    /// <param name="pageIndex">A number of the first page in the range.</param>
    /// <param name="style">The style of label numbering.</param>
    /// <param name="startNumber">The starting number for pages in the range.</param>
    /// <exception cref="T:System.IndexOutOfRangeException">pageIndex &lt; 0</exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException">startNumber &lt; 1</exception>
    public PageLabel(int pageIndex, PdfObject2 style, int startNumber)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();
        
        if (startNumber < 1)
            throw new ArgumentOutOfRangeException("startNumber");

        _PageIndex = pageIndex;
        m_dict = new PdfDictionary();
        m_dict.Add(StringDecryptor.DecryptString("", 61836), PdfEnumMapper.BorderStyleToName(style));
        m_dict.Add(StringDecryptor.DecryptString("", 60928), new PdfNumber(startNumber));
    }

    /// <summary>
    /// Initializes a new instance of the PageLabel class representing the range of 
    /// pages starting with specified page, defining the label prefix.
    /// </summary>
    /// <param name="pageIndex">A number of the first page in the range.</param>
    /// <param name="labelPrefix">Label prefix.</param>
    /// <exception cref="T:System.IndexOutOfRangeException">pageIndex &lt; 0</exception>
    public PageLabel(int pageIndex, string labelPrefix)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();
        
        if (labelPrefix == null)
            labelPrefix = string.Empty;

        _PageIndex = pageIndex;
        m_dict = new PdfDictionary();
        m_dict.Add(StringDecryptor.DecryptString("", 57929), new PdfString(labelPrefix, false));
    }

    /// <summary>
    /// Initializes a new instance of the PageLabel class representing the range of 
    /// pages starting with specified page, defining the label numbering style and 
    /// the label prefix.
    /// </summary>
    /// <param name="pageIndex">A number of the first page in the range.</param>
    /// <param name="style">The style of label numbering.</param>
    /// <param name="labelPrefix">Label prefix.</param>
    /// <exception cref="T:System.IndexOutOfRangeException">pageIndex &lt; 0</exception>
    public PageLabel(int pageIndex, PdfObject2 style, string labelPrefix)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();
        
        if (labelPrefix == null)
            labelPrefix = string.Empty;

        _PageIndex = pageIndex;
        m_dict = new PdfDictionary();
        m_dict.Add(StringDecryptor.DecryptString("", 59854), PdfEnumMapper.BorderStyleToName(style));
        m_dict.Add(StringDecryptor.DecryptString("", 59608), new PdfString(labelPrefix, false));
    }

    /// <summary>
    /// Initializes a new instance of the PageLabel class representing the range of 
    /// pages starting with specified page, defining the label numbering style, 
    /// the label prefix and the label starting number.
    /// </summary>
    /// <param name="pageIndex">A number of the first page in the range.</param>
    /// <param name="style">The style of label numbering.</param>
    /// <param name="labelPrefix">Label prefix.</param>
    /// <param name="startNumber">The starting number for pages in the range.</param>
    /// <exception cref="T:System.IndexOutOfRangeException">pageIndex &lt; 0</exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException">startNumber &lt; 1</exception>
    public PageLabel(int pageIndex, PdfObject2 style, string labelPrefix, int startNumber)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();
        
        if (labelPrefix == null)
            labelPrefix = string.Empty;

        if (startNumber < 1)
            throw new ArgumentOutOfRangeException("startNumber");

        _PageIndex = pageIndex;
        m_dict = new PdfDictionary();
        m_dict.Add(StringDecryptor.DecryptString("", 60250), PdfEnumMapper.BorderStyleToName(style));
        m_dict.Add(StringDecryptor.DecryptString("", 61746), new PdfString(labelPrefix, false));
        m_dict.Add(StringDecryptor.DecryptString("", 61987), new PdfNumber(startNumber));
    }

    internal PageLabel(int pageIndex, PdfDictionary dict)
    {
        if (pageIndex < 0)
            throw new IndexOutOfRangeException();
        this._PageIndex = pageIndex;

        m_dict = dict;
    }

    internal static PdfDictionary CloneDictionary(PdfDictionary d)
    {
        PdfDictionary d1 = new PdfDictionary();

        PdfName n = d[StringDecryptor.DecryptString("", 59230)] as PdfName;
        if (n != null)
            d1.Add(StringDecryptor.DecryptString("", 59230), n.Clone());

        PdfName s = d[StringDecryptor.DecryptString("", 61519)] as PdfName;
        if (s != null)
            d1.Add(StringDecryptor.DecryptString("", 61519), s.Clone());

        PdfString t = d[StringDecryptor.DecryptString("", 60985)] as PdfString;
        if (t != null)
            d1.Add(StringDecryptor.DecryptString("", 60985), t.Clone());

        PdfNumber points = d[StringDecryptor.DecryptString("", 62318)] as PdfNumber;
        if (points != null)
            d1.Add(StringDecryptor.DecryptString("", 62318), points.Clone());

        return d1;
    }

    internal PdfDictionary GetDictionary()
    {
        return m_dict;
    }

    internal PageLabel Clone()
    {
        PageLabel cloned = new PageLabel(this._PageIndex, PageLabel.CloneDictionary(this.GetDictionary()));
        return cloned;
    }
}
