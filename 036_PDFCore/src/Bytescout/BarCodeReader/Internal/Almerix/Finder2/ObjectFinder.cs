/*
 * Finds candidate barcode regions in a bitmap and hands them out by index, each with a guessed
 * barcode kind. Search crops the source to SearchAreaBounds into SearchImage, labels connected
 * components with colour thresholds derived from SearchSensitivity, sorts the resulting
 * BoundingRectangle list by size and marks every entry active. The index-based members share that
 * list: GetObjectAsImage cuts and caches a padded segment per rectangle, GetObjectBarCodeType
 * classifies by shape and by the ne analyzer, and MarkIntersectedObjectsAsInactive clears the
 * flags of overlapping entries. SetNewSourceImage swaps in a new source while keeping the found
 * rectangles, so it must follow a Search.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    /// <summary>
    /// Interface for removing non object areas and sorting bounding rectangles of objects.
    /// </summary>
    public class ObjectFinder
    {
        /// <summary>
        /// Percent passed to CalculateQuietZoneValueFromPercents when padding an extracted segment.
        /// </summary>
        public const int BARCODES_QUIET_ZONE_PADDING = 5;
        /// <summary>
        /// Percent of a side's length by which width and height may differ for an object to count
        /// as square in GetObjectBarCodeType.
        /// </summary>
        public const int SQUARE_DISTORTION_DELTA = 20;

        public bool OptimizedProcessingOfLargeImages;
        public bool AutoRotateSegments;
        public bool NeedOneD;
        public bool NeedPDF417;
        public bool NeedTwoD;
        public TwoDThresholdFilterMethod TwoDThresholdFilterMethod;
        public Bitmap SearchImage;
        /// <summary>
        /// Copied from m_MinDistanceBetweenObjects at each Search and passed to the labeler.
        /// </summary>
        private int m_ConnectDistance;
        private ConnectedComponentLabelingChangFastImageEdit2 cclabeling;
        /// <summary>
        /// Found objects in the order set by SortFindedObjectsBoundingRectangles; every index-based
        /// member reads this list, and each Search replaces it.
        /// </summary>
        private ArrayList FindObjectsBoundingRectangles;
        /// <summary>
        /// One flag per entry of FindObjectsBoundingRectangles, null until Search runs;
        /// IsActiveObject and MarkIntersectedObjectsAsInactive need it allocated.
        /// </summary>
        private bool[] ActiveObjects;
        /// <summary>
        /// Source bitmap; ConvertMainBitmapToSearchImage clears this reference after cropping, so a
        /// new image must be set before each Search.
        /// </summary>
        public Bitmap m_bitmap;
        public ObjectInformation SearchAreaBounds;
        public int minimalSquare;
        /// <summary>
        /// Expected between 0 and 100; Search turns it into colour thresholds.
        /// </summary>
        public int SearchSensitivity;
        private int m_MinDistanceBetweenObjects;
        public bool AddPaddingToImages = true;
        public int OptimizedProcessingOfLargeImagesSizeLimit = 1024;
        private Color m_BackgroundColor = Color.White;

        /// <summary>
        /// Initializes a new instance of ObjectFinder.
        /// </summary>
        public ObjectFinder()
        {
            // Small blank bitmaps give m_bitmap and SearchImage non-null values before any image
            // is loaded.
            m_bitmap = new Bitmap(100, 100);
            this.SearchAreaBounds = new ObjectInformation();
            this.minimalSquare = 40;
            this.SearchSensitivity = 50;
            this.m_MinDistanceBetweenObjects = 3;
            this.m_ConnectDistance = 5;
            this.cclabeling = new ConnectedComponentLabelingChangFastImageEdit2();
            this.FindObjectsBoundingRectangles = new ArrayList();
            this.ActiveObjects = null;

            SearchImage = new Bitmap(10, 10);
        }

        public static int CalculateQuietZoneValueFromPercents(int BaseValue, int Percents)
        {
            // Padding grows as the object shrinks and is clamped to 10..50; Math.Round rounds half
            // to even, so BaseValue 100 with 5 percent gives 7.5, rounds to 8 and is raised to 10,
            // BaseValue 20 gives 37.5 and then 38, and BaseValue 10 gives 75, cut to 50.
            int val = Math.Max(10, Math.Min(50, (int)Math.Round(((150.0 / (double)BaseValue) * Percents), 0)));

            return val;
        }

        /// <summary>
        /// Each Load or Set method replaces m_bitmap without disposing the previous one; this one
        /// opens the file through the Bitmap constructor.
        /// </summary>
        public void LoadImageFromFile(string ImageFileName)
        {
            this.m_bitmap = new Bitmap(ImageFileName);
        }

        /// <summary>
        /// Keeps the caller's bitmap itself, not a copy, so it has to stay undisposed until Search
        /// crops it.
        /// </summary>
        public void SetImage(Bitmap bmp)
        {
            this.m_bitmap = bmp;
        }

        /// <summary>
        /// Replaces the source without rerunning the labeler: the previous m_bitmap is disposed,
        /// the new one is cropped into SearchImage, and the rectangles found by the last Search are
        /// kept and passed through Scale.
        /// </summary>
        public void SetNewSourceImage(Bitmap newBmp, float scale)
        {
            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
                m_bitmap = null;
            }

            m_bitmap = newBmp;

            // convert to search image
            ConvertMainBitmapToSearchImage();

            // convert to 24-bit palette
            SearchImage = cclabeling.ConvertTo24bit(SearchImage);

            // remove found objects
            foreach (BoundingRectangle br in FindObjectsBoundingRectangles)
            {
                // Cached segments were cut from the old SearchImage, so they are disposed and
                // cleared; GetObjectAsImage then recuts them from the new one.
                if (br.imageObject != null)
                {
                    br.imageObject.Dispose();
                    br.imageObject = null;
                }
            }

            // update all found objects by scale coefficient
            foreach (BoundingRectangle br in FindObjectsBoundingRectangles)
            {
                // Scale is called on the stored list entries themselves; no new list is built.
                br.Scale(scale);
            }
        }

        /// <summary>
        /// Draws the given image into a new Bitmap, so later changes to ImageObject do not reach
        /// m_bitmap.
        /// </summary>
        public void LoadImageFromObject(Image ImageObject)
        {
            this.m_bitmap = new Bitmap(ImageObject);
        }

        /// <summary>
        /// Takes effect at the next crop; bounds that are all -1 select the whole image again.
        /// </summary>
        public void SetSearchAreaBounds(long Left, long Top, long Right, long Bottom)
        {
            this.SearchAreaBounds.Set(Left, Top, Right, Bottom);
        }

        /// <summary>
        /// Removes non object areas from the image based on the set parameters.
        /// </summary>
        /// <returns>Returns the count of found objects.</returns>
        public int Search()
        {
            // With only PDF417 wanted, Search overrides both the minimum object distance (6) and
            // the sensitivity (36), and these values stay in the fields for later calls and for
            // RemoveSimilarBoundingRectangles.
            if (!NeedTwoD && NeedPDF417)
            {
                this.m_MinDistanceBetweenObjects = 6;
                SearchSensitivity = 36;
            }

            // The labeler is replaced on each run; GetObjectAsImage later uses this same instance.
            this.cclabeling = new ConnectedComponentLabelingChangFastImageEdit2();

            ThresholdSettings ThSettings = new ThresholdSettings();
            ThSettings.minBlue = 0;
            ThSettings.minRed = 0;
            ThSettings.minGreen = 0;

            // Above 50 the lower bound of each channel rises from 0 to 125.
            if (SearchSensitivity > 50)
            {
                ThSettings.minBlue = 125;
                ThSettings.minRed = 125;
                ThSettings.minGreen = 125;
            }

            // The upper bound maps the 0..100 sensitivity onto 0..255; Convert.ToInt32 rounds half
            // to even, so 50 gives 127.5 and then 128, and 36 gives 91.8 and then 92.
            int val = System.Convert.ToInt32(2.55 * System.Convert.ToDouble(SearchSensitivity));
            ThSettings.maxBlue = val;
            ThSettings.maxRed = val;
            ThSettings.maxGreen = val;


            this.m_ConnectDistance = m_MinDistanceBetweenObjects;

            // Crops m_bitmap into SearchImage and clears m_bitmap, so Search needs a freshly set
            // image each time.
            ConvertMainBitmapToSearchImage();

            double DSqMinimalSquare = Convert.ToDouble(this.minimalSquare);
            // The labeler receives SearchImage by ref, so it may replace the image that
            // GetObjectAsImage later cuts from.
            this.FindObjectsBoundingRectangles = this.cclabeling.ConnectComponents2(DSqMinimalSquare, ref this.SearchImage, ThSettings, this.m_ConnectDistance);

            // Sorting comes before the flags are built so that flag index i refers to the i-th
            // entry of the sorted list.
            this.SortFindedObjectsBoundingRectangles();

            if (this.ActiveObjects != null)
            {
                this.ActiveObjects = null;
            }

            // Every object starts active; only MarkIntersectedObjectsAsInactive clears flags.
            this.ActiveObjects = new bool[this.FindObjectsBoundingRectangles.Count];

            for (int ObjectIndex = 0; ObjectIndex < this.ActiveObjects.Length; ObjectIndex++)
            {
                this.ActiveObjects[ObjectIndex] = true;
            }

            return FindObjectsBoundingRectangles.Count;
        }

        /// <summary>
        /// Requires a non-null m_bitmap; the crop uses the search bounds clamped to the image size
        /// and keeps the source pixel format, and the source reference is dropped afterwards
        /// without being disposed.
        /// </summary>
        public void ConvertMainBitmapToSearchImage()
        {
            Rectangle BoundingRectangle = this.SearchAreaBounds.GetBoundingRectangle(m_bitmap.Width, m_bitmap.Height);
            SearchImage = this.m_bitmap.Clone(BoundingRectangle, this.m_bitmap.PixelFormat);
            m_bitmap = null;
        }

        public int FoundObjectCount
        {
            get { return FindObjectsBoundingRectangles.Count; }
        }

        /// <summary>
        /// Marks all found objects inside other objects to be inactive.
        /// </summary>
        /// <param name="MainObjectIndex">Index of the object to search inside.</param>
        public void MarkIntersectedObjectsAsInactive(int MainObjectIndex)
        {
            // Requires a prior Search; overlaps are collected first and flags cleared afterwards,
            // and the main object's own slot stays false, so it remains active.
            bool[] ObjectIntersectsMain = new bool[FindObjectsBoundingRectangles.Count];

            BoundingRectangle MainObject = (BoundingRectangle) FindObjectsBoundingRectangles[MainObjectIndex];

            for (int ObjectIndex = 0; ObjectIndex < FindObjectsBoundingRectangles.Count; ObjectIndex++)
            {
                if (ObjectIndex != MainObjectIndex)
                {
                    BoundingRectangle CompareObject = (BoundingRectangle) FindObjectsBoundingRectangles[ObjectIndex];
                    // Overlap is tested on the axis-aligned OriginalRectangle of each entry, not
                    // on the rotated corner points.
                    ObjectIntersectsMain[ObjectIndex] =
                        CompareObject.OriginalRectangle.IntersectsWith(MainObject.OriginalRectangle);
                }
            }

            // The backward pass stops before index 0, so the first, smallest object keeps its flag
            // even when it overlaps.
            for (int ObjectIndex = FindObjectsBoundingRectangles.Count - 1; ObjectIndex > 0; ObjectIndex--)
            {
                if (ObjectIntersectsMain[ObjectIndex])
                {
                    ActiveObjects[ObjectIndex] = false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating wether an object is active or not.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object.</param>
        /// <returns>True or False.</returns>
        public bool IsActiveObject(int ObjectIndex)
        {
            // Throws NullReferenceException before the first Search, since ActiveObjects is null
            // until then.
            return this.ActiveObjects[ObjectIndex];
        }

        /// <summary>
        /// Sorts found objects by the sum of their width and height, smallest first.
        /// </summary>
        private void SortFindedObjectsBoundingRectangles()
        {
            // Bubble sort on width plus height; the outer loop ends early once a pass makes no
            // swap, and equal sums keep their order. Sums 30, 10, 20 become 10, 20, 30 in one
            // pass, and the second pass only confirms it.
            for(int nLength = 0; nLength < FindObjectsBoundingRectangles.Count; nLength++)
            {
                bool bContinue = false;

                for (int ObjectIndex = 0; ObjectIndex < this.FindObjectsBoundingRectangles.Count - 1; ObjectIndex++)
                {
                    BoundingRectangle br1 = (BoundingRectangle)this.FindObjectsBoundingRectangles[ObjectIndex];
                    BoundingRectangle br2 = (BoundingRectangle)this.FindObjectsBoundingRectangles[ObjectIndex + 1];

                    if ((br2.OriginalRectangle.Width + br2.OriginalRectangle.Height) < (br1.OriginalRectangle.Width + br1.OriginalRectangle.Height))
                    {
                        FindObjectsBoundingRectangles[ObjectIndex] = br2;
                        FindObjectsBoundingRectangles[ObjectIndex + 1] = br1;

                        bContinue = true;
                    }
                }
                
                if (!bContinue)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 消除相似的囊括框, 认为它们属于一个图片
        /// </summary>
        private int RemoveSimilarBoundingRectangles()
        {
            // The scan leaves both foreach loops as soon as one pair matches, because the list is
            // about to change and an enumerator cannot continue after Remove; the do-while then
            // starts a full scan again.
            bool hasInsertionHappened = false;
            
            // 如果进行了图像合并，由于合并一个新的矩形可能与已合并的矩形位置重合，所以如果进行了图像合并，则要重新生成。
            do
            {            
                BoundingRectangle br1 = null;
                BoundingRectangle br2 = null;
                bool bShouldInsert = false;
                foreach (BoundingRectangle br in FindObjectsBoundingRectangles)
                {
                    if (br.IsARectangle())
                    {
                        foreach (BoundingRectangle br0 in FindObjectsBoundingRectangles)
                        {
                            if (br0.IsARectangle())
                            {
                                // A pair qualifies only when both are rectangles, share the same
                                // top Y and the same mHeight, and one of the two
                                // right-edge-minus-other-left differences is below
                                // m_MinDistanceBetweenObjects.
                                if (br.OriginalRectangle.Y == br0.OriginalRectangle.Y && br.mHeight == br0.mHeight && (
                                    br.OriginalRectangle.X + br.mWidth - br0.OriginalRectangle.X < this.m_MinDistanceBetweenObjects ||
                                    br0.OriginalRectangle.X + br0.mWidth - br.OriginalRectangle.X < this.m_MinDistanceBetweenObjects)
                                    )
                                {
                                    br1 = br;
                                    br2 = br0;

                                    bShouldInsert = true;
                                    break;
                                }
                            }
                        }
                
                        if (bShouldInsert)
                            break;
                    }
                }
                
                if (bShouldInsert)
                {
                    // The leftmost of the two absorbs the other's width and the other is removed;
                    // the merged box keeps its own X and height.
                    if (br1.OriginalRectangle.Left < br2.OriginalRectangle.Left) 
                    {
                        br1.OriginalRectangle.Width += br2.OriginalRectangle.Width;
                        FindObjectsBoundingRectangles.Remove(br2);
                    }
                    else
                    {
                        br2.OriginalRectangle.Width += br1.OriginalRectangle.Width;
                        FindObjectsBoundingRectangles.Remove(br1);
                    }

                    hasInsertionHappened = true;
                }
                else
                    hasInsertionHappened = false;
            } 
            while (hasInsertionHappened);

            // Count of entries left after all merges.
            return FindObjectsBoundingRectangles.Count;
       }

        /// <summary>
        /// 设置最小方形
        /// </summary>
        /// <param name="Square"></param>
        public void SetMinObjectSquare(int Square)
        {
            // Read at the next Search, where it is passed as a double to ConnectComponents2.
            this.minimalSquare = Square;
        }

        /// <summary>
        /// Sets the sensitivity for finding objects that could be seen as lines or qr-masses.
        /// </summary>
        /// <param name="Sensitivity">Values from 0 to 100.</param>
        public void SetSearchSensitivity(int Sensitivity)
        {
            // Read at the next Search; values above 50 also raise the channel lower bounds to 125,
            // and Search replaces it with 36 when only PDF417 is wanted.
            this.SearchSensitivity = Sensitivity;
        }

        /// <summary>
        /// Sets the minimum distance between two objects. If there are 2 objects and the distance between them is smaller then the specified one, the finder will interpret them as one.
        /// </summary>
        /// <param name="DistanceInPixels"></param>
		public void SetMinDistanceBetweenObjects(int DistanceInPixels)
		{
            // Copied into m_ConnectDistance at the next Search, unless Search replaces it with 6
            // for PDF417-only runs.
            this.m_MinDistanceBetweenObjects = DistanceInPixels;
		}

        /// <summary>
        /// Gets the information for an object.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object. The found objects are ordered by size.</param>
        /// <returns>The object information: Coordinates of the left,right,top and bottom bounds and the object type.</returns>
        public ObjectInformation GetObjectInformation(int ObjectIndex)
        {
            ObjectInformation objinfo = new ObjectInformation();
		    BoundingRectangle Obj = (BoundingRectangle)FindObjectsBoundingRectangles[ObjectIndex];

            // Corners are handed out in a different order: pA and pB come from C and D, pC and pD
            // from A and B.
            objinfo.pA = Obj.C;
            objinfo.pB = Obj.D;
            objinfo.pC = Obj.A;
            objinfo.pD = Obj.B;

            // The axis-aligned bounds come from OriginalRectangle, so they can differ from the
            // four corner points of a rotated box.
            objinfo.Left = Obj.OriginalRectangle.Left;
            objinfo.Right = Obj.OriginalRectangle.Right;
            objinfo.Top = Obj.OriginalRectangle.Top;
            objinfo.Bottom = Obj.OriginalRectangle.Bottom;

            // Classification can build and cache the object's segment image as a side effect.
            objinfo.BarcodeType = GetObjectBarCodeType(ObjectIndex);

            return objinfo;
		}

        /// <summary>
        /// Gets a single object as image.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object.</param>
        /// <returns>Bitmap object containing the specified object.</returns>
        public Bitmap GetObjectAsImage(int ObjectIndex)
        {
            BoundingRectangle br = (BoundingRectangle)this.FindObjectsBoundingRectangles[ObjectIndex];

            // Cached per rectangle; the bitmap belongs to the BoundingRectangle and is disposed by
            // SetNewSourceImage, so callers should not dispose it themselves.
            if (br.imageObject != null)
            {
                return br.imageObject;
            }

            int CounterCurve = 0;
            if (this.AddPaddingToImages)
            {
                // Padding uses the longer side with 5 percent: a 300-pixel side gives 150/300*5 =
                // 2.5, rounded to 2 and raised to 10.
                CounterCurve = CalculateQuietZoneValueFromPercents((int)(Math.Max(br.mWidth, br.mHeight)), BARCODES_QUIET_ZONE_PADDING);
            }

            // The labeler's rotation flag is refreshed before each cut, so a change to
            // AutoRotateSegments affects segments that are not cached yet.
            this.cclabeling.AutoRotateSegments = this.AutoRotateSegments;
            Bitmap bmpObject = this.cclabeling.GetBitmapFromBoundingBox(CounterCurve, ref this.SearchImage, br);

            br.imageObject = bmpObject;

            return bmpObject;
		}

        /// <summary>
        /// Gets a bounding rectangle with transformed object dimensions.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object.</param>
        /// <param name="scale">Scale, i.e. from search resized image to main image (2 i.e.)</param>
        /// <returns>Bounding rectangle.</returns>
        public BoundingRectangle GetBoundingRectangleForObject(int ObjectIndex, float scale)
        {
            // Returns the stored list entry itself, not a copy, after calling Scale(scale) on it.
            BoundingRectangle br = ((BoundingRectangle) FindObjectsBoundingRectangles[ObjectIndex]);
            br.Scale(scale);

            return br;
        }

        /// <summary>
        /// Gets a bounding rectangle for the specified object.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object.</param>
        /// <returns>Bounding rectangle.</returns>
        public BoundingRectangle GetBoundingRectangleForObject(int ObjectIndex)
		{
            return GetBoundingRectangleForObject(ObjectIndex, 1f);
		}

        /// <summary>
        /// Gets the barcode type for an object.
        /// </summary>
        /// <param name="ObjectIndex">Index of the object.</param>
        /// <returns>BarcodeType</returns>
        public BarcodeType GetObjectBarCodeType(int ObjectIndex)
        {
		    BarcodeType Result = BarcodeType.Unknown;

            // Returns Unknown whenever PDF417 is not wanted, so OneD detection below only runs
            // together with PDF417.
            if (!NeedPDF417)
            {
                return Result;
            }

			BoundingRectangle Box = ((BoundingRectangle)FindObjectsBoundingRectangles[ObjectIndex]);

            int iWidth = (int)Box.mWidth;
            int iHeight = (int)Box.mHeight;
            // Boxes under 5 pixels on either side are never classified.
            if (iWidth < 5 || iHeight < 5)
            {
                //这么个框肯定是不需要识别的
                Result = BarcodeType.Unknown;
                return Result;
            }

            // Tolerances are 20 percent of each side, rounded: width 100 and height 90 give 20 and
            // 18, and 72 < 100 < 108 and 80 < 90 < 120 pass as square; width 100 with height 70
            // fails because 100 is not below 84.
            int iBoundValueWidth = (int)(Math.Round((double)(SQUARE_DISTORTION_DELTA * iWidth) / 100d, 0));
            int iBoundValueHeight = (int)(Math.Round((double)(SQUARE_DISTORTION_DELTA * iHeight) / 100d, 0));

            if (
                iWidth < iHeight + iBoundValueHeight && iWidth > iHeight - iBoundValueHeight &&
                iHeight < iWidth + iBoundValueWidth && iHeight > iWidth - iBoundValueWidth
                )
            {
                Result = BarcodeType.DMQRAztec;
                
                if (NeedPDF417)
                {
                    // Result is already DMQRAztec here; this step builds and caches the segment
                    // image and runs gts on it.
                    Bitmap BarcodeSegment = this.GetObjectAsImage(ObjectIndex);
                    ne AnalyzeObj = new ne(BarcodeSegment);

                    if (AnalyzeObj.gts())
                    {
                        Result = BarcodeType.DMQRAztec;
                    }
                }
            }

            else if(NeedPDF417 || NeedOneD)
            {
                // For elongated boxes gts decides PDF417 first; gtt is asked only when that fails
                // and OneD is wanted, otherwise the result stays Unknown.
                Bitmap BarcodeSegment = this.GetObjectAsImage(ObjectIndex);
                ne AnalyzeObj = new ne(BarcodeSegment);

                //先判断是否是pdf417二维码
                if (NeedPDF417 && AnalyzeObj.gts())
                {
                    Result = BarcodeType.PDF417;
                }
                else if (NeedOneD && AnalyzeObj.gtt())
                {
                    Result = BarcodeType.OneD;
                }
            }

            return Result;
		}
	}
}
