using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.ComponentModel;
using Bytescout.BarCodeReader;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal class RegistrySettings
{
    public RegistrySettings()
    {
        string text1;
        text1 = StringTable.agf(19842);
        this.keyPath = text1;
    }

    /// <summary>
    /// The custom name is appended to a fixed prefix, so each name gets its own key.
    /// </summary>
    public RegistrySettings(string text1)
    {
        this.usesCustomPath = true;
        string text2;
        text2 = StringTable.agf(19936);
        string text3;
        text3 = text2 + text1;
        this.keyPath = text3;
    }

    /// <summary>
    /// Each property reads through the cache with a default; setters change only the cache until
    /// SaveToRegistry.
    /// </summary>
    public System.Drawing.Rectangle ScanArea
    {
        get
        {
            string text1;
            System.Drawing.Rectangle rectangle1;
            System.Drawing.Rectangle rectangle2;
            text1 = StringTable.agf(20108);
            rectangle1 = System.Drawing.Rectangle.Empty;
            rectangle2 = this.ReadValue<System.Drawing.Rectangle>(text1, (object)rectangle1);
            return rectangle2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20108);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public bool EnableDebug
    {
        get
        {
            string text1;
            bool flag1;
            bool flag2;
            text1 = StringTable.agf(20220);
            flag1 = false;
            flag2 = this.ReadValue<bool>(text1, (object)flag1);
            return flag2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20220);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public string ExportPath
    {
        get
        {
            string text1;
            string text2;
            string text3;
            text1 = StringTable.agf(20192);
            text2 = "";
            text3 = this.ReadValue<string>(text1, (object)text2);
            return text3;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20192);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    /// <summary>
    /// -1 is the default for both length limits.
    /// </summary>
    public int MinimumLength
    {
        get
        {
            string text1;
            int num1;
            int num2;
            text1 = StringTable.agf(20183);
            num1 = -1;
            num2 = this.ReadValue<int>(text1, (object)num1);
            return num2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20183);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public int MaximumLength
    {
        get
        {
            string text1;
            int num1;
            int num2;
            text1 = StringTable.agf(20189);
            num1 = -1;
            num2 = this.ReadValue<int>(text1, (object)num1);
            return num2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20189);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public Bytescout.BarCodeReader.OrientationType Orientation
    {
        get
        {
            string text1;
            Bytescout.BarCodeReader.OrientationType orientationType1;
            Bytescout.BarCodeReader.OrientationType orientationType2;
            text1 = StringTable.agf(20172);
            // Default orientation and scan area are fixed enum values written as casts.
            orientationType1 = (Bytescout.BarCodeReader.OrientationType)17;
            orientationType2 = this.ReadValue<Bytescout.BarCodeReader.OrientationType>(text1, (object)orientationType1);
            return orientationType2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20172);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public Bytescout.BarCodeReader.ScanAreaType ScanAreaMode
    {
        get
        {
            string text1;
            Bytescout.BarCodeReader.ScanAreaType scanAreaType1;
            Bytescout.BarCodeReader.ScanAreaType scanAreaType2;
            text1 = StringTable.agf(20028);
            scanAreaType1 = (Bytescout.BarCodeReader.ScanAreaType)15;
            scanAreaType2 = this.ReadValue<Bytescout.BarCodeReader.ScanAreaType>(text1, (object)scanAreaType1);
            return scanAreaType2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20028);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public bool ShowProgress
    {
        get
        {
            string text1;
            bool flag1;
            bool flag2;
            text1 = StringTable.agf(20003);
            flag1 = true;
            flag2 = this.ReadValue<bool>(text1, (object)flag1);
            return flag2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20003);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public bool ShowDebugInfo
    {
        get
        {
            string text1;
            bool flag1;
            bool flag2;
            text1 = StringTable.agf(19985);
            flag1 = false;
            flag2 = this.ReadValue<bool>(text1, (object)flag1);
            return flag2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(19985);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    /// <summary>
    /// Both page numbers default to 0.
    /// </summary>
    public int FirstPage
    {
        get
        {
            string text1;
            int num1;
            int num2;
            text1 = StringTable.agf(20086);
            num1 = 0;
            num2 = this.ReadValue<int>(text1, (object)num1);
            return num2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20086);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public int LastPage
    {
        get
        {
            string text1;
            int num1;
            int num2;
            text1 = StringTable.agf(20068);
            num1 = 0;
            num2 = this.ReadValue<int>(text1, (object)num1);
            return num2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20068);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public Bytescout.BarCodeReader.PDFReadingMode PdfReadingMode
    {
        get
        {
            string text1;
            Bytescout.BarCodeReader.PDFReadingMode pDFReadingMode1;
            Bytescout.BarCodeReader.PDFReadingMode pDFReadingMode2;
            text1 = StringTable.agf(20057);
            pDFReadingMode1 = default(Bytescout.BarCodeReader.PDFReadingMode);
            pDFReadingMode2 = this.ReadValue<Bytescout.BarCodeReader.PDFReadingMode>(text1, (object)pDFReadingMode1);
            return pDFReadingMode2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20057);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public bool ReadPdfImages
    {
        get
        {
            string text1;
            bool flag1;
            bool flag2;
            text1 = StringTable.agf(20042);
            flag1 = true;
            flag2 = this.ReadValue<bool>(text1, (object)flag1);
            return flag2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(20042);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    /// <summary>
    /// Default resolution is 300.
    /// </summary>
    public int Resolution
    {
        get
        {
            string text1;
            int num1;
            int num2;
            text1 = StringTable.agf(19900);
            num1 = 300;
            num2 = this.ReadValue<int>(text1, (object)num1);
            return num2;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(19900);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public string TextEncoding
    {
        get
        {
            string text1;
            System.Text.Encoding encoding1;
            string text2;
            text1 = StringTable.agf(19861);
            // The default is the web name of the system's ANSI encoding, so it varies between
            // machines.
            encoding1 = System.Text.Encoding.Default;
            text2 = encoding1.WebName;
            string text3;
            text3 = this.ReadValue<string>(text1, (object)text2);
            return text3;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(19861);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public string LastOpenedFile
    {
        get
        {
            string text1;
            string text2;
            string text3;
            text1 = StringTable.agf(19864);
            text2 = "";
            text3 = this.ReadValue<string>(text1, (object)text2);
            return text3;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(19864);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    public string LastDirectory
    {
        get
        {
            string text1;
            string text2;
            string text3;
            text1 = StringTable.agf(19845);
            text2 = "";
            text3 = this.ReadValue<string>(text1, (object)text2);
            return text3;
        }
        set
        {
            string text1;
            text1 = StringTable.agf(19845);
            this.ValueCache[text1] = (object)value;
            return;
        }
    }

    /// <summary>
    /// Returns the cached value if there is one, else the registry value converted to T, else the
    /// default. A failed conversion caches the default, so the bad registry text is not read again.
    /// </summary>
    public T ReadValue<T>(string text1, object ob1)
    {
        object ob2;
        bool flag1;
        flag1 = this.ValueCache.TryGetValue(text1, out ob2);
        if (flag1)
        {
            // The cast throws if the cache holds a value of another type under this name.
            return (T)ob2;
        }
        string text2;
        // Only string registry values are read; the value must be text as written by
        // SaveToRegistry.
        text2 = (string)Registry.GetValue(StringTable.agf(19917) + this.keyPath, text1, (object)null);
        if (text2 == null)
        {
            // The default is returned but not cached, so the registry is read again on each call
            // until a value is set.
            return (T)ob1;
        }
        System.ComponentModel.TypeConverter typeConverter1;
        // Integer arrays need the custom converter; the standard converter cannot parse the
        // semicolon list.
        if (typeof(T) == typeof(int[]))
        {
            typeConverter1 = new global::BarCodeReader.IntegerArrayConverter();
        }
        else
        {
            typeConverter1 = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
        }
        try
        {
            ob2 = typeConverter1.ConvertFromString(text2);
        }
        catch (System.Exception)
        {
            ob2 = ob1;
        }
        // Add rather than the indexer: the key cannot already be in the cache, because the lookup
        // above failed.
        this.ValueCache.Add(text1, ob2);
        return (T)ob2;
    }

    public void SetCachedValue(string text1, object ob1)
    {
        this.ValueCache[text1] = ob1;
        return;
    }

    /// <summary>
    /// Writes every cached value, including defaults cached after a failed parse; values never read
    /// or set are left unchanged.
    /// </summary>
    public void SaveToRegistry()
    {
        RegistryKey registryKey1;
        // CreateSubKey opens the key or creates it; a null result skips the save silently.
        registryKey1 = Registry.CurrentUser.CreateSubKey(this.keyPath);
        if (registryKey1 != null)
        {
            foreach (KeyValuePair<string, object> kv1 in this.ValueCache)
            {
                string text1;
                if (kv1.Value != null)
                {
                    System.ComponentModel.TypeConverter typeConverter1;
                    if (kv1.Value is int[])
                    {
                        typeConverter1 = new global::BarCodeReader.IntegerArrayConverter();
                    }
                    else
                    {
                        typeConverter1 = System.ComponentModel.TypeDescriptor.GetConverter(kv1.Value);
                    }
                    text1 = typeConverter1.ConvertToString(kv1.Value);
                }
                else
                {
                    // Null is stored as an empty string, which reads back through the converter,
                    // not as the default.
                    text1 = "";
                }
                registryKey1.SetValue(kv1.Key, (object)text1);
            }
            registryKey1.Flush();
        }
    }

    private const string RegistryKeyPath = "Software\\Bytescout\\BarCode Reader";

    private readonly string keyPath;

    public bool usesCustomPath;

    /// <summary>
    /// Public and shared by all properties; SetCachedValue and the setters write to it directly.
    /// </summary>
    public Dictionary<string, object> ValueCache = new Dictionary<string, object>();
}
