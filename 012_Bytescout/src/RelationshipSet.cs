using System;
using System.IO;
using System.Xml;

internal class RelationshipSet
{
	private static string relationsPartName = StringDecoder.Decode(XorHelper.XorString("", 59438), 57685);

	private StringTable2 defaults;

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

	public RelationshipSet(PackageContext b)
	{
		this.defaults = new StringTable2();
		this.overrides = new StringTable2();
		Stream stream = b.FindEntryStream(RelationshipSet.relationsPartName);
		this.Load(stream);
	}

	public void WriteTo(XmlWriter b)
	{
		b.WriteStartDocument(true);
		b.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");
		for (int i = 0; i < this.defaults.Count; i++)
		{
			string key = this.defaults.KeyAt(i);
			b.WriteStartElement("Default", "http://schemas.openxmlformats.org/package/2006/content-types");
			b.WriteAttributeString("Extension", key);
			b.WriteAttributeString("ContentType", this.defaults[key]);
			b.WriteEndElement();
		}
		for (int j = 0; j < this.overrides.Count; j++)
		{
			string str = this.overrides.KeyAt(j);
			b.WriteStartElement("Override", "http://schemas.openxmlformats.org/package/2006/content-types");
			b.WriteAttributeString("PartName", str);
			b.WriteAttributeString("ContentType", this.overrides[str]);
			b.WriteEndElement();
		}
		b.WriteEndElement();
		b.WriteEndDocument();
	}

	public void AddDefault(string b, string c)
	{
		if (!this.defaults.ContainsKey(b))
		{
			this.defaults.Add(b, c);
		}
	}

	public void AddTarget(string b, string c)
	{
		string str = b;
		if (!b.StartsWith("/"))
		{
			str = string.Concat("/", b);
		}
		this.overrides.Add(str, c);
	}

	private void Load(Stream b)
	{
		XmlTextReader xmlTextReader = new XmlTextReader(b);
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
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					string str = xmlTextReader.LocalName;
					if (str == "Default")
					{
						string attribute2 = xmlTextReader.GetAttribute("Extension");
						string attribute3 = xmlTextReader.GetAttribute("ContentType");
						if (attribute2 == StringDecoder.Decode(XorHelper.XorString("", 57558), 63451))
						{
							if (attribute3 == StringDecoder.Decode(XorHelper.XorString("", 59534), 61050) || attribute3 == StringDecoder.Decode(XorHelper.XorString("", 59222), 63346))
							{
								this.overrides.Add(StringDecoder.Decode(XorHelper.XorString("", 59833), 63377), attribute3);
								continue;
							}
						}
						this.defaults.Add(attribute2, attribute3);
					}
					else if (str == "Override")
					{
						string attribute = xmlTextReader.GetAttribute("PartName");
						string attribute1 = xmlTextReader.GetAttribute("ContentType");
						this.overrides.Add(attribute, attribute1);
					}
				}
			}
		}
		finally
		{
			xmlTextReader.Close();
		}
	}

	public string GetTarget(string b)
	{
		if (this.overrides.ContainsValue(b))
		{
			string str = this.overrides.FindKey(b);
			if (str != null)
			{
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
		string str = this.GetTarget("/xl/workbook.xml");
		return str.Substring(0, str.LastIndexOf("/"));
	}

	public string GetPartRelationsPath(int b)
	{
		string str = this.GetDirectory();
		return string.Concat(str, "/", b.ToString(), ".bin");
	}
}
