using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using PDFCore.Utils;
using PDFCore;

namespace PDFCore.Rendering
{
    /// <summary>
    /// Instance of a text segment or vector graphics.  Identifies a rectangle
    /// on the page's MediaBox and can be either a String of text, or, if the
    /// VectorOperator is not VectorOperator.NoOperation, a path.
    /// 
    /// Additionally this class also contains the Rendering State and the Graphics
    /// State that were in use at this specific point in the page.
    /// </summary>
    internal class PDFRenderingSnapshot : IComparable
    {
        #region Publics
        
        internal SnapshotSourceType SourceType = SnapshotSourceType.PDFGraphic;

        internal int OriginalVisualOrderIndex;

        internal float OCRConfidence;

        #region Points

        private ContentObjMap _objectInfo = new ContentObjMap(-1, -1, -1);


        internal ControlFlags ControlFlags;

        /// <summary>
        /// Form field's current state
        /// for checkbox meaning 1 - checked, 0 - unchecked
        /// </summary>
        internal int ControlState;

        /// <summary>
        /// Values to use instead of field's value
        /// </summary>
        internal string[] ControlListValues;

        /// <summary>
        /// form field's selected indexes
        /// </summary>
        internal int[] ControlListSelectedIndexes;

        internal string ControlName = "";

        internal bool ControlListIsValueSelected(int index)
        {
            return (PDFUtils.FindIndexOfValueInArray(index, ControlListSelectedIndexes) > -1);
        }

        #endregion

        #region ObjectInfo

        /// <summary>
        /// Обьект содержимого семантический смысл (яв-ся ли этот обьект подобьектом текста ли графики тд)
        /// </summary>
        public ContentObjMap ObjectInfo
        {
            get { return _objectInfo; }
            set { _objectInfo = value; }
        }


        #endregion

        #region SINGLE OBJ
        public override string ToString()
        {
            string result = Content;
            result += ", Start.X = " + Start.X;
            result += ", Start.Y =  " + Start.Y;
            return result;
        }
        #endregion

        #endregion

        #region Public Getter and Setter

        PDFUtils.VectorOperator va = PDFUtils.VectorOperator.None;
        public PDFUtils.VectorOperator VectorOperator
        {
            get
            {
                return va;
            }
            set
            {
                va = value;
            }
        }
        
        public PDFShading shading = null;

        /// <summary>
        /// Indicates if this snapshot is the result of inline image or normal
        /// image data, or a vector graphic.
        /// </summary>
        public bool IsImage
        {
            get
            {
                return image;
            }
        }


        /// <summary>
        /// Indicates if this snapshot is the result of  vector graphics.
        /// </summary>
        public bool IsVector
        {
            get
            {
                // Vector paths are stored with image set to true and imageID set to -1. That is
                // why IsImage is also true for vectors.
                if (image && imageID == -1)
                    return (true);
                return (false);
            }
        }

        /// <summary>
        /// Object id of the image, or -1 for vector graphics.
        /// </summary>
        int imageID = -1;
        public int ImageID
        {
            get
            {
                return imageID;
            }
            set
            {
                imageID = value;
            }
        }

        /// <summary>
        /// For image, this will be the bitmapped image.
        /// </summary>
        public Bitmap formimage = null;
        public bool isformimage = false;

        /// <summary>
        /// For inline image, this will be the dictionary entries for this object.
        /// </summary>
        public PDFObject inlineimage = null;
        bool _IsImageInline;
        public bool IsImageInline
        {
            get { return _IsImageInline; }
            set { _IsImageInline = value; }
        }

        private StringBuilder m_sContent = null;

        private double m_savedLeadingSpacesWidth = -1;
        private int m_savedLeadingSpacesCount = -1;
        private double m_savedTrailingSpacesWidth = -1;
        private int m_savedTrailingSpacesCount = -1;
        private double m_cachedSpaceWidth = -1;
        private double m_cachedTextWidth = -1;

        /// <summary>
        /// Text content of this snapshot (excluding existing or added spaces)
        /// </summary>
        public string Content
        {
            get
            {
                if (m_sContent != null)
                    return m_sContent.ToString();
                return "";
            }
            set
            {
                m_sContent = new StringBuilder(value);
                ResetInternalCachedCounters();
            }
        }

        /// <summary>
        /// Length of string in content property
        /// </summary>
        public int ContentLength
        {
            get
            {
                if (m_sContent != null)
                    return m_sContent.Length;
                return 0;
            }
        }

        /// <summary>
        /// Method which appends string at the
        /// end of content string
        /// </summary>
        /// <param name="additionalContent"></param>
        public void ContentAdd(string additionalContent)
        {
            if(m_sContent == null)
            {
                m_sContent = new StringBuilder();
            }
            m_sContent.Append(additionalContent);
            ResetInternalCachedCounters();
        }

        private void ResetInternalCachedCounters()
        {
            m_savedLeadingSpacesWidth = -1;
            m_savedLeadingSpacesCount = -1;

            m_savedTrailingSpacesWidth = -1;
            m_savedTrailingSpacesCount = -1;

            m_cachedSpaceWidth = -1;
            m_cachedTextWidth = -1;
        }

        /// <summary>
        /// method which removes existing content
        /// by taking substring from string builder
        /// and removes stringwidth items from stringwidths
        /// which are out of content range.
        /// </summary>
        /// <param name="startIndex"></param>
        public void ContentSubstring(int startIndex)
        {
            // Keeps everything from startIndex to the end. For example, "abcdef" with startIndex 2
            // becomes "cdef".
            ContentSubstring(startIndex, ContentLength - startIndex);
        }

        /// <summary>
        /// method which removes existing content
        /// by taking substring from string builder
        /// and removes stringwidth items from stringwidths
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="length"></param>
        public void ContentSubstring(int startIndex, int length)
        {
            if (m_sContent == null)
            {
                m_sContent = new StringBuilder();
            }
            // Only ContentLength is checked by the StringBuilder constructor, so startIndex plus
            // length must lie within the current content, or this throws.
            m_sContent = new StringBuilder(m_sContent.ToString(), startIndex, length, 0);
            // stringwidths holds one width per character, so it is trimmed to the same window as
            // the text: first everything after startIndex + length is dropped, then the first
            // startIndex items.
            stringwidths.RemoveRange(startIndex + length, stringwidths.Count - length - startIndex);
            // The tail must be removed before the head, because removing the head first would
            // shift the indices the tail removal relies on.
            stringwidths.RemoveRange(0, startIndex);
            ResetInternalCachedCounters();
        }

        /// <summary>
        /// method which removes existing leading spaces in 
        /// content and recalculatig everything
        /// </summary>
        public void TrimLeadingSpacesFromContent()
        {
            if (m_sContent == null)
            {
                m_sContent = new StringBuilder();
                return;
            }
            int leadingSpacesCount = 0;
            for(int i = 0; i < m_sContent.Length; i++)
            {
                if (m_sContent[i] != ' ')
                    break;
                leadingSpacesCount++;
            }
            if (leadingSpacesCount > 0)
            {
                m_sContent.Remove(0, leadingSpacesCount);
                // Each removed leading space also drops its width, which keeps stringwidths
                // aligned index for index with the content.
                stringwidths.RemoveRange(0, leadingSpacesCount);
                // Only the leading width cache is set to zero here. The leading count, trailing
                // and text width caches keep their old values.
                m_savedLeadingSpacesWidth = 0;
            }
        }

        /// <summary>
        /// method which removes existing Trailing spaces in 
        /// content and recalculatig everything
        /// </summary>
        public void TrimTrailingSpacesFromContent()
        {
            if (m_sContent == null)
            {
                m_sContent = new StringBuilder();
                return;
            }
            int FromLeftTrailingSpacesCount = 0;
            for (int i = m_sContent.Length - 1; i >= 0; i--)
            {
                if (m_sContent[i] != ' ')
                    break;
                FromLeftTrailingSpacesCount++;
            }
            if (FromLeftTrailingSpacesCount > 0)
            {
                // FromLeftTrailingSpacesCount counts spaces back from the end. For example, "ab  "
                // has a count of 2, so Remove(2, 2) is called.
                m_sContent.Remove(m_sContent.Length - FromLeftTrailingSpacesCount, FromLeftTrailingSpacesCount);//The index is zero based
                // m_sContent.Length now equals the first removed index. Math.Min stops the removal
                // from running past the end when stringwidths is shorter than the old content.
                stringwidths.RemoveRange(m_sContent.Length, Math.Min(FromLeftTrailingSpacesCount, stringwidths.Count - m_sContent.Length));

                ResetInternalCachedCounters();
            }
        }

        /// <summary>
        /// method which removes existing Leading and Trailing spaces in 
        /// content and recalculatig everything
        /// </summary>
        public void TrimLeadingAndTrailingSpacesFromContent()
        {
            // Leading spaces are trimmed first. On a content made only of spaces, the trailing
            // pass then finds nothing left to remove.
            TrimLeadingSpacesFromContent();
            TrimTrailingSpacesFromContent();
        }

        /// <summary>
        /// Direct reference to the content string builder
        /// </summary>
        /// 
        /// <returns></returns>
        public StringBuilder ContentAsStringBuilder
        {
            get
            {
                if (m_sContent == null)
                    m_sContent = new StringBuilder();
                return m_sContent;
            }
        }

        /// <summary>
        /// Get the ith character width.
        /// </summary>
        /// <param name="i">ith character within the text String</param>
        public double getCharWidth(int i)
        {
            // Width in text space: (glyph width times font size plus character spacing) times
            // horizontal scaling. For example, a width of 0.5, Tfs 12, Tc 0 and Th 100 give 6.
            return (stringwidths[i] * textstate.Tfs + textstate.Tc) * textstate.Th / 100.0;
        }

        /// <summary>
        /// Get the white space width in mm, scaled with the text matrix set previously.  White space
        /// is going to be the actual space character, if any, plus any scaled Tw valuse.  When
        /// this is used to return x-scaled text state alterations during a spatially coordinated
        /// page redraw, this amount must be wholly consumed.
        /// </summary>
        public double getTw
        {
            get
            {
                return textstate.Tw * font.fontmatrix.HScale * start.HScale;
            }
        }

        /// <summary>
        /// Get the space between glyphs in mm, scaled with the text matrix set previously.  When
        /// this is used to return x-scaled text state alterations during a spatially coordinated
        /// page redraw, this amount must be wholly consumed.
        /// </summary>
        public double getTc
        {
            get
            {
                return textstate.Tc * font.fontmatrix.HScale * start.HScale;
            }
        }
        #region Copy
        public PDFRenderingSnapshot newCopy()
        {
            PDFRenderingSnapshot rsn;
            // The branch order matters: form images come first, then vectors (ImageID -1), then
            // inline images, then other images, and text last. Vectors and images both have
            // IsImage set to true, so the more specific test has to come before the general one.
            if (isformimage)
            {
                rsn = new PDFRenderingSnapshot(start, new Bitmap(formimage)); 
                rsn.OriginalVisualOrderIndex = this.OriginalVisualOrderIndex;
                return rsn;
            }
            else if (IsImage && ImageID == -1)
            {
                string name = Content;
                // Content holds the operator string for vectors. The literal "shading" selects the
                // constructor that also carries the shading object over.
                if (name == "shading")
                {
                    rsn = new PDFRenderingSnapshot(start, graphicsstate.newCopy(), textstate.newCopy(), name, va, shading);
                }
                else
                {
                    rsn = new PDFRenderingSnapshot(start, graphicsstate.newCopy(), textstate.newCopy(), name, va);
                }
                rsn.OriginalVisualOrderIndex = this.OriginalVisualOrderIndex;
                return rsn;
            }
            else if (IsImage && IsImageInline)
            {
                rsn = new PDFRenderingSnapshot(start, imageID, Content, textstate.newCopy(), graphicsstate.newCopy());
                // The inline image dictionary is shared by reference, not copied.
                rsn.inlineimage = this.inlineimage;
                rsn.IsImageInline = true;
                rsn.OriginalVisualOrderIndex = this.OriginalVisualOrderIndex;
                return rsn;
            }
            else if (IsImage)
            {
                rsn = new PDFRenderingSnapshot(start, imageID, Content, textstate.newCopy(), graphicsstate.newCopy());
                rsn.OriginalVisualOrderIndex = this.OriginalVisualOrderIndex;
                return rsn;
            }
            else
            {
                // The text constructor copies the start and end matrices, the graphics and text
                // states, and the width and byte lists. The font reference is shared.
                rsn = new PDFRenderingSnapshot(start, end, Content, textstate, graphicsstate, font, stringwidths, adjustments, encodedbytes);
                rsn.SourceType = SourceType;
                rsn.ControlName = ControlName;
                rsn.ControlState = ControlState;
                rsn.OriginalVisualOrderIndex = this.OriginalVisualOrderIndex;
                rsn.ObjectInfo = this.ObjectInfo;
                if (ControlListSelectedIndexes != null)
                {
                    rsn.ControlListSelectedIndexes = (int[])ControlListSelectedIndexes.Clone();
                }
                if (ControlListValues != null)
                {
                    rsn.ControlListValues = (string[])ControlListValues.Clone();
                }
                rsn.OCRConfidence = OCRConfidence;
                // The copy inherits this snapshot's computed height, so it does not recompute it
                // from its own copied state. It can also be -1 when there is no font.
                rsn.cachedFontUnscaledHeightForceOverride(this.getFontUnscaledHeight());
                return rsn;
            }
        }

        #endregion //Copy methods
        #endregion

        #region Misc methods

        /// <summary>
        /// Indicates if both snapshot have the same scale.
        /// </summary>
        /// <param name="cmp">The snaphot against which to compare</param>
        /// <returns>True if the snapshots are of the same scale, false if not</returns>
        public bool SameScale(PDFRenderingSnapshot cmp)
        {
            double YDiff = Math.Abs(start.VScale - cmp.start.VScale);
            double XDiff = Math.Abs(start.HScale - cmp.start.HScale);

            // The vertical scale must match more tightly (0.1) than the horizontal one (0.5).
            return ((YDiff < 0.1f) && (XDiff < 0.5));
        }

        public bool SameRotationAngle(PDFRenderingSnapshot cmp)
        {


            return (cmp.RotationAnglei == this.RotationAnglei);
        }

        internal bool IsRotated
        {
            get
            {
                return (Start != null) && (Start.RotationAnglei != 0);
            }
        }
        internal bool IsRotated90Degrees
        {
            get
            {
                // The angle is divided by 90. Ratios of 0.8 to 1.3 match about 90°, and 2.8 to 3.3
                // match about 270°. The sign is dropped, so -90 counts as well.
                double diffIn90Deg = Math.Abs(Start.RotationAngle / 90);
                return ((diffIn90Deg > 0.80f && diffIn90Deg < 1.30f)
                    || (diffIn90Deg > 2.80f && diffIn90Deg < 3.30f));
            }
        }
        internal bool IsRotated270Degrees
        {
            get
            {
                // Negative angles are moved into the 0 to 360 range first, so -90 counts as 270.
                double positiveRotationAngle = Start.RotationAngle < 0 ? (Start.RotationAngle + 360) : Start.RotationAngle;
                double diffIn90Deg = Math.Abs(positiveRotationAngle / 90);
                return ((diffIn90Deg > 2.80f && diffIn90Deg < 3.30f));
            }
        }
        internal int RotationAnglei
        {
            get
            {
                return Start == null ? 0 : Start.RotationAnglei;
            }
        }
        internal double RotationAngle
        {
            get
            {
                return Start == null ? 0 : Start.RotationAngle;
            }
        }
        public double XCoordinateComparisionTolerance = 20;
        public double YCoordinateComparisionTolerance = 30;

        /// <summary>
        /// Присутствует ли первый снэпшот в том же самом симантическом ряду что и текущий даже там бывают свечения и т.д и других причин когда значение координаты отлич
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool SameRow(PDFRenderingSnapshot other)
        {
            // Snapshots without both start and end matrices, such as images and vectors, are never
            // on the same row as anything.
            if ((other == null) || (other.start == null) || (other.end == null)
                || (this.start == null) || (this.end == null)
                
                )
                return false;

            double thisStartY = Start.Y;
            double thisEndY = End.Y;
            double thisStartX = Start.X;
            double thisEndX = End.X;

            double otherStartY = other.Start.Y;
            double otherEndY = other.End.Y;
            double otherStartX = other.Start.X;
            double otherEndX = other.End.X;

            // For 90° or 270° text the row runs along the page's Y axis, so the roles of X and Y
            // are swapped below.
            bool useX = IsRotated90Degrees;
            bool otherUseX = other.IsRotated90Degrees;

            //here we add font unscaled height to 
            //be safe when comparing Endings of boxes (b'cause its thrue
            //that the strings usually ends at (endY - fontHeigth) and not of the endY
            //so thus we make all boxes wider.
            if (useX)
            {
                // If the end matrix shows no adjustment on both axes, the box is given the font
                // height, so that boxes ending at the baseline still overlap their row neighbours.
                if (!this.IsEndMatrixWasAdjusted)
                    thisEndX += getFontUnscaledHeight();
                thisStartY += GetLeadingSpacesWidthUnscaled();
                thisEndY -= GetTrailingSpacesWidthUnscaled();
            }
            else
            {
                if (!this.IsEndMatrixWasAdjusted)
                    thisEndY += getFontUnscaledHeight();
                thisStartX += GetLeadingSpacesWidthUnscaled();
                thisEndX -= GetTrailingSpacesWidthUnscaled();
            }
            if (otherUseX)
            {
                if (!other.IsEndMatrixWasAdjusted)
                    otherEndX += other.getFontUnscaledHeight();
                otherStartY += other.GetLeadingSpacesWidthUnscaled();
                otherEndY -= other.GetTrailingSpacesWidthUnscaled();
            }
            else
            {
                if (!other.IsEndMatrixWasAdjusted)
                    otherEndY += other.getFontUnscaledHeight();
                otherStartX += other.GetLeadingSpacesWidthUnscaled();
                otherEndX -= other.GetTrailingSpacesWidthUnscaled();
            }

            bool compare;
            // The rows match when the vertical spans overlap by more than
            // TableYMinIntersectionRequiredInPercents, 50 by default.
            compare = (PDFUtils.HowMuchLineBelongsToEachOther(thisStartY, thisEndY, otherStartY, otherEndY) 
                > this.TableYMinIntersectionRequiredInPercents);
            
            
            // This fallback runs only when both snapshots are rotated by about 90° or 270°. It
            // retries with mixed coordinate pairs and accepts an equal percentage too.
            if(!compare && IsRotated90Degrees && other.IsRotated90Degrees)
            {
                //На самом деле не знаю даже зачем эти условия тут накинул ну допустим чтобы проверять только
                //чтобы они обе ротейтеды тд
                compare =
                    PDFUtils.HowMuchLineBelongsToEachOther(thisStartY, thisEndY, otherStartY, otherEndY, true) 
                        >= this.TableYMinIntersectionRequiredInPercents;
                if (!compare)
                {
                    compare =
                        PDFUtils.HowMuchLineBelongsToEachOther(thisStartX, thisEndY, otherStartY, otherEndY, true) 
                            >= this.TableYMinIntersectionRequiredInPercents;
                }
            }
           
            return compare;
        }


        internal bool IsNextLineInParagraph(PDFRenderingSnapshot previous, bool shouldMatchFontName,
            bool shouldMatchFontSize, bool shouldMatchFontColor)
        {
            if ((previous == null) || (previous.start == null) || (previous.end == null)
                || (this.start == null) || (this.end == null))
                return false;

            if (shouldMatchFontName && !this.SameFontName(previous))
                return false;

            if (shouldMatchFontSize && !this.SameFontSize(previous))
                return false;

            if (shouldMatchFontColor && !this.SameColor(previous))
                return false;
            
            // A snapshot on the same row as the previous one is never the next line of a
            // paragraph.
            if (this.SameRow(previous))
                return false;

            //NOTE: Here - if is the very next line
            int numOfLineBreakIntervalsAfterPrevious = CalculateNumOfLineBreakIntervalsAfterPrevious(previous);

            // Only a gap of 0 or 1 line-height intervals keeps the paragraph going. Larger gaps,
            // and negative gaps (this line above the previous one), break it.
            if (numOfLineBreakIntervalsAfterPrevious > 1 || numOfLineBreakIntervalsAfterPrevious < 0)
                return false;

            // Two lines that both end with ":" are treated as separate labels, not as one
            // paragraph.
            if (PDFUtils.EndsWith(previous.Content, ":") && PDFUtils.EndsWith(this.Content, ":"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Посчитать насколько одна настройка сдвинута относительно второй (насколько началась ее строка по координатам больше или меньше
        /// чем предыдущая строка (которая other)
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private double GetStartDifference(PDFRenderingSnapshot other)
        {
            double thisStartCoord, otherStartCoord;

            if (IsRotated90Degrees)
            {
                thisStartCoord = this.Start.Y;
                otherStartCoord = other.Start.Y;

                thisStartCoord -= GetLeadingSpacesWidthScaled();
                otherStartCoord -= other.GetLeadingSpacesWidthScaled();

                return thisStartCoord - otherStartCoord;
            }
            else
            {
                thisStartCoord = this.Start.X;
                otherStartCoord = other.Start.X;

                // This unrotated branch offsets this snapshot by its trailing spaces but offsets
                // the other by its leading spaces.
                thisStartCoord += GetTrailingSpacesWidthScaled();
                otherStartCoord += other.GetLeadingSpacesWidthScaled();

                return thisStartCoord - otherStartCoord;
            }
        }

        #endregion
        #region Public Getter and Setter

        //boolean description of this group element (image or string)
        private bool image = false;

        /// <summary>
        /// The current Rendering State when this snapshot was rendered.  May be null.
        /// </summary>
        private PDFRenderingState textstate;
        public PDFRenderingState TextState
        {
            get
            {
                return textstate;
            }
            set
            {
                textstate = value;
            }
        }

        /// <summary>
        /// The current Graphics State when this snapshot was rendered.  May be null.
        /// </summary>
        private PDFGraphicsState graphicsstate;
        public PDFGraphicsState GraphicsState
        {
            get
            {
                return graphicsstate;
            }
            set
            {
                graphicsstate = value;
            }
        }

        /// <summary>
        /// Font of this text.
        /// </summary>
        private PDFCore.Font.PDFFont font;
        public PDFCore.Font.PDFFont Font
        {
            get
            {
                return font;
            }
        }

        //the end of the rectangle identified by this group element.
        private PDFMatrix end;
        public PDFMatrix End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }

        //the start of the rectangle identified by this group element.
        private PDFMatrix start;
        public PDFMatrix Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }

        public List<double> stringwidths = null;
        public List<double> adjustments = null;
        public List<byte> encodedbytes = null;

        public object Tag = null;

        #endregion

        #region Methods and Private Constructors
        public PDFRenderingSnapshot(PDFMatrix start, PDFObject inlineimage, string name,
            PDFRenderingState st, PDFGraphicsState gs)
        {
            graphicsstate = gs;
            textstate = st;
            // Inline images get imageID int.MaxValue, not -1, so IsVector stays false for them.
            image = true;
            imageID = int.MaxValue;
            IsImageInline = true;
            this.start = start.newCopy();
            Content = name;
            this.inlineimage = inlineimage;
        }
        public PDFObject GetImageObject(PDFDocument doc)
        {
            if (_IsImageInline)
            {
                return inlineimage;
            }
            // Non-inline images are looked up in the document by their object id.
            return doc.getObjectFromID(ImageID);
        }
        public PDFRenderingSnapshot(PDFMatrix start, int imageid, string name, PDFRenderingState st, PDFGraphicsState gs)
        {
            graphicsstate = gs;
            textstate = st;
            image = true;
            imageID = imageid;
            this.start = start.newCopy();
            Content = name;
        }

        public PDFRenderingSnapshot(PDFMatrix start, PDFMatrix end, string content,
            PDFRenderingState ts, PDFGraphicsState gs, PDFCore.Font.PDFFont font,
            List<double> al, List<byte> eb)
        {
            graphicsstate = gs.newCopy();
            this.start = start.newCopy();
            this.end = end.newCopy();
            this.Content = content;

            stringwidths = new List<double>();
            // The width list is copied, so later trims on this snapshot do not touch the caller's
            // list.
            this.stringwidths.AddRange(al.ToArray());

            adjustments = new List<double>();
            // Adjustments start at zero, one per width entry.
            for (int i = 0; i < al.Count; i++)
            {
                adjustments.Add(0d);
            }

            encodedbytes = new List<byte>();
            encodedbytes.AddRange(eb.ToArray());

            this.font = font;
            textstate = ts.newCopy();
        }

        public PDFRenderingSnapshot(PDFMatrix start, PDFMatrix end, string content,
            PDFRenderingState ts, PDFGraphicsState gs, PDFCore.Font.PDFFont font,
            List<double> al, List<double> ad, List<byte> eb)
            : this(start, end, content, ts, gs, font, al, eb)
        {
            // When ad is null, the zero-filled adjustments from the base constructor are kept.
            if (ad != null)
            {
                adjustments = new List<double>();
                this.adjustments.AddRange(ad.ToArray());
            }
        }

        public PDFRenderingSnapshot(PDFMatrix ctm, PDFGraphicsState gs,
            PDFRenderingState ts, string operators, PDFUtils.VectorOperator vo)
        {
            start = ctm.newCopy();
            graphicsstate = gs.newCopy();
            Content = operators;
            textstate = ts.newCopy();
            image = true;
            ImageID = -1; //vector content is marked with -1 to tell it apart from normal images
            va = vo;
        }

        public PDFRenderingSnapshot(PDFMatrix ctm, PDFGraphicsState gs,
          PDFRenderingState ts, string operators, PDFUtils.VectorOperator vo, PDFShading shading)
        {
            this.shading = shading;
            start = ctm.newCopy();
            graphicsstate = gs.newCopy();
            Content = operators;
            textstate = ts.newCopy();
            image = true; 
            ImageID = -1; 
            va = vo;
        }
        public PDFRenderingSnapshot(PDFMatrix position, Bitmap formimage)
        {
            this.start = position.newCopy();
            this.isformimage = true;
            // The bitmap is copied here, and newCopy copies it once more, so each snapshot owns
            // its own Bitmap.
            this.formimage = new Bitmap( formimage);
        }

        #endregion
        #region IComparable Members

        /// <summary>
        /// The sort order is top to bottom, then left to right. Snapshots on the same row are
        /// ordered only by their start X after the leading spaces.
        /// </summary>
        public int CompareTo(object obj)
        {
            PDFRenderingSnapshot other = (PDFRenderingSnapshot)obj;

            double startX = Start.X;
            double otherStartX = other.Start.X;
            double startY = Start.Y;
            double otherStartY = other.Start.Y;

            if (IsRotated90Degrees)
            {
                startY -= GetLeadingSpacesWidthScaled();
            }
            else
            {
                startX += GetLeadingSpacesWidthScaled();
            }

            if (other.IsRotated90Degrees)
            {
                otherStartY -= other.GetLeadingSpacesWidthScaled();
            }
            else
            {
                otherStartX += other.GetLeadingSpacesWidthScaled();
            }

            ComparisionWithToleranceResult result;
            bool sameRow = this.SameRow(other);
            if (!sameRow)
            {
                // The arguments are reversed (other, this), so a higher Y sorts first, which means
                // higher up on the page. The tolerance of 30 becomes 0.3.
                result = PDFUtils.CompareWithTolerance(otherStartY, startY, YCoordinateComparisionTolerance*0.01);
                if (result != ComparisionWithToleranceResult.EqualWithTolerance)
                    return (int)result;
            }
            // The zero tolerance gives a strict X order inside a row.
            result = PDFUtils.CompareWithTolerance(startX, otherStartX, 0d);

            return (int)result;
        }
        #endregion

        /// <summary>
        /// method which returns leading spaces width
        /// including only spaces in content if any
        /// </summary>
        /// <returns></returns>
        public double GetLeadingSpacesWidthScaled()
        {
            return GetLeadingSpacesWidthUnscaled() * this.Start.HScale;
        }

        public double GetLeadingSpacesWidthUnscaled()
        {
            // Images, vectors and form images have no text spacing, so they always report 0.
            if (IsImage || this.isformimage)
            {
                return 0;
            }
            // -1 means no value has been computed yet. A cached 0 is valid and is returned as it
            // is.
            if (m_savedLeadingSpacesWidth > -1)
            {
                return m_savedLeadingSpacesWidth;
            }
            double retVal = 0;
            bool base14Font = this.Font.isBase14Font;
            double spaceWidthUnscaled = 0;
            if (base14Font)
            {
                spaceWidthUnscaled = this.TextState.spacewidth;
            }

            if (this.ContentAsStringBuilder.StartsWith(' '))
            {
                int leadingSpacesCount = this.GetLeadingSpacesCount();
                //HERE - we must know if this font is base 14 b'cause for base 14 font
                //space character's width is not specified..
                for (int i = 0; i < leadingSpacesCount; i++)
                {
                    double spaceWidthScaled = this.stringwidths[i];
                    // Base-14 fonts may have a zero width for the space character, so the text
                    // state's space width is used in its place.
                    if (base14Font && (spaceWidthScaled < float.Epsilon))
                        spaceWidthScaled = spaceWidthUnscaled;
                    retVal += spaceWidthScaled;
                }
            }
            m_savedLeadingSpacesWidth = retVal;
            return m_savedLeadingSpacesWidth;
        }

        internal double findHeightD()
        {
            double result = this.TextState.FontHeightD;
            result = this.Start.YDifference(this.Start.updateMatrix(0, result));
            return result;
        }
        internal double findHeight()
        {
            double result = this.TextState.FontHeight;
            result = this.Start.YDifference(this.Start.updateMatrix(0, result));
            return result;
        }

        /// <summary>
        /// method which calculates average character width
        /// with consideration of existing string widths
        /// </summary>
        /// <returns></returns>
        internal double findAvgCharWidth()
        {
            double sum = 0;
            int countValues = 0;
            foreach (double d in stringwidths)
            {
                // Entries equal to double.MinValue or 0 are skipped, so they do not pull the
                // average down.
                if (d != double.MinValue && d != 0)
                {
                    sum += d;
                    countValues++;
                }
            }
            // Returns 0 when there are no usable widths, so the code never divides by zero.
            if (countValues == 0)
            {
                return 0;
            }
            return (sum / countValues) * this.start.HScale;
        }

        /// <summary>
        /// method which calculates minimal character width
        /// with consideration of existing string widths
        /// </summary>
        /// <returns></returns>
        internal double findMinCharWidth()
        {
            double minWidth = double.MaxValue;
            foreach (double d in stringwidths)
            {
                if (d != double.MinValue && d != 0 && d < minWidth)
                {
                    minWidth = d;
                }
            }
            if (minWidth == double.MaxValue)
            {
                minWidth = 0;
            }
            return minWidth;
        }

        /// <summary>
        /// Get the width of a space in mm, using the text matrix
        /// from before.
        /// </summary>
        internal double getSpaceWidthScaled()
        {
            return getSpaceWidthUnScaled() * this.start.HScale;
        }
        internal double getSpaceWidthUnScaled()
        {
            if (m_cachedSpaceWidth < 0)
            {
                double spacewidth = this.TextState.spacewidth;
                // OCR snapshots have no real font metrics, so the average character width takes
                // the place of the space width.
                if (this.SourceType == SnapshotSourceType.OCR)
                {
                    spacewidth = findAvgCharWidth();
                }
                else if (spacewidth < 0)
                {
                    // A negative spacewidth is a placeholder meaning the value is not set, and the
                    // font's space width is used instead. Dividing Th by 100 undoes the percent,
                    // and dividing by another 100 rescales the font unit.
                    spacewidth = font.SpaceWidth * TextState.Th / 10000;

                }
                // The value is cached until the content changes. The cache key is -1, so a
                // computed 0 is cached as well.
                m_cachedSpaceWidth = spacewidth;
            }
            return m_cachedSpaceWidth;
        }

        internal double CalculateAvgSpaceWidthFromSnapshot()
        {
            // The result never goes below 4, so callers always get a positive space width.
            return Math.Max(4, findAvgCharWidth());
        }

        /// <summary>
        /// method which returns width of 
        /// trailing spaces existing in content
        /// </summary>
        /// <returns></returns>
        public double GetTrailingSpacesWidthScaled()
        {
            return GetTrailingSpacesWidthUnscaled() * this.Start.HScale;
        }

        public double GetTrailingSpacesWidthUnscaled()
        {
            if (IsImage || this.isformimage)
            {
                return 0;
            }
            if (m_savedTrailingSpacesWidth > -1)
            {
                return m_savedTrailingSpacesWidth;
            }
            double retVal = 0;

            bool base14Font = this.Font.isBase14Font;
            double spaceWidthUnscaled = 0;
            // Like the leading-space variant, this fallback takes the text state's space width.
            if (base14Font)
                spaceWidthUnscaled = this.TextState.spacewidth;

            if (this.ContentAsStringBuilder.EndsWith(' '))
            {
                int trailingSpacesCount = this.GetTrailingSpacesCount();

                int lastindex = this.ContentAsStringBuilder.Length - 1;
                for (int i = 0; i < trailingSpacesCount; i++)
                {
                    // This walks backward from the last character, pairing each trailing space
                    // with its own width entry.
                    double spaceWidthScaled = this.stringwidths[lastindex - i];
                    if ((base14Font) && (spaceWidthScaled < float.Epsilon))
                    {
                        spaceWidthScaled = spaceWidthUnscaled;
                    }
                    retVal += spaceWidthScaled;
                }
            }
            m_savedTrailingSpacesWidth = retVal;
            return m_savedTrailingSpacesWidth;
        }

        internal int GetTrailingSpacesCount()
        {
            if (m_savedTrailingSpacesCount == -1)
            {
                m_savedTrailingSpacesCount = this.ContentAsStringBuilder.CountTrailingChars(' ');
            }
            return m_savedTrailingSpacesCount;
        }

        internal int GetLeadingSpacesCount()
        {
            if (m_savedLeadingSpacesCount == -1)
            {
                m_savedLeadingSpacesCount = this.ContentAsStringBuilder.CountLeadingChars(' ');
            }
            return m_savedLeadingSpacesCount;
        }

        /// <summary>
        /// 0.1 percent is stored as a fraction: 0.001.
        /// </summary>
        private const double MIN_TEXT_VISIBLE_WIDTH_IN_PERCENTS = 0.1f / 100;
        /// <summary>
        /// minimal width of a single character, used to correctly detect all invisible / small width symbols
        /// </summary>
        /// <returns></returns>
        public double GetMinWidthPerSingleChar()
        {
            double fontAverageWidth = this.font.AverageWidth;
            double spacewidth = this.getSpaceWidthScaled();
            return Math.Min(fontAverageWidth, spacewidth);
        }
        public double GetMinAllowedWidthPerSingleChar()
        {
            return MIN_TEXT_VISIBLE_WIDTH_IN_PERCENTS * GetMinWidthPerSingleChar();
        }

        public string GetContentCleanedFromInvisibleOrSmallSymbols()
        {
            StringBuilder retVal = new StringBuilder();
            // A character is kept only if its absolute width is above 0.1% of the smaller of the
            // font's average width and the scaled space width.
            double minAllowedCountToStay = GetMinAllowedWidthPerSingleChar();
            for (int i = 0; i < this.stringwidths.Count; i++)
            {
                //NOTE: HERE - for the letters with close to Zero width
                //we have some tolerance limit amd if that limit is greater than 
                //it means that letter really visible and we can add it.
                if (Math.Abs(this.stringwidths[i]) > minAllowedCountToStay)
                {
                    // This indexes content by the stringwidths index, so the two must stay the
                    // same length.
                    retVal.Append(this.ContentAsStringBuilder[i]);
                }
            }
            return retVal.ToString();
        }

        double cachedFontUnscaledHeight = -1;
        internal void cachedFontUnscaledHeightForceOverride(double value)
        {
           cachedFontUnscaledHeight = value;
        }
        internal double getFontUnscaledHeight()
        {
            // A forced or cached value is used, except for the -1 marker.
            if (cachedFontUnscaledHeight > -1)
                return cachedFontUnscaledHeight;

            // Defaults to 12 when there is no text state.
            double tfs = 12;
            if (TextState != null)
                tfs = TextState.Tfs * TextState.Th / 100;

            if (Font == null)
                return -1;

            PDFMatrix mat = Font.fontmatrix.newCopy();
            // Font matrices are brought up to a common scale from their average width: Type 3
            // fonts with an average width between 1 and 160 are multiplied by 100, and any font
            // above 160 by 1000.
            if (Font.AverageWidth > 1 && Font.AverageWidth < 160 && Font.Type == PDFCore.Font.FontType.Type3)
            {
                mat[0, 0] *= 100;
                mat[1, 1] *= 100;
            }
            else if (Font.AverageWidth > 160)
            {
                mat[0, 0] *= 1000;
                mat[1, 1] *= 1000;
            }
            // The horizontal axis uses Tfs scaled by Th, while the vertical axis uses plain Tfs.
            mat[0, 0] *= tfs;
            mat[1, 1] *= TextState.Tfs;

            mat = mat * Start;

            double scaley = mat.VScale;
            // A zero vertical scale is replaced by 1, so the height used in row tests is never
            // zero.
            if (scaley == 0)
                scaley = 1;

            cachedFontUnscaledHeight = scaley;
            return scaley;
        }

        /// <summary>
        /// Indicates if the 2 snapshots are of the same font and size
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        internal bool SameFont(PDFRenderingSnapshot other)
        {
            return SameFontNameAndSize(other) && SameColor(other);
        }

        /// <summary>
        /// Indicates if the snapshot is one of the control source types.
        /// </summary>
        internal bool IsControlSourceType
        {
            get
            {
                return (SourceType == SnapshotSourceType.PDFControlTextField || SourceType == SnapshotSourceType.PDFControlCheckBox
                    || SourceType == SnapshotSourceType.PDFControlPushButton || SourceType == SnapshotSourceType.PDFControlRadioBox
                    || SourceType == SnapshotSourceType.PDFControlCombobox);
            }
        }

        /// <summary>
        /// Method, which returns form field's value/text as annotated text
        /// to be separable from normal text, for example by [ ],
        /// </summary>
        /// <returns></returns>
        internal string GetControlValueAsText(string ControlValue)
        {
            if (!IsControlSourceType)
                throw new PDFException("the object is not a control so can not get text representation");
            StringBuilder sb = new StringBuilder();
            if (SourceType == SnapshotSourceType.PDFControlTextField)
            {
                //append as is..
                sb.Append(ControlValue);
            }
            else if (SourceType == SnapshotSourceType.PDFControlCheckBox)
            {
                if (ControlState == 1)
                {
                    sb.Append("[X] ");
                }
                else if (ControlState == 0)
                {
                    sb.Append("[_] ");
                }
                sb.Append(ControlValue);
            }
            else if (SourceType == SnapshotSourceType.PDFControlRadioBox)
            {
                if (ControlState == 1)
                {
                    sb.Append("(*) ");
                }
                else if (ControlState == 0)
                {
                    sb.Append("( ) ");
                }
                sb.Append(ControlValue);
            }
            else if (SourceType == SnapshotSourceType.PDFControlPushButton)
            {
                sb.Append('{');
                sb.Append(ControlValue);
                sb.Append('}');
            }

            // This is a separate if rather than part of the else-if chain. The result is the same,
            // because SourceType can only have one value.
            if (SourceType == SnapshotSourceType.PDFControlCombobox)
            {
                sb.Append('[');
                sb.Append(ControlValue);
                sb.Append(']');
            }
            return sb.ToString();
        }
        internal bool SameFontSize(PDFRenderingSnapshot other)
        {
            // Font sizes must be exactly equal, and the matrix scales must also agree within
            // tolerance.
            return (other != null) && (other.TextState.Tfs == this.TextState.Tfs) && (this.SameScale(other));
        }

        /// <summary>
        /// Indicates if the 2 snapshot have the same font wieh the same size
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        internal bool SameFontNameAndSize(PDFRenderingSnapshot other)
        {
            return (other != null) && (other.Font.Name == this.Font.Name) && (this.SameFontSize(other));
        }

        /// <summary>
        /// Indicates if the two snapshot are of the same font, without consideration to
        /// size.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        internal bool SameFontName(PDFRenderingSnapshot other)
        {
            return (other != null) && (other.Font.Name == this.Font.Name);
        }

        /// <summary>
        /// Indicates if the two snapshots are of the same color, without consideration to
        /// size.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        internal bool SameColor(PDFRenderingSnapshot other)
        {
            // Only the fill colour's RGB is compared. Alpha and stroke colour are ignored.
            return ((other != null) && (other.GraphicsState.scn.R == this.GraphicsState.scn.R) && (other.GraphicsState.scn.G == this.GraphicsState.scn.G) && (other.GraphicsState.scn.B == this.GraphicsState.scn.B));
        }

        /// <summary>
        /// Returns the color of the font depending on the text rendering mode
        /// </summary>
        /// <returns></returns>
        internal System.Drawing.Color getFontColor()
        {
            var retVal = Color.Black;
            // Text render modes 1 and 5 stroke the text, so the stroking colour is used. Otherwise
            // the fill colour is used, and black when there is no graphics state.
            if ((this.TextState != null) && ((this.TextState.Tr == 1) || (this.TextState.Tr == 5)))
            {
                retVal = this.GraphicsState.SCN;
            }
            else if (this.GraphicsState != null)
            {
                retVal = this.GraphicsState.scn;
            }
            return retVal;
        }

        internal int CalculateNumOfLineBreakIntervalsAfterPrevious(PDFRenderingSnapshot previous)
        {
            if (previous == null)
                return 0;
            if (this.SameRow(previous))
                return 0;
            if (!this.SameRotationAngle(previous))
                return 0;
            int retVal;
            double stringFontHeight = previous.getFontUnscaledHeight();
            double fontHeight = this.getFontUnscaledHeight();

            double yEndToCompare = previous.End.Y;
            double yStartToCompare = this.Start.Y;

            if (this.IsRotated90Degrees)
            {
                yEndToCompare = previous.End.X;
                yStartToCompare = this.Start.X;
            }
            // The gap is counted in whole line heights using the taller of the two fonts. For
            // example, a gap of 25 with a height of 12 floors to 2.
            double result = Math.Floor((yEndToCompare - yStartToCompare) / Math.Max(fontHeight, stringFontHeight));
            retVal = (int)result;

            return retVal;
        }
        internal int CalculateNumberOfSpacesBetweenObjects(PDFRenderingSnapshot previous, double spaceScaleRatio)
        {
            if (!this.SameRow(previous))
                return 0;
            //NOTE: HERE - we suspect that this.Font == Previous.Font ..
            int retVal;

            double X = this.Start.X;
            double previousEndX = previous.end.X;

            if (this.IsRotated90Degrees && previous.IsRotated90Degrees)
            {
                X = this.Start.Y;
                previousEndX = previous.End.Y;
            }
            double widthPerSpaceCorrected = this.getSpaceWidthScaled();
            if (widthPerSpaceCorrected > 0)
            {
                // The gap between the previous text's end and this text's start, ignoring spaces
                // at both edges, is divided by the scaled space width. For example, a gap of 9
                // with a space width of 3 and ratio 1 gives 3 spaces.
                retVal = (int)Math.Round(
                    (X + this.GetLeadingSpacesWidthScaled() - (previousEndX - previous.GetTrailingSpacesWidthScaled())) /
                    (this.getSpaceWidthScaled() * spaceScaleRatio), MidpointRounding.AwayFromZero
                    );
                // Overlapping boxes give a negative count, which is clamped to 0.
                if (retVal < 0)
                    retVal = 0; //no spaces..
            }
            else
            {
                // int.MinValue signals that the space width could not be determined.
                retVal = int.MinValue;
            }
            return retVal;
        }

        internal double getFontSizePXUnscaled()
        {
            if (TextState == null)
                return 12.0f;

            double tfs = TextState.Tfs * TextState.Th / 100.0;
            if (this.Font == null || this.Font.fontmatrix == null)
                return tfs;

            PDFMatrix mat = Font.fontmatrix.newCopy();
            if (Font.AverageWidth > 1 && Font.AverageWidth < 160 && Font.Type == PDFCore.Font.FontType.Type3)
            {
                mat[0, 0] *= 100;
                mat[1, 1] *= 100;
            }
            else if (Font.AverageWidth > 160)
            {
                mat[0, 0] *= 1000;
                mat[1, 1] *= 1000;
            }
            mat[0, 0] *= tfs;
            mat[1, 1] *= TextState.Tfs;

            mat = mat * Start;

            double scalex = mat.HScale;
            double scaley = mat.VScale;
            // A zero scale is replaced by double.MaxValue, so Math.Min picks the other axis. If
            // both are zero, the result falls back to 1.
            if (scalex == 0)
                scalex = double.MaxValue; //yeah.. nah, there is no pixel with width == 0, only height
            if (scaley == 0)
                scaley = double.MaxValue;
            if ((scalex == scaley) && (scaley == double.MaxValue))
                scalex = 1;
            return (Math.Min(scalex, scaley));
        }

        internal bool IsLonger(PDFRenderingSnapshot other)
        {
            if (IsRotated90Degrees)
            {
                double thisEndY = this.End.Y - this.GetTrailingSpacesWidthScaled();
                double otherEndY = other.End.Y - other.GetTrailingSpacesWidthScaled();
                return (thisEndY < otherEndY);
            }
            else
            {
                double thisEndX = this.End.X - this.GetTrailingSpacesWidthScaled();
                double otherEndX = other.End.X - other.GetTrailingSpacesWidthScaled();
                return (thisEndX > otherEndX);
            }
        }

        internal bool IsShorter(PDFRenderingSnapshot other)
        {
            if (IsRotated90Degrees)
            {
                double thisEndY = this.End.Y + this.GetTrailingSpacesWidthScaled();
                double otherStartY = other.Start.Y - other.GetLeadingSpacesWidthScaled();
                return (thisEndY > otherStartY);
            }
            else
            {
                double thisEndX = this.End.X - this.GetTrailingSpacesWidthScaled();
                double otherStartX = other.Start.X + other.GetLeadingSpacesWidthScaled();
                return (thisEndX < otherStartX);
            }
        }

        internal bool IsShiftedToLeft(PDFRenderingSnapshot other)
        {
            if (IsRotated90Degrees)
            {
                double thisStartY = this.Start.Y - this.GetLeadingSpacesWidthScaled();
                double otherStartY = other.Start.Y - other.GetLeadingSpacesWidthScaled();
                return (thisStartY > otherStartY);
            }
            else
            {
                double thisStartX = this.Start.X + this.GetTrailingSpacesWidthScaled();
                double otherStartX = other.Start.X + other.GetLeadingSpacesWidthScaled();
                return (thisStartX < otherStartX);
            }
        }
        public int TableYMinIntersectionRequiredInPercents = 50;
        internal bool IsEndMatrixWasAdjusted
        {
            get
            {
                double xTolerance = XCoordinateComparisionTolerance;
                double yTolerance = YCoordinateComparisionTolerance;
                if (IsRotated90Degrees)
                {
                    PDFUtils.ExchangeValues(ref xTolerance, ref yTolerance);
                }

                // The end counts as adjusted only if it differs from the start on both axes.
                // Tolerances are given in hundredths, and are swapped for rotated text.
                bool endXisAdjusted =
                    PDFUtils.CompareWithTolerance(start.Y, end.Y, yTolerance*0.01) != ComparisionWithToleranceResult.EqualWithTolerance
                    && PDFUtils.CompareWithTolerance(start.X, end.X, xTolerance*0.01) != ComparisionWithToleranceResult.EqualWithTolerance;
                return endXisAdjusted;
            }
        }
        internal bool samePosition(PDFRenderingSnapshot other)
        {
            // Positions are compared after PDFCoordinateRound, and the rotation must match
            // exactly.
            bool retVal = PDFUtils.PDFCoordinateRound(this.Start.X) == PDFUtils.PDFCoordinateRound(other.Start.X)
                && PDFUtils.PDFCoordinateRound(this.Start.Y) == PDFUtils.PDFCoordinateRound(other.Start.Y)
                && this.Start.RotationAngle == other.Start.RotationAngle;

            return retVal;
        }

        /// <summary>
        /// Indicates when do we add duplicated content
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        internal bool IsDuplicatedTextSnapshot(PDFRenderingSnapshot other)
        {
            // Duplicates must agree within 0.6 on both corners, and within 0.006 on rotation, with
            // the same text, font and colour, and the same control kind.
            return
                PDFUtils.CompareWithTolerance(this.Start.X, other.Start.X, 0.6) == ComparisionWithToleranceResult.EqualWithTolerance
                && PDFUtils.CompareWithTolerance(this.Start.Y, other.Start.Y, 0.6) == ComparisionWithToleranceResult.EqualWithTolerance
                && this.Content == other.Content
                && PDFUtils.CompareWithTolerance(this.End.X, other.End.X, 0.6) == ComparisionWithToleranceResult.EqualWithTolerance
				&& PDFUtils.CompareWithTolerance(this.End.Y, other.End.Y, 0.6) == ComparisionWithToleranceResult.EqualWithTolerance
                && PDFUtils.CompareWithTolerance(this.RotationAngle, other.RotationAngle,0.6/100) == ComparisionWithToleranceResult.EqualWithTolerance
                && SameFont(other)
                && this.IsControlSourceType == other.IsControlSourceType;
        }

        /// <summary>
        /// Get value of first selected value (whether its multiselect or not)
        /// 
        /// method which returns value of selected item
        /// if multi select is used it always returns
        /// first available value
        /// </summary>
        /// <returns></returns>
        internal string ControlListGetFirstSelectedValue()
        {
            if (this.ControlListSelectedIndexes == null || this.ControlListSelectedIndexes.Length == 0)
            {
                return "";
            }
            else
            {
                int selectedIndex = this.ControlListSelectedIndexes[0];
                // An index past the end of the values array gives "" rather than throwing.
                if (selectedIndex < this.ControlListValues.Length)
                {
                    return this.ControlListValues[selectedIndex];
                }
                else
                {
                    return "";
                }
            }
        }
        internal double getTextWidth()
        {
            // -1 means the text width has not been computed yet. The threshold of -0.01 lets a
            // cached 0 count as valid.
            if (m_cachedTextWidth > -0.01f)
            {
                return m_cachedTextWidth;
            }
            // matrixTemp is the same object as Start, so updateMatrix moves the start position
            // itself as it advances through the widths.
            PDFMatrix matrixTemp = Start;
            foreach (double d in stringwidths)
            {
                matrixTemp.updateMatrix(d);
            }
            m_cachedTextWidth = matrixTemp.X - Start.X;
            return m_cachedTextWidth;
        }
    }

}
