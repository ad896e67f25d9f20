/*
 * Builds a design-time preview of a barcode web control by drawing it into a temporary image file
 * and returning an img tag that points at that file. With auto-fit on, the control is enlarged to
 * its minimal readable size where needed and saves its own image; otherwise the barcode is drawn
 * at minimal size onto a background-filled bitmap of the control's size. A BarcodeException
 * becomes error markup instead of an image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
namespace Bytescout.BarCode.Internal
{
	internal class BarcodeWebImageDesigner : ControlDesigner
	{
		#region implementing ControlDesigner
		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			string generatedMarkup = "<span style=\"font-weight:bold; color:Red; \">" + e.Message + "</span>";
			return CreatePlaceHolderDesignTimeHtml(generatedMarkup);
		}
		public override string GetDesignTimeHtml()
		{
			string tempImagePath = Control.GetTempImageFileName();

			try
			{
				//reverting the image to it's natural widht and height
				Control.RevertToNormalSize();
						
				int sourceWidth = (int)Control.Width.Value;
				int sourceHeight = (int)Control.Height.Value;

				if (Control.AutoFitToControlSize)
				{
					int readableWidth = (int)Control.GetMinimalWidth(UnitOfMeasure.Pixel);
					int readableHeight = (int)Control.GetMinimalHeight(UnitOfMeasure.Pixel);

					Size currentSize = new Size(sourceWidth, sourceHeight); 

					// A width of zero or less, or one below the readable minimum while
					// PreserveMinReadableSize is set, becomes the minimal readable width; for
					// example, a 50-pixel control with a 120-pixel minimum becomes 120 wide, both
					// in the fitted size and on the control itself.
					if (sourceWidth <= 0 || ((Control.PreserveMinReadableSize == true && sourceWidth < readableWidth)))
					{
						currentSize.Width = readableWidth;
						Control.Width = readableWidth;
					}
					if (sourceHeight <= 0 || ((Control.PreserveMinReadableSize == true && sourceHeight < readableHeight)))
					{
						currentSize.Height = readableHeight;
						Control.Height = readableHeight;
					}

					//trying to save the image
					Control.FitInto(currentSize);
					using (FileStream fs = File.OpenWrite(tempImagePath))
					{
						Control.SaveImage(fs, Control.OutputFormat);
					}
				}
				else
				{
					//creating a new image with the source control sizes
					//creating a bitmap of the requested size
					Bitmap image = new Bitmap(sourceWidth,sourceHeight);
					//creating the graphics
					Graphics g = Graphics.FromImage(image);
					Size minSize = Control.GetMinimalSize();

					//calculation the draw position
					int startX = 0;
					int startY = 0;
					// Places the minimal-size barcode inside the control's area by its horizontal
					// and vertical alignment.
					Utils.CalculateDrawPosition(minSize, sourceWidth, sourceHeight, out startX, out startY, Control.HorizontalAlignment, Control.VerticalAlignment);

					//drawing the background
					Brush backBrush = new SolidBrush(Control.BackColor);
					g.FillRectangle(backBrush, 0, 0, sourceWidth, sourceHeight);
					backBrush.Dispose();
					backBrush = null;

					//creating the barcode image
					Control.Draw(g, new Point(startX, startY));

					//trying to save the image
					using (FileStream fs = File.OpenWrite(tempImagePath))
					{
						image.Save(fs, Control.OutputFormat);
					}
				}
			}
			catch (BarcodeException exc)
			{
				return CreateErrorDesignTimeHtml(exc.Message);
			}
			// Reached when neither branch threw a BarcodeException, so the temp file has been
			// written.
			return "<img src='file:///" + tempImagePath + "' />";
		}
		public override bool AllowResize
		{
			get
			{
				return true;
			}
		}
		#endregion

		
		/// <summary>
		/// Hides the base property to return the designed component typed as BarcodeWebImage.
		/// </summary>
		public new BarcodeWebImage Control
		{
			get
			{
				return (BarcodeWebImage)base.Component;
			}
		}
	}
}
