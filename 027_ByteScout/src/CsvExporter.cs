/*
 * Turns OCR-processed pages into CSV text and writes it out, alongside a self-disposing list, an
 * image-format holder and a list of image filter steps. In CsvExporter, ReadRange checks parser
 * state, clamps the page range, prepares each page, reports progress and collects the rows that
 * FormatPage renders. The Write, WriteAt, WriteStream, WriteLine and ReadStreamLine methods first
 * build the text through ReadAll, ReadRange or ReadLine, then write it to a file or stream.
 * DisposableList remembers the last index read and, when it owns its items, disposes the previous
 * item on moving to another index. TokenList keeps filter kinds paired with their steps in
 * insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// A List whose indexer tracks the last index read, so that only one owned item is live at a time
/// while callers step through it.
/// </summary>
internal class DisposableList<T> : List<T> where T : IDisposable
{
	private int currentIndex;

	private bool ownsItems;

	public int CurrentIndex
	{
		get
		{
			return currentIndex;
		}
		private set
		{
			currentIndex = value;
		}
	}

	public bool OwnsItems
	{
		get
		{
			return ownsItems;
		}
		set
		{
			ownsItems = value;
		}
	}

	public DisposableList(IEnumerable<T> items)
		: this(items, false)
	{
	}

	public DisposableList(IEnumerable<T> items, bool ownsItems)
	{
		CurrentIndex = -1;
		OwnsItems = ownsItems;
		base.AddRange(items);
	}

	/// <summary>
	/// Reading a different index while OwnsItems is true first disposes the item at CurrentIndex
	/// and nulls its slot. For example, reading 0 and then 1 disposes item 0. The slot that was
	/// left stays null, so going back to it returns default(T).
	/// </summary>
	public new T this[int index]
	{
		get
		{
			if (OwnsItems && CurrentIndex != -1 && CurrentIndex != index)
			{
				DisposeAt(CurrentIndex);
			}
			if (CurrentIndex != index)
			{
				CurrentIndex = index;
			}
			return base[index];
		}
		set
		{
			base[index] = value;
		}
	}

	/// <summary>
	/// Reads through the indexer, so with OwnsItems set and a different CurrentIndex, that item is
	/// disposed first. The slot is then set to default(T). A slot that is already null throws.
	/// </summary>
	public void DisposeAt(int index)
	{
		if (this[index] != null)
		{
			T item = this[index];
			item.Dispose();
			this[index] = default(T);
		}
		else
		{
			throw new Exception("Free() on null element");
		}
	}

	/// <summary>
	/// Enumerates the base list without using the new indexer, so no automatic disposal happens.
	/// Null slots are skipped, and the list is emptied afterwards.
	/// </summary>
	public void DisposeAll()
	{
		foreach (T item in this)
		{
			if (item != null)
			{
				item.Dispose();
			}
		}
		Clear();
	}
}

/// <summary>
/// Each property returns the matching System.Drawing.Imaging.ImageFormat. The host is only stored
/// and exposed.
/// </summary>
internal class ImageFormats
{
	private readonly IOcrDocument host;

	internal IOcrDocument Host
	{
		get
		{
			return host;
		}
	}

	internal ImageFormats(IOcrDocument host)
	{
		this.host = host;
	}

	public ImageFormat BmpFormat
	{
		get
		{
			return ImageFormat.Bmp;
		}
	}

	public ImageFormat JpegFormat
	{
		get
		{
			return ImageFormat.Jpeg;
		}
	}

	public ImageFormat PngFormat
	{
		get
		{
			return ImageFormat.Png;
		}
	}

	public ImageFormat TiffFormat
	{
		get
		{
			return ImageFormat.Tiff;
		}
	}
}

internal class CsvExporter : PdfOcrProcessor, ITextFile
{
	/// <summary>
	/// Defaults to the current culture's list separator, for example "," or ";", so the CSV matches
	/// local spreadsheet settings.
	/// </summary>
	private string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

	private string quote = "\"";

	private StringBuilder textBuffer;

	private bool outputEnabled;

	/// <summary>
	/// Null is stored as an empty string, so cells are then joined with nothing between them. The
	/// value "tab", in any case, is turned into a tab character by FormatPage.
	/// </summary>
	public string Separator
	{
		get
		{
			return separator;
		}
		set
		{
			separator = value ?? "";
		}
	}

	[DefaultValue("\"")]
	public string Quote
	{
		get
		{
			return quote;
		}
		set
		{
			quote = value ?? "";
		}
	}

	public bool IsOutputEnabled
	{
		get
		{
			return outputEnabled;
		}
		set
		{
			outputEnabled = value;
		}
	}

	public CsvExporter()
	{
		Initialize();
	}

	public CsvExporter(string name, string key)
		: base(name, key)
	{
		separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
		quote = "\"";
		Initialize();
	}

	/// <summary>
	/// Run by both constructors: clears any column or custom bounds and turns page output off until
	/// a caller enables it.
	/// </summary>
	private void Initialize()
	{
		ColumnBoundaries = null;
		CustomBounds = null;
		IsOutputEnabled = false;
	}

	public string ReadAll()
	{
		return ReadRange(0, -1);
	}

	/// <summary>
	/// Negative startPage becomes 0, and a negative or too-large endPage becomes the last page.
	/// With 5 pages, ReadRange(-3, 10) covers pages 0 to 4. A start past the end throws.
	/// </summary>
	public string ReadRange(int startPage, int endPage)
	{
		if (!Context.bhft)
		{
			throw new OcrException("Invalid parser state.");
		}
		if (currentDocument == null)
		{
			throw new OcrException("NULL transform set.");
		}
		if (startPage < 0)
		{
			startPage = 0;
		}
		if (endPage < 0 || endPage > Pages2.Count - 1)
		{
			endPage = Pages2.Count - 1;
		}
		if (startPage > endPage)
		{
			throw new OcrException("The first page is greater than the last page.");
		}
		FlushState();
		bool cancelled = false;
		StringBuilder stringBuilder = new StringBuilder();
		float num = 0f;
		// With TrimLines set, FormatPage also gathers every kept cell into textBuffer, and that
		// text is passed to ClassifyText after the last page.
		if (TrimLines)
		{
			textBuffer = new StringBuilder();
		}
		try
		{
			for (int i = startPage; i <= endPage; i++)
			{
				// The for-loop variable is shared by all iterations, so the lambda needs this
				// per-iteration copy to report the right page.
				int pageIndex = i;
				PageItem page = (PageItem)Pages2[i];
				page.agmc = (double progress, ref bool cancel) =>
				{
					int pageCount = endPage - startPage + 1;
					// Maps per-page progress onto the whole range. For pages 2 to 5 (4 pages),
					// page 3 reporting 50 gives (3-2)*100/4 + 50/4 = 37.5.
					__n4f9bf146753cfe77dedea6d0(DirectionKind.Forward, (float)((pageIndex - startPage) * 100) / (float)pageCount + progress / pageCount, ref cancel);
					if (cancel)
					{
						CancelExport();
					}
				};
				__n067bd17d24ce80eb34eedc46(page);
				page.agrq = IsOutputEnabled;
				ApplyPageLayout(page, contentBounds);
				if (HasBounds())
				{
					page.ClipToRegion = true;
				}
				if (CustomBounds != null && CustomBounds.Length != 0)
				{
					page.agsl.Clear();
					page.agsl.AddRange(CustomBounds);
				}
				page.agys(false);
				// The page's column boundaries are copied back after layout, so after the loop the
				// property holds those of the last page processed.
				ColumnBoundaries = page.agsk.ToArray();
				stringBuilder.Append(FormatPage(page));
				num += page.agmm;
				// Detaches the progress callback so the page no longer reports into this export.
				page.agmc = null;
			}
			// Averages the per-page agmm values over the range. Two pages with 1.0 and 3.0 give
			// 2.0.
			SkewAngle = num / (float)(endPage - startPage + 1);
			__n4f9bf146753cfe77dedea6d0(DirectionKind.Forward, 100.0, ref cancelled);
			if (cancelled)
			{
				CancelExport();
			}
			if (TrimLines)
			{
				ClassifyText(textBuffer.ToString());
			}
			return stringBuilder.ToString();
		}
		catch (PdfParseException)
		{
			// CancelExport clears pages and throws PdfParseException, so a cancellation reaches
			// the caller as egi.
			throw new egi();
		}
	}

	private void CancelExport()
	{
		ClearPages();
		throw new PdfParseException();
	}

	/// <summary>
	/// Each kept cell is written as quote, text with " doubled, quote, separator, so every row ends
	/// with a separator. Cells a and b"c with "," give "a","b""c",. Doubling always targets the
	/// double-quote character, whatever Quote holds.
	/// </summary>
	private string FormatPage(PageItem page)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int rowCount = page.beoe;
		string text = separator;
		if (string.Compare(text, "tab", true, CultureInfo.InvariantCulture) == 0)
		{
			text = "\t";
		}
		bool flag = true;
		for (int i = 0; i < rowCount; i++)
		{
			int num = page.agyv(i);
			StringBuilder stringBuilder2 = new StringBuilder();
			bool flag2 = false;
			for (int j = 0; j < num; j++)
			{
				string text2 = page.GetTextRange(i, j) ?? "";
				if (MergeHyphenated)
				{
					text2 = text2.Trim();
				}
				// Blank or whitespace-only cells are dropped unless AllowRotation is set. Empty
				// cells still append a quote pair when kept.
				if (AllowRotation || text2.Trim().Length != 0)
				{
					textBuffer?.Append(text2).Append(' ');
					if (text2.Length > 0)
					{
						flag2 = true;
					}
					stringBuilder2.Append(quote);
					text2 = text2.Replace("\"", "\"\"");
					stringBuilder2.Append(text2);
					stringBuilder2.Append(quote);
					stringBuilder2.Append(text);
				}
			}
			bool flag3 = true;
			// With MergeHyphenated, rows are dropped until the first row with a non-empty cell.
			// Later empty rows still emit a blank line. Rows [empty, empty, "x", empty] yield the
			// "x" line and then one blank line.
			if (MergeHyphenated && flag)
			{
				if (flag2)
				{
					flag = false;
				}
				else
				{
					flag3 = false;
				}
			}
			if (flag3)
			{
				stringBuilder.Append(stringBuilder2);
				stringBuilder.AppendLine();
			}
		}
		return stringBuilder.ToString();
	}

	public string ReadLine(int page)
	{
		return ReadRange(page, page);
	}

	public void Write(string path)
	{
		Write(path, Encoding.UTF8);
	}

	[ComVisible(false)]
	public void Write(string path, Encoding encoding)
	{
		// The text is produced before the try, so OCR errors propagate unchanged. Only
		// file-writing failures are wrapped in OcrException. append: false overwrites an existing
		// file.
		string text = ReadAll();
		try
		{
			using StreamWriter streamWriter = new StreamWriter(path, append: false, encoding);
			streamWriter.Write(text);
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to file.", inner);
		}
	}

	public void WriteAt(int startPage, int endPage, string path)
	{
		WriteAt(startPage, endPage, path, Encoding.UTF8);
	}

	[ComVisible(false)]
	public void WriteAt(int startPage, int endPage, string path, Encoding encoding)
	{
		string text = ReadRange(startPage, endPage);
		try
		{
			using StreamWriter streamWriter = new StreamWriter(path, append: false, encoding);
			streamWriter.Write(text);
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to file.", inner);
		}
	}

	[ComVisible(false)]
	public void WriteStream(Stream stream)
	{
		string value = ReadAll();
		try
		{
			// The writer is flushed but not disposed, so the caller's stream stays open. This
			// overload uses StreamWriter's default UTF-8 encoding.
			StreamWriter streamWriter = new StreamWriter(stream);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}

	[ComVisible(false)]
	public void WriteStream(Stream stream, Encoding encoding)
	{
		string value = ReadAll();
		try
		{
			StreamWriter streamWriter = new StreamWriter(stream, encoding);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}

	[ComVisible(false)]
	public void WriteStream(int startPage, int endPage, Stream stream)
	{
		string value = ReadRange(startPage, endPage);
		try
		{
			StreamWriter streamWriter = new StreamWriter(stream);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}

	[ComVisible(false)]
	public void WriteStream(int startPage, int endPage, Stream stream, Encoding encoding)
	{
		string value = ReadRange(startPage, endPage);
		try
		{
			StreamWriter streamWriter = new StreamWriter(stream, encoding);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}

	public void WriteLine(int page, string path)
	{
		WriteLine(page, path, Encoding.UTF8);
	}

	[ComVisible(false)]
	public void WriteLine(int page, string path, Encoding encoding)
	{
		// Called through ITextFile, and yields the CSV of that single page through ReadRange(page,
		// page).
		string text = ((ITextFile)this).ReadLine(page);
		try
		{
			using StreamWriter streamWriter = new StreamWriter(path, append: false, encoding);
			streamWriter.Write(text);
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to file.", inner);
		}
	}

	[ComVisible(false)]
	public void ReadStreamLine(int page, Stream stream)
	{
		string value = ((ITextFile)this).ReadLine(page);
		try
		{
			StreamWriter streamWriter = new StreamWriter(stream);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}

	[ComVisible(false)]
	public void ReadStreamLine(int page, Stream stream, Encoding encoding)
	{
		string value = ((ITextFile)this).ReadLine(page);
		try
		{
			StreamWriter streamWriter = new StreamWriter(stream, encoding);
			streamWriter.Write(value);
			streamWriter.Flush();
		}
		catch (Exception inner)
		{
			throw new OcrException("Failed to write output to stream.", inner);
		}
	}
}

/// <summary>
/// An ordered list of filter kinds and steps. Duplicates are allowed, and Break, GroupStart,
/// GroupEnd and End entries carry a null step.
/// </summary>
internal class TokenList : IEnumerable
{
	private readonly List<KeyValuePair<FilterType, FilterStep>> entries = new List<KeyValuePair<FilterType, FilterStep>>();

	internal KeyValuePair<FilterType, FilterStep> this[int index]
	{
		get
		{
			return entries[index];
		}
	}

	/// <summary>
	/// Returns the live list, so callers' changes affect this instance directly.
	/// </summary>
	internal List<KeyValuePair<FilterType, FilterStep>> GetEntries()
	{
		return entries;
	}

	public int Count
	{
		get
		{
			return entries.Count;
		}
	}

	public IEnumerator GetEnumerator()
	{
		return entries.GetEnumerator();
	}

	public void AddEmpty()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Deskew, new DeskewFilter()));
	}

	public void AddNumber(double value)
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Deskew, new DeskewFilter(value)));
	}

	public void AddBreak()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Break, null));
	}

	public void AddGroupStart()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.GroupStart, null));
	}

	public void AddGroupEnd()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.GroupEnd, null));
	}

	public void AddInteger()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Median, new MedianFilter()));
	}

	public void AddInteger(int value)
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Median, new MedianFilter(value)));
	}

	public void AddDefaultValue()
	{
		// The parameterless gamma entry uses a fixed 1.4.
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Gamma, new GammaFilter(1.4)));
	}

	public void AddValue(double value)
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Gamma, new GammaFilter(value)));
	}

	public void AddIndex(int value)
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Contrast, new ContrastFilter(value)));
	}

	public void AddEnd()
	{
		entries.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.End, null));
	}

	public void Clear()
	{
		entries.Clear();
	}

	internal bool ContainsKind(FilterType kind)
	{
		return entries.Exists((KeyValuePair<FilterType, FilterStep> entry) => entry.Key == kind);
	}

	internal void RemoveKind(FilterType kind)
	{
		entries.RemoveAll((KeyValuePair<FilterType, FilterStep> entry) => entry.Key == kind);
	}

	internal void RemoveAt(int index)
	{
		entries.RemoveAt(index);
	}

	/// <summary>
	/// Returns the first entry of that kind, or null when there is none. It also returns null for
	/// marker kinds, since they store no step.
	/// </summary>
	internal FilterStep FindValue(FilterType kind)
	{
		using List<KeyValuePair<FilterType, FilterStep>>.Enumerator enumerator = entries.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<FilterType, FilterStep> current = enumerator.Current;
			if (current.Key == kind)
			{
				return current.Value;
			}
		}
		return null;
	}

	internal T FindValue2<T>(FilterType kind) where T : FilterStep
	{
		using List<KeyValuePair<FilterType, FilterStep>>.Enumerator enumerator = entries.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<FilterType, FilterStep> current = enumerator.Current;
			if (current.Key == kind)
			{
				// The cast throws InvalidCastException when the first entry of that kind holds a
				// step that is not a T.
				return (T)current.Value;
			}
		}
		return null;
	}
}
