/*
 * Converts one PDF page into absolutely positioned HTML with inline CSS. Text runs become
 * positioned div and span elements. Raster images are decoded, saved as files in a folder next to
 * the document and referenced by img tags. Consecutive vector paths are painted onto a shared
 * bitmap canvas and saved as one cropped image. Form widgets and annotations become select, input,
 * textarea, span or pop-up div elements. Parse is the entry point: it calls ParseCSS, which takes
 * snapshots from GetPageObjects, sorts them and emits them, and then ParseAnnotations, which emits
 * controls and annotations. Positions go from PDF user space through Shiftx/Shifty, the crop-box
 * origin, a flip against Height and coordinatescalex/coordinatescaley into pixels, and
 * ExtractedImages/ExtractedImagesInline record images already written so later passes skip them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using PDFCore.Utils;
using PDFCore.Core;
using PDFCore.Imaging;
using PDFCore.Font;
using PDFCore.Rendering;

namespace PDFCore.Converter
{
	/// <summary>
	/// Page converter for HTML output; page instances come from getCSSPages or getCSSPage because
	/// the constructor that locates the page is private, while subclasses use the protected
	/// constructors.
	/// </summary>
	internal class PDFCSSConverter:PDFConverterBase
	{
		/// <summary>
		/// Stacking order of the emitted layers: controls at 10, annotations at 5 (stamps use 6 and
		/// text pop-ups 7), text at 3, raster images at 2, vector images at 1 and the page
		/// background div at 0.
		/// </summary>
		private const int	Z_INDEX_CONTROL		= 10;
		private const int	Z_INDEX_ANNOTATION	= 5;
		private const int	Z_INDEX_MAIN_TEXT	= 3;
		private const int	Z_INDEX_IMAGES		= 2;
		private const int	Z_INDEX_VECTOR		= 1;
		private const int	Z_INDEX_BACKGROUND	= 0;

		/// <summary>
		/// When true, writeImageToFile downsamples an image only if both of its dimensions exceed
		/// its on-page pixel size by more than 100 pixels.
		/// </summary>
		public bool OptimizeImages = true;

		/// <summary>
		/// Switches GetPageObjects to a direct content-stream parse and makes writeText emit one
		/// positioned div per glyph instead of merged paragraphs.
		/// </summary>
		public bool HighPrecisionTextCSSPositioning = false;
		/// <summary>
		/// Cache of decoded inline images, keyed by an int taken from the MD5 of the raw image
		/// data; it owns its bitmaps, which Dispose releases.
		/// </summary>
		private System.Collections.Hashtable inlineImages = new Hashtable();
		/// <summary>
		/// Naming counter for inline image files: it stays -1 until the first inline image is
		/// written, which gets number 0; after that it holds doc.ObjectCount + 1, so later inline
		/// images start at ObjectCount + 2.
		/// </summary>
		private int		currentInlineImageID = -1;

        /// <summary>
        /// When true, text-field widgets are written as a static span holding the field value
        /// instead of an editable textarea.
        /// </summary>
        public bool controlAsText = false;

		private bool disposed;
		
		/// <summary>
		/// Turns on extraction of annotation titles, contents and actions, HTML font-style tags,
		/// and keeps images in object grouping; the protected (objid, doc) constructor does not
		/// call it, so those subclasses keep the base defaults.
		/// </summary>
		public void InitVariables()
		{
			ExtractAnnotationTitles = true;
			ExtractAnnotations = true;
			ExtractAnnotationActions = true;
			AddFontStyleHTMLTagsToText = true;
			GroupingObjectsSkipImages = false;
		}
		
		/// <summary>
		/// Subclass constructor that passes straight to the base without InitVariables or page
		/// lookup, so PageNumber and ScaleFactor are left as the base sets them.
		/// </summary>
		protected PDFCSSConverter(int objid, PDFDocument doc):base(objid,doc)
		{ }
		
		protected PDFCSSConverter()
		{
			InitVariables();
		}

		/// <summary>
		/// Page constructor: objectID is the page object id, not an index.
		/// </summary>
		private PDFCSSConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
			:base(objectID,doc)
		{
			InitVariables();
			// PageNumber becomes the zero-based position of the first page whose Id matches, and
			// stays -1 if none does; it is later used in image file names.
			PageNumber = -1;
			for(int i=0;i<doc.Pages.Count;i++)
			{
				if(doc.Pages[i].Id == objectID)
				{
					PageNumber = i;
					break;
				}	
			}
			this.imagetype = type;
			// Output pixels per page unit, e.g. an output width of 1224 on a 612-wide page gives
			// 2.
			ScaleFactor = OutputPageWidth / Width;
		}

		/// <summary>
		/// Drops the cached page snapshot lists, disposes every cached inline bitmap, then lets the
		/// base class release its own resources.
		/// </summary>
		public override void Dispose()
		{
			if (!disposed)
			{
				if (this.pageimages != null)
				{
					this.pageimages.Clear();
					this.pageimages = null;
				}
				if (this.pageobjects != null)
				{
					this.pageobjects.Clear();
					this.pageobjects = null;
				}
			}
			Bitmap image;
			// The inline cache holds copies made in DrawImage, so disposing them here does not
			// touch bitmaps already handed out.
			foreach (DictionaryEntry k in inlineImages)
			{
				image = (Bitmap)k.Value;
				PDFUtils.DisposeBitmap(ref image);
			}
			inlineImages.Clear();
			base.Dispose ();
		}

		#region HTML/CSS
		
		/// <summary>
		/// Returns one converter per page in document order; each is located by its page Id, so
		/// with unique ids page i gets PageNumber i.
		/// </summary>
		public static PDFCSSConverter[] getCSSPages(PDFDocument doc, PDFUtils.ImageType type)
		{
			List<PDFCSSConverter> pages = new List<PDFCSSConverter>();
			PDFCSSConverter PDFC;
			for(int i=0;i<doc.Pages.Count;i++)
			{
				PDFPage page = (PDFPage)doc.Pages[i];
				PDFC = new PDFCSSConverter(page.Id,doc,type);
				pages.Add(PDFC);
			}
			return pages.ToArray();
		}

		/// <summary>
		/// pid is the page object id; a pid matching no page yields a converter with PageNumber -1.
		/// </summary>
		public static PDFCSSConverter getCSSPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
		{
			return new PDFCSSConverter(pid,doc,type);
		}

		/// <summary>
		/// Decodes the snapshot's image at its native pixel size, applies its masks, and copies it
		/// onto a new 32-bit ARGB bitmap that the caller owns and must dispose.
		/// </summary>
		public Bitmap getImageUnscaled(PDFRenderingSnapshot snap)
		{
			PDFObject imageObj = snap.GetImageObject(doc);
			Bitmap bmp=null, bmp32 = null;
			try
			{
				try
				{
					// A decoder exception is swallowed and treated like a null result, so the
					// method returns null instead of throwing.
					bmp = PDFImageDecoder.ImageDecode(imageObj, doc);
				}
				catch { }
				if (bmp == null)
					return null;

				PDFImageDecoder.DoMasks(imageObj.Dictionary, doc, ref bmp, snap);

				// The copy is cleared to transparent only for PNG output and to white otherwise,
				// so formats without alpha get transparent areas flattened onto white.
				bmp32 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(bmp32))
				{
					PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
					if (imagetype == PDFUtils.ImageType.png)
						g.Clear(Color.Transparent);
					else
						g.Clear(Color.White);
					try
					{
						g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
					}
					catch (System.Exception) { }
				}
			}
			finally
			{
				// The decoded source is always released here; only the 32-bit copy leaves the
				// method.
				PDFUtils.DisposeBitmap(ref bmp);
			}
			return bmp32;
		}

		/// <summary>
		/// Saves a raster snapshot as "&lt;prepared document
		/// name&gt;.images\&lt;PageNumber&gt;i&lt;id&gt;.&lt;ext&gt;" and returns that path, or ""
		/// when nothing was written; the decoded bitmap is always disposed on exit.
		/// </summary>
		private string writeImageToFile(PDFRenderingSnapshot snap, ref Bitmap savedVectorCanvas, ref PDFRenderingSnapshot lastVectorSnapshot)
		{
			Bitmap image = this.getImageUnscaled(snap);
			if (image == null) return "";
			try
			{
				string output = "";
				// Image-converter subclasses never write files through this path, even though the
				// image has already been decoded.
				if (this is PDFCore.Converter.PDFImageConverter) return "";

				// adjust drawImage size by VScale snd HScale to acheive better image (in case of skew)
				if (image.Width == 1 || image.Height == 1)
				{
					// A one-pixel-wide or one-pixel-tall image is painted onto the pending vector
					// canvas instead of being saved. Passing the bitmap as Tag makes DrawImage use
					// it rather than decoding again, and HoldWriting true keeps the canvas open
					// for the rest of the vector run; returning "" stops the caller from recording
					// it as extracted.
					object Tag = image;
					writeVectorAsImageToFile(snap, true, ref Tag, snap.ImageID, ref savedVectorCanvas);
					((PDFRenderingSnapshot)snap).Tag = Tag;
					return "";
				}
				
				// The images folder is created on first use and shared by raster and vector output
				// of every page of the document.
				string filename = PDFUtils.PrepareFileName(doc.filename);
				if (!Directory.Exists(filename + ".images"))
				{
					Directory.CreateDirectory(filename + ".images");
				}
				if (OptimizeImages)
				{
					// Target size is the image's on-page extent in pixels (matrix scale times
					// coordinate scale). Example: a 2000x1000 image with HScale 200, VScale 100
					// and scales 1.5 targets 300x150; both sides exceed by over 100, width is
					// larger, so height becomes round(1000*300/2000) = 150.
					PDFMatrix m = snap.Start.newCopy();
					int newHeight = PDFUtils.PDFCoordinateRound(m.VScale * coordinatescaley);
					int newWidth = PDFUtils.PDFCoordinateRound(m.HScale * coordinatescalex);
					if (image.Width > newWidth + 100 && image.Height > newHeight + 100)
					{
						if (image.Width > image.Height)
						{
							// Only the shorter side is recomputed from the longer one, which keeps
							// the source aspect ratio rather than the matrix aspect ratio.
							newHeight = (int)Math.Round((double)image.Height * (double)newWidth / Math.Max(1, image.Width));
						}
						else
						{
							newWidth = (int)Math.Round((double)image.Width * (double)newHeight / Math.Max(1, image.Height));
						}
						Bitmap result = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);
						Graphics gg = Graphics.FromImage(result);
						PDFConverterBase.SetupGraphics(gg, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
						if (imagetype == PDFUtils.ImageType.png)
							gg.Clear(Color.Transparent);
						else
							gg.Clear(Color.White);
						gg.DrawImage(image, new Rectangle(0, 0, newWidth, newHeight));
						gg.Dispose();
						PDFUtils.DisposeBitmap(ref image);
						image = result;
					}
				}

				// XObject images are named by their ImageID; inline images ignore OriginalIndex
				// and take the next number from the inline counter instead.
				int imageID = !snap.IsImageInline ? snap.ImageID : snap.OriginalIndex;
				if (snap.IsImageInline)
				{
					imageID = currentInlineImageID + 1;
					if (currentInlineImageID == -1)
						currentInlineImageID = doc.ObjectCount + 1;
				}
				// The extension is the enum name of imagetype, so jpg gives a name such as
				// "0i12.jpg" for page 0, image 12.
				output = filename + ".images" + "\\" + PageNumber + "i" + imageID + "." +
					System.Enum.GetName(typeof(PDFUtils.ImageType),imagetype);

				int boo = 100;
				// While a file with that name already exists the number is incremented, so a file
				// written earlier is not replaced and the returned path can differ from the name
				// makeImageHTML would rebuild.
				while(boo > 0 && System.IO.File.Exists(output))
				{
					imageID++;
					output = filename + ".images" + "\\" + PageNumber + "i" + imageID + "." +
						System.Enum.GetName(typeof(PDFUtils.ImageType),imagetype);
				}
				// Each listed ImageType is saved with the GDI+ encoder of the same format.
				switch(imagetype)
				{
					case PDFUtils.ImageType.jpg:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
						break;
					case PDFUtils.ImageType.bmp:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Bmp);
						break;
					case PDFUtils.ImageType.emf:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Emf);
						break;
					case PDFUtils.ImageType.tif:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Tiff);
						break;
					case PDFUtils.ImageType.gif:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Gif);
						break;
					case PDFUtils.ImageType.png:
						image.Save(output, System.Drawing.Imaging.ImageFormat.Png);
						break;
				}
				return output;
			}
			finally
			{
				PDFUtils.DisposeBitmap(ref image);
			}
		}

		/// <summary>
		/// Two phases share one canvas. When snap is given it is painted onto vectorCanvas, created
		/// on first use at the extraction rectangle size in pixels (e.g. x0 0, x1 612, scale 1.5
		/// gives 918 wide). When HoldWriting is false the canvas is auto-cropped, saved as
		/// "&lt;PageNumber&gt;v&lt;ObjectOriginalIndex&gt;.&lt;ext&gt;", disposed and set to null
		/// so the next run starts fresh. Callers flush with snap null. Returns true only when a
		/// file was saved.
		/// </summary>
		private bool writeVectorAsImageToFile(PDFRenderingSnapshot snap, bool HoldWriting, ref object Tag, int ObjectOriginalIndex, ref Bitmap vectorCanvas)
		{
			//HoldWriting is used to paint vector round one unwritten vector

			bool response = false;
			if (snap != null)
			{
				if (vectorCanvas == null)
				{
					vectorCanvas = new Bitmap(
						(int)((extractionx1 - extractionx0) * coordinatescalex),
						(int)((extractiony1 - extractiony0) * coordinatescaley),
						PixelFormat.Format32bppArgb);
					using (Graphics gt = Graphics.FromImage(vectorCanvas))
					{
						if (imagetype == PDFUtils.ImageType.png)
							gt.Clear(Color.Transparent);
						else
							gt.Clear(Color.White);
					}
				}

				Graphics gv = Graphics.FromImage(vectorCanvas);
				try
				{
					// ImageID -1 marks a vector path; any other id is a raster image drawn into
					// the same canvas at its page position.
					if (snap.ImageID == -1)
					{
						DrawVector(ref snap, ref gv);
					}
					else
					{
						DrawImage(snap, ref gv, ref Tag);
					}
				}
				finally
				{
					gv.Dispose();
				}
			}

			if (!HoldWriting && vectorCanvas != null)
			{
				Point nCropPoint;
				// AutoCrop yields the trimmed image and the pixel offset of its top-left corner
				// inside the canvas; if it returns null nothing is written, the canvas is kept and
				// the method returns false.
				System.Drawing.Image tmpVectorCanvas = PDFUtils.AutoCrop(vectorCanvas, out nCropPoint);
				if (tmpVectorCanvas != null)
				{
					try
					{
						string filename = PDFUtils.PrepareFileName(doc.filename) + ".images";
						string pathname = System.IO.Path.Combine(filename, PageNumber + "v" + ObjectOriginalIndex + "." +
							System.Enum.GetName(typeof(PDFUtils.ImageType), imagetype));
						if (!Directory.Exists(filename))
						{
							Directory.CreateDirectory(filename);
						}
						switch (imagetype)
						{
							case PDFUtils.ImageType.jpg:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Jpeg);
								break;
							case PDFUtils.ImageType.bmp:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Bmp);
								break;
							case PDFUtils.ImageType.emf:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Emf);
								break;
							case PDFUtils.ImageType.tif:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Tiff);
								break;
							case PDFUtils.ImageType.gif:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Gif);
								break;
							case PDFUtils.ImageType.png:
								tmpVectorCanvas.Save(pathname, System.Drawing.Imaging.ImageFormat.Png);
								break;
						}
						response = true;
						// Tag receives {path, crop offset, cropped size}; makeImageHTML reads
						// exactly this layout to place and size the vector image.
						Tag = new object[] { pathname, nCropPoint, new Size(tmpVectorCanvas.Width, tmpVectorCanvas.Height) };
					}
					finally
					{
						// AutoCrop may hand back the canvas itself, so the cropped copy is
						// disposed only when it is a separate bitmap.
						if (tmpVectorCanvas != vectorCanvas)
						{
							tmpVectorCanvas.Dispose();
						}
						vectorCanvas.Dispose();
						vectorCanvas = null;
					}
				}
			}
			return response;
		}

		/// <summary>
		/// Draws the image through its transform matrix rather than into a fixed rectangle.
		/// </summary>
		private void DrawImage(PDFRenderingSnapshot current, ref Graphics g, ref Object Tag)
		{
			DrawImage(current, ref g, false, new Rectangle(), ref Tag);
		}

		/// <summary>
		/// Maps the unit square through the snapshot matrix (shifted by Shiftx/Shifty) to get the
		/// image's page corners, moves them by the crop-box origin, flips Y against Height, scales
		/// to pixels and draws with the three-point GDI+ overload, which reproduces rotation and
		/// skew. The bitmap comes from Tag, else the form image, else a fresh decode, and is
		/// disposed at the end.
		/// </summary>
		private void DrawImage(PDFRenderingSnapshot current, ref Graphics g, bool fitIntoGivenRectangle, Rectangle rectToFitInto, ref Object Tag)
		{
			SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
			PDFMatrix ____m = current.Start.newCopy();
			____m[2][0] += Shiftx;
			____m[2][1] += Shifty;
			PointD[] c = new PointD[4];
			// Unit-square corners in PDF terms: c[0] top-left, c[1] top-right, c[2] bottom-right,
			// c[3] bottom-left; after the Y flip c[0], c[1] and c[3] are the upper-left,
			// upper-right and lower-left points GDI+ needs.
			c[0] = new PointD(0, 1);
			c[1] = new PointD(1, 1);
			c[2] = new PointD(1, 0);
			c[3] = new PointD(0, 0);
			c[0] = ____m.CoordinateTransformation(c[0]);
			c[1] = ____m.CoordinateTransformation(c[1]);
			c[2] = ____m.CoordinateTransformation(c[2]);
			c[3] = ____m.CoordinateTransformation(c[3]);
			// Crop-box origin for the auto-rotate angle: at 0 degrees xoff is boundingy0 and yoff
			// is boundingx0, at 90 degrees they swap; xoff is applied to Y and yoff to X.
			double xoff = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
			double yoff = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
			for (int i = 0; i < 4; i++)
			{
				// Removes the horizontal origin, then mirrors Y so the bottom-up PDF axis becomes
				// top-down; e.g. Height 792, xoff 0 and y 700 give 92.
				c[i].X -= yoff;
				// 95506: wrong rotation
				c[i].Y = this.Height + xoff - c[i].Y;
			}
			Bitmap imagebmp;
			if (Tag != null)
			{
				imagebmp = Tag as Bitmap;
			}
			else if (((PDFRenderingSnapshot)current).isformimage)
			{
				imagebmp = current.formimage;
			}
			else
			{
				PDFObject imageObj = current.GetImageObject(doc);
				Bitmap bmp = null;
				try
				{
					if (((PDFRenderingSnapshot)current).IsImageInline)
					{
						// Inline images are cached under the first four bytes of the MD5 of their
						// raw data read as an int. The cache keeps its own copy and each use gets
						// another copy, so disposing the drawn bitmap leaves the cached one
						// intact.
						var MD5Hash = new System.Security.Cryptography.MD5CryptoServiceProvider();
						var keyString = BitConverter.ToInt32(MD5Hash.ComputeHash(imageObj.Data), 0);
						Bitmap clone = (Bitmap)inlineImages[keyString];
						if (clone != null)
							bmp = new Bitmap((System.Drawing.Image)clone);
						else
						{
							bmp = PDFImageDecoder.ImageDecode(imageObj, doc);
							inlineImages[keyString] = new Bitmap((System.Drawing.Image)bmp);
						}
					}
					else
						bmp = PDFImageDecoder.ImageDecode(imageObj, doc);
					// An undecodable image draws nothing.
					if (bmp == null)
						return;
					PDFImageDecoder.DoMasks(imageObj.Dictionary, doc, ref bmp, current);
					imagebmp = bmp;
				}
				catch (System.Exception ex)
				{
					// Any decode or mask failure is rethrown as ImageFormatException with the
					// original as inner exception.
					throw new ImageFormatException(ex.Message, ex);
				}
			}
			// Culling in page units before pixel scaling: the image is skipped when its three
			// drawing corners all lie beyond the same page edge.
			if ((c[0].X < 0 && c[1].X < 0 && c[3].X < 0) ||
				(c[0].X > Width && c[1].X > Width && c[3].X > Width) ||
				(c[0].Y < 0 && c[1].Y < 0 && c[3].Y < 0) ||
				(c[0].Y > Height && c[1].Y > Height && c[3].Y > Height))
				return;

			for (int i = 0; i < 4; i++)
			{
				c[i].X = PDFUtils.PDFCoordinateRound(c[i].X * coordinatescalex);
				// ExtraOffset is added after scaling, so it is in pixels, not page units.
				c[i].Y = PDFUtils.PDFCoordinateRound(c[i].Y * coordinatescaley + ExtraOffset);
			}
			if (!fitIntoGivenRectangle)
			{
				try
				{
					// GDI+ drawing failures are ignored so one bad image does not stop the canvas.
					g.DrawImage(imagebmp, new PointF[] { c[0].GetPointF(), c[1].GetPointF(), c[3].GetPointF() });
				}
				catch (System.Exception) { }
			}else
				g.DrawImage(imagebmp, rectToFitInto);
			PDFUtils.DisposeBitmap(ref imagebmp);
		}

		private string makeImageHTML(PDFRenderingSnapshot imageSnap, object Tag)
		{
			return makeImageHTML(imageSnap, Tag, "");
		}

		/// <summary>
		/// Builds an absolutely positioned div wrapping an img. Vector images take position and
		/// size from the Tag written by writeVectorAsImageToFile; raster images take size from the
		/// matrix scales and position from its translation plus per-angle corrections so the div's
		/// top-left sits on the image's visual corner. Only inline images also get CSS rotate/flip
		/// transforms. savedimagefilename passes the exact path writeImageToFile returned.
		/// </summary>
		private string makeImageHTML(PDFRenderingSnapshot imageSnap, object Tag, string savedimagefilename)
		{
			PDFMatrix m = imageSnap.Start.newCopy();
			int imageID = imageSnap.IsImageInline ? imageSnap.OriginalIndex : imageSnap.ImageID;
			m[2][0] += Shiftx;
			m[2][1] += Shifty;
			string filename = "";
			// Pixel size from matrix scale, at least 1; e.g. VScale 100 at scale 1.5 gives 150.
			int height = Math.Max(1, PDFUtils.PDFCoordinateRound(m.VScale * coordinatescaley));
			int width = Math.Max(1, PDFUtils.PDFCoordinateRound(m.HScale * coordinatescalex));
			int top = 0;
			int left = 0;
			int rotation = 0;
			double teta = 0.0;
			bool flipX = false;
			bool flipY = false;
			double shiftLeft = 0.0;
			double shiftTop = 0.0;
			double xoff = 0.0;
			double yoff = 0.0;

			if (imageSnap.IsVector)
			{
				try
				{
					// Any Tag that is not the {string, Point, Size} array makes the method return
					// an HTML comment instead of markup.
					object[] info = (object[])Tag;
					filename = (string)info[0];
					Point cropPoint = (Point)info[1];
					left = cropPoint.X;
					top = cropPoint.Y;
					m[2][0] = left + Shiftx;
					m[2][1] = top + Shifty;
					Size size = (Size)info[2];
					height = size.Height;
					width = size.Width;
				}
				catch
				{
					return "<!-- error converting vector to image for HTML -->";
				}
			}
			else
			{
				if (savedimagefilename == "")
				{
					// Without a saved name, the path is rebuilt with the same pattern
					// writeImageToFile starts from, before any collision renumbering.
					filename = PDFUtils.PrepareFileName(doc.filename) + ".images" + "\\" + PageNumber + "i" + imageID + "." +
						System.Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
				}
				else
				{
					filename = savedimagefilename;
				}
				// Whole-degree rotation from the matrix, converted to radians for the trigonometry
				// below.
				rotation = m.RotationAnglei;
				teta = rotation * Math.PI / 180;
				flipX = m.FlipX;
				flipY = m.FlipY;
				shiftLeft = 0.0;
				// A PDF image is anchored at its bottom-left corner, so by default the CSS top
				// moves up by the image height; e.g. Height 792, scale 1, translation y 100 and
				// height 150 give top 792-100-150 = 542.
				shiftTop = -1.0 * height;
				if (rotation == 0)
				{
					if (flipX)
						shiftLeft -= width;
					if (flipY)
						shiftTop = 0.0;
				}
				else if (rotation >= 0 && rotation <= 90)
				{
					// Rotation 0 is handled above, so this covers 1 to 90 degrees; at 90 the
					// cosine is 0 and no upward shift is applied.
					shiftTop = -1.0 * height * Math.Cos(teta);
				}
				else if (rotation < 0 && rotation >= -90)
				{
					// Example at -90 degrees: sin is -1 and cos 0, so shiftLeft is -height and
					// shiftTop is -width; a vertical flip adds nothing because its term uses cos.
					shiftLeft = height * Math.Sin(teta);
					shiftTop = -1.0 * height * Math.Cos(teta) + width * Math.Sin(teta);
					if (flipY)
						shiftLeft -= width * Math.Cos(teta);
				}
				if (rotation < -90 && rotation >= -180)
				{
					// Works with the angle folded back by 180; at -180, teta2 is 0, so shiftTop is
					// 0 and shiftLeft is -width, which a vertical flip cancels to 0 and a
					// horizontal flip offsets in top by height.
					double teta2 = (180 + rotation) * Math.PI / 180;
					shiftTop = -1.0 * width * Math.Sin(teta2);
					shiftLeft = -1.0 * width * Math.Cos(teta2) - height * Math.Sin(teta2);
					if (flipY)
						shiftLeft += width * Math.Cos(teta2) + height * Math.Sin(teta2);
					if (flipX)
						shiftTop += height * Math.Cos(teta2) - width * Math.Sin(teta2);
				}
				if (rotation < -180 && rotation >= -270)
				{
					// Folds by 270; at -270 both shifts come out 0, and angles above 90 match no
					// branch and keep the defaults of 0 and -height.
					double teta2 = (270 + rotation) * Math.PI / 180;
					shiftLeft = -1.0 * width * Math.Sin(teta2);
					shiftTop = 0.0;
				}
				// Same crop-box origin offsets as DrawImage, so file placement and canvas drawing
				// agree.
				xoff = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
				yoff = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
			}

			int zIndex = Z_INDEX_IMAGES;
			if (imageSnap.IsVector)
			{
				top = PDFUtils.PDFCoordinateRound(top + ExtraOffset);
				left = PDFUtils.PDFCoordinateRound(left);
				zIndex = Z_INDEX_VECTOR;
			}
			else
			{
				// Raster position: page Y is flipped against Height after removing the origin,
				// then scaled; the rotation shifts are already pixels and are added after scaling.
				top = PDFUtils.PDFCoordinateRound(coordinatescaley * (Height - (m[2][1] - xoff)) + shiftTop + ExtraOffset);
				left = PDFUtils.PDFCoordinateRound(coordinatescalex * (m[2][0] - yoff) + shiftLeft);
			}

			string output = "<div style=\"z-index:" + zIndex + ";position:absolute;left:" + left + "px;top:" + top + "px;";
			// Only inline images carry CSS transforms; XObject images are placed unrotated at the
			// corrected corner.
			if (imageSnap.IsImageInline)
			{
				if (rotation == 0)
				{
					if (flipX || flipY)
					{
						// At rotation 0 a flip mirrors around the left edge, so translate first
						// moves the box by its width (e.g. 200px for flipX) to keep it in place;
						// the filter line repeats the flips for legacy Internet Explorer.
						string translate = flipX ? width + "px, " : "0px, ";
						if (flipY)
							translate += (-1 * height) + "px";
						else
							translate += "0px";
						string flips = (flipX ? " scaleX(-1)" : "") + (flipY ? " scaleY(-1)" : "");
						output += "transform-origin:left 0px 0px;transform:translate(" + translate + ")" + flips + ";";
						output += "-webkit-transform-origin:0px 0px;-webkit-transform:translate(" + translate + ")" + flips + ";";
						output += "-moz-transform-origin:0px 0px;-moz-transform:translate(" + translate + ")" + flips + ";";
						output += "-o-transform-origin:left 0%;-o-transform:translate(" + translate + ")" + flips + ";";
						output += "filter:" + (flipY ? " FlipV" : "") + (flipX ? " FlipH" : "") + ";";
					}
				}
				else
				{
					// mtop and mleft become the translate applied after the rotation; the first
					// translate value written is mtop and the second mleft.
					double mleft = 0.0, mtop = 0.0;
					if (rotation > 0 && rotation <= 90)
					{
						double dw3 = height * Math.Sin(teta);
						mleft = -1.0 * dw3 * Math.Sin(teta);
						mtop = dw3 * Math.Cos(teta);
					}
					if (rotation < 0 && rotation >= -90)
					{
						double dw3 = -1.0 * width * Math.Sin(teta);
						mtop = dw3 * Math.Sin(teta);
						mleft = dw3 * Math.Cos(teta);
						if (flipY)
							mtop += width * Math.Cos(teta);
					}
					if (rotation < -90 && rotation >= -180)
					{
						double teta2 = (180 + rotation) * Math.PI / 180;
						double dw = height * Math.Cos(teta2) + width * Math.Sin(teta2);
						double dw3 = width * Math.Cos(teta2);
						if (flipY)
							dw3 -= width * Math.Cos(teta2) + height * Math.Sin(teta2);
						if (flipX)
							dw -= height * Math.Cos(teta2) - width * Math.Sin(teta2);
						mtop = -1.0 * dw3 * Math.Cos(teta2);
						mleft = dw3 * Math.Sin(teta2);
						mleft += -1.0 * dw * Math.Sin(Math.PI / 2 - teta2);
						mtop += -1.0 * dw * Math.Cos(Math.PI / 2 - teta2);
					}
					if (rotation < -180 && rotation >= -270)
					{
						double teta2 = (270 + rotation) * Math.PI / 180;
						double dh3 = height * Math.Sin(teta2);
						double dw3 = width * Math.Sin(teta2) + height * Math.Cos(teta2);
						mtop = -1.0 * dw3 * Math.Sin(teta2);
						mleft = -1.0 * dw3 * Math.Cos(teta2);
						mtop += dh3 * Math.Cos(teta2);
						mleft += -1.0 * dh3 * Math.Sin(teta2);
					}
					string transform = ((int)Math.Round(mtop, 0)) + "px, " + ((int)Math.Round(mleft, 0)) + "px";
					string rotate = "rotate(" + rotation + "deg) translate(" + transform + ")";
					// In the rotated case flipY writes scaleX(-1) and flipX writes scaleY(-1), the
					// reverse of the unrotated case.
					string flips = (flipY ? " scaleX(-1)" : "") + (flipX ? " scaleY(-1)" : "");
					string temp = "transform-origin:left 0px 0px;transform:" + rotate + flips + ";";
					temp += "-webkit-transform-origin:0px 0px;-webkit-transform:" + rotate + flips + ";";
					temp += "-moz-transform-origin:0px 0px;-moz-transform:" + rotate + flips + ";";
					temp += "-o-transform-origin:left 0%;-o-transform:" + rotate + flips + ";";

					// The matrix filter gets cos, -sin, sin, cos rounded to 12 places so values
					// like cos 90 degrees print as 0 instead of a tiny exponent; the invariant
					// culture keeps a dot as decimal separator.
					double Ma1 = Math.Round(Math.Cos(teta), 12);
					double Ma2 = -1 * Math.Round(Math.Sin(teta), 12);
					double Mb1 = Math.Round(Math.Sin(teta), 12);
					double Mb2 = Math.Round(Math.Cos(teta), 12);
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
					temp += "filter:progid:DXImageTransform.Microsoft.Matrix(M11='" + Ma1.ToString(ci) + "', M12='" + Ma2.ToString(ci) + "', M21='" + Mb1.ToString(ci) + "', M22='" + Mb2.ToString(ci) + "', sizingMethod='auto expand')";
					temp += (flipX ? " FlipV" : "") + (flipY ? " FlipH" : "") + ";";
					output += temp;
				}
			}
			// EscapeUriString percent-encodes the path, then encoded backslashes are turned back
			// into backslashes so Windows separators survive; alt is the bare file name.
			output += "\"><img width=\"" + width + "\" height=\"" + height + "\" src=\"" +
				Uri.EscapeUriString(filename).Replace("%5C", "\\") + "\" alt=\"" +
				Path.GetFileName(filename) + "\"";
			output += "/></div>";
			return output + "\r\n";
		}

		/// <summary>
		/// Controls are emitted before annotations; nothing is emitted when ExtractAnnotations is
		/// off, whatever the control flags say.
		/// </summary>
		protected override string ParseAnnotations()
		{
			if (!ExtractAnnotations)
			{
				return "";
			}
			return ParseControlCSS() + ParseAnnotationCSS();
		}

		/// <summary>
		/// Renders an annotation's normal appearance stream as positioned HTML. /AP may be inline
		/// or a reference, /N is read as "id gen R", and the form's BBox corner plus the passed
		/// offsets become the start translation. Resources, matrix, fonts and colour spaces are
		/// loaded, the stream is parsed into snapshots, and each becomes a div on the annotation
		/// layer holding its text or, for a raster image not yet extracted, an img.
		/// </summary>
		private string getAPNormalView(PDFDictionary annot, double extray, double extrax)
		{
			string output = "";
			string apRef = annot["/AP"];
			PDFDictionary form = null;
			if (PDFUtils.StartsWith(apRef, "<<"))
			{
				form = new PDFDictionary(apRef);
			}
			else
			{
				form = doc.getDictionaryFromID(PDFUtils.IntParseFast(apRef.Split(' ')[0]));
			}
			apRef = form["/N"];
			form = doc.getDictionaryFromID(PDFUtils.IntParseFast(apRef.Split(' ')[0]));

			string bbox = form["/BBox"];
			// BBox arrives as "[a b c d]": brackets are stripped and repeated spaces collapsed so
			// Split yields the four numbers.
			bbox = bbox.Substring(1, bbox.Length - 2).Trim();
			while (bbox.IndexOf("  ") > -1)
			{
				bbox = bbox.Replace("  ", " ");
			}
			string[] rect = bbox.Split(' ');
			double x = PDFUtils.FloatParse(rect[0]) + extrax;
			double y = PDFUtils.FloatParse(rect[1]) + extray;

			PDFContentStreamParser contentStreamParser = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
			// Fonts and, further down, colour spaces fall back to the page dictionary when the
			// form has none of its own.
			List<PDFFont> fonts = PDFContentStreamParser.getFonts(form, ref doc, unknownchar);
			if (fonts == null)
			{
				fonts = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
			}
			PDFRenderingContext context = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);
			PDFMatrix m = new PDFMatrix();
			m[2][0] = x;
			m[2][1] = y;
			context.setCM(m);

			if (form["/Resources"] != null)
			{
				string resources = form["/Resources"];
				PDFDictionary resourcesDict = null;
				int resourcesID = 0;
				// A three-token "id gen R" value is an indirect reference; anything else is parsed
				// as an inline dictionary.
				if (resources.Split(' ').Length == 3 && PDFUtils.TryIntParseFast(resources.Split(' ')[0], ref resourcesID))
				{
					resourcesDict = doc.getDictionaryFromID(resourcesID);
				}
				else
				{
					resourcesDict = new PDFDictionary(form["/Resources"]);
				}
				if (resourcesDict["/ExtGState"] != null)
				{
					context.graphicsstates = PDFUtils.nameList(resourcesDict["/ExtGState"], ref doc);
				}
				if (resourcesDict["/Pattern"] != null)
				{
					context.patterns = PDFUtils.nameList(resourcesDict["/Pattern"], ref doc);
				}
				if (resourcesDict["/Shading"] != null)
				{
					context.shadings = PDFUtils.nameList(resourcesDict["/Shading"], ref doc);
				}
			}
			if (form["/Matrix"] != null)
			{
				string matrix = form["/Matrix"];
				// The form matrix "[a b c d e f]" is run through the context as an "a b c d e f
				// cm" operator so it multiplies onto the translation set above.
				matrix = matrix.Substring(1, matrix.Length - 2).Trim();
				matrix += " cm";
				context.ExecuteCommand(matrix, false);
			}

			List<PDFObject> formList;
			List<PDFObject> imageList;
			List<string> colorspaces = PDFContentStreamParser.getColorspaces(form, doc);
			if (colorspaces == null)
			{
				colorspaces = PDFContentStreamParser.getColorspaces(dict, doc);
			}
			PDFContentStreamParser.buildimageformList(ref form, ref doc, out imageList, out formList);

			// The appearance stream object is fetched again by the /N id to read its decoded
			// bytes.
			PDFObject stream = doc.getObjectFromID(PDFUtils.IntParseFast(apRef.Split(' ')[0]));
			MemoryStream ms = new MemoryStream(PDFObjectDecoder.ByteDecoder(stream, doc));
			List<PDFRenderingSnapshot> snapshots = contentStreamParser.parse(ref ms, ref fonts, ref context, ref formList, ref imageList, ref colorspaces, ref doc, true, null);
			ms.Close();
			formList.Clear();
			imageList.Clear();
			fonts.Clear();

			PDFRenderingSnapshot lastVector = null;
			Bitmap vectorCanvas = null;
			foreach (PDFRenderingSnapshot snap in snapshots)
			{
				// Vector paths are not emitted here; only text and raster image snapshots produce
				// output.
				if (snap.IsImage && snap.ImageID == -1)
				{
					continue;
				}
				string fontCSS = "";
				if (snap.Font != null)
				{
					fontCSS = getHTMLFontCSS(snap.Font);
				}
				output += "<div id=\"object" + stream.Id + "\"style=\"" +
					getFontColorCSS(snap) +
					getFontRotation(snap.Start, snap, snap.End, false) +
					"position:absolute;z-index:" + Z_INDEX_ANNOTATION.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
					getCoords(snap.End, snap, snap.Start) +
					getFontSizeCSS(snap) +
					fontCSS +
					getFontColorCSS(snap) + "\">";
				if (snap.IsImage)
				{
					// An image is written only if its id is not yet recorded (by ParseCSS or an
					// earlier annotation) and the file write returned a path; the id is recorded
					// before the markup is built.
					if ((snap.IsImageInline && !ExtractedImagesInline.Contains(snap.OriginalIndex) || !snap.IsImageInline && !ExtractedImages.Contains(snap.ImageID)) &&
						writeImageToFile(snap, ref vectorCanvas, ref lastVector) != "")
					{
						if (snap.IsImageInline)
							ExtractedImagesInline.Add(snap.OriginalIndex);
						else
							ExtractedImages.Add(snap.ImageID);
						snap.Content = makeImageHTML(snap, snap.Tag);
						output += snap.Content;
					}
				}
				else if (lastVector != null && imagetype == PDFUtils.ImageType.png)
				{
					lastVector.Tag = null;
					bool copasetic = writeVectorAsImageToFile(null, false, ref lastVector.Tag, lastVector.OriginalIndex, ref vectorCanvas);
					if (copasetic)
					{
						lastVector.Content = makeImageHTML(lastVector, lastVector.Tag);
						output += lastVector.Content;
					}
					lastVector = null;
				}
				else
				{
					// Low control characters are replaced before HTML-encoding the text.
					snap.Content = PDFUtils.replaceLowOrderASCII(snap.Content);
					output += PDFUtils.ToHTMLUnicode(snap.Content);
				}
				output += "</div>\r\n";
			}
			if (lastVector != null)
			{
				lastVector.Tag = null;
				bool copasetic = writeVectorAsImageToFile(null, false, ref lastVector.Tag, lastVector.OriginalIndex, ref vectorCanvas);
				if (copasetic)
				{
					lastVector.Content = makeImageHTML(lastVector, lastVector.Tag);
					output += lastVector.Content;
				}
			}
			PDFUtils.DisposeBitmap(ref vectorCanvas);
			return output;
		}

		/// <summary>
		/// Walks the page annotations in order. A /Stamp becomes an empty titled div over its rect
		/// plus its rendered appearance; markup subtypes from /Text to /StrikeOut become an
		/// "Annotation" link that reveals a hidden pop-up div; a /Link with a URI action and no
		/// /Dest becomes a clickable transparent div. Other subtypes produce nothing.
		/// </summary>
		private string ParseAnnotationCSS()
		{
			string output = "";
			if (annots == null) return output;

			foreach (PDFDictionary annot in annots)
			{
				#region /Stamp
				if (annot.IsSubtype("/Stamp"))
				{
					if (!(ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions))
					{
						continue;
					}

					// /Rect is "[x1 y1 x2 y2]" in either corner order; the branches below pick the
					// lower-left corner minus the crop origin and a positive pixel size, e.g. [100
					// 700 50 650] at scale 1 with origin 0 gives px 50, py 650, pw 50, ph 50.
					string temp = annot["/Rect"];
					temp = temp.Substring(1, temp.Length - 2).Trim();
					
					// fix bad formated values in PDF Dictionary
					while (temp.IndexOf("  ") > -1)
					{
						temp = temp.Replace("  ", " ");
					}
					string[] rect = temp.Split(' ');
					double px = 0;
					double py = 0;
					int pw = 0, ph = 0;

					if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
					{
						px = PDFUtils.FloatParse(rect[0]) - boundingx0;
						pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
					}
					else
					{
						px = PDFUtils.FloatParse(rect[2]) - boundingx0;
						pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
					}
					if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
					{
						py = PDFUtils.FloatParse(rect[1]) - boundingy0;
						ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
					}
					else
					{
						py = PDFUtils.FloatParse(rect[3]) - boundingy0;
						ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
					}

					// With auto-rotation the corner is moved into the rotated page's coordinates
					// before the Y flip.
					if (autoRotate)
					{
						PDFMatrix ____m11 = new PDFMatrix();
						____m11[2][0] = px;
						____m11[2][1] = py;
						____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
						px = ____m11[2][0];
						py = ____m11[2][1];
					}

					// 95506: wrong rotation
					py = Height - py;

					// fix Rotation
					int rotation = AutoRotateAngle;
					// Angles above 90 are brought below by 360 (180 to -180, 270 to -90), the
					// range the adjust and rotation branches handle.
					if (rotation > 90)
					{
						rotation -= 360;
					}
					// Per-rotation pixel corrections from adjustX and adjustY are added after
					// scaling the position.
					double adjx = adjustX(rotation, pw, ph);
					double adjy = adjustY(rotation, pw, ph);

					// (10/2&2011) added +Shiftx and +Shifty
					int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
					int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);

					// The stamp div sits one above the annotation layer; its tooltip is /T and
					// /Contents joined by a carriage return, both HTML-encoded.
					output += "<div style=\"position:absolute;z-index:" + (Z_INDEX_ANNOTATION + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
						getRotationCSS(AutoRotateAngle, pw, ph) +
						"left:" + roundedX + "px;" +
						"top:" + roundedY + "px;" +
						"width:" + pw + "px;" +
						"height:" + ph + "px;\"";
					output += " title=\"" +
						encodeHtml(doc.StringReader(annot["/T"])) +
						"\r" +
						encodeHtml(doc.StringReader(annot["/Contents"])) +
						"\"></div>";

					// parse AP/N 
					if (annot["/AP"] != null)
					{
						// The appearance is offset by the first corner exactly as stored in /Rect,
						// not the normalized or origin-adjusted one, passed as (y, x).
						px = PDFUtils.FloatParse(rect[0]);
						py = PDFUtils.FloatParse(rect[1]);
						output += getAPNormalView(annot, py, px);
					}
				}
				#endregion
				#region /Text
				else if (annot.IsSubtype("/Text") ||
					annot.IsSubtype("/Line") ||
					annot.IsSubtype("/Square") || annot.IsSubtype("/Circle") ||
					annot.IsSubtype("/Polygon") || annot.IsSubtype("/PolyLine") ||
					annot.IsSubtype("/Highlight") || annot.IsSubtype("/Underline") || annot.IsSubtype("/Squiggly") || annot.IsSubtype("/StrikeOut"))
				{
					if (!(ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions))
					{
						continue;
					}

					string temp = annot["/Rect"];
					temp = temp.Substring(1, temp.Length - 2).Trim();
					
					//fix bad formatted values in PDF Dictionary
					while (temp.IndexOf("  ") > -1)
					{
						temp = temp.Replace("  ", " ");
					}
					string[] rect = temp.Split(' ');
					double px = 0;
					double py = 0;
					int pw = 0, ph = 0;
					
					// Unlike the other blocks, px here takes the right edge of the rect; after
					// subtracting 200 the pop-up's left is the right edge minus 200, e.g. edge 500
					// at scale 1 gives pop-up left 300, 197 wide, and the link at 430.
					if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
					{
						px = PDFUtils.FloatParse(rect[2]) - boundingx0;
						pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
					}
					else
					{
						px = PDFUtils.FloatParse(rect[0]) - boundingx0;
						pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
					}
					if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
					{
						py = PDFUtils.FloatParse(rect[1]) - boundingy0;
						ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
					}
					else
					{
						py = PDFUtils.FloatParse(rect[3]) - boundingy0;
						ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
					}
					
					if (autoRotate)
					{
						PDFMatrix ____m11 = new PDFMatrix();
						____m11[2][0] = px;
						____m11[2][1] = py;
						____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
						px = ____m11[2][0];
						py = ____m11[2][1];
					}
					px -= 200;

					// 95506: wrong rotation for Text Annotations
					py = Height - py;

					// fix Rotation
					int rotation = AutoRotateAngle;
					if (rotation > 90)
					{
						rotation -= 360;
					}
					double adjx = adjustX(rotation, pw, ph);
					double adjy = adjustY(rotation, pw, ph);

					int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
					int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);
					// Contents and title are HTML-encoded; all three newline styles become "<br
					// />" so the pop-up keeps line breaks.
					string contents = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/Contents"]));
					string title = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/T"]));
					// The pop-up id is "annot" plus the /MyAdictId value, which ties the link's
					// onclick to its pop-up.
					string annot_id = "annot" + annot["/MyAdictId"];
					contents = contents.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />");
					// The visible link sits 130 pixels right of the pop-up's left edge and shows
					// the pop-up on click; the pop-up's title link hides it again.
					output += "<div style=\"z-index:" + (Z_INDEX_ANNOTATION + 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";position:absolute;left:" + (roundedX + 130) + "px;top:" + roundedY + "px;\">";
					output += "<a href=\"#\" onclick=\"document.getElementById";
					output += "('" + annot_id + "')";
					output += ".style.visibility='visible';return false;\">";
					output += "Annotation";
					output += "</a></div>";

					output += "<div id=\"" + annot_id + "\"";
					output += " style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;z-index:" + (Z_INDEX_ANNOTATION + 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";position:absolute;left:" + roundedX + "px;top:" + roundedY + "px;width:197px;height:240;\">";
					output += "<a href=\"#\" onclick=\"document.getElementById";
					output += "('" + annot_id + "')";
					output += ".style.visibility='hidden';return false;\">";
					output += title + "</a>";
					output += "<br /><hr /><br />";
					output += contents;
					output += "</div>";
				}
				#endregion
				#region /Link
				else if (annot.IsSubtype("/Link") && annot["/Dest"] == null &&
						 annot["/A"] != null && ExtractLinkAnnotations)
				{
					// /A may be an inline dictionary or an indirect reference resolved by the
					// object id before the first space.
					string linkID = annot["/A"];
					PDFDictionary link = null;
					if (linkID.StartsWith("<<"))
					{
						link = new PDFDictionary(linkID);
					}
					else
					{
						link = doc.getDictionaryFromID(
							PDFUtils.IntParseFast(linkID.Split(' ')[0])
							);
					}
					// Only actions with /URI produce a link; other action types on a link produce
					// nothing.
					if (link["/URI"] != null)
					{
						string temp = annot["/Rect"];
						temp = temp.Substring(1, temp.Length - 2).Trim();
	
						// fix bad formatted values in PDF Dictionary
						while (temp.IndexOf("  ") > -1)
						{
							temp = temp.Replace("  ", " ");
						}
						string[] rect = temp.Split(' ');
						double px = 0;
						double py = 0;
						int pw = 0, ph = 0;

						if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
						{
							px = PDFUtils.FloatParse(rect[0]) - boundingx0;
							pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
						}
						else
						{
							px = PDFUtils.FloatParse(rect[2]) - boundingx0;
							pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
						}
						if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
						{
							py = PDFUtils.FloatParse(rect[1]) - boundingy0;
							ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
						}
						else
						{
							py = PDFUtils.FloatParse(rect[3]) - boundingy0;
							ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
						}

						if (autoRotate)
						{
							PDFMatrix ____m11 = new PDFMatrix();
							____m11[2][0] = px;
							____m11[2][1] = py;
							____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
							px = ____m11[2][0];
							py = ____m11[2][1];
						}

						// 95506: wrong rotation for Links
						py = Height - py;

						// fix Rotation
						int rotation = AutoRotateAngle;
						if (rotation > 90)
						{
							rotation -= 360;
						}
						double adjx = adjustX(rotation, pw, ph);
						double adjy = adjustY(rotation, pw, ph);

						int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
						int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);
						output += "<div style=\"position:absolute;z-index:" + Z_INDEX_ANNOTATION.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
							getRotationCSS(AutoRotateAngle, pw, ph) +
							"left:" + roundedX + "px;" +
							"top:" + roundedY + "px;" +
							"width:" + pw + "px;" +
							"height:" + ph + "px;\"";
						// The URI is HTML-encoded for the title. The onclick is left out for
						// javascript:, vbscript: and data: schemes, and otherwise the URI is
						// escaped for a single-quoted script string inside the double-quoted
						// attribute.
						string linkUri = doc.StringReader(link["/URI"]);
						output += " title=\"" +
							PDFUtils.ToHTMLUnicode(linkUri) + "\"" +
							(isScriptUri(linkUri) ? "" : " onclick=\"document.location='" + encodeJavaScriptString(linkUri) + "';\"") +
							"></div>";
					}
				}
				#endregion
				// A CRLF is added after each annotation whenever the accumulated output does not
				// already end with one.
				if (output.Length > 0 && !PDFUtils.EndsWithCRLF(output))
				{
					output += "\r\n";
				}
			}
			return output;
		}

		/// <summary>
		/// Emits HTML for /Widget annotations only. With /FT on the widget, /Ch gives a select, /Tx
		/// gives nothing, and /Btn with flag bit 65536 set gives a button input. Without /FT the
		/// /Parent field decides: parent /FT /Tx gives a textarea or span, and parent flag bit
		/// 32768 gives a radio input.
		/// </summary>
		private string ParseControlCSS()
		{
			string output = "";
			if (annots == null) return output;

			foreach (PDFDictionary annot in annots)
			{
				if (!annot.IsSubtype("/Widget"))
				{
					continue;
				}

				if (annot["/FT"] != null)
				{
					if (annot["/FT"] == "/Ch")
					{
						#region Combobox
						// /Opt is read with a small scanner: text between '(' and the next
						// unescaped ')' becomes one option, and a backslash keeps itself plus the
						// next character, so "[(A)(B\)c)]" yields "A" and "B\)c".
						List<string> B = new List<string>();
						if (annot["/Opt"] != null)
						{
							string opts = annot["/Opt"];
							// A value not starting with '[' is taken as an indirect reference and
							// expanded to its array text.
							if (!PDFUtils.StartsWith(opts, '['))
							{
								opts = doc.ExpandObject(PDFUtils.IntParseFast(
									opts.Split(' ')[0]
									));
							}
							bool newOpt = false;
							string opt = "";
							for (int j = 0; j < opts.Length; j++)
							{
								char ch = opts[j];
								if (!newOpt && ch == '(')
								{
									newOpt = true;
								}
								else if (newOpt)
								{
									if (ch == ')')
									{
										B.Add(opt);
										opt = "";
										newOpt = false;
									}
									else if (ch == '\\')
									{
										opt += ch;
										opt += opts[j + 1];
										j++;
									}
									else
									{
										opt += ch;
									}
								}
							}
						}
						string[] C = new string[B.Count];

						for (int k = 0; k < B.Count; k++)
						{
							// Each option is wrapped back in parentheses so StringReader decodes
							// it as a PDF literal string, escapes included.
							C[k] = doc.StringReader("(" + B[k] + ")");
						}
						if (ExtractComboboxValues || ExtractCombobox || ExtractComboboxActions)
						{
							string temp = annot["/Rect"];
							temp = temp.Substring(1, temp.Length - 2).Trim();

							// fix bad formatted values in PDF Dictionary
							while (temp.IndexOf("  ") > -1)
							{
								temp = temp.Replace("  ", " ");
							}
							string[] rect = temp.Split(' ');
							double px = 0;
							double py = 0;
							int pw = 0, ph = 0;

							if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
							{
								px = PDFUtils.FloatParse(rect[0]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
							}
							else
							{
								px = PDFUtils.FloatParse(rect[2]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
							}
							if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
							{
								py = PDFUtils.FloatParse(rect[1]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
							}
							else
							{
								py = PDFUtils.FloatParse(rect[3]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
							}

							if (autoRotate)
							{
								PDFMatrix ____m11 = new PDFMatrix();
								____m11[2][0] = px;
								____m11[2][1] = py;
								____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
								px = ____m11[2][0];
								py = ____m11[2][1];
							}
							// 95506: wrong rotation
							py = Height - py;

							// fix Rotation
							int rotation = AutoRotateAngle;
							if (rotation > 90)
							{
								rotation -= 360;
							}
							double adjx = adjustX(rotation, pw, ph);
							double adjy = adjustY(rotation, pw, ph);

							// (10/2&2011) added +Shiftx and +Shifty
							int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
							int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);
							// Font size is the box height minus 5, but once it exceeds 12 times
							// fontscale it drops to 10 times fontscale; at fontscale 1, heights 16
							// and 17 give 11 and 12, while 18 gives 10.
							int fs = ph - 5;
							if (fs > (int)(12 * this.fontscale))
								fs = (int)(10 * this.fontscale);
							output += "<select style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
								"font-size:" + fs + "px;" + // 1/16/2012
								getRotationCSS(AutoRotateAngle, pw, ph);
							output +=
								"left:" + roundedX + "px;" +
								"top:" + roundedY + "px;" +
								"font-size:" + fs + "px;" + // 1/16/2012
								"width:" + pw + "px;" +
								"height:" + ph + "px;\"" +
								" name=\"" + encodeHtml(doc.StringReader(annot["/T"])) + "\">\r\n";
							// /V overrides /DV when both exist; the chosen text is HTML-encoded.
							string SelectedItem = "";
							if (annot["/DV"] != null)
							{
								SelectedItem = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/DV"]));
							}
							if (annot["/V"] != null)
							{
								SelectedItem = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/V"]));
							}
							// /I holds zero-based selected indices; when present it decides
							// selection by position, otherwise options are matched by text against
							// the /V or /DV value.
							List<int> I = new List<int>();
							if (annot["/I"] != null)
							{
								string idxs = annot["/I"];
								if (!PDFUtils.StartsWith(idxs, '['))
								{
									idxs = doc.ExpandObject(PDFUtils.IntParseFast(
										idxs.Split(' ')[0]
										));
								}
								// Brackets are stripped and spaces collapsed so each token parses
								// as one index.
								idxs = idxs.Substring(1, idxs.Length - 2).Trim();
								while (idxs.IndexOf("  ") > -1)
								{
									idxs = idxs.Replace("  ", " ");
								}
								foreach (string i in idxs.Split(' '))
								{
									I.Add(PDFUtils.IntParseFast(i));
								}
							}

							if (I.Count > 0)
							{
								int e = 0;
								foreach (string c in C)
								{
									// 1/16/2012
									output += "  <option style=\"font-size:" + fs + "px;\"";
									// add selected option
									if (I.Contains(e))
									{
										output += " selected";
									}
									output += " value=\"" + encodeHtml(c) + "\">" + encodeHtml(c) + "</option>\r\n";
									e++;
								}
							}
							else
							{
								foreach (string c in C)
								{
									// 1/16/2012
									output += "  <option style=\"font-size:" + fs + "px;\"";
									// add selected option
									if (c == SelectedItem)
									{
										output += " selected";
									}
									output += " value=\"" + encodeHtml(c) + "\">" + encodeHtml(c) + "</option>\r\n";
								}
							}
							// Closes the select element.
							output += "</select>\r\n";
						}
						#endregion
					}
					else if (annot["/FT"] == "/Tx")
					{
						// need parent object to know it is a Text object
					}
					else if (annot["/FT"] == "/Btn" &&
						annot["/Ff"] != null &&
						(PDFUtils.IntParseFast(annot["/Ff"]) & 65536) != 0
						)
					{
						#region Button

						// /MK is parsed as an inline dictionary; its /CA caption becomes the
						// button's value.
						PDFDictionary mk = null;
						if (annot["/MK"] != null)
						{
							mk = new PDFDictionary(annot["/MK"]);
						}
						if (ExtractButtons || ExtractButtonValues || ExtractButtonActions)
						{
							string temp = annot["/Rect"];
							temp = temp.Substring(1, temp.Length - 2).Trim();

							// fix bad formatted values in PDF Dictionary
							while (temp.IndexOf("  ") > -1)
							{
								temp = temp.Replace("  ", " ");
							}
							string[] rect = temp.Split(' ');
							double px = 0;
							double py = 0;
							int pw = 0, ph = 0;

							if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
							{
								px = PDFUtils.FloatParse(rect[0]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
							}
							else
							{
								px = PDFUtils.FloatParse(rect[2]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
							}
							if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
							{
								py = PDFUtils.FloatParse(rect[1]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
							}
							else
							{
								py = PDFUtils.FloatParse(rect[3]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
							}

							if (autoRotate)
							{
								PDFMatrix ____m11 = new PDFMatrix();
								____m11[2][0] = px;
								____m11[2][1] = py;
								____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
								px = ____m11[2][0];
								py = ____m11[2][1];
							}

							// 95506: wrong rotation for Buttons
							py = Height - py;


							// fix Rotation
							int rotation = AutoRotateAngle;
							if (rotation > 90)
							{
								rotation -= 360;
							}
							double adjx = adjustX(rotation, pw, ph);
							double adjy = adjustY(rotation, pw, ph);

							// (10/2&2011) added +Shiftx and +Shifty
							int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
							int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);
							// Button text size is the height minus 6, capped at 10 times
							// fontscale.
							int fs = ph - 6;
							if (fs > (int)(10 * this.fontscale))
								fs = (int)(10 * this.fontscale);

							output += "<input style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
								getRotationCSS(AutoRotateAngle, pw, ph) +
								"font-size:" + fs + "px;"; // 1/16/2012
							output +=
								"left:" + roundedX + "px;" +
								"top:" + roundedY + "px;" +
								"width:" + pw + "px;" +
								"height:" + ph + "px;\"" +
								" name=\"" + encodeHtml(doc.StringReader(annot["/T"])) + "\"" +
								" type=\"button\"" +
								" value=\"" + (mk != null ? encodeHtml(doc.StringReader(mk["/CA"])) : "") + "\"" +
								"/>";
						}
						#endregion
					}
				}
				else if (annot["/Parent"] != null)
				{
					string parentRef = annot["/Parent"];
					// Only the object number of the "id gen R" reference is used, both to load the
					// parent and to name radio groups.
					parentRef = parentRef.Split(' ')[0];
					PDFDictionary parent = doc.getDictionaryFromID(PDFUtils.IntParseFast(parentRef));

					#region Edit
					if (parent["/FT"] == "/Tx")
					{
						if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
						{
							string temp = annot["/Rect"];
							temp = temp.Substring(1, temp.Length - 2).Trim();

							// fix bad formatted values in PDF Dictionary
							while(temp.IndexOf("  ")>-1)
							{
								temp = temp.Replace("  ", " ");
							}
							string[] rect = temp.Split(' ');
							double px = 0;
							double py = 0;
							int pw = 0, ph = 0;

							if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
							{
								px = PDFUtils.FloatParse(rect[0]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
							}
							else
							{
								px = PDFUtils.FloatParse(rect[2]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
							}
							if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
							{
								py = PDFUtils.FloatParse(rect[1]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
							}
							else
							{
								py = PDFUtils.FloatParse(rect[3]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
							}

							if (autoRotate)
							{
								PDFMatrix ____m11 = new PDFMatrix();
								____m11[2][0] = px;
								____m11[2][1] = py;
								____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
								px = ____m11[2][0];
								py = ____m11[2][1];
							}

							// 95506: wrong rotation for Text Field control 
							py = Height - py;


							// fix Rotation
							int rotation = AutoRotateAngle;
							if (rotation > 90)
							{
								rotation -= 360;
							}
							double adjx = adjustX(rotation, pw, ph);
							double adjy = adjustY(rotation, pw, ph);

							// (10/2&2011) added +Shiftx and +Shifty
							int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
							int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);

							int fs = ph - 5;
							if (fs > (int)(12 * this.fontscale))
								fs = (int)(10 * this.fontscale);
							// With controlAsText the value is rendered as a read-only span;
							// otherwise a textarea named by the parent's /T.
							if (controlAsText)
							{
								output += "<span style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
									getRotationCSS(AutoRotateAngle, pw, ph) +
									"font-size:" + fs + "px;"; // 1/16/2012
								output +=
									"left:" + roundedX + "px;" +
									"top:" + roundedY + "px;" +
									"width:" + pw + "px;" +
									"height:" + ph + "px;text-align:left\">";
								// /DV wins unless it is empty or whitespace, then /V is used; a
								// missing value becomes "".
								string value = doc.StringReader(parent["/DV"]);
								if (value == null || value.Trim().Length==0)
								{
									value = doc.StringReader(parent["/V"]);
								}
								if (value == null)
								{
									value = "";
								}
								output += encodeHtml(value) + "</span>";
							}
							else
							{
								output += "<textarea style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
									getRotationCSS(AutoRotateAngle, pw, ph) +
									"font-size:" + fs + "px;"; // 1/16/2012
								output +=
									"left:" + roundedX + "px;" +
									"top:" + roundedY + "px;" +
									"width:" + pw + "px;" +
									"height:" + ph + "px;\" name=\"" + encodeHtml(doc.StringReader(parent["/T"])) + "\">";

								string value = doc.StringReader(parent["/DV"]);
								if (value == null || value.Trim().Length == 0)
								{
									value = doc.StringReader(parent["/V"]);
								}
								if (value == null)
								{
									value = "";
								}
								output += encodeHtml(value) + "</textarea>";
							}
						}
					}
					#endregion
					#region Radio
					else if (parent["/Ff"] != null &&
							(PDFUtils.IntParseFast(parent["/Ff"]) & 32768) != 0
						)
					{
						if (ExtractRadios || ExtractRadioValues || ExtractRadioActions)
						{
							string temp = annot["/Rect"];
							temp = temp.Substring(1, temp.Length - 2).Trim();

							// fix bad formatted values in PDF Dictionary
							while (temp.IndexOf("  ") > -1)
							{
								temp = temp.Replace("  ", " ");
							}
							string[] rect = temp.Split(' ');
							double px = 0;
							double py = 0;
							int pw = 0, ph = 0;
							
							if (PDFUtils.FloatParse(rect[0]) < PDFUtils.FloatParse(rect[2]))
							{
								px = PDFUtils.FloatParse(rect[0]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[2]) - PDFUtils.FloatParse(rect[0])) * coordinatescalex, 0);
							}
							else
							{
								px = PDFUtils.FloatParse(rect[2]) - boundingx0;
								pw = (int)Math.Round((PDFUtils.FloatParse(rect[0]) - PDFUtils.FloatParse(rect[2])) * coordinatescalex, 0);
							}
							if (PDFUtils.FloatParse(rect[1]) < PDFUtils.FloatParse(rect[3]))
							{
								py = PDFUtils.FloatParse(rect[1]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[3]) - PDFUtils.FloatParse(rect[1])) * coordinatescaley, 0);
							}
							else
							{
								py = PDFUtils.FloatParse(rect[3]) - boundingy0;
								ph = (int)Math.Round((PDFUtils.FloatParse(rect[1]) - PDFUtils.FloatParse(rect[3])) * coordinatescaley, 0);
							}

							if (autoRotate)
							{
								PDFMatrix ____m11 = new PDFMatrix();
								____m11[2][0] = px;
								____m11[2][1] = py;
								____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
								px = ____m11[2][0];
								py = ____m11[2][1];
							}

							// 95506: wrong rotation
							py = Height - py;

							// fix Rotation
							int rotation = AutoRotateAngle;
							if (rotation > 90)
							{
								rotation -= 360;
							}
							double adjx = adjustX(rotation, pw, ph);
							double adjy = adjustY(rotation, pw, ph);

							// (10/2&2011) added +Shiftx and +Shifty
							int roundedX = (int)Math.Round(coordinatescalex * (px + Shiftx) + adjx, 0);
							int roundedY = (int)Math.Round(coordinatescaley * (py + Shifty) + adjy + ExtraOffset, 0);
							
							output += "<input style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
								getRotationCSS(AutoRotateAngle, pw, ph);
							// All radios sharing a parent get the same name, so the browser treats
							// them as one group.
							output +=
								"left:" + (roundedX - 4) + "px;" + // -4 to move Radio mark to the left
								"top:" + roundedY + "px;" +
								"height:" + ph + "px;\"" +
								" name=\"parentobject" + encodeHtml(parentRef) + "\"" +
								" type=\"radio\"";
							// A radio is checked when its /AS or /V is present and not /Off.
							if (
								(annot["/AS"] != null && annot["/AS"] != "/Off") ||
								(annot["/V"] != null && annot["/V"] != "/Off")
								)
							{
								output += " checked=\"true\"";
							}
							output += "/>";
						}
					}
					#endregion
				}
				if (output.Length > 0 && !PDFUtils.EndsWithCRLF(output))
				{
					output += "\r\n";
				}
			}

			return output;
		}

		/// <summary>
		/// Builds the page markup: a relatively positioned white wrapper at the page's pixel size,
		/// then annotations and controls, then content from ParseCSS, then an empty 1x1 div at the
		/// far corner.
		/// </summary>
		public virtual string Parse()
		{
			StringBuilder result = new StringBuilder();
			// Page pixel size, e.g. Height 792 at scale 1.5 gives 1188.
			int StringHeight = PDFUtils.PDFCoordinateRound(coordinatescaley * Height);
			int StringWidth = PDFUtils.PDFCoordinateRound(coordinatescalex * Width);
			result.Append("\r\n<!-- page begin -->\r\n");
			result.Append("<div style=\"background-color:white;" +
				"position:relative;" +
				"z-index:" + Z_INDEX_BACKGROUND.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
				"width:" + StringWidth + "px;" +
				"height:" + StringHeight + "px;\">\r\n");

			// ParseCSS runs before ParseAnnotations so the image ids it records are skipped when
			// appearance streams are rendered.
			StringBuilder CSS = ParseCSS();
			string Annots = ParseAnnotations();
			result.Append(Annots);
			if (Annots.Length > 0 && !PDFUtils.EndsWithCRLF(Annots))
			{
				result.Append("\r\n");
			}

			result.Append(CSS.ToString());
			// The 1x1 marker at (width, height) gives the wrapper content reaching its
			// bottom-right corner.
			result.Append("<div style=\"position:absolute;z-index:" +
				0.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				";top:" + StringHeight + "px;" +
				"left:" + StringWidth + "px;" +
				"width:1px;height:1px;\"></div>\r\n");

			result.Append("<br/>");
			result.Append("\r\n<!-- page end -->\r\n");
			return result.ToString();
			
		}

		/// <summary>
		/// Lazily filled caches of the page's raster image snapshots and of all its snapshots;
		/// Dispose clears both.
		/// </summary>
		List<PDFRenderingSnapshot> pageimages = null;
		List<PDFRenderingSnapshot> pageobjects = null;

		/// <summary>
		/// Parses the page once and caches the snapshots. ParseCSS empties this list but leaves it
		/// non-null, so calls after ParseCSS get the empty list instead of a new parse.
		/// </summary>
		private List<PDFRenderingSnapshot> GetPageObjects()
		{
			if (pageobjects == null)
			{
				if (HighPrecisionTextCSSPositioning)
				{
					PDFContentStreamParser contentStreamParser = new PDFContentStreamParser(this.unknownchar, this.ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
					pageobjects = contentStreamParser.Parse(ref dict, ref doc, true,processEmbeddedForm);
				}
				else
					pageobjects = NormalizedPageObjects(this.ExtractTcSpace, false, false);
			}
			return pageobjects;
		}

		/// <summary>
		/// One pass over the snapshots: text goes to the list named images, raster images are
		/// written to files at once, and consecutive vector paths are painted onto one canvas until
		/// a non-image snapshot flushes them. Then text, raster markup and vector markup are
		/// emitted in that order.
		/// </summary>
		private StringBuilder ParseCSS()
		{
			bool fWholePage = IsExtractingWholePage();
			GetPageObjects();
			PDFRenderingSnapshot current;

			List<PDFRenderingSnapshot> images = new List<PDFRenderingSnapshot>();
			List<PDFRenderingSnapshot> renderedImages = new List<PDFRenderingSnapshot>();
			List<string> renderedImageFiles = new List<string>();
			List<PDFRenderingSnapshot> vectors = new List<PDFRenderingSnapshot>();

			double x0 = extractionx0;
			double x1 = extractionx1;
			double y0 = extractiony0;
			double y1 = extractiony1;


			PDFRenderingSnapshot snapshotFromLastImage = null;
			Bitmap vectorCanvas = null;
			for (int i = 0; i < pageobjects.Count; i++)
			{
				current = pageobjects[i];
				if (current.IsImage)
				{
					if (current.ImageID != -1)
					{
						if (!EnableImagesLayer) continue;
						// Outside whole-page mode an image is kept only if its matrix origin lies
						// inside the extraction rectangle.
						if (!fWholePage && (current.Start[2][0] < x0 || current.Start[2][0] > x1 || current.Start[2][1] < y0 || current.Start[2][1] > y1))
							continue;
						if (current.IsImageInline && ExtractedImagesInline.Contains(current.OriginalIndex) || !current.IsImageInline && ExtractedImages.Contains(current.ImageID))
							continue;
						string output = writeImageToFile(current, ref vectorCanvas, ref snapshotFromLastImage);
						if (output != "")
						{
							if (current.IsImageInline)
								ExtractedImagesInline.Add(current.OriginalIndex);
							else
								ExtractedImages.Add(current.ImageID);
							renderedImages.Add(current);
							renderedImageFiles.Add(output);
						}
					}
					else
					{
						if (!EnableVectorImagesLayer) continue;
						object Tag = null;
						// The path is painted but held; snapshotFromLastImage ends up as the last
						// path of the run, whose OriginalIndex names the file and whose Tag
						// receives the result.
						writeVectorAsImageToFile(current, true, ref Tag, current.OriginalIndex, ref vectorCanvas);
						current.Tag = Tag;
						snapshotFromLastImage = current;
					}
					continue;
				}
				else
				{
					// For PNG output a run of vectors is flushed when text follows it; for other
					// formats the canvas keeps collecting until the final flush after the loop.
					if (snapshotFromLastImage != null && imagetype == PDFUtils.ImageType.png)
					{
						snapshotFromLastImage.Tag = null;
						bool copasetic = writeVectorAsImageToFile(null, false, ref snapshotFromLastImage.Tag, snapshotFromLastImage.OriginalIndex, ref vectorCanvas);
						if(copasetic)
							vectors.Add(snapshotFromLastImage);
						snapshotFromLastImage = null;
					}
					// Without character precision, a whole text snapshot is dropped when its start
					// point lies outside the extraction rectangle.
					if (!RectanglePrecisionChar &&
						(current.Start[2][0] < x0 ||
						current.Start[2][0] > x1 ||
						current.Start[2][1] < y0 ||
						current.Start[2][1] > y1))
						continue;
					// Snapshots that are empty or only spaces are skipped.
					bool aReallyEmptyString = true;
					string temp = current.Content;
					foreach (char c in temp)
					{
						if (c != ' ')
						{
							aReallyEmptyString = false;
							break;
						}
					}
					if (aReallyEmptyString)
					{
						continue;
					}
					// High-precision text is passed on whole; writeText does the per-glyph
					// rectangle test.
					if (HighPrecisionTextCSSPositioning)
					{
						images.Add(current);
						continue;
					}
					// Per-character clipping: walks the glyph advances, keeps glyphs whose start
					// and end fall in the rectangle, moves Start to the first kept glyph and sets
					// End where the text leaves again. The snapshot is changed in place and
					// dropped if nothing remains.
					if (!fWholePage && RectanglePrecisionChar)
					{
						PDFMatrix temp2 = current.Start.newCopy();
						double oldX = current.Start[2][0];
						double oldY = current.Start[2][1];
						adjustXY(AutoRotateAngle, current, ref oldX, ref oldY);
						bool hadOne = false;
                        StringBuilder sb = new StringBuilder();
						
						for (int j = 0; j < current.stringwidths.Count; j++)
						{
							bool thisOneOk = false;
							if (temp2[2][0] >= x0 && temp2[2][0] <= x1 && oldY >= y0 && temp2[2][1] <= y1)
							{
								thisOneOk = true;
							}
							else if (hadOne)
							{
								current.End = temp2.newCopy();
								break;
							}

							PDFMatrix temp3 = temp2.newCopy();
							temp2 = temp2.updateMatrix(current.stringwidths[j]);
							if (thisOneOk)
							{
								if (temp2[2][0] >= x0 && temp2[2][0] <= x1 && oldY >= y0 && temp2[2][1] <= y1)
								{
									if (!hadOne)
									{
										hadOne = true;
										current.Start = temp3.newCopy();
									}
                                    sb.Append(current.ContentAsStringBuilder[j]);
								}
								else if (hadOne)
								{
									current.End = temp3.newCopy();
									break;
								}
							}
						}
                        if (sb.Length > 0)
                        {
                            current.Content = sb.ToString();
                            images.Add(current);
                        }
                        continue;
					}
					else
					{
						images.Add(current);
					}
				}
			}

			if (snapshotFromLastImage != null)
			{
				snapshotFromLastImage.Tag = null;
				bool copasetic = writeVectorAsImageToFile(null, false, ref snapshotFromLastImage.Tag, snapshotFromLastImage.OriginalIndex, ref vectorCanvas);
				if (copasetic)
					vectors.Add(snapshotFromLastImage);
			}

			// After this the cached snapshot list is empty, which GetPageObjects then keeps
			// returning.
			pageobjects.Clear();

			PDFRenderingSnapshot last = null;
			StringBuilder response = new StringBuilder();
			for (int i = 0; i < images.Count; i++)
			{
				current = images[i];
				// Each call gets the previously written snapshot so writeText can continue the
				// same line or paragraph.
				writeText(ref current, ref last, ref response);
				last = current;
			}
            if (EnableImagesLayer)
			for (int i = 0; i < renderedImages.Count; i++)
			{
				current = renderedImages[i];
				response.Append(makeImageHTML(current, current.Tag, renderedImageFiles[i]));
			}
            if (EnableVectorImagesLayer)
			for (int i = 0; i < vectors.Count; i++)
			{
				current = vectors[i];
				response.Append(makeImageHTML(current, current.Tag));
			}
			PDFUtils.DisposeBitmap(ref vectorCanvas);
			return response;
		}

		/// <summary>
		/// Builds the list of raster image snapshots (ImageID not -1) whose origin lies in the
		/// extraction rectangle, or all of them for the whole page; its indexes are the ones the
		/// public image accessors use, until ResetImagesList clears it.
		/// </summary>
		private List<PDFRenderingSnapshot> GetImageObjects()
		{
			if (this.pageimages != null)
				return this.pageimages;
			bool fWholePage = IsExtractingWholePage();
			double x0 = extractionx0;
			double x1 = extractionx1;
			double y0 = extractiony0;
			double y1 = extractiony1;
			GetPageObjects();
			this.pageimages = new List<PDFRenderingSnapshot>();
			for (int i = 0; i < pageobjects.Count; i++)
			{
				PDFRenderingSnapshot current = pageobjects[i];
				if (current.IsImage && current.ImageID != -1)
				{
					if (!fWholePage && (current.Start.X < x0 || current.Start.X > x1 || current.Start.Y < y0 || current.Start.Y > y1))
						continue;

					this.pageimages.Add(current);
				}
			}
			return this.pageimages;
		}
		public int GetImageObjectsCount()
		{
			if (this.pageimages == null)
				GetImageObjects();
			return this.pageimages.Count;
		}
		public void ResetImagesList()
		{
			this.pageimages = null;
		}
		/// <param name="imageIndex">Index of the page image (zero based)</param>
		/// <param name="rawImage">Returns image as it is embedded into PDF (without transformations)</param>
		/// <returns>Bitmap with retrived image</returns>
		public Bitmap GetImageFromIndexInArray(int imageIndex, bool rawImage)
		{
			// The index is zero-based into the list from GetImageObjects; an index out of range
			// throws from the List indexer.
			if (this.pageimages == null)
				GetImageObjects();
			if (rawImage)
				return getImageUnscaled(this.pageimages[imageIndex]);
			else
				return getImageAsItRenders(this.pageimages[imageIndex]);
		}

		/// <summary>
		/// Raw mode returns the rectangle between the Start and End origins in page units;
		/// otherwise the integer bounding box of the four rendered corners from
		/// CalculateImageBoundaries.
		/// </summary>
		public RectangleF GetImageRectangleFromIndexInArray(int imageIndex, bool rawImage)
		{
			if (this.pageimages == null)
				GetImageObjects();
			PDFRenderingSnapshot snap = this.pageimages[imageIndex];
			RectangleF result;
			if (rawImage)
			{
				result = new RectangleF((float)snap.Start.X, (float)snap.Start.Y, (float)(snap.End.X - snap.Start.X), (float)(snap.End.Y - snap.Start.Y));
			}
			else
			{
				PointD[] c = CalculateImageBoundaries(snap);
				result = Rectangle.Round(new System.Drawing.Drawing2D.GraphicsPath(new PointF[] { c[0].GetPointF(), c[1].GetPointF(), c[2].GetPointF(), c[3].GetPointF() }, new byte[] { 0, 1, 1, 1 }).GetBounds());
			}
			return result;
		}

		/// <summary>
		/// Resamples the decoded image to the aspect ratio of its on-page extent at roughly native
		/// density. Example: a 1000x500 bitmap placed at HScale 200, VScale 200 gives a factor of 5
		/// and a 1000x1000 result; a 100x100 bitmap at 200x400 gives 0.5 and 100x200.
		/// </summary>
		private Bitmap getImageAsItRenders(PDFRenderingSnapshot snap)
		{
			Bitmap result = getImageUnscaled(snap);
			if (result == null)
				return null;
			PDFMatrix m = snap.Start.newCopy();
			double PixelCoeficient = 1.0;
			if (result.Width > m.HScale)
			{
				PixelCoeficient = result.Width / m.HScale;
			}
			else if (result.Height > m.VScale)
			{
				PixelCoeficient = result.Height / m.VScale;
			}
			else
			{
				PixelCoeficient = result.Width / m.HScale;
			}

			int newWidth = PDFUtils.PDFCoordinateRound(m.HScale * PixelCoeficient);
			int newHeight = PDFUtils.PDFCoordinateRound(m.VScale * PixelCoeficient);
			Bitmap newBmp = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);

			using (Graphics g = Graphics.FromImage(newBmp))
			{
				PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
				if (imagetype == PDFUtils.ImageType.png)
					g.Clear(Color.Transparent);
				else
					g.Clear(Color.White);
				g.DrawImage(result, new Rectangle(0, 0, newWidth, newHeight));
			}
			PDFUtils.DisposeBitmap(ref result);
			result = newBmp;
			return result;
		}

		/// <summary>
		/// Writes one text snapshot. Control snapshots go to their own writers; Type3 fonts run
		/// each glyph's procedure and emit the result; other fonts produce either one div per glyph
		/// (high precision) or runs merged into paragraph divs with spans per font change.
		/// </summary>
		private void writeText(ref PDFRenderingSnapshot current, ref PDFRenderingSnapshot previous, ref StringBuilder text)
		{
			if (current.SourceType == SnapshotSourceType.PDFControlTextField)
			{
				writeControlTextEdit(ref current, ref text);
				return;
			}
			else if (current.SourceType == SnapshotSourceType.PDFControlCheckBox)
			{
				writeControlCheckbox(ref current, ref text);
				return;
			}

			if (current.Font.Type == FontType.Type3)
			{
				PDFMatrix glyphMatrix = current.Start.newCopy();
				// The font matrix is premultiplied only when its diagonal entries are exactly plus
				// or minus 1.
				if (Math.Abs(current.Font.fontmatrix[0][0]) == 1.0 && Math.Abs(current.Font.fontmatrix[1][1]) == 1.0)
					glyphMatrix = current.Font.fontmatrix * glyphMatrix;
				for (int charIndex = 0; charIndex < Math.Min(current.encodedbytes.Count, current.stringwidths.Count); ++charIndex)
				{
					PDFMatrix oStart = glyphMatrix.newCopy();
					int code = Convert.ToInt32(current.encodedbytes[charIndex]);
					if (current.Font.DifferencesNames[code] != null)
					{
						// CharProcs maps the glyph name to the object id of its procedure, which
						// is wrapped in a minimal page dictionary with empty resources so the
						// parser can run it like page content.
						int charProcId = (int)current.Font.CharProcs[current.Font.DifferencesNames[code]];
						List<PDFRenderingSnapshot> glyphSnapshots = null;
						PDFContentStreamParser contentStreamParser = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
						PDFDictionary oPageObject = new PDFDictionary("<</Resources <<>>>>");
						oPageObject.Add("/Contents", "" + '[' + charProcId + " 0 obj]");
						PDFMatrix m = current.Start.newCopy();
						PDFMatrix scaledFontMatrix = current.Font.fontmatrix.newCopy();
						// The font matrix is scaled by the font size and horizontal scaling; e.g.
						// 0.001 with Tfs 12 and Th 100 gives 0.012. A non-identity result is
						// multiplied in and its translation added to the glyph origin.
						scaledFontMatrix[0][0] = scaledFontMatrix[0][0] * (current.TextState.Tfs * (current.TextState.Th / 100));
						scaledFontMatrix[1][1] = scaledFontMatrix[1][1] * current.TextState.Tfs;
						if (Math.Abs(scaledFontMatrix[0][0]) != 1.0 || Math.Abs(scaledFontMatrix[1][1]) != 1.0 || scaledFontMatrix[0][1] != 0.0 || scaledFontMatrix[1][0] != 0.0)
						{
							m *= scaledFontMatrix;
							m[2][0] = scaledFontMatrix.X + oStart.X;
							m[2][1] = scaledFontMatrix.Y + oStart.Y;
						}
						else
						{
							m[2][0] = oStart.X;
							m[2][1] = oStart.Y;
						}
						contentStreamParser.type3font = true;
						// The glyph stream is parsed with the current fill and stroke colours so
						// uncoloured glyphs take the text colour.
						glyphSnapshots = contentStreamParser.Parse(ref oPageObject, ref doc, false, m, current.GraphicsState.scn, current.GraphicsState.SCN, null);
						PDFRenderingSnapshot previousGlyph = null;
						Bitmap glyphCanvas = null;
						PDFRenderingSnapshot lastGlyphVector = null;
						foreach (PDFRenderingSnapshot glyph in glyphSnapshots)
						{
							PDFRenderingSnapshot currentGlyph = glyph;
							// Text inside a glyph recurses with its own previous-glyph chain; a
							// vector is drawn and flushed on its own at once; a raster image is
							// written from a copy of the snapshot.
							if (!glyph.IsImage)
                            {
                                writeText(ref currentGlyph, ref previousGlyph, ref text);
                            }
							else if (glyph.IsVector)
							{
								object Tag = null;
								bool b = writeVectorAsImageToFile(glyph, false, ref Tag, glyph.OriginalIndex, ref glyphCanvas);
							
								if (b)
								{
									glyph.Content = makeImageHTML(glyph, Tag);
									text.Append(glyph.Content);
								}
								PDFUtils.DisposeBitmap(ref glyphCanvas);
							}
							else
							{
								PDFRenderingSnapshot snap = glyph.newCopy();
								string output = writeImageToFile(snap, ref glyphCanvas, ref lastGlyphVector);
								if (output != "")
								{
									snap.Content = makeImageHTML(snap, snap.Tag, output);
									text.Append(snap.Content);
								}
							}
							previousGlyph = currentGlyph;
						}
					}
					// Moves the glyph origin by this character's advance before the next glyph.
					glyphMatrix = glyphMatrix.updateMatrix(current.stringwidths[charIndex]);
				}
			}
			else
			{
				string output;
				// For standard 14 fonts with no /Encoding, each code is mapped through unEncode
				// before output.
				if (current.Font.isBase14Font && current.Font.Dictionary["/Encoding"] == null)
				{
					output = "";
					foreach (char code in current.Content)
						output += current.Font.unEncode(code);
					current.Content = output;
				}
				if (HighPrecisionTextCSSPositioning)
				{
					// A new span starts at the first snapshot or when the font differs from the
					// previous one.
					if (previous == null || !current.SameFont(previous))
					{
						if (previous != null)
							text.Append("\r\n");
						text.Append("<span style=\"" + getFontColorCSS(current) +
							getFontSizeCSS(current) +
							getHTMLFontCSS(current.Font) +
							current.Font.getFontStyleCSS() +
							current.Font.getFontWeightCSS() + "\">\r\n");
					}
					PDFMatrix temp = current.Start.newCopy();
					// A negative font size mirrors the glyph origin along X.
					if (current.TextState.Tfs < 0)
					{
						PDFMatrix scalematrix = new PDFMatrix();
						scalematrix[0][0] = -1.0;
						scalematrix[1][1] = 1.0;
						temp = scalematrix * temp;
					}
					for (int i = 0; i < current.stringwidths.Count; i++)
					{
						bool fSmthFound = false;
						if (temp[2][0] >= extractionx0 && temp[2][0] <= extractionx1 &&
							temp[2][1] >= extractiony0 && temp[2][1] <= extractiony1)
						{
							fSmthFound = true;
						}
						PDFMatrix oldbase = temp.newCopy();
						temp = temp.updateMatrix(current.stringwidths[i]);

						// With character precision a glyph is written only if both its start and
						// end points lie in the extraction rectangle.
						if (RectanglePrecisionChar)
						{
							if (!fSmthFound ||
								!(temp[2][0] >= extractionx0 && temp[2][0] <= extractionx1 && temp[2][1] >= extractiony0 && temp[2][1] <= extractiony1))
							{
								continue;
							}
						}
						if (current.ContentAsStringBuilder[i] == ' ')
							continue;
						// Each non-space glyph gets its own div, rotated and placed from its start
						// and end matrices.
						text.Append("<div style=\"" + getFontRotation(oldbase, current, temp) + getCoords(temp, current, oldbase) + "\">");
						text.Append(PDFUtils.ToHTMLUnicode(current.ContentAsStringBuilder[i].ToString()));
						text.Append("</div>\r\n");
					}
					return;
				}
				// A new paragraph div starts when there is no previous snapshot, the previous one
				// used a Type3 font, the row changed, or the text moved left of the previous
				// start.
				bool newParagraph = (
					previous == null ||
					previous != null && previous.Font.Type == FontType.Type3 ||
					!previous.SameRow(current) ||
					(current.Start.X < previous.Start.X)
					);

				// scale space width and "normal" char width for comparison
				double spaceWidthScaled = current.getSpaceWidthScaled();
				double avgCharWidth = current.findAvgCharWidth();
				double prevSpaceWidthScaled = (previous == null) ? spaceWidthScaled : previous.getSpaceWidthScaled();
				double prevAvgCharWidth = (previous == null) ? avgCharWidth : previous.findAvgCharWidth();
				double ourScaledAvgCharWidth = ((avgCharWidth + prevAvgCharWidth) / 2) * this.CharScalingFactor;
				double ourScaledSpaceWidth = ((spaceWidthScaled + prevSpaceWidthScaled) / 2) * this.SpaceScalingFactor;

				if (ourScaledAvgCharWidth == 0) ourScaledAvgCharWidth = double.MaxValue;
				if (ourScaledAvgCharWidth < 0) ourScaledAvgCharWidth = -1.0 * ourScaledAvgCharWidth;
				if (ourScaledSpaceWidth <= 0) ourScaledSpaceWidth = double.MaxValue;
				// Gap threshold: scaled space width plus character spacing, times
				// SpaceWidthMultipleNewColumn; e.g. 3 plus 0 times 2 gives 6.
				double ourNewColumnThreshold = (spaceWidthScaled + current.TextState.Tc) * this.SpaceWidthMultipleNewColumn;
				// also create new column if we meet enough space
				if (!newParagraph && previous != null)
				{
					// On the same row, a horizontal gap from the previous end wider than the
					// threshold times the horizontal scale also starts a new div.
					newParagraph = current.Start.XDifference(previous.End) > (ourNewColumnThreshold * current.Start.HScale);
				}

				if (newParagraph)
				{
					text.Append("<div style=\"");
					text.Append(getFontRotation(current.Start, current, current.End));
					text.Append(getCoords(current.End, current, current.Start));
					text.Append("\">");
				}
				else
				{
					// Drops the trailing "</span></div>\r\n" (15 characters) written after the
					// previous run, so this run continues inside the
					// previous div. The count only works if the previous run closed with exactly
					// that tail, which every path in this method appends last.
					text.Remove(text.Length - 15, 15);
				}
				// A span is opened for a new paragraph or a font change; the CRLF before it is
				// written only for a new paragraph.
				if (newParagraph || !current.SameFont(previous))
				{
					if (previous != null)
					{
						if (newParagraph)
							text.Append("\r\n");
					}
					text.Append("<span style=\"white-space: nowrap; " + getFontColorCSS(current) +
						getFontSizeCSS(current) +
						getHTMLFontCSS(current.Font) +
						current.Font.getFontStyleCSS() +
						current.Font.getFontWeightCSS() + "\">\r\n");
				}
				string textwithoutspace = "";

				PDFMatrix temp2 = current.Start.newCopy();
				// Text is gathered per character while the matrix advances. A space wider than
				// twice the threshold (over 12 when the threshold is 6) flushes the gathered text,
				// closes the div, and opens a new div and span at the point after that space.
				for (int i = 0; i < current.ContentLength; i++)
				{
					temp2 = temp2.updateMatrix(current.stringwidths[i]);
					// fix for space created span breaks
					if (current.ContentAsStringBuilder[i] == ' ' && current.stringwidths[i] > ourNewColumnThreshold * 2)
					{
						if (this.DetectHyperlinks)
							text.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(textwithoutspace)));
						else
							text.Append(PDFUtils.ToHTMLUnicode(textwithoutspace));
						text.Append(' ');
						text.Append("</span></div> \r\n");
						text.Append("<div style=\"");
						text.Append(getFontRotation(temp2, current, current.End));
						text.Append(getCoords(current.End, current, temp2));
						text.Append("\">");
						text.Append("<span style=\"white-space: nowrap; " + getFontColorCSS(current) +
							getFontSizeCSS(current) +
							getHTMLFontCSS(current.Font) +
							current.Font.getFontStyleCSS() +
							current.Font.getFontWeightCSS() + "\">\r\n");
						textwithoutspace = "";
						continue;
					}
					textwithoutspace = textwithoutspace + current.ContentAsStringBuilder[i];
				}

				// With DetectHyperlinks the encoded text goes through Linkify before being
				// appended.
				if (this.DetectHyperlinks)
					text.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(textwithoutspace)));
				else
					text.Append(PDFUtils.ToHTMLUnicode(textwithoutspace));
				// Every run ends with this exact closing tail, which the next merged run removes.
				text.Append("</span></div>\r\n");
			}
		}
		/// <summary>
		/// Emits a checkbox input for a checkbox snapshot, placed like the other controls from its
		/// Start and End points, and checked when ControlState is 1.
		/// </summary>
		private void writeControlCheckbox(ref PDFRenderingSnapshot current, ref StringBuilder text)
		{
			if (ExtractCheckBoxes || ExtractCheckBoxValues || ExtractCheckBoxActions)
			{
				double x = current.Start.X - boundingx0;
				double y = current.Start.Y - boundingy0;
				// Height uses the absolute value because End may lie below Start in page
				// coordinates.
				int w = PDFUtils.PDFCoordinateRound((current.End.X - current.Start.X) * coordinatescalex);
				int h = Math.Abs(PDFUtils.PDFCoordinateRound((current.End.Y - current.Start.Y) * coordinatescaley));

				if (autoRotate)
				{
					PDFMatrix ____m11 = new PDFMatrix();
					____m11[2][0] = x;
					____m11[2][1] = y;
					____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
					x = ____m11[2][0];
					y = ____m11[2][1];
				}

				y = Height - y;

				// fix Rotation
				int rotation = AutoRotateAngle;
				if (rotation > 90)
				{
					rotation -= 360;
				}
				double adjx = adjustX(rotation, w, h);
				double adjy = adjustY(rotation, w, h);

				// (10/2&2011) added +Shiftx and +Shifty
				int roundedX = (int)Math.Round(coordinatescalex * (x + Shiftx) + adjx, 0);
				int roundedY = (int)Math.Round(coordinatescaley * (y + Shifty) + adjy + ExtraOffset, 0);
				text.Append("<input style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + getRotationCSS(AutoRotateAngle, w, h));
				text.Append("left:" + (roundedX - 2) + "px;" + // -2 to move Checkbox to the left 
					"top:" + roundedY + "px;" +
					"height:" + h + "px;"
					);
				text.Append("\"" + " name=\"" + encodeHtml(current.ControlName) + "\"" + " type=\"checkbox\"");
				if (current.ControlState == 1)
				{
					text.Append(" checked=\"true\"");
				}
				text.Append("/>");
			}
		}
		/// <summary>
		/// Emits a text field snapshot as a textarea named by ControlName holding its content, or,
		/// with controlAsText, a span on the main text layer.
		/// </summary>
		private void writeControlTextEdit(ref PDFRenderingSnapshot current, ref StringBuilder text)
		{
			if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
			{
				double x = current.Start.X - boundingx0;
				double y = current.Start.Y - boundingy0;
				int w = PDFUtils.PDFCoordinateRound((current.End.X - current.Start.X) * coordinatescalex);
				int h = Math.Abs(PDFUtils.PDFCoordinateRound((current.End.Y - current.Start.Y) * coordinatescaley));

				if (autoRotate)
				{
					PDFMatrix ____m11 = new PDFMatrix();
					____m11[2][0] = x;
					____m11[2][1] = y;
					____m11 = ____m11.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
					x = ____m11[2][0];
					y = ____m11[2][1];
				}

				y = Height - y;

				// fix Rotation
				int rotation = AutoRotateAngle;
				if (rotation > 90)
				{
					rotation -= 360;
				}
				double adjx = adjustX(rotation, w, h);
				double adjy = adjustY(rotation, w, h);

				// (10/2&2011) added +Shiftx and +Shifty
				int roundedX = (int)Math.Round(coordinatescalex * (x + Shiftx) + adjx, 0);
				int roundedY = (int)Math.Round(coordinatescaley * (y + Shifty) + adjy + ExtraOffset, 0);
				int fs = h - 5;
				if (fs > (int)(12 * this.fontscale))
					fs = (int)(10 * this.fontscale);
				if (controlAsText)
				{
					text.Append("<span style=\"position:absolute;z-index:" + Z_INDEX_MAIN_TEXT.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + getRotationCSS(AutoRotateAngle, w, h));
					text.Append("font-size:" + fs + "px;"); // 1/16/2012
					text.Append("left:" + roundedX + "px;" +
						"top:" + roundedY + "px;" +
						"width:" + w + "px;" +
						"height:" + h + "px;" + "text-align:left\">");
					string value = current.Content;
					text.Append(encodeHtml(value) + "</span>");
				}
				else
				{
					text.Append("<textarea style=\"position:absolute;z-index:" + Z_INDEX_CONTROL.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + getRotationCSS(AutoRotateAngle, w, h));
					text.Append("font-size:" + fs + "px;"); // 1/16/2012
					text.Append("left:" + roundedX + "px;" +
						"top:" + roundedY + "px;" +
						"width:" + w + "px;" +
						"height:" + h + "px;" + "\" name=\"" + encodeHtml(current.ControlName) + "\">");
					string value = current.Content;
					text.Append(encodeHtml(value) + "</textarea>");
				}
			}
		}

		/// <summary>
		/// HTML-encodes a value, giving "" for null.
		/// </summary>
		private static string encodeHtml(string value)
		{
			return value == null ? "" : System.Net.WebUtility.HtmlEncode(value);
		}

		/// <summary>
		/// Drops every character at or below the space (whitespace and control codes) and
		/// lowercases the rest before checking the scheme, so "JaVa Script:x" reads as
		/// "javascript:x".
		/// </summary>
		private static bool isScriptUri(string uri)
		{
			if (uri == null)
				return false;
			StringBuilder sb = new StringBuilder(uri.Length);
			foreach (char ch in uri)
			{
				if (ch > ' ')
					sb.Append(char.ToLowerInvariant(ch));
			}
			string s = sb.ToString();
			return s.StartsWith("javascript:") || s.StartsWith("vbscript:") || s.StartsWith("data:");
		}

		private static string encodeJavaScriptString(string value)
		{
			if (value == null)
				return "";
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				if (ch == '\\' || ch == '\'' || ch == '"' || ch == '<' || ch == '>' || ch == '&' ||
					ch < 0x20 || ch == '\u2028' || ch == '\u2029')
					sb.Append("\\u").Append(((int)ch).ToString("x4", System.Globalization.CultureInfo.InvariantCulture));
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds CSS rotate plus translate for a box of the given width and height, with the same
		/// rotation as a matrix filter; returns "" when the angle normalizes to 0. Example: deg 90
		/// and height 30 give mleft -30 and mtop 0, written as translate(0px, -30px).
		/// </summary>
		private string getRotationCSS(int deg, double width, double height)
		{
			string temp = "";
			//rotation
			int p = deg;
			// The translation is computed from the angle brought into -270..90, while rotate() and
			// the matrix filter use the original deg, an equivalent angle; e.g. 270 uses -90 for
			// the translation.
			if (p > 90)
			{
				p -= 360;
			}
			if (p == 0)
			{
				return "";
			}
			double mleft = 0.0, mtop = 0.0;
			double teta = p * Math.PI / 180;
			double dteta = deg * Math.PI / 180;

			if (p > 0 && p <= 90)
			{
				double dw3 = height * Math.Sin(teta);
				mleft = -1.0 * dw3 * Math.Sin(teta);
				mtop = dw3 * Math.Cos(teta);
			}
			else if (p < 0 && p >= -90)
			{
				double dw3 = -1 * width * Math.Sin(teta);
				mtop = dw3 * Math.Sin(teta);
				mleft = dw3 * Math.Cos(teta);
			}
			else if (p < -90 && p >= -180)
			{
				double teta2 = 180 + p;
				double teta3 = teta2 * Math.PI / 180;
				double dw3 = width * Math.Cos(teta3);
				double dw = width * Math.Sin(teta3) + height * Math.Cos(teta3);

				mleft = -1.0 * dw3 * Math.Sin(teta);
				mtop = dw3 * Math.Cos(teta);

				mleft += dw * Math.Cos(teta);
				mtop += dw * Math.Sin(teta);
			}
			else if (p < -180 && p >= -270)
			{
				double dw3 = -1 * (width * Math.Cos(teta)) + height * Math.Sin(teta);
				double dh3 = -1 * height * Math.Cos(teta);

				mleft = -1.0 * dw3 * Math.Sin(teta);
				mtop = dw3 * Math.Cos(teta);

				mleft += dh3 * Math.Cos(teta);
				mtop += dh3 * Math.Sin(teta);

			}
			string transform;
			transform = ((int)Math.Round(mtop, 0)) + "px, " + ((int)Math.Round(mleft, 0)) + "px";
			temp = "transform-origin:0px 0px;transform:rotate(" + deg + "deg) translate(" + transform + ");";
			temp += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + deg + "deg) translate(" + transform + ");";
			temp += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + deg + "deg) translate(" + transform + ");";
			temp += "-o-transform-origin:0px 0px;-o-transform:rotate(" + deg + "deg) translate(" + transform + ");";

			double Ma1 = Math.Round(Math.Cos(dteta), 12);
			double Ma2 = -1 * Math.Round(Math.Sin(dteta), 12);
			double Mb1 = Math.Round(Math.Sin(dteta), 12);
			double Mb2 = Math.Round(Math.Cos(dteta), 12);
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
			temp += "filter:progid:DXImageTransform.Microsoft.Matrix(M11='" + Ma1.ToString(ci) + "', M12='" + Ma2.ToString(ci) + "', M21='" + Mb1.ToString(ci) + "', M22='" + Mb2.ToString(ci) + "', sizingMethod='auto expand');";
			return temp;
		}

		private string getFontRotation(PDFMatrix sStart, PDFRenderingSnapshot s, PDFMatrix sEnd)
		{
			return getFontRotation(sStart,s,sEnd,true);
		}


		/// <summary>
		/// Gives the CSS rotation for a text run: the angle comes from the font matrix scaled by
		/// font size and horizontal scaling and combined with the start matrix. The compensation
		/// box is the run's pixel length by the font pixel size. With z true it also adds the text
		/// z-index and absolute position; getAPNormalView passes false because it writes its own.
		/// </summary>
		private string getFontRotation(PDFMatrix sStart, PDFRenderingSnapshot s, PDFMatrix sEnd, bool z)
		{
			string temp = "";
			if (s.Font == null || s.Font.fontmatrix == null)
			{
				return temp;
			}
			
			PDFMatrix fm = s.Font.fontmatrix.newCopy();
			// Font matrices are enlarged by average glyph width: Type3 fonts averaging between 1
			// and 160 are scaled by 100, any font above 160 by 1000.
			if (s.Font.AverageWidth > 1.0 && s.Font.AverageWidth < 160.0 && s.Font.Type == FontType.Type3) // only suspect case 61099
			{
				fm[0][0] *= 100; fm[1][1] *= 100;
			}
			else if (s.Font.AverageWidth > 160.0)
			{
				fm[0][0] *= 1000; fm[1][1] *= 1000;
			}
			fm[0][0] = fm[0][0] * (s.TextState.Tfs * (s.TextState.Th / 100));
			fm[1][1] = fm[1][1] * (s.TextState.Tfs);
			fm = fm * sStart.newCopy();

			double fontsize = getFontPx(s);
			double cssWidth = (sEnd[2][0] - sStart[2][0]) * coordinatescalex;
			double cssHeight = (sEnd[2][1] - sStart[2][1]) * coordinatescaley;
			// Hack case 14994:
			double L = Math.Sqrt(Math.Pow(cssWidth, 2) + Math.Pow(cssHeight, 2));
			int p = fm.RotationAnglei;
			
			temp = "";
			// Hack!!! Case 53219!!!
			if(s.TextState.Tr == 3)
			{
				// Text with render mode 3 is kept in the HTML but made fully transparent.
				temp += "opacity:0;filter:alpha(opacity=0);";
			}
			temp += getRotationCSS(p, L, fontsize); // case 14994

			if (z)
			{
				temp += "z-index:" + Z_INDEX_MAIN_TEXT.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" +
					"position:absolute;";
			}
			return temp;
		}

		#endregion

    }
}
