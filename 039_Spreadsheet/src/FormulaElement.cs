/*
 * Holds one value of a formula group: its kind and its text. The constructor reads the kind from a
 * type attribute and the text from a child element of the reader's current element. WriteFormula
 * goes the other way. It turns a boxed double, string, bool, FORMULAERROR or null into an element
 * with an optional type attribute and an optional text child. FormulaGroup creates these objects
 * while reading and calls WriteFormula for each cell while writing.
 */
using System;
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class FormulaElement
{
    /// <summary>
    /// With these defaults, an element without a type attribute, or one built from a null reader,
    /// is a String with null text.
    /// </summary>
    private CellKind kind=CellKind.String;
    private string text=null;

    public FormulaElement(XmlReader reader)
    {
        // A null reader leaves the defaults in place.
        if (reader == null) return;

        Read(reader);
    }

    public CellKind Kind { get { return kind; } }

    public string Text {get{return text;}}


    private void Read(XmlReader reader)
    {
        string type = reader.GetAttribute(StringTable3.GetString("", 58285));
        if (type != null && type.Length > 0)
        {
            // An unrecognised type name falls back to String instead of failing.
            if (type == StringTable3.GetString("", 58855))
                kind = CellKind.Integer;
            else if (type == StringTable3.GetString("", 58533))
                kind = CellKind.Float;
            else if (type == StringTable3.GetString("", 60448))
                kind = CellKind.Boolean;
            else if (type == StringTable3.GetString("", 62899))
                kind = CellKind.Error;
            else
                kind = CellKind.String;
        }
        // A self-closing element has no children to scan, so it keeps only its kind.
        if (reader.IsEmptyElement)
        {
            return;
        }

        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            // ReadString collects the child's text content. If several matching children exist,
            // the last one is kept.
            if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 60440))
                text = reader.ReadString();
        }
    }

    public static void WriteFormula(XmlWriter writer, object value)
    {
        writer.WriteStartElement(StringTable3.GetString("", 57471));

        string valueText = "";
        // Doubles are written without a type attribute; only their text is emitted.
        if (value is double)
            valueText = value.ToString();
        else if (value is string)
        {
            valueText = value as string;
            writer.WriteAttributeString(StringTable3.GetString("", 62993), StringTable3.GetString("", 62991));
        }
        else if (value is bool)
        {
            valueText = (bool)value ? StringTable3.GetString("", 62863) : StringTable3.GetString("", 59600);
            writer.WriteAttributeString(StringTable3.GetString("", 62993), StringTable3.GetString("", 58615));
        }
        else if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR)
        {
            // The error value is cast to byte so FormulaErrorConverter can look up its text form.
            valueText = FormulaErrorConverter.FormulaErrorToText((byte)value);
            writer.WriteAttributeString(StringTable3.GetString("", 62993), StringTable3.GetString("", 59261));
        }
        else if (value == null)
        {
            valueText = "";
            writer.WriteAttributeString(StringTable3.GetString("", 62993), StringTable3.GetString("", 57566));
        }
        // The text child is left out when the text is empty. This covers null values, empty
        // strings and any type not matched above, and such elements carry only the type attribute,
        // if any.
        if (valueText != null && valueText.Length > 0)
        {
            writer.WriteStartElement(StringTable3.GetString("", 62120));
            writer.WriteString(valueText);
            writer.WriteEndElement();
        }

        writer.WriteEndElement();
    }
}
