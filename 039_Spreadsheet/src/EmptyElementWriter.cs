/*
 * Writes a c:crosses element with no attributes and no children into whatever element is currently
 * open.
 */
using Bytescout.Spreadsheet.BaseClasses;
using System.Xml;

internal class EmptyElementWriter {
    public void WriteEmptyElement(XmlWriter writer) {
        writer.WriteStartElement("c:crosses");
        writer.WriteEndElement();
    }
}
