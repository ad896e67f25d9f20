/*
 * Region detector that traces pairs along the second axis only and reports them as
 * SecondaryRegion.
 */
using System.Drawing.Imaging;

internal class SecondaryRegionDetector:RegionDetectorBase
    {
        public SecondaryRegionDetector()
            : base()
        {
            this.useFirstAxis = false;
            this.useSecondAxis = true;
        }

        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.SecondaryRegion;
        }
    }
