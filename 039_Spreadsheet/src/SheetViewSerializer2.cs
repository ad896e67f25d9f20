/*
 * Reads and writes a worksheet's view settings as one XML element. ReadSheetView resets the
 * ViewOptions flags to defaults, overwrites them from the element's attributes, and passes child
 * elements to SheetViewSerializer and SelectionSerializer. WriteSheetView writes only attributes
 * that differ from those defaults, then a number of child elements that depends on the split
 * state. The reader must start positioned on the element's start tag, since it walks that
 * element's attributes.
 */
using System;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;

internal class SheetViewSerializer2
{
  public static void ReadSheetView(XmlReader a, ViewOptions b)
  {
    // Kept in a local because only the page-break-preview case survives: PageLayout and Normal
    // both end as PageBreakPreview = false.
    ViewMode viewMode = ViewMode.Normal;
    // An absent attribute leaves these defaults in place. GridLinesColorEnabled, GridLineColor,
    // NormalZoom and Zoom are not reset and keep whatever ViewOptions already held.
    b.Selected = false;
    b.RightToLeft = false;
    b.ShowFormulas = false;
    b.ShowGridLines = true;
    b.ShowGuts = false;
    b.ShowSheetHeaders = true;
    b.ShowZeroValues = false;
    while (a.MoveToNextAttribute())
    {
      string key = a.Name;
      // Names are compared exactly against table strings, and unmatched attributes are ignored.
      // Every boolean branch is true only when the value equals one shared table string; any other
      // value gives false.
      if (key == StringTable3.GetString("", 60297))
      {
        b.GridLinesColorEnabled = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 58984))
      {
        // If the value is not an integer or lies outside 0–65535, ushort.Parse throws and the
        // whole read stops. The parsed number is then looked up in the palette to get a colour.
        ushort colour = ushort.Parse(a.Value, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture);
        b.GridLineColor = XLSPallette.Colour(colour);
      }
      else if (key == StringTable3.GetString("", 61411))
      {
        b.RightToLeft = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 62120))
      {
        b.ShowFormulas = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 63049))
      {
        b.ShowGridLines = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 62754))
      {
        b.ShowGuts = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 62785))
      {
        b.ShowSheetHeaders = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 58055))
      {
        b.ShowZeroValues = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 62471))
      {
        b.Selected = a.Value == StringTable3.GetString("", 63231);
      }
      else if (key == StringTable3.GetString("", 61210))
      {
        string str = a.Value;
        // Any unrecognised mode value falls back to Normal.
        if (str == StringTable3.GetString("", 59963))
          viewMode = ViewMode.PageBreakPreview;
        else if (str == StringTable3.GetString("", 63695))
          viewMode = ViewMode.PageLayout;
        else
          viewMode = ViewMode.Normal;
      }
      else if (key == StringTable3.GetString("", 58545))
      {
        // uint.Parse throws on a negative or non-numeric zoom.
        b.NormalZoom = uint.Parse(a.Value, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture);
      }
      else if (key == StringTable3.GetString("", 57919))
      {
        b.Zoom = uint.Parse(a.Value, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture);
      }
    }
    b.PageBreakPreview = viewMode == ViewMode.PageBreakPreview;
    // Returns from the last attribute to the element node; without this step, IsEmptyElement and
    // Depth would describe the attribute instead.
    a.MoveToElement();
    if (a.IsEmptyElement)
      return;
    int depth = a.Depth;
    // Reads until the depth falls back to the element's own level, which leaves the reader on its
    // end tag. Children other than the two matched names are skipped, along with their content.
    while (a.Read() && a.Depth > depth)
    {
      if (a.IsStartElement())
      {
        string localName = a.LocalName;
        if (localName == StringTable3.GetString("", 61819))
          SheetViewSerializer.ReadSheetView(a, b);
        else if (localName == StringTable3.GetString("", 61413))
          SelectionSerializer.ReadSelection(a, b);
      }
    }
  }

  public static void WriteSheetView(XmlWriter a, Worksheet b)
  {
    XmlWriter xmlWriter = a;
    string localname = StringTable3.GetString("", 59045);
    xmlWriter.WriteStartElement(localname);
    if (b.WorkbookProtection.ProtectStructure)
      a.WriteAttributeString(StringTable3.GetString("", 62460), StyleConverter.BoolToXmlFlag(b.WorkbookProtection.ProtectStructure));
    // Each flag is written only when it differs from the reader's default. For example,
    // ShowGridLines is written only when false and ShowZeroValues only when true.
    if (!b.ViewOptions.ShowGridLines)
      a.WriteAttributeString(StringTable3.GetString("", 62145), StyleConverter.BoolToXmlFlag(b.ViewOptions.ShowGridLines));
    if (!b.ViewOptions.GridLinesColorEnabled)
    {
      // When colour is not enabled, a fixed attribute pair is written, followed by GridLineColor's
      // palette index in invariant digits.
      a.WriteAttributeString(StringTable3.GetString("", 57829), StringTable3.GetString("", 57842));
      int num = XLSPallette.Index(b.ViewOptions.GridLineColor);
      a.WriteAttributeString(StringTable3.GetString("", 60709), num.ToString((IFormatProvider) CultureInfo.InvariantCulture));
    }
    if (b.ViewOptions.Selected)
      a.WriteAttributeString(StringTable3.GetString("", 60620), StyleConverter.BoolToXmlFlag(b.ViewOptions.Selected));
    if (b.ViewOptions.RightToLeft)
      a.WriteAttributeString(StringTable3.GetString("", 58765), StyleConverter.BoolToXmlFlag(b.ViewOptions.RightToLeft));
    if (b.ViewOptions.ShowFormulas)
      a.WriteAttributeString(StringTable3.GetString("", 59920), StyleConverter.BoolToXmlFlag(b.ViewOptions.ShowFormulas));
    if (b.ViewOptions.ShowGuts)
      a.WriteAttributeString(StringTable3.GetString("", 59563), StyleConverter.BoolToXmlFlag(b.ViewOptions.ShowGuts));
    if (!b.ViewOptions.ShowSheetHeaders)
      a.WriteAttributeString(StringTable3.GetString("", 60241), StyleConverter.BoolToXmlFlag(b.ViewOptions.ShowSheetHeaders));
    if (b.ViewOptions.ShowZeroValues)
      a.WriteAttributeString(StringTable3.GetString("", 60793), StyleConverter.BoolToXmlFlag(b.ViewOptions.ShowZeroValues));
    // Page-break preview is the only view mode the writer emits, and the reader keeps no other
    // mode.
    if (b.ViewOptions.PageBreakPreview)
      a.WriteAttributeString(StringTable3.GetString("", 57580), StringTable3.GetString("", 59738));
    // A zoom of 100 is left out.
    if (b.ViewOptions.NormalZoom != 100U)
      a.WriteAttributeString(StringTable3.GetString("", 60371), b.ViewOptions.NormalZoom.ToString((IFormatProvider) CultureInfo.InvariantCulture));
    if (b.ViewOptions.Zoom != 100U)
      a.WriteAttributeString(StringTable3.GetString("", 61368), b.ViewOptions.Zoom.ToString((IFormatProvider) CultureInfo.InvariantCulture));
    // Always written, with a fixed value.
    a.WriteAttributeString(StringTable3.GetString("", 60230), StringTable3.GetString("", 57842));
    // Both splits are compared exactly to 0.0. With no split, only selection 0 is written and the
    // split child element is skipped.
    if (b.ViewOptions.HorizontalSplit == 0.0 && b.ViewOptions.VerticalSplit == 0.0)
    {
      SelectionSerializer.WriteSelection(a, b.ViewOptions.GetSelection(0));
    }
    else
    {
      SheetViewSerializer.WriteSheetView(a, b.ViewOptions);
      SelectionSerializer.WriteSelection(a, b.ViewOptions.GetSelection(0));
      // Turns the split position into a cell reference string and parses it back to get Column and
      // Row; SplitRow is offset by one before formatting.
      string address = StyleConverter.CellReference(b.ViewOptions.SplitColumn, b.ViewOptions.SplitRow + 1);
      CellAddress cellAddress = CellAddress.GetCellAddress(address);
      // Selection 1 needs a nonzero column, 2 a nonzero row, and 3 both. So a split with both
      // nonzero writes four selections, and one with only a column writes two.
      if (cellAddress.Column != 0)
        SelectionSerializer.WriteSelection(a, b.ViewOptions.GetSelection(1));
      if (cellAddress.Row != 0)
        SelectionSerializer.WriteSelection(a, b.ViewOptions.GetSelection(2));
      if (cellAddress.Row != 0 && cellAddress.Column != 0)
        SelectionSerializer.WriteSelection(a, b.ViewOptions.GetSelection(3));
    }
    a.WriteEndElement();
  }
}
