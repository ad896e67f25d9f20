/*
 * Keeps a start and an end line-ending style as names at index 0 and 1 of a PdfArray, which may be
 * an array already stored in an annotation dictionary, so edits write straight into it.
 */
using Bytescout.PDF;

internal class LineEndingPair
{
	private readonly PdfArray items_;

	public LineEndingStyle StartLineEnding
	{
		get
		{
			return PdfEnumMapper.PdfNameToLineEndingStyle(this.items_[0] as PdfName2);
		}
		set
		{
			// An array not holding exactly two entries is first reset to two None names, so
			// RemoveAt(0) and Insert keep the start at index 0.
			bool notAPair = this.items_.Count != 2;
			if (notAPair)
			{
				this.Reset();
			}
			this.items_.RemoveAt(0);
			this.items_.Insert(0, PdfEnumMapper.LineEndingStyleToPdfName(value));
		}
	}

	public LineEndingStyle EndLineEnding
	{
		get
		{
			return PdfEnumMapper.PdfNameToLineEndingStyle(this.items_[1] as PdfName2);
		}
		set
		{
			bool notAPair = this.items_.Count != 2;
			if (notAPair)
			{
				this.Reset();
			}
			// With the count at two, removing index 1 and appending puts the new end back at index
			// 1.
			this.items_.RemoveAt(1);
			this.items_.Add(PdfEnumMapper.LineEndingStyleToPdfName(value));
		}
	}

	internal PdfArray Array
	{
		get
		{
			return this.items_;
		}
	}

	public LineEndingPair()
	{
		this.items_ = new PdfArray();
		this.items_.Add(new PdfName2(LineEndingStyle.None.ToString()));
		this.items_.Add(new PdfName2(LineEndingStyle.None.ToString()));
	}

	public LineEndingPair(LineEndingStyle start, LineEndingStyle end)
	{
		this.items_ = new PdfArray();
		this.items_.Add(new PdfName2(start.ToString()));
		this.items_.Add(new PdfName2(end.ToString()));
	}

	internal LineEndingPair(PdfArray array)
	{
		this.items_ = array;
	}

	private void Reset()
	{
		this.items_.Clear();
		this.items_.Add(new PdfName2(LineEndingStyle.None.ToString()));
		this.items_.Add(new PdfName2(LineEndingStyle.None.ToString()));
	}
}
