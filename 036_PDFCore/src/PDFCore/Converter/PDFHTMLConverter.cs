/*
 * Turns one PDF page into an HTML fragment: annotation text first, then the page's text runs and
 * images in content-stream order. Parse calls ParseHtml, which gets snapshots from GetPageObjects
 * and filters them against the extraction rectangle. It wraps runs in the same font in styled
 * spans and infers spaces and line breaks from the positions of consecutive runs. writeImage
 * decodes, rotates, scales and mirrors each image into a folder named after the document.
 * makeImageHTML then emits a matching img tag from the same path recipe and a shared counter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PDFCore.Rendering;
using PDFCore.Utils;
using PDFCore.Imaging;

namespace PDFCore.Converter
{
    internal class PDFHTMLConverter : PDFConverterBase
    {

        public bool rendereachrun = false;
        

        public System.Collections.ArrayList pageimages = null;
        List<PDFRenderingSnapshot> pageobjects = null;

        #region "public methods"
        /// <summary>
        /// Builds one converter per page in the order of doc.Pages, identifying each page by its
        /// object id.
        /// </summary>
        public static PDFHTMLConverter[] getHTMLPages(PDFDocument doc, PDFUtils.ImageType type)
        {
            var v = new List<PDFHTMLConverter>();
            for (int i = 0; i < doc.Pages.Count; ++i)
            {
                PDFPage p = doc.Pages[i];
                PDFHTMLConverter c = new PDFHTMLConverter(p.Id, doc, type);
                v.Add(c);

            }
            return v.ToArray();
        }

        public static PDFHTMLConverter getHTMLPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
        {
            PDFHTMLConverter c = new PDFHTMLConverter(pid, doc, type);
            return c;
        }

        #endregion

        /// <summary>
        /// PageNumber becomes the zero-based index of the page with this id, or -1 if none matches;
        /// image file names use PageNumber + 1. ScaleFactor maps the page width onto
        /// outputpagewidth, e.g. 1200 over 600 gives 2.
        /// </summary>
        private PDFHTMLConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
            : base(objectID, doc)
        {
            AddFontStyleHTMLTagsToText = true;
            this.GroupingObjectsSkipImages = false;
            PageNumber = -1;
            for (int i = 0; i < doc.Pages.Count; ++i)
            {
                if (doc.Pages[i].Id == objectID)
                {
                    PageNumber = i;
                    break;
                }
            }
            imagetype = type;
            ScaleFactor = outputpagewidth / Width;
        }

        private bool disposed = false;
        /// <summary>
        /// The cached lists are released only once, but base.Dispose is called on every call.
        /// </summary>
        public override void Dispose()
        {
            if (!disposed)
            {


                if (pageimages != null)
                {
                    pageimages.Clear();
                    pageimages = null;
                }

                if (pageobjects != null)
                {
                    pageobjects.Clear();
                    pageobjects = null;
                }
             
            }
            base.Dispose();
        }

        public new bool AddFontStyleHTMLTagsToText
        {
            get { return base.AddFontStyleHTMLTagsToText; }
            set { base.AddFontStyleHTMLTagsToText= value; }
        }

        /// <summary>
        /// Writes image number count to disk in its on-page orientation and size, so the img tag
        /// that makeImageHTML builds for the same count can show the file as it is.
        /// </summary>
        void writeImage(PDFRenderingSnapshot snap, int count)
        {
        		PDFObject image = doc.getObjectFromID(snap.ImageID);
        
        		PDFMatrix matrix = snap.Start;
        
        		// extract to image
				string filename = EscapeDataString(doc.filename);
        
        		// Images go in a folder named after the escaped document name plus .images,
        		// created on first use.
        		if (!System.IO.Directory.Exists(filename + ".images")) {
        			System.IO.Directory.CreateDirectory(filename + ".images");
        		}
        
        		Bitmap img = null;
        		// A decoding exception is swallowed and img stays null, so no file is written for
        		// this image. The caller still appends its tag and increments count.
        		try {
        			img = PDFImageDecoder.ImageDecode(image, doc);
        		} catch (Exception e) {
        			// some images are not decoding right now this prevents the image decoding process from giving errors
        		}
        
        		// we will only extract images if they were decoded properly
        		if (img == null) {
        			return;
        		}
        
        		double imgw = img.Width;
        		double imgh = img.Height;
        
        		// The angle is rounded to whole degrees and negative values are moved into 0..359,
        		// e.g. -90.4 becomes -90 and then 270.
        		int angle = (int)Math.Round(matrix.RotationAngle, 0);
        		if (angle < 0) {
        			angle += 360;
        		}
        		double angle2 = angle * Math.PI / 180;
        		// bw and bh are the bounding box of the rotated image: a 100x50 image at 90
        		// degrees has cos 0 and sin 1, which gives a 50x100 box.
        		double bw = Math.Abs(imgw * System.Math.Cos(angle2)) + Math.Abs(imgh * System.Math.Sin(angle2));
        		double bh = Math.Abs(imgw * System.Math.Sin(angle2)) + Math.Abs(imgh * System.Math.Cos(angle2));
        
        		// apply rotation before the scale and the mirror calculations
        		var imgbw = PDFUtils.PDFCoordinateRound(bw);
        		var imgbh = PDFUtils.PDFCoordinateRound(bh);
        
        		// The image is drawn centred in the larger box and turned about the box centre,
        		// with the corners filled by ImageBackgroundColor. The unrotated bitmap is
        		// disposed once it has been replaced.
        		if (angle != 0) {
        			Bitmap rotated = new Bitmap(imgbw, imgbh);
        			using (Graphics g = Graphics.FromImage(rotated)) {
        				// set quality
        				SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
        
        				g.Clear(ImageBackgroundColor);
        				// this seems to be working fine for now lets see more use cases before adding canvas size correction
        				g.TranslateTransform((float)imgbw / 2.0f, (float)imgbh / 2.0f);
        				g.RotateTransform(angle);
        				g.TranslateTransform((float)-imgbw / 2.0f, (float)-imgbh / 2.0f);
        				g.DrawImage(img, new Point((imgbw - img.Width) / 2, (imgbh - img.Height) / 2));
        			}
        			img.Dispose();
        			img = rotated;
        		}
        
        		// now rescale to image dimension, note that matrix.HScale and matrix.VScale are the original PDFGraphicsPath dimensions as well
        		imgw = matrix.HScale * coordinatescalex;
        		imgh = matrix.VScale * coordinatescaley;
        
        		bw = Math.Abs(imgw * System.Math.Cos(angle2)) + Math.Abs(imgh * System.Math.Sin(angle2));
        		bh = Math.Abs(imgw * System.Math.Sin(angle2)) + Math.Abs(imgh * System.Math.Cos(angle2));
        
        		// apply rotation before the scale and the mirror calculations
        		imgbw = PDFUtils.PDFCoordinateRound(bw);
        		imgbh = PDFUtils.PDFCoordinateRound(bh);
        
        		Bitmap scaled = new Bitmap(imgbw, imgbh);
        		using (Graphics g = Graphics.FromImage(scaled)) {
        			// set quality
        			SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
        
        			g.DrawImage(img, 0, 0, imgbw, imgbh);
        		}
        		img.Dispose();
        		img = scaled;
        
        		// handle mirror
        		bool vflip = matrix[0, 0] < 0 && matrix[0, 1] == 0 && matrix[1, 0] == 0 && matrix[1, 1] > 0;
        		bool hflip = (matrix[1, 1] < 0 && matrix[1, 0] == 0 && matrix[0, 1] == 0 && matrix[0, 0] > 0) || (matrix[0, 0] < 0 && matrix[0, 1] > 0 && matrix[1, 0] < 0 && matrix[1, 1] > 0);
        
        		if ((vflip && angle != 0) || (angle == 0 && hflip)) {
        			img.RotateFlip(RotateFlipType.Rotate180FlipX);
        		}
        		if ((hflip && angle != 0) || (angle == 0 && vflip)) {
        			img.RotateFlip(RotateFlipType.RotateNoneFlipX);
        		}
        
        		// Masks are applied after all geometric changes, so they act on the final bitmap.
        		PDFImageDecoder.DoMasks(image.Dictionary, doc, ref img, snap);
        
        		// Page and count are made one-based and the enum name is the extension: e.g. the
        		// first png image of the third page of doc.pdf is
        		// doc.pdf.images\doc.pdf.page3.image1.png.
        		string fn = filename + ".images\\" + filename + ".page" + (PageNumber + 1) + ".image" + (count + 1) + "." + System.Enum.GetName(imagetype.GetType(), imagetype);
        		// An ImageType with no case here saves no file.
        		switch (imagetype) {
        			case PDFUtils.ImageType.jpg:
        				img.Save(fn , System.Drawing.Imaging.ImageFormat.Jpeg);
        				break;
        		
        			case PDFUtils.ImageType.bmp:
        				img.Save(fn, System.Drawing.Imaging.ImageFormat.Bmp);
        				break;
        				
        			case PDFUtils.ImageType.emf:
        				img.Save(fn, System.Drawing.Imaging.ImageFormat.Emf);
        				break;
        				
        			case PDFUtils.ImageType.tif:
        				img.Save(fn, System.Drawing.Imaging.ImageFormat.Tiff);
        				break;
        				
        			case PDFUtils.ImageType.gif:
        				img.Save(fn, System.Drawing.Imaging.ImageFormat.Gif);
        				break;
        				
        			case PDFUtils.ImageType.png:
        				img.Save(fn, System.Drawing.Imaging.ImageFormat.Png);
        				break;
        		}
        		PDFUtils.DisposeBitmap(ref img);
        }

        /// <summary>
        /// Rebuilds the exact path writeImage uses for the same count; if one recipe changes
        /// without the other, the links no longer match the files.
        /// </summary>
        string makeImageHTML(int count, string align)
        {
			string filename = EscapeDataString(doc.filename);
        	string fn = filename + ".images\\" + filename + ".page" + (PageNumber + 1) + ".image" + (count + 1) + "." + System.Enum.GetName(imagetype.GetType(), imagetype);
        	return "<img src=\"" + fn + "\" align=\"" + align + "\"/>";
        }

        /// <summary>
        /// Each CRLF in the annotation text becomes a break, and the text is wrapped in a span
        /// sized from fontscale, e.g. 1.2 gives 12px. Empty annotation text adds nothing before the
        /// page body.
        /// </summary>
        public string Parse()
		{
			
			StringBuilder sb = new StringBuilder();
			string strf = ParseAnnotations().Replace("\r\n", "<br />\r\n");
			if (strf.Length > 0) {
				int fs = PDFUtils.PDFCoordinateRound(fontscale * 10.0);
				strf = @"<span style=""font-size:" + fs + @"px;"">" + strf + @"</span><br />
";
			}
			sb.Append(strf);
			strf = ParseHtml();
			sb.Append(strf);
			strf = null;
			return sb.ToString();
		}
        
		/// <summary>
		/// The content stream is parsed only when no list is cached. ParseHtml drops the cache when
		/// it finishes, so each Parse parses the page again.
		/// </summary>
		List<PDFRenderingSnapshot> GetPageObjects()
		{
			if (pageobjects == null) {
				PDFContentStreamParser cs = new PDFContentStreamParser(unknownchar, ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
				pageobjects = cs.Parse(ref dict, ref doc, true, false, processEmbeddedForm);
			}
			return pageobjects;
		}
        String ParseHtml()
        {
            bool bWholePageExtraction = this.IsExtractingWholePage();

            // Fills the pageobjects field that the loop below reads.
            GetPageObjects();
			PDFRenderingSnapshot previous = null;
			PDFRenderingSnapshot snap = null;
			StringBuilder sb = new StringBuilder();

			double tempx0 = extractionx0;
			double tempx1 = extractionx1;
			double tempy0 = extractiony0;
			double tempy1 = extractiony1;

			int count = 0;
			for (int i = 0; i < pageobjects.Count; ++i) {
				snap = pageobjects[i];

				// Images with ImageID -1 are skipped. Other images need the image layer enabled,
				// plus either whole-page extraction or a start point inside the extraction
				// rectangle, bounds inclusive. Each image is aligned left or right by the half of
				// the page its start X falls in.
				if (snap.IsImage && snap.ImageID != -1) {
					if (EnableImagesLayer && (bWholePageExtraction ||
						(!(snap.Start.X < tempx0)
						  && !(snap.Start.X > tempx1)
						  && !(snap.Start.Y < tempy0)
						  && !(snap.Start.Y > tempy1)))) {
						writeImage(snap, count);
						if (snap.Start.X < Width / 2.0) {
							sb.Append(makeImageHTML(count, "left"));
						} else {
							sb.Append(makeImageHTML(count, "right"));
						}
						count++;
					}
				} else if (!snap.IsImage) {
					// HACK this will not extract anything which is completely outside of the bounding box
					if (bWholePageExtraction || RectanglePrecisionChar || (!(snap.Start.X < tempx0) && !(snap.Start.X > tempx1) && !(snap.Start.Y < tempy0) && !(snap.Start.Y > tempy1))) {
						string b = PDFUtils.replaceLowOrderASCII(snap.Content);
						// A run that is all spaces after low-order characters are replaced writes
						// nothing and does not become previous, so the gap tests measure from the
						// last run that had text.
						bool allspaces = true;
						foreach (char c in b) {
							if (c != ' ') {
								allspaces = false;
								break;
							}
						}

						if (!allspaces) {
							// For base-14 fonts with no /Encoding entry, each character is mapped
							// through unEncode before output.
							if (snap.Font.isBase14Font && snap.Font.Dictionary["/Encoding"] == null) {
								string tobework = "";
								foreach (char c in snap.Content) {
									tobework += snap.Font.unEncode(c);
								}
								snap.Content = tobework;
								tobework = null;
							}

							// One span stays open across consecutive runs in the same font; a font
							// change closes it and opens a new one with this run's CSS.
							if (previous == null || !snap.SameFont(previous)) {
								// write old font stuff
								if (previous != null && !snap.SameFont(previous)) {
									sb.Append("</span>");
								}
								// write new font stuff
	
								sb.Append(@"<span style=""" + getHTMLFont(snap) + @""">");
							}

							if (previous != null) {
								// TL and TD are this run's horizontal and vertical offsets from
								// the previous run's start.
								double TL = snap.Start.XDifference(previous.Start);
								double TD = snap.Start.YDifference(previous.Start);

								double currentSpaceWidthScaled = snap.getSpaceWidthScaled();
								double currentCharWidthScaled = snap.findAvgCharWidth();
								double previousSpaceWidthScaled = previous.getSpaceWidthScaled();
								double previousCharWidthScaled = previous.findAvgCharWidth();
								// Both widths average the two runs and apply the scaling factors.
								// A zero char width or a zero or negative space width becomes
								// MaxValue, so Min picks the other width; a negative char width is
								// made positive.
								double tcharsw = ((currentCharWidthScaled + previousCharWidthScaled) / 2.0) * CharScalingFactor;
								double tspacesw = ((currentSpaceWidthScaled + previousSpaceWidthScaled) / 2.0) * SpaceScalingFactor;
								if (tcharsw == 0)
									tcharsw = double.MaxValue;
								if (tcharsw < 0)
									tcharsw = -1 * tcharsw;

								if (tspacesw <= 0)
									tspacesw = double.MaxValue;
	
								double prevheight = previous.findHeight();
								double currentheight = snap.findHeight();

								double prevheightD = previous.findHeightD();
								double currentheightD = snap.findHeightD();


								PDFMatrix end = null;
								double scorrectionx = Math.Min(tcharsw, tspacesw);
								// end is where the previous run would stop after one gap of the
								// smaller width. When both widths are MaxValue, end stays null and
								// no gap spaces are written.
								if (tspacesw != double.MaxValue || tcharsw != double.MaxValue) {
									end = previous.End.updateMatrix(scorrectionx);
								}

								// height scales the previous run's findHeight plus the current
								// run's findHeightD by 0.84. Downward moves are tested against
								// height, and upward moves against the current run's height.
								double height = (Math.Abs(prevheight) + Math.Abs(currentheightD)) * 0.84f;
								double heightD = Math.Abs(currentheight);

								// With prevheight 10 and currentheightD 2, height is 10.08: TD 15
								// writes one break, and TD 25, past twice height, writes two. With
								// _unwrapText set these become one break and one space instead.
								if (TD > 0 && TD >= height) {
									end = null;
									if (_unwrapText && TD >= height * 2) {
										// write only one BR
										sb.Append("<br />\r\n");
									} else if (_unwrapText) {
										// write space
										sb.Append(" ");
									} else if (!_unwrapText && TD >= height * 2) {
										// write two br
										sb.Append("<br /><br />\r\n");
									} else if (!_unwrapText) {
										sb.Append("<br />\r\n");
									}
								} else if (TD < 0 && (-1 * TD > heightD)) {
									// An upward jump larger than the current run's height is
									// handled the same way. Clearing end stops the column-space
									// tests below from firing.
									end = null;
									if (_unwrapText && -1 * TD > heightD * 2) {
										// write one br
										sb.Append("<br />\r\n");
									} else if (_unwrapText) {
										// write space
										sb.Append(" ");
									} else if (!_unwrapText && -1 * TD > heightD * 2) {
										// write two br
										sb.Append("<br /><br />\r\n");
									} else if (!_unwrapText) {
										sb.Append("<br />\r\n");
									}
								}

								// On the same line, a run that starts further right than one gap
								// past the previous end gets a space as a column separator.
								if (TL > 0 && end != null) {
									double difftl = end.XDifference(previous.End);
									double difftd = snap.Start.XDifference(previous.End);
									if (difftd > difftl) {
										// write empty column
										sb.Append(" ");
									}
								}

								// Here the gap from the previous end to this start is compared
								// with 89% of the previous run's last character width. A space is
								// added only if the gap is larger, this run ends left of where the
								// previous one started, and output exists.
								TL = previous.End.XDifference(snap.Start);
								double charWidth = previous.stringwidths[previous.stringwidths.Count - 1];
								double aw = previous.End.updateMatrix(charWidth).XDifference(previous.End)*0.89f;
								if (end != null && TL > aw && ( snap.End[2,0] < previous.Start[2,0]) && sb.Length > 0) {
										sb.Append(" ");
								}
							}

							// word wrapping not space wrapping
							if (!bWholePageExtraction && RectanglePrecisionChar) {
								// to precisely decide whether the whole words's location (chars lived in the rectangle area)
								// define a new variable to track the text rendering position and start from the snap start
								// coordinates, which is newBaseTm
								PDFMatrix newBaseTm = snap.Start.newCopy();
								// The content of the snap starts from its left-down position
								// recalculate the start position since the one saved in snap is adjusted for doing page rotation
								double newLeftMost = snap.Start[2, 0];
								double newDown = snap.Start[2, 1];

								// adjustXY reverses the rotation adjustment on the start point, so
								// newDown lies in the same frame as the rectangle bounds.
								PDFConverterBase.adjustXY(AutoRotateAngle, snap, ref newLeftMost, ref newDown);

								// StringBuilder sbContent is for saving a word that is intersected with the rectangle
								StringBuilder sbContent = new StringBuilder();
								// scan the characters one by one, based on the character width values list
								for (int j = 0; j < snap.stringwidths.Count; j++)
								{
									// checkWord tells whether this character's left-down position is inside the rectangle
									bool checkWord = false;
									// Check this character's left-down position is inside or not
									if (newBaseTm[2, 0] >= tempx0 && newBaseTm[2, 0] <= tempx1 && newDown >= tempy0 && newBaseTm[2, 1] <= tempy1)
										checkWord = true;
									// update the new position variable to check next character if it is required
									newBaseTm = newBaseTm.updateMatrix(snap.stringwidths[j]);
									// Check the character's right-down position is inside or not
									if (checkWord && newBaseTm[2, 0] >= tempx0 && newBaseTm[2, 0] <= tempx1 && newDown >= tempy0 && newBaseTm[2, 1] <= tempy1) {
										// only if both left-down and right down positions are inside, assemble it into
										// the output
										sbContent.Append(snap.ContentAsStringBuilder[j]);
									}
								}
								// Only the characters kept by the scan are escaped and optionally
								// linkified. A run may add an empty string here yet still become
								// previous.
								if (DetectHyperlinks) {
									sb.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(sbContent.ToString())));
								} else {
									sb.Append(PDFUtils.ToHTMLUnicode(sbContent.ToString()));
								}
								sbContent = null;
							} else {
								if (DetectHyperlinks) {
									sb.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(snap.Content)));
								} else {
									sb.Append(PDFUtils.ToHTMLUnicode(snap.Content));
								}
							}

							previous = snap;
						}
					}
				}
			}

			if (sb.Length > 0) {
				// close the font closing bracket this is quite unlikely to occur
				sb.Append("</span>");
			}

            // Dropping the list here is what forces the next Parse to parse the page again.
            pageobjects.Clear();
            pageobjects = null;
			return sb.ToString();
        }

        String replaceF(String text)
        {
            // Each two-byte array is read as one big-endian UTF-16 character, and each such
            // character is replaced by the letter sequence on its row.
            String replaceChars1 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x2 });
            String replaceChars2 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x1 });
            String replaceChars3 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x0 });
            String replaceChars4 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x3 });
            String replaceChars5 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x4 });
            text = text.Replace(replaceChars1, "fl")
                .Replace(replaceChars2, "fi")
                .Replace(replaceChars3, "ff")
                .Replace(replaceChars4, "ffi")
                .Replace(replaceChars5, "ffl");
            return text;
        }

		/// <summary>
		/// The span style joins the font CSS, then the size CSS, then the colour CSS, in that
		/// order.
		/// </summary>
		string getHTMLFont(PDFRenderingSnapshot s)
		{
			return getHTMLFontCSS(s.Font) + getFontSizeCSS(s) + getFontColorCSS(s);
		}
    }
}
