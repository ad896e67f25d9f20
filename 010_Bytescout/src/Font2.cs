/*
 * Pairs a FontEngine with a point size and bold, italic, embedding and subsetting flags, and
 * forwards line-height and width queries to the engine scaled by that size. The constructors and
 * the FromName/FromStream factories get the engine from FontFactory and then fill in the flags.
 * Save registers the engine's dictionary as a font resource with the AcroFormManager and writes a
 * font operation that uses the returned resource name and the current size. Clone makes a shallow
 * copy, so the copy shares the same engine and the same Changed subscribers.
 */
using System;
using System.IO;

internal class Font2
{
	private FontEngine _engine;
	private float _size;
	private bool _bold;
	private bool _italic;
	private bool _embedded;
	private bool _subset;

	/// <summary>
	/// Raised only by the Size setter. Neither the other property setters nor the constructors
	/// raise it.
	/// </summary>
	internal event FontChangedHandler Changed;

	public string Name
	{
		get { return _engine.Name; }
	}

	public bool Bold
	{
		get
		{
			return _bold;
		}
		internal set
		{
			_bold = value;
		}
	}

	public bool Italic
	{
		get
		{
			return _italic;
		}
		internal set
		{
			_italic = value;
		}
	}

	public bool Embedded
	{
		get
		{
			return _embedded;
		}
		set
		{
			_embedded = value;
		}
	}

	public bool Subset
	{
		get
		{
			return _subset;
		}
		set
		{
			_subset = value;
		}
	}

	public float Size
	{
		get
		{
			return _size;
		}
		set
		{
			// Zero is accepted and only negative sizes throw. A valid value is stored and Changed
			// is raised on every set, even when the size is unchanged.
			if (value < 0)
				throw new ArgumentOutOfRangeException();

			_size = value;
			if (Changed != null)
				Changed(this);
		}
	}

	internal FontEngine Engine
	{
		get
		{
			return _engine;
		}
	}

	public Font2(string name, float size, bool bold, bool italic, bool embedded, bool subset)
	{
		if (size < 0)
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 63673));

		// If amcq returns null, amcm is asked for an engine using bold and italic. Otherwise the
		// bold and italic arguments are only recorded in the fields and play no part in choosing
		// the engine.
		FontEngine font = FontFactory.amcq(name);
		if (font == null)
			_engine = FontFactory.amcm(name, bold, italic);
		else
			_engine = font;

		_subset = subset;
		_embedded = embedded;

		this._size = size;

		this._bold = bold;
		this._italic = italic;
	}

	public Font2(string name, float size)
		: this(name, size, false, false, false, false)
	{
	}

	public Font2(Bytescout.PDF.StandardFonts sf, float size, bool embedded, bool subset)
	{
		if (size < 0)
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 57580));

		_engine = FontFactory.amcn(sf, embedded, subset);
		this._size = size;

		// For standard fonts, the style flags come from the engine rather than from caller
		// arguments.
		_bold = this._engine.IsBold;
		_italic = this._engine.IsItalic;

		_embedded = embedded;
		_subset = subset;
	}

	public Font2(Bytescout.PDF.StandardFonts sf, float size)
		: this(sf, size, false, false)
	{
	}

	/// <summary>
	/// Leaves the size at zero and every flag false, so the factories set them afterwards.
	/// </summary>
	internal Font2(FontEngine font)
	{
		this._engine = font;
	}

	public float GetLineHeight()
	{
		return _engine.GetLineHeight(_size);
	}

	public float MeasureString(string text)
	{
		// Null or empty text returns 0 without calling the engine.
		if (string.IsNullOrEmpty(text))
			return 0;

		return _engine.MeasureString(text, _size);
	}

	public static Font2 FromName(string name, float size, bool embedded, bool subset)
	{
		if (size < 0)
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 60071));

		FontEngine innerFont = FontFactory.amcr(name);
		Font2 font = new Font2(innerFont);

		font._subset = subset;
		font._embedded = embedded;

		font.Size = size;

		return font;
	}

	public static Font2 FromName(string name, float size)
	{
		return FromName(name, size, false, false);
	}

	public static Font2 FromStream(Stream fontDataStream, float size, bool embedded, bool subset)
	{
		if (size < 0)
			throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 60858));

		FontEngine innerFont = FontFactory.amcs(fontDataStream);
		Font2 font = new Font2(innerFont);

		font._subset = subset;
		font._embedded = embedded;
		font.Size = size;

		return font;
	}

	public static Font2 FromStream(Stream fontDataStream, float size)
	{
		return FromStream(fontDataStream, size, false, false);
	}

	internal void Save(MemoryStream stream, AcroFormManager manager)
	{
		// The dictionary registered here belongs to the engine, so every Font2 built on the same
		// engine hands the same object to the manager.
		string resourceName = manager.AddObject(ResourceKind.Font, _engine.GetResource());
		ContentOperation span = new FontOperation(resourceName, Size);
		span.__nc5fac057f999ea320baaf605(stream);
	}

	internal object Clone()
	{
		return MemberwiseClone();
	}

	internal float GetCharWidth(char ch)
	{
		return _engine.MeasureChar(ch, _size);
	}
}
