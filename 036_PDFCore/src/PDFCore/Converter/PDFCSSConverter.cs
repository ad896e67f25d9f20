/*
 * Turns one PDF page into absolutely positioned HTML. Text runs become styled spans, raster images
 * are decoded and saved to files or data URIs, and runs of vector drawings are painted onto one
 * shared canvas that is cropped and saved as a single image. Form widgets and annotations become
 * HTML controls and overlay divs. Parse drives the flow: it writes the page div, then the controls
 * and annotations, then ParseCSS, which walks the normalized page objects once and writes text,
 * then images, then vectors. ExtractedImages and ExtractedImagesInline record what was already
 * written so repeats are skipped, and pageobjects and pageimages are lazily built caches that
 * Dispose clears.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PDFCore.Utils;
using PDFCore.Rendering;
using System.Drawing;
using System.IO;
using PDFCore.Font;
using System.Security.Cryptography;
using System.Security;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Globalization;
using PDFCore.Imaging;
using PDFCore.Core;

namespace PDFCore.Converter
{
	/// <summary>
	/// Works on one page, found by its object id. Output coordinates are PDF coordinates shifted by
	/// Shiftx/Shifty, with the bounding-box origin removed, flipped so y grows downward and
	/// multiplied by coordinatescalex/coordinatescaley.
	/// </summary>
	internal class PDFCSSConverter : PDFConverterBase
	{
		/// <summary>
		/// determines if HTML positioning will be precisely matching PDF character kerning
		/// mode HighPrecisionCSSPositioning=true have to be enabled 
		/// </summary>
		public bool HighPrecisionTextCSSPositioning = false;

		/// <summary>
		/// When true, text-field widgets are written as plain spans holding their value instead of
		/// input or textarea elements; ParseControlCSS also drops /Tx fields that carry an /FT
		/// entry.
		/// </summary>
		public bool controlAsText;

		/// <summary>
		/// When true, each image is saved to a MemoryStream and returned as a base64 data URI, so
		/// no ".images" directory is created and the img tag gets no alt attribute.
		/// </summary>
		public bool EmbedImagesInDataURI;

		/// <summary>
		/// These stacking levels are used only by GetStaticStyles; each maps to one CSS class, so
		/// controls sit above annotations, text, images and vectors in that order.
		/// </summary>
		private const int Z_INDEX_CONTROL = 10;
		private const int Z_INDEX_ANNOTATION = 5;
		private const int Z_INDEX_MAIN_TEXT = 3;
		private const int Z_INDEX_IMAGES = 2;
		private const int Z_INDEX_VECTOR = 1;
		private const int Z_INDEX_BACKGROUND = 0;

		private bool disposed;

		/// <summary>
		/// initialize default attributes 
		/// </summary>
		public void InitVariables()
		{
			// Called by the parameterless constructor and the page/type constructor but not by the
			// protected (objid, doc) one, so converters built through that one keep whatever
			// defaults the base class sets.
			ExtractAnnotationTitles = true;
			ExtractAnnotations = true;
			ExtractAnnotationActions = true;
			// replicate all inline CSS of given form object by adding font style HTML tags.
			AddFontStyleHTMLTagsToText = true;
			GroupingObjectsSkipImages = false;
		}


		/// <summary>
		/// to  free up memory <br/> call dispose at last if you called parse twice and are done
		/// </summary>
		public override void Dispose()
		{
			// The page-object and image caches are emptied once; the base class and the
			// inline-image cache below are released on every call.
			if (!disposed) {

				if (pageimages != null) {
					pageimages.Clear();
					pageimages = null;
				}
				if (pageobjects != null) {
					pageobjects.Clear();
					pageobjects = null;
				}
			}

			// Each cached inline bitmap is a private copy made in DrawImage, so disposing it here
			// cannot affect bitmaps already handed out. Clearing afterwards lets a second Dispose
			// find an empty table.
			foreach (DictionaryEntry de in inlineImages) {
				Bitmap b = (Bitmap)de.Value;
				PDFUtils.DisposeBitmap(ref b);
			}
			inlineImages.Clear();
			base.Dispose();
		}
		/// <summary>
		/// Decoded inline images, keyed by the first four bytes of an MD5 of the raw image data
		/// read as an Int32. DrawImage stores a copy here and hands out further copies.
		/// </summary>
		private Hashtable inlineImages = new Hashtable();
		/// <summary>
		/// -1 means no inline image has been numbered yet. The first inline image gets id 0; the
		/// counter is then set to doc.ObjectCount + 1, so later inline images get ObjectCount + 2,
		/// and the file-name probe in writeImageToFile moves them past names already taken.
		/// </summary>
		private int currentInlineImageID = -1;


		/// <summary>
		/// get image from snap (do not fill the graphics)
		/// if image is flipped for example image will not be flipped in this function
		/// so that if you would fill snap.start rectangle it'll be drawn just like in the file
		/// </summary>
		/// <param name="snap"></param>
		/// <returns></returns>
		public Bitmap getImageUnscaled(PDFRenderingSnapshot snap)
		{
			// Decodes the raw image, applies its masks and redraws it at its own pixel size onto a
			// new 32bpp ARGB bitmap. The caller owns the returned bitmap; the decoder's bitmap is
			// always released in the finally block.
			PDFObject o = snap.GetImageObject(doc);

			Bitmap source = null;
			Bitmap newimage = null;

			try {
				// Decode errors are swallowed on purpose; a failed decode returns null, just like
				// a decoder that yields no bitmap.
				try {
					source = PDFImageDecoder.ImageDecode(o, doc);
				} catch {
				}
				if (source == null) {
					return null;
				}

				// Masks are applied before the copy, so transparency from soft masks survives into
				// the ARGB result.
				PDFImageDecoder.DoMasks(o.Dictionary, doc, ref source, snap);
				newimage = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);

				using (Graphics graph = Graphics.FromImage(newimage)) {

					PDFConverterBase.SetupGraphics(graph, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

					// Png output keeps alpha by clearing to transparent; every other format is
					// flattened onto white.
					if (imagetype == PDFUtils.ImageType.png) {
						graph.Clear(Color.Transparent);
					} else {
						graph.Clear(Color.White);
					}
					// A drawing failure leaves the cleared background in the result instead of
					// failing the whole extraction.
					try {
						graph.DrawImage(source, 0, 0, source.Width, source.Height);
					} catch (Exception) {
					}
				}
			} finally {
				PDFUtils.DisposeBitmap(ref source);
			}

			return newimage;
		}

		/// <summary>
		/// writes image to file
		/// </summary>
		/// <param name="snap"></param>
		/// <param name="savedVectorCanvas">canvas that collects vector drawings</param>
		/// <returns></returns>
		private string writeImageToFile(PDFRenderingSnapshot snap, ref Bitmap savedVectorCanvas)
		{
			// Returns the URL or path of the written image, or "" when nothing was written.
			// Callers treat "" as "not extracted" and leave the image out of ExtractedImages.
			Bitmap source = getImageUnscaled(snap);
			if (source == null) {
				return "";
			}
			// A PDFImageConverter instance returns "" here, so this class writes no image files
			// for it.
			try {

				// image converter overrides function and will not write images
				if (this is PDFImageConverter)
					return "";

				// An image that is one pixel wide or tall is painted onto the shared vector canvas
				// instead, with holdWriting true so it joins the pending vector run. The decoded
				// bitmap is passed as the tag, which DrawImage then uses in place of decoding
				// again.
				if (source.Width == 1 | source.Height == 1) {
					// too small => image is not an image, it is vector
					object tag = source;
					writeVectorAsImageToFile(snap, true, ref tag, snap.ImageID, ref savedVectorCanvas);
					snap.Tag = tag;
					return "";
				}

				int id;
				// resize image if necessary
				if (OptimizeImages) {
					// Target size in output pixels is the image matrix scale times the coordinate
					// scale, e.g. HScale 200 at scale 1.5 gives 300 px.
					PDFMatrix st = snap.Start.newCopy();
					int snapImageHeight = PDFUtils.PDFCoordinateRound(st.VScale * coordinatescaley);
					int snapImageWidth = PDFUtils.PDFCoordinateRound(st.HScale * coordinatescalex);

					// The image is downscaled only when both sides exceed the target by more than
					// 100 px; slightly larger images keep their native resolution.
					if (source.Width > snapImageWidth + 100 & source.Height > snapImageHeight + 100) {
						// scale to smallest
						if (source.Width > source.Height) {
							// Keeps the aspect ratio by fitting the longer side. Example: a
							// 2000x1000 source with target width 300 gets height 1000*300/2000 =
							// 150, so 300x150; Math.Max(1, …) guards a zero divisor.
							snapImageHeight = (int)Math.Round((double)source.Height * snapImageWidth / Math.Max(1, source.Width));
						} else {
							snapImageWidth = (int)Math.Round((double)source.Width * snapImageHeight / Math.Max(1, source.Height));
						}
						// change size
						Bitmap newimage = new Bitmap(snapImageWidth, snapImageHeight, PixelFormat.Format32bppArgb);

						using (Graphics graph = Graphics.FromImage(newimage)) {

							PDFConverterBase.SetupGraphics(graph, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

							if (imagetype == PDFUtils.ImageType.png) {
								graph.Clear(Color.Transparent);
							} else {
								graph.Clear(Color.White);
							}
							graph.DrawImage(source, new Rectangle(0, 0, snapImageWidth, snapImageHeight));
						}
						// The oversized decoded bitmap is released as soon as its scaled copy
						// exists; the finally block then releases the copy.
						PDFUtils.DisposeBitmap(ref source);
						source = newimage;
					}
				}


				// pick new image id if this is inline
				id = ((!snap.IsImageInline) ? snap.ImageID : snap.OriginalVisualOrderIndex);
				if (snap.IsImageInline) {
					// we need to special treat inline images				
					id = currentInlineImageID + 1;
					// Only the first inline image moves the counter, from -1 to doc.ObjectCount +
					// 1, so the counter is then above every object id the document uses.
					if (currentInlineImageID == -1) {
						currentInlineImageID = doc.ObjectCount + 1;
					}
				}

				Stream stream = null;
				string url = null;
				// Data-URI mode only needs the bytes in memory; the file path is built only for
				// on-disk output.
				if (EmbedImagesInDataURI) {
					stream = new MemoryStream();
				} else {

					// Images go into a sibling directory named after the document plus ".images".
					// File names follow "<PageNumber>i<id>.<ext>", e.g. page 2, object 15, png
					// gives "2i15.png".
					string s = PDFUtils.PrepareFileName(doc.filename) + ".images";
					if (!System.IO.Directory.Exists(s)) {
						Directory.CreateDirectory(s);
					}
					string filename = s + "\\" + PageNumber + "i" + id + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
					int c = 0;
					// When the name is taken, the id is raised until a free name is found. The id
					// actually used lives only in the returned path, which callers pass to
					// makeImageHTML.
					while ((c < 100 && System.IO.File.Exists(filename))) {
						//image exists, pick other file name
						id++;
						filename = s + "\\" + PageNumber + "i" + id + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
					}
					url = filename;
					stream = System.IO.File.OpenWrite(filename);
				}

				// write image
				switch (imagetype) {
					// The enum value picks the codec; the same enum name is used as the file
					// extension and in the data-URI MIME type.
					case PDFUtils.ImageType.jpg:
						source.Save(stream, ImageFormat.Jpeg);
						break;
					case PDFUtils.ImageType.bmp:
						source.Save(stream, ImageFormat.Bmp);
						break;
					case PDFUtils.ImageType.emf:
						source.Save(stream, ImageFormat.Emf);
						break;
					case PDFUtils.ImageType.tif:
						source.Save(stream, ImageFormat.Tiff);
						break;
					case PDFUtils.ImageType.gif:
						source.Save(stream, ImageFormat.Gif);
						break;
					case PDFUtils.ImageType.png:
						source.Save(stream, ImageFormat.Png);
						break;
				}
				// Flushing before ToArray makes sure every encoded byte is in the MemoryStream.
				stream.Flush();

				// write as html if we need to embed the image
				if (EmbedImagesInDataURI) {
					// Builds the data URI from the enum name, e.g. "data:image/png;base64,"
					// followed by the encoded bytes, which then replaces the null URL.
					url = "data:image/" + imagetype + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
				}

				// The stream is closed only after its bytes have been read for the data URI.
				stream.Dispose();

				return url;

			} finally {
				// Releases whichever bitmap source points to at this time (the decoded one or its
				// scaled copy) on every exit path, early returns included.
				PDFUtils.DisposeBitmap(ref source);
			}
		}

		/// <summary>
		/// Has two modes. With a snapshot, it draws that snapshot onto vectorCanvas, creating the
		/// canvas on first use. With holdWriting false, it crops the canvas, saves it, sets tag to
		/// {url, Point offset, Size} and disposes the canvas, so the next vector run starts on a
		/// fresh one. Callers flush by passing a null snapshot. Returns true only when an image was
		/// written.
		/// </summary>
		private bool writeVectorAsImageToFile(PDFRenderingSnapshot snap, bool holdWriting, ref object tag, int objectOriginalIndex, ref Bitmap vectorCanvas)
		{
			bool status = false;
			if ((snap != null)) {
				if (vectorCanvas == null) {
					// The canvas covers the whole extraction area in output pixels, e.g. a 612x792
					// area at scale 1.5 gives 918x1188; casting truncates fractions.
					vectorCanvas = new Bitmap((int)((extractionx1 - extractionx0) * coordinatescalex), (int)((extractiony1 - extractiony0) * coordinatescaley), PixelFormat.Format32bppArgb);
					using (Graphics g0 = Graphics.FromImage(vectorCanvas)) {
						if (imagetype == PDFUtils.ImageType.png) {
							g0.Clear(Color.Transparent);
						} else {
							g0.Clear(Color.White);
						}
					}
				}
				// A new Graphics is created for each snapshot and disposed right away; only the
				// bitmap persists between calls.
				Graphics g = Graphics.FromImage(vectorCanvas);
				try {
					// An ImageID of -1 marks a drawn path. Other ids reach here only from the
					// one-pixel-image case in writeImageToFile.
					if (snap.ImageID == -1) {
						DrawVector(ref snap, ref g);
					} else {
						DrawImage(snap, ref g, ref tag);
					}
				} finally {
					g.Dispose();
				}
			}

			// Nothing is saved while holdWriting is true or when no canvas was ever created, e.g.
			// a flush with no vectors pending.
			if ((!holdWriting && vectorCanvas != null)) {
				Point p;
				// AutoCrop trims the empty border and reports the crop's top-left in p;
				// makeImageHTML uses that point as the div's left/top.
				Image i1 = PDFUtils.AutoCrop(vectorCanvas, out p);
				if (i1 != null) {
					try {
						Stream stream = null;
						string url = null;
						if (EmbedImagesInDataURI) {
							stream = new MemoryStream();
						} else {

							string s = PDFUtils.PrepareFileName(doc.filename) + ".images";
							if (!Directory.Exists(s)) {
								Directory.CreateDirectory(s);
							}

							// Vector images are named "<PageNumber>v<index>.<ext>", using the last
							// snapshot of the run; File.Create overwrites an existing file of that
							// name.
							url = Path.Combine(s, PageNumber + "v" + objectOriginalIndex + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype));

							stream = System.IO.File.Create(url);
						}

						// write image
						switch (imagetype) {
							case PDFUtils.ImageType.jpg:
								i1.Save(stream, ImageFormat.Jpeg);
								break;
							case PDFUtils.ImageType.bmp:
								i1.Save(stream, ImageFormat.Bmp);
								break;
							case PDFUtils.ImageType.emf:
								i1.Save(stream, ImageFormat.Emf);
								break;
							case PDFUtils.ImageType.tif:
								i1.Save(stream, ImageFormat.Tiff);
								break;
							case PDFUtils.ImageType.gif:
								i1.Save(stream, ImageFormat.Gif);
								break;
							case PDFUtils.ImageType.png:
								i1.Save(stream, ImageFormat.Png);
								break;
						}
						stream.Flush();

						// write as html if we need to embed the image
						if (EmbedImagesInDataURI) {
							url = "data:image/" + imagetype + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
						}

						stream.Dispose();

						// Tag layout read back by makeImageHTML: [0] URL or data URI, [1] crop
						// offset as Point, [2] cropped size.
						tag = new object[] {
							url,
							p,
							new Size(i1.Width, i1.Height)
						};
						status = true;
					} finally {
						//May be the same bitmap as vectorCanvas when it was not cropped; vectorCanvas is disposed anyway.
						if (i1 != vectorCanvas) {
							i1.Dispose();
						}

						// The canvas is disposed and the caller's reference nulled whether or not
						// saving succeeded, so a new run allocates a new canvas.
						vectorCanvas.Dispose();
						vectorCanvas = null;
					}
				}
			}
			return status;
		}


		/// <summary>
		/// writes snapshot as image to given graphics object.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="g"></param>
		/// <param name="Tag"></param>
		private void DrawImage(PDFRenderingSnapshot current, ref Graphics g, ref object Tag)
		{
			// Draws with the snapshot's own transform rather than into a fixed rectangle.
			DrawImage(current, ref g, false, new Rectangle(), ref Tag);
		}

		/// <summary>
		/// writes snapshot as image to given graphics object
		/// </summary>
		/// <param name="current"></param>
		/// <param name="g"></param>
		/// <param name="fitIntoGivenRectangle"></param>
		/// <param name="rectToFitInto"></param>
		private void DrawImage(PDFRenderingSnapshot current, ref Graphics g, bool fitIntoGivenRectangle, Rectangle rectToFitInto, ref object SourceImageReplacement)
		{
			// Maps the image's unit square through its matrix to output pixels and draws it as a
			// parallelogram, so rotation, skew and flips in the PDF are reproduced on the canvas.
			PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

			PDFMatrix snapImageMatrix = current.Start.newCopy();

			// The page shift is added to the translation on a copy, so the snapshot's own matrix
			// is left unchanged.
			snapImageMatrix[2, 0] = snapImageMatrix[2, 0] + Shiftx;
			snapImageMatrix[2, 1] = snapImageMatrix[2, 1] + Shifty;
			// A PDF image fills the unit square of its own space, so transforming these corners
			// gives its placement on the page.
			PointD[] pts = {
				//--- X axis --Y axis--
				new PointD(0 , 1), // Top    left  corner
				new PointD(1, 1), // Top    right corner
				new PointD(1, 0), // Bottom right corner
				new PointD(0 , 0)	// Bottom left  corner
			};

			pts[0] = snapImageMatrix.CoordinateTransformation(pts[0]);
			pts[1] = snapImageMatrix.CoordinateTransformation(pts[1]);
			pts[2] = snapImageMatrix.CoordinateTransformation(pts[2]);
			pts[3] = snapImageMatrix.CoordinateTransformation(pts[3]);

			// Offsets that remove the bounding-box origin once the page is auto-rotated. At 0
			// degrees they are simply boundingy0 and boundingx0; at 90 degrees the two swap.
			double imageSkewHeight = Math.Abs((Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0) + Math.Abs((Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0);
			double imageSkewWidth = Math.Abs((Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0) + Math.Abs((Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0);


			for (int l = 0; l <= 3; l++) {
				pts[l].X = (pts[l].X - imageSkewWidth);
				// Turns PDF's upward y into a top-down y measured from the page height, e.g.
				// Height 792 and y 700 with no offset gives 92.
				pts[l].Y = Height + imageSkewHeight - pts[l].Y;
			}

			Bitmap source;
			// A bitmap passed in by the caller (the one-pixel-image path) wins, then a form's
			// pre-rendered image, and only otherwise is the image object decoded.
			if (SourceImageReplacement != null) {
				source = SourceImageReplacement as Bitmap;
			} else if (current.isformimage) {
				source = current.formimage;
			} else {
				PDFObject o = current.GetImageObject(doc);
				Bitmap bitmap = null;

				try {
					if (current.IsImageInline) {
						// cache decoded inline images by content hash to reduce memory consumption
						MD5CryptoServiceProvider mh = new MD5CryptoServiceProvider();
						// The cache key is the first four bytes of the MD5 of the raw inline data,
						// so identical inline images repeated on a page are decoded once.
						int hc = BitConverter.ToInt32(mh.ComputeHash(o.Data), 0);
						Bitmap tmp = (Bitmap)inlineImages[hc];
						if (tmp != null) {
							// A copy is handed out because the source bitmap is disposed at the
							// end of this method, while the cached one must stay alive.
							bitmap = new Bitmap(tmp);
						} else {
							bitmap = PDFImageDecoder.ImageDecode(o, doc);
							// The cache keeps its own copy, separate from the bitmap drawn and
							// disposed here.
							inlineImages[hc] = new Bitmap(bitmap);
						}
					} else {
						bitmap = PDFImageDecoder.ImageDecode(o, doc);
					}

					// An image that decodes to nothing is silently left out.
					if (bitmap == null) {
						return;
					}

					// Masks are applied after the cache lookup, so the cache holds unmasked
					// bitmaps and each use applies the snapshot's own masks.
					PDFImageDecoder.DoMasks(o.Dictionary, doc, ref bitmap, current);
					source = bitmap;
				} catch (Exception ex) {
					// Decode failures surface as ImageFormatException with the original exception
					// kept as inner exception.
					throw new ImageFormatException(ex.Message, ex);
				}
			}

			// Skips the draw when the three corners used for placement all lie beyond the same
			// page edge; corner 2 is not part of the test.
			if ((pts[0].X < 0 && pts[1].X < 0 && pts[3].X < 0) || (pts[0].X > Width && pts[1].X > Width && pts[3].X > Width) || (pts[0].Y < 0 && pts[1].Y < 0 && pts[3].Y < 0) || (pts[0].Y > Height && pts[1].Y > Height && pts[3].Y > Height)) {
				//image not visible
				return;
			}

			// scale coordinates to extracted image

			for (int l = 0; l <= 3; l++) {
				// fix rounding
				pts[l].X = PDFUtils.PDFCoordinateRound(pts[l].X * coordinatescalex);
				//fix rounding
				pts[l].Y = PDFUtils.PDFCoordinateRound(pts[l].Y * coordinatescaley + ExtraOffset);
			}

			// GDI+ maps the image's upper-left, upper-right and lower-left corners to these three
			// points, which fixes the fourth and gives the rotation or skew; drawing errors are
			// ignored.
			if (!fitIntoGivenRectangle) {
				try {
					g.DrawImage(source, new PointF[] { 
						pts[0].GetPointF(), 
						pts[1].GetPointF(), 
						pts[3].GetPointF() });
				} catch (Exception) {
				}
			} else {
				// Fit mode ignores the computed corners and stretches the image into the caller's
				// rectangle.
				g.DrawImage(source, rectToFitInto);
			}

			// The source is disposed whichever branch supplied it, including a caller's
			// replacement bitmap or the form image, so those cannot be drawn again after this
			// call.
			PDFUtils.DisposeBitmap(ref source);
		}



		#region constructors
		/// <summary>
		/// For subclasses: only the base is set up, InitVariables is not called and PageNumber is
		/// not looked up.
		/// </summary>
		protected PDFCSSConverter(int objid, PDFDocument doc)
			: base(objid, doc)
		{
		}

		/// <summary>
		/// Parameterless construction only applies the default extraction flags.
		/// </summary>
		protected PDFCSSConverter()
		{
			InitVariables();
		}
		#endregion

		#region other functions

		/// <summary>
		/// creates HTML converter and initializes variables
		/// you'll have to add "extractedimages" and "extractedimagesinline" from other converters
		/// if you wanted them to be ignored still
		/// </summary>
		/// <param name="objectID">page object ID</param>
		/// <param name="doc">Document</param>
		/// <param name="type">type of image to use. can be bmp, jpg or png.</param>
		/// <remarks></remarks>
		private PDFCSSConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
			: base(objectID, doc)
		{
			// The defaults are applied first, so callers may override them after the converter is
			// returned.
			InitVariables();

			// PageNumber is the zero-based position of the page in doc.Pages; it stays -1 when no
			// page has the given id, and then shows up in image file names as "-1i…".
			PageNumber = -1;
			for (int i = 0; i < doc.Pages.Count; i++) {
				if (doc.Pages[i].Id == objectID) {
					PageNumber = i;
					break;
				}
			}

			imagetype = type;
			// Scale from the page's own width to the requested output width, e.g. output 918 for a
			// 612-wide page gives 1.5.
			ScaleFactor = OutputPageWidth / Width;
		}
		#endregion

		#region functions for easy static access

		/// <summary>
		/// creates new converter objects for all pages in given document
		/// </summary>
		/// <remarks>
		/// in case there will be a need in future to create another set of converters
		/// for an already created set, possible issues of failed reference of images etc. within
		/// must be evaluated before its created.
		/// </remarks>
		/// <param name="doc">document that contains page</param>
		/// <param name="type">type of image to extract (jpg , bmp, png)</param>
		/// <returns></returns>
		public static PDFCSSConverter[] getCSSPages(PDFDocument doc, PDFUtils.ImageType type)
		{
			// One converter per page, in document page order; the converters do not share image
			// bookkeeping with one another.
			List<PDFCSSConverter> list = new List<PDFCSSConverter>();
			for (int i = 0; i < doc.Pages.Count; i++) {
				PDFPage page = doc.Pages[i];
				PDFCSSConverter cnv = new PDFCSSConverter(page.Id, doc, type);
				list.Add(cnv);
			}
			return list.ToArray();
		}

		/// <summary>
		/// create CSS to text converter for given page
		/// </summary>
		/// <param name="pid">page id</param>
		/// <param name="doc">document</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static PDFCSSConverter getCSSPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
		{
			// Builds a converter for a single page; pid must be a page object id, not a page
			// index.
			return new PDFCSSConverter(pid, doc, type);
		}
		#endregion

		/// <summary>
		/// When true, writeImageToFile downscales images much larger than their rendered size
		/// before saving.
		/// </summary>
		public bool OptimizeImages = true;


		private string makeImageHTML(PDFRenderingSnapshot imageSnap, object Tag)
		{
			// An empty saved-file name makes the image branch build the default "<page>i<id>"
			// path.
			return makeImageHTML(imageSnap, Tag, "");
		}

		private string makeImageHTML(PDFRenderingSnapshot imageSnap, object tag, string savedImageFile)
		{
			// Produces one positioned div with an img. For vectors, position and size come from
			// the crop data in tag. For images, a top-left offset is derived from the rotation
			// quadrant and flips, then combined with the shifted matrix translation.
			PDFMatrix snapImageMatrix = imageSnap.Start.newCopy();

			snapImageMatrix[2, 0] = snapImageMatrix[2, 0] + Shiftx;
			snapImageMatrix[2, 1] = snapImageMatrix[2, 1] + Shifty;

			// creates css/html for image
			string filename = "";

			// Rendered size in output pixels, never below 1, so a degenerate matrix still yields a
			// visible element.
			double height = Math.Max(1, snapImageMatrix.VScale * coordinatescaley);
			double width = Math.Max(1, snapImageMatrix.HScale * coordinatescalex);

			double left = 0;
			double bottom = 0;
			double top = 0;

			int degrees = 0;
			double angle = 0;
			bool flipX = false;
			bool flipY = false;

			double skewHeight = 0;
			double skewWidth = 0;


			// Must match the id rule in writeImageToFile so the default path points to the written
			// file.
			int id = (imageSnap.IsImageInline ? imageSnap.OriginalVisualOrderIndex : imageSnap.ImageID);

			if (imageSnap.IsVector) {
				// use temporary image filename

				try {
					// The tag written by writeVectorAsImageToFile already holds output-pixel
					// values, so no rotation math is needed for vectors.
					filename = (String)(((Object[])tag)[0]);
					Point p = (Point)(((Object[])tag)[1]);

					left = p.X;
					bottom = p.Y;
					snapImageMatrix[2, 0] = left + Shiftx;
					snapImageMatrix[2, 1] = bottom + Shifty;

					Size size = (Size)(((Object[])tag)[2]);
					height = size.Height;
					width = size.Width;

				} catch {
					// A malformed or missing tag leaves an HTML comment in place of the image
					// instead of throwing.
					return "<!-- error converting vector to image for HTML -->";
				}
			} else {
				// use image reference

				if (String.IsNullOrEmpty(savedImageFile)) {
					// Only reached when no saved path was passed, e.g. through the two-argument
					// overload.
					string s = PDFUtils.PrepareFileName(doc.filename) + ".images";
					filename = s + "\\\\" + PageNumber + "i" + id + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);
				} else {
					filename = savedImageFile;
				}

				// Whole-degree rotation of the image matrix; the quadrant branches below assume it
				// lies between -270 and 90.
				degrees = snapImageMatrix.RotationAnglei;
				angle = degrees * (Math.PI / 180);
				flipX = snapImageMatrix.FlipX;
				flipY = snapImageMatrix.FlipY;

				left = 0;
				// CSS places an element by its top-left while a PDF image's origin is its
				// bottom-left, so the unrotated case moves up by the height, e.g. 100 px for a 100
				// px tall image.
				bottom = -1 * height;
				// Unrotated: a horizontal flip moves the box left by its width, and a vertical
				// flip puts the top back at the origin.
				if (degrees == 0) {
					//default top left on canvas.
					if (flipX) {
						left -= width;
					}
					if (flipY) {
						bottom = 0;
					}

				} else if (degrees >= 0 && degrees <= 90) {
					// For 0–90 degrees only the vertical offset changes, e.g. 60 degrees and
					// height 100 gives bottom = -100 * 0.5 = -50.
					bottom = -1 * (height) * Math.Cos(angle);
				} else if (degrees < 0 && degrees >= -90) {
					// For -90 to 0 degrees the corner shifts both ways. At exactly -90 this gives
					// left = -height and bottom = -width.
					left = (height) * Math.Sin(angle);
					bottom = -1 * (height) * Math.Cos(angle) + (width) * Math.Sin(angle);
					if (flipY) {
						left -= ((width) * Math.Cos(angle));
					}
				}
				// For -180 to -90, the math uses the angle measured from 180, e.g. -120 becomes
				// 60.
				if (degrees < -90 && degrees >= -180) {
					double dgr = 180 + degrees;
					double angle1 = dgr * (Math.PI / 180);
					bottom = -1 * (width) * Math.Sin(angle1);
					left = -1 * (width) * Math.Cos(angle1) - (height) * Math.Sin(angle1);
					if (flipY) {
						left += ((width) * Math.Cos(angle1) + (height) * Math.Sin(angle1));
					}
					if (flipX) {
						bottom += ((height) * Math.Cos(angle1) - (width) * Math.Sin(angle1));
					}
				}
				// For -270 to -180, the angle is measured from 270, e.g. -240 becomes 30, and only
				// left moves.
				if (degrees < -180 && degrees >= -270) {
					double dgr = 270 + degrees;
					double angle1 = dgr * (Math.PI / 180);
					left = -1 * (width) * Math.Sin(angle1);
					bottom = 0;
				}

				// Same bounding-box origin correction as in DrawImage, so HTML and canvas
				// placement agree.
				skewHeight = Math.Abs((Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0) + Math.Abs((Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0);
				skewWidth = Math.Abs((Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0) + Math.Abs((Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0);
			}


			// The class chooses the CSS stacking level from GetStaticStyles: vectors sit below
			// images, and both sit below text.
			string markClass = "image";
			if (imageSnap.IsVector) {
				top = bottom + ExtraOffset;
				markClass = "vector";
			} else {
				// Top in output pixels = scale * (Height - (ty - skew)) + bottom + ExtraOffset.
				// Example: Height 792, ty 500, no skew, scale 1, bottom -100 gives 292 - 100 = 192
				// before ExtraOffset.
				top = coordinatescaley * (Height - ((snapImageMatrix[2, 1]) - skewHeight)) + bottom + ExtraOffset;
				left = coordinatescalex * ((snapImageMatrix[2, 0]) - skewWidth) + left;
			}
			// Numbers go through InvariantCulture so decimals use a dot whatever the thread
			// culture.
			StringBuilder s1 = new StringBuilder();
			s1.AppendFormat(
				CultureInfo.InvariantCulture,
				"<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;",
				new object[] { markClass, left, top });
			// Transform CSS is written only for inline images; XObject images get only left and
			// top.
			if (imageSnap.IsImageInline) {

				// Unrotated inline images express flips as a translate followed by scale(-1).
				if (degrees == 0) {
					//default top left on canvas.

					if (flipX || flipY) {
						// The translate brings a mirrored box back into place, e.g. a flipX image
						// 80 px wide gets "80px, 0px".
						string lefttop;
						if (flipX) {
							lefttop = width + "px, ";
						} else {
							lefttop = "0px, ";
						}
						if (flipY) {
							lefttop += -1 * (height) + "px";
						} else {
							lefttop += "0px";
						}

						// The same transform is repeated for the standard property and the webkit,
						// moz and o prefixes, so each engine finds one it understands.
						s1.Append("transform-origin:left 0px 0px;transform:translate(" + lefttop + ")");
						if (flipX) {
							s1.Append(" scaleX(-1)");
						}
						if (flipY) {
							s1.Append(" scaleY(-1)");
						}
						s1.Append(";");

						s1.Append("-webkit-transform-origin:0px 0px;-webkit-transform:translate(" + lefttop + ")");
						if (flipX) {
							s1.Append(" scaleX(-1)");
						}
						if (flipY) {
							s1.Append(" scaleY(-1)");
						}
						s1.Append(";");

						s1.Append("-moz-transform-origin:0px 0px;-moz-transform:translate(" + lefttop + ")");
						if (flipX) {
							s1.Append(" scaleX(-1)");
						}
						if (flipY) {
							s1.Append(" scaleY(-1)");
						}
						s1.Append(";");

						s1.Append("-o-transform-origin:left 0%;-o-transform:translate(" + lefttop + ")");
						if (flipX) {
							s1.Append(" scaleX(-1)");
						}
						if (flipY) {
							s1.Append(" scaleY(-1)");
						}
						s1.Append(";");

						// Old Internet Explorer filter form of the same flips.
						s1.Append("filter:");
						if (flipY) {
							s1.Append(" FlipV");
						}
						if (flipX) {
							s1.Append(" FlipH");
						}
						s1.Append(";");

					}
				} else {

					// Rotated inline images need a translate after rotate because the rotation
					// pivots on the top-left corner; the offsets below follow the same quadrant
					// split as above.
					double rotateLeft = 0;
					double rotateBottom = 0;
					if (degrees > 0 && degrees <= 90) {
						double cosL = (height * Math.Sin(angle));
						rotateLeft = -1 * (cosL * Math.Sin(angle));
						rotateBottom = (cosL * Math.Cos(angle));
					}
					if (degrees < 0 && degrees >= -90) {
						double cosL = -1 * (width) * Math.Sin(angle);
						rotateBottom = cosL * Math.Sin(angle);
						rotateLeft = cosL * Math.Cos(angle);
						if (flipY) {
							rotateBottom += (width * Math.Cos(angle));
						}
					}
					if (degrees < -90 && degrees >= -180) {
						double dgr = 180 + degrees;
						double angle1 = dgr * (Math.PI / 180);
						double cosL = (height * Math.Cos(angle1) + width * Math.Sin(angle1));
						double cosH = (width * Math.Cos(angle1));
						if (flipY) {
							cosH -= ((width) * Math.Cos(angle1) + (height) * Math.Sin(angle1));
						}
						if (flipX) {
							cosL -= ((height) * Math.Cos(angle1) - (width) * Math.Sin(angle1));
						}
						rotateBottom = -1 * cosH * Math.Cos(angle1);
						rotateLeft = cosH * Math.Sin(angle1);
						rotateLeft += (-1 * cosL * Math.Sin(1.5707963267948966 - angle1));
						rotateBottom += (-1 * cosL * Math.Cos(1.5707963267948966 - angle1));
					}
					if (degrees < -180 && degrees >= -270) {
						double dgr = 270 + degrees;
						double angle1 = dgr * (Math.PI / 180);
						double cosL = (height) * Math.Sin(angle1);
						double cosH = (width * Math.Sin(angle1) + height * Math.Cos(angle1));
						rotateBottom = -1 * (cosH) * Math.Sin(angle1);
						rotateLeft = -1 * (cosH) * Math.Cos(angle1);
						rotateBottom += cosL * Math.Cos(angle1);
						rotateLeft += (-1 * cosL * Math.Sin(angle1));
					}


					// Offsets are rounded to whole pixels before they are written into the CSS.
					rotateBottom = (int)Math.Round(rotateBottom, 0);
					rotateLeft = (int)Math.Round(rotateLeft, 0);
					// The first translate component is rotateBottom and the second rotateLeft, the
					// same order getRotationCSS uses.
					string lefttop = rotateBottom + "px, " + rotateLeft + "px";

					// The rotation uses the signed degrees from the matrix, with the quadrant
					// offset applied after it.
					s1.Append("transform-origin:left 0px 0px" + ";transform:rotate(" + degrees + "deg) translate(" + lefttop + ")");
					if (flipY) {
						s1.Append(" scaleX(-1)");
					}
					if (flipX) {
						s1.Append(" scaleY(-1)");
					}
					s1.Append(";");

					s1.Append("-webkit-transform-origin:0px 0px" + ";-webkit-transform:rotate(" + degrees + "deg) translate(" + lefttop + ")");
					if (flipY) {
						s1.Append(" scaleX(-1)");
					}
					if (flipX) {
						s1.Append(" scaleY(-1)");
					}
					s1.Append(";");


					s1.Append("-moz-transform-origin:0px 0px" + ";-moz-transform:rotate(" + degrees + "deg) translate(" + lefttop + ")");
					if (flipY) {
						s1.Append(" scaleX(-1)");
					}
					if (flipX) {
						s1.Append(" scaleY(-1)");
					}
					s1.Append(";");


					s1.Append("-o-transform-origin:left 0%" + ";-o-transform:rotate(" + degrees + "deg) translate(" + lefttop + ")");
					if (flipY) {
						s1.Append(" scaleX(-1)");
					}
					if (flipX) {
						s1.Append(" scaleY(-1)");
					}
					s1.Append(";");

					// Rounding to 12 places turns values such as cos(90°) ≈ 6e-17 into a clean 0
					// in the filter string.
					double m11 = Math.Round(Math.Cos(angle), 12); // Needed to "round" numbers since angle are in radians.
					double m12 = -1 * Math.Round(Math.Sin(angle), 12); // Negative due to html/CSS coordinate system, grows towards the bottom
					double m21 = Math.Round(Math.Sin(angle), 12);
					double m22 = Math.Round(Math.Cos(angle), 12);

					CultureInfo ci = CultureInfo.InvariantCulture;

					s1.Append("filter:progid:DXImageTransform.Microsoft.Matrix(M11="
							+ m11.ToString(ci)
							+ ", M12="
							+ m12.ToString(ci)
							+ ", M21="
							+ m21.ToString(ci)
							+ ", M22="
							+ m22.ToString(ci)
							+ ", sizingMethod='auto expand')");
					if (flipX) {
						s1.Append(" FlipV");
					}
					if (flipY) {
						s1.Append(" FlipH");
					}
					s1.Append(";");
				}


			}
			// A data URI is used as-is; escaping it would damage the base64 text.
			if (EmbedImagesInDataURI) {
				s1.AppendFormat(
				  CultureInfo.InvariantCulture,
				  "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\"",
				  new object[] { PDFUtils.PDFCoordinateRound(width), PDFUtils.PDFCoordinateRound(height), filename });
			} else {
				// The path is URI-escaped for the src attribute, then %5C is turned back into a
				// backslash so Windows separators stay readable; alt gets the bare file name.
				s1.AppendFormat(
				 CultureInfo.InvariantCulture,
				 "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\" alt=\"{3}\"",
				 new object[] { PDFUtils.PDFCoordinateRound(width), PDFUtils.PDFCoordinateRound(height), Uri.EscapeUriString(filename).Replace("%5C", "\\"), Path.GetFileName(filename) });
			}
			// Each image block ends with a line break, so the HTML has one line per element.
			s1.AppendLine("/></div>");

			return s1.ToString();
		}

		#region annotations
		/// <summary>
		/// Controls come before annotation overlays in the output; nothing is written when
		/// ExtractAnnotations is false.
		/// </summary>
		protected override string ParseAnnotations()
		{
			if (ExtractAnnotations) {
				// new annotations
				return ParseControlCSS() + ParseAnnotationCSS();
			} else {
				return "";
			}

		}

		/// <summary>
		/// Renders an annotation's normal appearance stream as annotation divs. It resolves /AP and
		/// /N, places the stream's BBox origin at the annotation rectangle's origin, loads the
		/// stream's resources and /Matrix into a rendering context, parses the content, and wraps
		/// each text or image snapshot in an annotation div.
		/// </summary>
		private string getAPNormalView(PDFDictionary d, double extray, double extrax)
		{
			string s = "";
			// /AP may be an inline dictionary ("<<…>>") or an indirect reference such as "12 0 R",
			// whose first token is the object id.
			string apid = d["/AP"];
			PDFDictionary vd = null;
			if (apid.StartsWith("<<")) {
				vd = new PDFDictionary(apid);
			} else {
				vd = doc.getDictionaryFromID(PDFUtils.IntParseFast(apid.Split(' ')[0]));
			}
			apid = vd["/N"];
			// /N is resolved as an indirect reference through its first token.
			vd = doc.getDictionaryFromID(PDFUtils.IntParseFast(apid.Split(' ')[0]));
			string bbox = vd["/BBox"];

			// Strips the brackets and collapses runs of spaces, e.g. "[ 0  0 100 50 ]" becomes "0
			// 0 100 50", so the split yields clean numbers.
			bbox = bbox.Substring(1, bbox.Length - 2).Trim();
			while ((bbox.IndexOf("  ") > -1)) {
				bbox = bbox.Replace("  ", " ");
			}
			string[] bb = bbox.Split(' ');
			// The appearance origin is the BBox lower-left plus the annotation rectangle origin
			// passed in by the caller, in PDF units.
			double x1 = PDFUtils.FloatParse(bb[0]) + extrax;
			double y1 = PDFUtils.FloatParse(bb[1]) + extray;


			PDFContentStreamParser p = new PDFContentStreamParser(this.unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);

			// Fonts come from the appearance stream's own resources first, then from the page
			// dictionary.
			List<PDFFont> frms = PDFContentStreamParser.getFonts(vd, ref doc, unknownchar);
			if (frms == null) {
				frms = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
			}


			PDFRenderingContext c = new PDFRenderingContext(ref this.doc, unknownchar, frms, AutoRotateAngle, OriginalWidth, OriginalHeight, this.Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);

			// A pure translation CTM moves the appearance stream to the annotation's position on
			// the page.
			PDFMatrix m = new PDFMatrix();
			m[2, 0] = x1;
			m[2, 1] = y1;
			c.setCM(m);
            
			if (vd["/Resources"] != null) {

				string res = vd["/Resources"];
				PDFDictionary rd = null;
				int d2 = 0;
				// A three-token value whose first token is an integer is treated as an indirect
				// reference; anything else is parsed as an inline dictionary.
				if (res.Split(' ').Length == 3 && PDFUtils.TryIntParseFast(res.Split(' ')[0], ref d2)) {
					rd = doc.getDictionaryFromID(d2);
				} else {
					rd = new PDFDictionary(vd["/Resources"]);
				}

				if (rd["/ExtGState"] != null) {
					c.graphicsstates = PDFUtils.nameList(rd["/ExtGState"], ref doc);
				}

				if (rd["/Pattern"] != null) {
					c.patterns = PDFUtils.nameList(rd["/Pattern"], ref doc);
				}

				if (rd["/Shading"] != null) {
					c.shadings = PDFUtils.nameList(rd["/Shading"], ref doc);
				}


			}



			// The form /Matrix is applied by running it as a "cm" operator, e.g. "[1 0 0 1 5 5]"
			// becomes "1 0 0 1 5 5 cm", so it composes with the translation set above.
			if ((vd["/Matrix"] != null)) {
				string matrix = vd["/Matrix"];
				matrix = matrix.Substring(1, matrix.Length - 2).Trim();

				matrix = matrix + " cm";
				IPDFContentOperator operator1 = new Transform();
				operator1.Str = matrix;
				c.ExecuteCommand(operator1, false, false);
			}


			List<PDFObject> imgs = new List<PDFObject>();
			List<PDFObject> iforms = new List<PDFObject>();
			// Color spaces fall back to the page dictionary, like the fonts.
			List<string> cs = PDFContentStreamParser.getColorspaces(vd, doc);
			if ((cs == null)) {
				cs = PDFContentStreamParser.getColorspaces(dict, doc);
			}

			PDFContentStreamParser.buildimageformList(ref vd, ref doc, out iforms, out imgs);

			// The same object the /N reference named, now fetched as a stream so its content can
			// be decoded.
			PDFObject r = doc.getObjectFromID(PDFUtils.IntParseFast(apid.Split(' ')[0]));

			MemoryStream s1 = new MemoryStream(PDFObjectDecoder.ByteDecoder(r, doc));
			// The decoded bytes are parsed with the prepared context, so the snapshots come back
			// already in page coordinates.
			List<PDFRenderingSnapshot> l = p.parse(ref s1, ref frms, ref c, ref imgs, ref iforms, ref cs, ref doc, true, false);

			s1.Close();
			imgs.Clear();
			iforms.Clear();
			frms.Clear();

			// A vector run that is still pending is remembered in prevSt and flushed when text
			// follows or at the end of the list.
			PDFRenderingSnapshot prevSt = null;
			Bitmap vectorCanvas = null;
			foreach (PDFRenderingSnapshot st in l) {

				// Drawn paths (image snapshots whose ImageID is -1) are skipped; text and raster
				// images each get their own annotation div.
				if (!st.IsImage || (st.ImageID != -1)) {
					string font = "";
					if (st.Font != null) {
						font = getHTMLFontCSS(st.Font);
					}
					// write start of text for this character

					s = s + ("<div class=\"annotation\" id=\"object" + r.Id + "\" style=\"" + getFontColorCSS(st) + getFontRotation(st.Start, st, st.End) + getCoords(st.End, st, st.Start) + getFontSizeCSS(st) + font + getFontColorCSS(st) + "\">");

					// images and vector graphics
					if ((st.IsImage)) {
						// Vector snapshots go onto the shared canvas with holdWriting true, so a
						// run of drawings becomes one image.
						if (st.ImageID == -1) {
							// vector graphics
							object v1 = null;
							writeVectorAsImageToFile(st, true, ref v1, st.OriginalVisualOrderIndex, ref vectorCanvas);
							st.Tag = v1;
							prevSt = st;
						} else {
							// image XObject or Inline image
							if ((st.IsImageInline && !ExtractedImagesInline.Contains(st.OriginalVisualOrderIndex)) || (!st.IsImageInline && !ExtractedImages.Contains(st.ImageID))) {
								// Images already listed in ExtractedImages or
								// ExtractedImagesInline were written earlier and are not written
								// again.
								string url = writeImageToFile(st, ref vectorCanvas);
								if (url != "") {
									if (st.IsImageInline) {
										ExtractedImagesInline.Add(st.OriginalVisualOrderIndex);
									} else {
										ExtractedImages.Add(st.ImageID);
									}
									// write to HTML
									st.Content = makeImageHTML(st, st.Tag, url);
									s = s + st.Content;
								}
							}
						}
					} else if ((prevSt != null && imagetype == PDFUtils.ImageType.png)) {
						// write to image
						prevSt.Tag = null;
						// Flushes the pending vector run before the text, but only for png output;
						// other formats keep gathering until the end.
						bool b = writeVectorAsImageToFile(null, false, ref prevSt.Tag, prevSt.OriginalVisualOrderIndex, ref vectorCanvas);
						if (b) {
							// write to HTML
							prevSt.Content = makeImageHTML(prevSt, prevSt.Tag);
							s = s + prevSt.Content;
						}

						prevSt = null;

					} else {
						// text
						st.Content = PDFUtils.replaceLowOrderASCII(st.Content);
						// Control characters are replaced first, then the text is encoded for
						// HTML.
						s = s + PDFUtils.ToHTMLUnicode(st.Content);
					}

					s = s + ("</div>\r\n"); //close div
				}
			}
			// also handle last vector graphics
			if ((prevSt != null)) {
				// write to image
				prevSt.Tag = null;
				// Writes the last pending vector run, which no later text flushed.
				bool b = writeVectorAsImageToFile(null, false, ref prevSt.Tag, prevSt.OriginalVisualOrderIndex, ref vectorCanvas);
				if (b) {
					// write to HTML
					prevSt.Content = makeImageHTML(prevSt, prevSt.Tag);
					s = s + prevSt.Content;
				}
			}

			// Releases a canvas that was started but never flushed, e.g. for non-png output.
			PDFUtils.DisposeBitmap(ref vectorCanvas);

			return s;


		}

		/// <summary>
		/// Writes overlays for three kinds of annotations: stamps get a tooltip div plus their
		/// rendered appearance, markup subtypes get a hidden popup with a link that shows it, and
		/// links with a URI action get a clickable area.
		/// </summary>
		private string ParseAnnotationCSS()
		{
			if ((annots == null)) {
				return string.Empty;
			}

			double angle = PDFUtils.Deg2Rad(AutoRotateAngle);
			double BBW0h0 = (boundingy0 * Math.Abs((Math.Sin(angle)))) + (boundingx0 * Math.Abs((Math.Cos(angle))));
			double BBW1 = (boundingy1 * Math.Abs((Math.Sin(angle)))) + (boundingx1 * Math.Abs((Math.Cos(angle))));
			double BBH0w0 = (boundingx0 * Math.Abs((Math.Sin(angle)))) + (boundingy0 * Math.Abs((Math.Cos(angle))));
			double BBH1 = (boundingx1 * Math.Abs((Math.Sin(angle)))) + (boundingy1 * Math.Abs((Math.Cos(angle))));

			StringBuilder s = new StringBuilder();
			// annots is walked in its stored order, so the overlays appear in that order in the
			// HTML.
			foreach (PDFDictionary d in annots) {
				if (d.IsSubtype("/Stamp")) {
					if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions) {
						// add annotation to the output HTML
						string rect = d["/Rect"];
						// The rectangle is used as left, top, width, height in output pixels.
						double[] r = ReadRect(rect);
						// Title and contents are passed through SecurityElement.Escape, so quotes
						// and angle brackets cannot break out of the title attribute.
						s.AppendFormat(
							CultureInfo.InvariantCulture,
							"<div class=\"annotation\" style=\"{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" title=\"{5}\r\n {6}\"></div>",
							new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), r[0], r[1], r[2], r[3], SecurityElement.Escape(doc.StringReader(d["/T"])), SecurityElement.Escape(doc.StringReader(d["/Contents"])) }
						).AppendLine();

						if ((d["/AP"] != null)) {
							// The raw /Rect is read again here, in PDF units, to supply the
							// appearance origin, e.g. "[10 20 110 70]" gives x0 10 and y0 20.
							rect = rect.Substring(1, rect.Length - 2).Trim();
							string[] xy = rect.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							double x0 = PDFUtils.FloatParse(xy[0]);
							double y0 = PDFUtils.FloatParse(xy[1]);
							s.Append(getAPNormalView(d, y0, x0));
						}

					}

				} else if (d.IsSubtype("/Text") || d.IsSubtype("/Line") || d.IsSubtype("/Square") || d.IsSubtype("/Circle") || d.IsSubtype("/Polygon") || d.IsSubtype("/PolyLine") || d.IsSubtype("/Highlight") || d.IsSubtype("/Underline") || d.IsSubtype("/Squiggly") || d.IsSubtype("/StrikeOut")) {
					if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions) {
						// add annotation to the output HTML
						double[] r = ReadRect(d["/Rect"]);
						// The popup is moved 200 scaled units to the left, and its opening link is
						// placed 130 px to the right of that, e.g. r[0] 500 at scale 1 puts the
						// popup at 300 and the link at 430.
						r[0] = (r[0] - (200 * coordinatescalex));
						string content = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/Contents"])).Trim();
						string title = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/T"]));
						// The element id comes from the /MyAdictId entry, so the link and its
						// popup refer to the same id.
						string idname = "annot" + d["/MyAdictId"];
						// Annotations with no contents produce no popup.
						if (content.Length > 0) {
							// a link is shown first; when user clicks on it the annotation
							// becomes visible over other elements as absolutely positioned layout

							content = content.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<p/>");

							// The first div is the visible link; the second is the hidden popup,
							// and its title link hides it again.
							s.AppendFormat(
								CultureInfo.InvariantCulture,
								"<div class=\"annotation2\" style=\"left:{0:F1}px;top:{1:F1}px;\"><a href=\"#\" onclick=\"document.getElementById('{2}').style.visibility='visible';return false;\">Annotation</a></div>",
								new object[] { r[0] + (130), r[1], idname }
							).AppendLine().AppendFormat(
								CultureInfo.InvariantCulture,
								"<div class=\"annotation2\" id=\"{0}\" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;left:{1:F1}px;top:{2:F1}px;width:197px;height:240px;\">",
								new object[] { idname, r[0], r[1] }
							).AppendFormat(
								"<a href=\"#\" onclick=\"document.getElementById('{0}').style.visibility='hidden';return false;\">{1}</a><p/><hr/><p/>{2}</div>",
								idname, title, content
							).AppendLine();
						}
					}

				} else if (d.IsSubtype("/Link") && d["/Dest"] == null && d["/A"] != null && ExtractLinkAnnotations) {

					string dest = d["/A"];
					PDFDictionary dv = null;
					if (dest.StartsWith("<<")) {
						dv = new PDFDictionary(dest);
					} else {
						dv = doc.getDictionaryFromID(PDFUtils.IntParseFast(dest.Split(' ')[0]));
					}

					string uri = dv["/URI"] != null ? doc.StringReader(dv["/URI"]) : null;
					// URIs with script or data schemes are dropped, so only ordinary URIs become
					// click targets.
					if (uri != null && !IsScriptUri(uri)) {
						double[] r = ReadRect(d["/Rect"]);

						// Each value is encoded for its context: HTML encoding for the title, the
						// JavaScript escaping below for the onclick string, and the dummy image
						// stretches to the link rectangle.
						s.AppendFormat(
							CultureInfo.InvariantCulture,
							"<div class=\"annotation\" style=\"cursor:pointer;{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" ",
							new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), r[0], r[1], r[2], r[3] }
							 ).AppendFormat(
							"title=\"{0}\" onclick=\"document.location='{1}';\"><img class=\"dummyimg\" width=\"{2}\" height=\"{3}\" src=\"data:image/gif;base64,R0lGODlhAQABAJH/AP///wAAAMDAwAAAACH5BAEAAAIALAAAAAABAAEAQAICVAEAOw==\" /></div>",
							new object[] { PDFUtils.ToHTMLUnicode(uri), EscapeJavaScriptString(uri), PDFUtils.PDFCoordinateRound(r[2]), PDFUtils.PDFCoordinateRound(r[3]) }
						).AppendLine();

					}
				}
			}
			return s.ToString();
		}

		/// <summary>
		/// Tests the scheme after removing every character at or below space, so "\tJavaScript:x"
		/// or "java script:x" are still caught; matching ignores case.
		/// </summary>
		private static bool IsScriptUri(string uri)
		{
			StringBuilder sb = new StringBuilder(uri.Length);
			foreach (char c in uri) {
				if (c > ' ') {
					sb.Append(c);
				}
			}
			string s = sb.ToString();
			// Covers javascript:, vbscript: and data: schemes.
			return s.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) || s.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase) || s.StartsWith("data:", StringComparison.OrdinalIgnoreCase);
		}

		private static string EscapeJavaScriptString(string value)
		{
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value) {
				// The single quote is not in this list, which is what protects the '…' string in
				// the onclick.
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.~:/?#[]@!$()*+,;=%".IndexOf(c) >= 0) {
					sb.Append(c);
				} else {
					sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
			}
			return sb.ToString();
		}
		#endregion

		#region controls
		/// <summary>
		/// Turns form widgets into HTML controls. Widgets with /FT are handled by type: /Ch becomes
		/// a select, an empty /Tx becomes an input or textarea, and /Btn becomes a push button or a
		/// radio. Widgets without /FT but with a /Parent whose type is /Tx become a span or
		/// textarea holding the parent's value.
		/// </summary>
		private string ParseControlCSS()
		{
			StringBuilder s = new StringBuilder();
			if ((annots == null)) {
				return string.Empty;
			}

			foreach (PDFDictionary d in annots) {
				if (d.IsSubtype("/Widget")) {
					if ((d["/FT"] != null)) {
						if ((d["/FT"] == "/Ch")) {
							//dropdown box

							// get options
							List<String> alternatives = new List<string>();
							// Options come from /Opt, inline or through a reference, and are
							// collected as raw literal-string contents.
							if ((d["/Opt"] != null)) {
								string opt = d["/Opt"];

								if (!PDFUtils.StartsWith(opt, '[')) {
									// must be a link
									opt = doc.ExpandObject(PDFUtils.IntParseFast(opt.Split(' ')[0]));
								}
								bool open = false;
								string tmp = "";
								// Collects the text inside each (…) literal; a backslash copies
								// itself and the next character, so "(B\)C)" gives one option,
								// "B\)C".
								for (int i = 0; i < opt.Length; i++) {
									char bf = opt[i];
									if (!open && bf == '(') {
										// begin option
										open = true;
									} else if (open) {
										if (bf == ')') {
											// end option
											alternatives.Add(tmp);
											tmp = "";
											open = false;
										} else if (bf == '\\') {
											// possibly escaped character
											tmp += bf.ToString();
											tmp += opt[i + 1].ToString();
											i += 1;
										} else {
											tmp += bf.ToString();
										}
									}

								}
							}

							// convert to selected encoding
							String[] buffer = new string[alternatives.Count];
							for (int i = 0; i < alternatives.Count; i++) {
								// Each option is wrapped in parentheses again so StringReader can
								// apply PDF string escapes and encoding.
								buffer[i] = doc.StringReader("(" + alternatives[i] + ")");
							}

							//new canvas output
							if ((ExtractComboboxValues || ExtractCombobox || ExtractComboboxActions)) {
								double[] r = ReadRect(d["/Rect"]);
								// Font size is the field height minus 5, reset to
								// int(10*fontscale) when above int(12*fontscale); with fontscale
								// 1, height 16 gives 11 and height 30 gives 10.
								double fs = r[3] - 5;
								if (fs > (int)(12 * fontscale)) {
									fs = (int)(10 * fontscale);
								}

								string ffstr = d["/Ff"] != null ? d["/Ff"] : "0";
								// BitArray index n holds flag bit n+1, so ff[17] is field flag bit
								// 18 (Combo). A choice field without that bit is written with the
								// multiple attribute.
								BitArray ff = new BitArray(new int[] { PDFUtils.IntParseFast(ffstr) });

								bool multiSelect = !ff[17]; // maybe ff(21) should be used insted ff(17)
								String mtag = multiSelect ? "multiple " : "";
								s.AppendFormat(
									CultureInfo.InvariantCulture,
									"<select class=\"control\" style=\"font-size:{0:F1}px;{1}left:{2:F1}px;top:{3:F1}px;font-size:{4:F1}px;width:{5:F1}px;height:{6:F1}px;\" {7}name=\"{8}\">",
									new object[] { fs, getRotationCSS(AutoRotateAngle, r[2], r[3]), r[0], r[1], fs, r[2], r[3], mtag, doc.StringReader(d["/T"]) }
								).AppendLine();

								String value = "";
								// /V overrides /DV, so a current value beats the default when the
								// selection is matched by text.
								if ((d["/DV"] != null))
									value = doc.StringReader(d["/DV"]);
								if ((d["/V"] != null))
									value = doc.StringReader(d["/V"]);

								//finding default index
								List<int> defIndexes = new List<int>();
								// When /I gives selected indices, selection is by position;
								// otherwise an option is selected when its text equals the value.
								if ((d["/I"] != null)) {
									string opt = d["/I"];

									if (!PDFUtils.StartsWith(opt, '[')) {
										// must be a link
										opt = doc.ExpandObject(PDFUtils.IntParseFast(opt.Split(' ')[0]));
									}
									// Strips the array brackets, e.g. "[0 2]" gives indices 0 and
									// 2.
									opt = opt.Substring(1, opt.Length - 2).Trim();
									foreach (String idef in opt.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
										defIndexes.Add(PDFUtils.IntParseFast(idef));
									}
								}
								if (defIndexes.Count > 0) {
									int i = 0;
									foreach (String sel in buffer) {
										s.AppendFormat(
											CultureInfo.InvariantCulture,
											"<option style=\"font-size:{0:F1}px;\"", new object[] { fs });

										if (defIndexes.Contains(i)) {
											s.Append(" selected");
										}
										s.AppendFormat(
											" value=\"{0}\">{0}</option>", SecurityElement.Escape(sel))
											.AppendLine();

										i++;
									}
								} else {
									foreach (String sel in buffer) {
										s.AppendFormat(
											CultureInfo.InvariantCulture,
											"<option style=\"font-size:{0:F1}px;\"", new object[] { fs });
										if (sel == value) {
											s.Append(" selected");
										}
										s.AppendFormat(
											" value=\"{0}\">{0}</option>", SecurityElement.Escape(sel))
											.AppendLine();
									}
								}

								s.AppendLine("</select>");





							}

						} else if ((d["/FT"] == "/Tx")) {
							//editable text box

							if ((ExtractEditBoxes && !controlAsText)) {
								// Only text fields with neither a default nor a current value
								// become inputs here.
								string dv = doc.StringReader(d["/DV"]);
								string v = doc.StringReader(d["/V"]);
								if (((dv == null || dv.Trim().Length == 0) && (v == null || v.Trim().Length == 0))) {
									double[] r = ReadRect(d["/Rect"]);
									double fs = r[3] - 5;
									if (fs > (12 * fontscale)) {
										fs = 10 * fontscale;
									}

									string ffstr = d["/Ff"] != null ? d["/Ff"] : "0";
									BitArray ff = new BitArray(new int[] { PDFUtils.IntParseFast(ffstr) });
									// ff[12] and ff[13] are flag bits 13 and 14, Multiline and
									// Password; a multiline field becomes a textarea and the type
									// string is then unused.
									bool cMultiLine = ff[12]; // seen also in PDFBOX
									bool cPassword = ff[13]; // seen also in PDFBOX

									String ptype = cMultiLine ? "" : (cPassword ? "password" : "text");
									string name = doc.StringReader(d["/T"]);

									if (cMultiLine) {
										s.AppendFormat(
											CultureInfo.InvariantCulture,
										  "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">",
										  new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), fs, r[0], r[1], r[2], r[3], name }
									  ).AppendLine("</textarea>");

									} else {
										s.AppendFormat(
											CultureInfo.InvariantCulture,
										  "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" />",
										  new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), fs, r[0], r[1], r[2], r[3], name, ptype }
									  ).AppendLine();
									}
								}
							}

						} else if ((d["/FT"] == "/Btn")) {
							//button

							string ffstr = d["/Ff"] != null ? d["/Ff"] : "0";
							BitArray ff = new BitArray(new int[] { PDFUtils.IntParseFast(ffstr) });

							// ff[16] is flag bit 17, Pushbutton; its caption comes from /MK /CA.
							if (ff[16]) {
								if (ExtractButtons || ExtractButtonValues || ExtractButtonActions) {
									double[] r = ReadRect(d["/Rect"]);
									double fs = r[3] - 6;
									if (fs > (10 * fontscale)) {
										fs = 10 * fontscale;
									}


									PDFDictionary mk = doc.getDictionaryFromString(d["/MK"]);
									String value = mk != null ? doc.StringReader(mk["/CA"]) : "";

									s.AppendFormat(
										CultureInfo.InvariantCulture,
										"<input type=\"button\" class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{7}\"/>",
										new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), fs, r[0], r[1], r[2], r[3], doc.StringReader(d["/T"]), value }
									).AppendLine();
								}
							}

							// ff[15] is flag bit 16, Radio; the name and current value are read
							// from the parent field when there is one.
							if (ff[15]) {
								// radios
								if ((ExtractRadios || ExtractRadioValues || ExtractRadioActions)) {

									double[] r = ReadRect(d["/Rect"]);
									PDFDictionary wrk = doc.getDictionaryFromString(d["/Parent"]);
									// get name
									string name = doc.StringReader(wrk != null ? wrk["/T"] : d["/T"]);
									// get value
									string value = doc.StringReader(wrk != null ? wrk["/V"] : d["/T"]);
									if (value != null)
										value = value.TrimStart('/');
									// get AP/N (states)
									PDFDictionary AP = doc.getDictionaryFromString(d["/AP"]);
									// get states from AP/N
									PDFDictionary states = doc.getDictionaryFromString(AP["/N"]);

									// by convention the first state is the clicked state
									// and last the un-clicked off state
									string state = states.GetFirstKey().TrimStart('/');
									// A radio is checked when the group value equals its first
									// appearance-state name, e.g. /V /Yes with first /N key /Yes.
									string checkedvalue = (value == state ? " checked=\"checked\"" : "");

									// The radio is drawn 4 px left of the widget rectangle.
									s.AppendFormat(
										CultureInfo.InvariantCulture,
										"<input type=\"radio\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />",
										new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), r[0] - 4, r[1], r[3], name, state, checkedvalue }
									).AppendLine();

								}
							}

						}
					} else if ((d["/Parent"] != null)) {
						//checkBoxes and editBoxes
						string p = d["/Parent"];
						// Only the first token of the parent reference is used as the object id.
						p = (p.Split(' '))[0];
						PDFDictionary q = doc.getDictionaryFromID(PDFUtils.IntParseFast(p));
						// Only parents of type /Tx are handled; other kid widgets produce nothing
						// here.
						if ((q["/FT"] == "/Tx")) {
							// edit box

							// click on editbox
							if ((ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)) {
								double[] r = ReadRect(d["/Rect"]);
								double fs = r[3] - 5;
								if (fs > (12 * fontscale)) {
									fs = 10 * fontscale;
								}

								if (controlAsText) {
									// add as div (behaves like normal text on all controls)
									s.AppendFormat(
										CultureInfo.InvariantCulture,
										"<span class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">",
										new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), fs, r[0], r[1], r[2], r[3] }
									);
									// Here /DV is preferred and /V is used only when the default
									// is blank, the reverse of the choice-field order.
									string content = doc.StringReader(q["/DV"]);
									if ((content == null || content.Trim().Length == 0)) {
										content = doc.StringReader(q["/V"]);
									}
									if ((content == null)) {
										content = "";
									}
									s.Append(SecurityElement.Escape(content)).AppendLine("</span>");

								} else {
									// add as textfield
									s.AppendFormat(
										CultureInfo.InvariantCulture,
										"<textarea class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;",
										new object[] { getRotationCSS(AutoRotateAngle, r[2], r[3]), fs, r[0], r[1], r[2], r[3] }
									);
									// Same value lookup as the span branch, but the result goes
									// between textarea tags.
									string content = doc.StringReader(q["/DV"]);
									if ((content == null || content.Trim().Length == 0)) {
										content = doc.StringReader(q["/V"]);
									}
									if ((content == null)) {
										content = "";
									}
									s.Append("\" name=\"").Append(doc.StringReader(q["/T"])).Append("\">").Append(content).AppendLine("</textarea>");
								}


							}

						}
					} // end widget
				}// end if
			}// end if each
			return s.ToString();
		}
		#endregion

		#region public function
		/// <summary>
		/// Builds one page block: a page div sized to the scaled page, with the controls and
		/// annotations first and the page content after them; stacking is left to the CSS classes.
		/// </summary>
		public virtual string Parse()
		{
			// creates HTML page from snapshot objects
			StringBuilder s = new StringBuilder();

			// The page size in output pixels, e.g. 612x792 at scale 1.5 gives 918x1188.
			double h = this.coordinatescaley * Height;
			double w = this.coordinatescalex * Width;

			s.AppendLine("<!-- page begin -->");
			s.AppendFormat(
				CultureInfo.InvariantCulture,
				"<div class=\"page\" style=\"width:{0:F1}px;height:{1:F1}px;\">", new object[] { w, h }
			).AppendLine();

			// move annotations to top of the page since its text only and css browsers should still show them within rect
			s.AppendLine(ParseAnnotations());

			s.AppendLine(ParseCSS());

			s.AppendLine("</div>");
			s.AppendLine("<!-- page end -->");
			s.AppendLine("<p/>");

			return s.ToString();

		}
		#endregion

		#region text
		List<PDFRenderingSnapshot> pageobjects = null;

		/// <summary>
		/// returns page objects
		/// </summary>
		/// <returns></returns>
		private List<PDFRenderingSnapshot> GetPageObjects()
		{
			// Built once from the base's normalized objects and reused until ParseCSS or Dispose
			// resets it to null.
			if ((pageobjects == null)) {
				if (HighPrecisionTextCSSPositioning) {
					pageobjects = base.NormalizedPageObjects(ExtractTcSpace, false, false);
				} else {
					pageobjects = base.NormalizedPageObjects(ExtractTcSpace, false, false);
				}
			}
			return pageobjects;
		}

		/// <summary>
		/// prases the text in vector pdf-files into CSS
		/// vector images to images 
		/// images to images
		/// handles rotation, text position, text size, text color
		/// very accurate on html canvas and some browsers
		/// you can change size to anything you want or scale while preserving everything
		/// works with sub-scripting and super-scripting
		/// </summary>
		/// <returns></returns>
		private string ParseCSS()
		{
			// Walks the page objects once. Raster images inside the extraction area are written
			// immediately and their URLs kept. Drawings build up on the shared canvas and are
			// flushed into vector images at text boundaries (png only) or at the end. Text inside
			// the area, clipped per character when needed, is collected and then written in
			// font-grouped spans, followed by the image and vector divs.
			bool wholepage = IsExtractingWholePage();
			GetPageObjects();

			// parse the text
			PDFRenderingSnapshot current = null;

			// Text, images and vectors are gathered separately because they are written in that
			// order after the loop, not in page order.
			List<PDFRenderingSnapshot> targetobjs = new List<PDFRenderingSnapshot>();
			List<KeyValuePair<PDFRenderingSnapshot, string>> images = new List<KeyValuePair<PDFRenderingSnapshot, string>>();
			List<PDFRenderingSnapshot> vectors = new List<PDFRenderingSnapshot>();
			double x0 = extractionx0;
			double x1 = extractionx1;
			double y0 = extractiony0;
			double y1 = extractiony1;
			PDFRenderingSnapshot previousVectorSnap = null;
			Bitmap vectorCanvas = null;
			for (int i = 0; i < pageobjects.Count; i++) {
				current = pageobjects[i];

				// Image snapshots with an ImageID are rasters, and -1 marks a drawn path.
				if (current.IsImage) {

					// ensure we don't extract inline image more than once
					if (current.ImageID != -1) {
						// image XObject or inline image
						if (EnableImagesLayer && (wholepage || (!(current.Start[2, 0] < x0) && !(current.Start[2, 0] > x1) && !(current.Start[2, 1] < y0) && !(current.Start[2, 1] > y1))) && ((current.IsImageInline && !ExtractedImagesInline.Contains(current.OriginalVisualOrderIndex)) || (!current.IsImageInline && !ExtractedImages.Contains(current.ImageID)))) {

							// An image is written only when the images layer is on, its origin is
							// inside the extraction area (or the whole page is extracted) and it
							// was not written before.
							string url = writeImageToFile(current, ref vectorCanvas);
							if (url != "") {
								if (current.IsImageInline) {
									ExtractedImagesInline.Add(current.OriginalVisualOrderIndex);
								} else {
									ExtractedImages.Add(current.ImageID);
								}
								// The saved path is kept with the snapshot so makeImageHTML points
								// at the file actually written.
								images.Add(new KeyValuePair<PDFRenderingSnapshot, string>(current, url));
							}
						}

					} else {
						// Vector image
						if (EnableVectorImagesLayer) {
							// The tag starts empty; drawings on the canvas build up until the run
							// is flushed, and the run is named after its last snapshot.
							object tag = null;
							writeVectorAsImageToFile(current, true, ref tag, current.OriginalVisualOrderIndex, ref vectorCanvas);
							current.Tag = tag;
							previousVectorSnap = current;
						}
					}
				} else {
					// Only png output splits vector runs at text; other formats gather every
					// drawing on the page into one image written after the loop.
					if (previousVectorSnap != null &&
						(imagetype == PDFUtils.ImageType.png)) {
						// write parsed progressed vectors/images before we hit a text (if any)
						previousVectorSnap.Tag = null;
						// A null snapshot with holdWriting false only saves and resets the canvas,
						// filling the tag that makeImageHTML reads.
						bool b = writeVectorAsImageToFile(null, false, ref previousVectorSnap.Tag, previousVectorSnap.OriginalVisualOrderIndex, ref vectorCanvas);
						if (b) {
							// write to HTML
							vectors.Add(previousVectorSnap);
						}

						previousVectorSnap = null;
					}
					// With RectanglePrecisionChar every run goes on to the per-character check;
					// otherwise a run is kept only when its start point lies inside the area.
					if (RectanglePrecisionChar || (!(current.Start[2, 0] < x0) && !(current.Start[2, 0] > x1) && !(current.Start[2, 1] < y0) && !(current.Start[2, 1] > y1))) {
						// Runs made only of spaces, or empty, are dropped.
						bool blne = true;
						for (int v = 0; v < current.Content.Length; v++) {
							char b = current.Content[v];
							if (b != ' ') {
								blne = false;
								break;
							}
						}
						if (!blne) {
							if (HighPrecisionTextCSSPositioning) {
								targetobjs.Add(current);
							} else {
								// For partial-page extraction, each character is kept only when
								// both its start and its advanced end lie in the area. Start and
								// End are moved to the first and last kept characters, and Content
								// is cut down to them.
								if (!wholepage && RectanglePrecisionChar) {
									PDFMatrix mO = current.Start.newCopy();
									PDFMatrix mbk;
									double utop0 = current.Start[2, 0];
									double utop1 = current.Start[2, 1];
									// utop1 is the start y after adjustXY for auto-rotation; it is
									// used for the lower-bound test on every character.
									PDFConverterBase.adjustXY(AutoRotateAngle, current, ref utop0, ref utop1);
									Boolean valInner = false;
									StringBuilder ssb = new StringBuilder();
									for (int v = 0; v < current.stringwidths.Count; v++) {
										Boolean valPrev = false;
										if ((mO[2, 0] >= x0) && (mO[2, 0] <= x1) && (utop1 >= y0) && (mO[2, 1] <= y1)) {
											valPrev = true;
										} else {
											if (valInner) {
												current.End = mO.newCopy();
												break;
											}
										}
										mbk = mO.newCopy();
										// Advances the pen by this glyph's width, giving the
										// character's end point.
										mO = mO.updateMatrix(Convert.ToDouble(current.stringwidths[v]));
										if (valPrev && ((mO[2, 0] >= x0) && (mO[2, 0] <= x1) && (utop1 >= y0) && (mO[2, 1] <= y1))) {
											if (!valInner) {
												valInner = true;
												current.Start = mbk.newCopy();
											}
											ssb.Append(current.ContentAsStringBuilder[v]);
										} else {
											if (valInner) {
												current.End = mbk.newCopy();
												break;
											}
										}
									}
									// A run with no character inside the area is left out.
									if (ssb.Length > 0) {
										current.Content = ssb.ToString();
										targetobjs.Add(current);
									}
								} else {
									targetobjs.Add(current);
								}
							}

						}
					}
				}
			}

			// add last page vector
			if ((previousVectorSnap != null)) {
				// write to image
				previousVectorSnap.Tag = null;
				// Writes a vector run still pending at the end of the page, whatever the image
				// format.
				bool b = writeVectorAsImageToFile(null, false, ref previousVectorSnap.Tag, previousVectorSnap.OriginalVisualOrderIndex, ref vectorCanvas);
				if (b) {
					// write to HTML
					vectors.Add(previousVectorSnap);
				}
			}

			// done with pageobjects (the list is the base's cache of normalized objects)
			pageobjects = null;

			// write target objects to html canvas
			PDFRenderingSnapshot previousTarget = null;
			StringBuilder sb = new StringBuilder();

			// Consecutive runs in the same font share one styled span, so the font CSS is written
			// once per group.
			for (int i = 0; i < targetobjs.Count; i++) {
				current = targetobjs[i];

				// write new styles
				if ((!current.SameFont(previousTarget))) {
					if ((previousTarget != null)) {
						sb.AppendLine("</span>");
					}
					// The wrapper span carries color, size, family, style and weight; each text
					// span inside it adds only position and rotation.
					sb.AppendLine("<span style=\"" + getFontColorCSS(current) + getFontSizeCSS(current) + getHTMLFontCSS(current.Font) + current.Font.getFontStyleCSS() + current.Font.getFontWeightCSS() + "\">");
				}

				writeText(ref current, ref previousTarget, ref sb);
				previousTarget = current;
			}

			// close last span
			if ((previousTarget != null)) {
				sb.AppendLine("</span>");
			}

			// write images
			if ((EnableImagesLayer)) {
				// Images and vectors follow the text in the HTML; their stacking comes from the
				// z-index of their CSS classes.
				for (int i = 0; i < images.Count; i++) {
					current = images[i].Key;
					sb.Append(makeImageHTML(current, current.Tag, images[i].Value));
				}
			}

			if ((EnableVectorImagesLayer)) {
				for (int i = 0; i < vectors.Count; i++) {
					current = vectors[i];
					sb.Append(makeImageHTML(current, current.Tag));
				}
			}

			// Releases a canvas left over from a run that was never flushed.
			PDFUtils.DisposeBitmap(ref vectorCanvas);

			return sb.ToString();


		}
		#endregion

		#region images
		/// <summary>
		/// Raster image snapshots of the page, in page-object order; the index arguments of the
		/// public image methods refer to this list.
		/// </summary>
		private List<PDFRenderingSnapshot> pageimages = null;
		/// <summary>
		/// gets image objects from page
		/// can be used to get all images from page without intersecting with other objects
		/// vector images are not included
		/// </summary>
		/// <returns>PDFRenderingSnapshot (represents images that are present on the page)</returns>
		/// <remarks></remarks>
		private List<PDFRenderingSnapshot> GetImageObjects()
		{
			// Cached until ResetImagesList or Dispose sets it to null.
			if ((pageimages != null)) {
				return pageimages;
			}

			bool wholepage = IsExtractingWholePage();
			double x0 = extractionx0;
			double x1 = extractionx1;
			double y0 = extractiony0;
			double y1 = extractiony1;

			GetPageObjects();
			pageimages = new List<PDFRenderingSnapshot>();
			// Drawn paths (ImageID -1) are excluded, and so are images whose origin lies outside
			// the extraction area when only part of the page is extracted.
			for (int i = 0; i < pageobjects.Count; i++) {
				PDFRenderingSnapshot snap = pageobjects[i];
				if ((snap.IsImage && snap.ImageID != -1)) {
					if (wholepage || (!(snap.Start.X < x0) && !(snap.Start.X > x1) && !(snap.Start.Y < y0) && !(snap.Start.Y > y1))) {
						pageimages.Add(snap);
					}
				}
			}

			return pageimages;
		}

		/// <summary>
		/// Fills the cache on first use, so this works as the entry call before indexing.
		/// </summary>
		public int GetImageObjectsCount()
		{
			if ((pageimages == null)) {
				GetImageObjects();
			}
			return pageimages.Count;
		}

		/// <summary>
		/// The next image call rebuilds the list, e.g. after the extraction area has changed.
		/// </summary>
		public void ResetImagesList()
		{
			this.pageimages = null;
		}

		/// <summary>
		/// retrieves image from index stored in array
		/// you can call getImageObjectsCount() to get the images count
		/// </summary>
		/// <param name="imageIndex"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public Bitmap GetImageFromIndexInArray(int imageIndex, bool rawImage)
		{
			if ((pageimages == null)) {
				GetImageObjects();
			}

			// Raw gives the decoded pixels at native size; otherwise the image is scaled to its
			// drawn aspect and rotated upright.
			if (rawImage) {
				return getImageUnscaled(pageimages[imageIndex]);
			} else {
				return getImageAsItRenders(pageimages[imageIndex]);
			}
		}

		/// <summary>
		/// retrieve raw image object from its index in the page images
		/// NOT to be used to retrieve page images, for that use getImageFromIndexInArray
		/// </summary>
		/// <param name="imageIndex"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public PDFObject GetImageObjectByIndex(int imageIndex)
		{
			// Reads the cache without filling it, so GetImageObjectsCount or another filling call
			// must run first.
			return pageimages[imageIndex].GetImageObject(doc);
		}

		/// <summary>
		/// retrieves the image rectangle from the array of images
		/// you can call getImageObjectsCount() to get the images count
		/// </summary>
		/// <param name="imageIndex"></param>
		/// <param name="rawImage"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public RectangleF GetImageRectangleFromIndexInArray(int imageIndex, bool rawImage)
		{
			if ((pageimages == null)) {
				GetImageObjects();
			}

			// An index outside the cached list throws ArgumentOutOfRangeException.
			PDFRenderingSnapshot snap = pageimages[imageIndex];
			if (rawImage) {
				// Raw mode gives the rectangle between the Start and End origins in page units,
				// with no rotation taken into account.
				RectangleF rect = new RectangleF((float)snap.Start.X, (float)snap.Start.Y, (float)(snap.End.X - snap.Start.X), (float)(snap.End.Y - snap.Start.Y));
				return rect;
			} else {
				// rounded rectangle
				PointD[] rect1 = CalculateImageBoundaries(snap);
				PointF[] pts = {
					rect1[0].GetPointF(),
					rect1[1].GetPointF(),
					rect1[2].GetPointF(),
					rect1[3].GetPointF()
				};
				// Point types: 0 starts the figure and 1 draws a line, so the four corners form
				// one figure whose bounds cover a rotated image.
				byte[] b = {
					0,
					1,
					1,
					1
				};
				GraphicsPath gp = new GraphicsPath(pts, b);
				// Bounds are rounded to whole pixels before being returned as a RectangleF.
				RectangleF rect = Rectangle.Round(gp.GetBounds());
				return rect;
			}
		}

		/// <summary>
		/// image will not be set off squared but rotated, ie will have white/black space around it
		/// </summary>
		/// <param name="snap"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		private Bitmap getImageAsItRenders(PDFRenderingSnapshot snap)
		{
			// Scales the decoded image to the aspect ratio of its matrix and turns quarter or half
			// rotations upright.
			Bitmap bmp = getImageUnscaled(snap);
			if (bmp == null) {
				return null;
			}
			// get target size

			PDFMatrix m = snap.Start.newCopy();
			// The ratio keeps the bitmap's resolution while applying the matrix aspect, e.g. a
			// 400x400 bitmap with HScale 100 and VScale 50 gives ratio 4 and a 400x200 result.
			double ratio = 1;
			if ((bmp.Width > m.HScale)) {
				ratio = bmp.Width / m.HScale;
			} else if ((bmp.Height > m.VScale)) {
				ratio = bmp.Height / m.VScale;
			} else {
				ratio = bmp.Width / m.HScale;
			}
			int w = PDFUtils.PDFCoordinateRound(m.HScale * ratio);
			int h = PDFUtils.PDFCoordinateRound(m.VScale * ratio);

			Bitmap bmp2 = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bmp2)) {
				PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
				if (imagetype == PDFUtils.ImageType.png) {
					g.Clear(Color.Transparent);
				} else {
					g.Clear(Color.White);
				}
				g.DrawImage(bmp, new Rectangle(0, 0, w, h));
			}

			PDFUtils.DisposeBitmap(ref bmp);
			bmp = bmp2;

			// autorotate image back to file
			if ((snap.IsRotated)) {
				// Rotations other than 90 or 270 degrees are handled as 180.
				if ((snap.IsRotated90Degrees)) {
					bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
				} else if ((snap.IsRotated270Degrees)) {
					bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
				} else {
					bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
				}
			}
			return bmp;
		}
		#endregion
		#region utilities for parse
		/// <summary>
		/// writes text from snapshots, will add controls as well.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="previous"></param>
		/// <param name="text"></param>
		private void writeText(ref PDFRenderingSnapshot current, ref PDFRenderingSnapshot previous, ref StringBuilder text)
		{
			// write text from snapshot

			if (current.SourceType == SnapshotSourceType.PDFControlTextField) {
				// text field or editbox
				writeControlTextEdit(ref current, ref text);
				// Control snapshots are written by their own helpers and need no font handling.
				return;
			}

			if (current.SourceType == SnapshotSourceType.PDFControlCheckBox) {
				// checkbox or radio button
				writeControlCheckbox(ref current, ref text);
				return;
			}

			// Type3 glyphs are small content streams, so each glyph's CharProc is parsed as a mini
			// page placed at the current pen position, and its output (text, vector images, raster
			// images) is written through the same routines.
			if (current.Font.Type == FontType.Type3) {
				// use actual Pdf rendering engine draw this type of characters because
				// they're defined in the document streams
				PDFMatrix resBM0;
				PDFMatrix bmatrix0 = current.Start.newCopy();
				// The font matrix is premultiplied only when its diagonal entries have magnitude
				// exactly 1; other font matrices are applied per glyph below.
				if ((Math.Abs(current.Font.fontmatrix[0, 0]) == 1) && (Math.Abs(current.Font.fontmatrix[1, 1]) == 1)) {
					bmatrix0 = (current.Font.fontmatrix * bmatrix0);
				}

				// Stops at the shorter of the byte and width lists, so a mismatch drops trailing
				// glyphs instead of throwing.
				for (int cidx = 0; cidx < Math.Min(current.encodedbytes.Count, current.stringwidths.Count); cidx++) {
					resBM0 = bmatrix0.newCopy();
					bmatrix0 = bmatrix0.updateMatrix(Convert.ToDouble(current.stringwidths[cidx]));

					// Bytes with no /Differences name are skipped, so they produce no output.
					if (current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[cidx])] != null) {
						int charProcObjId = (int)(current.Font.CharProcs[current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[cidx])]]);
						List<PDFRenderingSnapshot> lst = null;
						PDFContentStreamParser p = new PDFContentStreamParser(this.unknownchar, false, AutoRotateAngle, this.OriginalWidth, this.OriginalHeight, this.Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, this.ExtraOffset);
						// A synthetic page dictionary with empty resources whose /Contents points
						// to the glyph's CharProc object, so the normal parser can run it.
						PDFDictionary d = new PDFDictionary("<</Resources <<>>>>");
						d.Add("/Contents", "[" + charProcObjId + " 0 obj]");
						PDFMatrix bmatrix = current.Start.newCopy();
						PDFMatrix fontmatrix = current.Font.fontmatrix.newCopy();
						// Scales the glyph matrix by font size and horizontal scaling, e.g. Tfs 12
						// and Th 100 multiply [0,0] by 12.
						fontmatrix[0, 0] *= (current.TextState.Tfs * (current.TextState.Th / 100.0));
						fontmatrix[1, 1] *= current.TextState.Tfs;
						// converting vector to relative pdf space for more accuracy
						if (Math.Abs(fontmatrix[0, 0]) != 1 | Math.Abs(fontmatrix[1, 1]) != 1 | fontmatrix[0, 1] != 0 | fontmatrix[1, 0] != 0) {
							// For scaled or skewed font matrices the glyph is drawn through the
							// font matrix, with its origin at the pen position plus the matrix
							// translation.
							bmatrix *= fontmatrix;
							bmatrix[2, 0] = fontmatrix.X + resBM0.X;
							bmatrix[2, 1] = fontmatrix.Y + resBM0.Y;
						} else {
							// An identity-like font matrix only needs the pen position.
							bmatrix[2, 0] = resBM0.X;
							bmatrix[2, 1] = resBM0.Y;
						}
						// Parsing in Type3 mode, with the run's fill colors passed in, so glyphs
						// without their own color still take the text color.
						p.type3font = true;
						lst = p.Parse(ref d, ref doc, false, bmatrix, current.GraphicsState.scn, current.GraphicsState.SCN);

						Bitmap vectorCanvas0 = null;
						PDFRenderingSnapshot prevItm = null;
						PDFRenderingSnapshot single;
						foreach (PDFRenderingSnapshot itm in lst) {
							PDFRenderingSnapshot line = itm;

							if ((!itm.IsImage)) {
								writeText(ref line, ref prevItm, ref text);
							} else {
								if ((itm.IsVector)) {
									object v = null;
									// Each vector part of a glyph is saved at once (holdWriting
									// false) on its own canvas, which is released after each use.
									bool b = writeVectorAsImageToFile(line, false, ref v, line.OriginalVisualOrderIndex, ref vectorCanvas0);
									if (b) {
										line.Content = makeImageHTML(line, v);
										text.Append(line.Content);
									}
									PDFUtils.DisposeBitmap(ref vectorCanvas0);
								} else {
									// A copy is written so tag and content changes do not touch
									// the parsed list.
									single = line.newCopy();
									string imgUrl = writeImageToFile(single, ref vectorCanvas0);
									if (imgUrl != "") {
										single.Content = makeImageHTML(single, single.Tag, imgUrl);
										text.Append(single.Content);
									}
								}
							}
							prevItm = line;
						}
					}
				}
				return;

			} else if (current.Font.isBase14Font && current.Font.Dictionary["/Encoding"] == null) {
				// Standard-14 fonts without /Encoding get each character mapped back through
				// unEncode before HTML encoding.
				StringBuilder tmp = new StringBuilder();
				string cnt = current.Content;
				for (int j = 0; j < cnt.Length; j++) {
					char b = cnt[j];
					tmp.Append(current.Font.unEncode(b));
				}
				current.Content = tmp.ToString();
			}

			// High-precision mode writes one span per non-space character, each placed at its own
			// advance position.
			if ((HighPrecisionTextCSSPositioning)) {
				PDFMatrix mO = current.Start.newCopy();
				// A negative font size mirrors the glyphs, so the pen matrix is flipped
				// horizontally before it advances.
				if (current.TextState.Tfs < 0) {
					PDFMatrix flipX = new PDFMatrix();
					flipX[0, 0] = -1;
					flipX[1, 1] = 1;
					mO = flipX * mO;
				}

				for (int i = 0; i < current.stringwidths.Count; i++) {
					// Checks whether the character's start is inside the area before the advance;
					// with RectanglePrecisionChar its end must be inside too.
					bool valInner = (mO[2, 0] >= extractionx0) && (mO[2, 0] <= extractionx1) && (mO[2, 1] >= extractiony0) && (mO[2, 1] <= extractiony1);
					PDFMatrix mbk = mO.newCopy();
					mO = mO.updateMatrix(Convert.ToDouble(current.stringwidths[i]));
					if ((!RectanglePrecisionChar) || (valInner && (mO[2, 0] >= extractionx0) && (mO[2, 0] <= extractionx1) && (mO[2, 1] >= extractiony0) && (mO[2, 1] <= extractiony1))) {
						if (current.ContentAsStringBuilder[i] != ' ') {
							text.AppendFormat(
								"<span class=\"text\" style=\"{0}{1}\">",
								getFontRotation(mbk, current, mO),
								getCoords(mO, current, mbk)
							).Append(PDFUtils.ToHTMLUnicode(current.ContentAsStringBuilder[i].ToString())).AppendLine("</span>");
						}
					}

				}
			} else {
				// Normal mode writes the whole run in one span placed from Start to End; Linkify
				// wraps URLs when DetectHyperlinks is on.
				text.AppendFormat(
				  "<span class=\"text\" style=\"{0}{1}\">",
				  getFontRotation(current.Start, current, current.End),
				  getCoords(current.End, current, current.Start)
			  )
				  .Append(DetectHyperlinks ? PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(current.Content))
					: PDFUtils.ToHTMLUnicode(current.Content)).AppendLine("</span>");

			}
		}


		private void writeControlCheckbox(ref PDFRenderingSnapshot current, ref StringBuilder text)
		{
			// Places the checkbox from the snapshot rectangle: it removes the bounding origin,
			// applies page rotation when autoRotate is on, flips to top-down, adds the rotation
			// offsets, shifts and scales.
			if ((ExtractCheckBoxes || ExtractCheckBoxValues || ExtractCheckBoxActions)) {
				double chkleft = current.Start.X - boundingx0;
				double chktop = current.Start.Y - boundingy0;
				double chkwidth = ((current.End.X - current.Start.X) * coordinatescalex);
				double chkheight = Math.Abs((current.End.Y - current.Start.Y) * coordinatescaley);
				// Page rotation moves the corner into the rotated page space before the y flip.
				if ((autoRotate)) {
					PDFMatrix cs = new PDFMatrix();
					cs[2, 0] = chkleft;
					cs[2, 1] = chktop;
					cs = cs.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
					chkleft = cs[2, 0];
					chktop = cs[2, 1];
				}
				chktop = (Height - chktop);
				int a2 = AutoRotateAngle;
				// Angles above 90 are expressed as negatives, e.g. 180 becomes -180 and 270
				// becomes -90, the range adjustX and adjustY expect.
				if ((a2 > 90)) {
					a2 -= 360;
				}
				double bOffsetWidth = adjustX(a2, chkwidth, chkheight);
				double bOffsetHeight = adjustY(a2, chkwidth, chkheight);

				double left = (((chkleft + Shiftx) * coordinatescalex) + bOffsetWidth);
				double top = ((((chktop + Shifty) * coordinatescaley) + bOffsetHeight) + ExtraOffset);

				// The box is drawn 2 px left of the computed position, and ControlState 1 adds the
				// checked attribute.
				text.AppendFormat(
					CultureInfo.InvariantCulture,
					"<input type=\"checkbox\" class=\"control\"style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\"",
					new object[] { getRotationCSS(AutoRotateAngle, chkwidth, chkheight), left - 2, top, chkheight, current.ControlName }
				);


				if (current.ControlState == 1) {
					text.Append(" checked=\"true\"");
				}
				text.AppendLine("/>");
			}
		}

		private void writeControlTextEdit(ref PDFRenderingSnapshot current, ref StringBuilder text)
		{
			// Same placement as the checkbox, with left and top rounded to one decimal.
			if ((ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)) {
				double chkleft = current.Start.X - boundingx0;
				double chktop = current.Start.Y - boundingy0;
				double chkwidth = (coordinatescalex * (current.End.X - current.Start.X));
				double chkheight = Math.Abs((coordinatescaley * (current.End.Y - current.Start.Y)));
				if ((autoRotate)) {
					PDFMatrix cs = new PDFMatrix();
					cs[2, 0] = chkleft;
					cs[2, 1] = chktop;
					cs = cs.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
					chkleft = cs[2, 0];
					chktop = cs[2, 1];
				}
				chktop = (Height - chktop);
				int a2 = AutoRotateAngle;
				if ((a2 > 90)) {
					a2 -= 360;
				}
				double bOffsetWidth = adjustX(a2, chkwidth, chkheight);
				double bOffsetHeight = adjustY(a2, chkwidth, chkheight);

				double left = Math.Round((((chkleft + Shiftx) * coordinatescalex) + bOffsetWidth), 1);
				double top = Math.Round((((chktop + Shifty) * coordinatescaley) + bOffsetHeight + ExtraOffset), 1);

				// Font size is the field height minus 5, reset to 10*fontscale when above
				// 12*fontscale.
				double fontSize = (chkheight - 5);
				if ((fontSize > (12 * fontscale))) {
					fontSize = 10 * fontscale;
				}

				// In text mode the value is written as escaped span text instead of an editable
				// control.
				if ((controlAsText)) {

					// add as text
					text.AppendFormat(
						CultureInfo.InvariantCulture,
						"<span class=\"text\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">",
						new object[] { getRotationCSS(AutoRotateAngle, chkwidth, chkheight), fontSize, left, top, chkwidth, chkheight }
					).Append(SecurityElement.Escape(current.Content)).Append("</span>");

				} else {
					// Flags decide between a textarea, a password input and a text input; the
					// value is escaped either way.
					bool multiline = ((current.ControlFlags & ControlFlags.TextIsMultiline) != 0);
					bool password = ((current.ControlFlags & ControlFlags.TextIsPassword) != 0);
					String ptype = multiline ? "" : (password ? "password" : "text");
					if ((multiline)) {

						// add as text field
						text.AppendFormat(
							CultureInfo.InvariantCulture,
						  "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">",
						  new object[] { getRotationCSS(AutoRotateAngle, chkwidth, chkheight), fontSize, left, top, chkwidth, chkheight, current.ControlName }
					  ).Append(SecurityElement.Escape(current.Content)).AppendLine("</textarea>");

					} else {
						text.AppendFormat(
							CultureInfo.InvariantCulture,
						  "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{8}\" />",
						  new object[] { getRotationCSS(AutoRotateAngle, chkwidth, chkheight), fontSize, left, top, chkwidth, chkheight, current.ControlName, ptype, System.Security.SecurityElement.Escape(current.Content) }
					  ).AppendLine();
					}
				}
			}
		}

		/// <summary>
		/// Returns rotation CSS with a translate that brings a box rotated about its top-left back
		/// to its place; 0 degrees returns "".
		/// </summary>
		private string getRotationCSS(int deg, double width, double height)
		{
			string styled = "";
			int degrees = deg;
			// Angles above 90 are mapped to negatives for the offset math, while rotate() and the
			// IE matrix keep the original angle.
			if (deg > 90) {
				degrees -= 360;
			}
			if (degrees == 0) {
				//default suits top left rotation
				return "";
			}
			double left = 0;
			double bottom = 0;
			double angle = degrees * (Math.PI / 180);
			double angle0 = deg * (Math.PI / 180);
			// Example at 90 degrees with height 20: cosL = 20, left = -20, bottom = 0, giving
			// translate(0px, -20px).
			if (degrees > 0 && degrees <= 90) {
				double cosL = (height * Math.Sin(angle));
				left = -1 * (cosL * Math.Sin(angle));
				bottom = (cosL * Math.Cos(angle));
			}
			// Example at 270 degrees (−90) with width 50: cosL = 50, bottom = -50, left = 0,
			// giving translate(-50px, 0px).
			if (degrees < 0 && degrees >= -90) {
				double cosL = -1 * (width) * Math.Sin(angle);
				bottom = cosL * Math.Sin(angle);
				left = cosL * Math.Cos(angle);
			}
			// For -180 to -90, the math uses the angle measured from 180, as in makeImageHTML.
			if (degrees < -90 && degrees >= -180) {
				double dgr = 180 + degrees;
				double angle1 = dgr * (Math.PI / 180);
				double cosH = (width * Math.Cos(angle1));
				double cosL = (width * Math.Sin(angle1) + height * Math.Cos(angle1));
				left = -1 * cosH * Math.Sin(angle);
				bottom = cosH * Math.Cos(angle);
				left += cosL * Math.Cos(angle);
				bottom += cosL * Math.Sin(angle);
			}
			if (degrees < -180 && degrees >= -270) {
				double cosH = -1 * (width * Math.Cos(angle)) + height * Math.Sin(angle);
				double cosL = -1 * height * Math.Cos(angle);
				left = -1 * cosH * Math.Sin(angle);
				bottom = cosH * Math.Cos(angle);
				left += cosL * Math.Cos(angle);
				bottom += cosL * Math.Sin(angle);
			}
			// Offsets are rounded to whole pixels before they are written into the CSS.
			bottom = Math.Round(bottom, 0);
			left = Math.Round(left, 0);
			string bottomleft = bottom + "px, " + left + "px";

			styled = "transform-origin:0px 0px;transform:rotate(" + deg + "deg) translate(" + bottomleft + ");";
			styled += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + deg + "deg) translate(" + bottomleft + ");";
			styled += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + deg + "deg) translate(" + bottomleft + ");";
			styled += "-o-transform-origin:0px 0px;-o-transform:rotate(" + deg + "deg) translate(" + bottomleft + ");";

			// The matrix uses the original angle, rounded so values near zero become exactly 0.
			double m11 = Math.Round(Math.Cos(angle0), 12); // Needed to "round" numbers since angle are in radians.
			double m12 = -1 * Math.Round(Math.Sin(angle0), 12); // Negative due to html/CSS coordinate system, grows towards the bottom
			double m21 = Math.Round(Math.Sin(angle0), 12);
			double m22 = Math.Round(Math.Cos(angle0), 12);

			CultureInfo ci = CultureInfo.InvariantCulture;

			styled += "filter:progid:DXImageTransform.Microsoft.Matrix(M11="
					+ m11.ToString(ci)
					+ ", M12="
					+ m12.ToString(ci)
					+ ", M21="
					+ m21.ToString(ci)
					+ ", M22="
					+ m22.ToString(ci)
					+ ", sizingMethod='auto expand');";
			return styled;
		}

		private string getFontRotation(PDFMatrix sStart, PDFRenderingSnapshot s, PDFMatrix sEnd)
		{
			// Text without a font or font matrix gets no rotation or opacity CSS.
			if (s.Font == null || s.Font.fontmatrix == null) {
				return string.Empty;
			}

			//Do not change this matrix outside of this method, otherwise other functions will have fontmatrix scaled before they use it.
			PDFMatrix mtrx = s.Font.fontmatrix.newCopy();
			// Glyph widths are scaled by 100 for Type3 fonts with average width between 1 and 160,
			// and by 1000 for any font above 160.
			if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == FontType.Type3) {
				// not sure if 100% correct
				mtrx[0, 0] *= 100;
				mtrx[1, 1] *= 100;
			} else if (s.Font.AverageWidth > 160) {
				//kept for safety
				mtrx[0, 0] *= 1000;
				mtrx[1, 1] *= 1000;
			}
			// Applies font size and horizontal scaling, then the text's start matrix, so the
			// rotation read below includes all three.
			mtrx[0, 0] *= (s.TextState.Tfs * (s.TextState.Th / 100.0));
			mtrx[1, 1] *= s.TextState.Tfs;
			mtrx *= sStart.newCopy();

			// em height for font

			double emh = getFontPx(s);

			// coordinates
			double angleX = (sEnd[2, 0] - sStart[2, 0]) * coordinatescalex;
			// The run's length in output pixels is the distance from start to end, e.g. a dx of 30
			// and a dy of 40 give 50, and it is used as the rotated box width.
			double angleY = (sEnd[2, 1] - sStart[2, 1]) * coordinatescaley;

			// hypothenuse
			double hyp = Math.Sqrt(Math.Pow(angleX, 2) + Math.Pow(angleY, 2));

			// The rotation angle comes from the combined matrix, so rotated text matrices turn the
			// span.
			int rot = mtrx.RotationAnglei;
			// Render mode 3 (invisible text) keeps the text selectable but fully transparent.
			String opacity = (s.TextState.Tr == 3) ? "opacity:0;filter:alpha(opacity=0);" : string.Empty;
			opacity += getRotationCSS(rot, hyp, emh);
			return opacity;
		}
		#endregion
		#region Sample CSS
		public static string GetStaticStyles()
		{
			// The braces are doubled because the string goes through String.Format.
			string styles = "<style>" + "\r\n" +
".page {{ background-color:white; position:relative; z-index:{0}; }}" + "\r\n" +
".vector {{ position:absolute; z-index:{1}; }}" + "\r\n" +
".image {{ position:absolute; z-index:{2}; }}" + "\r\n" +
".text {{ position:absolute; z-index:{3}; opacity:inherit; white-space:nowrap; }}" + "\r\n" +
".annotation {{ position:absolute; z-index:{4}; }}" + "\r\n" +
".control {{ position:absolute; z-index:{5}; }}" + "\r\n" +
".annotation2 {{ position:absolute; z-index:{6}; }}" + "\r\n" +
".dummyimg {{ vertical-align: top; border: none; }}" + "\r\n" +
"</style>";
			// annotation2 popups use Z_INDEX_CONTROL - 3 = 7, placing them above plain annotations
			// (5) but below controls (10).
			return String.Format(styles, new object[] { Z_INDEX_BACKGROUND, Z_INDEX_VECTOR, Z_INDEX_IMAGES, Z_INDEX_MAIN_TEXT, Z_INDEX_ANNOTATION, Z_INDEX_CONTROL, Z_INDEX_CONTROL - 3 });
		}
		#endregion
	}
}
