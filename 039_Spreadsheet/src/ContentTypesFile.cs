/*
 * Holds a package's content-type table as two string maps, defaults keyed by extension and
 * overrides keyed by part path, and reads or writes it as XML. The context constructor loads the
 * table from the package stream named by the static Name, while the parameterless one starts
 * empty. Lookups search overrides by content type and return paths without a leading '/', and
 * GetBaseDirectory and GetIndexedPath build on the override found for one fixed content type.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

internal class ContentTypesFile
{
    private StringMap _defaults = null;
    private StringMap _overrides = null;

    public ContentTypesFile()
    {
        _defaults = new StringMap();
        _overrides = new StringMap();
    }

    public ContentTypesFile(PackageContext context)
    {
        _defaults = new StringMap();
        _overrides = new StringMap();
        // Read wraps this stream in a reader that is closed in a finally block, even when parsing
        // fails.
        Stream stream = context.GetStream(_name);
        Read(stream);
    }

    public void AddDefault(string extension, string contentType)
    {
        // The first content type registered for an extension wins; later calls for the same
        // extension are ignored.
        if (!_defaults.ContainsKey(extension))
        {
            _defaults.Add(extension, contentType);
        }
    }

    public void AddOverride(string partName, string contentType)
    {
        string path = partName;
        // Part names lacking the fixed prefix get it added, so a name already carrying it is not
        // doubled.
        if (!partName.StartsWith(StringTable3.GetString("", 62630)))
        {
            path = StringTable3.GetString("", 62630) + partName;
        }
        _overrides.Add(path, contentType);
    }

    public string GetOverride(string contentType)
    {
        if (_overrides.ContainsValue(contentType))
        {
            string path = _overrides.GetKeyByValue(contentType);
            if (path != null)
            {
                // A leading '/' is cut, so '/a/b.xml' is returned as 'a/b.xml'; an unmatched
                // content type returns null.
                return path[0] == '/' ? path.Substring(1) : path;
            }
        }
        return null;
    }

    public List<string> GetOverrideList(string contentType)
    {
        if (_overrides.ContainsValue(contentType))
        {
            List<string> paths = _overrides.GetKeysByValue(contentType);
            if (paths != null)
            {
                // Each path in the returned list is trimmed in place the same way as in
                // GetOverride.
                for (int i = 0; i < paths.Count; i++)
                {
                    if (paths[i][0] == '/')
                    {
                        paths[i] = paths[i].Substring(1);
                    }
                }
                return paths;
            }
        }
        return null;
    }

    public string GetBaseDirectory()
    {
        string mainPart = GetOverride(StringTable3.GetString("", 62659));
        // The result is the override path cut before the last occurrence of a fixed separator
        // string, so the separator itself is excluded.
        return mainPart.Substring(0, mainPart.LastIndexOf(StringTable3.GetString("", 58013)));
    }

    public string GetIndexedPath(int index)
    {
        string baseDirectory = GetBaseDirectory();
        // The path joins the base directory, a fixed prefix, the decimal index and a fixed suffix
        // in that order.
        return baseDirectory + StringTable3.GetString("", 63634) + index.ToString() + StringTable3.GetString("", 59352);
    }

    public static string Name
    {
        get
        {
            return _name;
        }
    }

    public void WriteXml(XmlWriter writer)
    {
        string namespaceUri = StringTable3.GetString("", 61753);
        // Passing true writes standalone="yes" in the XML declaration.
        writer.WriteStartDocument(true);
        writer.WriteStartElement(StringTable3.GetString("", 60713), namespaceUri);
        for (int i = 0; i < _defaults.Count; i++)
        {
            // The integer indexer supplies the key, which the string indexer then maps to its
            // content type; all defaults are written before any override.
            string extension = _defaults[i];
            writer.WriteStartElement(StringTable3.GetString("", 58869), namespaceUri);
            writer.WriteAttributeString(StringTable3.GetString("", 60879), extension);
            writer.WriteAttributeString(StringTable3.GetString("", 59679), _defaults[extension]);
            writer.WriteEndElement();
        }
        for (int i = 0; i < _overrides.Count; i++)
        {
            string partName = _overrides[i];
            writer.WriteStartElement(StringTable3.GetString("", 61395), namespaceUri);
            writer.WriteAttributeString(StringTable3.GetString("", 60733), partName);
            writer.WriteAttributeString(StringTable3.GetString("", 59679), _overrides[partName]);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    private void Read(Stream stream)
    {
        XmlTextReader reader = new XmlTextReader(stream);
        reader.DtdProcessing = DtdProcessing.Ignore;
        try
        {
            while (reader.Read())
            {
                // Only the children of a matching root element are scanned; everything outside it
                // is skipped.
                if (!reader.IsStartElement() || reader.LocalName != StringTable3.GetString("", 61096))
                {
                    continue;
                }
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (!reader.IsStartElement())
                    {
                        continue;
                    }
                    if (reader.LocalName == StringTable3.GetString("", 63123))
                    {
                        string extension = reader.GetAttribute(StringTable3.GetString("", 63343));
                        string contentType = reader.GetAttribute(StringTable3.GetString("", 60435));
                        // A default entry whose extension and content type match fixed values is
                        // stored as an override under a fixed part name instead of as a default.
                        if (extension == StringTable3.GetString("", 59675)
                            && (contentType == StringTable3.GetString("", 58628) || contentType == StringTable3.GetString("", 60416)))
                        {
                            _overrides.Add(StringTable3.GetString("", 60724), contentType);
                        }
                        else
                        {
                            // Unlike AddDefault, this adds without a duplicate check, so a
                            // repeated extension is left to StringMap.Add.
                            _defaults.Add(extension, contentType);
                        }
                    }
                    else if (reader.LocalName == StringTable3.GetString("", 61880))
                    {
                        string partName = reader.GetAttribute(StringTable3.GetString("", 61265));
                        string contentType = reader.GetAttribute(StringTable3.GetString("", 60435));
                        // Part names are stored exactly as read, without the prefix check that
                        // AddOverride applies.
                        _overrides.Add(partName, contentType);
                    }
                }
            }
        }
        finally
        {
            reader.Close();
        }
    }

    private static string _name = StringTable3.GetString("", 60687);
}
