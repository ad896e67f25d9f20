/*
 * Reads and writes a worksheet's page setup as the attributes of one XML element, mapping each
 * attribute to a property of a page setup object. ReadPageSetup walks the current element's
 * attributes and turns their text into flags, enums and numbers. It also loads a binary part,
 * reached through the relationship collection, into Layout. On save, AddPrinterSettingsPart must
 * run first, because its returned part path is what WritePageSetup links to through a new
 * relationship. The 65532 print-quality value is produced by the reader for one special input and
 * recognised by the writer.
 */
using System.Globalization;
using System.IO;
using System.Xml;

internal class PageSetupSerializer
	{
	public const string PrinterSettingsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";

	/// <summary>
	/// Consumes every attribute of the element the reader is on. Each name is matched first by its
	/// hash and then against the expected string, so a hash collision is skipped rather than
	/// misread. Attributes that match no case are ignored. Numeric parses use the invariant culture
	/// and throw when the text is not an integer or does not fit the target type, e.g. "70000" for
	/// a ushort.
	/// </summary>
	public static void ReadPageSetup(PackageContext package, RelationshipCollection relationships, System.Xml.XmlReader reader, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup) {
		while (reader.MoveToNextAttribute()) {
			string attributeName = reader.Name;
			switch (NameHasher.aorv(attributeName)) {
				case 693825382u:
					if (attributeName != StringTable3.GetString("K*K#\u00A1", 59867)) break;
					pageSetup.BlackAndWhite = StyleConverter.ParseFlag(reader.Value);
					break;
				case 2312574183u: {
					if (attributeName != StringTable3.GetString("Mm-I.\u00a629>0/", 60863)) break;
					string commentsValue = reader.Value;
					// Any other value, including an empty string, sets PrintNoComments, the value
					// the writer treats as the default and omits.
					if (commentsValue == StringTable3.GetString("Mn5.-,>4,", 60162))
						pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace;
					else if (commentsValue == StringTable3.GetString("Q>1.(`23=0", 63446))
						pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd;
					else
						pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments;
					break;
				}
				case 1312046608u:
					if (attributeName != StringTable3.GetString("I!;\"\u00a9?", 57360)) break;
					pageSetup.Copies = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case 3044443532u:
					if (attributeName != StringTable3.GetString("^# !)*?!(", 59912)) break;
					pageSetup.Draft = StyleConverter.ParseFlag(reader.Value);
					break;
				case 4195859078u: {
					if (attributeName != StringTable3.GetString("NK\\BNMMSTB", 59502)) break;
					string errorsValue = reader.Value;
					// Unrecognised values fall back to Displayed, which WritePageSetup also treats
					// as the default and does not write.
					if (errorsValue == StringTable3.GetString("\\.<0#!$", 63274))
						pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Blank;
					else if (errorsValue == StringTable3.GetString("Un$\">!u\n", 57901))
						pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Dash;
					else if (errorsValue == StringTable3.GetString("[*W+T", 60357))
						pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.NA;
					else
						pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Displayed;
					break;
				}
				case 1393873359u:
					if (attributeName != StringTable3.GetString(".!@)_U\\B", 61833)) break;
					// Stored here even when UseFirstPageNumber is off; the writer checks that flag
					// before emitting this number.
					pageSetup.FirstPageNumber = short.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case 2176856610u:
					if (attributeName != StringTable3.GetString("U<Q>d{cpp", 60370)) break;
					pageSetup.FitToPagesTall = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case 1323304575u:
					if (attributeName != StringTable3.GetString("`=S?w\u007fip", 63599)) break;
					pageSetup.FitToPagesWide = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case 4148392548u: {
					if (attributeName != StringTable3.GetString("<\"9!U'/50", 61834)) break;
					// The value is parsed as a long so that large inputs can be tested without
					// overflow. Values from 1 to 65534 are stored as is, e.g. 600 stays 600. The
					// value 4294967292 is stored as 65532. Anything else, such as 0 or 70000,
					// leaves the property unchanged.
					long horizontalDpi = long.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					if ((horizontalDpi > 0L) && (horizontalDpi < 65535L)) pageSetup.PrintQualityHorizontal = (ushort)horizontalDpi;
					if (horizontalDpi == 4294967292L) pageSetup.PrintQualityHorizontal = 65532;
					break;
				}
				case 2984072650u: {
					if (attributeName != StringTable3.GetString("= 9LPz\u00a87", 57993)) break;
					long verticalDpi = long.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					if ((verticalDpi > 0L) && (verticalDpi < 65535L)) pageSetup.PrintQualityVertical = (ushort)verticalDpi;
					if (verticalDpi == 4294967292L) pageSetup.PrintQualityVertical = 65532;
					break;
				}
				case 1368646984u: {
					if (attributeName != StringTable3.GetString("P>Tkz#|lnK", 63327)) break;
					// The attribute value is a relationship id, and the third item of its entry is
					// a target path. That path is rewritten by a string replacement before the
					// package is searched for the part.
					string partPath = relationships[reader.Value].Third.Replace(StringTable3.GetString("_{Y]>}9y{", 62826), StringTable3.GetString("y\u007fmt_x", 58722));
					Stream partStream = package.FindEntryStream(partPath);
					// When no part exists at that path, Layout keeps its previous value.
					if (null != partStream) {
						// The whole part is buffered in memory, sized from the stream length cast
						// to int, and then wrapped in a FormatCollection.
						byte[] partBytes = new byte[partStream.Length];
						partStream.Read(partBytes, 0, (int)partStream.Length);
						pageSetup.Layout = new FormatCollection(partBytes, true);
					}
					break;
				}
				case 3309681697u: {
					if (attributeName != StringTable3.GetString("P>Tkz#|lnK", 63475)) break;
					string orientationValue = reader.Value;
					if (orientationValue == StringTable3.GetString("Z-Q\ue7181>25#", 60710))
						pageSetup.Orientation = Bytescout.Spreadsheet.Constants.PageOrientation.Landscape;
					else if (orientationValue == StringTable3.GetString("_{Y<D>U>", 63182))
						pageSetup.Orientation = Bytescout.Spreadsheet.Constants.PageOrientation.Portrait;
					// An orientation value matching neither string leaves the property unchanged;
					// the same holds for the order attribute below.
					break;
				}
				case 1754166510u: {
					if (attributeName != StringTable3.GetString("^'R,j~iai", 58042)) break;
					string orderValue = reader.Value;
					if (orderValue == StringTable3.GetString("_{Y?F\"'47A7", 61078))
						pageSetup.Order = Bytescout.Spreadsheet.Constants.PageOrder.DownThenOver;
					else if (orderValue == StringTable3.GetString("U(Q'x}{_{", 57620))
						pageSetup.Order = Bytescout.Spreadsheet.Constants.PageOrder.OverThenDown;
					break;
				}
				case 3260631560u: {
					if (attributeName != StringTable3.GetString("<\"9!U'/50", 58527)) break;
					ushort paperSize = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					// Zero and anything above 256 are clamped to 256 before the cast to the enum.
					// For example, 9 stays 9, while 0 or 300 both become 256.
					if ((paperSize == 0) || (paperSize > 256)) paperSize = 256;
					pageSetup.PaperSize = (Bytescout.Spreadsheet.Constants.PaperSize)paperSize;
					break;
				}
				case 2190941297u:
					if (attributeName != StringTable3.GetString("*'7,Cu&,)", 61970)) break;
					pageSetup.Zoom = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case 2495380220u:
					if (attributeName != StringTable3.GetString("G\"+0!#s:m", 62146)) break;
					pageSetup.UseFirstPageNumber = StyleConverter.ParseFlag(reader.Value);
					break;
			}
		}
		// Moves the reader back from its last attribute to the owning element, so the caller can
		// go on reading content or siblings.
		reader.MoveToElement();
	}

	/// <summary>
	/// Writes the Layout bytes as a new package entry and returns the entry's path, or null when
	/// there is no layout data. The index starts at 1 and increases until the writer has no entry
	/// at the path built from the template. So if an earlier sheet already wrote index 1, this part
	/// gets index 2. A target is also registered with the package properties.
	/// </summary>
	public static string AddPrinterSettingsPart(PackageContext package, ZipXmlWriter writer, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup) {
		if ((null != pageSetup.Layout) && (pageSetup.Layout.Data.Length != 0)) {
			string pathTemplate = StringTable3.GetString("a>J_b}", 61418);
			string partPath;
			int index = 0;
			do {
				index++;
				partPath = pathTemplate.Replace(StringTable3.GetString("", 59907), index.ToString());
			} while (null != writer.GetEntryStream(partPath));
			writer.StartEntry(partPath);
			writer.WriteRawBytes(pageSetup.Layout.Data);
			package.Properties.AddTarget(StringTable3.GetString("f1{]\u007f", 59892), StringTable3.GetString("ex_9", 58174));
			return partPath;
		}
		return null;
	}

	/// <summary>
	/// Writes only values that differ from their defaults, so a missing attribute reads back as the
	/// default. partPath is expected to be the result of AddPrinterSettingsPart for the same
	/// pageSetup.
	/// </summary>
	public static void WritePageSetup(RelationshipCollection relationships, System.Xml.XmlWriter writer, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup, string partPath) {
		writer.WriteStartElement(StringTable3.GetString("|&\"itsfm", 58383));
		if (pageSetup.BlackAndWhite) writer.WriteAttributeString(StringTable3.GetString("\"uU5l", 62548), StringTable3.GetString("Ab}~`_y\"", 59486));
		if (!(pageSetup.PrintComments == Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments)) {
			switch (pageSetup.PrintComments) {
				case Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace:
					writer.WriteAttributeString(StringTable3.GetString("$9Ob[l.lc", 63089), StringTable3.GetString("ok{ti̇|vs", 57985));
					break;
				case Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd:
					writer.WriteAttributeString(StringTable3.GetString("$9Ob[l.lc", 63089), StringTable3.GetString("mi}{ri¡v^x", 63307));
					break;
			}
		}
		// Copy counts of 0 or 1 are omitted and counts from 2 to 32767 are written as numbers.
		// Anything larger is written as a fixed string instead of the number.
		if (pageSetup.Copies > 1)
			if (pageSetup.Copies > 32767) writer.WriteAttributeString(StringTable3.GetString("Qj$n(jmw", 58160), StringTable3.GetString("bnut!œ", 59162));
			else writer.WriteAttributeString(StringTable3.GetString("Qj$n(jmw", 58160), pageSetup.Copies.ToString());
		if (pageSetup.Draft) writer.WriteAttributeString(StringTable3.GetString("9*Yd_a$", 61031), StringTable3.GetString("cms˜zù", 60864));
		if (pageSetup.PrintErrors != Bytescout.Spreadsheet.Constants.PrintErrors.Displayed) {
			switch (pageSetup.PrintErrors) {
				case Bytescout.Spreadsheet.Constants.PrintErrors.Blank:
					writer.WriteAttributeString(StringTable3.GetString("(,!ldg", 59848), StringTable3.GetString("bwy~š «", 57501));
					break;
				case Bytescout.Spreadsheet.Constants.PrintErrors.Dash:
					writer.WriteAttributeString(StringTable3.GetString("(,!ldg", 59848), StringTable3.GetString("Nc[Yw¤", 60378));
					break;
				case Bytescout.Spreadsheet.Constants.PrintErrors.NA:
					writer.WriteAttributeString(StringTable3.GetString("(,!ldg", 59848), StringTable3.GetString("\\|{s¬ NBY¨", 60830));
					break;
			}
		}
		// Written only when UseFirstPageNumber is set and the number is above 1, so a start page
		// of 1 relies on the default.
		if (pageSetup.UseFirstPageNumber && (pageSetup.FirstPageNumber > 1)) writer.WriteAttributeString(StringTable3.GetString("/-.`_%9{HFA", 60847), pageSetup.FirstPageNumber.ToString());
		if (pageSetup.FitToPagesTall > 1) writer.WriteAttributeString(StringTable3.GetString("Bq;sO7.+:E1(,'", 60163), pageSetup.FitToPagesTall.ToString());
		if (pageSetup.FitToPagesWide > 1) writer.WriteAttributeString(StringTable3.GetString("kD1\u000a%&#,4\u000746+8<;##", 62731), pageSetup.FitToPagesWide.ToString());
		// Orientations other than Landscape and Portrait write no attribute.
		switch (pageSetup.Orientation) {
			case Bytescout.Spreadsheet.Constants.PageOrientation.Landscape:
				writer.WriteAttributeString(StringTable3.GetString("-'w;6c`Heq~g", 58249), StringTable3.GetString("\\5/-(%521", 57896));
				break;
			case Bytescout.Spreadsheet.Constants.PageOrientation.Portrait:
				writer.WriteAttributeString(StringTable3.GetString("-'w;6c`Heq~g", 58249), StringTable3.GetString("2+0`Why®TLHgY¾¢..t``", 62426));
				break;
		}
		// PaperUser is the one value skipped; every other paper size is written as its numeric
		// enum value.
		if (pageSetup.PaperSize != Bytescout.Spreadsheet.Constants.PaperSize.PaperUser) writer.WriteAttributeString(StringTable3.GetString("2-$92s@H", 61100), ((ushort)pageSetup.PaperSize).ToString());
		if (pageSetup.Zoom != 100) writer.WriteAttributeString(StringTable3.GetString("01s(%y#xf", 60563), pageSetup.Zoom.ToString());
		if (pageSetup.UseFirstPageNumber) writer.WriteAttributeString(StringTable3.GetString("G.m 9%j$({", 58746), StringTable3.GetString("[#w{OjOlクノト ŤŁŨ", 59486));
		// Zero means unset and produces no attribute. The 65532 value set by the reader is written
		// back as fixed text rather than as a number.
		if (pageSetup.PrintQualityHorizontal > 0) {
			if (pageSetup.PrintQualityHorizontal == 65532) writer.WriteAttributeString(StringTable3.GetString("G-&,*3zw0j`", 59032), StringTable3.GetString("Igx~blym", 58686));
			else writer.WriteAttributeString(StringTable3.GetString("G-&,*3zw0j`", 59032), pageSetup.PrintQualityHorizontal.ToString());
		}
		if (pageSetup.PrintQualityVertical > 0) {
			if (pageSetup.PrintQualityVertical == 65532) writer.WriteAttributeString(StringTable3.GetString("G.m:7):vzhh", 58739), StringTable3.GetString("AcEzpo|\u007f}", 58686));
			else writer.WriteAttributeString(StringTable3.GetString("G.m:7):vzhh", 58739), pageSetup.PrintQualityVertical.ToString());
		}
		// The relationship is created only when both layout data and a non-empty path exist. The
		// id returned by relationships.Add becomes the attribute value, which the reader later
		// resolves through the relationship collection to find the part.
		if ((null != pageSetup.Layout) && (pageSetup.Layout.Data.Length != 0) && (null != partPath) && (partPath.Length > 0))
			writer.WriteAttributeString(StringTable3.GetString("P?u+*&(*1</+&.", 62149), relationships.Add(StringTable3.GetString("^:KJK-45593", 57976), partPath));
		writer.WriteEndElement();
	}
	}
