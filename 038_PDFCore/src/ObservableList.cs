using System;
using System.Collections.Generic;

/// <summary>
/// A list that raises an event whenever its contents change.
/// </summary>
/// <typeparam name="T">Type of the items in the list.</typeparam>
internal class ObservableList<T> : System.Collections.Generic.IList<T>
{
  // Variables
  private readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

  // Enums
  public enum ChangeKind
  {
    Added = 0,
    Removed = 1,
    Cleared = 2,
    Reset = 3
  }

  // Events
  internal delegate void ChangedHandler(object sender, ObservableList<T>.ChangeKind action, int index);
  public event ObservableList<T>.ChangedHandler Changed;

  // Constructors
  public ObservableList() {    
  }

  public ObservableList(params T[] items ) {
    foreach ( T item in items)
      this.items.Add(item);
  }

  public ObservableList(int capacity) {
    this.items = new System.Collections.Generic.List<T>(capacity);
  }

  public ObservableList(System.Collections.Generic.IEnumerable<T> collection) {
    this.items = new System.Collections.Generic.List<T>(collection);
  }

  protected void RaiseChanged(ObservableList<T>.ChangeKind action, int index)
  {
    if (this.Changed != null)
      this.Changed(this, action, index);
  }
    
  // Functions

  /// <summary>
  /// Method required by the IEnumerable, IEnumerable&lt;T&gt; interfaces.
  /// </summary>
  /// <returns>Returns the enumerator</returns>
  public System.Collections.Generic.IEnumerator<T> GetEnumerator()
  {
    return this.items.GetEnumerator();
  }

  /// <summary>
  /// Non-generic enumerator required by the IEnumerable interface.
  /// </summary>
  /// <returns>Returns the enumerator</returns>
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumerator();
  }

  /// <summary>
  /// Adds an item to the end of the collection.
  /// </summary>
  /// <param name="item">item to be added</param>
  public void Add(T item)
  {
    this.items.Add(item);
    this.RaiseChanged(ObservableList<T>.ChangeKind.Added, this.items.Count - 1);
  }

  /// <summary>
  /// Clears the collection.
  /// </summary>
  public void Clear()
  {
    this.items.Clear();
    this.RaiseChanged(ObservableList<T>.ChangeKind.Cleared, -1);
  }

  /// <summary>
  /// Checks if an item exists in the collection.
  /// </summary>
  /// <param name="item">item to be checked</param>
  /// <returns>Returns true if an item exists in the collection, or false if not.</returns>
  public bool Contains(T item)
  {
    return this.items.Contains(item);
  }

  public void CopyTo(T[] array, int arrayIndex)
  {
    this.items.CopyTo(array, arrayIndex);
  }

  public bool Remove(T item)
  {
    int idx = this.items.IndexOf(item);
    if (idx != -1)
    {
      this.items.RemoveAt(idx);
      this.RaiseChanged(ObservableList<T>.ChangeKind.Removed, idx);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Get the number of items in the collection
  /// </summary>
  public int Count
  {
    get { return this.items.Count; }
  }

  public bool IsReadOnly
  {
    get { return false; }
  }

  public int IndexOf(T item)
  {
    return this.items.IndexOf(item);
  }

  public void Insert(int index, T item)
  {
    this.items.Insert(index, item);
    this.RaiseChanged(ObservableList<T>.ChangeKind.Added, index);
  }

  public void RemoveAt(int index)
  {
    this.items.RemoveAt(index);
    this.RaiseChanged(ObservableList<T>.ChangeKind.Removed, index);
  }

  public T this[int index] {
    get { return this.items[index]; }
    set { this.items[index] = value; }
  }

  /// <summary>
  /// Replaces the contents of the collection with the given items and raises a single Reset change.
  /// </summary>
  /// <param name="itemsToAdd">items that make up the new collection</param>
  public void ReplaceAll(System.Collections.Generic.IEnumerable<T> itemsToAdd)
  {        
    this.items.Clear();
    this.items.AddRange(itemsToAdd);
    this.RaiseChanged(ObservableList<T>.ChangeKind.Reset, -1);
  }

  /// <summary>
  /// Copies the items of the collection into an array.
  /// </summary>
  /// <returns>Returns an array containing the items of the collection.</returns>
  public T[] ToArray()
  {
    return this.items.ToArray();
  }
}
