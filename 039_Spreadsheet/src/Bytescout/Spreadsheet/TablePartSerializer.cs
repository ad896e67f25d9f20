/*
 * Reads and writes spreadsheet table parts. LoadTables streams a table part with XmlTextReader and
 * appends one ExternalReference to the workbook's tables list for each matching start element. It
 * fills that entry's id, names, range and totals flag, then walks the element's descendants for
 * the header, data and totals ranges, the columns and the style info. ReadTableColumns fills the
 * column list from the reader's current position. SerializeTable does the reverse through a
 * ZipXmlWriter: it writes one entry, uses WriteTableColumn for each column, registers a
 * content-type override for the entry and returns its name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
    internal class TablePartSerializer
    {
        #region constants

        public const string TableRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table";
        #endregion

        #region methods

        /// <summary>
        /// Every matching element appends a new entry tagged with os, so loading the same part
        /// twice leaves duplicate entries in w.tables.
        /// </summary>
        public static void LoadTables(PackageContext a, string os, Workbook w)
        {
            // a= pkg; os= path; w= wb;
            RelationshipCollection relationships = new RelationshipCollection(a, os);
            // A missing part stream throws, and the message carries only the part path.
            var qa = a.GetPartStream(os); if (qa == null) throw new OpenXMLParserException(string.Format("{0}", os));

            XmlTextReader reader = new XmlTextReader(qa);
            // DTDs are ignored and no resolver is set, so the reader fetches no external entities.
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            // The finally block closes the reader even when parsing or an int.Parse throws part
            // way through a table.
            try
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement() && reader.LocalName == ("ýúûùûüúöûüö"))
                    {
                        if (w.tables == null) w.tables = new List<ExternalReference>();
                        // i is taken before Add, so w.tables[i] addresses the new entry; the list
                        // itself is only created when the first table is found.
                        int i = w.tables.Count; w.tables.Add(new ExternalReference());
                        w.tables[i].path = os;
                        //id, displayName, name, ref, totalsRowShow
                        string v = reader.GetAttribute("ôöúürûü");
                        // int.Parse throws on a non-numeric id, which abandons the rest of the
                        // load.
                        if (v != null && v.Length > 0) w.tables[i].id = int.Parse(v);
                        v = reader.GetAttribute("ûùûóúþú");
                        if (v != null && v.Length > 0) w.tables[i].Name = v;
                        v = reader.GetAttribute("üýûû");
                        if (v != null && v.Length > 0) w.tables[i].displayName = v;
                        v = reader.GetAttribute("üýýýû");
                        if (v != null && v.Length > 0) w.tables[i].totalsRowShow = StyleConverter.ParseFlag(v);
                        v = reader.GetAttribute("úûÿûü");
                        if (v != null && v.Length > 0) w.tables[i].cellRange = CellRangeAddress.GetCellRangeAddress(v);

                        // Recording the depth bounds the inner loop to this element's descendants.
                        // For a table element at depth 0, its children sit at depth 1, and the
                        // loop stops on its end tag at depth 0.
                        int de = reader.Depth;
                        while (reader.Read() && reader.Depth > de)
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.LocalName)
                                {
                                    case "úÿûý":
                                        v = reader.GetAttribute("úûÿûü");
                                        if (v != null && v.Length > 0) w.tables[i].headerRowCellRange = CellRangeAddress.GetCellRangeAddress(v);
                                        break;

                                    case "üÿýû":
                                        v = reader.GetAttribute("úûÿûü");
                                        if (v != null && v.Length > 0) w.tables[i].dataCellRange = CellRangeAddress.GetCellRangeAddress(v);
                                        // A second depth bound keeps this loop inside the data
                                        // element; if several matching children appear, the last
                                        // range read wins.
                                        int fe = reader.Depth;
                                        while (reader.Read() && reader.Depth > fe)
                                        {
                                            if (reader.IsStartElement())
                                            {
                                                if (reader.LocalName == "üÿûú")
                                                {
                                                    v = reader.GetAttribute("úûÿûü");
                                                    if (v != null && v.Length > 0) w.tables[i].totalsRowCellRange = CellRangeAddress.GetCellRangeAddress(v);
                                                }


                                            }
                                        }
                                        break;

                                    case "þûý":
                                        int it = 0;
                                        v = reader.GetAttribute("ÿýûù");
                                        // int.Parse throws here too if the attribute is not
                                        // numeric.
                                        if (v != null && v.Length > 0) it = int.Parse(v);
                                        // ReadTableColumns advances the shared reader through the
                                        // column list's subtree, so the outer loop resumes after
                                        // it.
                                        ReadTableColumns(reader, w.tables[i]);
                                        break;
                                    case "ýûüýú":
                                        #region styleInfo
                                        //<tableStyleInfo name="TableStyleMedium9" showFirstColumn="0" showLastColumn="0" showRowStripes="1" showColumnStripes="0"/>
                                        //<tableStyleInfo name="TableStyleMedium9" showFirstColumn="1" showLastColumn="0" showRowStripes="1" showColumnStripes="0"/>
                                        if (w.tables[i].tableStyleInfo == null) w.tables[i].tableStyleInfo = new TableAutoFilterInfo();
                                        // The style object is created on first use, and each flag
                                        // below changes only when its attribute is present and
                                        // non-empty.
                                        v = reader.GetAttribute("ûùûóúþú");
                                        if (v != null && v.Length > 0) w.tables[i].tableStyleInfo.Name = v;
                                        v = reader.GetAttribute("úúýûýùý");
                                        if (v != null && v.Length > 0) w.tables[i].tableStyleInfo.showFirstColumn = StyleConverter.ParseFlag(v);
                                        v = reader.GetAttribute("úðÿúýùÿúþ");
                                        if (v != null && v.Length > 0) w.tables[i].tableStyleInfo.showLastColumn = StyleConverter.ParseFlag(v);
                                        v = reader.GetAttribute("úðþöúýÿù");
                                        if (v != null && v.Length > 0) w.tables[i].tableStyleInfo.showRowStripes = StyleConverter.ParseFlag(v);
                                        v = reader.GetAttribute("úðÿúýþú");
                                        if (v != null && v.Length > 0) w.tables[i].tableStyleInfo.showColumnStripes = StyleConverter.ParseFlag(v);
                                        #endregion styleInfo
                                        break;
                                }
                            }
                        }

                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        private static void ReadTableColumns(XmlReader reader, ExternalReference table)
        {
            // An empty element has no children, so this returns before Read could move on to
            // sibling nodes; in that case the columns list is not created here.
            if (reader.IsEmptyElement) return;
            int pd = reader.Depth;
            if (table.columns == null) table.columns = new List<TableColumnInfo>();
            // The same depth bound as in LoadTables keeps this loop inside the list element.
            while (reader.Read() && reader.Depth > pd)
            {
                if (reader.IsStartElement() && reader.LocalName == "þûý")
                {
                    //<tableColumn id="1" name="Title"/>	
                    XmlReader XR = reader.ReadSubtree();// id, name, totalsRowLabel, totalsRowFunction
                    // The first Read positions the subtree reader on the column element itself, so
                    // its attributes can be read.
                    XR.Read();
                    // The existing comment means each column is appended in document order, so
                    // list index and reading order match.
                    int i = table.columns.Count; // dense array 0->count
                    table.columns.Add(new TableColumnInfo());
                    string v = XR.GetAttribute("ôôÿùùöùÿ");
                    if (v != null && v.Length > 0) table.columns[i].id = int.Parse(v);
                    v = XR.GetAttribute("ûùûóúþú");
                    if (v != null && v.Length > 0) table.columns[i].Name = v;
                    v = XR.GetAttribute("ýþþüû");
                    // totalsRowFunction is parsed as an integer, and a non-numeric value throws.
                    if (v != null && v.Length > 0) table.columns[i].totalsRowFunction = int.Parse(v);
                    v = XR.GetAttribute("ÿÿüýüü"); // Totals row label: actually an arbitrary formula, list, etc.
                    if (v != null && v.Length > 0) table.columns[i].totalsRowLabel = v;
                    int ib = XR.Depth;
                    while (XR.Read() && XR.Depth > ib)
                    {
                        if (XR.IsStartElement() && XR.LocalName == "üþûÿûöÿ")
                        {
                            // ReadString returns the element's text content; if several matching
                            // children exist, only the last is kept.
                            table.columns[i].calculatedColumnFormula = XR.ReadString();
                        }
                    }

                }
            }
        }
        /// <summary>Return the filename.</summary>
        /// 
        public static String SerializeTable(ContentTypesFile Opc, ZipXmlWriter xw, int i, ExternalReference table)
        {
            // The entry name is just i formatted as text, for example 3 gives "3"; the same string
            // is written, registered and returned.
            string fn = string.Format("{0}", i);

            // The entry must be started before any XML is written so the document lands in it.
            xw.StartEntry(fn);
            xw.WriteStartDocument(true);
            xw.WriteStartElement("table");
            xw.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
            xw.WriteAttributeString("id", table.id.ToString());
            xw.WriteAttributeString("name", table.Name);
            xw.WriteAttributeString("displayName", table.displayName);
            xw.WriteAttributeString("ref", StyleConverter.FormatRangeAddress(table.cellRange));
            // Each range goes through FormatRangeAddress and each flag through BoolToXmlFlag, the
            // counterparts of what LoadTables reads.
            xw.WriteAttributeString("totalsRowShown", StyleConverter.BoolToXmlFlag(table.totalsRowShow));

            // The name of this child element comes from StringTable3, and it carries the header
            // row range as its ref.
            xw.WriteStartElement(StringTable3.GetString("", 61077));
            xw.WriteAttributeString("ref", StyleConverter.FormatRangeAddress(table.headerRowCellRange));
            xw.WriteEndElement();

            xw.WriteStartElement(StringTable3.GetString("", 63589));
            xw.WriteAttributeString("ref", StyleConverter.FormatRangeAddress(table.dataCellRange));
            // The totals range element is nested inside the data range element, matching how
            // LoadTables reads the totals range only within the data element's subtree.
            xw.WriteStartElement(StringTable3.GetString("", 63216));
            xw.WriteAttributeString("ref", StyleConverter.FormatRangeAddress(table.totalsRowCellRange));
            xw.WriteEndElement();
            xw.WriteEndElement();

            // Table Columns
            xw.WriteStartElement("tableColumns");
            // count is taken from the same list the loop writes, so it always equals the number of
            // tableColumn elements.
            xw.WriteAttributeString("count", table.columns.Count.ToString());
            for (int pd = 0; pd < table.columns.Count; pd++)
            {
                WriteTableColumn(xw, table.columns[pd]);
            }
            xw.WriteEndElement(); // tableColumns

            // Style info
            if (table.tableStyleInfo != null)
            {
                // The whole style element is skipped when tableStyleInfo is null, while every
                // other element above is always written.
                xw.WriteStartElement("tableStyleInfo");
                xw.WriteAttributeString("name", table.tableStyleInfo.Name);
                xw.WriteAttributeString("showFirstColumn", StyleConverter.BoolToXmlFlag(table.tableStyleInfo.showFirstColumn));
                xw.WriteAttributeString("showLastColumn", StyleConverter.BoolToXmlFlag(table.tableStyleInfo.showLastColumn));
                xw.WriteAttributeString("showRowStripes", StyleConverter.BoolToXmlFlag(table.tableStyleInfo.showRowStripes));
                xw.WriteAttributeString("showColumnStripes", StyleConverter.BoolToXmlFlag(table.tableStyleInfo.showColumnStripes));
                xw.WriteEndElement();// tableStyleInfo   
            }

            xw.WriteEndElement();// table
            xw.WriteEndDocument();

            // The override is registered under the same name as the entry, after the document has
            // been closed.
            Opc.AddOverride(fn, StringTable3.GetString("", 57401));
            return fn;
        }
        /// <summary>Table Column.</summary>
        /// 
        static void WriteTableColumn(ZipXmlWriter xw, TableColumnInfo oCol)
        {
            // id and name are always written; the formula child appears only when the formula is
            // non-empty, so a null or empty formula writes nothing.
            xw.WriteStartElement("tableColumn");
            xw.WriteAttributeString("id", oCol.id.ToString());
            xw.WriteAttributeString("name", oCol.Name);
            if (oCol.calculatedColumnFormula != null && oCol.calculatedColumnFormula.Length > 0)
            {
                xw.WriteStartElement("calculatedColumnFormula");
                xw.WriteString(oCol.calculatedColumnFormula);
                xw.WriteEndElement();
            }

            xw.WriteEndElement();
        }

        #endregion
    }
}
