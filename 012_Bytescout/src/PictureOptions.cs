/*
 * Holds eleven on/off picture locking flags and moves them between XML attributes and properties.
 * The reader constructor maps each recognised attribute name to one flag. WriteXml writes a single
 * element with an attribute set to 1 for each true flag, and omits the element when every flag is
 * false. A flag absent from the XML stays false, so writing and then reading the element gives
 * back the same flags. The drawing-shape constructor copies only LockAspectRatio and leaves the
 * rest false.
 */
using System.Globalization;
using System.Xml;
using MSODrawing = Bytescout.Spreadsheet.MSODrawing;

internal class PictureOptions
{
	private bool option1;

	private bool option2;

	private bool lockAspectRatio;

	private bool option4;

	private bool option5;

	private bool option6;

	private bool option7;

	private bool option8;

	private bool option9;

	private bool option10;

	private bool option11;

	public PictureOptions()
	{
	}

	/// <summary>
	/// Only the aspect lock comes from the shape; every other flag keeps its false default.
	/// </summary>
	public PictureOptions(MSODrawing.PictureShape shape)
	{
		LockAspectRatio = shape.LockAspectRatio;
	}

	/// <summary>
	/// Reads the attributes of the current element in any order; unknown names are skipped and
	/// leave their flag false.
	/// </summary>
	public PictureOptions(XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			switch (reader.Name)
			{
				case "noEditPoints":
					// Only the integer 1 sets a flag, so 0 or 2 clear it, and text that is not an
					// integer, such as "true", makes int.Parse throw FormatException.
					Option1 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noAdjustHandles":
					Option2 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noChangeArrowheads":
					LockAspectRatio = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noChangeShapeType":
					Option4 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noChangeAspect":
					Option5 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noHighlight":
					Option6 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noLongPress":
					Option7 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noSelect":
					Option8 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noGrouping":
					Option9 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noMove":
					Option10 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
				case "noResize":
					Option11 = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
					break;
			}
		}
		// Moves back from the attributes to the element node so the caller's reader continues from
		// the element.
		reader.MoveToElement();
	}

	public bool Option1
	{
		get
		{
			return option1;
		}
		set
		{
			option1 = value;
		}
	}

	public bool Option2
	{
		get
		{
			return option2;
		}
		set
		{
			option2 = value;
		}
	}

	public bool LockAspectRatio
	{
		get
		{
			return lockAspectRatio;
		}
		set
		{
			lockAspectRatio = value;
		}
	}

	public bool Option4
	{
		get
		{
			return option4;
		}
		set
		{
			option4 = value;
		}
	}

	public bool Option5
	{
		get
		{
			return option5;
		}
		set
		{
			option5 = value;
		}
	}

	public bool Option6
	{
		get
		{
			return option6;
		}
		set
		{
			option6 = value;
		}
	}

	public bool Option7
	{
		get
		{
			return option7;
		}
		set
		{
			option7 = value;
		}
	}

	public bool Option8
	{
		get
		{
			return option8;
		}
		set
		{
			option8 = value;
		}
	}

	public bool Option9
	{
		get
		{
			return option9;
		}
		set
		{
			option9 = value;
		}
	}

	public bool Option10
	{
		get
		{
			return option10;
		}
		set
		{
			option10 = value;
		}
	}

	public bool Option11
	{
		get
		{
			return option11;
		}
		set
		{
			option11 = value;
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		// With no flag set the element is left out entirely, which reads back as all flags false.
		if (!option1 && !option2 && !lockAspectRatio && !option4 && !option5 && !option6
			&& !option7 && !option8 && !option9 && !option10 && !option11)
		{
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57983), 58266));
		// Each true flag becomes one attribute with value 1, in this fixed order; false flags are
		// not written at all.
		if (option1)
		{
			writer.WriteAttributeString("noEditPoints", "1");
		}
		if (option2)
		{
			writer.WriteAttributeString("noAdjustHandles", "1");
		}
		if (lockAspectRatio)
		{
			writer.WriteAttributeString("noChangeArrowheads", "1");
		}
		if (option4)
		{
			writer.WriteAttributeString("noChangeShapeType", "1");
		}
		if (option5)
		{
			writer.WriteAttributeString("noChangeAspect", "1");
		}
		if (option6)
		{
			writer.WriteAttributeString("noHighlight", "1");
		}
		if (option7)
		{
			writer.WriteAttributeString("noLongPress", "1");
		}
		if (option8)
		{
			writer.WriteAttributeString("noSelect", "1");
		}
		if (option9)
		{
			writer.WriteAttributeString("noGrouping", "1");
		}
		if (option10)
		{
			writer.WriteAttributeString("noMove", "1");
		}
		if (option11)
		{
			writer.WriteAttributeString("noResize", "1");
		}
		writer.WriteEndElement();
	}
}
