/*
 * Projection detector whose frame hooks accept every frame and skip none. Its constructor sets
 * minRatio to 0 and maxCount to -1 on the base.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

internal class ProjectedShapeDetector : ProjectionDetectorBase
    {
        public ProjectedShapeDetector():base()
        {
            this.minRatio = 0;
            this.maxCount = -1;
        }
        

        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.Projection;
        }


        protected override bool AcceptFrame(Region a, float[] b)
        {
                return true;
        }

        protected override bool SkipFrame(Region a)
        {    
                return false;
        }
    }
