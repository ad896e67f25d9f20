/*
 * Collects the values nested under a group element, along with two unsigned index attributes that
 * default to 1. Read walks the children and wraps each matching one in a FormulaElement, which the
 * indexer and FormulaCount expose. WriteFormulaGroup writes a CellBlock back out, giving its row
 * and column counts as MaxRow + 1 and MaxColumn + 1, followed by one element per cell.
 */
using System.Collections;
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class FormulaGroup
{
    private System.Collections.ArrayList elements=null;
    /// <summary>
    /// Both indexes stay 1 when their attributes are absent or empty. uint.Parse throws on text
    /// that is not a non-negative integer.
    /// </summary>
    private uint firstIndex = 1;
    private uint lastIndex= 1;

    public FormulaGroup(XmlReader reader)
    {
        elements = new ArrayList();
        // The list is created before the null check, so a group built without a reader reports
        // FormulaCount 0.
        if (reader == null) return;

        Read(reader);
    }
    public uint FirstIndex { get { return firstIndex; } }
    public uint LastIndex { get { return lastIndex; } }
    public FormulaElement this[int index]
    {
        get{ return (FormulaElement)elements[index]; } 
    }

    public int FormulaCount
    {
        get {return elements.Count; }
    }
   
    private void Read(XmlReader reader)
    {
        string firstValue = reader.GetAttribute(StringTable3.GetString("", 61585));
        if (firstValue != null && firstValue.Length > 0) firstIndex = uint.Parse(firstValue);

        string lastValue = reader.GetAttribute(StringTable3.GetString("", 62133));
        if (lastValue != null && lastValue.Length > 0) lastIndex = uint.Parse(lastValue);

        if (reader.IsEmptyElement)
        {
            return;
        }

        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 59709))
                elements.Add(new FormulaElement(reader));
        }
    }
    public static void WriteFormulaGroup(XmlWriter writer, CellBlock block)
    {
        writer.WriteStartElement(StringTable3.GetString("", 58441));

        uint rows = (uint)(block.MaxRow + 1);
        // A count of 1 matches the read-side default, so it is left out. For example, MaxRow 0
        // gives rows 1 and no attribute, while MaxRow 2 gives rows 3 and writes the attribute.
        if (rows != 1) writer.WriteAttributeString(StringTable3.GetString("", 59095), rows.ToString());

        uint columns = (uint)(block.MaxColumn + 1);
        if (columns != 1) writer.WriteAttributeString(StringTable3.GetString("", 58817), columns.ToString());

        // Cells are written in array order, and a null Cells array yields an empty group element.
        if (block.Cells != null)
            for (int i = 0; i < block.Cells.Length; ++i)
            {
                FormulaElement.WriteFormula(writer, block.Cells[i]);
            }

        writer.WriteEndElement();
    }
}
