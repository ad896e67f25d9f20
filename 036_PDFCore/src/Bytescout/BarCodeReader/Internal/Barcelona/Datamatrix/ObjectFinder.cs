/*
 * Finds objects in a loaded bitmap and returns them by index. Callers load an image, may set a
 * search rectangle, sensitivity, minimal square and minimal distance, then call Search. Search
 * crops the image, builds color thresholds and stores the bounding rectangles returned by the
 * labeler. GetObjectInformation and GetObjectAsImage read that list and the cropped image, so they
 * depend on a prior Search.
 */
using System;
using System.Collections;
using System.Drawing;



namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    public class ObjectsFinder
    {
        /// <summary>
        /// Cropped region that Search labels and GetObjectAsImage cuts objects from.
        /// </summary>
        public System.Drawing.Bitmap SearchImage;
        ArrayList TempObjectList;
        /// <summary>
        /// A blank 100x100 bitmap until one of the load methods replaces it.
        /// </summary>
        public Bitmap m_bitmap;
        /// <summary>
        /// All four bounds are -1 by default, which means the whole image is searched.
        /// </summary>
        public ObjectInformation SearchAreaBounds = new ObjectInformation();
        public int minimalSquare = 10;
        public int SearchSensitivity =50;
        public int MinDistanceBetweenObjectsInPixels=2;
        private int ConnectPixelRadius;
        private int FormReduceResolution;
        
        ConnectedComponentLabelingChangFastImageEdit2 labeler;



        public ObjectsFinder()
        {
            m_bitmap = new System.Drawing.Bitmap(100,100);
            ConnectPixelRadius = 3;
            FormReduceResolution=1;

        labeler = new ConnectedComponentLabelingChangFastImageEdit2();

        TempObjectList = new ArrayList();
        SearchImage = new System.Drawing.Bitmap(10,10);
        }

        public void LoadImageFromFile(string ImageFileName)
        {
            m_bitmap = new System.Drawing.Bitmap(@ImageFileName);
        }
        public void LoadImageFromObject(System.Drawing.Image ImageObject)
        {
            m_bitmap = new System.Drawing.Bitmap(ImageObject);            
        }
        public void SetSearchAreaBounds(long Left,long Top,long Right,long Bottom)
        {
            SearchAreaBounds.Set(Left,Top,Right,Bottom);
        }
        /// <summary>
        /// Returns the number of objects found; a new labeler is made each time so no state carries
        /// over between searches.
        /// </summary>
        public long Search()
        {
            labeler = new ConnectedComponentLabelingChangFastImageEdit2();
            ThresholdSettings settings = new ThresholdSettings();

            settings.minBlue = 0;
            settings.minRed = 0;
            settings.minGreen = 0;

                        // Sensitivity above 50 also raises every lower channel limit to 125.
                        if (SearchSensitivity > 50)
                        {
                            settings.minBlue = 125;
                            settings.minRed  = 125;
                            settings.minGreen  = 125;
                        }    
                        // The upper limit is 2.55 times the sensitivity, rounded: 100 gives 255,
                        // and 60 gives 153, a range of 125 to 153.
                        int Value =Convert.ToInt32(2.55 * (Convert.ToDouble(SearchSensitivity)));
                        settings.maxBlue =  Value;
                        settings.maxRed = Value;
                        settings.maxGreen = Value;
                        System.Drawing.Rectangle newcrop = SearchAreaBounds.GetBoundingRectangle(m_bitmap.Width, m_bitmap.Height);
                        SearchImage = m_bitmap.Clone(newcrop,m_bitmap.PixelFormat);

                        // GetObjectAsImage reads both of these values later.
                        ConnectPixelRadius = MinDistanceBetweenObjectsInPixels;
                        FormReduceResolution = 3;

                        double ObjectSquare = Convert.ToDouble(minimalSquare);
                        TempObjectList = labeler.ConnectComponents2(ObjectSquare,ref SearchImage, settings,ConnectPixelRadius,FormReduceResolution);

        return TempObjectList.Count;        
        }
        public  void SetMinObjectSquare(int Square)
        {
            minimalSquare = Square;        
        }
        public void SetSearchSensitivity(int Sensitivity)
        {
            SearchSensitivity = Sensitivity;
        }
        public void SetMinDistanceBetweenObjects(int DistanceInPixels)
        {
            MinDistanceBetweenObjectsInPixels = DistanceInPixels;
        }
        /// <summary>
        /// Corners are copied in the order C, D, A, B into pA to pD, and the edges come from
        /// OriginalRectangle; ObjectIndex must be below the count Search returned.
        /// </summary>
        public ObjectInformation GetObjectInformation(int ObjectIndex)
        {
            BoundingRectangle Rectangle;
            ObjectInformation Objinfo = new ObjectInformation();
            Rectangle = (BoundingRectangle)TempObjectList[ObjectIndex];
            Objinfo.pA = Rectangle.C;
            Objinfo.pB = Rectangle.D;
            Objinfo.pC = Rectangle.A;
            Objinfo.pD = Rectangle.B;
            Objinfo.Left = Rectangle.OriginalRectangle.Left;
            Objinfo.Top = Rectangle.OriginalRectangle.Top;
            Objinfo.Right = Rectangle.OriginalRectangle.Right;
            Objinfo.Bottom = Rectangle.OriginalRectangle.Bottom;
            return Objinfo;
        }
        public System.Drawing.Image GetObjectAsImage(int ObjectIndex)
        {            
            int X = FormReduceResolution;

            // The empty loop leaves res at the larger of FormReduceResolution and
            // ConnectPixelRadius; after Search a minimal distance of 2 gives 3 and a distance of 5
            // gives 5.
            int res;
            for(res=X;res<ConnectPixelRadius;res++)
            {
            } 
            BoundingRectangle Rectangle;            
            Rectangle = (BoundingRectangle)TempObjectList[ObjectIndex];
            System.Drawing.Bitmap img = labeler.GetBitmapFromBoundingBox(res, ref SearchImage, Rectangle);
            return img;
        }
   }
    public class ObjectInformation
    {
        public bool SearchEntireImage=true;
        public long Left= -1;
        public long Top= -1;
        public long Right= -1;
        public long Bottom= -1;
        public Pointf pA= new Pointf(0,0);
        public Pointf pB= new Pointf(0,0);
        public Pointf pC= new Pointf(0,0);
        public Pointf pD= new Pointf(0,0);

        /// <summary>
        /// Any bound other than -1 switches the search to a bounded rectangle.
        /// </summary>
        public void Set(long left, long top, long right, long bottom)
        {
            
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            SetSearchEntireImage();
        }
        /// <summary>
        /// Clamps the stored bounds to the bitmap, writing them back into the fields, and takes
        /// absolute differences as the size. For a 200x100 bitmap with bounds (-10, 20, 250, 80)
        /// the result is x 0, y 20, width 200, height 60.
        /// </summary>
        public System.Drawing.Rectangle GetBoundingRectangle(int BitMapWidth, int BitMapHeight)
        {
            System.Drawing.Rectangle bnds = new System.Drawing.Rectangle(0, 0, (int)BitMapWidth, (int)BitMapHeight);
            if(SearchEntireImage==false)
                {
                    if(Left < 0)
                    {
                        Left =0;
                    }
                    if(Top < 0)
                    {
                        Top =0;
                    }                
                    if(Right > BitMapWidth  )
                    {
                        Right=BitMapWidth;
                    }
                    if(Bottom > BitMapHeight)
                    {
                        Bottom = BitMapHeight;
                    }
                    long wth  = Right - Left;
                    long htt  = Bottom - Top;
                    if(wth < 0)
                    {
                    wth=wth * -1;
                    }
                    if(htt < 0)
                    {
                    htt=htt * -1;
                    }
                    // Shortens the size so the rectangle ends inside the bitmap.
                    if(htt+Top > BitMapHeight)
                    {
                        htt=BitMapHeight-Top;
                    }
                    if(wth+Left > BitMapWidth)
                    {
                        wth=BitMapWidth-Left;
                    }
                    
                bnds = new Rectangle(Convert.ToInt32(Left),Convert.ToInt32(Top), Convert.ToInt32(wth), Convert.ToInt32(htt));
                }           
            return bnds;
        }
        /// <summary>
        /// Bounds count as unset only when all four are exactly -1.
        /// </summary>
        public void SetSearchEntireImage()
        {
            SearchEntireImage=false;
            if(Left == -1)
                if(Top == -1)
                    if(Right == -1)
                        if(Bottom == -1)
                            SearchEntireImage=true;
        }
    }

    public class ObjectFinder
    {
        public ObjectFinder()
        {

        }
    }
}
