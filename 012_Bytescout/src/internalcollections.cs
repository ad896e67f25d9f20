using System;

using Bytescout.Spreadsheet.Structures;

/// <summary>
/// Strongly typed collection of DrawingAnchor
/// </summary>
internal class ItemList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList InnerArr;
	public ItemList()
	{
		InnerArr = new System.Collections.ArrayList();
	}
	public ItemList(int capacity)
	{
		InnerArr = new System.Collections.ArrayList(capacity);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return InnerArr.GetEnumerator();
	}
	/// <summary>
	/// gets or sets the Item at the specified index and sets it with the specified value.
	/// </summary>
	public DrawingAnchor this[int index]
	{
		get { return InnerArr[index] as DrawingAnchor; }
		set { InnerArr[index] = value; }
	}
	public int Count
	{
		get { return InnerArr.Count; }
	}
	public void Add(DrawingAnchor anchor)
	{
		InnerArr.Add(anchor);
	}
	public virtual DrawingAnchor[] ToArray()
	{
		return InnerArr.ToArray(typeof(DrawingAnchor)) as DrawingAnchor[];
	}
	public void Clear()
	{
		InnerArr.Clear();
	}
}

/// <summary>
/// Strongly typed collection of CellBorders
/// </summary>
internal class SheetPartList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public SheetPartList()
	{
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public CellBorders this[int index]
	{
		get { return (CellBorders)Inner[index]; }
	}
	public virtual int IndexOf(CellBorders value)
	{
		return Inner.IndexOf(value);
	}
	public virtual int Append(CellBorders value)
	{
		return Inner.Add(value);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of PageBreak2
/// </summary>
internal class ChartPartList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public ChartPartList()
	{
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public PageBreak2 this[int index]
	{
		get { return (PageBreak2)Inner[index]; }
	}
	public virtual int IndexOf(PageBreak2 value)
	{
		return Inner.IndexOf(value);
	}
	public virtual int Append(PageBreak2 value)
	{
		return Inner.Add(value);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of NamedColor
/// </summary>
internal class NamedColorList
{
	protected System.Collections.ArrayList colors = new System.Collections.ArrayList();
	public NamedColorList()
	{
	}
	/// <summary>
	/// gets the Item at the specified index; the first two pairs of entries are returned swapped.
	/// </summary>
	public NamedColor this[int index]
	{
		get
		{
			switch (index)
			{
				case 0:
					return (NamedColor)colors[1];
				case 1:
					return (NamedColor)colors[0];
				case 2:
					return (NamedColor)colors[3];
				case 3:
					return (NamedColor)colors[2];
				default:
					return (NamedColor)colors[index];
			}
		}
	}
	public int Count
	{
		get { return colors.Count; }
	}
	public void Add(NamedColor color)
	{
		colors.Add(color);
	}
	public void Clear()
	{
		colors.Clear();
	}
}

/// <summary>
/// Strongly typed collection of ValueXml
/// </summary>
internal class RangeItemList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList InnerArr;
	public RangeItemList()
	{
		InnerArr = new System.Collections.ArrayList();
	}
	public RangeItemList(int capacity)
	{
		InnerArr = new System.Collections.ArrayList(capacity);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return InnerArr.GetEnumerator();
	}
	/// <summary>
	/// gets or sets the Item at the specified index and sets it with the specified value.
	/// </summary>
	public ValueXml this[int index]
	{
		get { return InnerArr[index] as ValueXml; }
		set { InnerArr[index] = value; }
	}
	public int Count
	{
		get { return InnerArr.Count; }
	}
	public void Add(ValueXml value)
	{
		InnerArr.Add(value);
	}
	public virtual ValueXml[] ToArray()
	{
		return InnerArr.ToArray(typeof(ValueXml)) as ValueXml[];
	}
	public void Clear()
	{
		InnerArr.Clear();
	}
}

/// <summary>
/// Sorted collection of ExternalCell keyed by cell name
/// </summary>
internal class NamedEntryCollection
{
	private System.Collections.SortedList Inner = new System.Collections.SortedList(new NamedEntryCollection.NaturalKeyComparer());
	public NamedEntryCollection()
	{
	}
	public ExternalCell this[string key]
	{
		get { return (ExternalCell)Inner[key]; }
	}
	public void Add(ExternalCell cell)
	{
		Inner.Add(cell.Name, cell);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
	public bool ContainsKey(string key)
	{
		return Inner.ContainsKey(key);
	}
	public ExternalCell GetByIndex(int index)
	{
		return (ExternalCell)Inner.GetByIndex(index);
	}
	public string GetKeyAt(int index)
	{
		return (string)Inner.GetKey(index);
	}
	public virtual System.Collections.ICollection Keys
	{
		get { return Inner.Keys; }
	}

	/// <summary>
	/// Orders cell names by row number, then by column.
	/// </summary>
	internal class NaturalKeyComparer : System.Collections.IComparer
	{
		public NaturalKeyComparer()
		{
		}
		int System.Collections.IComparer.Compare(object xx, object yy)
		{
			string first = (string)xx;
			string second = (string)yy;

			int firstDigits = 0;
			while (firstDigits < first.Length && !char.IsDigit(first[firstDigits]))
			{
				firstDigits++;
			}
			int secondDigits = 0;
			while (secondDigits < second.Length && !char.IsDigit(second[secondDigits]))
			{
				secondDigits++;
			}

			int firstRow = firstDigits < first.Length ? int.Parse(first.Substring(firstDigits)) : 0;
			int secondRow = secondDigits < second.Length ? int.Parse(second.Substring(secondDigits)) : 0;
			if (firstRow < secondRow)
				return -1;
			if (firstRow > secondRow)
				return 1;

			ushort firstColumn = CellConversionHelper.FromColumnName(first.Substring(0, firstDigits));
			ushort secondColumn = CellConversionHelper.FromColumnName(second.Substring(0, secondDigits));
			if (firstColumn < secondColumn)
				return -1;
			if (firstColumn > secondColumn)
				return 1;
			return 0;
		}
	}
}

/// <summary>
/// Strongly typed collection of ExternalLinkSerializer2
/// </summary>
internal class MergeItemList
{
	private System.Collections.ArrayList InnerArr;
	public MergeItemList()
	{
		InnerArr = new System.Collections.ArrayList();
	}
	public MergeItemList(int capacity)
	{
		InnerArr = new System.Collections.ArrayList(capacity);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return InnerArr.GetEnumerator();
	}
	/// <summary>
	/// gets or sets the Item at the specified index and sets it with the specified value.
	/// </summary>
	public ExternalLinkSerializer2 this[int index]
	{
		get { return InnerArr[index] as ExternalLinkSerializer2; }
		set { InnerArr[index] = value; }
	}
	public int Count
	{
		get { return InnerArr.Count; }
	}
	public void Add(ExternalLinkSerializer2 item)
	{
		InnerArr.Add(item);
	}
	public void Clear()
	{
		InnerArr.Clear();
	}
}

/// <summary>
/// Sorted collection of ExternalRow keyed by row number
/// </summary>
internal class IndexedEntryCollection
{
	private System.Collections.SortedList Inner = new System.Collections.SortedList();
	public IndexedEntryCollection()
	{
	}
	public ExternalRow this[int key]
	{
		get { return (ExternalRow)Inner[key]; }
	}
	public void Add(ExternalRow row)
	{
		Inner.Add(row.RowNumber, row);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
	public bool ContainsKey(int key)
	{
		return Inner.ContainsKey(key);
	}
	public ExternalRow GetByIndex(int index)
	{
		return (ExternalRow)Inner.GetByIndex(index);
	}
	public int GetKeyAt(int index)
	{
		return (int)Inner.GetKey(index);
	}
	public virtual System.Collections.ICollection Keys
	{
		get { return Inner.Keys; }
	}
}

/// <summary>
/// Strongly typed collection of HyperlinkSerializer
/// </summary>
internal class ReferenceList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public ReferenceList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public ReferenceList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(HyperlinkSerializer value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public HyperlinkSerializer this[int index]
	{
		get { return Inner[index] as HyperlinkSerializer; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of ImagePart
/// </summary>
internal class FormatItemList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList InnerArr;
	public FormatItemList()
	{
		InnerArr = new System.Collections.ArrayList();
	}
	public FormatItemList(int capacity)
	{
		InnerArr = new System.Collections.ArrayList(capacity);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return InnerArr.GetEnumerator();
	}
	/// <summary>
	/// gets or sets the Item at the specified index and sets it with the specified value.
	/// </summary>
	public ImagePart this[int index]
	{
		get { return InnerArr[index] as ImagePart; }
		set { InnerArr[index] = value; }
	}
	public int Count
	{
		get { return InnerArr.Count; }
	}
	public void Add(ImagePart image)
	{
		InnerArr.Add(image);
	}
	public virtual ImagePart[] ToArray()
	{
		return InnerArr.ToArray(typeof(ImagePart)) as ImagePart[];
	}
	public void Clear()
	{
		InnerArr.Clear();
	}
}

/// <summary>
/// Strongly typed collection of MergeCellSerializer
/// </summary>
internal class LinkList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public LinkList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public LinkList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(MergeCellSerializer value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public MergeCellSerializer this[int index]
	{
		get { return Inner[index] as MergeCellSerializer; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of CellFill
/// </summary>
internal class ColumnPartList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public ColumnPartList()
	{
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public CellFill this[int index]
	{
		get { return (CellFill)Inner[index]; }
	}
	public virtual int IndexOf(CellFill value)
	{
		return Inner.IndexOf(value);
	}
	public virtual int Append(CellFill value)
	{
		return Inner.Add(value);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of LinkInfo; stores copies of the added items
/// </summary>
internal class StyleRecordList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public StyleRecordList()
	{
	}
	public StyleRecordList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public void Add(LinkInfo info)
	{
		Inner.Add(info.Clone());
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the first Item whose key matches, or null.
	/// </summary>
	public LinkInfo this[string key]
	{
		get
		{
			foreach (LinkInfo info in Inner)
			{
				if (info.First == key)
				{
					return info;
				}
			}
			return null;
		}
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of StyledText
/// </summary>
internal class DataPartList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public DataPartList()
	{
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public StyledText this[int index]
	{
		get { return Inner[index] as StyledText; }
	}
	public virtual int IndexOf(StyledText value)
	{
		return Inner.IndexOf(value);
	}
	public virtual int Append(StyledText value)
	{
		return Inner.Add(value);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
	public override int GetHashCode()
	{
		if (Inner.Count == 0)
		{
			return base.GetHashCode();
		}
		else
		{
			int hashCode = Inner[0].GetHashCode();

			for (int i = 1; i < Inner.Count; i++)
			{
				hashCode ^= Inner[i].GetHashCode();
			}

			return hashCode;
		}
	}
}

/// <summary>
/// Strongly typed dictionary of XmlNamespace
/// </summary>
internal class LookupTable
{
	System.Collections.Hashtable Inner = new System.Collections.Hashtable();
	public LookupTable()
	{
	}
	public XmlNamespace this[int key]
	{
		get { return (XmlNamespace)Inner[key]; }
	}
	public void Add(int key, XmlNamespace value)
	{
		Inner.Add(key, value);
	}
	public bool ContainsKey(int key)
	{
		return Inner.ContainsKey(key);
	}
	public virtual System.Collections.ICollection Keys
	{
		get { return Inner.Keys; }
	}
}

/// <summary>
/// Strongly typed collection of ShapeItem
/// </summary>
internal class ShapeItemList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public ShapeItemList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public ShapeItemList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(ShapeItem value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public ShapeItem this[int index]
	{
		get { return Inner[index] as ShapeItem; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
	public void Clear()
	{
		Inner.Clear();
	}
}

/// <summary>
/// Strongly typed collection of LinkPart
/// </summary>
internal class LinkPartList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public LinkPartList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public LinkPartList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(LinkPart value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public LinkPart this[int index]
	{
		get { return Inner[index] as LinkPart; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of RowLevelGroup
/// </summary>
internal class HyperlinkList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public HyperlinkList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public HyperlinkList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(RowLevelGroup value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public RowLevelGroup this[int index]
	{
		get { return Inner[index] as RowLevelGroup; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of SheetDataXml
/// </summary>
internal class ValidationList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public ValidationList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public ValidationList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(SheetDataXml value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public SheetDataXml this[int index]
	{
		get { return Inner[index] as SheetDataXml; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// Strongly typed collection of SheetViewXml2
/// </summary>
internal class CommentList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner;
	public CommentList()
	{
		Inner = new System.Collections.ArrayList();
	}
	public CommentList(System.Collections.ICollection values)
	{
		Inner = new System.Collections.ArrayList(values);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	public void Add(SheetViewXml2 value)
	{
		Inner.Add(value);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public SheetViewXml2 this[int index]
	{
		get { return Inner[index] as SheetViewXml2; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// String dictionary that also keeps the order in which keys were added
/// </summary>
internal class StringTable2
{
	private System.Collections.Hashtable Inner = new System.Collections.Hashtable();
	private System.Collections.ArrayList Order = new System.Collections.ArrayList();
	public StringTable2()
	{
	}
	public string this[string key]
	{
		get { return Inner[key] as string; }
	}
	public string KeyAt(int index)
	{
		return Order[index] as string;
	}
	public int Count
	{
		get { return Order.Count; }
	}
	public void Add(string key, string value)
	{
		Inner.Add(key, value);
		Order.Add(key);
	}
	public bool ContainsKey(string key)
	{
		return Inner.ContainsKey(key);
	}
	public bool ContainsValue(string value)
	{
		return Inner.ContainsValue(value);
	}
	public string FindKey(string value)
	{
		string found = null;
		foreach (string key in Inner.Keys)
		{
			if (Inner[key] as string == value)
			{
				found = key;
				break;
			}
		}
		return found;
	}
	public virtual System.Collections.ICollection Keys
	{
		get { return Inner.Keys; }
	}
}

/// <summary>
/// Strongly typed collection of RichCellText with a lookup of the first position of each item
/// </summary>
internal class SharedStringList
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	private System.Collections.Hashtable Positions = new System.Collections.Hashtable();
	public SharedStringList()
	{
	}
	public void Add(RichCellText text)
	{
		int index = IndexOfItem(text);
		if (index == -1)
		{
			Positions.Add(text, Inner.Count);
		}
		Inner.Add(text);
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public RichCellText this[int index]
	{
		get { return Inner[index] as RichCellText; }
	}
	public int Count
	{
		get { return Inner.Count; }
	}
	protected int IndexOfItem(RichCellText text)
	{
		if (Positions.ContainsKey(text))
		{
			return (int)Positions[text];
		}
		return -1;
	}
	public int AddUnique(RichCellText text)
	{
		int index = IndexOfItem(text);
		if (index != -1)
		{
			return index;
		}
		Positions.Add(text, Inner.Count);
		Inner.Add(text);
		return Inner.Count - 1;
	}
}

/// <summary>
/// Strongly typed collection of WorksheetPart
/// </summary>
internal class NamedStyleList
{
	private System.Collections.ArrayList InnerArr;
	public NamedStyleList()
	{
		InnerArr = new System.Collections.ArrayList();
	}
	public NamedStyleList(int capacity)
	{
		InnerArr = new System.Collections.ArrayList(capacity);
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return InnerArr.GetEnumerator();
	}
	/// <summary>
	/// gets or sets the Item at the specified index and sets it with the specified value.
	/// </summary>
	public WorksheetPart this[int index]
	{
		get { return InnerArr[index] as WorksheetPart; }
		set { InnerArr[index] = value; }
	}
	/// <summary>
	/// gets the Item with the specified name, ignoring case, or null.
	/// </summary>
	public WorksheetPart FindByName(string Name)
	{
		for (int i = 0; i < InnerArr.Count; i++)
		{
			if (this[i].SheetName.ToUpper() == Name.ToUpper())
			{
				return this[i];
			}
		}
		return null;
	}
	public int Count
	{
		get { return InnerArr.Count; }
	}
	public void Add(WorksheetPart part)
	{
		InnerArr.Add(part);
	}
	public virtual WorksheetPart[] ToArray()
	{
		return InnerArr.ToArray(typeof(WorksheetPart)) as WorksheetPart[];
	}
	public void Clear()
	{
		InnerArr.Clear();
	}
}

/// <summary>
/// Strongly typed collection of CellFormat
/// </summary>
internal class ProtectionItemList : System.Collections.IEnumerable
{
	private System.Collections.ArrayList Inner = new System.Collections.ArrayList();
	public ProtectionItemList()
	{
	}
	public System.Collections.IEnumerator GetEnumerator()
	{
		return Inner.GetEnumerator();
	}
	/// <summary>
	/// gets the Item at the specified index.
	/// </summary>
	public CellFormat this[int index]
	{
		get { return (CellFormat)Inner[index]; }
	}
	public virtual int IndexOf(CellFormat value)
	{
		return Inner.IndexOf(value);
	}
	public virtual int Append(CellFormat value)
	{
		return Inner.Add(value);
	}
	public int Count
	{
		get { return Inner.Count; }
	}
}

/// <summary>
/// A color with a name
/// </summary>
internal struct NamedColor
{
	private string name;
	private System.Drawing.Color color;
	public NamedColor(string name, System.Drawing.Color color)
	{
		this.name = name;
		this.color = color;
	}
	public string Name
	{
		get { return name; }
		set { name = value; }
	}
	public System.Drawing.Color Color
	{
		get { return color; }
		set { color = value; }
	}
}

/// <summary>
/// Reads a conditional formatting element with its ranges and rules
/// </summary>
internal class WorksheetReader
{
	private Worksheet2 document;

	public WorksheetReader(System.Xml.XmlReader reader)
	{
		if (reader != null)
		{
			Read(reader);
		}
	}

	internal Worksheet2 Document
	{
		get { return document; }
	}

	private void Read(System.Xml.XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}
		if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 63639), 59467))
		{
			return;
		}

		document = new Worksheet2();
		CellRangeList ranges = new CellRangeList();
		bool hasChildren = !reader.IsEmptyElement;
		int depth = reader.Depth;

		while (reader.MoveToNextAttribute())
		{
			if (reader.Name == StringDecoder.Decode(XorHelper.XorString("", 60002), 59936))
			{
				string[] parts = reader.Value.Split(new char[] { ' ' });
				for (int i = 0; i < parts.Length; i++)
				{
					ranges.Add(new CellsRange(parts[i]));
				}
			}
		}
		document.Ranges = ranges;

		if (!hasChildren)
		{
			return;
		}

		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57708), 62676))
			{
				ConditionalFormatReader formatReader = new ConditionalFormatReader(reader);
				document.Add(formatReader.Format);
			}
		}
	}

	public static Worksheet2 ReadSheet(System.Xml.XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return null;
		}
		if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 63639), 59467))
		{
			return null;
		}

		Worksheet2 sheet = new Worksheet2();
		CellRangeList ranges = new CellRangeList();
		bool hasChildren = !reader.IsEmptyElement;
		int depth = reader.Depth;

		while (reader.MoveToNextAttribute())
		{
			if (reader.Name == StringDecoder.Decode(XorHelper.XorString("", 60002), 59936))
			{
				string[] parts = reader.Value.Split(new char[] { ' ' });
				for (int i = 0; i < parts.Length; i++)
				{
					ranges.Add(new CellsRange(parts[i]));
				}
			}
		}
		sheet.Ranges = ranges;

		if (hasChildren)
		{
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57708), 62676))
				{
					ConditionalFormatReader formatReader = new ConditionalFormatReader(reader);
					sheet.Add(formatReader.Format);
				}
			}
		}
		return sheet;
	}
}
