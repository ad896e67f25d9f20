using System.Globalization;
using System.Xml;

internal class ValueXml {
	// Methods
	public static ValueRecord2 ReadValue(ResourceIndex resources, XmlReader reader) {
		ValueRecord2 record = new ValueRecord2();
		while (true) {
			string name = reader.Name;
			switch (name) {
				case "r:id": {
					record.icz = resources[reader.Value];
					break;
				}
				case "imgLayer": {
					record.icx = reader.Value;
					break;
				}
				case "imgPartNumber": {
					record.icy = int.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				}
			}
			if (!reader.MoveToNextAttribute()) {
				break;
			}
		}
		reader.MoveToElement();
		return record;
	}

	public static void WriteValue(XmlWriter writer, ValueRecord2 record) {
		writer.WriteStartElement("imgProps");
		writer.WriteAttributeString("imgPartNumber", record.icy.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("r:id", record.icz.First);
		writer.WriteAttributeString("imgLayer", record.icx);
		writer.WriteEndElement();
	}
}
