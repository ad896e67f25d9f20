/*
 * Keeps application settings as typed properties backed by a name-keyed cache that mirrors string
 * values in the Windows registry. A getter calls ReadValue, which returns a cached value if
 * present; otherwise it reads the registry string, converts it with a TypeConverter and caches it.
 * A setter only writes the cache. Nothing reaches the registry until SaveToRegistry writes every
 * cached entry back as text, so changes are lost unless it is called. Once a value is cached,
 * later registry changes are not seen by this instance.
 */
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
        this.keyPath = StringTable.agf(19842);
    }

    public RegistrySettings(string customName)
    {
        this.usesCustomPath = true;
        // The custom name is appended to a string-table prefix, giving a separate key for each
        // name.
        this.keyPath = StringTable.agf(19936) + customName;
    }

    /// <summary>
    /// Every property below follows this pattern: the getter passes its value name and a default to
    /// ReadValue, and the setter only replaces the cached entry.
    /// </summary>
    public System.Drawing.Rectangle ScanArea
    {
        get
        {
            return this.ReadValue<System.Drawing.Rectangle>(StringTable.agf(20108), System.Drawing.Rectangle.Empty);
        }
        set
        {
            this.ValueCache[StringTable.agf(20108)] = value;
        }
    }

    public bool EnableDebug
    {
        get
        {
            return this.ReadValue<bool>(StringTable.agf(20220), false);
        }
        set
        {
            this.ValueCache[StringTable.agf(20220)] = value;
        }
    }

    public string ExportPath
    {
        get
        {
            return this.ReadValue<string>(StringTable.agf(20192), "");
        }
        set
        {
            this.ValueCache[StringTable.agf(20192)] = value;
        }
    }

    public int MinimumLength
    {
        get
        {
            return this.ReadValue<int>(StringTable.agf(20183), -1);
        }
        set
        {
            this.ValueCache[StringTable.agf(20183)] = value;
        }
    }

    public int MaximumLength
    {
        get
        {
            return this.ReadValue<int>(StringTable.agf(20189), -1);
        }
        set
        {
            this.ValueCache[StringTable.agf(20189)] = value;
        }
    }

    public Bytescout.BarCodeReader.OrientationType Orientation
    {
        get
        {
            return this.ReadValue<Bytescout.BarCodeReader.OrientationType>(StringTable.agf(20172), (Bytescout.BarCodeReader.OrientationType)17);
        }
        set
        {
            this.ValueCache[StringTable.agf(20172)] = value;
        }
    }

    public Bytescout.BarCodeReader.ScanAreaType ScanAreaMode
    {
        get
        {
            return this.ReadValue<Bytescout.BarCodeReader.ScanAreaType>(StringTable.agf(20028), (Bytescout.BarCodeReader.ScanAreaType)15);
        }
        set
        {
            this.ValueCache[StringTable.agf(20028)] = value;
        }
    }

    public bool ShowProgress
    {
        get
        {
            return this.ReadValue<bool>(StringTable.agf(20003), true);
        }
        set
        {
            this.ValueCache[StringTable.agf(20003)] = value;
        }
    }

    public bool ShowDebugInfo
    {
        get
        {
            return this.ReadValue<bool>(StringTable.agf(19985), false);
        }
        set
        {
            this.ValueCache[StringTable.agf(19985)] = value;
        }
    }

    public int FirstPage
    {
        get
        {
            return this.ReadValue<int>(StringTable.agf(20086), 0);
        }
        set
        {
            this.ValueCache[StringTable.agf(20086)] = value;
        }
    }

    public int LastPage
    {
        get
        {
            return this.ReadValue<int>(StringTable.agf(20068), 0);
        }
        set
        {
            this.ValueCache[StringTable.agf(20068)] = value;
        }
    }

    public Bytescout.BarCodeReader.PDFReadingMode PdfReadingMode
    {
        get
        {
            return this.ReadValue<Bytescout.BarCodeReader.PDFReadingMode>(StringTable.agf(20057), default(Bytescout.BarCodeReader.PDFReadingMode));
        }
        set
        {
            this.ValueCache[StringTable.agf(20057)] = value;
        }
    }

    public bool ReadPdfImages
    {
        get
        {
            return this.ReadValue<bool>(StringTable.agf(20042), true);
        }
        set
        {
            this.ValueCache[StringTable.agf(20042)] = value;
        }
    }

    public int Resolution
    {
        get
        {
            return this.ReadValue<int>(StringTable.agf(19900), 300);
        }
        set
        {
            this.ValueCache[StringTable.agf(19900)] = value;
        }
    }

    public string TextEncoding
    {
        get
        {
            // Defaults to the web name of Encoding.Default in the running process.
            return this.ReadValue<string>(StringTable.agf(19861), System.Text.Encoding.Default.WebName);
        }
        set
        {
            this.ValueCache[StringTable.agf(19861)] = value;
        }
    }

    public string LastOpenedFile
    {
        get
        {
            return this.ReadValue<string>(StringTable.agf(19864), "");
        }
        set
        {
            this.ValueCache[StringTable.agf(19864)] = value;
        }
    }

    public string LastDirectory
    {
        get
        {
            return this.ReadValue<string>(StringTable.agf(19845), "");
        }
        set
        {
            this.ValueCache[StringTable.agf(19845)] = value;
        }
    }

    /// <summary>
    /// defaultValue and every cached value are unboxed with (T), so they must be exactly of type T;
    /// for example, an int stored under a bool setting's name would throw here.
    /// </summary>
    public T ReadValue<T>(string valueName, object defaultValue)
    {
        object value;
        if (this.ValueCache.TryGetValue(valueName, out value))
        {
            return (T)value;
        }
        string text;
        // Registry.GetValue needs a full key name starting with a root hive, which the
        // string-table prefix supplies. It returns null when the key or the value is absent, and
        // then the default is returned without being cached.
        text = (string)Registry.GetValue(StringTable.agf(19917) + this.keyPath, valueName, null);
        if (text == null)
        {
            return (T)defaultValue;
        }
        System.ComponentModel.TypeConverter converter;
        if (typeof(T) == typeof(int[]))
        {
            converter = new global::BarCodeReader.IntegerArrayConverter();
        }
        else
        {
            converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
        }
        // A registry string the converter cannot parse, such as "abc" for an int setting, is
        // replaced by the default, and that default is cached and written back on the next save.
        try
        {
            value = converter.ConvertFromString(text);
        }
        catch (System.Exception)
        {
            value = defaultValue;
        }
        // Add cannot meet an existing key here because the TryGetValue above found none for this
        // name.
        this.ValueCache.Add(valueName, value);
        return (T)value;
    }

    public void SetCachedValue(string valueName, object value)
    {
        this.ValueCache[valueName] = value;
    }

    public void SaveToRegistry()
    {
        RegistryKey key;
        // Writes under the current user hive at keyPath, creating the key if needed; if
        // CreateSubKey returns null, nothing is saved.
        key = Registry.CurrentUser.CreateSubKey(this.keyPath);
        if (key != null)
        {
            foreach (KeyValuePair<string, object> entry in this.ValueCache)
            {
                string text;
                if (entry.Value != null)
                {
                    System.ComponentModel.TypeConverter converter;
                    if (entry.Value is int[])
                    {
                        converter = new global::BarCodeReader.IntegerArrayConverter();
                    }
                    else
                    {
                        converter = System.ComponentModel.TypeDescriptor.GetConverter(entry.Value);
                    }
                    // Each value becomes text through the converter for its runtime type: an int
                    // 300 becomes "300", and an int[] goes through IntegerArrayConverter.
                    // ReadValue reverses this using the getter's type.
                    text = converter.ConvertToString(entry.Value);
                }
                else
                {
                    // A null entry is stored as an empty string, which a later read passes to the
                    // converter like any other text.
                    text = "";
                }
                key.SetValue(entry.Key, text);
            }
            key.Flush();
        }
    }

    private const string RegistryKeyPath = "Software\\Bytescout\\BarCode Reader";

    private readonly string keyPath;

    public bool usesCustomPath;

    /// <summary>
    /// Shared by every getter, setter, SetCachedValue and SaveToRegistry, this holds boxed values
    /// keyed by registry value name.
    /// </summary>
    public Dictionary<string, object> ValueCache = new Dictionary<string, object>();
}
