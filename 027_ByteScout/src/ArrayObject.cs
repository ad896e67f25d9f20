using System;
using System.Collections.Generic;


// ReSharper disable InconsistentNaming
internal class ArrayObject : PdfObject
// ReSharper restore InconsistentNaming
{

	// ReSharper disable InconsistentNaming
	private readonly List<PdfObject> items = new List<PdfObject>();
	// ReSharper restore InconsistentNaming

	[System.Runtime.CompilerServices.IndexerName("Item")]
	public PdfObject this[Int32 index]
	{
		// ReSharper disable InconsistentNaming
		get { return GetItem(index); }
	}
	// ReSharper restore InconsistentNaming

	public Int32 Count
	// ReSharper disable InconsistentNaming
	{
		get { return items.Count; }
	}
	// ReSharper restore InconsistentNaming

	public Int32 Priority
	// ReSharper disable InconsistentNaming
	{
		get { return -1; }
		// ReSharper disable InconsistentNaming
		set { }
	}
	// ReSharper restore InconsistentNaming



	public ArrayObject()
	{
	}



	public void Add(PdfObject item)
	{
		if (item == null)
			return;

		items.Add(item);
	}



	public void RemoveAt(Int32 index)
	{
		if (index < items.Count && index >= 0)
			items.RemoveAt(index);
	}



	public void InsertAt(Int32 index, PdfObject item)
	{
		if (item == null)
			return;

		items.Insert(index, item);
	}



	// ReSharper disable InconsistentNaming
	public void Serialize(PdfWriter2 writer)
	// ReSharper restore InconsistentNaming
	{
		var stream = writer.awqo;

		stream.WriteByte(91);

		for (var i = 0; i < items.Count; i++)
		{
			if (i != 0)
				stream.WriteByte(32);

			var item = items[i];

			if (item is NameObject || item is StringObject)
			{
				if (!writer.awqt)
				{
					NameWriter.axlb(item.bgvq, stream);

					stream.WriteByte(32);

					stream.WriteByte(48);

					stream.WriteByte(32);

					stream.WriteByte(82);

					continue;
				}

				item.Serialize(writer);
				continue;
			}

			item.Serialize(writer);
		}

		stream.WriteByte(93);
	}



	// ReSharper disable InconsistentNaming
	public PdfObject Clone()
	// ReSharper restore InconsistentNaming
	{
		var copy = new ArrayObject();

		copy.items.AddRange(items);

		return copy;
	}



	public override String ToString()
	{
		var text = "";

		text += EmbeddedStringDecoder.DecodeString("", 61797);

		for (var i = 0; i < items.Count; i++)
		{
			if (i != 0)
				text += EmbeddedStringDecoder.DecodeString("", 63018);

			text += items[i].ToString();
		}

		text += EmbeddedStringDecoder.DecodeString("", 57837);

		return text;
	}



	// ReSharper disable InconsistentNaming
	public void Accept(LoadContext context)
	// ReSharper restore InconsistentNaming
	{
		for (var i = 0; i < Count; i++)
			GetItem(i).Accept(context);
	}



	// ReSharper disable InconsistentNaming
	public void Clear()
	// ReSharper restore InconsistentNaming
	{
		items.Clear();
	}



	#region Private

	private PdfObject GetItem(Int32 index)
	{
		if (index >= items.Count || index < 0)
			return null;

		var item = items[index];

		if (item is IIndirectObject)
		{
			item = (item as IIndirectObject).awqg();

			items.RemoveAt(index);

			items.Insert(index, item);
		}

		return item;
	}

	#endregion // Private
}
