/*
 * Renders a design-time preview of a BarcodeWebImage by drawing its barcode into a temporary image
 * file and returning an img tag that points at that file. When AutoFitToControlSize is on, the
 * size is raised to the barcode's minimal pixel size where needed, the barcode is fitted into that
 * size and saved directly. Otherwise it is drawn onto a bitmap of the control's size, over the
 * back color, at an offset set by the alignment. A BarcodeException becomes error HTML instead of
 * an image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI.Design;
using Bytescout.BarCode;

internal class BarcodeWebImageDesigner:System.Web.UI.Design.ControlDesigner
{
	protected override string GetErrorDesignTimeHtml(System.Exception e)
	{
		var html = "<b>Barcode Control</b><br />" + e.Message + ResourceStrings.GetString("", 59334);
		return CreatePlaceHolderDesignTimeHtml(html);
	}
	public override string GetDesignTimeHtml()
	{
		var fileName = BarcodeControl.GetTempImageFileName();
		try
		{
			BarcodeControl.RevertToNormalSize();
			var width = (int) BarcodeControl.Width.Value;
			var height = (int) BarcodeControl.Height.Value;
			if(BarcodeControl.AutoFitToControlSize)
			{
				var minimalWidth = (int) BarcodeControl.GetMinimalWidth(UnitOfMeasure.Pixel);
				var minimalHeight = (int) BarcodeControl.GetMinimalHeight(UnitOfMeasure.Pixel);
				var size = new Size(width, height);
				// A width of zero or less, or one below the readable minimum when that is
				// preserved, is replaced: with a minimal width of 120, a width of 50 becomes 120.
				if(width<=0||BarcodeControl.PreserveMinReadableSize&&width<minimalWidth)
				{
					size.Width=minimalWidth;
					// The control itself is also resized, so its stored size matches the image
					// shown in the designer.
					BarcodeControl.Width=minimalWidth;
				}
				if(height<=0||BarcodeControl.PreserveMinReadableSize&&height<minimalHeight)
				{
					size.Height=minimalHeight;
					BarcodeControl.Height=minimalHeight;
				}
				BarcodeControl.FitInto(size);
				using(var stream = File.OpenWrite(fileName))
				{
					BarcodeControl.SaveImage(stream, BarcodeControl.OutputFormat);
				}
			}
			else
			{
				var bitmap = new Bitmap(width, height);
				var graphics = Graphics.FromImage(bitmap);
				var minimalSize = BarcodeControl.GetMinimalSize();
				var offsetX = 0;
				var offsetY = 0;
				// The offsets place the minimal-size barcode inside the width-by-height bitmap
				// according to the horizontal and vertical alignment.
				BarcodeImageHelper.ComputeAlignmentOffset(minimalSize, width, height, out offsetX, out offsetY, BarcodeControl.HorizontalAlignment, BarcodeControl.VerticalAlignment);
				var brush = new SolidBrush(BarcodeControl.BackColor);
				// The whole bitmap is filled first, so any area the barcode does not cover shows
				// the control's back color.
				graphics.FillRectangle(brush, 0, 0, width, height);
				brush.Dispose();
				brush=null;
				BarcodeControl.Draw(graphics, new Point(offsetX, offsetY));
				using(var stream = File.OpenWrite(fileName))
				{
					bitmap.Save(stream, BarcodeControl.OutputFormat);
				}
			}
		}
		catch(BarcodeException ex)
		{
			return CreateErrorDesignTimeHtml(ex.Message);
		}
		// The file written above is what the designer displays.
		return "<img src="+fileName+" />";
	}
	public override bool AllowResize
	{
		get
		{
			return true;
		}
	}
	public BarcodeWebImage BarcodeControl
	{
		get
		{
			return (BarcodeWebImage) Component;
		}
	}
}
