/*
 * Exposes a PDF list-box form field whose selection is stored as arrays of item indices and item
 * texts in the field dictionary, and redraws the widget appearance after every change. The three
 * selection setters map their input to indices within Items, write the index and text arrays, and
 * then call RefreshAppearance. RefreshAppearance draws background, border and items into a new
 * template, and DrawItems reads the stored index array back to place the highlight bars.
 * CloneForPage and SetDocument move the widget to another page or document and carry its font,
 * colour and actions along.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDF
{
	/// <summary>
	/// Represents a list box where the item fields show as a list from which the user can choose one or more entries.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ListBox : ChoiceField
	{
		/// <summary>
		/// Gets the type of the widget.
		/// </summary>
		/// <value>The type of the widget.</value>
		public override AnnotationType Type
		{
			get { return AnnotationType.ListBox; }
		}

		/// <summary>
		/// Gets or sets a value indicating a multiple selection.
		/// </summary>
		/// <value><c>true</c> if multi select; otherwise, <c>false</c>.</value>
		public bool MultiSelect
		{
			get
			{
				// Forwards to the base class flag MultiSelect2, so both names read and write the
				// same state.
				return MultiSelect2;
			}
			set
			{
				MultiSelect2 = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListBox"/> class.
		/// </summary>
		/// <param name="left">Left coordinate of the bounding box.</param>
		/// <param name="top">Top coordinate of the bounding box.</param>
		/// <param name="width">Width of the bounding box.</param>
		/// <param name="height">Height of the bounding box.</param>
		public ListBox(float left, float top, float width, float height, string name) : base(left, top, width, height, name, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListBox"/> class.
		/// </summary>
		/// <param name="boundingBox">The bounding box.</param>
		public ListBox(System.Drawing.RectangleF boundingBox, string name)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name)
		{
		}

		/// <summary>
		/// Wraps a field dictionary that already exists, such as one read from a loaded document,
		/// instead of building a new one.
		/// </summary>
		internal ListBox(PdfDictionary2 b, IDocumentAccessor i)
			: base(b, i)
		{
		}

		/// <summary>
		/// Gets or sets the selected indices.
		/// </summary>
		/// <value>The selected indices.</value>
		public int[] SelectedIndices
		{
			get
			{
				// Returns null when the entry is missing or is not an array; a non-number element
				// leaves 0 at its position in the result.
				IChainNode obj = dictionary[StringLookup.agku("", 63653)];
				if (obj != null && obj is PdfArray)
				{
					PdfArray arr = (PdfArray) obj;
					int[] ret = new int[arr.Count];
					for (int i = 0; i < arr.Count; i++)
						if (arr[i] is PdfNumber)
							ret[i] = (int) ((arr[i] as PdfNumber).GetValue());
					return ret;
				}
				return null;
			}
			set
			{
				// A null value clears both selection entries rather than writing empty arrays, and
				// the widget is still redrawn.
				if (value == null)
				{
					dictionary.Remove(StringLookup.agku("", 61164));
					dictionary.Remove(StringLookup.agku("", 63546));
					RefreshAppearance();
					return;
				}

				PdfArray arr = new PdfArray();
				PdfArray arrText = new PdfArray();
				for (int i = 0; i < value.Length; i++)
				{
					// Indices outside 0..Items.Count-1 are dropped without an error and duplicates
					// are kept; with three items, {2, 5, -1, 0} stores indices [2, 0] and texts
					// [Items[2], Items[0]].
					if (value[i] >= 0 && value[i] < Items.Count)
					{
						arr.Add(new PdfNumber(value[i]));
						// The text array is kept parallel to the index array, one display string
						// for each index kept.
						arrText.Add(new PdfString(Items[value[i]], false));
					}
				}
				dictionary.Set(StringLookup.agku("", 61164), arr);
				dictionary.Set(StringLookup.agku("", 63546), arrText);
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets selected items.
		/// </summary>
		/// <value>The selected items.</value>
		public string[] SelectedItems
		{
			get
			{
				IChainNode obj = dictionary[StringLookup.agku("", 60296)];
				if (obj != null && obj is PdfArray)
				{
					PdfArray arr = (PdfArray) obj;
					string[] ret = new string[arr.Count];
					for (int i = 0; i < arr.Count; i++)
						if (arr[i] is PdfNumber)
						{
							int ind = (int) ((arr[i] as PdfNumber).GetValue());
							// Each stored index is looked up in Items without a range check, and a
							// non-number element leaves null at its position.
							ret[i] = Items[ind];
						}
					return ret;
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					dictionary.Remove(StringLookup.agku("", 59604));
					dictionary.Remove(StringLookup.agku("", 57875));
					RefreshAppearance();
					return;
				}

				int[] inds = new int[value.Length];
				for (int i = 0; i < value.Length; i++)
				{
					// -1 marks an entry with no match yet; such entries are skipped when the
					// arrays are built below.
					inds[i] = -1;
					for (int j = 0; j < Items.Count; j++)
					{
						// The first pass matches the alternate form built the same way the
						// SelectedAltItems getter builds it: alternate item, a fixed separator,
						// then the index.
						string sAlt = Items.GetAltItem(j) + StringLookup.agku("", 62556) + j.ToString();
						if (sAlt == value[i])
						{
							inds[i] = j;
							break;
						}
					}
					// Only when no alternate form matches is the plain display text tried, and the
					// first item with equal text wins.
					if (inds[i] == -1)
					{
						for (int j = 0; j < Items.Count; j++)
						{
							if (Items[j] == value[i])
							{
								inds[i] = j;
								break;
							}
						}
					}
				}

				PdfArray arr = new PdfArray();
				PdfArray arrText = new PdfArray();
				for (int i = 0; i < inds.Length; i++)
				{
					if (inds[i] > -1)
					{
						arr.Add(new PdfNumber(inds[i]));
						arrText.Add(new PdfString(Items[inds[i]], false));
					}
				}
				dictionary.Set(StringLookup.agku("", 59604), arr);
				dictionary.Set(StringLookup.agku("", 57875), arrText);
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets selected alternate items.
		/// </summary>
		/// <value>The selected alternate items.</value>
		public string[] SelectedAltItems
		{
			get
			{
				IChainNode obj = dictionary[StringLookup.agku("", 63469)];
				if (obj != null && obj is PdfArray)
				{
					PdfArray arr = (PdfArray) obj;
					string[] ret = new string[arr.Count];
					for (int i = 0; i < arr.Count; i++)
						if (arr[i] is PdfNumber)
						{
							int ind = (int) ((arr[i] as PdfNumber).GetValue());
							// Joins the alternate item, a separator string and the index, and this
							// is the form the two setters below compare against.
							ret[i] = Items.GetAltItem(ind) + StringLookup.agku("", 60530) + ind.ToString();
						}
					return ret;
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					dictionary.Remove(StringLookup.agku("", 58019));
					dictionary.Remove(StringLookup.agku("", 59756));
					RefreshAppearance();
					return;
				}

				int[] inds = new int[value.Length];
				for (int i = 0; i < value.Length; i++)
				{
					// Unlike the SelectedItems setter, plain display texts are never matched here,
					// so such an input is dropped.
					inds[i] = -1;
					for (int j = 0; j < Items.Count; j++)
					{
						string sAlt = Items.GetAltItem(j) + StringLookup.agku("", 61661) + j.ToString();
						if (sAlt == value[i])
						{
							inds[i] = j;
							break;
						}
					}
				}

				PdfArray arr = new PdfArray();
				PdfArray arrText = new PdfArray();
				for (int i = 0; i < inds.Length; i++)
				{
					if (inds[i] > -1)
					{
						arr.Add(new PdfNumber(inds[i]));
						arrText.Add(new PdfString(Items[inds[i]], false));
					}
				}
				dictionary.Set(StringLookup.agku("", 58019), arr);
				// The text array stores the display strings from Items, not the alternate forms
				// that were passed in.
				dictionary.Set(StringLookup.agku("", 59756), arrText);
				RefreshAppearance();
			}
		}

		internal override void RefreshAppearance()
		{
			PdfDictionary2 ap = new PdfDictionary2();
			// The template uses the widget size and an identity matrix, and a new appearance
			// dictionary replaces the old one on every call.
			GraphicsTemplate t = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
			// Order matters because later drawing covers earlier drawing: the background goes
			// first, the border over it, and the highlights and text on top.
			DrawBackground(t);
			DrawBorder(t);
			DrawItems(t);
			ap.Set(StringLookup.agku("", 59559), t.GetContent());
			dictionary.Set(StringLookup.agku("", 57825), ap);
		}

		internal override Annotation CloneForPage(IDocumentAccessor b, Page i)
		{
			// With a linked page, a separate widget is built on a cloned dictionary so this
			// instance stays where it is; otherwise this same instance is moved to the new page
			// and document and returned.
			if (linkedPage != null)
			{
				PdfDictionary2 field = DictionaryCloner.Clone(dictionary);
				Field.CopyFieldEntries(dictionary, field);
				ChoiceField.CopyDictionaryEntries(dictionary, field);

				ListBox widget = new ListBox(field, b);
				widget.SetPage(linkedPage, false);
				widget.SetPage(i, true);
				// Font and colour are applied again because the new widget is bound to the
				// accessor b, not to this widget's document.
				widget.SetFontAndColor(Font, FontColor);

				Field.CopyFieldActions(this, widget);
				return widget;
			}
			SetPage(i, true);
			SetDocument(b);
			return this;
		}

		internal override void SetDocument(IDocumentAccessor b)
		{
			pageTree = b;
			// Font and colour are applied again after the accessor changes, and each action that
			// is set receives the new document.
			SetFontAndColor(Font, FontColor);
			if (OnMouseEnter != null) OnMouseEnter.PropagateDocument(b);
			if (OnMouseExit != null) OnMouseExit.PropagateDocument(b);
			if (OnMouseDown != null) OnMouseDown.PropagateDocument(b);
			if (OnMouseUp != null) OnMouseUp.PropagateDocument(b);
			if (OnReceiveFocus != null) OnReceiveFocus.PropagateDocument(b);
			if (OnLoseFocus != null) OnLoseFocus.PropagateDocument(b);
			if (OnPageOpen != null) OnPageOpen.PropagateDocument(b);
			if (OnPageClose != null) OnPageClose.PropagateDocument(b);
			if (OnPageVisible != null) OnPageVisible.PropagateDocument(b);
			if (OnPageInvisible != null) OnPageInvisible.PropagateDocument(b);
			if (OnKeyPressed != null) OnKeyPressed.PropagateDocument(b);
			if (OnBeforeFormatting != null) OnBeforeFormatting.PropagateDocument(b);
			if (OnChange != null) OnChange.PropagateDocument(b);
			if (OnOtherFieldChanged != null) OnOtherFieldChanged.PropagateDocument(b);
			if (OnActivated == null)
				return;
			OnActivated.PropagateDocument(b);
		}

		private void DrawItems(GraphicsTemplate b)
		{
			// The padding is twice the border width and is used to inset the text rectangle and
			// the highlight bars.
			float flPadding = BorderStyle.Width * 2;

			System.Text.StringBuilder items = new System.Text.StringBuilder();
			for (int i = 0; i < Items.Count; i++)
			{
				items.Append(Items[i]);
				// Items become one string with a newline between each pair, so DrawString lays out
				// one item per line.
				if (i != Items.Count - 1)
					items.Append('\n');
			}

			StringFormat fmt = new StringFormat();
			fmt.VerticalAlign = VerticalAlign.Top;
			// Any TextAlign other than the three named values leaves the StringFormat default in
			// place.
			if (this.TextAlign == TextAlign.Center)
				fmt.HorizontalAlign = HorizontalAlign.Center;
			else if (this.TextAlign == TextAlign.Left)
				fmt.HorizontalAlign = HorizontalAlign.Left;
			else if (this.TextAlign == TextAlign.Right)
				fmt.HorizontalAlign = HorizontalAlign.Right;

			b.SaveState();
			// Translates the origin vertically by Height for the highlights and the text;
			// RestoreState below undoes it.
			b.Transform(1, 0, 0, 1, 0, Height);
			IChainNode obj = dictionary[StringLookup.agku("", 62171)];
			if (obj != null && obj is PdfArray)
			{
				PdfArray arr = (PdfArray) obj;
				// Each highlight bar is placed at its index times the row pitch, flHeight + 1.2;
				// with border width 1 and a text height of 10, flHeight is 11.2, flTop is 4.5, and
				// index 2 starts at 4.5 + 12.4 * 2 = 29.3.
				float flHeight = this.Font.GetTextHeight() + 1.2f;
				float flTop = flPadding + 2.5f;
				// The highlight colour is a fixed RGB value and is not tied to any field property.
				Brush brush = new SolidBrush(new ColorRGB(153, 193, 218));
				for (int i = 0; i < arr.Count; i++)
				{
					if (arr[i] is PdfNumber)
					{
						int ind = (int) ((arr[i] as PdfNumber).GetValue());
						b.DrawRectangle(brush,
							BorderStyle.Width,
							flTop + (flHeight + 1.2f) * ind,
							Width - flPadding,
							flHeight);
					}
				}
			}
			// The text is drawn after the bars so it appears over them, and its rectangle starts
			// at the same top offset as flTop so rows and bars line up.
			b.DrawString(items.ToString(),
				this.Font,
				new SolidBrush(FontColor),
				new System.Drawing.RectangleF(flPadding, flPadding + 2.5f, Width - 2 * flPadding, Height - 2 * flPadding),
				fmt);
			b.RestoreState();
		}
	}
}
