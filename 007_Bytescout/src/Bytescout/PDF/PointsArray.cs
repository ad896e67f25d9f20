/*
 * Presents a flat PDF number array [x0, y0, x1, y1, ...] as a list of points. With an owner page,
 * reading subtracts the page box's Left from x and replaces y with Bottom minus y, and writing
 * applies the inverse. Callers therefore work in page-relative coordinates while the array holds
 * the stored ones. Adds, inserts and stores all go through the indexer setter, which converts and
 * raises PointsChanged; InkList listens to that event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
namespace Bytescout.PDF
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class PointsArray
  {
    /// <summary>
    /// Two numbers per point; Count ignores an odd trailing number.
    /// </summary>
    private readonly PdfArray coordinates;
    private Page ownerPage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ReportCallback pointsChanged;

    /// <summary>
    /// Gets the description of the point with the specified <paramref name="index" />.
    /// </summary>
    public PointF this[int index]
    {
      get
      {
        if (index < 0 || index >= this.coordinates.Count / 2)
          throw new IndexOutOfRangeException();
        // Entries that are not numbers read as zero.
        PdfNumber xNumber = this.coordinates[index * 2] as PdfNumber ?? new PdfNumber(0.0);
        PdfNumber yNumber = this.coordinates[index * 2 + 1] as PdfNumber ?? new PdfNumber(0.0);
        float x = (float)xNumber.GetValue();
        float y = (float)yNumber.GetValue();
        if (this.ownerPage != null)
        {
          x -= this.ownerPage.PageBox.Left;
          y = this.ownerPage.PageBox.Bottom - y;
        }
        return new PointF(x, y);
      }
      set
      {
        if (index < 0 || index >= this.coordinates.Count / 2)
          throw new IndexOutOfRangeException();
        // With Left 10 and Bottom 800, setting (5, 100) stores (15, 700), and the getter turns
        // that back into (15 - 10, 800 - 700) = (5, 100).
        if (this.ownerPage != null)
        {
          value.X = value.X + this.ownerPage.PageBox.Left;
          value.Y = this.ownerPage.PageBox.Bottom - value.Y;
        }
        // The second removal at the same position takes the old y, since the x before it is gone.
        // Inserting Y and then X at that position leaves X first.
        this.coordinates.RemoveAt(index * 2);
        this.coordinates.RemoveAt(index * 2);
        this.coordinates.Insert(index * 2, new PdfNumber(value.Y));
        this.coordinates.Insert(index * 2, new PdfNumber(value.X));
        if (this.pointsChanged == null)
          return;
        this.pointsChanged(this);
      }
    }
    /// <summary>
    /// Gets the primary points number.
    /// </summary>
    public int Count
    {
      get
      {
        return this.coordinates.Count / 2;
      }
    }
    internal PdfArray Coordinates
    {
      get
      {
        return this.coordinates;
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
    internal event ReportCallback PointsChanged
    {
      add
      {
        // Same lock-free combine-and-retry pattern as InkList.InkListChanged.
        ReportCallback current = this.pointsChanged;
        ReportCallback previous;
        do
        {
          previous = current;
          ReportCallback combined = (ReportCallback)Delegate.Combine(previous, value);
          current = Interlocked.CompareExchange<ReportCallback>(ref this.pointsChanged, combined, previous);
        }
        while (current != previous);
      }
      remove
      {
        ReportCallback current = this.pointsChanged;
        ReportCallback previous;
        do
        {
          previous = current;
          ReportCallback reduced = (ReportCallback)Delegate.Remove(previous, value);
          current = Interlocked.CompareExchange<ReportCallback>(ref this.pointsChanged, reduced, previous);
        }
        while (current != previous);
      }
    }
    /// <summary>
    /// Creates an instance of the new <see cref="T:Bytescout.PDF.PointsArray" /> object.
    /// </summary>
    public PointsArray()
    {
      this.coordinates = new PdfArray();
    }
    /// <summary>
    /// Creates an instance of the new <see cref="T:Bytescout.PDF.PointsArray" /> object and fills it with the <paramref name="points" />.
    /// </summary>
    public PointsArray(IEnumerable<PointF> points)
    {
      if (points == null)
        throw new ArgumentNullException();
      // Points are stored as given, with no page conversion and no notification.
      this.coordinates = new PdfArray();
      IEnumerator<PointF> enumerator = points.GetEnumerator();
      while (enumerator.MoveNext())
      {
        PointF point = enumerator.Current;
        this.coordinates.Add(new PdfNumber(point.X));
        this.coordinates.Add(new PdfNumber(point.Y));
      }
    }
    internal PointsArray(PdfArray b, Page i)
    {
      // Wraps the given array without copying, so edits here change that PDF data.
      this.coordinates = b;
      this.ownerPage = i;
    }
    /// <summary>
    /// Adds a point with the specified coordinates.
    /// </summary>
    public void AddPoint(float x, float y)
    {
      // Two zero placeholders make index Count - 1 valid for the setter, which then converts the
      // point and notifies.
      this.coordinates.Add(new PdfNumber(0.0));
      this.coordinates.Add(new PdfNumber(0.0));
      this[this.Count - 1] = new PointF(x, y);
    }
    /// <summary>
    /// Adds the <paramref name="point" />.
    /// </summary>
    [ComVisible(false)]
    public void AddPoint(PointF point)
    {
      this.coordinates.Add(new PdfNumber(0.0));
      this.coordinates.Add(new PdfNumber(0.0));
      this[this.Count - 1] = point;
    }
    /// <summary>
    /// Adds array of the <paramref name="points" />.
    /// </summary>
    [ComVisible(false)]
    public void AddRange(IEnumerable<PointF> points)
    {
      if (points == null)
        throw new ArgumentNullException();
      // Each point goes through AddPoint, so n points raise PointsChanged n times; an empty
      // sequence adds nothing.
      IEnumerator<PointF> enumerator = points.GetEnumerator();
      while (enumerator.MoveNext())
        this.AddPoint(enumerator.Current);
    }
    /// <summary>
    /// Removes point with the specified <paramref name="index" />.
    /// </summary>
    public void RemovePoint(int index)
    {
      if (index < 0 || index >= this.coordinates.Count / 2)
        throw new IndexOutOfRangeException();
      // The loop runs twice, both times at index * 2: first for the x, then for the y that has
      // shifted into its place.
      for (int position = index * 2; position <= index * 2 + 1; position++)
        this.coordinates.RemoveAt(index * 2);
      if (this.pointsChanged == null)
        return;
      this.pointsChanged(this);
    }
    /// <summary>
    /// Inserts new <paramref name="point" /> at the position of the <paramref name="index" />.
    /// </summary>
    public void Insert(int index, PointF point)
    {
      // The index must name an existing point, so this cannot append (AddPoint does) and throws on
      // an empty array. The placeholders push the old point one place on before the setter fills
      // the new one.
      if (index < 0 || index >= this.coordinates.Count / 2)
        throw new IndexOutOfRangeException();
      this.coordinates.Insert(index * 2, new PdfNumber(0.0));
      this.coordinates.Insert(index * 2, new PdfNumber(0.0));
      this[index] = point;
    }
    /// <summary>
    /// Removes all points.
    /// </summary>
    public void Clear()
    {
      // One notification for the whole clear.
      this.coordinates.Clear();
      if (this.pointsChanged == null)
        return;
      this.pointsChanged(this);
    }
    /// <summary>
    /// Returns an array with the all primary points.
    /// </summary>
    public PointF[] ToArray()
    {
      // Points come through the indexer, so they are page-relative when an owner page is set.
      PointF[] points = new PointF[this.Count];
      for (int pointIndex = 0; pointIndex < points.Length; pointIndex++)
        points[pointIndex] = this[pointIndex];
      return points;
    }
  }
}
