using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Represents list with check boxes for watermarks templates.
	/// </summary>
	[ToolboxItem(true)]
	public sealed class WatermarksListBox : ListBox
	{
		/// <summary>
		/// Occurs when user checked or unchecked any item.
		/// </summary>
		public event EventHandler ItemChecked;

		#region Fields

		// Is list working in check mode?
		bool checkListBoxMode;

		// Render check box via VisualStyle or manually.
		VisualStyleRenderer uncheckedRenderer;
		/// <summary>
		/// Both renderers are created on first paint, and only when visual styles are on, so they
		/// stay null while the list draws check boxes manually.
		/// </summary>
		VisualStyleRenderer checkedRenderer;

		// Font used for name rendering
		Font nameFont = new Font("Arial", 11, FontStyle.Bold);

		// Font used for description rendering
		Font descriptionFont = new Font("Tahoma", 8);

		// Back brush
		Brush backBrush = new SolidBrush(SystemColors.Window);

		// Description color
		Color descriptionColor = Color.Black;

		// Text color
		Color textColor = Color.DarkGray;

		// Selected back brush
		Brush selectedBackBrush = new SolidBrush(Color.LightSteelBlue);

		// Selected description color
		Color selectedDescriptionColor = Color.White;

		// Selected text color
		Color selectedTextColor = Color.White;

		// Dotted pen (used for border)
		Pen dottedBorderPen;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets whether list is in check list box mode (with check boxed) or not.
		/// </summary>
		[DefaultValue(false)]
		public bool CheckListBoxMode
		{
			get
			{
				return checkListBoxMode;
			}
			set
			{
				checkListBoxMode = value;
			}
		}

		/// <summary>
		/// Gets number of checked items in the list.
		/// </summary>
		public int CheckedCount
		{
			get
			{
				int count = 0;

				// Every item is cast to PresetInfo, so any other item type in Items throws
				// InvalidCastException here and in the other check helpers.
				foreach (PresetInfo info in Items)
				{
					if (info.check)
					{
						count++;
					}
				}

				return count;
			}
		}

		/// <summary>
		/// Gets checked items collections.
		/// </summary>
		public PresetInfo[] CheckedItems
		{
			get
			{
				List<PresetInfo> collection = new List<PresetInfo>();
				foreach (PresetInfo info in Items)
				{
					if (info.check)
					{
						collection.Add(info);
					}
				}

				return collection.ToArray();
			}
		}

		/// <summary>
		/// Gets or sets checked indices of presets.
		/// </summary>
		public int[] CheckedIndices
		{
			get
			{
				List<int> collection = new List<int>();

				for (int i = 0; i < Items.Count; ++i)
				{
					// The "as" cast gives null for a non-PresetInfo item, so reading check throws
					// NullReferenceException rather than InvalidCastException.
					if ((Items[i] as PresetInfo).check)
					{
						collection.Add(i);
					}
				}

				return collection.ToArray();
			}
			set
			{
				// Setting clears every check first, so the array fully replaces the checked set;
				// null leaves nothing checked.
				foreach (PresetInfo info in Items)
				{
					info.check = false;
				}

				if (value != null)
				{
					foreach (int index in value)
					{
						// Out-of-range indices are skipped silently, and a repeated index simply
						// checks the same item again.
						if (index >= 0 && index < Items.Count)
						{
							(Items[index] as PresetInfo).check = true;
						}
					}
				}
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Initialize a new instance of WatermarksListBox class.
		/// </summary>
		public WatermarksListBox()
		{
			// Item size
			ItemHeight = 130;

			// The list is owner-drawn with a fixed height of 130 px per item, which fits the 128
			// px preview plus its 3 px top offset.
			DoubleBuffered = true;

			// Back color
			BackColor = Color.White;

			// Dotted pen
			dottedBorderPen = new Pen(Color.Gray, 1.0f);
			dottedBorderPen.DashStyle = DashStyle.Dot;

			// Double buffered
			DoubleBuffered = true;
		}

		#endregion

		#region Overrided methods

		/// <summary>
		/// It's time to custom draw item.
		/// </summary>
		/// <param name="e">Draw info.</param>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Windows can send DrawItem with index -1 for an empty list, so there is nothing to
			// paint.
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}

			if (!(Items[e.Index] is PresetInfo))
			{
				// Is't just in case.
				return;
			}

			PresetInfo info = (PresetInfo)Items[e.Index];

			// Item rectangle
			Rectangle itemBounds = e.Bounds;

			// Selected or not?
			Brush backBrush;
			Color descriptionColor;
			Color textColor;
			// Locals shadow the fields of the same name, so the fields after this.X keep the
			// unselected palette.
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				backBrush = this.selectedBackBrush;
				descriptionColor = this.selectedDescriptionColor;
				textColor = this.selectedTextColor;
			}
			else
			{
				backBrush = this.backBrush;
				descriptionColor = this.descriptionColor;
				textColor = this.textColor;
			}

			// Clear back
			e.Graphics.FillRectangle(backBrush, itemBounds);

			if (CheckListBoxMode)
			{
				// Area for check box
				Rectangle checkBoxBounds = itemBounds;

				// Using new un\checked renderer from VisualStyles
				if (Application.RenderWithVisualStyles)
				{
					if (uncheckedRenderer == null)
					{
						uncheckedRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedNormal);
					}

					if (checkedRenderer == null)
					{
						checkedRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
					}

					VisualStyleRenderer renderer = (info.check ? checkedRenderer : uncheckedRenderer);

					// The styled check box reserves 25 px, matching the 25 px hit zone in
					// OnMouseUp.
					checkBoxBounds.Width = 25;
					renderer.DrawBackground(e.Graphics, checkBoxBounds);
				}
				else
				{
					// Manual drawing
					checkBoxBounds.X += 6;
					// Manual drawing uses a 6 px margin and a 13 px box; adding 12 gives 25 px,
					// the same width the styled branch reserves.
					checkBoxBounds.Width = 13;
					ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, (info.check ? ButtonState.Checked : ButtonState.Normal));
					checkBoxBounds.Width += 12;
				}

				// The preview and text shift right only in check mode, so item layout differs
				// between the two modes.
				itemBounds.X += checkBoxBounds.Width;
				itemBounds.Width -= checkBoxBounds.Width;
			}

			// Draw image
			e.Graphics.DrawImage(info.Image, new Rectangle(itemBounds.Location.X + 2, itemBounds.Location.Y + 3, 128, 128));

			// Text area bounds
			Rectangle textArea = new Rectangle();
			// Text starts 134 px in: a 2 px margin, the 128 px preview and a 4 px gap.
			textArea.X = itemBounds.Location.X + 134;
			textArea.Y = itemBounds.Location.Y + 6;
			// Width and height can become zero or negative on a very narrow or short item.
			textArea.Width = itemBounds.Right - textArea.X - 5;
			textArea.Height = itemBounds.Bottom - textArea.Y - 5;

			// Draw name
			Size nameSize = TextRenderer.MeasureText(e.Graphics, info.Name, nameFont, textArea.Size, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

			// The name is measured with the same flags and area it is drawn with, so the
			// description begins just below the wrapped name.
			TextRenderer.DrawText(e.Graphics, info.Name, nameFont, textArea, textColor, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

			// Update description area
			textArea.Y += nameSize.Height + 6;

			// Draw description
			TextRenderer.DrawText(e.Graphics, info.Description, descriptionFont, textArea, descriptionColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

			if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
			{
				// The focus rectangle covers the full item bounds, check box area included.
				ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, Color.Black, Color.White);
			}
		}

		/// <summary>
		/// Mouse click handler - we need this to make check and uncheck items with a mouse.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// SelectedIndex is read after base.OnMouseUp, so the click has already selected the
			// item under the cursor.
			int selectedIndex = SelectedIndex;
			if (selectedIndex != -1)
			{
				Rectangle itemBounds = GetItemRectangle(selectedIndex);
				if (e.Button == MouseButtons.Left)
				{
					// Any left click inside the first 25 px toggles the check, whether or not
					// CheckListBoxMode is on.
					if (e.X < itemBounds.Left + 25)
					{
						PresetInfo info = (PresetInfo)Items[selectedIndex];
						info.check = !info.check;
						Invalidate(itemBounds);

						OnItemChecked();
					}
				}
			}
		}

		/// <summary>
		/// Process key down event (checked item with space key).
		/// </summary>
		/// <param name="e">Key event info.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.KeyCode == Keys.Space)
			{
				int selectedIndex = this.SelectedIndex;
				// Space toggles the check and raises ItemChecked, like a mouse toggle.
				if (selectedIndex >= 0)
				{
					Rectangle itemBounds = GetItemRectangle(this.SelectedIndex);
					PresetInfo info = (PresetInfo)Items[this.SelectedIndex];
					info.check = !info.check;

					Invalidate(itemBounds);

					OnItemChecked();
				}
			}
		}

		#endregion

		#region Event handlers

		// Raise ItemChecked
		private void OnItemChecked()
		{
			// The handler is read twice, so unsubscribing from another thread between the test and
			// the call could throw.
			if (ItemChecked != null)
			{
				ItemChecked(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
