/*
 * Converts a RangeGroup to and from XML. ReadRangeGroup accepts only a non-empty element with the
 * expected local name, builds the range list from a space-separated address attribute, then hands
 * each matching child element to RangeItemSerializer.Read until the reader leaves the group's
 * depth. WriteRangeGroup skips groups with no items, joins the range addresses into one attribute
 * and writes each item through RangeItemSerializer.Write.
 */
using System;
using System.Text;
using System.Xml;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.Constants;

internal class RangeGroupSerializer
{
    public static RangeGroup ReadRangeGroup(XmlReader reader)
    {
        // An empty element yields null, as does an element with any other local name.
        var isEmpty = reader.IsEmptyElement;
        var isGroupElement = false;
        if (!isEmpty)
        {
            isGroupElement = reader.LocalName == StringTable3.GetString("", 62946);
        }
        var canRead = isGroupElement;
        if (canRead)
        {
            RangeGroup group = new RangeGroup();
            CellsRangeList ranges = new CellsRangeList();
            var hasChildren = !reader.IsEmptyElement;
            // Depth is captured before moving to attributes; the child loop ends once Read reaches
            // a node at or above this depth, which is the group's end tag.
            var depth = reader.Depth;
            while (reader.MoveToNextAttribute())
            {
                var attributeName = reader.Name;
                var name = attributeName;
                switch (name)
                {
                    case { } attribute when attribute == StringTable3.GetString("", 61193):
                        // Splits on single spaces, so a value such as "A1:B2 D4" yields two
                        // CellsRange entries.
                        var addresses = reader.Value.Split(new char[] { ' ' });
                        for (var index = 0; index < addresses.Length; index++)
                        {
                            ranges.Add(new CellsRange(addresses[index]));
                        }
                        break;
                }
            }
            // Assigned even when the address attribute is absent, so a read group always has a
            // non-null, possibly empty, range list.
            group.Ranges = ranges;
            if (hasChildren)
                while (reader.Read() && reader.Depth > depth)
                {
                    // Other child nodes are skipped; only start elements with the item name are
                    // passed on.
                    if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 62248))
                    {
                        group.Add(RangeItemSerializer.Read(reader));
                    }
                }
            return group;
        }

        return null;
    }
    public static void WriteRangeGroup(XmlWriter writer, RangeGroup group)
    {
        // A group with no items is not written at all, even if it has ranges.
        bool shouldWrite, hasItems = group.Count > 0;
        switch (hasItems)
        {
            case true:
                shouldWrite = hasItems;
                if (shouldWrite)
                {
                    {
                        writer.WriteStartElement(StringTable3.GetString("", 60017));
                        var addresses = new StringBuilder();
                        for (var index = 0; index < group.Ranges.Count; index++)
                        {
                            addresses.Append(group.Ranges[index].ToAddressString());
                            // The separator goes only between addresses, so three ranges produce
                            // two separators and none at the end.
                            if (index + 1 < group.Ranges.Count)
                                addresses.Append(StringTable3.GetString("", 60130));
                        }

                        writer.WriteAttributeString(StringTable3.GetString("", 61667), addresses.ToString());
                        for (var itemIndex = 0; itemIndex < group.Count; itemIndex++)
                        {
                            RangeItemSerializer.Write(writer, group[itemIndex]);
                        }

                        writer.WriteEndElement();
                    }
                }
                break;
        }
    }
}
