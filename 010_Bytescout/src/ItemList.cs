/*
 * Wraps a List<T> so callers can only index and count, while adding items stays internal.
 */
using System.Collections.Generic;

class ItemList<T>  {
	private readonly List<T> items;

	public T this[int index] {
		get {
			return items[index];
		}
	}

	public int Count {
		get {
			return items.Count;
		}
	}

	internal ItemList() => items=new List<T>();
	internal void Add(T item) {
		items.Add(item);
	}
}
