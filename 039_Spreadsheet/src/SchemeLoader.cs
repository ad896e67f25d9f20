/*
 * Reads a color list from one package entry. The constructor looks up a target path in the package
 * properties, opens that entry's stream and walks the XML through three nested element levels. It
 * hands each match at the innermost level to ReadColors, which turns every child element into a
 * NamedColor. Entries, Source and SourcePath expose the results after construction; with no target
 * path all three keep their defaults, and with no stream only Entries stays null.
 */
using System.Text;
using System.Xml;
using System.Drawing;
internal class SchemeLoader

{

	private RelationshipCollection relationships = null;

	private EntryList entries = null;

	/// <summary>
	/// SourcePath returns this default whenever the properties give no target path.
	/// </summary>
	private string sourcePath = StringTable3.GetString("", 57975);

	public SchemeLoader(PackageContext context)

	{

		string path = context.Properties.GetTarget(StringTable3.GetString("", 61209));

		if (path != null)

		{

			relationships = new RelationshipCollection(context, path);

			sourcePath = path;

			System.IO.Stream stream = context.FindEntryStream(path);

			XmlTextReader reader;

			if (stream == null) return;

			reader = new XmlTextReader(stream);

			// A null resolver keeps the reader from loading any external resources the XML refers
			// to.
			reader.XmlResolver = null;

			try {

				while (reader.Read()) {

					if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 61893)) {

						// The saved depth bounds the loop: once Read reaches a node at this depth
						// or shallower, the element's subtree is finished.
						int schemeDepth = reader.Depth;

						while (reader.Read() && reader.Depth > schemeDepth) {

							if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 62007)) {

								// An empty element has no children to scan, so the inner loop is
								// skipped.
								if (!reader.IsEmptyElement) {

									int listDepth = reader.Depth;

									while (reader.Read() && reader.Depth > listDepth) {

										if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 59048)) {

											ReadColors(reader);

										}

									}

								}

							}

						}

					}

				}

			}

			finally {

				// The reader is closed even when a parse below throws.
				reader.Close();

			}

		}

	}

	public EntryList Entries {

		get {

			return entries;

		}
	}

	internal RelationshipCollection Source {

		get {

			return relationships;

		}
	}

	public string SourcePath {

		get {

			return sourcePath;

		}
	}

	private void ReadColors(XmlReader reader)

	{

		// A fresh list is made on each call, so an empty element still yields an empty list rather
		// than null.
		entries = new EntryList();

		if (reader.IsEmptyElement) {

			return;

		}

		int depth = reader.Depth;

		// End tags and text nodes are skipped, and only start elements are matched.
		while (reader.Read() && reader.Depth > depth) {

			if (!reader.IsStartElement()) {

				continue;

			}

			string kind = reader.LocalName;

			if (kind == StringTable3.GetString("", 59731)) {

				string value = reader.GetAttribute(StringTable3.GetString("", 62381));

				// ReadString takes the element's text as the color name, while the attribute
				// supplies the color value.
				entries.Add(new NamedColor(reader.ReadString(), StyleConverter.ParseSystemColor(value)));

			}

			else if (kind == StringTable3.GetString("", 59156)) {

				string value = reader.GetAttribute(StringTable3.GetString("", 62381));

				entries.Add(new NamedColor(reader.ReadString(), StyleConverter.ParseHexColor(value)));

			}

			else if (kind == StringTable3.GetString("", 60454)) {

				// Color.FromArgb throws ArgumentException for any component outside 0 to 255, and
				// int.Parse throws on non-numeric text.
				int red = int.Parse(reader.GetAttribute(StringTable3.GetString("", 58424)));

				int green = int.Parse(reader.GetAttribute(StringTable3.GetString("", 61957)));

				int blue = int.Parse(reader.GetAttribute(StringTable3.GetString("", 60826)));

				entries.Add(new NamedColor(reader.ReadString(), Color.FromArgb(red, green, blue)));

			}

			else if (kind == StringTable3.GetString("", 57892)) {

				string value = reader.GetAttribute(StringTable3.GetString("", 62381));

				entries.Add(new NamedColor(reader.ReadString(), ParseSchemeColor(value)));

			}

			else if (kind == StringTable3.GetString("", 62332)) {

				// ushort.Parse throws OverflowException for negative values or values above 65535.
				ushort hue = ushort.Parse(reader.GetAttribute(StringTable3.GetString("", 59581)));

				ushort saturation = ushort.Parse(reader.GetAttribute(StringTable3.GetString("", 60856)));

				ushort luminance = ushort.Parse(reader.GetAttribute(StringTable3.GetString("", 60125)));

				entries.Add(new NamedColor(reader.ReadString(), StyleConverter.FromScaledHsl(hue, saturation, luminance)));

			}

		}

	}

	/// <summary>
	/// Checks the value against three key groups. On a match it swaps the leading two characters
	/// (three for the last group) for that group's prefix before the lookup. For example, a
	/// five-character value in the first group keeps its last three characters. Otherwise the value
	/// goes through unchanged.
	/// </summary>
	private static Color ParseSchemeColor(string value)

	{

		string name = value;

		if (IsAnyOf(name, 58785, 60886, 62121, 63563, 59417, 62877, 60202, 60972, 60600, 61119, 62073, 59467, 62708, 59599, 63105, 59947, 59514)) {

			StringBuilder b = new StringBuilder();

			b.Append(StringTable3.GetString("", 58075));

			b.Append(value.Substring(2));

			return StyleConverter.ParseNamedColor(b.ToString());

		}

		if (IsAnyOf(name, 61953, 62413, 60166, 59963, 62702, 60256, 63497, 58916, 57956, 63342, 61559, 63180, 63240)) {

			StringBuilder c = new StringBuilder();

			c.Append(StringTable3.GetString("", 57860));

			c.Append(value.Substring(2));

			return StyleConverter.ParseNamedColor(c.ToString());

		}

		if (IsAnyOf(name, 59528, 61913, 58928, 59181, 59997, 60935, 58989, 60664, 62240)) {

			StringBuilder d = new StringBuilder();

			d.Append(StringTable3.GetString("", 61834));

			d.Append(value.Substring(3));

			return StyleConverter.ParseNamedColor(d.ToString());

		}

		return StyleConverter.ParseNamedColor(value);

	}

	/// <summary>
	/// Returns true at the first key whose table string equals name by case-sensitive ordinal
	/// comparison, and false when no key matches or the key list is empty.
	/// </summary>
	private static bool IsAnyOf(string name, params int[] keys)

	{

		foreach (int key in keys) {

			if (name == StringTable3.GetString("", key)) {

				return true;

			}

		}

		return false;

	}
}
