/*
 * Reads and writes the selection of a PDF list box field and redraws its appearance. The selection
 * lives in the field dictionary as two parallel arrays: "I" holds item indices and "V" holds the
 * matching item text. Each of the three selection properties (indices, item text, export values)
 * rewrites both arrays and then calls RebuildAppearance. That method paints fill, outline and
 * items, and DrawItems reads "I" back to place the highlight bars. Duplicate and ApplyTransform
 * carry the field to another page or document.
 */
using System;
using System.Linq;
using System.Text;

using System.Drawing;

using Bytescout.PDF;

/// <summary>
/// Represents list box field annotation.
/// </summary>
class ListBoxAnnotation : TextElement
{
	/// <summary>
	/// Gets annotation type.
	/// </summary>
	/// <returns>Annotation type.</returns>
	public override AnnotationType Type {
		get {
			return AnnotationType.ListBox;
		}
	}

	/// <summary>
	/// Gets or sets whether more than one item can be selected.
	/// </summary>
	public bool MultiSelect {
		// The flag is kept in IsKeptTogether, so anything else that reads or writes that property
		// changes this one too.
		get {
			return IsKeptTogether;
		}
        set {
            IsKeptTogether = value;
        }
    }

    /// <summary>
    /// Initializes the new list box with multiple choices field annotation.
    /// </summary>
    /// <param name="x">The X position of the anchor'd corner.</param>
    /// <param name="y">The Y position of the anchor'd corner.</param>
    /// <param name="width">The annotation width.</param>
    /// <param name="height">The annotation height.</param>
    /// <param name="fieldName">The name of the field.</param>
    public ListBoxAnnotation(float x, float y, float width, float height, string fieldName) : base(x, y, width, height, fieldName, null)
    {
        
    }

	/// <summary>
	/// Initializes the new list box with multiple choices field annotation.
	/// </summary>
	/// <param name="rect">The position and size of annotation rectangle</param>
	/// <param name="fieldName">The name of the field.</param>
	public ListBoxAnnotation(RectangleF rect, string fieldName) : this(rect.Left, rect.Top, rect.Width, rect.Height, fieldName)
    {
        
    }

		

	internal ListBoxAnnotation(PdfDictionary dict, PdfDocument2 doc) 
        : base(dict, doc)
    {
        
    }

	/// <summary>
	/// Gets or sets the indices of the selected items.
	/// </summary>
	public int[] SelectedIndices {
		get {
			// A missing or non-array "I" entry makes the getter return null rather than an empty
			// array.
			PdfObject x = dictionary["I"];
			if (x is PdfArray) {
				PdfArray xx = (PdfArray)x;
				int[] retVal = new int[xx.atya];
				for (int i=0; i<xx.atya; i++)
					if (xx[i] is PdfNumber)
						retVal[i] = (int)((PdfNumber)(xx[i])).GetValue();
				
				return retVal;
			}
			return null;
		}
		set {
			// Null clears both arrays, so the field ends up with no selection at all.
			if (value == null) {
				dictionary.Remove("I");
				dictionary.Remove("V");
			} else {
				PdfArray v = new PdfArray();
				PdfArray opts = new PdfArray();
				for (int i=0; i<value.Length; i++) {
					// Indices not below Lines.asvu are dropped silently, so "I" and "V" can come
					// out shorter than the input.
					if (value[i] < Lines.asvu) {
						v.Add(new PdfNumber(value[i]));
						opts.Add(new PdfString(Lines[value[i]], false));
					}
				}
				dictionary.Set("I", v);
				dictionary.Set("V", opts);
			}
			RebuildAppearance();
		}
	}
	
	public string[] SelectedItems {
		get {
			PdfObject x = dictionary["I"];
			if (x is PdfArray) {
				PdfArray xx = (PdfArray)x;
				string[] retVal = new string[xx.atya];
				for (int i=0; i<xx.atya; i++) {
					if (xx[i] is PdfNumber) {
						int index = (int)((PdfNumber)(xx[i])).GetValue();
						// Entries that are not numbers leave null in the returned array.
						retVal[i] = Lines[index];
					}
				}
				
				return retVal;
			}
			return null;
		}
		set {
			if (value == null) {
				dictionary.Remove("I");
				dictionary.Remove("V");
			} else {
				int[] indexes = new int[value.Length];
				for (int i=0; i<value.Length; i++) {
					indexes[i] = -1;
					// First pass matches the combined form used by ExportValues: for j = 3 the
					// candidate is Lines.agkr(3) followed by " 3".
					for (int j=0; j<Lines.asvu; j++) {
						string val = Lines.agkr(j) + " " + j.ToString();
						if (val == value[i]) {
							indexes[i] = j;
							break;
						}
					}
					// Second pass falls back to plain item text; if the text appears more than
					// once, the first matching index wins.
					if (indexes[i] == -1) { // Item16,"ab cd",... -- without index number
						for (int j=0; j<Lines.asvu; j++) {
							if (Lines[j] == value[i]) {
								indexes[i] = j;
								break;
							}
						}
					}
				}
			
				PdfArray v = new PdfArray();
				PdfArray opts = new PdfArray();
				// Unmatched inputs stay at -1 and are skipped here, and duplicate inputs are
				// written twice.
				for (int i=0; i<indexes.Length; i++) {
					if (indexes[i] > -1) {
						v.Add(new PdfNumber(indexes[i]));
						opts.Add(new PdfString(Lines[indexes[i]], false));
					}
				}
				dictionary.Set("I", v);
				dictionary.Set("V", opts);
			}
			RebuildAppearance();
		}
	}
	
	public string[] ExportValues {
		get {
			PdfObject x = dictionary["I"];
			if (x is PdfArray) {
				PdfArray xx = (PdfArray)x;
				string[] retVal = new string[xx.atya];
				for (int i=0; i<xx.atya; i++) {
					if (xx[i] is PdfNumber) {
						int index = (int)((PdfNumber)(xx[i])).GetValue();
						// Each value is built as Lines.agkr(index), a space, then the index, the
						// same form the setters look for.
						retVal[i] = Lines.agkr(index) + " " + index.ToString();
					}
				}
				return retVal;
			}
			return null;
		}
		set {
			if (value == null) {
				dictionary.Remove("I");
				dictionary.Remove("V");
			} else {
				int[] indexes = new int[value.Length];
				for (int i=0; i<value.Length; i++) {
					indexes[i] = -1;
					// Unlike SelectedItems, only the combined form is accepted, with no plain-text
					// fallback.
					for (int j=0; j<Lines.asvu; j++) {
						string val = Lines.agkr(j) + " " + j.ToString();
						if (val == value[i]) {
							indexes[i] = j;
							break;
						}
					}
				}
			
				PdfArray v = new PdfArray();
				PdfArray opts = new PdfArray();
				for (int i=0; i<indexes.Length; i++) {
					if (indexes[i] > -1) {
						v.Add(new PdfNumber(indexes[i]));
						opts.Add(new PdfString(Lines[indexes[i]], false));
					}
				}
				dictionary.Set("I", v);
				dictionary.Set("V", opts);
			}
			RebuildAppearance();
		}
	}
	
   internal override void RebuildAppearance()
	{
		// A fresh dictionary replaces any existing "AP" entry, so only the "N" appearance survives
		// a rebuild.
		PdfDictionary mk = new PdfDictionary();
		
		// Appearance
		AppearanceBuilder cont = new AppearanceBuilder(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
		
			// Order matters: the fill goes first so the outline and the items are drawn on top of
			// it.
			DrawFill(cont);
			DrawOutline(cont);
			DrawItems(cont);
			
		mk.Set("N", cont.aios());
		dictionary.Set("AP", mk);
	}

    internal override Annotation Duplicate(PdfDocument2 doc, PdfPage page)
	{
		// With a linked page, the dictionary is cloned into a new annotation. Otherwise this
		// instance is moved onto the page and returned itself.
		if (linkedPage != null) {
			PdfDictionary c = DictionaryCloner.Clone(dictionary);

			ConnectorShape.CopyPropertiesTo(dictionary, c);
			TextElement.CopyStandardEntries(dictionary, c);
			
			ListBoxAnnotation ret = new ListBoxAnnotation(c, doc);
			ret.SetPage(linkedPage, false);
			ret.SetPage(page, true);

			// Style is reapplied because the clone is built only from the dictionary and does not
			// carry Font or Color.
			ret.ApplyStyle(Font, Color);

			ConnectorShape.CopyFrom(this, ret);
			return ret;
		} else {
			SetPage(page, true);
			ApplyTransform(doc);
		}
		
		return this;
	}
	
    internal override void ApplyTransform(PdfDocument2 doc)
	{
		// The target document is stored before ApplyStyle runs, so the style is applied against
		// the new document.
		asoq = doc;
		
		Font2 font2 = Font;
		Brush2 color2 = Color;
		
		ApplyStyle(font2, color2);
			
		// Every non-null appearance and anchor is passed the same document.
		if (NormalAppearance != null)
			NormalAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (HoverAppearance != null)
			HoverAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (PressedAppearance != null)
			PressedAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (DisabledAppearance != null)
			DisabledAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (ActiveAppearance != null)
			ActiveAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (FocusAppearance != null)
			FocusAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (CheckedAppearance != null)
			CheckedAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (UncheckedAppearance != null)
			UncheckedAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (IndeterminateAppearance != null)
			IndeterminateAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (PressedCheckAppearance != null)
			PressedCheckAppearance.__nd4d44a453e70ae12f50ac1c5(doc);
		if (LeftAnchor != null)
			LeftAnchor.__nd4d44a453e70ae12f50ac1c5(doc);
		if (TopAnchor != null)
			TopAnchor.__nd4d44a453e70ae12f50ac1c5(doc);
		if (RightAnchor != null)
			RightAnchor.__nd4d44a453e70ae12f50ac1c5(doc);
		if (BottomAnchor != null)
			BottomAnchor.__nd4d44a453e70ae12f50ac1c5(doc);
		if (AppearanceStream != null)
			AppearanceStream.__nd4d44a453e70ae12f50ac1c5(doc);
	}
    
	private void DrawItems(AppearanceBuilder stream)
	{
		float borderWidth = Border.asox * 2f;
        
		StringBuilder sb = new StringBuilder();
		// Items are joined with character 10 and no trailing newline, so N items give N-1
		// separators.
		for (int i=0; i<Lines.asvu; i++) {
			sb.Append(Lines[i]);
			if (i < Lines.asvu - 1)
				sb.Append((char)10);
		}
		
		Settings align = new Settings();
		align.Fill = VerticalAlignment.Top;
		// If ExtraData matches none of the three alignments, Direction keeps its default.
		if (ExtraData == TextAlignment.Right)
			align.Direction = HorizontalAlignment.Right;
		else if (ExtraData == TextAlignment.Left)
			align.Direction = HorizontalAlignment.Left;
		else if (ExtraData == TextAlignment.Center)
			align.Direction = HorizontalAlignment.Center;

		stream.agxu();

		// In PDF matrix order (a b c d e f), this only shifts the origin by Height on the y axis.
		stream.agxq(1, 0, 0, 1, 0, Height);

		PdfObject selObject = dictionary["I"];
		
		if (selObject != null)
		if (selObject is PdfArray) {
			PdfArray selIndices = (PdfArray)selObject;
			// Example: with a line height of 10, the bar is 11.2 tall and bars step 12.4 apart.
			// With Border.asox = 1, upperpos is 4.5, so index 2 starts at 4.5 + 24.8 = 29.3.
			float spacing = Font.GetLineHeight() + 1.2f;
			
			float upperpos = borderWidth + 2.5f;
			
				PaintBase selColor = new TintedColor(new RgbColor(153, 193, 218));
			for (int v=0; v<selIndices.atya; v++) {
				if (selIndices[v] is PdfNumber) {
					int index = (int)((PdfNumber)(selIndices[v])).GetValue();
							
					// Bars are laid out by item index from the top and start at x = Border.asox,
					// spanning Width minus borderWidth.
					stream.agvx(selColor, Border.asox, upperpos + (spacing + 1.2f) * index, Width - borderWidth, spacing);
				}
			}
		}
		// The text box is inset by borderWidth on each side and uses the same 2.5 top padding as
		// upperpos, so the text lines sit over their bars.
		stream.agvn(sb.ToString(), Font, new TintedColor(Color), new RectangleF(borderWidth, borderWidth + 2.5f, Width - 2 * borderWidth, Height - 2 * borderWidth), align);
		stream.agxv();
	}
}
