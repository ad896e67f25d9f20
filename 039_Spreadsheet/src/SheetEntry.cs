/*
 * Holds a name, a numeric id, a position value and two flags, and reads or writes them as
 * attributes of one XML element. An instance is built either from an XmlReader, which copies
 * matching attributes into the fields, or directly from values. WriteXml always writes the name
 * and id. It writes the position only when it is zero or more, and the first flag only when it is
 * set.
 */
using System;
using System.Xml;

internal class SheetEntry
{
    public SheetEntry(StyleSheetPart a, XmlReader xmlReader)
    {
        ReadXml(a, xmlReader);
    }

    /// <summary>
    /// Both flags start false. A lockPosition of -1 or lower means WriteXml writes no position
    /// attribute.
    /// </summary>
    public SheetEntry(string name, ushort sheetId, int lockPosition)
    {
        _name = name; _sheetId = sheetId;

        _lockPosition = lockPosition;
        _isFlagged = false; _isSecondaryFlagged = false;
    }

    private bool _isFlagged;
    private bool _isSecondaryFlagged;
    private ushort _reservedId;
    private string _name;
    private ushort _sheetId;
    /// <summary>
    /// -1 marks the position as not set, and WriteXml skips the attribute while the value is below
    /// zero.
    /// </summary>
    private int _lockPosition = -1;

    public string Name { get { return _name; } set { _name = value; } }
    public ushort SheetId { get { return _sheetId; } set { _sheetId = value; } }

    public void WriteXml(System.Xml.XmlWriter xmlWriter)
    {
        xmlWriter.WriteStartElement(StringTable3.GetString("", 58948));
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 61122), _name);
        xmlWriter.WriteAttributeString(StringTable3.GetString("", 62703), _sheetId.ToString());

        if (_lockPosition > -1)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 60642), _lockPosition.ToString());
        if (_isFlagged)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 61945), StringTable3.GetString("", 57846));
        xmlWriter.WriteEndElement();
    }
    #region Private Functions

    /// <summary>
    /// All fields are reset first, so an attribute missing from the element leaves its field at -1,
    /// false, empty or 0.
    /// </summary>
    private void ReadXml(StyleSheetPart a, System.Xml.XmlReader xmlReader)
    {
        _lockPosition = -1;
        _isFlagged = false; _isSecondaryFlagged = false;
        _name = ""; _sheetId = 0;
        while (xmlReader.MoveToNextAttribute())
        {
            string keyStr;
            // The try sits inside the loop, so a value that fails to parse is ignored on its own.
            // For example, "abc" or "70000" for a ushort field leaves that field at its reset
            // default, and the loop moves on to the next attribute.
            try
            {
                keyStr = xmlReader.Name;
                if (keyStr == StringTable3.GetString("", 57792))
                {
                    // Parsed as ushort, so only 0 to 65535 is accepted. A negative value fails,
                    // and _lockPosition stays -1.
                    _lockPosition = ushort.Parse(xmlReader.Value);
                }
                else if (keyStr == StringTable3.GetString("", 61697))
                {
                    // The flag is true when the value equals either of two strings, and false for
                    // any other value.
                    _isFlagged = (xmlReader.Value == StringTable3.GetString("", 60994) || xmlReader.Value == StringTable3.GetString("", 57782));
                }
                else if (keyStr == StringTable3.GetString("", 58433))
                {
                    _isSecondaryFlagged = (xmlReader.Value == StringTable3.GetString("", 60994) || xmlReader.Value == StringTable3.GetString("", 57782));
                }
                else if (keyStr == StringTable3.GetString("", 58176))
                {
                    _reservedId = ushort.Parse(xmlReader.Value);
                }
                else if (keyStr == StringTable3.GetString("", 62006))
                {
                    _name = xmlReader.Value;
                }
                else if (keyStr == StringTable3.GetString("", 59147))
                {
                    _sheetId = ushort.Parse(xmlReader.Value);
                }
            }
            catch (Exception)
            {
            }
        }
        // Leaves the caller's reader back on the element after the attribute walk.
        xmlReader.MoveToElement();
    }

    #endregion
}
