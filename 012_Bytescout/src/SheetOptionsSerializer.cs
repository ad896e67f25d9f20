/*
 * Reads and writes the workbook's window-settings element in spreadsheet XML. ReadSheetOptions
 * walks the descendants of the current element. For each node with one specific local name, it
 * fills a WindowOptions2 from that node's attributes using a name-to-index table that is built
 * lazily. WriteSheetOptions emits an outer element that wraps one such child. It writes several
 * flags only when they differ from defaults, and always writes the window position and size.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.Constants;

internal class SheetOptionsSerializer
{
	public SheetOptionsSerializer()
	{
	
	}

	public static void ReadSheetOptions(System.Xml.XmlReader reader, WindowOptions2 options)
	{
		// An empty element has no children to scan. Returning here also keeps Read from moving
		// onto the following sibling and consuming it.
		if (reader.IsEmptyElement)
			return;

		// The loop stops at the first node that is no deeper than the start element, which is its
		// end tag. Every descendant is visited, and the reader is left on that end tag.
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 59597), 61190))
				continue;

			// The presence of the element alone sets Hidden to true, and an attribute later in the
			// loop can override it. The writer relies on this by emitting that attribute only when
			// Hidden is false.
			options.Hidden = true;
			while (reader.MoveToNextAttribute())
			{
				string name = reader.LocalName;
				if (name == null)
					continue;

				// The table is cached in a shared static slot on first use, and its keys are the
				// same attribute names that WriteSheetOptions uses.
				if (LookupTables.LookupTable14 == null)
				{
					System.Collections.Generic.Dictionary<string, int> table = new System.Collections.Generic.Dictionary<string, int>(13);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 58824), 60697), 0);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 60247), 63391), 1);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 57386), 58721), 2);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 58689), 63522), 3);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 62680), 60339), 4);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 60913), 59829), 5);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 60431), 57976), 6);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 57740), 57876), 7);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 62932), 61861), 8);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 61298), 60099), 9);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 60795), 58096), 10);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 60132), 63432), 11);
					table.Add(StringDecoder.Decode(XorHelper.XorString("", 58553), 58114), 12);
					LookupTables.LookupTable14 = table;
				}

				int index;
				// Unrecognised attributes are skipped.
				if (!LookupTables.LookupTable14.TryGetValue(name, out index))
					continue;

				switch (index)
				{
					case 0:
						// Numbers are parsed with the invariant culture. A negative or oversized
						// value, for example 70000 for a UInt16 field, throws OverflowException.
						options.FirstSheet = UInt16.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 1:
						options.Hidden = XlsxStyleConverter.ParseBooleanValue(reader.Value);
						break;
					case 2:
						options.ActiveTab = UInt16.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 3:
						options.Minimized = XlsxStyleConverter.ParseBooleanValue(reader.Value);
						break;
					case 4:
						options.ShowHorizontalScroll = XlsxStyleConverter.ParseBooleanValue(reader.Value);
						break;
					case 5:
						options.ShowSheetTabs = XlsxStyleConverter.ParseBooleanValue(reader.Value);
						break;
					case 6:
						options.ShowVerticalScroll = XlsxStyleConverter.ParseBooleanValue(reader.Value);
						break;
					case 7:
						options.TabRatio = UInt16.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 8:
						// Two constant strings select hidden and veryHidden; any other value,
						// including an empty one, falls back to visible.
						string visibility = reader.Value;
						if (visibility == StringDecoder.Decode(XorHelper.XorString("", 63706), 57597))
							options.Visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.hidden;
						else if (visibility == StringDecoder.Decode(XorHelper.XorString("", 58575), 63686))
							options.Visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.veryHidden;
						else
							options.Visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.visible;
						break;
					case 9:
						options.WindowHeight = UInt32.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 10:
						options.WindowWidth = UInt32.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 11:
						// The position fields are signed, so negative offsets such as -120 parse
						// without error.
						options.WindowLeft = Int32.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case 12:
						options.WindowTop = Int32.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
				}
			}
			// Moves back to the element before the next Read, so the walk continues from the
			// element rather than from an attribute.
			reader.MoveToElement();
		}
	}

	/// <summary>
	/// Both nested elements are written in a single call. The inner element is always present, so
	/// reading this output back always sets Hidden to true before its attributes apply.
	/// </summary>
	public static void WriteSheetOptions(System.Xml.XmlWriter writer, Bytescout.Spreadsheet.Workbook workbook)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59563), 59330));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59597), 61190));

		if (!workbook.windowSettings.Hidden)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60247), 63391), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));

		// Hidden and the three show flags are each written only when false, all with the same
		// constant value; when a flag is true, its attribute is left out.
		if (!workbook.windowSettings.ShowHorizontalScroll)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62680), 60339), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));

		if (!workbook.windowSettings.ShowVerticalScroll)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60431), 57976), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));

		if (!workbook.windowSettings.ShowSheetTabs)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60913), 59829), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));

		if (workbook.windowSettings.Minimized)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58689), 63522), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));

		// Visibility is written using the enum member's name, and only for states other than
		// visible, which matches the reader's fallback to visible.
		if (workbook.windowSettings.Visibility != Bytescout.Spreadsheet.Constants.VisibilityTypes.visible)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62932), 61861), workbook.windowSettings.Visibility.ToString());

		// Position and size are always written, in left, top, width, height order, using integer
		// ToString in the current culture.
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60132), 63432), workbook.windowSettings.WindowLeft.ToString());
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 58114), workbook.windowSettings.WindowTop.ToString());
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60795), 58096), workbook.windowSettings.WindowWidth.ToString());
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61298), 60099), workbook.windowSettings.WindowHeight.ToString());

		// A tab ratio of 600 and an active tab of 0 are left out. On reading, the options object
		// then keeps whatever values it already held for them.
		if (workbook.windowSettings.TabRatio != 600)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57740), 57876), workbook.windowSettings.TabRatio.ToString());

		if (workbook.windowSettings.ActiveTab != 0)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57386), 58721), workbook.windowSettings.ActiveTab.ToString());

		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58824), 60697), workbook.WindowWidth.ToString());

		writer.WriteEndElement();
		writer.WriteEndElement();
	}

}
