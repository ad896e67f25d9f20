using System;
using System.Collections;

using Bytescout.Spreadsheet;

/// <summary>
/// Base class for creating collections.
/// </summary>
internal class FontListBase
{
	#region Fields
	protected ArrayList fonts = new ArrayList();
	protected Hashtable fontIndexes = new Hashtable();
	#endregion

	#region Public properties
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public SpreadsheetFont this[Int32 index]
	{
		get
		{
			return ((SpreadsheetFont)fonts[index]);
		}
	}

	public Int32 Count
	{
		get { return fonts.Count; }
	}
	#endregion
}

/// <summary>
/// Class to create and work with a table of fonts.
/// </summary>
internal class FontTable : FontListBase
{
	#region Public methods
	/// <summary>
	/// Add an item.
	/// </summary>
	/// <param name="font">SpreadsheetFont type</param>
	public void AddFont(SpreadsheetFont font)
	{
		int pos = fonts.Add(font);

		if(!fontIndexes.ContainsKey(font))
			fontIndexes.Add(font, fonts.Count - 1);
	}

	/// <summary>
	/// Get the index of the font, adding it when it is missing.
	/// </summary>
	/// <param name="font">SpreadsheetFont type</param>
	public UInt16 GetFontIndex(SpreadsheetFont font)
	{
		int position;
		if(fontIndexes.ContainsKey(font))
			position = (int)fontIndexes[font];
		else
			position = -1;

		if(position > 3)
			position += 1;

		if(position == -1)
		{
			AddFont(new SpreadsheetFont(font));
			position = fonts.Count - 1;
			if(position > 3)
				position += 1;
		}

		return (UInt16)position;
	}
	#endregion
}
