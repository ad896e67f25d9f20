using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Bytescout.BarCode
{
	/// <summary>
	/// ASP.NET control that shows a barcode as an inline image (auto-fit to its size or aligned at minimal size).
	/// </summary>
	[ToolboxData("<{0}:BarcodeWebImage runat=server></{0}:BarcodeWebImage>")]
	[Designer(typeof(Bytescout.BarCode.Internal.BarcodeWebImageDesigner))]
	public class BarcodeWebImage : WebControl
	{
		private readonly Barcode barcode = new Barcode();
		private ImageFormat outputFormat = ImageFormat.Gif;
		private BarcodeHorizontalAlignment horizontalAlignment = BarcodeHorizontalAlignment.Center;
		private BarcodeVerticalAlignment verticalAlignment = BarcodeVerticalAlignment.Middle;
		private bool autoFitToControlSize = true;

		public BarcodeWebImage() : base(HtmlTextWriterTag.Img)
		{
		}

		public SymbologyType Symbology
		{
			get { return barcode.Symbology; }
			set { barcode.Symbology = value; }
		}

		public string Value
		{
			get { return barcode.Value; }
			set { barcode.Value = value; }
		}

		public bool AutoFitToControlSize
		{
			get { return autoFitToControlSize; }
			set { autoFitToControlSize = value; }
		}

		public bool PreserveMinReadableSize
		{
			get { return barcode.PreserveMinReadableSize; }
			set { barcode.PreserveMinReadableSize = value; }
		}

		public ImageFormat OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat = value; }
		}

		public BarcodeHorizontalAlignment HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set { horizontalAlignment = value; }
		}

		public BarcodeVerticalAlignment VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}

		public string GetTempImageFileName()
		{
			return Path.GetTempFileName();
		}

		public void RevertToNormalSize()
		{
			barcode.RevertToNormalSize();
		}

		public Size GetMinimalSize()
		{
			return barcode.GetMinimalSize();
		}

		public float GetMinimalWidth(UnitOfMeasure unit)
		{
			return barcode.GetMinimalWidth(unit);
		}

		public float GetMinimalHeight(UnitOfMeasure unit)
		{
			return barcode.GetMinimalHeight(unit);
		}

		public void FitInto(Size size)
		{
			barcode.FitInto(size);
		}

		public void SaveImage(Stream stream, ImageFormat format)
		{
			barcode.BackColor = BackColor.IsEmpty ? Color.White : BackColor;
			barcode.SaveImage(stream, format);
		}

		public void Draw(Graphics graphics, Point position)
		{
			barcode.Draw(graphics, position);
		}

		/// <summary>
		/// Writes the barcode image into the img tag as a data URI.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);

			barcode.RevertToNormalSize();
			int width = (int)Width.Value;
			int height = (int)Height.Value;
			using (MemoryStream stream = new MemoryStream())
			{
				barcode.BackColor = BackColor.IsEmpty ? Color.White : BackColor;
				if (autoFitToControlSize && width > 0 && height > 0)
				{
					barcode.FitInto(new Size(width, height));
					barcode.SaveImage(stream, outputFormat);
				}
				else
				{
					Size size = barcode.GetMinimalSize();
					width = width > 0 ? width : size.Width;
					height = height > 0 ? height : size.Height;
					int x, y;
					Bytescout.BarCode.Internal.Utils.CalculateDrawPosition(size, width, height, out x, out y, horizontalAlignment, verticalAlignment);
					barcode.SaveImage(stream, outputFormat, new Size(width, height), x, y);
				}

				ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == outputFormat.Guid);
				string mimeType = codec != null ? codec.MimeType : "image/png";
				writer.AddAttribute(HtmlTextWriterAttribute.Src, "data:" + mimeType + ";base64," + Convert.ToBase64String(stream.ToArray()));
			}
		}
	}
}
