/*
 * Moves worksheet and workbook protection settings between OpenXML-style XML and the model
 * objects, in both directions. Each reader walks the attributes of the element the XmlReader is
 * on, stores what it recognises on the Worksheet or Workbook, then moves the reader back to that
 * element. Each writer emits one element with attributes built from the same properties and emits
 * nothing at all when the model is unprotected. Every attribute name and value comes from
 * StringTable3 by numeric id, so reader and writer must use matching ids for a setting to survive
 * a round trip.
 */
using System;
using System.Text;

/// <summary>
/// Stateless helper whose two static methods convert the worksheet's protection properties to and
/// from a single element's attributes.
/// </summary>
internal class SheetProtectionXml {
    /// <summary>
    /// Must be called while the reader is positioned on the protection element itself, because only
    /// that element's attributes are visited.
    /// </summary>
    public static void ReadSheetProtection(global::System.Xml.XmlReader reader, global::Bytescout.Spreadsheet.Worksheet worksheet) {
        // Stays 0 unless the matching attribute parses as true, so an element lacking that
        // attribute leaves the sheet recorded as unprotected.
        ushort sheetFlag = 0;
        // Zero means no legacy password hash; it is stored unconditionally at the end, so any
        // earlier hash on the worksheet is cleared when the attribute is absent.
        ushort passwordHash = 0;
        // Both selection flags start set and are only ever cleared by their attributes; every
        // other option starts clear and is only ever added.
        global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection options = global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectLockedCells | global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectUnlockedCells;
        // An element with no attributes skips the loop entirely and resets the three always-stored
        // values to their defaults.
        while (reader.MoveToNextAttribute()) {
            string name = reader.Name;
            // The switch picks a case from a hash of the attribute name, and each case then
            // compares the full name so that a hash collision with an unrelated attribute is
            // ignored; unknown names fall through untouched.
            switch (NameHasher.ComputeHash(name)) {
                case 63709096u:
                    if (name == StringTable3.GetString("", 62883)) {
                        // Only a true value changes the flag; false or any value ParseFlag rejects
                        // keeps it 0.
                        if (StyleConverter.ParseFlag(reader.Value)) sheetFlag = 1;
                    }
                    break;
                case 2998918673u:
                    if (name == StringTable3.GetString("", 60136)) {
                        // The algorithm name, hash value, salt value and spin count are assigned
                        // only when present, so absent attributes keep whatever the worksheet
                        // already held.
                        worksheet.ProtectionAlgorithmName = reader.Value;
                    }
                    break;
                case 3638254846u:
                    if (name == StringTable3.GetString("", 61929)) {
                        worksheet.ProtectionHashValue = reader.Value;
                    }
                    break;
                case 1520433806u:
                    if (name == StringTable3.GetString("", 58272)) {
                        worksheet.ProtectionSaltValue = reader.Value;
                    }
                    break;
                case 2652614912u:
                    if (name == StringTable3.GetString("", 59002)) {
                        // uint.Parse throws FormatException on non-numeric text and
                        // OverflowException above 4294967295, which aborts the whole read.
                        worksheet.ProtectionSpinCount = uint.Parse(reader.Value);
                    }
                    break;
                case 910909208u:
                    if (name == StringTable3.GetString("", 59867)) {
                        // Parsed as bare hexadecimal, with no 0x prefix allowed: "CC1A" becomes
                        // 52250, and anything above FFFF throws OverflowException.
                        passwordHash = ushort.Parse(reader.Value, global::System.Globalization.NumberStyles.HexNumber);
                    }
                    break;
                case 2831556715u:
                    if (name == StringTable3.GetString("", 58141)) {
                        // Object and Scenario use direct polarity, where a true value adds the
                        // option.
                        if (StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Object;
                    }
                    break;
                case 2318483156u:
                    if (name == StringTable3.GetString("", 58338)) {
                        if (StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Scenario;
                    }
                    break;
                case 534105891u:
                    if (name == StringTable3.GetString("", 59151)) {
                        // These options use inverted polarity: the option bit is added only when
                        // the attribute value is false, so a true or missing attribute leaves it
                        // clear.
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatCells;
                    }
                    break;
                case 2542145673u:
                    if (name == StringTable3.GetString("", 61504)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatColumns;
                    }
                    break;
                case 3059226615u:
                    if (name == StringTable3.GetString("", 62564)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatRows;
                    }
                    break;
                case 2229525171u:
                    if (name == StringTable3.GetString("", 62821)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertColumns;
                    }
                    break;
                case 3453221741u:
                    if (name == StringTable3.GetString("", 60827)) {
                        if (reader.Value == StringTable3.GetString("", 61894) || reader.Value == StringTable3.GetString("", 63242)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertRows;
                    }
                    break;
                case 1674313187u:
                    if (name == StringTable3.GetString("", 58060)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertHyperlinks;
                    }
                    break;
                case 4106238097u:
                    if (name == StringTable3.GetString("", 60355)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteColumns;
                    }
                    break;
                case 1195201471u:
                    if (name == StringTable3.GetString("", 63242)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteRows;
                    }
                    break;
                case 45890396u:
                    if (name == StringTable3.GetString("", 57552)) {
                        // The two selection options are cleared by a true value, so a sheet whose
                        // element lacks both attributes keeps both selection bits set.
                        if (StyleConverter.ParseFlag(reader.Value)) options &= ~global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectLockedCells;
                    }
                    break;
                case 69978321u:
                    if (name == StringTable3.GetString("", 60161)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Sort;
                    }
                    break;
                case 247806256u:
                    if (name == StringTable3.GetString("", 61759)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.AutoFilter;
                    }
                    break;
                case 2842755054u:
                    if (name == StringTable3.GetString("", 58745)) {
                        if (!StyleConverter.ParseFlag(reader.Value)) options |= global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.PivotTables;
                    }
                    break;
                case 560731352u:
                    if (name == StringTable3.GetString("", 62033)) {
                        if (StyleConverter.ParseFlag(reader.Value)) options &= ~global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectUnlockedCells;
                    }
                    break;
            }
        }
        // Returns the reader from the last attribute to the element node so the caller's next read
        // continues from the element.
        reader.MoveToElement();
        // The three locals are written only after the loop, so a parse exception thrown midway
        // leaves these worksheet properties unchanged.
        worksheet.SheetProtected = sheetFlag;
        worksheet.PasswordHash = passwordHash;
        worksheet.ProtectionOptions = options;
    }
    /// <summary>
    /// Writes at most one element, mirroring ReadSheetProtection attribute by attribute.
    /// </summary>
    public static void WriteSheetProtection(global::System.Xml.XmlWriter writer, global::Bytescout.Spreadsheet.Worksheet worksheet) {
        // With SheetProtected at 0 nothing is emitted, even if a hash, salt or options are stored
        // on the worksheet.
        if (worksheet.SheetProtected == 0) {
            return;
        }
        writer.WriteStartElement(StringTable3.GetString("", 61275));
        // The reference check plus the empty-string test skips both null and "" values, so an
        // attribute with an empty value is never written.
        if ((object)worksheet.ProtectionAlgorithmName != null && worksheet.ProtectionAlgorithmName != "") writer.WriteAttributeString(StringTable3.GetString("", 59534), worksheet.ProtectionAlgorithmName);
        if ((object)worksheet.ProtectionHashValue != null && worksheet.ProtectionHashValue != "") writer.WriteAttributeString(StringTable3.GetString("", 60160), worksheet.ProtectionHashValue);
        if ((object)worksheet.ProtectionSaltValue != null && worksheet.ProtectionSaltValue != "") writer.WriteAttributeString(StringTable3.GetString("", 58134), worksheet.ProtectionSaltValue);
        // Zero doubles as "not set", so a spin count of 0 cannot be written.
        if (worksheet.ProtectionSpinCount != 0) writer.WriteAttributeString(StringTable3.GetString("", 63504), worksheet.ProtectionSpinCount.ToString());
        // The hash is formatted with a format string taken from the string table; a zero hash is
        // treated as no password and omitted.
        if (worksheet.PasswordHash != 0) writer.WriteAttributeString(StringTable3.GetString("", 62267), worksheet.PasswordHash.ToString(StringTable3.GetString("", 63076)));
        // Written unconditionally whenever the element is written; its value string is the same
        // one used for the Object, Scenario and selection attributes.
        writer.WriteAttributeString(StringTable3.GetString("", 60790), StringTable3.GetString("", 57841));
        // Each option attribute is written only when its bit is set, and absent attributes are
        // left to the reader's defaults.
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Object) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Object) writer.WriteAttributeString(StringTable3.GetString("", 57454), StringTable3.GetString("", 57841));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Scenario) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Scenario) writer.WriteAttributeString(StringTable3.GetString("", 61560), StringTable3.GetString("", 57841));
        // The inverted-polarity options all share one value string, different from the one used
        // for Object and Scenario.
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatCells) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatCells) writer.WriteAttributeString(StringTable3.GetString("", 58653), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatColumns) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatColumns) writer.WriteAttributeString(StringTable3.GetString("", 58679), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatRows) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.FormatRows) writer.WriteAttributeString(StringTable3.GetString("", 63377), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertColumns) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertColumns) writer.WriteAttributeString(StringTable3.GetString("", 58301), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertRows) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertRows) writer.WriteAttributeString(StringTable3.GetString("", 57893), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertHyperlinks) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.InsertHyperlinks) writer.WriteAttributeString(StringTable3.GetString("", 58398), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteColumns) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteColumns) writer.WriteAttributeString(StringTable3.GetString("", 62326), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteRows) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.DeleteRows) writer.WriteAttributeString(StringTable3.GetString("", 61403), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Sort) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.Sort) writer.WriteAttributeString(StringTable3.GetString("", 62364), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.AutoFilter) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.AutoFilter) writer.WriteAttributeString(StringTable3.GetString("", 59729), StringTable3.GetString("", 60491));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.PivotTables) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.PivotTables) writer.WriteAttributeString(StringTable3.GetString("", 58173), StringTable3.GetString("", 60491));
        // The selection attributes are written only when their bit is cleared, the reverse of
        // every other option, matching the reader's starting state where both bits are set.
        if (!((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectLockedCells) == global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectLockedCells)) writer.WriteAttributeString(StringTable3.GetString("", 62192), StringTable3.GetString("", 57841));
        if ((worksheet.ProtectionOptions & global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectUnlockedCells) != global::Bytescout.Spreadsheet.Constants.EnhancedSheetProtection.SelectUnlockedCells) {
            writer.WriteAttributeString(StringTable3.GetString("", 59191), StringTable3.GetString("", 57841));
        }
        // Closes the element opened above; every attribute must be written before this call.
        writer.WriteEndElement();
    }
}
/// <summary>
/// Stateless helper converting the workbook's password hash and its structure and window protection
/// flags to and from one element's attributes.
/// </summary>
internal class WorkbookProtectionXml {
    /// <summary>
    /// Must be called with the reader on the workbook protection element; unrecognised attributes
    /// are skipped.
    /// </summary>
    public static void ReadWorkbookProtection(global::System.Xml.XmlReader reader, global::Bytescout.Spreadsheet.Workbook workbook) {
        // The three fields are reset first, so any attribute the element omits reads as zero or
        // false instead of keeping an older value.
        workbook.WorkbookPasswordHash = 0;
        workbook.ProtectStructure = false;
        workbook.ProtectWindows = false;
        while (reader.MoveToNextAttribute()) {
            string name = reader.Name;
            if (name == StringTable3.GetString("", 63654)) {
                // Same hexadecimal parse as the sheet hash: "CC1A" gives 52250, and values above
                // FFFF or non-hex text throw, leaving the fields reset so far but unfinished.
                workbook.WorkbookPasswordHash = ushort.Parse(reader.Value, global::System.Globalization.NumberStyles.HexNumber);
            } else if (name == StringTable3.GetString("", 59707)) {
                workbook.ProtectStructure = StyleConverter.ParseFlag(reader.Value);
            } else if (name == StringTable3.GetString("", 60122)) {
                workbook.ProtectWindows = StyleConverter.ParseFlag(reader.Value);
            }
        }
        // Returns the reader to the element node so the caller can carry on from the element
        // rather than from an attribute.
        reader.MoveToElement();
    }
    /// <summary>
    /// Emits the workbook protection element only when a password hash exists.
    /// </summary>
    public static void WriteWorkbookProtection(global::System.Xml.XmlWriter writer, global::Bytescout.Spreadsheet.Workbook workbook) {
        // A zero hash suppresses the whole element, so ProtectStructure or ProtectWindows set on
        // their own are not written.
        if (workbook.WorkbookPasswordHash == 0) {
            return;
        }
        writer.WriteStartElement(StringTable3.GetString("", 61480));
        // The hash attribute is always present once the element is written, formatted with a
        // format string from the string table.
        writer.WriteAttributeString(StringTable3.GetString("", 62218), workbook.WorkbookPasswordHash.ToString(StringTable3.GetString("", 62399)));
        // Structure and window flags are written only when true; absent attributes read back as
        // false because the reader resets both first.
        if (workbook.ProtectStructure) writer.WriteAttributeString(StringTable3.GetString("", 62283), StringTable3.GetString("", 58799));
        if (workbook.ProtectWindows) {
            writer.WriteAttributeString(StringTable3.GetString("", 59507), StringTable3.GetString("", 58799));
        }
        writer.WriteEndElement();
    }
}
