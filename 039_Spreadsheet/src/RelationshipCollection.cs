/*
 * Manages the package relationships of one part. It computes the part's "_rels/….rels" path,
 * optionally loads existing Relationship entries from that stream in the package, and hands out
 * sequential ids of the form rId1, rId2 and so on. WriteRelationships emits the Relationships XML,
 * with each target made relative to the caller's current path through PathCombining and
 * CalculateRelativePath. Entries can be looked up by id, by exact target or by exact type.
 */
using System;
using System.IO;

internal class RelationshipCollection
{
    #region Fields

    private RelationshipSet relationships;

    /// <summary>
    /// The relationships part path built by TrimPath, using forward slashes and ending with a
    /// trailing "/".
    /// </summary>
    private string basePath;

    #endregion

    #region Ctor

    /// <summary>
    /// Конструктор с параметром, создает файл в памяти (не в файловой системе)
    /// </summary>
    public RelationshipCollection(string path)
    {
        relationships = new RelationshipSet();
        basePath = TrimPath(path);
    }

    /// <summary>
    /// When the package returns no stream for the path, the collection stays empty, as it does with
    /// the single-argument constructor.
    /// </summary>
    public RelationshipCollection(PackageContext package, string path)
    {
        relationships = new RelationshipSet();
        basePath = TrimPath(path);

        Stream stream = package.GetStream(basePath);
        if (stream == null) return;

        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(stream);
        // The finally block closes the reader even when parsing throws.
        try
        {
            while (xmlReader.Read())
            {
                // The reader is handed to ReadRelationship while it sits on this start element.
                if (xmlReader.IsStartElement() && xmlReader.LocalName == "Relationship")
                    ReadRelationship(xmlReader);
            }
        }
        finally
        {
            xmlReader.Close();
        }
    }

    #endregion

    #region Interface

    public string Add(string type, string path)
    {
        // The id depends only on the current count: with two entries, the next id is "rId3".
        string id = string.Format("rId{0}", relationships.Count + 1);

        FormatInfo r = new FormatInfo(id, type, path);
        relationships.Add(r);

        return id;
    }
    
    public string Add(string type, string path, string targetMode)
    {
        string id = string.Format("rId{0}", relationships.Count + 1);

        FormatInfo r = new FormatInfo(id, type, path, targetMode);
        relationships.Add(r);

        return id;
    }

    public string Add(FormatInfo relationship)
    {
        string id = string.Format("rId{0}", relationships.Count + 1);

        // Any id already set on the passed object is replaced.
        relationship.Id = id;
        relationships.Add(relationship);

        return id;
    }

    public void WriteRelationships(string currentPath, System.Xml.XmlWriter xmlWriter)
    {
        // The XML declaration is written with standalone="yes".
        xmlWriter.WriteStartDocument(true);

        xmlWriter.WriteStartElement("Relationships",
                         "http://schemas.openxmlformats.org/package/2006/relationships");

        foreach (FormatInfo r in relationships)
        {
            xmlWriter.WriteStartElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
            xmlWriter.WriteAttributeString("Id", r.Id);
            xmlWriter.WriteAttributeString("Type", r.Type);
            xmlWriter.WriteAttributeString("Target", PathCombining(currentPath, r.Target));
            // TargetMode is written only when it is non-null and non-empty.
            if (r.TargetMode != null && r.TargetMode.Length > 0) xmlWriter.WriteAttributeString("TargetMode", r.TargetMode);
            xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndDocument();
    }

    private string PathCombining(string firstPath, string secondPath)
    {
        // With no current path, the target is written as stored.
        if (firstPath == null || firstPath.Length == 0) return secondPath;

        // Slashes become backslashes because CalculateRelativePath splits on
        // Path.DirectorySeparatorChar. From "xl/worksheets/sheet1.xml" to "xl/media/image1.png",
        // the common root is "xl", giving "..\..\media\image1.png". The first path's last segment
        // is a file name, so one ".." is removed, and the result is "../media/image1.png".
        string tmpPath = RelationshipCollection.CalculateRelativePath(firstPath.Replace('/', '\\'), secondPath.Replace('/', '\\'));
        if (tmpPath.StartsWith(@"..\..\"))
            tmpPath = tmpPath.Substring(3);

        return tmpPath.Replace('\\', '/');
    }
    #endregion

    #region Private Methods

    static string CalculateRelativePath(string fullOriginalPath, string fullDestinationPath)
    {
        string[] originalDirectories = fullOriginalPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
        string[] destinationDirectories = fullDestinationPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

        //Find common root
        int commonDirectories = 0;
        // Segments are compared case-insensitively, and counting stops at the first difference.
        for (int x = 0; x < Math.Min(originalDirectories.Length, destinationDirectories.Length); x++)
        {
            if (!originalDirectories[x].ToLower().Equals(destinationDirectories[x].ToLower()))
                break;
            commonDirectories++;
        }
        // With no common first segment, the destination is returned unchanged.
        if (commonDirectories == 0) return fullDestinationPath;
        //Build up the relative path
        string resultPath = string.Empty;

        //add on the ..
        for (int x = commonDirectories; x < originalDirectories.Length; x++)
        {
            if (x > commonDirectories)
            {
                resultPath += Path.DirectorySeparatorChar;
            }
            resultPath += "..";
        }

        // When the original path lies entirely within the common root, the result starts from "."
        // and not from "..".
        if (resultPath.Length == 0)
            resultPath = ".";

        //Add on the folders
        for (int x = commonDirectories; x < destinationDirectories.Length; x++)
        {
            resultPath += Path.DirectorySeparatorChar;
            resultPath += destinationDirectories[x];
        }

        return resultPath;
    }

    private string TrimPath(string path)
    {
        string hostName = null;

        try
        {
            // The first logical drive is used as a temporary root so that Path.Combine and
            // GetDirectoryName can handle the relative part path. If that call throws, "C:\" is
            // used instead. On Windows, "xl/workbook.xml" ends up as
            // "xl/_rels/workbook.xml.rels/".
            hostName = Environment.GetLogicalDrives()[0];
        }
        catch
        {
            hostName = @"C:\";
        }

        string filePath = Path.Combine(hostName, path);
        string directory = Path.GetDirectoryName(filePath);
        if (directory == null) directory = "";
        string filename = Path.GetFileName(filePath);
        string resultPath = Path.Combine(Path.Combine(directory, @"_rels"), filename);                        
        // The ".rels" suffix is added only when it is missing, so a path that already ends in
        // ".rels" is not doubled.
        if (!resultPath.EndsWith(".rels")) resultPath += ".rels";
        resultPath += @"\";            

        // Removes the temporary root again, so the result is relative to the package.
        if (resultPath.StartsWith(hostName))
            resultPath = resultPath.Substring(hostName.Length);

        return resultPath.Replace('\\', '/');
    }

    #endregion

    #region Public Methods

    public FormatInfo this[string id]
    {
        get
        {
            return relationships[id];
        }
    }

    /// <summary>
    /// Returns the first entry whose target matches by exact, case-sensitive comparison, or null.
    /// FindByType matches on type in the same way.
    /// </summary>
    public FormatInfo FindByTarget(string target)
    {
        foreach (FormatInfo r in relationships)
        {
            if (r.Target == target) return r;
        }

        return null;
    }

    public FormatInfo FindByType(string type)
    {
        foreach (FormatInfo r in relationships)
        {
            if (r.Type == type) return r;
        }

        return null;
    }

    #endregion

    #region Properties

    public string PartPath
    {
        get { return this.basePath; }
        // The setter stores the value as given, without the "_rels" conversion done by the
        // constructors.
        set { this.basePath = value; }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Reads up to this element's end tag and adds only the "Relationship" elements nested inside
    /// it. A self-closing element adds nothing.
    /// </summary>
    private void ReadRelationship(System.Xml.XmlReader r)
    {
        if (!r.IsEmptyElement)
        {
            int depth = r.Depth;
            while (r.Read() && r.Depth > depth)
            {
                if (r.IsStartElement() && r.LocalName == "Relationship")
                {
                    relationships.Add(new FormatInfo(r));
                }
            }
        }
    }

    #endregion
}
