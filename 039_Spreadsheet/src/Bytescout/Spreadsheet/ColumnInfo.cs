/*
 * Converts column settings between worksheet Column objects and the `col` elements of spreadsheet
 * XML. One constructor describes a single column for saving, another describes a catch-all range
 * from a start column to 16384 using the sheet defaults, and the third loads the values from an
 * XmlReader. WriteXml emits the element, and ApplyToWorksheet pushes the loaded values back onto
 * the sheet's columns. Styles are kept in the shared context.Styles.CellFormats list, and an equal
 * format is reused rather than added again.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Bytescout.Spreadsheet
{
    internal class ColumnInfo
    {
        private bool customWidth;
        private bool hidden;

        /// <summary>
        /// These are 1-based column numbers, as written to min and max. When either is -1 there is
        /// no range, and ApplyToWorksheet does nothing.
        /// </summary>
        private int lastColumn;
        private int firstColumn;
        /// <summary>
        /// A value of -1 means no style attribute is written. GetStyleIndex and the start-column
        /// constructor store the CellFormats position plus one.
        /// </summary>
        private int styleIndex;

        private double width;

        private PackageContext context = null;

        /// <summary>
        /// The range is set only when the column differs from the sheet default. Otherwise both
        /// ends stay -1, although a style index is still registered. For example, a custom-width
        /// column with CellIndex 0 gives min=max=1.
        /// </summary>
        public ColumnInfo(PackageContext context, Worksheet sheet, Column column)
        {
            this.context = context;

            firstColumn = -1;
            lastColumn = -1;

            // This is true when RawWidth differs from DefaultColumnWidth, when the column is
            // hidden, or when its ExtFormat is not the workbook's first format.
            if (!(column.RawWidth == sheet.DefaultColumnWidth && !column.Hidden) ||
                column.ExtFormat != sheet.parentWorkbook.formats[0])
            {
                firstColumn = column.CellIndex + 1;
                lastColumn = column.CellIndex + 1;
                hidden = column.Hidden;
                width = StyleConverter.FromColumnWidthUnits(column.Width, sheet);
                // customWidth is set even when only the format differs from the default.
                customWidth = true;
            }

            styleIndex = GetStyleIndex(column);
        }

        public ColumnInfo(PackageContext context, Worksheet sheet, int startColumn)
        {
            this.context = context;

            firstColumn = startColumn;
            // The range runs from startColumn through 16384 inclusive.
            lastColumn = 16384; //max columns
            styleIndex = -1;
            // For example, a DefaultColumnWidth of 2304 gives a width of 9.0.
            width = sheet.DefaultColumnWidth/256.0;

            // Without both a font setting and a format setting, styleIndex stays -1 and no style
            // attribute is written.
            if (sheet.FontSetting == null || sheet.FormatSetting == null) return;

            CellFormat l = new CellFormat(sheet.FormatSetting, sheet.FontSetting);

            // An existing equal entry is reused, so repeated calls add only one format.
            int i = this.context.Styles.CellFormats.IndexOf(l);

            if (i == -1)
            {
                this.context.Styles.CellFormats.Add(l);
                i = this.context.Styles.CellFormats.Count - 1;
            }

            styleIndex = i + 1;
        }

        public ColumnInfo(PackageContext context, XmlReader reader)
        {
            this.context = context;
            ReadXml(reader);
        }

        /// <summary>
        /// Each column from firstColumn to lastColumn is visited, with 1-based numbers mapped to
        /// the zero-based sheet.Columns. For example, min=2 and max=4 update Columns[1] through
        /// Columns[3]. Width is changed only when customWidth was read as set.
        /// </summary>
        public void ApplyToWorksheet(Worksheet sheet)
        {
            if (firstColumn == -1 || lastColumn == -1) return;

            for (int i = firstColumn; i <= lastColumn; i++)
            {
                Column j = sheet.Columns[i - 1];

                if (customWidth) j.Width = StyleConverter.ToColumnWidthUnits(width, sheet);

                CellFormat k = null;
                // styleIndex is used directly as a list position. An index the list rejects is
                // swallowed, which leaves k null, so that column keeps its current format and
                // font.
                if (styleIndex >= 0)
                    try
                    {
                        k = context.Styles.CellFormats[styleIndex];
                    }
                    catch (Exception)
                    {
                    }

                if (k != null)
                {
                    j.ExtFormat = k.ExtendedFormat;
                    j.Font = k.Font.Font;
                }
            }
        }

        public int LastColumn
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        public int FirstColumn
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        public int StyleIndex
        {
            get { return styleIndex; }
        }

        #region INTERNALS

        internal bool HasCustomWidth
        {
            get { return customWidth; }
            set { customWidth = value; }
        }

        internal bool IsHidden
        {
            get { return hidden; }
        }
        internal double ColumnWidth
        {
            get { return width; }
        }
        #endregion

        #region Write

        /// <summary>
        /// min, max and width are always written, with width in invariant culture so the decimal
        /// point is a period. hidden, style and customWidth appear only when set.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("col");

            writer.WriteAttributeString("min", firstColumn.ToString());
            writer.WriteAttributeString("max", lastColumn.ToString());

            if (hidden) writer.WriteAttributeString("hidden", "1");

            writer.WriteAttributeString("width", width.ToString(CultureInfo.InvariantCulture));

            if (styleIndex != -1) writer.WriteAttributeString("style", styleIndex.ToString());

            if (customWidth) writer.WriteAttributeString("customWidth", "1");

            writer.WriteEndElement();
        }

        #endregion

        #region Read

        private void ReadXml(XmlReader reader)
        {
            // The defaults are reset first so that an attribute absent from the element leaves -1,
            // 0.0 or false. Attributes not matched below are ignored.
            firstColumn = -1;
            lastColumn = -1;
            customWidth = false;

            width = 0.0;
            styleIndex = -1;

            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "min":
                        firstColumn = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                        break;
                    case "max":
                        lastColumn = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                        break;
                    case "style":
                        styleIndex = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                        break;
                    case "width":
                        width = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                        break;
                    case "customWidth":
                        // This accepts "1" or "true" in any letter case. Any other value reads as
                        // false.
                        customWidth = (reader.Value == "1" || reader.Value.ToLower() == "true");
                        break;
                }
            }

            // This returns the reader from the attributes to the element itself so the caller can
            // continue from there.
            reader.MoveToElement();
        }

        #endregion

        /// <summary>
        /// The format is registered if no equal one exists, and its position plus one is returned.
        /// For example, with an empty list the format is added at position 0 and 1 is returned.
        /// </summary>
        private int GetStyleIndex(Column column)
        {
            CellFormat l = new CellFormat(column);

            int i = context.Styles.CellFormats.IndexOf(l);

            if (i == -1)
            {
                context.Styles.CellFormats.Add(l);

                i = context.Styles.CellFormats.Count - 1;
            }

            return i + 1;
        }
    }
}
