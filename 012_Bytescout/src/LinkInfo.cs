/*
 * Stores up to four strings, taken from an element's attributes or passed to a constructor, with
 * the first acting as the identity. Equality compares only First, while GetHashCode mixes First,
 * Second and Third, and ToString joins First and Third with an exclamation mark. Clone reproduces
 * the three- or four-value form depending on whether Fourth is null.
 */
using System.Xml;

internal class LinkInfo
{
	private string first;

	private string second;

	private string third;

	private string fourth;

	public LinkInfo(string first, string second, string third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}

	public LinkInfo(string first, string second, string third, string fourth)
	{
		this.first = first;
		this.second = second;
		this.third = third;
		this.fourth = fourth;
	}

	/// <summary>
	/// Reads the current element's attributes in any order; unmatched attributes are ignored and
	/// absent ones leave their field null.
	/// </summary>
	public LinkInfo(XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == "name")
			{
				first = reader.Value;
			}
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 62563), 57381))
			{
				second = reader.Value;
			}
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 63646), 63092))
			{
				third = reader.Value;
			}
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 61831), 58245))
			{
				fourth = reader.Value;
			}
		}
		// Returns the reader from the last attribute to the element node so the caller can
		// continue reading from there.
		reader.MoveToElement();
	}

	public string First
	{
		get
		{
			return first;
		}
		set
		{
			first = value;
		}
	}

	public string Second
	{
		get
		{
			return second;
		}
		set
		{
			second = value;
		}
	}

	public string Third
	{
		get
		{
			return third;
		}
		set
		{
			third = value;
		}
	}

	public string Fourth
	{
		get
		{
			return fourth;
		}
		set
		{
			fourth = value;
		}
	}

	public override int GetHashCode()
	{
		return first.GetHashCode() ^ third.GetHashCode() ^ second.GetHashCode();
	}

	public static bool operator ==(LinkInfo left, LinkInfo right)
	{
		if (object.ReferenceEquals(left, right))
		{
			return true;
		}
		if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
		{
			return false;
		}
		// Only First decides equality, so two links that differ just in the other values compare
		// equal.
		return left.first == right.first;
	}

	public static bool operator !=(LinkInfo left, LinkInfo right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		LinkInfo other = obj as LinkInfo;
		if (object.ReferenceEquals(other, null))
		{
			return false;
		}
		return this == other;
	}

	public object Clone()
	{
		if (fourth == null)
		{
			// The three-argument form leaves Fourth null in the copy, as in the source.
			return new LinkInfo(first.Clone() as string, second.Clone() as string, third.Clone() as string);
		}
		return new LinkInfo(first.Clone() as string, second.Clone() as string, third.Clone() as string, fourth.Clone() as string);
	}

	public override string ToString()
	{
		// For example First "Data" and Third "A1" give "Data!A1".
		return first + "!" + third;
	}
}
