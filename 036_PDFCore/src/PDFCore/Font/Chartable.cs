/*
 * Stores code-to-value pairs as byte arrays in a list and finds them by binary search: by key on
 * the main list, and by value on a separate sorted copy. Add only appends. Lookups by key,
 * Contains and Remove therefore give correct results only after Sort has ordered the list with the
 * key comparer. getKeyByValue builds the value-sorted copy on first use and then keeps it. Entries
 * added later are not found by value until SortByValues runs again.
 */
using System;
using System.Collections;

namespace PDFCore.Font
{
	internal class Bytes2Bytes
	{
		public byte[] Key;

		public byte[] Value;

		public Bytes2Bytes(byte[] key, byte[] value)
		{
			Key = key;
			Value = value;
		}
	}

	internal class Chartable
	{
		/// <summary>
		/// Orders keys by length first, then byte by byte as unsigned values: {0x05} sorts before
		/// {0x00, 0x01}, and {0x00, 0x02} before {0x00, 0x10}.
		/// </summary>
		private class Bytes2BytesComparerByKey : IComparer
		{
			public int Compare(object x, object y)
			{
				Bytes2Bytes bx = (Bytes2Bytes) x;
				Bytes2Bytes by = (Bytes2Bytes) y;
				int d = bx.Key.Length - by.Key.Length;
				if (d > 0)
				{
					return 1;
				}
				if (d < 0)
				{
					return -1;
				}
				for (int i = 0; i < bx.Key.Length; i++)
				{
					int r = bx.Key[i] - by.Key[i];
					if (r > 0)
					{
						return 1;
					}
					if (r < 0)
					{
						return -1;
					}
				}
				return 0;
			}
		}

		private class Bytes2BytesComparerByValue : IComparer
		{
			public int Compare(object x, object y)
			{
				Bytes2Bytes bx = (Bytes2Bytes) x;
				Bytes2Bytes by = (Bytes2Bytes) y;
				int d = bx.Value.Length - by.Value.Length;
				if (d > 0)
				{
					return 1;
				}
				if (d < 0)
				{
					return -1;
				}
				for (int i = 0; i < bx.Value.Length; i++)
				{
					int r = bx.Value[i] - by.Value[i];
					if (r > 0)
					{
						return 1;
					}
					if (r < 0)
					{
						return -1;
					}
				}
				return 0;
			}
		}

		private ArrayList _arrayList = new ArrayList();

		private Bytes2BytesComparerByKey _comparer = new Bytes2BytesComparerByKey();

		private Bytes2BytesComparerByValue _comparerByValue = new Bytes2BytesComparerByValue();

		private ArrayList _valuesSorted;


		public void Add(object key, object value)
		{
			_arrayList.Add(new Bytes2Bytes((byte[]) key, (byte[]) value));
		}

		/// <summary>
		/// Throws ArgumentException when the key is absent; with duplicate keys only the entry the
		/// search lands on is removed.
		/// </summary>
		public void Remove(object key)
		{
			int index = _arrayList.BinarySearch(new Bytes2Bytes((byte[]) key, null), _comparer);

			if (index < 0)
			{
				throw new ArgumentException("Key does not exist in the collection.", "key");
			}

			_arrayList.RemoveAt(index);
		}

		public byte[] this[byte[] key]
		{
			get
			{
				int v = _arrayList.BinarySearch(new Bytes2Bytes(key, null), _comparer);
				if (v >= 0)
				{
					return ((Bytes2Bytes) _arrayList[v]).Value;
				}
				return null;
			}
		}

		public byte[] getKeyByValue(byte[] val)
		{
			if (_valuesSorted == null)
			{
				SortByValues();
			}
			int idx = _valuesSorted.BinarySearch(new Bytes2Bytes(null, val), _comparerByValue);
			if (idx >= 0)
			{
				return ((Bytes2Bytes) _valuesSorted[idx]).Key;
			}
			return null;
		}

		public bool Contains(byte[] key)
		{
			int v = _arrayList.BinarySearch(new Bytes2Bytes(key, null), _comparer);
			return v >= 0;
		}

		public void Sort()
		{
			_arrayList.Sort(_comparer);
		}

		/// <summary>
		/// Copies the current list rather than reordering it, so the main list keeps its key order.
		/// </summary>
		public void SortByValues()
		{
			if (_valuesSorted != null)
			{
				_valuesSorted.Clear();
				_valuesSorted = null;
			}
			_valuesSorted = new ArrayList(_arrayList);
			_valuesSorted.Sort(_comparerByValue);
		}
	}
}
