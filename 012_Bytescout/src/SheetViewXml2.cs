/*
 * Reads and writes one sheetView element against a worksheet's ViewOptions. Reading first resets
 * the options to defaults and then maps each known attribute name through a dictionary to an enum
 * id that picks the option to set. After that it hands selection and pane child elements to other
 * readers. Writing emits only the attributes whose values differ from those defaults, always adds
 * the workbook view attribute, and then writes pane selections, plus the pane definition when the
 * view is split.
 */
using System.Collections.Generic;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

// 
// formatter for single SheetView objects
//
// <sheetView rightToLeft="" showFormulas="" showGridLines="" showOutlineSymbols="" showRowColHeaders="" showZeros="" tabSelected="" view="" zoomScale="" zoomScaleNormal="" workbookViewId="0"/>
//

internal partial class SheetViewXml2
{
    #region Private types
    /// <summary>
    /// Ids for the switch in ReadSheetView; the dictionary below maps attribute names to them.
    /// </summary>
    private enum EOptionsId
    {
        RightToLeft,
        ShowFormulas,
        ShowGridLines,
        ShowOutlineSymbols,
        ShowRowColHeaders,
        ShowZeros,
        TabSelected,
        View,
        ZoomScale,
        ZoomScaleNormal,
    }
    #endregion

    #region Private data
    /// <summary>
    /// Attribute names missing from this map, such as workbookViewId, are skipped by the reader.
    /// </summary>
    private static readonly Dictionary<string, int> oResidueOptionIds = new Dictionary<string, int>
		{
			{"rightToLeft", (int)EOptionsId.RightToLeft}, 
			{"showFormulas", (int)EOptionsId.ShowFormulas}, 
			{"showGridLines", (int)EOptionsId.ShowGridLines}, 
			{"showOutlineSymbols", (int)EOptionsId.ShowOutlineSymbols}, 
			{"showRowColHeaders", (int)EOptionsId.ShowRowColHeaders}, 
			{"showZeros", (int)EOptionsId.ShowZeros}, 
			{"tabSelected", (int)EOptionsId.TabSelected}, 
			{"view", (int)EOptionsId.View}, 
			{"zoomScale", (int)EOptionsId.ZoomScale}, 
			{"zoomScaleNormal", (int)EOptionsId.ZoomScaleNormal}, 
		};
    #endregion


    /// <summary>
    /// The reader must be positioned on the sheetView element, because its attributes are walked
    /// first and its children afterwards.
    /// </summary>
    public static void ReadSheetView(XmlReader oReader, ViewOptions oViewOptions)
    {
        // reset options on sheet view options object
        oViewOptions.Selected = false;
        // These defaults match what WriteSheetView leaves out: grid lines and headers default to
        // shown, and the other flags to off. An attribute absent from the XML therefore keeps its
        // default and does not keep an earlier value.
        oViewOptions.RightToLeft = false;
        oViewOptions.ShowFormulas = false;
        oViewOptions.ShowGridLines = true;
        oViewOptions.ShowGuts = false;
        oViewOptions.ShowSheetHeaders = true;
        oViewOptions.ShowZeroValues = false;

        VisibilityKind oViewType = VisibilityKind.NormalView;

        while (oReader.MoveToNextAttribute())
        {
            string sOption = oReader.Name;
            if (sOption != null)
            {
                int iId;
                if (oResidueOptionIds.TryGetValue(sOption, out iId))
                {
                    switch ((EOptionsId)iId)
                    {
                        case EOptionsId.RightToLeft:
                            // Boolean attributes use exact string equality with XmlTrue, so any
                            // other spelling reads as false.
                            oViewOptions.RightToLeft = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.ShowFormulas:
                            oViewOptions.ShowFormulas = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.ShowGridLines:
                            oViewOptions.ShowGridLines = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.ShowOutlineSymbols:
                            oViewOptions.ShowGuts = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.ShowRowColHeaders:
                            oViewOptions.ShowSheetHeaders = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.ShowZeros:
                            oViewOptions.ShowZeroValues = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.TabSelected:
                            oViewOptions.Selected = (oReader.Value == XmlTrue);
                            break;
                        case EOptionsId.View:
                            // Any view value other than the two recognised ones falls back to the
                            // normal view.
                            switch (oReader.Value)
                            {
                                case XmlPageBreakPreviewValue:
                                    oViewType = VisibilityKind.PageBreakPreview;
                                    break;
                                case XmlPageLayoutValue:
                                    oViewType = VisibilityKind.PageLayout;
                                    break;
                                default:
                                    oViewType = VisibilityKind.NormalView;
                                    break;
                            }
                            break;
                        case EOptionsId.ZoomScale:
                            // Parsing uses the invariant culture and throws on non-numeric or
                            // out-of-range input. A negative value such as "-5" overflows uint,
                            // and an empty string is a format error. zoomScale is stored in
                            // NormalZoom and zoomScaleNormal in Zoom.
                            oViewOptions.NormalZoom = uint.Parse(oReader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case EOptionsId.ZoomScaleNormal:
                            oViewOptions.Zoom = uint.Parse(oReader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
        }

        // Only the page break preview choice is kept; a page layout view is stored the same way as
        // the normal view.
        oViewOptions.PageBreakPreview = (oViewType == VisibilityKind.PageBreakPreview);

        // Walking the attributes left the reader on an attribute node, and IsEmptyElement and
        // Depth must be read from the element itself.
        oReader.MoveToElement();
        if (oReader.IsEmptyElement)
        {
            return;
        }

        // The do-while first tests the sheetView element itself, which matches neither child name.
        // It then reads descendants until the depth falls back to the sheetView level.
        int iInitialDepth = oReader.Depth;
        do
        {
            if ((oReader.IsStartElement()) && (oReader.LocalName == XmlSelectionElementValue))
            {
                ViewOptionsXml.ReadViewOptions(oReader, oViewOptions);
            }
            else if ((oReader.IsStartElement()) && (oReader.LocalName == XmlPaneElementValue))
            {
                SheetViewXml.ReadViewOptions(oReader, oViewOptions);
            }
        } while ((oReader.Read()) && (oReader.Depth > iInitialDepth));
    }

    /// <summary>
    /// Attributes are written only when they differ from the defaults ReadSheetView assumes, so a
    /// sheet with default options writes just the workbook view attribute and the selection.
    /// </summary>
    public static void WriteSheetView(XmlWriter oWriter, Worksheet oSource)
    {
        oWriter.WriteStartElement(SheetViewXml2.XmlSheetViewElementValue);
        {
            // This attribute comes from the workbook's structure protection, not from the sheet's
            // view options, and is written only when that protection is on.
            if (oSource.parentWorkbook.ProtectStructure)
            {
                oWriter.WriteAttributeString(XmlProtectedStructureAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.parentWorkbook.ProtectStructure));
            }

            // Grid lines and headers are written only when turned off, because their default is
            // on.
            if (!oSource.ViewOptions.ShowGridLines)
            {
                oWriter.WriteAttributeString(XmlShowGridLinesAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.ShowGridLines));
            }

            if (oSource.ViewOptions.Selected)
            {
                oWriter.WriteAttributeString(XmlSelectedAttributeValue, XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.Selected));
            }

            if (oSource.ViewOptions.RightToLeft)
            {
                oWriter.WriteAttributeString(XmlRightToLeftAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.RightToLeft));
            }

            if (oSource.ViewOptions.ShowFormulas)
            {
                oWriter.WriteAttributeString(XmlShowFormulasAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.ShowFormulas));
            }

            if (oSource.ViewOptions.ShowGuts)
            {
                oWriter.WriteAttributeString(XmlShowOutlineSymbolsAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.ShowGuts));
            }

            if (!oSource.ViewOptions.ShowSheetHeaders)
            {
                oWriter.WriteAttributeString(XmlShowRowColumnHeadersAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.ShowSheetHeaders));
            }

            if (oSource.ViewOptions.ShowZeroValues)
            {
                oWriter.WriteAttributeString(XmlShowZerosAttributeValue,
                                             XlsxStyleConverter.BooleanToXml(oSource.ViewOptions.ShowZeroValues));
            }

            if (oSource.ViewOptions.PageBreakPreview)
            {
                oWriter.WriteAttributeString(XmlViewElementValue, XmlPageBreakPreviewValue);
            }

            // A zoom of 100 is left out; any other value is written as an invariant-culture
            // integer.
            if (oSource.ViewOptions.NormalZoom != 100)
            {
                oWriter.WriteAttributeString(XmlZoomScaleAttributeValue,
                                             oSource.ViewOptions.NormalZoom.ToString(
                                                 System.Globalization.CultureInfo.InvariantCulture));
            }
            if (oSource.ViewOptions.Zoom != 100)
            {
                oWriter.WriteAttributeString(XmlZoomScaleNormalAttributeValue,
                                             oSource.ViewOptions.Zoom.ToString(
                                                 System.Globalization.CultureInfo.InvariantCulture));
            }

            // Always written, with a fixed value, regardless of the sheet's options.
            oWriter.WriteAttributeString(XmlWorkbookViewAttributeValue, XmlWorkbookViewValue);

            // No split in either direction means a single pane, so only pane 0's selection is
            // written.
            if ((oSource.ViewOptions.splitColumnCount == 0) && (oSource.ViewOptions.splitRowCount == 0))
            {
                // output only selection
                ViewOptionsXml.WritePanes(oWriter, oSource.ViewOptions.GetPane(0));
            }
            else
            {	// output pane with selection details
                // The pane definition is written before the selections.
                SheetViewXml.WriteViewOptions(oWriter, oSource.ViewOptions);

                ViewOptionsXml.WritePanes(oWriter, oSource.ViewOptions.GetPane(0));

                // serialize other 3 panes selections (even if they are not available within file)
                string sTopRestSheetRows = XlsxStyleConverter.FormatCellAddress(oSource.ViewOptions.SplitColumn, oSource.ViewOptions.SplitRow + 1);
                // The split position is turned into a cell address string and parsed back. Whether
                // that address has a nonzero column or row decides which of panes 1, 2 and 3 also
                // get their selections written.
                CellAddress oTopRestSheet = CellAddress.GetCellAddress( sTopRestSheetRows );
                if (oTopRestSheet.Column != 0)
                    ViewOptionsXml.WritePanes(oWriter, oSource.ViewOptions.GetPane(1));
                if (oTopRestSheet.Row != 0)
                    ViewOptionsXml.WritePanes(oWriter, oSource.ViewOptions.GetPane(2));
                if (oTopRestSheet.Row != 0 && oTopRestSheet.Column != 0)
                    ViewOptionsXml.WritePanes(oWriter, oSource.ViewOptions.GetPane(3));
            }
        }
        oWriter.WriteEndElement();
    }
}
