/*
 * Region detector that traces pairs along the first axis only and reports them as PrimaryRegion.
 */
using System.Drawing.Imaging;

internal class PrimaryRegionDetector:RegionDetectorBase
    {
        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.PrimaryRegion;
        }

        public PrimaryRegionDetector() : base()
        {
            this.useFirstAxis = true;
            this.useSecondAxis = false;
    }
}
