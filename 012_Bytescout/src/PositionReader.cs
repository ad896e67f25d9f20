/*
 * Reads the ySplit and xSplit attributes of the current element into Row and Column as
 * invariant-culture integers, keeps -1 for either one that is missing, and leaves the reader on
 * its last attribute.
 */
using System.Globalization;
using System.Xml;

internal class PositionReader
{
	private int row = -1;

	private int column = -1;

	public int Row
	{
		get
		{
			return this.row;
		}
		set
		{
			this.row = value;
		}
	}

	public int Column
	{
		get
		{
			return this.column;
		}
		set
		{
			this.column = value;
		}
	}

	public PositionReader(XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			string str = name;
			if (name != null)
			{
				if (str == "ySplit")
				{
					this.row = int.Parse(reader.Value, CultureInfo.InvariantCulture);
				}
				else
				{
					if (str != "xSplit")
					{
						continue;
					}
					this.column = int.Parse(reader.Value, CultureInfo.InvariantCulture);
				}
			}
		}
	}
}
