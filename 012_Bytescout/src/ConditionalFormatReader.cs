/*
 * Reads one rule element from an XmlReader positioned on it and turns it into a ConditionStyleKey,
 * which is exposed through Format. The constructor hands the reader to ReadRule. ReadRule first
 * walks the element's attributes and picks a condition type and an operator through two
 * string-to-index tables that are built on first use. It then reads the child elements and keeps
 * up to two formula texts. If the reader is null, or sits on an element with a different local
 * name, no key is built and Format stays null.
 */
using Bytescout.Spreadsheet.Constants;
using System.Collections.Generic;
using System.Xml;

internal class ConditionalFormatReader
{
	/// <summary>
	/// Stays null until ReadRule reaches its last step, and is assigned only there.
	/// </summary>
	private ConditionStyleKey format;

	internal ConditionStyleKey Format
	{
		get
		{
			return this.format;
		}
	}

	/// <summary>
	/// A null reader is accepted and gives an instance whose Format is null.
	/// </summary>
	public ConditionalFormatReader(XmlReader reader)
	{
		if (reader != null)
		{
			this.ReadRule(reader);
		}
	}

	private void ReadRule(XmlReader reader)
	{
		// Any other element name ends reading at once: the reader has not moved and Format stays
		// null.
		if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 57708), 62676))
		{
			return;
		}
		// Taken before walking the attributes, because once the reader sits on an attribute node
		// IsEmptyElement reports false.
		bool hasContent = !reader.IsEmptyElement;
		// These defaults remain when the type or operator attribute is missing or holds a name not
		// in the tables.
		XlFormatConditionType xlFormatConditionTypes = XlFormatConditionType.AboveAverageCondition;
		XlFormatConditionOperator xlFormatConditionOperator = XlFormatConditionOperator.Between;
		// empty1 collects the first formula text and empty collects the second.
		string empty1 = string.Empty;
		string empty = string.Empty;
		// The element's depth is recorded before moving to its attributes, since an attribute node
		// reports one level deeper; the child loop below stops when the depth comes back to this
		// level.
		int depth = reader.Depth;
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			string str = name;
			if (name != null)
			{
				if (str == "operator")
				{
					string value = reader.Value;
					if (value != null)
					{
						// The table is built on first use and kept in a static field, so later
						// rules reuse it.
						if (LookupTables.LookupTable17 == null)
						{
							LookupTables.LookupTable17 = new Dictionary<string, int>(8)
							{
								{
									"between",
									0
								},
								{
									"equal",
									1
								},
								{
									"greaterThan",
									2
								},
								{
									"greaterThanOrEqual",
									3
								},
								{
									"lessThan",
									4
								},
								{
									"lessThanOrEqual",
									5
								},
								{
									"notBetween",
									6
								},
								{
									"notEqual",
									7
								}
							};
						}
						int operatorIndex = 0;
						// An operator name not in the table leaves the current operator unchanged;
						// for example "contains" keeps Between.
						if (!LookupTables.LookupTable17.TryGetValue(value, out operatorIndex))
						{
							continue;
						}
						switch (operatorIndex)
						{
							case 0:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.Between;
								continue;
							}
							case 1:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.Equal;
								continue;
							}
							case 2:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.Greater;
								continue;
							}
							case 3:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.GreaterEqual;
								continue;
							}
							case 4:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.Less;
								continue;
							}
							case 5:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.LessEqual;
								continue;
							}
							case 6:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.NotBetween;
								continue;
							}
							case 7:
							{
								xlFormatConditionOperator = XlFormatConditionOperator.NotEqual;
								continue;
							}
							default:
							{
								continue;
							}
						}
					}
					else
					{
						continue;
					}
				}
				// Reached only for attribute names other than operator, because every operator
				// path continues the loop.
				if (str == "type")
				{
					string value1 = reader.Value;
					if (value1 != null)
					{
						if (LookupTables.LookupTable18 == null)
						{
							LookupTables.LookupTable18 = new Dictionary<string, int>(14)
							{
								{
									"aboveAverage",
									0
								},
								{
									"cellIs",
									1
								},
								{
									"colorScale",
									2
								},
								{
									"containsBlanks",
									3
								},
								{
									"containsErrors",
									4
								},
								{
									"containsText",
									5
								},
								{
									"dataBar",
									6
								},
								{
									"expression",
									7
								},
								{
									"iconSet",
									8
								},
								{
									"notContainsBlanks",
									9
								},
								{
									"notContainsErrors",
									10
								},
								{
									"timePeriod",
									11
								},
								{
									"top10",
									12
								},
								{
									"uniqueValues",
									13
								}
							};
						}
						int typeIndex = 0;
						// An unknown type name falls out of this block without changing the type.
						if (LookupTables.LookupTable18.TryGetValue(value1, out typeIndex))
						{
							switch (typeIndex)
							{
								case 0:
								{
									xlFormatConditionTypes = XlFormatConditionType.AboveAverageCondition;
									continue;
								}
								case 1:
								{
									xlFormatConditionTypes = XlFormatConditionType.CellValue;
									continue;
								}
								case 2:
								{
									xlFormatConditionTypes = XlFormatConditionType.ColorScale;
									continue;
								}
								case 3:
								{
									xlFormatConditionTypes = XlFormatConditionType.BlanksCondition;
									continue;
								}
								case 4:
								{
									xlFormatConditionTypes = XlFormatConditionType.ErrorsCondition;
									continue;
								}
								case 5:
								{
									xlFormatConditionTypes = XlFormatConditionType.TextString;
									continue;
								}
								case 6:
								{
									xlFormatConditionTypes = XlFormatConditionType.Databar;
									continue;
								}
								case 7:
								{
									xlFormatConditionTypes = XlFormatConditionType.Expression;
									continue;
								}
								case 8:
								{
									xlFormatConditionTypes = XlFormatConditionType.IconSets;
									continue;
								}
								case 9:
								{
									xlFormatConditionTypes = XlFormatConditionType.NoBlanksCondition;
									continue;
								}
								case 10:
								{
									xlFormatConditionTypes = XlFormatConditionType.NoErrorsCondition;
									continue;
								}
								case 11:
								{
									xlFormatConditionTypes = XlFormatConditionType.TimePeriod;
									continue;
								}
								case 12:
								{
									xlFormatConditionTypes = XlFormatConditionType.Top10;
									continue;
								}
								case 13:
								{
									xlFormatConditionTypes = XlFormatConditionType.UniqueValues;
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
			}
		}
		// Self-closing rules skip the child walk, so the reader does not move on into the
		// following sibling.
		if (hasContent)
		{
			// Reads the descendants until the depth drops back to the rule's own level, which
			// happens at its end tag.
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement())
				{
					continue;
				}
				// Only formula children count; any other child and its text are passed over.
				if (reader.LocalName != "formula")
				{
					continue;
				}
				// The first formula with text goes to empty1 and later ones go to empty, so a
				// third formula replaces the second. If the first formula is empty, empty1 is
				// still empty and the next formula also lands there: with formulas "" and "5", the
				// key gets "5" and an empty second formula.
				if (empty1 == string.Empty)
				{
					empty1 = reader.ReadString();
				}
				else
				{
					empty = reader.ReadString();
				}
			}
		}
		// Missing formulas reach the key as empty strings rather than null.
		this.format = new ConditionStyleKey(xlFormatConditionTypes, xlFormatConditionOperator, empty1, empty);
	}
}
