/*
 * Parses a small XML description of a sheet and keeps the sheet name together with the raw bytes
 * of the part it points to. The constructor finds the root element by local name, then hands each
 * matching child element to a helper that consumes its subtree. The reference helper resolves the
 * id through the workbook part's relationships, combines the target with the workbook part's
 * directory, and reads the whole stream into Data, recording PartPath and RelationId.
 * ParseSheetNumber then derives a number from the file name in PartPath.
 */
using ClassLibrary;
using System.IO;
using System.Xml;

internal class SheetPart
{
    public string XmlText
    {
        get { return _xmlText; }
    }

    public byte[] Data
    {
        get { return _data; }
    }

    public string PartPath
    {
        get { return _partPath; }
    }

    public string RelationId
    {
        get { return _relationId; }
        set { _relationId = value; }
    }

    public string SheetName
    {
        get { return _sheetName; }
        set { _sheetName = value; }
    }

    private string _xmlText = null;
    private byte[] _data = null;
    private string _partPath = null;
    private string _relationId = null;
    private string _sheetName = null;

    public SheetPart(PackageContext _context, string _xml)
    {
        _xmlText = _xml;
        XmlTextReader _reader = new XmlTextReader(new StringReader(_xmlText));
        _reader.XmlResolver = null;
        if (!_reader.IsEmptyElement)
        {
            while (_reader.Read())
            {
                // The root is matched by local name only, so any namespace prefix is accepted.
                if (_reader.IsStartElement() && _reader.LocalName == ObfuscatedStrings.sheetPartRoot)
                {
                    int _depth = _reader.Depth;
                    // Each nested loop stops when the reader returns to the starting depth, that
                    // is, at the element's end tag. The helpers consume their own subtrees, so
                    // scanning resumes after them.
                    while (_reader.Read() && _reader.Depth > _depth)
                    {
                        if (_reader.IsStartElement())
                        {
                            switch (_reader.LocalName)
                            {
                                case ObfuscatedStrings.sheetPartReferences:
                                    ReadPartReference(_context, _reader);
                                    break;
                                case ObfuscatedStrings.sheetPartProperties:
                                    ReadSheetProperties(_reader);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        _reader.Close();
    }

    /// <summary>
    /// Takes everything from the first digit to the end of the file name without extension; for
    /// example, "sheet12.xml" gives "sheet12", the first digit is at index 5, and the result is 12.
    /// A name with no digit returns -1.
    /// </summary>
    public int ParseSheetNumber()
    {
        string _name = Path.GetFileNameWithoutExtension(_partPath);
        int _start = -1;
        for (int i = 0; i < _name.Length; i++)
        {
            if (char.IsDigit(_name[i]))
            {
                _start = i;
                break;
            }
        }
        if (_start == -1)
            return -1;
        return int.Parse(_name.Substring(_start));
    }

    private void ReadPartReference(PackageContext _context, XmlReader _reader)
    {
        if (!_reader.IsEmptyElement)
        {
            int _depth = _reader.Depth;
            while (_reader.Read() && _reader.Depth > _depth)
            {
                if (_reader.IsStartElement() && _reader.LocalName == ObfuscatedStrings.sheetPartReference)
                {
                    string _id = _reader.GetAttribute(ObfuscatedStrings.sheetPartReferenceId);
                    if (_id != null)
                    {
                        // Elements without the id attribute are skipped. If there are several
                        // reference elements, each one overwrites Data, PartPath and RelationId,
                        // so the last one wins.
                        FormatInfo _relationship = _context.WorkbookPart.Relationships[_id];
                        string _path = StyleConverter.CombineRelativePath(_context.WorkbookPart.PartDirectory, _relationship.Target);
                        Stream _stream = _context.OpenPart(_path);
                        // The buffer is sized to the full stream length, which is cast to int for
                        // the Read call.
                        _data = new byte[_stream.Length];
                        _stream.Read(_data, 0, (int)_stream.Length);
                        _partPath = _path;
                        _relationId = _id;
                    }
                }
            }
        }
    }

    private void ReadSheetProperties(XmlReader _reader)
    {
        if (!_reader.IsEmptyElement)
        {
            int _depth = _reader.Depth;
            while (_reader.Read() && _reader.Depth > _depth)
            {
                if (_reader.IsStartElement() && _reader.LocalName == ObfuscatedStrings.sheetPartNameElement)
                {
                    // The last matching name element wins. GetAttribute gives null when the
                    // attribute is absent, which replaces any name read earlier.
                    _sheetName = _reader.GetAttribute(ObfuscatedStrings.sheetPartNameAttribute);
                }
            }
        }
    }
}
