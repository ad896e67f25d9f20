using System.Xml;
using Bytescout.Spreadsheet.Charts;

/// <summary>
/// Extent of a chart shape, written beside its ChartOffset.
/// </summary>
internal class ChartLayout
{
    private long extentX;
    private long extentY;

    public ChartLayout(Chart chart)
    {
        extentX = 0;
        extentY = 0;
    }

    public void epl(XmlWriter xw)
    {
        xw.WriteStartElement("a:ext");
        xw.WriteAttributeString("cx", extentX.ToString());
        xw.WriteAttributeString("cy", extentY.ToString());
        xw.WriteEndElement();
    }
}
