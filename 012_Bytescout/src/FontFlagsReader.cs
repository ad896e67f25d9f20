/*
 * Reads the attributes of the element the XmlReader is on and stores ten boolean flags, each of
 * which can also be set later through its property. Each attribute name is looked up in a static
 * table of ten sheet-view style names that is built on first use. A matching name sets one flag to
 * whether its value parses as the integer 1. At the end the reader is moved back to its element so
 * the caller can keep reading from it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

internal class FontFlagsReader
{
	private bool bold;

	private bool italic;

	private bool underline;

	private bool strike;

	private bool outline;

	private bool shadow;

	private bool condense;

	private bool extend;

	private bool hidden;

	private bool selected;

	public bool Bold
	{
		get
		{
			return this.bold;
		}
		set
		{
			this.bold = value;
		}
	}

	public bool Italic
	{
		get
		{
			return this.italic;
		}
		set
		{
			this.italic = value;
		}
	}

	public bool Underline
	{
		get
		{
			return this.underline;
		}
		set
		{
			this.underline = value;
		}
	}

	public bool Strike
	{
		get
		{
			return this.strike;
		}
		set
		{
			this.strike = value;
		}
	}

	public bool Outline
	{
		get
		{
			return this.outline;
		}
		set
		{
			this.outline = value;
		}
	}

	public bool Shadow
	{
		get
		{
			return this.shadow;
		}
		set
		{
			this.shadow = value;
		}
	}

	public bool Condense
	{
		get
		{
			return this.condense;
		}
		set
		{
			this.condense = value;
		}
	}

	public bool Extend
	{
		get
		{
			return this.extend;
		}
		set
		{
			this.extend = value;
		}
	}

	public bool Hidden
	{
		get
		{
			return this.hidden;
		}
		set
		{
			this.hidden = value;
		}
	}

	public bool Selected
	{
		get
		{
			return this.selected;
		}
		set
		{
			this.selected = value;
		}
	}

	/// <summary>
	/// Every flag starts false and changes only when its attribute is present.
	/// </summary>
	public FontFlagsReader(XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			string str = name;
			if (name != null)
			{
				// The table is built once and stored in LookupTables, so later instances reuse it.
				if (LookupTables.LookupTable19 == null)
				{
					LookupTables.LookupTable19 = new Dictionary<string, int>(10)
					{
						{
							"showGridLines",
							0
						},
						{
							"showRowColHeaders",
							1
						},
						{
							"showOutlineSymbols",
							2
						},
						{
							"showZeros",
							3
						},
						{
							"rightToLeft",
							4
						},
						{
							"tabSelected",
							5
						},
						{
							"showRuler",
							6
						},
						{
							"showWhiteSpace",
							7
						},
						{
							"defaultGridColor",
							8
						},
						{
							"showFormulas",
							9
						}
					};
				}
				int attributeIndex = 0;
				// Names outside the table, such as "zoomScale", are skipped without parsing their
				// values.
				if (LookupTables.LookupTable19.TryGetValue(str, out attributeIndex))
				{
					// Each index sets one flag in table order: showGridLines sets Bold,
					// showRowColHeaders sets Italic, and so on, down to showFormulas setting
					// Selected.
					switch (attributeIndex)
					{
						case 0:
						{
							// Only the value 1 gives true: "1" sets the flag, "0" or "2" clears
							// it, and text such as "true" makes int.Parse throw FormatException.
							this.Bold = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 1:
						{
							this.Italic = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 2:
						{
							this.Underline = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 3:
						{
							this.Strike = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 4:
						{
							this.Outline = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 5:
						{
							this.Shadow = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 6:
						{
							this.Condense = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 7:
						{
							this.Extend = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 8:
						{
							this.Hidden = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						case 9:
						{
							this.Selected = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
							continue;
						}
						default:
						{
							continue;
						}
					}
				}
			}
		}
		// Moves the reader from its last attribute back to the element; without this, a caller
		// checking IsEmptyElement or Depth would be reading an attribute node.
		reader.MoveToElement();
	}
}
