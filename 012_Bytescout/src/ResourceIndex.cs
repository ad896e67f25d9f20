using System;
using System.IO;
using System.Xml;

internal class ResourceIndex
{
	private StyleRecordList m_relationships;
	private string m_base_fileName;

	//
	// Default constructor
	//
	public ResourceIndex(string fileName)
	{
		//
		// Initialization
		//
		m_relationships = new StyleRecordList();
		m_base_fileName = fileName_Normalize(fileName);
	}
	//
	// Load from package
	//
	public ResourceIndex(PackageContext mgr, string fileName)
	{
		m_relationships = new StyleRecordList();
		m_base_fileName = fileName_Normalize(fileName);
		System.IO.Stream stm = mgr.FindEntryStream(m_base_fileName);
		if (stm != null)
		{
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stm);
			try
			{
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.LocalName == "Relationships")
                        {
                            ParseNode_Relationships(reader);
                        }
                    }
                }
			}
			finally
			{
				reader.Close();
			}
		}                
	}
	//
	// Create another relationship
	//
	public string AddEntry(string type, string target)
	{
		string rId = string.Format("rId{0}", m_relationships.Count + 1);

		LinkInfo rel = new LinkInfo(rId, type, target);
		m_relationships.Add(rel);
		return rId;
	}	
	//
	// Create another "external" relationship
	//
	public string AddEntryDetailed(string type, string target, string targetMode)
	{
		string rId = string.Format("rId{0}", m_relationships.Count + 1);

		LinkInfo rel = new LinkInfo(rId, type, target, targetMode);
		m_relationships.Add(rel);
		return rId;
	}
	//
	// Add an existing relationship under a new id
	//
	public string AddWithNewId(LinkInfo rel)
	{
		rel.First = string.Format("rId{0}", m_relationships.Count + 1);

		m_relationships.Add(rel);
		return rel.First;
	}
	//
	// Update relationships file
	//
	public void WriteXml(string fileName, XmlWriter writer)
	{
		string baseUri = fileName;
		//
		// Write XML header
		//
		writer.WriteStartDocument(true);
		//
		// Write root node
		//
		writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

		foreach (LinkInfo rel in m_relationships)
		{
			//
			// Append another element
			//
			writer.WriteStartElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
			//
			// Assign node attributes
			//
			writer.WriteAttributeString("Id", rel.First);
			writer.WriteAttributeString("Type", rel.Second);
			writer.WriteAttributeString("Target", getRelPath(baseUri, rel.Third));
			//
			// Specify additional info if exist
			//
			if (rel.Fourth != null && rel.Fourth.Length > 0)
			{
				writer.WriteAttributeString("TargetMode", rel.Fourth);
			}
			//
			// Close the node
			//
			writer.WriteEndElement();
		}

		//
		// Close the node
		//
		writer.WriteEndElement();
		//
		// It is done with XML file
		//
		writer.WriteEndDocument();
	}

	//
	// Convert [target] parameter to the relative path which reflects architecure of [source] 
	// path. But, only if it is really closer to the source than to the root directory.
	//
	private string getRelPath(string source, string target)
	{
		//
		// Validation section...
		//
		if (source == null)
		{
			return target;
		}

		if (source.Length == 0)
		{
			return target;
		}

		//
		// Convert [source] and [target] to the same system
		//
		source = source.Replace('/', '\\');
		target = target.Replace('/', '\\');

		string ret = getRelPath_m1(source, target);

		if (ret.StartsWith("..\\"))
		{
			ret = ret.Substring(3);
		}
		return ret.Replace('\\', '/');
	}
	private static string getRelPath_m1(string source, string target)
	{
		string[] source_array = source.Trim(System.IO.Path.DirectorySeparatorChar).Split(System.IO.Path.DirectorySeparatorChar);
		string[] target_array = target.Trim(System.IO.Path.DirectorySeparatorChar).Split(System.IO.Path.DirectorySeparatorChar);

		//
		// Validate: Exceptional cases...
		//
		int commonSegments = 0;
		for (int i = 0; i < System.Math.Min(source_array.Length, target_array.Length); i++)
		{
			if (source_array[i].ToLower().Equals(target_array[i].ToLower()))
				commonSegments++;
			else
				break;
		}
		if (commonSegments == 0)
			return target;

		
		//
		// Calculate the relative path
		//
		string ret = string.Empty;
		for (int i = commonSegments; i < source_array.Length; i++)
		{
			if (i > commonSegments)
				ret = ret + System.IO.Path.DirectorySeparatorChar;
			ret = ret + "..";
		}
		if (ret.Length == 0)
		{
			//
			// This mean that the target file is located in the sub directory
			//
			ret = ".";
		}
		//
		// Finish it...
		//
		for (int i = commonSegments; i < target_array.Length; i++)
		{
            ret = ret + System.IO.Path.DirectorySeparatorChar + target_array[i];
		}
		return ret;
	}
	//
	// Build the path of the relationships part that belongs to [relPath]
	//
	private string fileName_Normalize(string relPath)
	{
        //
        // Where are we now?
        //
		string newPath = null;
		string sno = null;
		sno = ".";

        //
        // Path to the target
        //
		string fullPath = Path.Combine(sno, relPath);
		//
		// Path to the target's folder
		//
		string folder = Path.GetDirectoryName(fullPath);
		if (folder == null)
		{
			folder = "";
		}
        //
        // Set up the name of the file as it should be stored in the core-part
        //
		newPath = Path.Combine(Path.Combine(folder, "_rels"), Path.GetFileName(fullPath));
		//
		// Validation...
		//
		if (newPath.EndsWith(".rels") == false)
		{
			newPath += ".rels";
		}

		newPath += "root";

        //
        // Remove the source part of the path
        //
		if (newPath.StartsWith(sno))
		{
			newPath = newPath.Substring(sno.Length);
		}
		return newPath.Replace('\\', '/');
	}
	//
	// Item by id
	//
	[System.Runtime.CompilerServices.IndexerName("Resource")]
	public LinkInfo this[string id]
	{
		get
		{
			return m_relationships[id];
		}
	}
	//
	// Get a relationship by its type
	//
	public LinkInfo FindByName(string type)
	{
		foreach (LinkInfo val in m_relationships)
		{
			if (val.Second == type)
				return val;
		}
		return null;
	}
	//
	// Path of the relationships part
	//
	public string BasePath
	{
		get
		{
			return m_base_fileName;
		}
		set
		{
			m_base_fileName = value;
		}
	}	
	//
	// Read the XML file which is passed to us
	//
	private void ParseNode_Relationships(System.Xml.XmlReader reader)
	{
		//
		// Nothing to read in an empty element
		//
		if (reader.IsEmptyElement)
		{
			return;
		}

		//
		// Record the current depth, we need this to address end of parsing
		//
		int depth = reader.Depth;

		//
		// Go through the whole Tag (next nodes should have a greater depth value)
		//
		while (reader.Read())
		{
			//
			// Could we exit from the tag?
			//
			if (reader.Depth <= depth)
			{
				//
				// Yes, we could
				//
				break;
			}
			//
			// Read the next Node
			//
			bool startElement = reader.IsStartElement();
			while (startElement)
			{
				//
				// Current node is a relationship
				//
				if (reader.LocalName == "Relationship")
				{
					m_relationships.Add(new LinkInfo(reader));
				}

				//
				// Read the next node
				//
				break;
			}
		}
	}

	/// <summary>
	/// Get a relationship by Part path
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public LinkInfo FindByPath(string path)
	{
        //
        // Iterate through the relationships
        //
		foreach (LinkInfo r in m_relationships)
		{
            //
            // Compare the path to the Target of the relationship
            //
			if (r.Third == path)
			{
                //
                // Found!
                //
				return r;
			}
		}
		//
		// Not found :-(
		//
		return null;

	}
}
