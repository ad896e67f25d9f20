/*
 * Turns the segment pairs that a SegmentTracer finds in the source image into region results.
 * BuildRegions rebuilds the dark-pixel grid in mask for subclasses to read. It then calls
 * FindPairs with the four tuning values and the two axis flags, and emits one thin orange outline
 * per pair. Subclasses choose the axes by setting the flags in their constructors.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;

internal abstract class RegionDetectorBase : RecognizerBase
    {

        private ArrayList regions;

       /// <summary>
       /// Created again by each BuildRegions call and null before the first one; subclasses read it
       /// after calling the base.
       /// </summary>
       protected Grid mask;

       protected int sampleWidth, sampleHeight;

        public int MinSteps
        {
            set { minSteps = value; }
            get { return minSteps; }
        }

        public int MaxSteps
        {
            set { maxSteps = value; }
            get { return maxSteps; }
        }

        public int MaxDistance
        {
            set { maxDistance = value; }
            get { return maxDistance; }
        }

        public int MaxSpan
        {
            set { maxSpan = value; }
            get { return maxSpan; }
        }

       
        /// <summary>
        /// Defaults handed to FindPairs. The properties above change them, and a change takes
        /// effect on the next BuildRegions call.
        /// </summary>
        protected int minSteps = 5, maxSteps = 5000, maxDistance = 20, maxSpan = 50;
        protected bool useFirstAxis = true, useSecondAxis = true;
        protected override ContourResult[] BuildRegions()
        {
                this.mask=new Grid(this.Source);
                SegmentTracer tracer = new SegmentTracer(this.Source);


                ArrayList[] pairLists = tracer.FindPairs(minSteps, maxSteps, maxDistance, maxSpan, useFirstAxis, useSecondAxis);

                this.regions=new ArrayList();
                foreach (ArrayList pairs in pairLists)
                {
                    foreach (SegmentPair pair in pairs)
                    {
                        ContourResult result = new ContourResult();
                        // The kind follows only useFirstAxis, so a detector with both flags set
                        // reports PrimaryRegion.
                        result.Kind = this.useFirstAxis ? ShapeKind.PrimaryRegion : ShapeKind.SecondaryRegion;
                        // Going first, second, first gives a closed, zero-area outline along the
                        // pair.
                        result.Points = new Point[] { (Point) pair.First, (Point) pair.Second, (Point) pair.First};
                        result.Color = Color.Orange;
                        byte[] types = new byte[] { (byte)PathPointType.Start, (byte)(PathPointType.Line), (byte)(PathPointType.Line)};
                        GraphicsPath path = new GraphicsPath(result.Points, types);
                        result.Bounds = Rectangle.Round(path.GetBounds());
                        // A horizontal or vertical pair has zero width or height, so each is
                        // raised to at least 1 to keep the bounds non-empty.
                        result.Bounds = new Rectangle(result.Bounds.Left, result.Bounds.Top, result.Bounds.Width == 0 ? 1 : result.Bounds.Width, result.Bounds.Height == 0 ? 1 : result.Bounds.Height);
                        result.Label=StringTable.Get("",61863);
                        this.regions.Add(result);
                    }
                }


                return (ContourResult[])(this.regions.ToArray(typeof(ContourResult)));
        }
}
