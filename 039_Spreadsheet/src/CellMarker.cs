using System;
using System.Linq;
using System.Xml;
using System.Globalization;

/// <summary>
/// Class holds a cell marker: column and row read from attributes
/// </summary>
internal class CellMarker
{
    /// <summary>
    /// Column of the marker
    /// </summary>
    private int _id = -1;
    /// <summary>
    /// Row of the marker
    /// </summary>
    private int _oId = -1;

    /// <summary>
    /// Create object from XmlReader.
    /// Reads the attributes of the current element
    /// </summary>
    /// <param name="textr">XmlReader object</param>
    public CellMarker(XmlReader textr)
    {
        while (textr.MoveToNextAttribute())
        {
            switch (textr.Name)
            {
                case "name":
                    _id = Int32.Parse(textr.Value, CultureInfo.InvariantCulture);
                    break;
                case "id":
                    _oId = Int32.Parse(textr.Value, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    /// <summary>
    /// Column of the marker
    /// </summary>
    public int Column
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// Row of the marker
    /// </summary>
    public int Row
    {
        get { return _oId; }
        set { _oId = value; }
    }
}
