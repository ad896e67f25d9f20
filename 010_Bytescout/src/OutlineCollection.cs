/*
 * Keeps an outline node's children as an ordered list of Outline wrappers, mirrored into a doubly
 * linked chain of dictionaries under the parent store. Each Add or Insert stores a clone of the
 * given outline, links it to its neighbours, points it back at the parent, and refreshes the
 * parent's first, last and count entries. Load rebuilds the list from an existing store by
 * following next links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class OutlineCollection : IEnumerable<Outline>
{
	/// <summary>
	/// The parent dictionary, which can be an Outline's own store, so edits here change that
	/// outline.
	/// </summary>
	private readonly PdfDictionary store;
	private readonly PdfDocument2 document;
	private readonly List<Outline> items = new List<Outline>();

	internal OutlineCollection(PdfDocument2 document)
	{
		this.document = document;
		store = new PdfDictionary();
		// A new standalone collection starts with a count of zero.
		store.Set(StringDecryptor.DecryptString("", 58615), new PdfNumber(0.0));
	}

	internal OutlineCollection(PdfDictionary store, PdfDocument2 document)
	{
		this.document = document;
		this.store = store;
		Load();
	}

	public int Count
	{
		get
		{
			return this.items.Count;
		}
	}

	public Outline this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public void Add(Outline outline)
	{
		InsertCore(Count, outline);
	}

	public void Insert(int index, Outline outline)
	{
		if (index < 0 || index > Count)
		{
			throw new IndexOutOfRangeException();
		}
		InsertCore(index, outline);
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new IndexOutOfRangeException();
		}
		// Removing the only item goes through Clear, so the first and last entries are dropped
		// rather than left pointing at a removed item.
		if (Count == 1)
		{
			Clear();
			return;
		}
		items.RemoveAt(index);
		// After items.RemoveAt, Count is already one smaller, so index == Count means the old last
		// item was removed. In [A,B,C], removing 1 leaves [A,C] and links A.Next to C and
		// C.Previous to A.
		if (index == 0)
		{
			store.Set(StringDecryptor.DecryptString("", 61319), items[0].GetStore());
			items[0].GetStore().Remove(StringDecryptor.DecryptString("", 61961));
		}
		else if (index == Count)
		{
			store.Set(StringDecryptor.DecryptString("", 58992), items[Count - 1].GetStore());
			items[Count - 1].GetStore().Remove(StringDecryptor.DecryptString("", 59961));
		}
		else
		{
			items[index - 1].Next = items[index].GetStore();
			items[index].Previous = items[index - 1].GetStore();
		}
		UpdateCount();
	}

	public void Clear()
	{
		this.GetItemStore().Remove(StringDecryptor.DecryptString("", 59094));
		this.GetItemStore().Remove(StringDecryptor.DecryptString("", 62325));
		items.Clear();
		UpdateCount();
	}

	internal PdfDictionary GetItemStore()
	{
		return this.store;
	}

	private void InsertCore(int index, Outline outline)
	{
		if (outline == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 62554));
		}
		if (index < 0 || index > Count)
		{
			throw new IndexOutOfRangeException();
		}
		// The collection stores and links the clone, not the argument. Count here is still the
		// size before the insertion.
		Outline copy = outline.Clone(this.document);
		if (index == 0)
		{
			this.store.Set(StringDecryptor.DecryptString("", 58060), copy.GetStore());
		}
		if (index == Count)
		{
			store.Set(StringDecryptor.DecryptString("", 59411), copy.GetStore());
		}
		// In an empty list, index 0 is both first and last. Inserting at 1 into [A,B] sets
		// copy.Next to B, B.Previous to copy, copy.Previous to A and A.Next to copy.
		if (index != Count)
		{
			copy.Next = items[index].GetStore();
			items[index].Previous = copy.GetStore();
		}
		if (index != 0)
		{
			copy.Previous = items[index - 1].GetStore();
			items[index - 1].Next = copy.GetStore();
		}
		copy.Parent = this.GetItemStore();
		this.items.Insert(index, copy);
		UpdateCount();
	}

	private void Load()
	{
		PdfDictionary first = this.store[StringDecryptor.DecryptString("", 58377)] as PdfDictionary;
		if (first == null)
		{
			return;
		}
		Outline outline = new Outline(first, document);
		items.Add(outline);
		PdfDictionary next = outline.Next;
		// Stops at a missing next link or at a dictionary already seen by reference, so a cyclic
		// chain loads each entry once.
		while (next != null && !items.Exists(item => ReferenceEquals(item.GetStore(), next)))
		{
			outline = new Outline(next, document);
			items.Add(outline);
			next = outline.Next;
		}
	}

	private void UpdateCount()
	{
		PdfNumber count = this.store[StringDecryptor.DecryptString("", 60675)] as PdfNumber;
		// A negative stored count is left as it is, so its sign survives adds and removes;
		// otherwise it is set to the item count.
		if (count == null || count.GetValue() >= 0.0)
		{
			store.Set(StringDecryptor.DecryptString("", 60675), new PdfNumber(Count));
		}
	}

	[ComVisible(false)]
	public IEnumerator<Outline> GetEnumerator()
	{
		return this.items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
