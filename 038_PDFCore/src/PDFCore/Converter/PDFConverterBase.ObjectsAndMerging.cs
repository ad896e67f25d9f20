/*
 * Turns a page's parsed content-stream snapshots into the normalized list of text and image
 * objects that grouping and output work from. ParseObjects gets the raw snapshots from Parse and
 * names each image snapshot. It can split text snapshots at wide spaces, then passes the text runs
 * to MergeNearestTextSnapshots, which joins pieces on one row, inserts a space for a gap and
 * overlays overlapping text. Optional sorting and duplicate removal follow, image snapshots are
 * appended after the text, and the list is cached with the flags that built it. Other methods
 * build a snapshot for a form field from its dictionary, decide from image counts and text length
 * whether OCR is recommended, and wrap snapshots into groups with page cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using PDFCore.Rendering;
using PDFCore.Highlighter;
using PDFCore.Utils;
using System.IO;
using PDFCore.ImageProccessing;
using PDFCore.Font;
using ImageFormat=System.Drawing.Imaging.ImageFormat;
using System.Drawing.Imaging;

namespace PDFCore.Converter
{
	internal partial class PDFConverterBase : IDisposable
	{
		/// <summary>
		/// Builds one snapshot for a form field widget. Its box comes from /Rect, shifted by the
		/// bounding origin. Its text is the field value from /V or /DV, with the parent field as
		/// fallback. Its font is the first /Font entry in /DR, or base-14 Times when that gives no
		/// object. The snapshot carries one width per character code.
		/// </summary>
		private PDFRenderingSnapshot CreateControlObjectSnapshotFromDict(PDFDictionary objDict, PDFDictionary parentObjDict,  SnapshotSourceType controlType)
		{
			string DAvalue = objDict["/DA"];
			if (DAvalue == null && parentObjDict != null)
			{
				DAvalue = parentObjDict["/DA"];
			}
			
			//Prevent 2 or more space characters to appear in rect coordinates

			string Rectvalue = doc.StringReader(objDict["/Rect"]);			
			// Drops the first and last characters of the /Rect string, which are the array
			// brackets, and trims the rest. The loop below then collapses runs of spaces, so Split
			// returns the four numbers at indexes 0 to 3 and not empty tokens that would shift
			// them.
			Rectvalue = Rectvalue.Substring(1, Rectvalue.Length - 2).Trim();
			while (Rectvalue.IndexOf("  ") > -1)
			{
				Rectvalue = Rectvalue.Replace("  ", " ");
			}
			
			string[] rectcoordinates = Rectvalue.Split(' ');
			
			double x, y;			
			int widthpx, heightpx, controlstate, fontsize;

			x = 0;
			y = 0;
			widthpx = 0;
			heightpx = 0;
			
			// The corners of /Rect may come in either order, so the smaller x is the left edge and
			// the width is the rounded absolute difference. Example: "110 20 10 40" gives x = 10 -
			// boundingx0 and width 100.
			if (PDFUtils.FloatParse(rectcoordinates[0]) < PDFUtils.FloatParse(rectcoordinates[2]))
			{
				x = PDFUtils.FloatParse(rectcoordinates[0]) - boundingx0;
				widthpx =  (int) Math.Round(PDFUtils.FloatParse(rectcoordinates[2]) - PDFUtils.FloatParse(rectcoordinates[0]), 0);
			}
			else
			{
				x =  PDFUtils.FloatParse(rectcoordinates[2]) - boundingx0;
				widthpx =  (int) Math.Round(PDFUtils.FloatParse(rectcoordinates[0]) - PDFUtils.FloatParse(rectcoordinates[2]), 0);
			}
			
			// Same rule for y. With "110 40 10 20", y = 20 - boundingy0 and the height is 20.
			if (PDFUtils.FloatParse(rectcoordinates[1]) < PDFUtils.FloatParse(rectcoordinates[3]))
			{
				y = PDFUtils.FloatParse(rectcoordinates[1]) - boundingy0;
				heightpx = (int) Math.Round(PDFUtils.FloatParse(rectcoordinates[3]) - PDFUtils.FloatParse(rectcoordinates[1]), 0);
			}
			else
			{
				y =  PDFUtils.FloatParse(rectcoordinates[3]) - boundingy0;
				heightpx =  (int) Math.Round(PDFUtils.FloatParse(rectcoordinates[1]) - PDFUtils.FloatParse(rectcoordinates[3]), 0);
			}
			
			controlstate = 0;
			
			// && binds tighter than ||, so the field counts as on (1) when /AS is present and not
			// /Off, or when /V is present and not /Off.
			if (objDict["/AS"] != null && objDict["/AS"] != "/Off" || objDict["/V"] != null && objDict["/V"] != "/Off")
			{
				controlstate = 1;
			}
			
			//define font size
			fontsize = heightpx;
			// The font size starts as the box height, and heights above 12 * fontscale drop to 10
			// * fontscale. With fontscale 1, a 20-unit-high field gets size 10 and an 11-unit-high
			// one keeps 11.
			if(fontsize > (int)(12 * fontscale))
			{
				fontsize = (int)(10 * fontscale);
			}
			
			
			//check value
			string value = doc.StringReader(objDict["/V"]);
			
			// An empty or blank /V falls back to /DV; the parent's /V and then /DV are tried only
			// when the value is still null, not when it is blank.
			if (value == null || value.Trim().Length == 0)
			{
				value = doc.StringReader(objDict["/DV"]);
			}
			if (value == null && parentObjDict != null)
			{
				value = doc.StringReader(parentObjDict["/V"]);
				if (value == null || value.Trim().Length == 0)
				{
					value = doc.StringReader(parentObjDict["/DV"]);
				}
			
				if (value == null)
				{
					value = "";
				}
			}
			if (value == null)
			{
				value = "";
			}
			
			// For check boxes, radio boxes and push buttons, the text value is replaced by what
			// parseAP returns from the /AP dictionary. parseAP is given a name list chosen by
			// controlstate: "/Yes/On" for state 0 and "/Off/No" for state 1.
			if (controlType == SnapshotSourceType.PDFControlCheckBox || controlType == SnapshotSourceType.PDFControlRadioBox || controlType == SnapshotSourceType.PDFControlPushButton)
			{
				//"checked" value depends on control's appearance dictionary
				
				StringBuilder AStoFind = new StringBuilder();
				
				if (controlstate == 0)
				{
					//add "checked" values
					AStoFind.Append("/Yes/On");
				}
				else if (controlstate == 1)
				{
					//add "unchecked" values
					AStoFind.Append("/Off/No");
				}
				
				value = parseAP(objDict["/AP"], AStoFind.ToString());
			}
			
			
			
			
			// The /T field name, stored as ControlName. It is empty when /T is missing.
			string name = doc.StringReader(objDict["/T"]);
			
			if (name == null)
			{
				name = "";
			}
			
			// start and end span the box. Its height is later forced as the snapshot's unscaled
			// font height, so the text line fills the whole field height.
			PDFMatrix start = new PDFMatrix();
			start.X = x;
			start.Y = y;
			PDFMatrix end = new PDFMatrix();
			end.X = x + widthpx;
			end.Y = y + heightpx;
			
			//font height for single line of text
			double fontheight = end.Y - start.Y;
			
			PDFRenderingState style = new PDFRenderingState();


			// Only a /DR value that is a dictionary is used. The first value of its /Font
			// dictionary is taken, and a font object is loaded only when that value is an indirect
			// object reference.
			string dr = doc.StringReader(objDict["/DR"]);
			string fonts = "";
			if (PDFUtils.isDictionary(dr))
			{
				PDFDictionary DRDictionary = new PDFDictionary(dr);
				string ressources = doc.getObjectAsStringFromString(DRDictionary["/Font"]);
				PDFDictionary RDictionary = doc.getDictionaryFromString(ressources);
				fonts = RDictionary.GetFirstOrDefaultValue();
			}
			
			PDFObject font = null;
			int fontobjectid = -1;
			if( PDFUtils.isPDFObject(fonts, out fontobjectid))
			{
				font = doc.getObjectFromID(fontobjectid);
			}
			
			bool fontfound = false;
			PDFFont actualfont = null;
			
			if (font != null)
			{
				actualfont = new PDFFont(font, doc, "?");
				fontfound = true;
			}
			else
			{
				// With no font object, a base-14 Times font is created. Values are then encoded as
				// ASCII and not through a font encoding.
				actualfont = PDFFont.CreateBase14Font("TimesNewRoman", doc, "?");
			}
			
			style.Tfs = fontsize;
			
			List<double> stringwidths = new List<double>();
			// This average of box width over character count serves as a width only if no font
			// object exists. For an empty value this is a floating-point division by zero, which
			// gives infinity or NaN and does not throw.
			double avgstringwidth = (end.X - start.X) / value.Length;
			
			List<byte> stringcodes = null;
			// A loaded font encodes the value into its own codes. If Encode returns null or zero
			// characters, the ASCII bytes of the value are used instead.
			if (fontfound == true)
			{
				FontDecode res = actualfont.Encode(value);
				
				if (res != null && res.Charcount > 0)
				{
					stringcodes = new List<byte>(res.Bytes);
				}
			}
			if (stringcodes == null)
			{
				stringcodes = new List<byte>(Encoding.ASCII.GetBytes(value));
			}
			
			for (int i = 0; i < stringcodes.Count; i++)
			{
				double width = avgstringwidth;
				if (actualfont != null)
				{
					// Glyph widths are in thousandths of text space, so each is scaled by fontsize
					// / 1000. Example: a width of 500 at size 10 becomes 5.
					width = actualfont.getCharWidth(new char[] { (char) stringcodes[i] });
				}
				
				width = width * fontsize / 1000.0;
				
				stringwidths.Add(width);
			}
			
			
			// Field text gets black fill and stroke colors, because no graphics state from a
			// content stream applies here.
			PDFGraphicsState dummygs = new PDFGraphicsState();
			dummygs.scn = Color.Black;
			dummygs.SCN = Color.Black;
			PDFRenderingSnapshot snapshot = new PDFRenderingSnapshot(start, end, value, style, dummygs, actualfont, stringwidths, stringcodes);
			snapshot.cachedFontUnscaledHeightForceOverride(fontheight);
			snapshot.SourceType = controlType;
			snapshot.ControlName = name;
			snapshot.ControlState = controlstate;
			return snapshot;
		}
		
		/// <summary>
		/// Copies the OCR language, resolution and mode and the current extraction window into the
		/// matching *Prev fields.
		/// </summary>
		private void OCRSaveCurrentState()
		{
			OCRLanguagePrev = OCRLanguage;
			OCRResolutionPrev = OCRResolution;
			OCRModePrev = OCRModeToUse;
			OCRextractionx0Prev = this.extractionx0;
		    OCRextractionx1Prev = this.extractionx1;
			OCRextractiony0Prev = this.extractiony0;
		    OCRextractiony1Prev = this.extractiony1;
		}
				
		/// <summary>
		/// Sets OCR_NumberOfRasterOrVectorImageFoundOnPage and
		/// OCR_IsPageContainingSmallAmountOfText for the current page. Image documents are skipped,
		/// and so is any page whose counter is already 0 or more, so the scan runs at most once
		/// while the counter stays above -1.
		/// </summary>
		private void OCRCheckPageParametersToSeeIfOCRIsRecommended()
		{
			if(doc.DocumentType == DocumentType.Image)
			{
				return;
			}
			
			if(OCR_NumberOfRasterOrVectorImageFoundOnPage > -1)
			{
				return;
			}
			
			List<PDFRenderingSnapshot> objects = null;
			
			// When ParseObjects has already released parsedpageobjects, the page is parsed again
			// with a separate parser. Forms are rasterized only when an image layer is enabled.
			if (this.parsedpageobjects == null)
			{
				OCR_NumberOfRasterOrVectorImageFoundOnPage = -1;
				OCR_IsPageContainingSmallAmountOfText = false;
				
				PDFContentStreamParser contentparser = new PDFContentStreamParser(this.unknownchar, true, this.AutoRotateAngle, this.OriginalWidth, this.OriginalHeight, this.Height,
			    	this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, ExtraOffset);
				contentparser.rasterizeforms = this.EnableImagesLayer || this.EnableVectorImagesLayer;
				
				if(doc.DocumentType == DocumentType.Image)
				{
					objects = new List<PDFRenderingSnapshot>();
				}
				else
				{
					objects = contentparser.Parse(ref dict, ref doc, true, processEmbeddedForm);
				}
			}
			else
			{
				objects = this.parsedpageobjects;
			}
			
			OCR_NumberOfRasterOrVectorImageFoundOnPage = 0;			
			StringBuilder sb = new StringBuilder();
			
			foreach (PDFRenderingSnapshot snapshot in objects)
			{
				// Raster images, form images and vector objects add to the counter. The content of
				// every other snapshot is joined into one string to measure how much text there
				// is.
				if (snapshot.isformimage || snapshot.IsImage || snapshot.IsVector)
				{
					OCR_NumberOfRasterOrVectorImageFoundOnPage++;
				}
				else if (!snapshot.IsVector)
				{
					sb.Append(snapshot.Content);
				}
			}
			
			string textFound = sb.ToString().Trim();
			textFound = PDFUtils.RemoveDoubleSpaces(textFound);
			textFound = PDFUtils.ContentCleanedFromControlChars(textFound);
			// After trimming, collapsing double spaces and removing control characters, fewer than
			// 8 characters counts as little text. Example: "  a  b " becomes "a b", which has
			// length 3, so the page counts as small.
			bool isSmall = textFound.Length < 8;
			OCR_IsPageContainingSmallAmountOfText = isSmall;
		}
		
		/// <summary>
		/// Uses the ExtractShadowLikeText setting as the fourth flag.
		/// </summary>
		protected void ParseObjects(bool tcspace, bool sortmiddle, bool SeparateTextObjects)
		{
			ParseObjects(tcspace, sortmiddle, SeparateTextObjects, ExtractShadowLikeText);
		}

		
		/// <summary>
		/// Results are cached in normalizedpageobjects; they are rebuilt only when OCR asks for it
		/// or one of the four flags differs from the cached ones, and the flags are stored on every
		/// parse.
		/// </summary>
		protected void ParseObjects(bool tcspace, bool sortmiddle, bool SeparateTextObjects, bool DoExtractShadowLikeText)
		{
			// A cached list is dropped when the OCR checks ask for it, or when any of the four
			// flags differs from those that built it. When the list is dropped because of the
			// flags, the new flags are stored at once; otherwise the cached list is kept as it is.
			if (this.normalizedpageobjects != null)
			{
				if (this.OCRShouldRunAgain() || this.OCRShouldRemoveOCRGeneratedTextObjects())
				{
					this.normalizedpageobjects.Clear();
				    this.normalizedpageobjects = null;
				}
			    else if (Cached_tcspace != tcspace || Cached_sortmiddle != sortmiddle || Cached_SeparateTextObjects  != SeparateTextObjects 
				         || Cached_DoExtractShadowLikeText != DoExtractShadowLikeText)
				{
				    this.normalizedpageobjects.Clear();
				    this.normalizedpageobjects = null;
				    this.Cached_tcspace = tcspace;
				    this.Cached_sortmiddle = sortmiddle;
					this.Cached_SeparateTextObjects = SeparateTextObjects;
					this.Cached_DoExtractShadowLikeText = DoExtractShadowLikeText;
				}
				else
				{
				    return;
				}
			}
			
			
			this.Cached_tcspace = tcspace;
			this.Cached_sortmiddle = sortmiddle;
			this.Cached_SeparateTextObjects = SeparateTextObjects;
			this.Cached_DoExtractShadowLikeText = DoExtractShadowLikeText;
			// From here on, the list is built from scratch by running the content-stream parse.
			List<PDFRenderingSnapshot> contentstreamobjects = Parse(tcspace, sortmiddle, SeparateTextObjects);

			#region merge glueObjects
			PDFRenderingSnapshot current =null;
			List<PDFRenderingSnapshot> textSnapshots = new List<PDFRenderingSnapshot>();
			List<PDFRenderingSnapshot> imageControlSnapshots = new List<PDFRenderingSnapshot>();
			for (int i = 0; i < contentstreamobjects.Count; i++)
			{
				PDFRenderingSnapshot previous = current;
				current = contentstreamobjects[i];
	          
                // The converter's tolerances are copied onto each snapshot before any comparison
                // between snapshots, such as row tests, duplicate tests or sorting.
                current.XCoordinateComparisionTolerance = this.XCoordinateComparisionTolerance;
                current.YCoordinateComparisionTolerance = this.YCoordinateComparisionTolerance;
				current.TableYMinIntersectionRequiredInPercents = TableYMinIntersectionRequiredInPercents;
				
	        	               
				// Image snapshots never take part in text merging. One with a known object id gets
				// a content string built from the file name, ".object", the id and the image type
				// name. For file "a.pdf", id 12 and type name T, that is "a.pdf.object12.T".
				if (current.IsImage)
				{
					if (current.ImageID != -1)
					{
						current.Content = doc.filename + ".object" + current.ImageID + "." + Enum.GetName(typeof(Utils.PDFUtils.ImageType), imagetype);
					}
				
					imageControlSnapshots.Add(current);
	
					current = null;
				}
				else if (current.IsControlSourceType && !this.EnableControlObjectsMerging)
				{
					textSnapshots.Add(current);
					current = null;
				}
				else if(IsRendering == false && SeparateTextObjects == true)
				{
					List<PDFRenderingSnapshot> splittedTextSnapshots = SplitTextObjectsIntoMultipleBySpace(current);
					textSnapshots.AddRange(splittedTextSnapshots.ToArray());
				}
				else
				{
					textSnapshots.Add(current);
				}
			}
			
			#endregion
			
			// The raw parse lists are released here. Because of this, the OCR check parses the
			// page again if it runs after this point.
			parsedpageobjects.Clear();
			contentstreamobjects.Clear();
			contentstreamobjects = null;
			parsedpageobjects = null;
			
			textSnapshots = MergeNearestTextSnapshots(textSnapshots);

			if (sortmiddle)
			{
				textSnapshots.Sort();
			}
			// Duplicate removal compares every pair. A snapshot that is still kept marks each
			// other kept snapshot that reports itself a duplicate of it. A marked snapshot never
			// marks others, so one member of each duplicate set survives, and earlier list
			// positions are checked first.
			if(DoExtractShadowLikeText == false)
			{

				bool[] removed = new bool[textSnapshots.Count];
				for (int i = 0; i < removed.Length; i++)
				{
					removed[i] = false;
				}

				for (int i = 0; i < textSnapshots.Count; i++)
				{
					if (!removed[i])
					{
						PDFRenderingSnapshot snapshot_i = textSnapshots[i];
						for (int j = 0; j < textSnapshots.Count; j++)
						{
							if (i!=j && !removed[j])
							{
								PDFRenderingSnapshot snapshot_j = textSnapshots[j];
								if (snapshot_j.IsDuplicatedTextSnapshot(snapshot_i))
								{
									removed[j] = true;
								} 
							}
						}
					}
				}

				// Removal runs from the end, so the indexes still to be visited stay valid after
				// each RemoveAt.
				for (int i = textSnapshots.Count - 1; i >= 0; i--)
				{
					if (removed[i])
					{
						PDFRenderingSnapshot removedItem = textSnapshots[i];
						textSnapshots.RemoveAt(i);
					}
				}
			}


			// The text snapshots come first and the image snapshots after them.
			// contentstreamobjects and normalizedpageobjects refer to the same list.
			this.contentstreamobjects = new List<PDFRenderingSnapshot>();
			this.contentstreamobjects.AddRange(textSnapshots);
			this.contentstreamobjects.AddRange(imageControlSnapshots);
			
			normalizedpageobjects = this.contentstreamobjects;
		}
		
		/// <summary>
		/// Always returns false, so only OCRShouldRemoveOCRGeneratedTextObjects can force
		/// ParseObjects to rebuild because of OCR.
		/// </summary>
		private bool OCRShouldRunAgain()
		{
			return false;
		}
		
		/// <summary>
		/// True for every image document. Otherwise it runs the page check and needs both little
		/// text and at least one raster, form or vector image.
		/// </summary>
		internal bool OCRIsRecommended
		{
		    get
		    {
				if(doc.DocumentType == DocumentType.Image)
				{
					return true;
				}

		        OCRCheckPageParametersToSeeIfOCRIsRecommended();   
		        return OCR_IsPageContainingSmallAmountOfText && OCR_NumberOfRasterOrVectorImageFoundOnPage > 0;
		    }
		}
		
		
		/// <summary>
		/// Returns the pieces of one text snapshot, cut at each space whose stored width is above
		/// the new-column space width beyond tolerance. Each piece gets a substring and a start and
		/// end found by adding tc plus the absolute width of each character in turn. Leading and
		/// trailing spaces are left out of the pieces. A snapshot with no space, or with one
		/// character or fewer, is returned alone.
		/// </summary>
		private List<PDFRenderingSnapshot> SplitTextObjectsIntoMultipleBySpace(PDFRenderingSnapshot current)
		{
			List<PDFRenderingSnapshot> result = new List<PDFRenderingSnapshot>();

			if (current.Content.IndexOf(' '.ToString(), StringComparison.Ordinal) > -1 && current.ContentLength > 1)
			{
				double ReferenceSpaceWidth = current.getSpaceWidthUnScaled() * this.SpaceWidthMultipleNewColumn;
								
				PDFMatrix StartUpdating = current.Start.newCopy();
				
				int NumberofLeadingSpaces = current.GetLeadingSpacesCount();
				int NumberOfTrailingSpaces = current.GetTrailingSpacesCount();
				
				if (NumberofLeadingSpaces > 0)
				{
					// The start position skips the width of the leading spaces, so the first piece
					// begins at its first visible character.
					StartUpdating = StartUpdating.updateMatrix(current.GetLeadingSpacesWidthUnscaled());
				}
								
				PDFMatrix EndUpdating = StartUpdating.newCopy();
								
				int PrevSpaceZoneIndex = 0;
				for (int j = NumberofLeadingSpaces; j < current.ContentLength - NumberOfTrailingSpaces; j++)
				{
					bool AddNewSnapshot = false;
					
					// Example: a space width of 2 and a multiplier of 3 give a reference of 6. A
					// space stored as 8, beyond tolerance, ends a piece, but a space stored as 2
					// does not.
					if (current.Content[j] == ' ' && ComparisionWithToleranceResult.X1GreaterThanX2 == PDFUtils.CompareWithTolerance(current.stringwidths[j], ReferenceSpaceWidth, XCoordinateComparisionTolerance))
					{
						// Two wide spaces next to each other would give an empty piece, so a piece
						// is made only when characters lie between them.
						if (j > PrevSpaceZoneIndex)
						{
							int MergedLength = j - PrevSpaceZoneIndex;
							
							PDFRenderingSnapshot newSnapshot = current.newCopy();
							newSnapshot.ContentSubstring(PrevSpaceZoneIndex, MergedLength);
							newSnapshot.Start = StartUpdating.newCopy();
							newSnapshot.End = EndUpdating.newCopy();
							result.Add(newSnapshot);
							
							AddNewSnapshot = true;
						}
						//starting index of the next zone of snapshot to be used in the new snapshot after the space character
						PrevSpaceZoneIndex = j + 1;
					}
					
					// The end advances over every character, the splitting space included. After a
					// cut, the next piece starts just past that space, while the piece just made
					// ended before it.
					EndUpdating = EndUpdating.updateMatrix(current.getTc + Math.Abs(current.stringwidths[j]));
					
					if (AddNewSnapshot == true)
					{
						StartUpdating = EndUpdating.newCopy();
					}
				}


				if (PrevSpaceZoneIndex == 0)
				{
					//space character not found between non-space chars 
					//start from the next non-space character after the space chars at the beginning
					PrevSpaceZoneIndex = NumberofLeadingSpaces;
				}
				
				// The rest after the last cut stays in the original snapshot. Example: "ab cd"
				// with a wide space at index 2 gives the piece "ab", then the rest is substring(3,
				// 5 - 3 - 0) = "cd". A snapshot made only of spaces yields nothing.
				if (NumberOfTrailingSpaces < current.ContentLength)
				{
					//there is still something to parse in the snapshot that we end up splitting so we do not throw it away
					current.ContentSubstring(PrevSpaceZoneIndex, current.ContentLength - PrevSpaceZoneIndex - NumberOfTrailingSpaces);
					current.Start = StartUpdating.newCopy();
					current.End = EndUpdating.newCopy();
				}
				else
				{
					current = null; //nothing more
				}
			}

			if (current != null)
			{
                current.Content = PDFUtils.replaceLowOrderASCII(current.Content);
                result.Add(current);
			}
			
			return result;
		}
		

		/// <summary>
		/// Joins snapshots in list order into runs. lastadded is the run being built and prevxy is
		/// the end of the last position used. On one row, a gap above the new-column width starts a
		/// new run, a non-negative gap appends with at most one inserted space, and a negative gap
		/// either starts a new run, drops the snapshot, appends it, or writes its characters over
		/// the run's. The caller's list is cleared and refilled as the result.
		/// </summary>
		private List<PDFRenderingSnapshot> MergeNearestTextSnapshots(List<PDFRenderingSnapshot> normalizedtextobjects)
		{
			List<PDFRenderingSnapshot> rawobjects = new List<PDFRenderingSnapshot>();
			rawobjects.AddRange(normalizedtextobjects);
			normalizedtextobjects.Clear();
			PDFRenderingSnapshot current = null, lastadded = null;
			
			bool skip = false;
			PDFMatrix prevxy = null;
			for (int i = 0; i < rawobjects.Count; i++)
			{
				// Unless the last step dropped an empty snapshot, a current that survived the last
				// step becomes the run. A merged or dropped current was set to null, so the run
				// stays as it was.
				if (skip == false)
				{
					if (current != null)
					{
						prevxy = current.End.newCopy();
						lastadded = current;
					}
				}
				
				skip = false;

				current = rawobjects[i];

				// Text rendering mode 3 draws neither fill nor stroke, so that text is invisible
				// and is dropped when skipinvisibletext is set.
				if (skipinvisibletext && current.TextState.Tr == 3)
				{
					//invisible text
					current = null;
				}
				else if (current.ContentLength == 0 && !current.IsControlSourceType)
				{
					prevxy = current.End.newCopy();
					current = null;
					skip = true;
				}
				else
				{
					bool sameRow = current.SameRow(lastadded);
					// && binds tighter than ||. With control merging on, merging is allowed at
					// once. Otherwise neither side may be a control, and a run must exist.
					bool canMerge = EnableControlObjectsMerging || !current.IsControlSourceType && lastadded != null && !lastadded.IsControlSourceType;

					if (canMerge && EnableCheckForSameFontNameWhenMerging && !current.SameFontName(lastadded))
					{
						canMerge = false;
					}
					if (canMerge && EnableCheckForSameFontSizeWhenMerging && !current.SameFontSize(lastadded))
					{
						canMerge = false;
					}
					if (canMerge && EnableCheckForSameFontColorWhenMerging && !current.SameColor(lastadded))
					{
						canMerge = false;
					}

					// A snapshot on another row, or one that may not merge, writes out the current
					// run, and the snapshot becomes the new run on the next pass.
					if (sameRow)
					{
						if (IsRendering == false && canMerge == true)
						{
							double currentSpaceWidth = current.getSpaceWidthScaled();
							double currentAvgCharWidth = current.findAvgCharWidth();
							double lastSpaceWidth = lastadded.getSpaceWidthScaled();
							double lastAvgCharWidth = lastadded.findAvgCharWidth();

							// The character and space widths of both snapshots are averaged and
							// scaled. A zero character width, or a space width of zero or less,
							// becomes MaxValue so that Min picks the other width; a negative
							// character width is made positive. Example: character widths 4 and 6
							// average to 5 before CharScalingFactor.
							double avgCharWidth = (currentAvgCharWidth + lastAvgCharWidth) / 2.0 * CharScalingFactor;
							double avgSpaceWidth = (currentSpaceWidth + lastSpaceWidth) / 2.0 * SpaceScalingFactor;

							if (avgCharWidth == 0)
							{
								avgCharWidth = Double.MaxValue;
							}
							if (avgCharWidth < 0)
							{
								avgCharWidth = -1 * avgCharWidth;
							}
							if (avgSpaceWidth <= 0)
							{
								avgSpaceWidth = Double.MaxValue;
							}

							double minWidth = Math.Min(avgCharWidth, avgSpaceWidth);

							//distance from the previous end position
							double distance = current.Start.XDifference(prevxy);
							// When both have the same tc, the character spacing is subtracted so
							// it does not count as a gap.
							if (current.getTc == lastadded.getTc)
							{
								distance -= current.getTc;
							}

							//distance from the end of the last added snapshot
							double distanceToLast = current.Start.XDifference(lastadded.End);
							if (current.getTc == lastadded.getTc)
							{
								distanceToLast -= current.getTc;
							}

							// Example: a space width of 3 and a multiplier of 2 give 6. A gap of
							// 10, beyond tolerance, starts a new column unless current holds only
							// spaces.
							double newColumnWidth = currentSpaceWidth * SpaceWidthMultipleNewColumn;
							ComparisionWithToleranceResult comparision = PDFUtils.CompareWithTolerance(distance, newColumnWidth, XCoordinateComparisionTolerance);

							if (!PDFUtils.CheckIfStringContainsSpacesOnly(current.Content) && comparision == ComparisionWithToleranceResult.X1GreaterThanX2)
							{
								//too far away, new column
								normalizedtextobjects.Add(lastadded);
								lastadded = current;
							}
							else if (distance >= 0 || distanceToLast > 0)
							{
								// At most one space is inserted, and only if the run does not
								// already end in a space. Example: a gap of 7 with a width of 3
								// gives trunc 2, capped to 1 space; a gap of 2 gives 0 spaces.
								// Stored space widths are divided by HScale.
								if (!PDFUtils.EndsWith(lastadded.ContentAsStringBuilder, ' '))
								{
									double spacewidth = minWidth;
									int spacescount = (int)Math.Truncate(Math.Max(distance, distanceToLast) / spacewidth);

									if (spacescount > 0)
									{
										spacescount = 1;
									}

									if (spacescount > 0)
									{
										int addedspaces = 0;
										List<double> spacewidths = new List<double>();
										double addedwidth = 0;

										for (int k = 0; k < spacescount; k++)
										{
											if (k - 1 == spacescount)
											{
												addedspaces++;
												spacewidths.Add((distance - addedwidth) / current.Start.HScale);
											}
											else
											{
												addedwidth += spacewidth;
												addedspaces++;
												spacewidths.Add(spacewidth / current.Start.HScale);
											}
										}

										lastadded.ContentAdd(new string(' ', addedspaces));
										lastadded.stringwidths.AddRange(spacewidths.ToArray());
									}
								}

								lastadded.ContentAdd(current.Content);
								lastadded.stringwidths.AddRange(current.stringwidths.ToArray());

								// The run takes current's end x but keeps its own end y, so it
								// stays on its row.
								double endY = lastadded.End.Y;
								lastadded.End = current.End.newCopy();
								lastadded.End.Y = endY;
								prevxy = lastadded.End.newCopy();
								current = null;
							}
							else if (distance < 0)
							{
								// When current.IsShorter(lastadded) holds, the run is written out
								// and current becomes the next run.
								if (current.IsShorter(lastadded))
								{
									normalizedtextobjects.Add(lastadded);
								}
								else if (current.ContentLength == 0)
								{
									skip = true;
									current = null;
								}
								else if (ExtractShadowLikeText || lastadded.stringwidths.Count > 0 && -1 * distance < Math.Abs(lastadded.stringwidths[lastadded.stringwidths.Count - 1]) * lastadded.TextState.Tfs * lastadded.Start.HScale)
								{
									if (current.IsShiftedToLeft(lastadded) && !PDFUtils.CheckIfStringContainsSpacesOnly(lastadded.Content))
									{
										normalizedtextobjects.Add(current);
										normalizedtextobjects.Add(lastadded);
										current = null;
										lastadded = null;
									}
									else
									{
										lastadded.stringwidths.AddRange(current.stringwidths.ToArray());
										lastadded.ContentAdd(current.Content);

										double endY = lastadded.End.Y;
										lastadded.End = current.End.newCopy();
										lastadded.End.Y = endY;
										prevxy = lastadded.End.newCopy();
										current = null;
									}
								}
								else
								{
									//overlapping text, put the characters over the previous ones
									PDFMatrix position = lastadded.Start.newCopy();
									int charindex = 0;
									double offset = current.Start.XDifference(lastadded.Start) + lastadded.GetLeadingSpacesWidthScaled() - current.GetLeadingSpacesWidthScaled();

									if (lastadded.stringwidths.Count > 0)
									{
										while (offset > 0 && offset > Math.Abs(lastadded.stringwidths[charindex]) * lastadded.Start.HScale * 0.5)
										{
											position = position.updateMatrix(lastadded.getTc + Math.Abs(lastadded.stringwidths[charindex]));
											charindex++;
											offset = current.Start.XDifference(position);

											if (charindex == lastadded.stringwidths.Count)
											{
												break;
											}
										}
									}

									// When current starts past every character of the run, it is
									// simply appended.
									if (charindex < lastadded.stringwidths.Count)
									{
										for (int k = 0; k < current.stringwidths.Count; k++)
										{
											if (charindex + k >= lastadded.stringwidths.Count)
											{
												lastadded.stringwidths.Add(current.stringwidths[k]);
												lastadded.ContentAdd(" ");
											}

											if (current.ContentAsStringBuilder[k] != ' ')
											{
												lastadded.stringwidths[charindex + k] = current.stringwidths[k];
												char[] chars = lastadded.Content.ToCharArray();
												chars[charindex + k] = current.Content[k];
												lastadded.Content = new string(chars);
											}
										}

										charindex += current.stringwidths.Count;

										// When only spaces follow the overlay, the end is pulled
										// back by their widths and the content and widths are cut
										// at charindex.
										bool onlySpacesLeft = PDFUtils.StringCheckIfAllAreSpaces(lastadded.Content, charindex);
										if (onlySpacesLeft)
										{
											for (int k = lastadded.stringwidths.Count - 1; k >= charindex; k--)
											{
												lastadded.End = lastadded.End.updateMatrix(lastadded.getTc + -1 * lastadded.getCharWidth(k));
											}
											lastadded.ContentSubstring(0, charindex);
											prevxy = lastadded.End.newCopy();
										}
									}
									else
									{
										lastadded.ContentAdd(current.Content);
										lastadded.stringwidths.AddRange(current.stringwidths.ToArray());
									}

									// The run is extended when current reaches further.
									if (current.IsLonger(lastadded))
									{
										lastadded.End = current.End.newCopy();
										prevxy = lastadded.End.newCopy();
									}

									current = null;
								}
							}
						}
						else if (lastadded != null)
						{
							normalizedtextobjects.Add(lastadded);
						}
					}
					else if (lastadded != null)
					{
						normalizedtextobjects.Add(lastadded);
					}
				}
			}

			#region if there's something left to be added...
			// A final snapshot with no kept run before it is never assigned to lastadded, so it
			// is added here directly.
			if (lastadded == null && current != null)
			{
				normalizedtextobjects.Add(current);
			}
			else if (lastadded != null && current != null)
			{
				normalizedtextobjects.Add(current);
			}
			else if (lastadded != null)
			{
				normalizedtextobjects.Add(lastadded);
			}
			#endregion

			return normalizedtextobjects;
		}
		
		public string GetPDFGroupFontName(PDFRenderingSnapshotGroup obj)
		{
			return getHTMLFontName(obj.Snapshot.Font);
		}
					
		public int GetPDFGroupFontSize(PDFRenderingSnapshotGroup obj)
		{
			return this.getFontSize(obj.Snapshot);
		}
		
		public FontStyle GetPDFGroupFontStyle(PDFRenderingSnapshotGroup obj)
		{
			return this.getFontStyle(obj.Snapshot);
		}
					
		/// <summary>
		/// Only OCR snapshots carry a confidence. Every other snapshot gives 0.
		/// </summary>
		public float GetPDFGroupOCRConfidence(PDFRenderingSnapshotGroup obj)
		{
			if (obj.Snapshot.SourceType == SnapshotSourceType.OCR)
			{
				return obj.Snapshot.OCRConfidence;
			}
			return 0.0f;
		}


		/// <summary>
		/// Wraps a snapshot in a group with two boxes. One is a cell in output coordinates,
		/// relative to the bounding origin and with y flipped by Height. The other is a physical
		/// cell in page coordinates.
		/// </summary>
		private PDFRenderingSnapshotGroup makeNewGroup(PDFRenderingSnapshot current)
		{
			
			int xc, yc;
			getTextCoords(current.End, current, current.Start, out xc, out yc	);

			// The HTML or CSS font tags are put in front of the content. One Double.MinValue width
			// is inserted for each tag character, so widths stay aligned with the characters.
			if (AddFontStyleHTMLTagsToText)
			{
				string prefix = "";
				if (UseCSSStyles)
				{
					prefix = "<SPAN style=\"" + getFontColorCSS(current) + getFontSizeCSS(current) + getHTMLFontCSS(current.Font) + "\">";

					if (current.Font.isItalic)
						prefix += "<I>";

					if (current.Font.isBold)
						prefix += "<B>";

				}
				else
				{
					prefix = "<font face=\"" + getHTMLFontName(current.Font) + "\" color=\"" + getFontColorHTMLValue(current) + "\" size=\"" + getFontSizeHTML(current) + "pt\">";

					if (current.Font.isItalic)
						prefix += "<i>";

					if (current.Font.isBold)
						prefix += "<b>";
				}

				for (int i = 0; i < prefix.Length; i++)
				{
					current.stringwidths.Insert(0, Double.MinValue); //fake entry, not actual width				
				}
				current.ContentAsStringBuilder.Insert(0, prefix);

			}
			
			//minded the corner storage bounds
			CellDimensions cell = new CellDimensions();
			cell.Right = Math.Max(current.Start.X, current.End.X) - boundingx0;
			cell.Left = Math.Min(current.Start.X, current.End.X) - boundingx0;
			// Example: Height 800, boundingy0 0 and start and end y of 100 give Top 700 and Bottom
			// 700. A font height of 12 then makes Bottom 712, or widens Right instead for text
			// rotated 90 degrees.
			cell.Bottom = (Height) - (Math.Min(current.Start.Y, current.End.Y) - boundingy0);
			cell.Top = (Height) - (Math.Max(current.Start.Y, current.End.Y) - boundingy0);

			double unscaledheight = current.getFontUnscaledHeight();
			if (current.IsRotated90Degrees)
				cell.Right += unscaledheight;
			else
				cell.Bottom += unscaledheight;

			
			//minded the corner storage bounds
			CellDimensions phycell = new CellDimensions();
			phycell.Right = Math.Max(current.Start.X, current.End.X);
			phycell.Left = Math.Min(current.Start.X, current.End.X);
			phycell.Bottom = Math.Min(current.Start.Y, current.End.Y);
			phycell.Top = Math.Max(current.Start.Y, current.End.Y) + current.getFontUnscaledHeight();



			// Only the output cell is scaled for rendering; the physical cell stays in page units.
			if (this.IsRendering)
			{
				cell.Right *= this.coordinatescalex;
				cell.Left *= this.coordinatescalex;
				cell.Bottom *= this.coordinatescaley;
				cell.Top *= this.coordinatescaley;
            }

			return new PDFRenderingSnapshotGroup(current, cell, phycell);
		}

		public ArrayList GroupedPageObjects(bool tcspace)
		{
			return GroupedPageObjects(tcspace, true);
		}

		/// <summary>
		/// Builds the list once, normalizing with sorting on before grouping. Later calls return
		/// the cached list whatever their arguments, until ResetGroupedObjects is called.
		/// </summary>
		public ArrayList GroupedPageObjects(bool tcspace, bool separateTextObjects)
		{
			if (this.groupedpageobjects != null)
			{
				return this.groupedpageobjects;
			}

			NormalizedPageObjects(tcspace, true, separateTextObjects);
			GroupObjects(tcspace);
			
			return this.groupedpageobjects;
		}
		
		/// <summary>
		/// Clears and drops the cached groups so the next GroupedPageObjects call builds them
		/// again.
		/// </summary>
		public void ResetGroupedObjects()
		{
			if (this.groupedpageobjects != null)
			{
				this.groupedpageobjects.Clear();
			}
			
			this.groupedpageobjects = null;
		}
	}
}
