/*
 * Reads and writes a worksheet's page setup as the attributes of one XML element, copying each
 * attribute onto a PageSetup object and back. ReadPageSetup walks the attributes of the current
 * element, looks each name up in a shared table of sixteen keys and converts the value.
 * WritePageSetup emits the same keys, mostly only when a value differs from its default. A printer
 * settings blob travels separately: SavePrinterSettings stores its bytes as a numbered package
 * entry and returns the entry name, which must then be passed to WritePageSetup so it can add a
 * relationship and reference its id.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.MSODrawing;

internal class PageSetupSerializer {
	
	public const string PrinterSettingsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";
	
	/// <summary>
	/// Consumes every attribute of the element the reader is on. Attributes whose names are not in
	/// the table are skipped, so unknown attributes do not stop the read. Properties with no
	/// matching attribute keep whatever value pageSetup already had.
	/// </summary>
	public static void ReadPageSetup(PackageContext context, ResourceIndex resources, System.Xml.XmlReader reader, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup) {
		while (reader.MoveToNextAttribute()) {
			string name = reader.Name;
			if (name == null) {
				continue;
			}
			// The name-to-index table is built on first use and kept in a static field shared by
			// all calls. Each index selects one case of the switch below, and WritePageSetup
			// reuses the same encoded keys as attribute names, so both directions must change
			// together.
			if (LookupTables.LookupTable26 == null) {
				Dictionary<string, int> table = new Dictionary<string, int>(16);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58762), 57432), 0);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58081), 60681), 1);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 62656), 60003), 2);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 62385), 59997), 3);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58131), 58547), 4);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 59229), 60395), 5);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 61502), 63411), 6);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 63317), 58825), 7);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 59695), 61532), 8);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 61408), 62803), 9);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986), 10);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 61679), 60767), 11);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 59624), 58831), 12);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58819), 60384), 13);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 61773), 62080), 14);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 62773), 58284), 15);
				LookupTables.LookupTable26 = table;
			}
			int index;
			if (!LookupTables.LookupTable26.TryGetValue(name, out index)) {
				continue;
			}
			switch (index) {
				case 0: pageSetup.BlackAndWhite = XlsxStyleConverter.ParseBooleanValue(reader.Value); break;
				case 1: 
					string comments = reader.Value;
					// Two recognised values select in-place or end-of-sheet printing. Any other
					// value falls through to PrintNoComments, which is also the value
					// WritePageSetup omits.
					if (comments != null && comments == StringDecoder.Decode(XorHelper.XorString("", 63404), 60429)) {
						pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace;
					} else {
						if (comments != null && comments == StringDecoder.Decode(XorHelper.XorString("", 58716), 58934)) {
							pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd;
						} else {
							pageSetup.PrintComments = Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments;
						}
					}
				break;
				// Numeric attributes are parsed with the invariant culture. A value that is not a
				// plain integer, or does not fit the target type, makes Parse throw and ends the
				// whole read.
				case 2: pageSetup.Copies = ushort.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture); break;
				case 3: pageSetup.Draft = XlsxStyleConverter.ParseBooleanValue(reader.Value); break;
				case 4: 
					string errors = reader.Value;
					if (errors != null && errors == StringDecoder.Decode(XorHelper.XorString("", 61264), 62121)) {
						pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Blank;
					} else {
						if (errors != null && errors == StringDecoder.Decode(XorHelper.XorString("", 63399), 59927)) {
							pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Dash;
						} else {
							if (errors != null && errors == StringDecoder.Decode(XorHelper.XorString("", 60691), 59309)) {
								pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.NA;
							} else {
								pageSetup.PrintErrors = Bytescout.Spreadsheet.Constants.PrintErrors.Displayed;
							}
						}
					}
				break;
				case 5: pageSetup.FirstPageNumber = short.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture); break;
				case 6: pageSetup.FitToPagesTall = ushort.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture); break;
				case 7: pageSetup.FitToPagesWide = ushort.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture); break;
				case 8: 
					// Parsed as long so values beyond the ushort range can be inspected. Values 1
					// through 65534 are stored as they are (600 stays 600), 4294967292 is folded
					// to the marker 65532, and 0, negative numbers or other large values leave the
					// property unchanged.
					long horizontal = long.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
					if (horizontal > 0 && horizontal < 65535) {
						pageSetup.PrintQualityHorizontal = (ushort)horizontal;
					}
					if (horizontal == 4294967292L) {
						pageSetup.PrintQualityHorizontal = 65532;
					}
				break;
				case 9: 
					long vertical = long.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
					if (vertical > 0 && vertical < 65535) {
						pageSetup.PrintQualityVertical = (ushort)vertical;
					}
					if (vertical == 4294967292L) {
						pageSetup.PrintQualityVertical = 65532;
					}
				break;
				case 10: 
					// The attribute holds a relationship id, and the entry's third component is
					// the target path. That path is adjusted by a string replacement before being
					// looked up in the package; if no entry is found, Layout is left untouched.
					string path = resources[reader.Value].Third;
					path = path.Replace(StringDecoder.Decode(XorHelper.XorString("", 58686), 59264), StringDecoder.Decode(XorHelper.XorString("", 60567), 61127));
					System.IO.Stream stream = context.FindEntryStream(path);
					if (stream != null) {
						// The entry's bytes are copied into a buffer sized to the stream length
						// and kept as the Layout blob, which SavePrinterSettings later writes back
						// out.
						byte[] data = new byte[stream.Length];
						stream.Read(data, 0, (int)stream.Length);
						pageSetup.Layout = new PrinterSettingsBlob(data, true);
					}
				break;
				case 11: 
					string orientation = reader.Value;
					// Unlike comments and errors, an unrecognised orientation or page order leaves
					// the existing value in place instead of resetting it.
					if (orientation != null) {
						if (orientation == StringDecoder.Decode(XorHelper.XorString("", 60419), 58725)) {
							pageSetup.Orientation = Bytescout.Spreadsheet.Constants.PageOrientation.Landscape;
						} else {
							if (orientation == StringDecoder.Decode(XorHelper.XorString("", 59993), 58240)) {
								pageSetup.Orientation = Bytescout.Spreadsheet.Constants.PageOrientation.Portrait;
							}
						}
					}
				break;
				case 12: 
					string order = reader.Value;
					if (order != null) {
						if (order == StringDecoder.Decode(XorHelper.XorString("", 58056), 60041)) {
							pageSetup.Order = Bytescout.Spreadsheet.Constants.PageOrder.DownThenOver;
						} else {
							if (order == StringDecoder.Decode(XorHelper.XorString("", 59839), 60333)) {
								pageSetup.Order = Bytescout.Spreadsheet.Constants.PageOrder.OverThenDown;
							}
						}
					}
				break;
				case 13: 
					ushort paperSize = ushort.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
					// Out-of-range paper sizes are clamped: 0, or anything above 256 such as 300,
					// becomes 256 before the cast to PaperSize. A value above 65535 still throws
					// in ushort.Parse.
					if (paperSize == 0 || paperSize > 256) {
						paperSize = 256;
					}
					pageSetup.PaperSize = (Bytescout.Spreadsheet.Constants.PaperSize)paperSize;
				break;
				case 14: pageSetup.Zoom = ushort.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture); break;
				case 15: pageSetup.UseFirstPageNumber = XlsxStyleConverter.ParseBooleanValue(reader.Value); break;
			}
		}
		// Returns the reader from its last attribute to the owning element, so the caller
		// continues from a known position.
		reader.MoveToElement();
	}
	
	/// <summary>
	/// Returns null when there is no Layout or it holds no bytes, and WritePageSetup then writes no
	/// relationship. Otherwise it writes the bytes as a new package entry and returns the entry's
	/// name.
	/// </summary>
	public static string SavePrinterSettings(PackageContext context, ZipXmlWriter writer, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup) {
		PrinterSettingsBlob settings = pageSetup.Layout;
		if (settings != null) {
			if (pageSetup.Layout.Data.Length > 0) {
				// The template's placeholder is replaced by a counter starting at 1, which keeps
				// rising until the writer has no entry of that name. With entries for 1 and 2
				// already present, for example, the blob goes to number 3.
				string template = StringDecoder.Decode(XorHelper.XorString("", 58981), 62477);
				int number = 0;
				string entryName;
				do {
					number++;
					entryName = template.Replace(StringDecoder.Decode(XorHelper.XorString("", 62795), 58650), number.ToString());
				} while (writer.FindEntryStream(entryName) != null);
				writer.StartEntry(entryName);
				writer.WriteBytes(pageSetup.Layout.Data);
				context.Properties.AddTarget(StringDecoder.Decode(XorHelper.XorString("", 63255), 57972), StringDecoder.Decode(XorHelper.XorString("", 58513), 63543));
				return entryName;
			}
		}
		return null;
	}
	
	public static void WritePageSetup(ResourceIndex resources, System.Xml.XmlWriter writer, Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup, string printerSettingsPath) {
		// Attributes are written in a fixed order, and most are omitted when they hold the default
		// that ReadPageSetup would keep or produce. The attribute names are the same encoded keys
		// the reader's table uses.
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63265), 62368));
		if (pageSetup.BlackAndWhite) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58762), 57432), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
		}
		// PrintNoComments writes nothing. The other two values write the same strings the reader
		// recognises, so reading back what was written gives the same setting.
		if (pageSetup.PrintComments != Bytescout.Spreadsheet.Constants.PrintLocation.PrintNoComments) {
			if (pageSetup.PrintComments == Bytescout.Spreadsheet.Constants.PrintLocation.PrintSheetEnd) {
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58081), 60681), StringDecoder.Decode(XorHelper.XorString("", 58716), 58934));
			} else {
				if (pageSetup.PrintComments == Bytescout.Spreadsheet.Constants.PrintLocation.PrintInPlace) {
					writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58081), 60681), StringDecoder.Decode(XorHelper.XorString("", 63404), 60429));
				}
			}
		}
		// Copies and the fit-to-page counts are written only when above 1, so a stored 0 or 1
		// cannot be told apart on reload from an absent attribute.
		if (pageSetup.Copies > 1) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62656), 60003), pageSetup.Copies.ToString());
		}
		if (pageSetup.Draft) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62385), 59997), StringDecoder.Decode(XorHelper.XorString("", 57490), 58692));
		}
		if (pageSetup.PrintErrors != Bytescout.Spreadsheet.Constants.PrintErrors.Displayed) {
			switch (pageSetup.PrintErrors) {
				case Bytescout.Spreadsheet.Constants.PrintErrors.Blank: writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58131), 58547), StringDecoder.Decode(XorHelper.XorString("", 61264), 62121)); break;
				case Bytescout.Spreadsheet.Constants.PrintErrors.Dash: writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58131), 58547), StringDecoder.Decode(XorHelper.XorString("", 63399), 59927)); break;
				case Bytescout.Spreadsheet.Constants.PrintErrors.NA: writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58131), 58547), StringDecoder.Decode(XorHelper.XorString("", 60691), 59309)); break;
			}
		}
		// The first page number also needs UseFirstPageNumber to be set. If that flag is off, a
		// custom number is dropped from the output.
		if (pageSetup.UseFirstPageNumber && pageSetup.FirstPageNumber > 1) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59229), 60395), pageSetup.FirstPageNumber.ToString());
		}
		if (pageSetup.FitToPagesTall > 1) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61502), 63411), pageSetup.FitToPagesTall.ToString());
		}
		if (pageSetup.FitToPagesWide > 1) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63317), 58825), pageSetup.FitToPagesWide.ToString());
		}
		switch (pageSetup.Orientation) {
			case Bytescout.Spreadsheet.Constants.PageOrientation.Landscape: writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61679), 60767), StringDecoder.Decode(XorHelper.XorString("", 60419), 58725)); break;
			case Bytescout.Spreadsheet.Constants.PageOrientation.Portrait: writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61679), 60767), StringDecoder.Decode(XorHelper.XorString("", 59993), 58240)); break;
		}
		// PaperUser is the one paper size left out; every other size is written as its numeric
		// enum value.
		if (pageSetup.PaperSize != Bytescout.Spreadsheet.Constants.PaperSize.PaperUser) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58819), 60384), ((ushort)pageSetup.PaperSize).ToString());
		}
		if (pageSetup.Zoom != 100) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61773), 62080), pageSetup.Zoom.ToString());
		}
		if (pageSetup.UseFirstPageNumber) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62773), 58284), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
		}
		// Zero means unset and is skipped. The marker 65532 set by the reader is written as a
		// fixed string rather than a number, and any other value is written as decimal text.
		if (pageSetup.PrintQualityHorizontal > 0) {
			if (pageSetup.PrintQualityHorizontal == 65532) {
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59695), 61532), StringDecoder.Decode(XorHelper.XorString("", 62341), 62897));
			} else {
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59695), 61532), pageSetup.PrintQualityHorizontal.ToString());
			}
		}
		if (pageSetup.PrintQualityVertical > 0) {
			if (pageSetup.PrintQualityVertical == 65532) {
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61408), 62803), StringDecoder.Decode(XorHelper.XorString("", 62341), 62897));
			} else {
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61408), 62803), pageSetup.PrintQualityVertical.ToString());
			}
		}
		// The relationship is added only when a non-empty blob exists and a non-empty path was
		// supplied, normally the name returned by SavePrinterSettings. AddEntry returns the id
		// that goes into the attribute ReadPageSetup later resolves.
		if (pageSetup.Layout != null) {
			if (pageSetup.Layout.Data.Length > 0) {
				if (printerSettingsPath != null) {
					if (printerSettingsPath.Length > 0) {
						string relationshipId = resources.AddEntry(StringDecoder.Decode(XorHelper.XorString("", 58689), 58630), printerSettingsPath);
						writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986), relationshipId);
					}
				}
			}
		}
		writer.WriteEndElement();
	}
}
