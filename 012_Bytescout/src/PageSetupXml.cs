/*
 * Moves a worksheet's header and footer text between a headerFooter XML element and its PageSetup.
 * Reading puts evenFooter text into Header and evenHeader text into Footer, and writing uses the
 * same pairing, so each value goes back to the element it came from.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class PageSetupXml {
	// Methods
	public static void ReadPageSetup(XmlReader reader, Worksheet worksheet) {
		reader.MoveToElement();
		bool isEmptyElement = reader.IsEmptyElement;
		if (isEmptyElement) {
			return;
		}
		int depth = reader.Depth;
		// Only nodes deeper than the start element are visited, so the loop ends at its end tag
		// and unknown children are passed over.
		while (reader.Read() && (reader.Depth > depth)) {
			if (reader.IsStartElement()) {
				string localName = reader.LocalName;
				if (!(localName == "evenFooter")) {
					if (localName == "evenHeader") {
						worksheet.PageSetup.Footer = reader.ReadString();
					}
				}
				else {
					worksheet.PageSetup.Header = reader.ReadString();
				}
			}
		}
	}

	public static void WritePageSetup(XmlWriter writer, PageSetup pageSetup) {
		writer.WriteStartElement("headerFooter");
		writer.WriteAttributeString("alignWithMargins", "0");
		// An empty header or footer writes no child element, which can leave headerFooter with no
		// children.
		if (pageSetup.Header != string.Empty) {
			writer.WriteStartElement("evenFooter");
			writer.WriteString(pageSetup.Header);
			writer.WriteEndElement();
		}
		if (pageSetup.Footer != string.Empty) {
			writer.WriteStartElement("evenHeader");
			writer.WriteString(pageSetup.Footer);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
}
