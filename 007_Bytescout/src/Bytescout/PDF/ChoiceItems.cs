using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Provides access to choice items of <c>ChoiceField</c> derived classes.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ChoiceItems
	{
		private readonly PdfArray m_items;

		/// <summary>
		/// Event for item value inserting.
		/// </summary>
		internal event EventCallback ItemAdded;

		/// <summary>
		/// Event for data change.
		/// </summary>
		internal event ErrorCallback ItemsChanged;

		internal ChoiceItems(PdfArray dt) { m_items = dt; }

		/// <summary>
		/// Adds the specified value to the end of the list.
		/// </summary>
		public void Add(string value)
		{
			if(value == null)
			{
				value = "";
			}

			m_items.Add(new PdfString(value, false));
			if(ItemAdded != null) ItemAdded(this, new TextHolder(value));
			if(ItemsChanged != null) ItemsChanged(this);
		}

		/// <summary>
		/// Inserts the specified value at the specified zero-based position in the list.
		/// </summary>
		public void Insert(int index, string value)
		{
			if(index < 0 || index > this.Count)
				throw new IndexOutOfRangeException();

			if(value == null)
				value = "";

			m_items.Insert(index, new PdfString(value, false));
			if(ItemAdded != null) ItemAdded(this, new TextHolder(value));
			if(ItemsChanged != null) ItemsChanged(this);
		}

		/// <summary>
		/// Removes the value at the specified position from the list.
		/// </summary>
		public void Remove(int index)
		{
			if(index < 0 || index >= this.Count)
				throw new IndexOutOfRangeException();
			m_items.RemoveAt(index);
			if(ItemsChanged != null) ItemsChanged(this);
		}

		/// <summary>
		/// Removes the first occurrence of a specified value from the list.
		/// </summary>
		public void Remove(string item)
		{
			for(int i = 0; i < m_items.Count; i++)
			{
				if(this[i] == item)
				{
					Remove(i);
					return;
				}
			}
		}

		/// <summary>
		/// Clears items list.
		/// </summary>
		public void Clear()
		{
			m_items.Clear();
			if(ItemsChanged != null) ItemsChanged(this);
		}

		/// <summary>
		/// Converts item collection to array.
		/// </summary>
		public string[] ToArray()
		{
			string[] result = new string[this.Count];
			for(int i = 0; i < this.Count; i++)
				result[i] = this[i];
			return result;
		}

		/// <summary>
		/// Converts alternative item names collection to array.
		/// </summary>
		public string[] ToAltArray()
		{
			string[] result = new string[this.Count];
			for(int i = 0; i < this.Count; i++)
				result[i] = GetAltItem(i) + " " + i.ToString();
			return result;
		}

		/// <summary>
		/// Gets the value by specified index.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if(index < 0 || index >= Count)
					throw new IndexOutOfRangeException();

				PdfString itemString = m_items[index] as PdfString;
				if(itemString != null)
					return itemString.GetText();
				else
				{
					PdfArray itemPair = m_items[index] as PdfArray;
					if(itemPair != null)
					{
						PdfString pairString = itemPair[0] as PdfString;
						string value = null;
						if(pairString != null)
							value = pairString.GetText();

						if(value == null)
						{
							value = "";
						}

						return value;
					}
				}
				return "";
			}
		}

		/// <summary>
		/// Gets the alternative name of value by specified index.
		/// </summary>
		public string GetAltItem(int index)
		{
			if(index < 0 || index >= Count)
				throw new IndexOutOfRangeException();

			PdfString itemString = m_items[index] as PdfString;
			if(itemString != null)
				return itemString.GetText();
			else
			{
				PdfArray itemPair = m_items[index] as PdfArray;
				if(itemPair != null && itemPair.Count > 1)
				{
					PdfString pairString = itemPair[1] as PdfString;
					string value = null;
					if(pairString != null)
						value = pairString.GetText();

					if(value == null)
					{
						value = "";
					}

					return value;
				}
			}
			return "";
		}

		/// <summary>
		/// Gets the number of values.
		/// </summary>
		public int Count
		{
			get { return m_items.Count; }
		}
	}
}
