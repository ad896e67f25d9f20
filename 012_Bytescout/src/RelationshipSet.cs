using System;
using System.IO;
using System.Xml;

internal class RelationshipSet
{
	/// <summary>
	/// The package entry name that the package constructor reads; it is also exposed so other code
	/// can use the same name.
	/// </summary>
	private static string relationsPartName = StringDecoder.Decode(XorHelper.XorString("", 59438), 57685);

	/// <summary>
	/// Maps extension to content type; WriteTo reads it back by position through KeyAt.
	/// </summary>
	private StringTable2 defaults;

	/// <summary>
	/// Maps part name to content type; GetTarget searches it by value.
	/// </summary>
	private StringTable2 overrides;

	public static string RelationsPartName
	{
		get
		{
			return RelationshipSet.relationsPartName;
		}
	}

	public RelationshipSet()
	{
		this.defaults = new StringTable2();
		this.overrides = new StringTable2();
	}

	public RelationshipSet(PackageContext package)
	{
		this.defaults = new StringTable2();
		this.overrides = new StringTable2();
		Stream stream = package.FindEntryStream(RelationshipSet.relationsPartName);
		this.Load(stream);
	}

	public void WriteTo(XmlWriter writer)
	{
		// Passing true writes standalone="yes" in the XML declaration.
		writer.WriteStartDocument(true);
		writer.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");
		for (int i = 0; i < this.defaults.Count; i++)
		{
			string key = this.defaults.KeyAt(i);
			writer.WriteStartElement("Default", "http://schemas.openxmlformats.org/package/2006/content-types");
			writer.WriteAttributeString("Extension", key);
			writer.WriteAttributeString("ContentType", this.defaults[key]);
			writer.WriteEndElement();
		}
		for (int j = 0; j < this.overrides.Count; j++)
		{
			string str = this.overrides.KeyAt(j);
			writer.WriteStartElement("Override", "http://schemas.openxmlformats.org/package/2006/content-types");
			writer.WriteAttributeString("PartName", str);
			writer.WriteAttributeString("ContentType", this.overrides[str]);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	public void AddDefault(string extension, string contentType)
	{
		// A repeated extension keeps its first content type and the later one is dropped.
		if (!this.defaults.ContainsKey(extension))
		{
			this.defaults.Add(extension, contentType);
		}
	}

	public void AddTarget(string partName, string contentType)
	{
		string str = partName;
		// Part names are stored rooted, so "xl/styles.xml" becomes "/xl/styles.xml"; GetTarget
		// strips the slash again.
		if (!partName.StartsWith("/"))
		{
			str = string.Concat("/", partName);
		}
		this.overrides.Add(str, contentType);
	}

	private void Load(Stream stream)
	{
		XmlTextReader xmlTextReader = new XmlTextReader(stream);
		// A null resolver stops the reader from fetching external DTDs or entities referenced in
		// the document.
		xmlTextReader.XmlResolver = null;
		try
		{
			while (xmlTextReader.Read())
			{
				if (!xmlTextReader.IsStartElement())
				{
					continue;
				}
				if (xmlTextReader.LocalName != "Types")
				{
					continue;
				}
				int depth = xmlTextReader.Depth;
				// Reads only the children of Types, stopping when the depth falls back to the
				// level of the Types end tag.
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					string str = xmlTextReader.LocalName;
					if (str == "Default")
					{
						string extension = xmlTextReader.GetAttribute("Extension");
						string contentType = xmlTextReader.GetAttribute("ContentType");
						// A Default entry with this one extension and either of two content types
						// is stored as an override under a fixed part name instead of as an
						// extension default.
						if (extension == StringDecoder.Decode(XorHelper.XorString("", 57558), 63451))
						{
							if (contentType == StringDecoder.Decode(XorHelper.XorString("", 59534), 61050) || contentType == StringDecoder.Decode(XorHelper.XorString("", 59222), 63346))
							{
								this.overrides.Add(StringDecoder.Decode(XorHelper.XorString("", 59833), 63377), contentType);
								continue;
							}
						}
						// Unlike AddDefault, this path makes no duplicate check.
						this.defaults.Add(extension, contentType);
					}
					else if (str == "Override")
					{
						string partName = xmlTextReader.GetAttribute("PartName");
						string contentType = xmlTextReader.GetAttribute("ContentType");
						this.overrides.Add(partName, contentType);
					}
				}
			}
		}
		finally
		{
			// Runs even when parsing throws, so the reader is closed on every path.
			xmlTextReader.Close();
		}
	}

	public string GetTarget(string contentType)
	{
		// Returns null when no override has this content type; if several parts share it, the key
		// that FindKey returns is used.
		if (this.overrides.ContainsValue(contentType))
		{
			string str = this.overrides.FindKey(contentType);
			if (str != null)
			{
				// The leading slash is removed, so "/xl/workbook.xml" comes back as
				// "xl/workbook.xml".
				if (str[0] == '/')
				{
					return str.Substring(1);
				}
				return str;
			}
		}
		return null;
	}

	public string GetDirectory()
	{
		// The literal string is passed as a content type value, and the result is cut at its last
		// slash; for example, a target of "xl/workbook.xml" gives "xl".
		string str = this.GetTarget("/xl/workbook.xml");
		return str.Substring(0, str.LastIndexOf("/"));
	}

	public string GetPartRelationsPath(int index)
	{
		string str = this.GetDirectory();
		// For example, directory "xl" and index 2 give "xl/2.bin".
		return string.Concat(str, "/", index.ToString(), ".bin");
	}
}
