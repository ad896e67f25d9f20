/*
 * Computes the smallest-area rectangle enclosing a convex hull given as clockwise points by
 * turning four calipers around it. GetMinimumBoundingRectangle drops duplicate points, finds the
 * lowest-y, lowest-x, highest-y and highest-x vertices, builds a starting rectangle from them and
 * calls GetNextBoundingRectangle in a loop, keeping the smallest area seen. Each step measures how
 * far every caliper's hull edge is turned from its side of the current rectangle, turns all four
 * by the smallest of these angles and intersects the new lines to get the corners.
 * ExtremePointIndex, CurrentBoundingRectangle and TraversedAngle carry state between steps, so a
 * step only works after they are initialised.
 */
using System;
using System.Collections.Specialized;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class RotatingCalipersAlgorithm
    {
        public RotatingCalipersAlgorithm()
        {
            ExtremePointIndex = new int[4];
            m_Vector = new Vector2D();
            MinimumBoundingRectangle = new BoundingRectangle();
            CurrentBoundingRectangle = new BoundingRectangle();
            TraversedAngle = 0;
        }

        public void FindInitialExtremePoints(Pointf[] ClockwiseConvexHull)
        {
            for (int ExtremeIndex = 0; ExtremeIndex < 4; ExtremeIndex++)
            {
                ExtremePointIndex[ExtremeIndex] = 0;
            }

            // Strict comparisons keep the earliest index on ties; an empty hull leaves all four
            // slots at 0.
            for (int PointIndex = 0; PointIndex < ClockwiseConvexHull.Length; PointIndex++)
            {
                Pointf CurrenVertice = ClockwiseConvexHull[PointIndex].Clone();

                if (ClockwiseConvexHull[ExtremePointIndex[3]].x < CurrenVertice.x)
                {
                    ExtremePointIndex[3] = PointIndex;
                }

                if (ClockwiseConvexHull[ExtremePointIndex[2]].y < CurrenVertice.y)
                {
                    ExtremePointIndex[2] = PointIndex;
                }

                if (ClockwiseConvexHull[ExtremePointIndex[1]].x > CurrenVertice.x)
                {
                    ExtremePointIndex[1] = PointIndex;
                }

                if (ClockwiseConvexHull[ExtremePointIndex[0]].y > CurrenVertice.y)
                {
                    ExtremePointIndex[0] = PointIndex;
                }
            }
        }

        /// <summary>
        /// Sintax: AngleBetweenTwoVectors(Astart, Aend, Bstart, Bend);
        /// </summary>
        public double AngleBetweenTwoVectors(Pointf Astart,Pointf Aend,Pointf Bstart,Pointf Bend)
        {
            // Delegates to m_Vector.GetAngleBetweenVectors; GetNextBoundingRectangle treats the
            // result as radians, feeding it to Math.Cos and Math.Sin.
            return m_Vector.GetAngleBetweenVectors(new Vector2D(Astart, Aend), new Vector2D(Bstart, Bend));

        }




        /// <summary>
        /// Solves Point1 + t*Vector1 = Point2 + u*Vector2 for u and returns Point2 + u*Vector2; the
        /// two branches give the same quotient with numerator and denominator both negated, and
        /// parallel directions make the denominator zero. For Point1 (0,0), Vector1 (1,0), Point2
        /// (5,-3), Vector2 (0,1): u = 3/1 and the result is (5,0).
        /// </summary>
        public Pointf FindInterSectionPoint(Pointf Point1, Vector2D Vector1, Pointf Point2, Vector2D Vector2)
        {
            Pointf Result = new Pointf();

            float x1 = Point1.x;
            float x2 = Vector1.x;
            float x3 = Point2.x;
            float x4 = Vector2.x;

            float y1 = Point1.y;
            float y2 = Vector1.y;
            float y3 = Point2.y;
            float y4 = Vector2.y;

            float angleu;
            if (Math.Abs(y2) > Math.Abs(x2))
            {
                angleu = (y2 * x1 - x2 * y1 - y2 * x3 + x2 * y3) / (x4 * y2 - x2 * y4);
            }
            else
            {
                angleu = (x2 * y1 - x1 * y2 - y3 * x2 + y2 * x3) / (x2 * y4 - y2 * x4);
            }

            Result.x = x3 + angleu * x4;
            Result.y = y3 + angleu * y4;

            return Result;
        }



        /// <summary>
        /// Uses the min-five algorithm  to find the next bounding rectangle.
        /// </summary>
        /// <param name="ClockwiseConvexHull">An array of outwards convergent points ordered by clockwise direction.</param>
        /// <returns></returns>
        public BoundingRectangle GetNextBoundingRectangle(Pointf[] ClockwiseConvexHull)
        {
            BoundingRectangle BR = new BoundingRectangle();

            int nPointsLength = ClockwiseConvexHull.Length;

            Pointf CH1 = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf CH2 = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf CH3 = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf CH4 = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            Pointf NP1 = ClockwiseConvexHull[(ExtremePointIndex[0] + 1) % nPointsLength].Clone();
            Pointf NP2 = ClockwiseConvexHull[(ExtremePointIndex[1] + 1) % nPointsLength].Clone();
            Pointf NP3 = ClockwiseConvexHull[(ExtremePointIndex[2] + 1) % nPointsLength].Clone();
            Pointf NP4 = ClockwiseConvexHull[(ExtremePointIndex[3] + 1) % nPointsLength].Clone();

            #region 计算线到线的夹角
            double[] AngleBetweenLines = new double[4];

            // Caliper 0 is compared with side D to C, 1 with C to A, 2 with A to B and 3 with B to
            // D of the current rectangle, each against the hull edge leaving its extreme vertex;
            // the modulo wraps the last vertex to the first.
            AngleBetweenLines[0] = AngleBetweenTwoVectors(CH1, NP1, CurrentBoundingRectangle.D, CurrentBoundingRectangle.C);
            AngleBetweenLines[1] = AngleBetweenTwoVectors(CH2, NP2, CurrentBoundingRectangle.C, CurrentBoundingRectangle.A);
            AngleBetweenLines[2] = AngleBetweenTwoVectors(CH3, NP3, CurrentBoundingRectangle.A, CurrentBoundingRectangle.B);
            AngleBetweenLines[3] = AngleBetweenTwoVectors(CH4, NP4, CurrentBoundingRectangle.B, CurrentBoundingRectangle.D);
            
            #endregion

            #region 取最小夹角值
            double MinAngleBetweenLines = AngleBetweenLines[0];
            
            if (MinAngleBetweenLines > AngleBetweenLines[1])
            {
                MinAngleBetweenLines = AngleBetweenLines[1];
            }

            if (MinAngleBetweenLines > AngleBetweenLines[2])
            {
                MinAngleBetweenLines = AngleBetweenLines[2];
            }

            if (MinAngleBetweenLines > AngleBetweenLines[3])
            {
                MinAngleBetweenLines = AngleBetweenLines[3];
            }

            #endregion

            // 累计旋转角
            TraversedAngle += MinAngleBetweenLines;

            #region 计算边的方向
            Vector2D[] V = new Vector2D[4];
            for (int i = 0; i < 4; i++)
            {
                int NextExtremePointIndex = (ExtremePointIndex[i] + 1) % nPointsLength;

                // A zero minimum means some hull edge already lies on its side: those calipers
                // advance one vertex, V stays empty, and the current rectangle is returned below
                // without the angle growing, so the next call measures from the new vertices.
                if (MinAngleBetweenLines == 0)
                {
                    if (AngleBetweenLines[i] == 0)
                    {
                        ExtremePointIndex[i] = NextExtremePointIndex;
                    }
                }
                else if (AngleBetweenLines[i] - MinAngleBetweenLines == 0)
                {
                    // Calipers with the minimal angle take their hull edge as the new side
                    // direction and move to the next vertex; exact equality lets several advance
                    // together.
                    V[i] = new Vector2D(ClockwiseConvexHull[ExtremePointIndex[i]], ClockwiseConvexHull[NextExtremePointIndex]);
                    ExtremePointIndex[i] = NextExtremePointIndex;
                }
                else
                {
                    // Other calipers keep their vertex and get a direction by rotating their hull
                    // edge by the surplus angle with the standard rotation matrix; surplus 0.5 on
                    // edge (1,0) gives (cos 0.5, sin 0.5), about (0.878, 0.479).
                    Pointf p2 = new Pointf();
                    
                    double angle = AngleBetweenLines[i] - MinAngleBetweenLines;

                    double x = System.Convert.ToDouble(ClockwiseConvexHull[NextExtremePointIndex].x) -
                        System.Convert.ToDouble(ClockwiseConvexHull[ExtremePointIndex[i]].x);

                    double y = System.Convert.ToDouble(ClockwiseConvexHull[NextExtremePointIndex].y) -
                        System.Convert.ToDouble(ClockwiseConvexHull[ExtremePointIndex[i]].y);

                    p2.x = (float)(Math.Cos(angle) * x - Math.Sin(angle) * y);
                    p2.y = (float)(Math.Sin(angle) * x + Math.Cos(angle) * y);

                    Pointf p1 = new Pointf(0,0);

                    V[i] = new Vector2D(p1, p2);
                }
            }
            
            #endregion

            // V holds null entries in the zero case, so this return must come before the
            // intersections.
            if (MinAngleBetweenLines == 0)
            {
                return this.CurrentBoundingRectangle;
            }

            #region 计算包围的矩形

            // Each corner is where two neighbouring caliper lines meet: A from 1 and 2, B from 2
            // and 3, C from 0 and 1, D from 3 and 0, matching the sides measured above.
            BR.A = FindInterSectionPoint(
					    ClockwiseConvexHull[ExtremePointIndex[1]],
					    V[1],
					    ClockwiseConvexHull[ExtremePointIndex[2]],
					    V[2]);

			BR.B = FindInterSectionPoint(
						ClockwiseConvexHull[ExtremePointIndex[2]],
						V[2],
						ClockwiseConvexHull[ExtremePointIndex[3]],
						V[3]);

			BR.C = FindInterSectionPoint(
						ClockwiseConvexHull[ExtremePointIndex[0]],
						V[0],
						ClockwiseConvexHull[ExtremePointIndex[1]],
						V[1]);

			BR.D = FindInterSectionPoint(
						ClockwiseConvexHull[ExtremePointIndex[3]],
						V[3],
						ClockwiseConvexHull[ExtremePointIndex[0]],
						V[0]);

            // The area is needed for the comparison in GetMinimumBoundingRectangle.
            BR.SetArea();

            #endregion

            return BR;
        }

        /// <summary>
        /// Sets the extreme points and returns the MinimumBoundingRectangle field itself, without
        /// removing duplicates or resetting CurrentBoundingRectangle and TraversedAngle.
        /// </summary>
        public BoundingRectangle GetInitialRectangle(Pointf[] ClockwiseConvexHull)
        {
            FindInitialExtremePoints(ClockwiseConvexHull);

            Pointf CH1 = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf CH2 = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf CH3 = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf CH4 = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            // Arguments go highest-x, highest-y, lowest-x, lowest-y.
            MinimumBoundingRectangle.SetRectangleFromInitialExtremePoints(CH4,CH3,CH2,CH1);

            MinimumBoundingRectangle.SetArea();

            return this.MinimumBoundingRectangle;
        }





        /// <summary>
        /// Gets the minimum bounding rectangle for a convex hull.
        /// </summary>
        /// <param name="ClockwiseConvexHull">An array of outwards convergent points ordered by clockwise direction.</param>
        /// <returns></returns>
        public BoundingRectangle GetMinimumBoundingRectangle(Pointf[] ClockwiseConvexHull)
		{
            // Duplicates are dropped keeping the first occurrence and the clockwise order; the key
            // is the text of x followed by the text of y, and the array is rebuilt only when
            // something was dropped.
            StringDictionary hsUniques = new StringDictionary();

            Pointf[] PointFs = new Pointf[ClockwiseConvexHull.Length];
		    int NewLastIndex = 0;

            // 清理重复点
            #region Remove duplicate points
            bool DuplicatesArePresent = false; 
		    for(int i=0;i<ClockwiseConvexHull.Length;i++)
		    {
                string PointAsString = ClockwiseConvexHull[i].x.ToString()+ClockwiseConvexHull[i].y.ToString();

		        if(hsUniques.ContainsKey(PointAsString) == true)
		        {
		            DuplicatesArePresent = true;
		        }
		        else
		        {
                    hsUniques.Add(
		                    PointAsString,
		                    PointAsString);
					
		            PointFs[NewLastIndex] = ClockwiseConvexHull[i];
		            NewLastIndex++;
				}
		    }
			
		    if(DuplicatesArePresent == true)
		    {
		        ClockwiseConvexHull = new Pointf[NewLastIndex];
		        for(int i=0;i<NewLastIndex;i++)
		        {
		            ClockwiseConvexHull[i] = PointFs[i];
		        }
		    }
            #endregion
            

            FindInitialExtremePoints(ClockwiseConvexHull);

            Pointf CH1 = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf CH2 = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf CH3 = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf CH4 = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            MinimumBoundingRectangle.SetRectangleFromInitialExtremePoints(CH4, CH3, CH2, CH1);

            MinimumBoundingRectangle.SetArea();

            // Keeps the starting rectangle so its OriginalRectangle can be put on the result after
            // the loop.
            BoundingRectangle OriginalRectangle = this.MinimumBoundingRectangle.Clone();

            // copy!!!!
            this.CurrentBoundingRectangle = this.MinimumBoundingRectangle.Clone();
            this.TraversedAngle = 0;

            // Stops once the summed rotation reaches 3.1416926535897933; a zero-angle step adds
            // nothing, so progress comes only from nonzero steps.
            while (this.TraversedAngle < 3.1416926535897933)
            {
                // Cloned because a zero-angle step returns CurrentBoundingRectangle itself.
                this.CurrentBoundingRectangle = this.GetNextBoundingRectangle(ClockwiseConvexHull).Clone();
                this.CurrentBoundingRectangle.RotationAngle = this.TraversedAngle;

                // Strict comparison keeps the earliest of equal areas, and keeps the starting
                // rectangle if nothing is smaller.
                if (this.MinimumBoundingRectangle.Area > this.CurrentBoundingRectangle.Area)
                {
                    // copy!!!!
                    this.MinimumBoundingRectangle = this.CurrentBoundingRectangle.Clone();
                }
            }

            // The result takes the starting rectangle's OriginalRectangle before
            // SetOriginalRectangleFromCurrentRectangle runs on it.
            this.MinimumBoundingRectangle.OriginalRectangle = OriginalRectangle.OriginalRectangle;

            this.MinimumBoundingRectangle.SetOriginalRectangleFromCurrentRectangle();

            return this.MinimumBoundingRectangle;
		}

        public Vector2D m_Vector;

        /// <summary>
        /// Hull indices of the four calipers: 0 lowest y, 1 lowest x, 2 highest y, 3 highest x at
        /// the start, each then advanced by the steps.
        /// </summary>
        public int[] ExtremePointIndex;

        /// <summary>
        /// Sum of the minimal angles applied so far in the current GetMinimumBoundingRectangle run.
        /// </summary>
        public double TraversedAngle;

        /// <summary>
        /// Rectangle the next step measures against; replaced by each step's result.
        /// </summary>
        public BoundingRectangle CurrentBoundingRectangle;

        public BoundingRectangle MinimumBoundingRectangle;
    }
}
