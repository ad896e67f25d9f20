/*
 * Reads and writes an imgProps element's image relationship, layer and part number, passing the
 * r:id value through a ResourceIndex lookup when reading.
 */
using System.Globalization;
using System.Xml;

internal class ValueXml {
	// Methods
	public static ValueRecord2 ReadValue(ResourceIndex resources, XmlReader reader) {
		ValueRecord2 record = new ValueRecord2();
		while (true) {
			// The reader's current node is checked before moving on, so this works whether it
			// starts on the element or on its first attribute; attributes that are absent keep
			// their defaults.
			string name = reader.Name;
			switch (name) {
				case "r:id": {
					record.imageRelationship = resources[reader.Value];
					break;
				}
				case "imgLayer": {
					record.imageLayer = reader.Value;
					break;
				}
				case "imgPartNumber": {
					record.imagePartNumber = int.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				}
			}
			if (!reader.MoveToNextAttribute()) {
				break;
			}
		}
		// Puts the reader back on the owning element after the attribute walk.
		reader.MoveToElement();
		return record;
	}

	public static void WriteValue(XmlWriter writer, ValueRecord2 record) {
		writer.WriteStartElement("imgProps");
		writer.WriteAttributeString("imgPartNumber", record.imagePartNumber.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("r:id", record.imageRelationship.First);
		writer.WriteAttributeString("imgLayer", record.imageLayer);
		writer.WriteEndElement();
	}
}
