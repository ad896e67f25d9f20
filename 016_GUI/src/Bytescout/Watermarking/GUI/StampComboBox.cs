using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Item of the stamp combo box: name is the stamp image name in "[NAME]" form.
	/// </summary>
	public class StampComboBoxItem
	{
		public string name;
		public Image thumbnail;

		public StampComboBoxItem(string name, Image thumbnail)
		{
			this.name = name;
			this.thumbnail = thumbnail;
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// Combo box of the library's stamp images, one item per StampPresetType, drawn with a thumbnail.
	/// </summary>
	public class StampComboBox : ComboBox
	{
		public StampComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 24;
			foreach (StampPresetType stamp in Enum.GetValues(typeof(StampPresetType)))
			{
				string name = "[" + stamp + "]";
				Image thumbnail = null;
				try
				{
					thumbnail = StampWatermarkBase.GetStampBitmap(name);
				}
				catch (Exception)
				{
				}
				Items.Add(new StampComboBoxItem(name, thumbnail));
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				StampComboBoxItem item = (StampComboBoxItem)Items[e.Index];
				int textLeft = e.Bounds.X + 2;
				if (item.thumbnail != null)
				{
					int h = e.Bounds.Height - 4;
					int w = Math.Max(1, item.thumbnail.Width * h / Math.Max(1, item.thumbnail.Height));
					e.Graphics.DrawImage(item.thumbnail, new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, Math.Min(w, 80), h));
					textLeft += 84;
				}
				Rectangle text = new Rectangle(textLeft, e.Bounds.Y, Math.Max(0, e.Bounds.Right - textLeft), e.Bounds.Height);
				TextRenderer.DrawText(e.Graphics, item.name, e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
