using System;
using System.Drawing;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class BoundingRectangle
    {
        /// <summary>
        /// Width of the rectangle
        /// </summary>
        public float mWidth;

        /// <summary>
        /// Height of the rectangle
        /// </summary>
        public float mHeight;

        /// <summary>
        /// This rectangle is the 4 pairs x,y that forms the rectangle
        /// box
        /// </summary>
        public Pointf A, B, C, D;

        /// <summary>
        /// This rectangle is the 4 pairs x,y that forms the rectangle
        /// box - but rotated to normal (0,0) position.
        /// </summary>
        public Pointf rA, rB, rC, rD;
                
        /// <summary>
        /// This rectangle is formed by looking for the maximum and minimal
        /// points in the BoinfingRectangle POINTS A, B, C and D.
        /// </summary>
        public Rectangle OriginalRectangle;

        /// <summary>
        /// This is the perimeter or width*height the Rectangle
        /// </summary>
        public float Area;

        /// <summary>
        /// The rotation angle of the rectangle
        /// </summary>
        public double RotationAngle;

        /// <summary>
        /// The image object for this rectangle
        /// </summary>
        public Bitmap imageObject;

        public BoundingRectangle()
        {
            OriginalRectangle = new Rectangle();
            A = new Pointf();
            B = new Pointf();
            C = new Pointf();
            D = new Pointf();

            rA = new Pointf();
            rB = new Pointf();
            rC = new Pointf();
            rD = new Pointf();

            RotationAngle = 0;
            Area = 0f;

            mWidth = 0;
            mHeight = 0;
        }

        #region Cloning
        /// <summary>
        /// Cereates a copy of this object.
        /// </summary>
        public BoundingRectangle Clone()
        {
            // create the new object
            //
            BoundingRectangle newObject = new BoundingRectangle();

            // copy the values of the fields
            //
            newObject.A = A.Clone();
            newObject.B = B.Clone();
            newObject.C = C.Clone();
            newObject.D = D.Clone();
            newObject.rA = rA.Clone();
            newObject.rB = rB.Clone();
            newObject.rC = rC.Clone();
            newObject.rD = rD.Clone();
            newObject.mHeight = mHeight;
            newObject.mWidth = mWidth;
            newObject.RotationAngle = RotationAngle;
            newObject.OriginalRectangle = new Rectangle(
                OriginalRectangle.X,
                OriginalRectangle.Y,
                OriginalRectangle.Width,
                OriginalRectangle.Height);
            newObject.Area = Area;
            // return the new object
            //
            return newObject;
        }
        #endregion

        /// <summary>
        /// Sets the original rectangle fields form the Extreme pointf
        /// </summary>
        public void SetRectangleFromInitialExtremePoints(Pointf MaxXP, Pointf MaxYP, Pointf MinXP, Pointf MinYP)
        {
            A.x = MinXP.x;
            A.y = MaxYP.y;

            B.x = MaxXP.x;
            B.y = MaxYP.y;

            C.x = MinXP.x;
            C.y = MinYP.y;

            D.x = MaxXP.x;
            D.y = MinYP.y;

            OriginalRectangle = new Rectangle(
                Convert.ToInt32(C.x),
                Convert.ToInt32(C.y),
                Convert.ToInt32(D.x - C.x),
                Convert.ToInt32(A.y - C.y));
        }


        /// <summary>
        /// Sets the original rectangle fields form the Current BoundingRectangle
        /// </summary>
        public void SetOriginalRectangleFromCurrentRectangle()
        {
            float [] xarr = new float[4] { A.x, B.x, C.x, D.x };
            float [] yarr = new float[4] { A.y, B.y, C.y, D.y };

            float SmallestX,
                BiggerY,
                BiggerX,
                SmallestY;

            SmallestX = A.x;
            BiggerY = A.y;

            BiggerX = A.x;
            SmallestY = A.y;


            bool AllFine = true;

            for (int i = 1; i < 4; i++)
            {
                if (SmallestX > xarr[i])
                    SmallestX = xarr[i];

                if (BiggerY < yarr[i])
                    BiggerY = yarr[i];

                if (BiggerX < xarr[i])
                    BiggerX = xarr[i];

                if (SmallestY > yarr[i])
                    SmallestY = yarr[i];

                
                if (float.IsNaN(yarr[i]) || float.IsNaN(xarr[i]))
                    AllFine = false;
            }


            if (AllFine)
            {

                // The angle of this bounding rectnagle needs to be taken into account...
                float RefX = C.x;
                float RefY = C.y;

                float CentroidPointX = SmallestX + ((BiggerX - SmallestX) / 2);
                float CentroidPointY = SmallestY + ((BiggerY - SmallestY) / 2);

                RefX = RefX - CentroidPointX;             
                RefY = CentroidPointY - RefY;

                rC.x = (float)((Math.Cos(-RotationAngle) * RefX) - (Math.Sin(-RotationAngle) * (float)RefY));
                rC.y = (float)((Math.Sin(-RotationAngle) * RefX) + (Math.Cos(-RotationAngle) * RefY));
                rC.x += ((BiggerX - SmallestX) / 2);
                rC.y = Math.Abs(((BiggerY - SmallestY) / 2) - rC.y);

                OriginalRectangle = new Rectangle(
                        Convert.ToInt32(SmallestX),
                        Convert.ToInt32(SmallestY),
                        Convert.ToInt32(BiggerX - SmallestX),
                        Convert.ToInt32(BiggerY - SmallestY));


            }
        }


        /// <summary>
        /// Sets up the area of this pointf.
        /// </summary>
        public float SetArea()
        {
            // calculate the width
            //
            float xDifference = A.x - B.x;
            float yDifference = A.y - B.y;
            mWidth = (float)Math.Sqrt(Convert.ToDouble(xDifference * xDifference + yDifference * yDifference));

            // calcualte the height
            //
            xDifference = A.x - C.x;
            yDifference = A.y - C.y;
            mHeight = (float)Math.Sqrt(Convert.ToDouble(xDifference * xDifference + yDifference * yDifference));

            // calculate the area
            //
            Area = mHeight * mWidth;

            // finish
            //
            return Area;
        }

        /// <summary>
        /// Gets the diameter of this Bounding rectangle
        /// </summary>
        /// <returns> Double </returns>
        public double GetDiameter()
        {
            return (Math.Sqrt( (this.mHeight * this.mHeight) + (this.mWidth * this.mWidth) ));
        }

        /// <summary>
        /// Gets if this pointf is 90 degrees.
        /// </summary>
        public bool IsAngle90degrees(double Epsilon, Pointf VertexA, Pointf EdgeB, Pointf EdgeC, ref double CurrentAngle)
        {
            // Create the vectors...
            Vector2D VectorEdgeB = new Vector2D(VertexA, EdgeB);
            Vector2D VectorEdgeC = new Vector2D(VertexA, EdgeC);

            // Calculate the angle in radians
            double AngleInRadians = VectorEdgeB.GetAngleBetweenVectors(VectorEdgeB, VectorEdgeC);

            // Convert radians to degrees
            double AngleInDegrees = AngleInRadians * (180 / Math.PI);
            CurrentAngle = AngleInDegrees;

            // Compare the angle
            double Degrees = (90 * Math.PI / 180); // convert 90 degrees to radians
            if ((Degrees - Epsilon) < AngleInRadians)
                if (AngleInRadians < (Degrees + Epsilon))
                    return true;


            return false;
        }

        /// <summary>
        /// Returns if this BoundingRectangle pointf is a rectangle
        /// </summary>
        public bool IsARectangle()
        {
            bool Is = false;

            float Epsilon = 1f * ((float)Math.PI / 180f);
            
            // the 4 angles must be the same...
            double AngleA1, AngleB1, AngleC1, AngleD1;
            AngleA1 = AngleB1 = AngleC1 = AngleD1 = 0d;

            bool b1, b2, b3, b4;
            b1 = IsAngle90degrees(Epsilon, A, B, C, ref AngleA1);
            b2 = IsAngle90degrees(Epsilon, B, A, D, ref AngleB1);
            b3 = IsAngle90degrees(Epsilon, C, A, D, ref AngleC1);
            b4 = IsAngle90degrees(Epsilon, D, C, B, ref AngleD1);


            if (b1 && b2 && b3 && b4)
            {
            
                Is = true;
            }

            return Is;
        }

        /// <summary>
        /// Adds a buffer around the bounding rectangle
        /// </summary>
        public void AddFrameBuffer(float bufferSize)
        {
            // First transform all points into vectors...
            Vector2D rA = new Vector2D(A);
            Vector2D rB = new Vector2D(B);
            Vector2D rC = new Vector2D(C);
            Vector2D rD = new Vector2D(D);

            // Calculate the vectors that define the frontier of the BoundingRectangle-
            Vector2D bVector = new Vector2D();
            bVector = bVector.AMinusB(rA, rC);
            bVector = bVector.GetNormalizedVector();

            /////////////////////////////////////////////////////////////////
            // Calculate each point...
            /////////////////////////////////////////////////////////////////
            // 1. Point
            Vector2D finalRA = bVector.APlusB(rA, bVector.TimesScalar(bufferSize));
            Vector2D finalRAA = bVector.APlusB(rB, bVector.TimesScalar(bufferSize));
            Vector2D finalRB = bVector.AMinusB(rC, bVector.TimesScalar(bufferSize));
            Vector2D finalRD = bVector.AMinusB(rD, bVector.TimesScalar(bufferSize));
            Vector2D NewA = new Vector2D();
            NewA = NewA.AMinusB(rA, rB);
            NewA = NewA.GetNormalizedVector();
            Vector2D finalIMIN = bVector.APlusB(finalRA, NewA.TimesScalar(bufferSize));
            Vector2D finalIMAX = bVector.AMinusB(finalRAA, NewA.TimesScalar(bufferSize));
            Vector2D finalIOMIN = bVector.APlusB(finalRB, NewA.TimesScalar(bufferSize));
            Vector2D finalIOMAX = bVector.AMinusB(finalRD, NewA.TimesScalar(bufferSize));
            A.x = finalIMIN.x - 1;
            A.y = finalIMIN.y - 1;
            B.x = finalIMAX.x - 1;
            B.y = finalIMAX.y - 1;
            C.x = finalIOMIN.x - 1;
            C.y = finalIOMIN.y - 1;
            D.x = finalIOMAX.x - 1;
            D.y = finalIOMAX.y - 1;

            this.SetOriginalRectangleFromCurrentRectangle();
            
        }

        public void MoveUp(float bufferSize)
        {
            A.y = (A.y - bufferSize);
            B.y = (B.y - bufferSize);
            C.y = (C.y - bufferSize);
            D.y = (D.y - bufferSize);
        }

        public void MoveLeft(float bufferSize)
        {
            A.x = (A.x - bufferSize);
            B.x = (B.x - bufferSize);
            C.x = (C.x - bufferSize);
            D.x = (D.x - bufferSize);
        }

        #region ZoomBox
        public void Scale(float scale)
        {
            if (scale == 1)
                return;

            A.x /= scale;
            B.x /= scale;
            C.x /= scale;
            D.x /= scale;

            A.y /= scale;
            B.y /= scale;
            C.y /= scale;
            D.y /= scale;


            rA.x /= scale;
            rB.x /= scale;
            rC.x /= scale;
            rD.x /= scale;

            rA.y /= scale;
            rB.y /= scale;
            rC.y /= scale;
            rD.y /= scale;

            Area /= scale;
            mHeight /= scale;
            mWidth /= scale;
            this.OriginalRectangle.X = (int)(this.OriginalRectangle.X / scale);
            this.OriginalRectangle.Y = (int)(this.OriginalRectangle.Y / scale);
            this.OriginalRectangle.Width = (int)(this.OriginalRectangle.Width / scale);
            this.OriginalRectangle.Height = (int)(this.OriginalRectangle.Height / scale);

        }
        #endregion
    }
}
