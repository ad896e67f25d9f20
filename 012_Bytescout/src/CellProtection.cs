/// <summary>
/// A helper class to hold properties of cell protection.
/// </summary>
internal class CellProtection
{
    private bool hidden;
    private bool locked = true;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public CellProtection()
        : this(false, true)
    { }

    /// <summary>
    /// Constructor for a Cell.
    /// </summary>
    public CellProtection(Bytescout.Spreadsheet.Cell cell)
        : this(cell.HiddenFormula, cell.Locked)
    { }

    /// <summary>
    /// Constructor for a Column.
    /// </summary>
    public CellProtection(Bytescout.Spreadsheet.Column column)
        : this(column.HiddenFormula, column.Locked)
    { }

    /// <summary>
    /// Constructor for a Row.
    /// </summary>
    public CellProtection(Bytescout.Spreadsheet.Row row)
        : this(row.HiddenFormula, row.Locked)
    { }

    /// <summary>
    /// Constructor for an ExtendedFormat.
    /// </summary>
    public CellProtection(Bytescout.Spreadsheet.ExtendedFormat fmt)
        : this(fmt.IsHidden, fmt.IsLocked)
    { }

    /// <summary>
    /// Constructor for a bool, bool.
    /// </summary>
    public CellProtection(bool hidden, bool locked)
    {
        this.hidden = hidden;
        this.locked = locked;
    }

    /// <summary>
    /// Constructor for reading from XML.
    /// </summary>
    public CellProtection(System.Xml.XmlReader reader)
    {
        while (reader.MoveToNextAttribute())
        {
            switch (reader.Name)
            {
                case "Hidden":
                    this.hidden = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
                    break;
                case "Locked":
                    this.locked = (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
                    break;
            }
        }

        reader.MoveToElement();
    }

    /// <summary>
    /// Clone this object.
    /// </summary>
    public object Clone()
    {
        return new CellProtection(hidden, locked);
    }

    /// <summary>
    /// Calculate the hash code of this object.
    /// </summary>
    public override int GetHashCode()
    {
        return (hidden.GetHashCode() ^ locked.GetHashCode());
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator ==(CellProtection left, CellProtection right)
    {
        // Compare filding by fielding
        bool bothNull = object.ReferenceEquals(left, right);
        if (bothNull) return true;

        return ((left.hidden == right.hidden)
            && (left.locked == right.locked));
    }

    /// <summary>
    /// Compare two objects of the same type.
    /// </summary>
    public static bool operator !=(CellProtection left, CellProtection right)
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
        CellProtection p = obj as CellProtection;
        if ((object)p == null)
        {
            return false;
        }

        // Return true if the fields match:
        return (this == p);
    }

    public bool HiddenFormula
    {
        get { return hidden; }
        set { hidden = value; }
    }

    public bool Locked
    {
        get { return locked; }
        set { locked = value; }
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        writer.WriteStartElement("Protection");

        writer.WriteAttributeString("Hidden", XlsxStyleConverter.BooleanToXml(hidden));
        writer.WriteAttributeString("Locked", XlsxStyleConverter.BooleanToXml(locked));

        writer.WriteEndElement();
    }
}
