/*
 * Holds an ordered list of SheetReference entries, built either from a NameList (one entry per
 * name, each given the shared StringList) or from the children of an XML element. WriteXml wraps
 * them in a "columnDefinition" element, and ReadXml takes only the "colDefinition" children that
 * SheetReference itself writes.
 */
using System.Collections;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class SheetCollection
{
	private System.Collections.ArrayList listTable = new System.Collections.ArrayList();

	public SheetCollection(NameList names, StringList strings)
	{
		listTable = new ArrayList();

		for(int i = 0; i < names.Count; i++ )
			listTable.Add(new SheetReference(names[i], strings));
	} // SheetCollection(...)

	/// <summary>
	/// A null reader leaves the list empty.
	/// </summary>
	public SheetCollection(XmlReader xmlRdr)
	{
		if (xmlRdr == null) return;
		ReadXml(xmlRdr);
	} // SheetCollection(...)

	public SheetReference GetItem(int i)
	{
		return (SheetReference)listTable[i];
	}

	
	public int Count
	{
		get
		{
			return listTable.Count;
		}
	}

	/// <summary>
	/// An empty collection writes nothing, not even an empty wrapper element.
	/// </summary>
	public void WriteXml(XmlWriter xmlWrt)
	{
		bool isEmpty = listTable.Count == 0;

		if(!isEmpty)
		{
			xmlWrt.WriteStartElement("columnDefinition");
			for(int iCnt=0;iCnt<listTable.Count;iCnt++)
			{
				SheetReference sheetReference = (SheetReference)listTable[iCnt];
				sheetReference.WriteXml(xmlWrt);
			} // for(iCnt...)
			xmlWrt.WriteEndElement();
		}
	} // WriteXml(...)

	/// <summary>
	/// Expects the reader on the wrapper element; child elements with other names are ignored.
	/// </summary>
	private void ReadXml(XmlReader xmlRdr)
	{
		if (xmlRdr.IsEmptyElement)
		{
			return;
		}
		int depth = xmlRdr.Depth;
		while (xmlRdr.Read() && xmlRdr.Depth > depth)
		{
			if (xmlRdr.IsStartElement())
			{
				switch (xmlRdr.LocalName)
				{
					case "colDefinition":
						listTable.Add(new SheetReference(xmlRdr));
						break;
				}
			}
		}
	} // ReadXml(...)
}
