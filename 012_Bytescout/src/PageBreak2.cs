/*
 * Holds a name, a numeric id, an optional index and a flag, set either from the attributes of an
 * XML element or passed in directly. WriteXml writes them back as one element. The name and id are
 * always written; the index and flag are written only when set. Reading resets every field first,
 * so an element with missing or unparsable attributes still yields a fully initialised object.
 */
using System;
using System.Xml;

/// <summary>
/// Holds a named entry with an identifier that is read from and written to XML.
/// </summary>
internal class PageBreak2
{
    private bool flag;
    private bool hidden;
    private ushort number;
    private string name;
    private ushort id;
    /// <summary>
    /// -1 means no index. WriteXml then leaves the index attribute out.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Constructor for reading from XML.
    /// </summary>
    public PageBreak2(StyleSheet styleSheet, XmlReader reader)
    {
        // All state comes from the element's attributes. The reader is left positioned on the
        // element.
        ReadXml(styleSheet, reader);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public PageBreak2(string name, ushort id, int index)
    {
        this.name = name;
        this.id = id;
        this.index = index;
        this.flag = false;
        this.hidden = false;
    }

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public ushort Id
    {
        get { return id; }
        set { id = value; }
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60067), 59640));

        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134), name);
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57407), 58017), id.ToString());

        // Only a non-negative index is written, so -1 round-trips as an absent attribute.
        if (index > -1)
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58857), 60685), index.ToString());

        // Written only when true, so an absent attribute reads back as false.
        if (flag)
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62440), 58005), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));

        writer.WriteEndElement();
    }

    private void ReadXml(StyleSheet styleSheet, XmlReader reader)
    {
        // Resets every field so that attributes missing from the element leave known defaults.
        // Without this, the field initializer for index would be the only default.
        index = -1;
        flag = false;
        hidden = false;
        name = "";
        id = 0;

        while (reader.MoveToNextAttribute())
        {
            // Each attribute is parsed inside its own try block. If ushort.Parse throws, for
            // example on "70000" or on text, only that attribute is skipped and its field keeps
            // the value set above.
            try
            {
                string attrName = reader.Name;

                if (attrName == null)
                    continue;

                if (attrName == StringDecoder.Decode(XorHelper.XorString("", 58857), 60685))
                    index = ushort.Parse(reader.Value);
                else if (attrName == StringDecoder.Decode(XorHelper.XorString("", 62440), 58005))
                    flag = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568)) || (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 57490), 58692));
                else if (attrName == "Hidden")
                    hidden = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568)) || (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 57490), 58692));
                else if (attrName == StringDecoder.Decode(XorHelper.XorString("", 63343), 62850))
                    number = ushort.Parse(reader.Value);
                else if (attrName == StringDecoder.Decode(XorHelper.XorString("", 59102), 61134))
                    name = reader.Value;
                else if (attrName == StringDecoder.Decode(XorHelper.XorString("", 57407), 58017))
                    id = ushort.Parse(reader.Value);
            }
            catch (Exception)
            {
            }
        }

        // Returns the reader from the last attribute to the element so the caller can continue
        // from there.
        reader.MoveToElement();
    }
}
