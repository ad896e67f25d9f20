/*
 * Keeps an ordered list of Outline objects alongside a backing dictionary, so that sibling
 * Next/Prev links, parent links and a stored count match the list. Every edit updates the list and
 * the links, then calls UpdateCount. The loading constructor rebuilds the list by walking a Next
 * chain, with a guard against cycles. The other constructor starts empty with a stored count of
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DebuggerDisplay("Count = {Count}")]
	public class OutlinesCollection : IEnumerable<Outline>
	{
		private readonly PdfDictionary2 dictionary;

		private readonly IDocumentAccessor dataProvider;

		private readonly List<Outline> outlines;

		internal OutlinesCollection(IDocumentAccessor dataProvider)
		{
			this.dataProvider = dataProvider;
			outlines = new List<Outline>();
			dictionary = new PdfDictionary2();
			dictionary.Set(StringLookup.GetString("", 61690), new PdfNumber(0.0));
		}

		internal OutlinesCollection(PdfDictionary2 dictionary, IDocumentAccessor dataProvider)
		{
			outlines = new List<Outline>();
			this.dataProvider = dataProvider;
			this.dictionary = dictionary;
			LoadOutlines();
		}

		public int Count
		{
			get
			{
				return outlines.Count;
			}
		}

		public Outline this[int index]
		{
			get
			{
				return outlines[index];
			}
		}

		/// <summary>
		/// Add inserts at index Count, so it follows InsertOutline's linking rules.
		/// </summary>
		public void Add(Outline outline)
		{
			InsertOutline(Count, outline);
		}

		public void Insert(int index, Outline outline)
		{
			if (index < 0 || index > Count)
			{
				throw new IndexOutOfRangeException();
			}
			InsertOutline(index, outline);
		}

		public void Remove(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new IndexOutOfRangeException();
			}
			// Removing the only item goes through Clear, because there are no neighbours left to
			// relink.
			if (Count == 1)
			{
				Clear();
				return;
			}
			outlines.RemoveAt(index);
			if (index == 0)
			{
				dictionary.Set(StringLookup.GetString("", 62514), outlines[0].GetDictionary());
				outlines[0].GetDictionary().Remove(StringLookup.GetString("", 63009));
			}
			else if (index == Count)
			{
				dictionary.Set(StringLookup.GetString("", 62964), outlines[Count - 1].GetDictionary());
				outlines[Count - 1].GetDictionary().Remove(StringLookup.GetString("", 62628));
			}
			else
			{
				// After RemoveAt, the former neighbours sit at index-1 and index, so they are
				// linked to each other. For example, removing B from [A,B,C] sets A.Next to C and
				// C.Prev to A.
				outlines[index - 1].Next = outlines[index].GetDictionary();
				outlines[index].Prev = outlines[index - 1].GetDictionary();
			}
			UpdateCount();
		}

		public void Clear()
		{
			GetDictionary().Remove(StringLookup.GetString("", 61943));
			GetDictionary().Remove(StringLookup.GetString("", 62488));
			outlines.Clear();
			UpdateCount();
		}

		internal PdfDictionary2 GetDictionary()
		{
			return dictionary;
		}

		/// <summary>
		/// The stored item is a clone bound to this collection's data provider, not the caller's
		/// object. On an empty list, index 0 equals Count, so both head and tail entries get the
		/// clone. Inserting at 1 into [A,B] sets clone.Next=B, B.Prev=clone, clone.Prev=A and
		/// A.Next=clone.
		/// </summary>
		private void InsertOutline(int index, Outline outline)
		{
			if (outline == null)
			{
				throw new ArgumentNullException(StringLookup.GetString("", 59941));
			}
			if (index < 0 || index > Count)
			{
				throw new IndexOutOfRangeException();
			}
			Outline outline2 = outline.CloneWithContext(dataProvider);
			if (index == 0)
			{
				dictionary.Set(StringLookup.GetString("", 58041), outline2.GetDictionary());
			}
			if (index == Count)
			{
				dictionary.Set(StringLookup.GetString("", 62953), outline2.GetDictionary());
			}
			if (index != Count)
			{
				outline2.Next = outlines[index].GetDictionary();
				outlines[index].Prev = outline2.GetDictionary();
			}
			if (index != 0)
			{
				outline2.Prev = outlines[index - 1].GetDictionary();
				outlines[index - 1].Next = outline2.GetDictionary();
			}
			outline2.Parent = GetDictionary();
			outlines.Insert(index, outline2);
			UpdateCount();
		}

		private void LoadOutlines()
		{
			PdfDictionary2 first = dictionary[StringLookup.GetString("", 59031)] as PdfDictionary2;
			// With no head dictionary present, the collection stays empty.
			if (first == null)
			{
				return;
			}
			Dictionary<int, List<PdfDictionary2>> visited = new Dictionary<int, List<PdfDictionary2>>();
			MarkVisited(visited, first);
			Outline item = new Outline(first, dataProvider);
			outlines.Add(item);
			// The walk ends when an outline has no Next or when MarkVisited sees a dictionary
			// again.
			while (item.Next != null)
			{
				PdfDictionary2 next = item.Next;
				if (!MarkVisited(visited, next))
				{
					break;
				}
				item = new Outline(next, dataProvider);
				outlines.Add(item);
			}
		}

		/// <summary>
		/// Tracks dictionaries by reference identity, using identity-hash buckets and
		/// ReferenceEquals. It returns false on a repeat, so a chain A→B→A loads only two outlines.
		/// </summary>
		private static bool MarkVisited(Dictionary<int, List<PdfDictionary2>> visited, PdfDictionary2 entry)
		{
			int key = RuntimeHelpers.GetHashCode(entry);
			List<PdfDictionary2> bucket;
			if (!visited.TryGetValue(key, out bucket))
			{
				bucket = new List<PdfDictionary2>();
				visited.Add(key, bucket);
			}
			foreach (PdfDictionary2 seen in bucket)
			{
				if (ReferenceEquals(seen, entry))
				{
					return false;
				}
			}
			bucket.Add(entry);
			return true;
		}

		/// <summary>
		/// The stored count is replaced by the list size only when it is absent or non-negative. A
		/// stored -3, for example, stays unchanged.
		/// </summary>
		private void UpdateCount()
		{
			PdfNumber count = dictionary[StringLookup.GetString("", 62628)] as PdfNumber;
			if (count == null || count.GetValue() >= 0.0)
			{
				dictionary.Set(StringLookup.GetString("", 62628), new PdfNumber(Count));
			}
		}

		[ComVisible(false)]
		public IEnumerator<Outline> GetEnumerator()
		{
			return outlines.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
