/*
 * Keeps a PDF array of coordinate arrays together with a parallel list of PointsArray wrappers,
 * one per stroke, at the same index in both. Each wrapper's PointsChanged is forwarded as an
 * InkListChanged notification, as are additions and removals, so an owner such as InkAnnotation
 * can react to any edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
namespace Bytescout.PDF
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [DebuggerDisplay("Count = {Count}")]
  public class InkList
  {
    /// <summary>
    /// Count is read from this array, so it must stay in step with arrays.
    /// </summary>
    private readonly PdfArray storage;
    private readonly List<PointsArray> arrays;
    /// <summary>
    /// Given to arrays added later, which then convert points through this page.
    /// </summary>
    private Page ownerPage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ChangeCallback inkListChanged;
    internal event ChangeCallback InkListChanged
    {
      add
      {
        // Lock-free subscribe: the combined delegate is stored only if the field still holds the
        // value it was built from; otherwise the loop retries with the newer value, so no
        // concurrent subscription is lost.
        ChangeCallback current = this.inkListChanged;
        ChangeCallback previous;
        do
        {
          previous = current;
          ChangeCallback combined = (ChangeCallback)Delegate.Combine(previous, value);
          current = Interlocked.CompareExchange<ChangeCallback>(ref this.inkListChanged, combined, previous);
        }
        while (current != previous);
      }
      remove
      {
        ChangeCallback current = this.inkListChanged;
        ChangeCallback previous;
        do
        {
          previous = current;
          ChangeCallback reduced = (ChangeCallback)Delegate.Remove(previous, value);
          current = Interlocked.CompareExchange<ChangeCallback>(ref this.inkListChanged, reduced, previous);
        }
        while (current != previous);
      }
    }
    public PointsArray this[int index]
    {
      get
      {
        return this.arrays[index];
      }
    }
    public int Count
    {
      get
      {
        return this.storage.Count;
      }
    }
    internal PdfArray Storage
    {
      get
      {
        return this.storage;
      }
    }
    internal Page OwnerPage
    {
      get
      {
        return this.ownerPage;
      }
      set
      {
        this.ownerPage = value;
      }
    }
    /// <summary>
    /// Creates new instance of the <see cref="T:Bytescout.PDF.InkList" /> object.
    /// </summary>
    public InkList()
    {
      this.storage = new PdfArray();
      this.arrays = new List<PointsArray>();
    }
    /// <summary>
    /// Creates new instance of the <see cref="T:Bytescout.PDF.InkList" /> object and fills list with <paramref name="arrays" />.
    /// </summary>
    public InkList(IEnumerable<PointsArray> arrays)
    {
      // The given arrays are adopted, not copied: their coordinate arrays go into storage, and
      // their later edits raise InkListChanged. No notification is raised here.
      if (arrays == null)
        throw new ArgumentNullException();
      this.storage = new PdfArray();
      this.arrays = new List<PointsArray>();
      IEnumerator<PointsArray> enumerator = arrays.GetEnumerator();
      while (enumerator.MoveNext())
      {
        this.storage.Add(enumerator.Current.Coordinates);
        this.arrays.Add(enumerator.Current);
        enumerator.Current.PointsChanged += new ReportCallback(this.OnArrayChanged);
      }
    }
    internal InkList(PdfArray b, Page i)
    {
      this.storage = b;
      this.ownerPage = i;
      this.arrays = new List<PointsArray>();
      for (int arrayIndex = 0; arrayIndex < this.storage.Count; arrayIndex++)
      {
        // Entries that are not arrays get an empty wrapper, so indices still match storage.
        PdfArray coordinates = b[arrayIndex] as PdfArray ?? new PdfArray();
        this.arrays.Add(new PointsArray(coordinates, i));
        this.arrays[arrayIndex].PointsChanged += new ReportCallback(this.OnArrayChanged);
      }
    }
    /// <summary>
    /// Adds the <paramref name="array" />.
    /// </summary>
    public void AddArray(PointsArray array)
    {
      if (array == null)
        throw new ArgumentNullException();
      // The points are copied into a new array bound to this list's page. ToArray reads them in
      // the source's coordinates, and AddRange stores them through this page's conversion, so the
      // caller's array stays separate. Subscribing after filling avoids one notification per
      // point; a single InkListChanged follows.
      PointsArray added = new PointsArray();
      added.OwnerPage = this.ownerPage;
      added.AddRange(array.ToArray());
      added.PointsChanged += new ReportCallback(this.OnArrayChanged);
      this.storage.Add(added.Coordinates);
      this.arrays.Add(added);
      if (this.inkListChanged == null)
        return;
      this.inkListChanged(this);
    }
    /// <summary>
    /// Removes array under specified <paramref name="index" />.
    /// </summary>
    public void RemoveArray(int index)
    {
      if (index < 0 || index >= this.storage.Count)
        throw new IndexOutOfRangeException();
      // Unsubscribing first stops the removed wrapper from notifying this list later.
      this.arrays[index].PointsChanged -= new ReportCallback(this.OnArrayChanged);
      this.storage.RemoveAt(index);
      this.arrays.RemoveAt(index);
      if (this.inkListChanged == null)
        return;
      this.inkListChanged(this);
    }
    /// <summary>
    /// Removes all arrays.
    /// </summary>
    public void Clear()
    {
      // Count shrinks with each removal, so it is captured first. Index 0 is removed each time,
      // raising InkListChanged once per stroke: three strokes give three notifications.
      int count = this.Count;
      for (int arrayIndex = 0; arrayIndex < count; arrayIndex++)
        this.RemoveArray(0);
    }
    private void OnArrayChanged(object sender)
    {
      if (this.inkListChanged == null)
        return;
      this.inkListChanged(this);
    }
  }
}
