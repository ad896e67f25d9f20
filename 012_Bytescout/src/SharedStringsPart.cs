/*
 * Holds the workbook's shared string table, which is either loaded from its package part or saved
 * to it. The context constructor finds the part path through the package relationships and parses
 * every si element into a RichCellText. If the entry is missing, the table is empty and the
 * default path is kept. Save writes the part and registers its relationship only when the table is
 * non-empty. Callers read strings by index and get indexes through IndexOf.
 */
using System.Xml;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;
using System.Xml.Serialization;
using System.Runtime;

/// <summary>
/// A class representing the sharedStrings.xml part of a xlsx file. (SpreadsheetML)
/// </summary>
internal class SharedStringsPart
{
	#region Constants
	public const string SpreadsheetMainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string SharedStringsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
	#endregion

	#region Member Variables
	private SharedStringList m_oSharedStrings;
	/// <summary>
	/// This default path is kept when the part is created empty or when the looked-up entry is
	/// absent.
	/// </summary>
	private string m_sSharedStringsFilePath = Resources.PartsSharedStringFilePath;
	#endregion

	#region Constructors

	public SharedStringsPart()
	{
		m_oSharedStrings = new SharedStringList();
	}

	public SharedStringsPart(PackageContext context)
	{
		string sharedStringsFilePath = context.Properties.GetTarget(Resources.RelSharedStringsNamespaceUri);
		Stream partStream = context.FindEntryStream(sharedStringsFilePath);

		if (partStream == null)
		{
			m_oSharedStrings = new SharedStringList();
			return;
		}

		m_sSharedStringsFilePath = sharedStringsFilePath;

		ParseWorkbookStyles(partStream);
	}

	#endregion

	#region public properties

	public string PartName
	{
		get
		{
			return m_sSharedStringsFilePath;
		}
	}

	#endregion

	#region public methods

	/// <summary>
	/// Writes the shared strings part and registers its relationship.
	/// </summary>
	/// <param name="relations"></param>
	/// <param name="writer"></param>
	public void Save(RelationshipSet relations, ZipXmlWriter writer)
	{
		// An empty table produces neither an entry nor a relationship, so the package gets no
		// shared strings part.
		if (m_oSharedStrings.Count == 0)
			return;

		writer.StartEntry(PartName);
		SerializeWorkbookStyles(writer.ActiveWriter);
		relations.AddTarget(PartName, Resources.RelSharedStringsNamespaceUri);
	}
	#endregion

	#region private methods

	/// <summary>
	/// Writes the shared string table.
	/// </summary>
	/// <param name="writer">The writer of the part.</param>
	private void SerializeWorkbookStyles(XmlWriter writer)
	{
		writer.WriteStartDocument(true);
		writer.WriteStartElement(Resources.ElSstMain, StringDecoder.Decode(XorHelper.XorString("", 60045), 62975));
		writer.WriteAttributeString(Resources.AttrCount, m_oSharedStrings.Count.ToString());
		writer.WriteAttributeString(Resources.AttrUniqueCount, m_oSharedStrings.Count.ToString());


		for (int counter = 0; counter < m_oSharedStrings.Count; ++counter)
		{
			RichCellText s = m_oSharedStrings[counter];
			s.WriteXml(writer);

			// A line break follows items 0, 10, 20 and so on; with 25 strings that gives three
			// breaks, after the first, eleventh and twenty-first.
			if (counter % 10 == 0)
				writer.WriteRaw("\r\n");
		}

		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	/// <summary>
	/// Parses SharedStrings.xml file.
	/// </summary>
	/// <param name="partStream"></param>
	private void ParseWorkbookStyles(Stream partStream)
	{
		m_oSharedStrings = new SharedStringList();

		using (XmlTextReader reader = new XmlTextReader(partStream))
		{
			// The null resolver keeps the reader from fetching external entities or DTDs.
			reader.XmlResolver = null;

			while (reader.Read())
			{
				bool isStartElement = reader.IsStartElement();

				if (isStartElement == true)
				{
					if (reader.LocalName == Resources.ElSi)
						m_oSharedStrings.Add(new RichCellText(reader));
				}
			}
		}
	}

	#endregion

	#region public methods

	/// <summary>
	/// Exposes the indexer under the name Strings to languages that see indexers as named
	/// properties.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Strings")]
	public RichCellText this[int index]
	{
		get
		{
			return m_oSharedStrings[index];
		}
	}

	public int Count
	{
		get { return m_oSharedStrings.Count; }
	}

	/// <summary>
	/// This delegates to the list's AddUnique, so it is not a read-only lookup; the result is
	/// whatever index AddUnique returns.
	/// </summary>
	public int IndexOf(RichCellText item)
	{
		return m_oSharedStrings.AddUnique(item);
	}
	#endregion
}
