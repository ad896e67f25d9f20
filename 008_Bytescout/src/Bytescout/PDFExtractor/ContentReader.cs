using System;
using System.Collections.Generic;
using System.Drawing;
using PDFCore.Converter;
using PDFCore.Rendering;

/// <summary>
/// The page layout layer that JSONExtractor and the detectors were written against (rows of text
/// cells, their fonts, colours and boxes). Here it is a view over PDFCore's text page
/// (<see cref="PDFConverterBase"/>), which does the grouping into rows and columns.
/// </summary>
internal partial class GraphLayout : IDisposable
{
	public virtual void Dispose()
	{
	}

	internal class Annotation
	{
		public string Type;
		public string Name;
		public string Title;
		public string Text;
		public RectangleF Rect;
	}
}

internal delegate void LayoutProgress(double percentComplete, ref bool cancel);

internal class ContentReader : GraphLayout
{
	internal readonly PDFConverterBase Page;
	internal LayoutProgress Mode;
	internal readonly List<float> presetEdges = new List<float>();
	internal List<float> ColumnEdges = new List<float>();
	/// <summary>OCR confidence of the page; 0 when no OCR ran.</summary>
	internal float Tolerance;
	internal string textRegions;
	internal double Left, Bottom, Right, Top;
	internal double MinGap, MaxGap;
	internal bool NeedsRefresh, KeepOriginalFontNames, AllowStandalonePunctuation, DetectUnderlineTextStyle, DetectStrikeoutTextStyle;
	private bool tableReady;

	internal ContentReader(PDFConverterBase page)
	{
		Page = page;
		Right = page.Width;
		Top = page.Height;
	}

	/// <summary>
	/// A reader for each page of the document, owning its PDFCore text page.
	/// </summary>
	internal static IEnumerable<GraphLayout> ReadPages(Bytescout.PDFExtractor.Document document)
	{
		foreach (PDFConverterBase page in PDFTextConverter.getTextPages(document.Source))
			yield return new ContentReader(page) { ownsPage = true };
	}

	private bool ownsPage;

	public override void Dispose()
	{
		if (ownsPage)
			Page.Dispose();
	}

	internal double PageWidthPoints { get { return Right - Left; } }
	internal double PageHeightPoints { get { return Top - Bottom; } }

	internal bool TryDetectTable(bool skipCompact)
	{
		if (NeedsRefresh)
		{
			Page.ResetGroupedObjects();
			NeedsRefresh = false;
		}
		tableReady = Page.PrepareTableStructure();
		bool cancel = false;
		if (Mode != null)
			Mode(100, ref cancel);
		return tableReady;
	}

	internal int CellRowCount { get { return tableReady ? Page.TableArrayRowCount : 0; } }

	internal int GetCellCount(int row)
	{
		return Page.GetTableArrayColumnCountInRow(row);
	}

	internal CellEntry GetItem(int row, int col)
	{
		PDFRenderingSnapshotGroup group = Page.GetPDFGroupForCellInTable(row, col);
		if (group == null)
			return null;
		// PDFCore's cell runs from the baseline down by the font height; the layout's box is the text's: above it.
		Band target = new Band(group.RenderingCell);
		if (!group.Snapshot.IsRotated90Degrees)
			target.Y -= target.Height;
		return new CellEntry(new Grid(group), target, new Band(group.PDFCell));
	}

	internal string GetVerticalGroupText(CellEntry cell, bool addControlFormatting, bool limitByCoordinates)
	{
		return cell == null ? null : Page.getPDFGroupMultilineContent(cell.Sheet.Group, addControlFormatting, limitByCoordinates);
	}

	internal string GetFontName(CellEntry cell) { return cell.Sheet.Group.Snapshot.Font.getHTMLFontName(); }
	internal int GetFontSize(CellEntry cell) { return (int)Math.Round(cell.Sheet.Group.Snapshot.getFontSizePXUnscaled()); }
	internal FontStyle GetFontStyle(CellEntry cell)
	{
		PDFCore.Font.PDFFont font = cell.Sheet.Group.Snapshot.Font;
		return (font.isBold ? FontStyle.Bold : FontStyle.Regular) | (font.isItalic ? FontStyle.Italic : FontStyle.Regular);
	}
	internal Color GetTextColor(CellEntry cell) { return Page.GetPDFGroupFontColor(cell.Sheet.Group); }
	/// <summary>PDFCore keeps no fill colour behind text: black (not written).</summary>
	internal Color GetBackColor(CellEntry cell) { return Color.Black; }
	internal float GetOCRConfidence(CellEntry cell) { return cell.Sheet.Group.Snapshot.OCRConfidence; }

	/// <summary>PDFCore's text page keeps neither annotations nor vector boxes for its callers.</summary>
	internal IEnumerable<Annotation> GetAnnotations() { throw new NotSupportedException("Annotations are not read by this build."); }
	internal IEnumerable<Band> CollectCells() { throw new NotSupportedException("Vector objects are not read by this build."); }
}

/// <summary>A box in page points (top-left origin).</summary>
internal class Band
{
	public double X, Y, Width, Height;

	internal Band(PDFCore.Utils.CellDimensions cell)
	{
		X = cell.Left;
		Y = cell.Top;
		Width = cell.Width;
		Height = cell.Height;
	}

	public override string ToString()
	{
		return string.Format("{0}, {1}, {2}, {3}", X, Y, Width, Height);
	}
}

/// <summary>The text or form field a cell shows.</summary>
internal partial class Grid
{
	internal readonly PDFRenderingSnapshotGroup Group;

	internal Grid(PDFRenderingSnapshotGroup group)
	{
		Group = group;
	}

	internal Grid GetGrid() { return this; }

	private PDFRenderingSnapshot Snapshot { get { return Group.Snapshot; } }

	internal bool IsControl { get { return !string.IsNullOrEmpty(Snapshot.ControlName); } }
	internal string FieldName { get { return Snapshot.ControlName; } }
	internal int State { get { return Snapshot.ControlState; } }
	internal string Value { get { return Snapshot.ControlListValues != null && Snapshot.ControlState >= 0 && Snapshot.ControlState < Snapshot.ControlListValues.Length ? Snapshot.ControlListValues[Snapshot.ControlState] : ""; } }

	internal Bytescout.PDFExtractor.FormFieldType FieldType
	{
		get
		{
			ControlFlags f = Snapshot.ControlFlags;
			if ((f & ControlFlags.IsPushButton) != 0) return Bytescout.PDFExtractor.FormFieldType.Button;
			if ((f & ControlFlags.IsRadio) != 0) return Bytescout.PDFExtractor.FormFieldType.RadioButton;
			if ((f & ControlFlags.IsCombobox) != 0) return Bytescout.PDFExtractor.FormFieldType.ComboBox;
			if (Snapshot.ControlListValues != null) return Bytescout.PDFExtractor.FormFieldType.ListBox;
			return Bytescout.PDFExtractor.FormFieldType.EditBox;
		}
	}

	internal IEnumerable<string[]> Items
	{
		get
		{
			if (Snapshot.ControlListValues == null)
				yield break;
			foreach (string v in Snapshot.ControlListValues)
				yield return new string[] { v };
		}
	}

	internal bool IsItemSelected(int index) { return Snapshot.ControlListIsValueSelected(index); }
}

namespace Bytescout.PDFExtractor
{
	internal enum FormFieldType { EditBox, CheckBox, RadioButton, ComboBox, ListBox, Button }

	/// <summary>Thrown inside an extraction when its progress handler asks to cancel.</summary>
	internal class CancellationSignal : Exception
	{
	}

	internal enum ExtractorKind { Text, Json }

	public enum LineOrientation { Horizontal, Vertical }

	public enum LineOrientationsToFind { HorizontalAndVertical, OnlyHorizontal, OnlyVertical }

	internal static class settings
	{
		/// <summary>The demo notice that replaces some of an unregistered caller's texts.</summary>
		internal static string SHARE_UPDATE_MESSAGE { get { return new RegInfo().GetDemoWarningString(); } }
	}

	public enum OutputStructure
	{
		Legacy,
		LegacyFixed,
		OnlyText,
		FieldValue,
		OnlyFormFields,
		OnlyAnnotations,
		OnlyLinks
	}
}
