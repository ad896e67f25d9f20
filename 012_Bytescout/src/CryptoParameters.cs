/*
 * Plain data holder that pairs a CellRangeList with several text values and a revision number. The
 * constructors fill only the header, owner and identifier; title, comment, revision and note keep
 * their default values until their property setters are called.
 */
using System;
using System.Security.Cryptography;

class CryptoParameters
{
	string title;
	string identifier;
	string owner;
	string comment;
	uint revision;
	CellRangeList header;
	string note;

	internal CryptoParameters() : this(null, String.Empty, String.Empty)
	{}

	internal CryptoParameters(CellRangeList efFont, String text, String fontName)
	{
		this.header = efFont;
		owner = text;
		identifier = fontName;
	}

	internal CryptoParameters(CellRangeList efFont, String text, uint fontSize)
	{
		header = efFont;
		owner = text;
		// A fontSize of 0 gives an empty identifier rather than "0"; any other value becomes its
		// decimal text.
		identifier = (fontSize == 0) ? (String.Empty) : (fontSize.ToString());
	}

	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}
	public string Identifier
	{
		get
		{
			return identifier;
		}
		set
		{
			identifier = value;
		}
	}
	public string Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
		}
	}
	public string Comment
	{
		get
		{
			return comment;
		}
		set
		{
			comment = value;
		}
	}
	public uint Revision
	{
		get
		{
			return revision;
		}
		set
		{
			revision = value;
		}
	}
	public CellRangeList Header
	{
		get
		{
			return header;
		}
		set
		{
			header = value;
		}
	}
	public string Note
	{
		get
		{
			return note;
		}
		set
		{
			note = value;
		}
	}
}
