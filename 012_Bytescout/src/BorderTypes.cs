/*
 * Models cell border formatting as value objects that can be copied, compared and moved to and
 * from XML. BorderLine pairs one line style with one color. CellBorders groups five such lines
 * (left, right, top, bottom, diagonal) with two diagonal flags. A CellBorders is filled either
 * from a spreadsheet Cell, Column, Row or ExtendedFormat, or from a Border element in XML; each
 * child element of that element constructs a BorderLine from the same reader. Writing mirrors
 * reading: CellBorders emits the Border element and one child per side, and each BorderLine adds
 * its Style attribute and color inside the child that the caller has already opened.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// A helper class to hold border information.
/// </summary>
internal class BorderLine
{
    /// <summary>
    /// Defaults to LineStyle.None. A line with that style is written as an empty element and reads
    /// back with the defaults.
    /// </summary>
    private LineStyle style;
    /// <summary>
    /// Color.Empty means no color was given. The XML reader leaves it that way unless a Color child
    /// yields a non-empty color.
    /// </summary>
    private System.Drawing.Color color;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public BorderLine()
    {
        // The XML constructor starts from this None/Empty pair through this(), so an absent
        // attribute or child keeps these values.
        style = LineStyle.None;
        color = System.Drawing.Color.Empty;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public BorderLine(LineStyle style, System.Drawing.Color color)
    {
        this.style = style;
        this.color = color;
    }

    /// <summary>
    /// Constructor for reading from XML.
    /// </summary>
    public BorderLine(XmlReader reader, NamedColorList namedColors, System.Drawing.Color[] indexedColors)
        : this()
    {
        // The attribute is read while the reader is on the element. An absent Style attribute
        // leaves the None default from this().
        string sty = reader.GetAttribute("Style");

        if (sty != null)
        {
            // Unrecognised names are ignored without an error, so the style stays None. The names
            // match those WriteXml produces, including ThinDashDotDoted, so a written line reads
            // back with the same style.
            switch (sty)
            {
                case "ThinDashDotted": this.style = LineStyle.ThinDashDotted; break;
                case "ThinDashDotDoted": this.style = LineStyle.ThinDashDotDoted; break;
                case "Dashed": this.style = LineStyle.Dashed; break;
                case "Dotted": this.style = LineStyle.Dotted; break;
                case "Double": this.style = LineStyle.Double; break;
                case "Hair": this.style = LineStyle.Hair; break;
                case "Medium": this.style = LineStyle.Medium; break;
                case "MediumDashDotted": this.style = LineStyle.MediumDashDotted; break;
                case "MediumDashDotDotted": this.style = LineStyle.MediumDashDotDotted; break;
                case "MediumDashed": this.style = LineStyle.MediumDashed; break;
                case "None": this.style = LineStyle.None; break;
                case "SlantedMediumDashDotted": this.style = LineStyle.SlantedMediumDashDotted; break;
                case "Thick": this.style = LineStyle.Thick; break;
                case "Thin": this.style = LineStyle.Thin; break;
            }
        }

        // Returns to the element node so that IsEmptyElement and Depth below describe the element
        // itself.
        reader.MoveToElement();

        // A self-closing element has no children. Reading on would consume sibling nodes that
        // belong to the caller's loop.
        if (reader.IsEmptyElement)
            return;

        // Depth of this element. Any later node at this depth or shallower is its end tag or
        // something after it.
        int depth = reader.Depth;

        while (reader.Read())
        {
            // Stops on this element's end tag and leaves the reader there. The next Read in
            // CellBorders' loop then moves past it.
            if (reader.Depth <= depth)
                break;

            // Skips text, whitespace and end tags of nested elements.
            if (!reader.IsStartElement())
                continue;

            // Only Color elements are used, at any depth below this one. If there are several, the
            // last non-empty one wins.
            if (reader.LocalName == "Color")
            {
                System.Drawing.Color cc = XlsxStyleConverter.ReadColorElement(reader, namedColors, indexedColors);
                // A color that resolves to Empty keeps the earlier value instead of clearing it.
                if (cc != System.Drawing.Color.Empty)
                    this.color = cc;
            }
        }
    }

    /// <summary>
    /// Clone this object.
    /// </summary>
    public object Clone()
    {
        // Both fields are value types (an enum and a Color struct), so the copy shares no state
        // with this instance.
        return new BorderLine(style, color);
    }

    /// <summary>
    /// Calculate the hash code of this object.
    /// </summary>
    public override int GetHashCode()
    {
        // Equal style and color always give equal hashes, which keeps this consistent with ==.
        return style.GetHashCode() ^ color.GetHashCode();
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator ==(BorderLine left, BorderLine right)
    {
        // Compare filding by fielding
        bool bothNull = object.ReferenceEquals(left, right);
        // Covers a comparison of an instance with itself and the case where both sides are null.
        if (bothNull) return true;

        // Two lines are equal when both color and style match. The check is by value, not by
        // reference.
        return (left.color == right.color) && (left.style == right.style);
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator !=(BorderLine left, BorderLine right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Compare to another objects of any type.
    /// </summary>
    public override bool Equals(object obj)
    {
        // If parameter is null return false.
        if (obj == null)
        {
            return false;
        }

        // If parameter cannot be cast to my type return false.
        BorderLine p = obj as BorderLine;
        // Casting to object makes this a reference check, so it does not call the overloaded ==
        // recursively.
        if ((object)p == null)
        {
            return false;
        }

        // Return true if the fields match:
        return (this == p);
    }

    public LineStyle LineStyle
    {
        get { return style; }
        set { style = value; }
    }

    public System.Drawing.Color LineColor
    {
        get { return color; }
        set { color = value; }
    }

    public override string ToString()
    {
        // The result is the color's ToString, a colon, then the style name.
        return color.ToString() + ":" + style.ToString();
    }

    /// <summary>
    /// Writes into an element that the caller has already opened (Left, Right and so on in
    /// CellBorders.WriteXml). The caller must open that element before the call and close it after.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {

        LineStyle lineStyle = this.LineStyle;

        // A None line writes nothing and leaves an empty element. Reading that back gives the
        // None/Empty defaults, so None round-trips without a Style attribute.
        if (lineStyle != LineStyle.None)
        {
            string attrVal = String.Empty;

            switch (this.LineStyle)
            {
                case LineStyle.ThinDashDotted: attrVal = "ThinDashDotted"; break;
                case LineStyle.ThinDashDotDoted: attrVal = "ThinDashDotDoted"; break;
                case LineStyle.Dashed: attrVal = "Dashed"; break;
                case LineStyle.Dotted: attrVal = "Dotted"; break;
                case LineStyle.Double: attrVal = "Double"; break;
                case LineStyle.Hair: attrVal = "Hair"; break;
                case LineStyle.Medium: attrVal = "Medium"; break;
                case LineStyle.MediumDashDotted: attrVal = "MediumDashDotted"; break;
                case LineStyle.MediumDashDotDotted: attrVal = "MediumDashDotDotted"; break;
                case LineStyle.MediumDashed: attrVal = "MediumDashed"; break;
                case LineStyle.SlantedMediumDashDotted: attrVal = "SlantedMediumDashDotted"; break;
                case LineStyle.Thick: attrVal = "Thick"; break;
                case LineStyle.Thin: attrVal = "Thin"; break;
            }

            // Must be written before WriteColorElement, because XmlWriter cannot add attributes
            // after child content has started.
            writer.WriteAttributeString("Style", attrVal);

            // The color is written whenever the style is not None, even when it is Color.Empty.
            // What is emitted for Empty depends on WriteColorElement.
            XlsxStyleConverter.WriteColorElement(this.color, writer);
        }
    }
}

/// <summary>
/// A helper class to hold border information.
/// </summary>
internal class CellBorders
{
    /// <summary>
    /// Every constructor here sets all five sides to a BorderLine instance. The property setters
    /// can later replace any of them.
    /// </summary>
    private BorderLine bottomBorder;
    private BorderLine diagonalBorder;
    private BorderLine rightBorder;
    private BorderLine leftBorder;
    private BorderLine topBorder;
    /// <summary>
    /// These two flags are kept separately from diagonalBorder. They are compared, hashed, cloned
    /// and written on their own.
    /// </summary>
    private bool isDiagonalDownLine;
    private bool isDiagonalUpLine;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public CellBorders()
    {
        // Gives five distinct BorderLine instances, so changing one side through its property
        // never changes another side.
        bottomBorder = new BorderLine();
        diagonalBorder = new BorderLine();
        rightBorder = new BorderLine();
        leftBorder = new BorderLine();
        topBorder = new BorderLine();
        isDiagonalDownLine = false;
        isDiagonalUpLine = false;
    }

    /// <summary>
    /// Constructor for a Cell.
    /// </summary>
    public CellBorders(Bytescout.Spreadsheet.Cell cell)
    {
        // Copies each side's style and color into a new BorderLine. Changes made to these objects
        // later do not flow back to the cell.
        this.bottomBorder = new BorderLine(cell.BottomBorderStyle, cell.BottomBorderColor);
        this.diagonalBorder = new BorderLine(cell.DiagonalBorderStyle, cell.DiagonalBorderColor);
        this.rightBorder = new BorderLine(cell.RightBorderStyle, cell.RightBorderColor);
        this.leftBorder = new BorderLine(cell.LeftBorderStyle, cell.LeftBorderColor);
        this.topBorder = new BorderLine(cell.TopBorderStyle, cell.TopBorderColor);
        isDiagonalDownLine = cell.IsDiagonalDownLine;
        isDiagonalUpLine = cell.IsDiagonalUpLine;
    }

    /// <summary>
    /// Constructor for a Column.
    /// </summary>
    public CellBorders(Bytescout.Spreadsheet.Column column)
    {
        this.bottomBorder = new BorderLine(column.BottomBorderStyle, column.BottomBorderColor);
        this.diagonalBorder = new BorderLine(column.DiagonalBorderStyle, column.DiagonalBorderColor);
        this.rightBorder = new BorderLine(column.RightBorderStyle, column.RightBorderColor);
        this.leftBorder = new BorderLine(column.LeftBorderStyle, column.LeftBorderColor);
        this.topBorder = new BorderLine(column.TopBorderStyle, column.TopBorderColor);
        isDiagonalDownLine = column.IsDiagonalDownLine;
        isDiagonalUpLine = column.IsDiagonalUpLine;
    }

    /// <summary>
    /// Constructor for a Row.
    /// </summary>
    public CellBorders(Bytescout.Spreadsheet.Row row)
    {
        this.bottomBorder = new BorderLine(row.BottomBorderStyle, row.BottomBorderColor);
        this.diagonalBorder = new BorderLine(row.DiagonalBorderStyle, row.DiagonalBorderColor);
        this.rightBorder = new BorderLine(row.RightBorderStyle, row.RightBorderColor);
        this.leftBorder = new BorderLine(row.LeftBorderStyle, row.LeftBorderColor);
        this.topBorder = new BorderLine(row.TopBorderStyle, row.TopBorderColor);
        isDiagonalDownLine = row.IsDiagonalDownLine;
        isDiagonalUpLine = row.IsDiagonalUpLine;
    }

    /// <summary>
    /// Constructor for an ExtendedFormat.
    /// </summary>
    public CellBorders(Bytescout.Spreadsheet.ExtendedFormat fmt)
    {
        this.bottomBorder = new BorderLine(fmt.BottomBorderStyle, fmt.BottomBorderColor);
        this.diagonalBorder = new BorderLine(fmt.DiagonalBorderStyle, fmt.DiagonalBorderColor);
        this.rightBorder = new BorderLine(fmt.RightBorderStyle, fmt.RightBorderColor);
        this.leftBorder = new BorderLine(fmt.LeftBorderStyle, fmt.LeftBorderColor);
        this.topBorder = new BorderLine(fmt.TopBorderStyle, fmt.TopBorderColor);
        // ExtendedFormat names its flags DiagonalDown and DiagonalUp. They are stored in the same
        // two fields as the other sources use.
        isDiagonalDownLine = fmt.DiagonalDown;
        isDiagonalUpLine = fmt.DiagonalUp;
    }

    /// <summary>
    /// Constructor for reading from XML.
    /// </summary>
    public CellBorders(NamedColorList namedColors, XmlReader reader, System.Drawing.Color[] indexedColors)
        : this()
    {
        // Attributes are read first, while the reader is still on the Border element. Unknown
        // attribute names are ignored.
        while (reader.MoveToNextAttribute())
        {
            switch (reader.Name)
            {
                case "IsDiagonalDownLine":
                    // The flag is true only when the value exactly equals the string returned by
                    // StringDecoder.Decode. Any other value, including one that differs only in
                    // case, gives false.
                    this.IsDiagonalDown = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
                    break;
                case "IsDiagonalUpLine":
                    this.IsDiagonalUp = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
                    break;
            }
        }

        // Moves back from the last attribute to the element, so IsEmptyElement and Depth are those
        // of Border.
        reader.MoveToElement();

        // A self-closing Border keeps all five default None lines and both flags false.
        if (reader.IsEmptyElement)
            return;

        int depth = reader.Depth;

        while (reader.Read())
        {
            // Ends at Border's end tag. Each BorderLine constructor stops on its own child's end
            // tag, so this loop resumes at the next sibling.
            if (reader.Depth <= depth)
                break;

            if (!reader.IsStartElement())
                continue;

            // Each recognised child replaces the default line with one read from the same reader.
            // If a side appears twice, the last one wins. A missing side keeps its None default.
            switch (reader.LocalName)
            {
                case "Left": this.Left = new BorderLine(reader, namedColors, indexedColors); break;
                case "Right": this.Right = new BorderLine(reader, namedColors, indexedColors); break;
                case "Top": this.Top = new BorderLine(reader, namedColors, indexedColors); break;
                case "Bottom": this.Bottom = new BorderLine(reader, namedColors, indexedColors); break;
                case "Diagonal": this.Diagonal = new BorderLine(reader, namedColors, indexedColors); break;
            }
        }
    }

    /// <summary>
    /// Clone this object.
    /// </summary>
    public object Clone()
    {
        // Starts from the defaults, then replaces every field. As a result, no BorderLine instance
        // is shared with the source.
        CellBorders result = new CellBorders();

        result.bottomBorder = (BorderLine)bottomBorder.Clone();
        result.diagonalBorder = (BorderLine)diagonalBorder.Clone();
        result.rightBorder = (BorderLine)rightBorder.Clone();
        result.leftBorder = (BorderLine)leftBorder.Clone();
        result.topBorder = (BorderLine)topBorder.Clone();
        result.isDiagonalDownLine = isDiagonalDownLine;
        result.isDiagonalUpLine = isDiagonalUpLine;

        return result;
    }

    /// <summary>
    /// Calculate the hash code of this object.
    /// </summary>
    public override int GetHashCode()
    {
        // This is the XOR of all parts, so matching values can cancel out. For example, true
        // hashes to 1 for both flags and 1 ^ 1 = 0, the same result as both false. Equal objects
        // still always hash equally.
        return bottomBorder.GetHashCode()
            ^ diagonalBorder.GetHashCode()
            ^ rightBorder.GetHashCode()
            ^ leftBorder.GetHashCode()
            ^ topBorder.GetHashCode()
            ^ isDiagonalDownLine.GetHashCode()
            ^ isDiagonalUpLine.GetHashCode();
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator ==(CellBorders left, CellBorders right)
    {
        // Compare filding by fielding
        bool bothNull = object.ReferenceEquals(left, right);
        if (bothNull) return true;

        // Uses BorderLine's overloaded == for each side, so sides are compared by style and color
        // rather than by reference.
        return ((left.bottomBorder == right.bottomBorder)
            && (left.diagonalBorder == right.diagonalBorder)
            && (left.rightBorder == right.rightBorder)
            && (left.leftBorder == right.leftBorder)
            && (left.topBorder == right.topBorder)
            && (left.isDiagonalDownLine == right.isDiagonalDownLine)
            && (left.isDiagonalUpLine == right.isDiagonalUpLine));
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator !=(CellBorders left, CellBorders right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Compare to another objects of any type.
    /// </summary>
    public override bool Equals(object obj)
    {
        // If parameter is null return false.
        if (obj == null)
        {
            return false;
        }

        // If parameter cannot be cast to my type return false.
        CellBorders p = obj as CellBorders;
        // Casting to object forces a reference comparison, so the overloaded == is not called
        // here.
        if ((object)p == null)
        {
            return false;
        }

        // Return true if the fields match:
        return (this == p);
    }

    public BorderLine Bottom
    {
        get { return bottomBorder; }
        set { bottomBorder = value; }
    }

    public BorderLine Diagonal
    {
        get { return diagonalBorder; }
        set { diagonalBorder = value; }
    }

    public BorderLine Right
    {
        get { return rightBorder; }
        set { rightBorder = value; }
    }

    public BorderLine Left
    {
        get { return leftBorder; }
        set { leftBorder = value; }
    }

    public BorderLine Top
    {
        get { return topBorder; }
        set { topBorder = value; }
    }

    public bool IsDiagonalDown
    {
        get { return isDiagonalDownLine; }
        set { isDiagonalDownLine = value; }
    }

    public bool IsDiagonalUp
    {
        get { return isDiagonalUpLine; }
        set { isDiagonalUpLine = value; }
    }

    /// <summary>
    /// Writes a complete Border element in the form the XML constructor reads back: two flag
    /// attributes, then Left, Right, Top, Bottom and Diagonal children in that order. Every side is
    /// written, including None sides, which become empty elements.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("Border");
        // BooleanToXml produces the attribute text. On reading, a flag is true only for one
        // specific string, so the two must agree for the flags to round-trip.
        writer.WriteAttributeString("IsDiagonalDownLine", XlsxStyleConverter.BooleanToXml(isDiagonalDownLine)); 
        writer.WriteAttributeString("IsDiagonalUpLine", XlsxStyleConverter.BooleanToXml(isDiagonalUpLine));
        {
            writer.WriteStartElement("Left");
            leftBorder.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Right");
            rightBorder.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Top");
            topBorder.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Bottom");
            bottomBorder.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Diagonal");
            diagonalBorder.WriteXml(writer);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

}
