/*
 * Labels connected dark regions of a bitmap by tracing their contours, then paints each region in
 * its own random color. LabelObjects thresholds the bitmap into ImageGrid and scans it row by row.
 * An unlabeled dark pixel with background above starts an external contour traced with a new
 * label, and a dark pixel with untraced background below starts an internal contour traced with
 * the current label. Both tracers advance the shared direction state
 * PositionOfPreviousContourPoint, so each trace must run from its starting call to its end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;


namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
	/// <summary>
	/// This class implements connected component labeling based on the contour tracing
	/// algorithm by Chang and Chen.
	/// </summary>
	public class ConnectedComponentLabelingChang
	{
		


		/// <summary>
		/// Foreground mask padded with a one-pixel false border, so the x±1 and y±1 lookups of the
		/// tracers stay inside the array for every real pixel; true marks a dark pixel.
		/// </summary>
		public bool[,] ImageGrid;
		/// <summary>
		/// Same size as ImageGrid: 0 means unvisited, -1 marks background checked during tracing,
		/// and a positive value is the object label of a dark pixel.
		/// </summary>
		public int[,] LabledGrid;

		/// <summary>
		/// Size of the source bitmap, without the grid border.
		/// </summary>
		public int Width;
		public int Height;
        


		/// <summary>
		/// Direction index 0 to 7 of the last neighbor Tracer found, carried from one tracer call
		/// to the next. It runs 0 (x+1,y), 1 (x+1,y+1), 2 (x,y+1), 3 (x-1,y+1), 4 (x-1,y), 5
		/// (x-1,y-1), 6 (x,y-1) and 7 (x+1,y-1).
		/// </summary>
		public int	PositionOfPreviousContourPoint;



		public ConnectedComponentLabelingChang()
		{
			this.Width=0;
			this.Height=0;
			ImageGrid = new bool[0,0];
			LabledGrid = new int[0,0];
			PositionOfPreviousContourPoint = -1;
		}

		/// <summary>
		/// A new int array is zero-filled, so every label cell starts as unvisited.
		/// </summary>
		private void MakeGrid(int width, int height)
		{
			LabledGrid = new int[width,height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 1; j < height; j++)
                {
                    LabledGrid[i, j] = 0;
                }
            }
		}

		/// <summary>
		/// Pixel (i,j) goes to cell (i+1,j+1) and is foreground when its red channel is below 100:
		/// red 99 gives true and red 100 gives false.
		/// </summary>
		private void Bitmap2Grid(System.Drawing.Bitmap original)
		{
			ImageGrid = new bool[original.Width + 2,original.Height + 2];

			for(int i = 0; i < original.Width; i++)
			{
				for(int j = 0; j < original.Height; j++)
				{
					System.Drawing.Color pixel;
					pixel = original.GetPixel(i,j);					
					short bluePixel = (Convert.ToInt16(pixel.R));					

					if (bluePixel < 100)
					{
						ImageGrid[i + 1,j + 1] = true;
					}
					else
					{
						ImageGrid[i + 1,j + 1] = false;
					}
				}
			}

			// Clears the border rows and columns so a contour can never step off the grid.
			for(int i = 0; i < original.Width + 2; i++)
			{
				ImageGrid[i,0] = false;
				ImageGrid[i,original.Height + 1] = false;
			}

			for(int j = 0; j < original.Height + 2;j++)
			{
				ImageGrid[0,j] = false;
				ImageGrid[original.Width + 1,j] = false;
			}
		}

		/// <summary>
		/// Returns the next point of an external contour around (x,y), or (-1,-1) when a starting
		/// pixel has no dark neighbor.
		/// </summary>
		public System.Drawing.Point ExternalTracer(int x, int y,bool StartingPoint)
		{

			if(StartingPoint == true)
			{
				bool topPixel = ImageGrid[x,y + 1];
				bool bottomPixel = ImageGrid[x,y - 1];		

				// An isolated dark pixel has no contour to follow, so its eight neighbors are
				// marked as checked background and the caller is told to stop.
				if(!topPixel &&
					!bottomPixel &&
					!ImageGrid[x + 1,y]	  &&
					!ImageGrid[x - 1,y]	  &&
					!ImageGrid[x + 1,y + 1]  &&
					!ImageGrid[x - 1,y - 1]  &&
					!ImageGrid[x - 1,y + 1]  &&
					!ImageGrid[x + 1,y - 1])
				{
					LabledGrid[x,y + 1] = -1;
					LabledGrid[x,y - 1] = -1;
					LabledGrid[x + 1,y] = -1;
					LabledGrid[x - 1,y] = -1;
					LabledGrid[x + 1,y + 1] = -1;
					LabledGrid[x - 1,y - 1] = -1;
					LabledGrid[x - 1,y + 1] = -1;
					LabledGrid[x + 1,y - 1] = -1;
					return new System.Drawing.Point(-1,-1);
				}

				PositionOfPreviousContourPoint = 7;
			}
			else
			{
				// Adding 6 modulo 8 points back at the previous contour point (plus 4) and then
				// two steps further. After a move right (0), the search resumes at 6, the pixel
				// above.
				PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8;
			}
			
			return Tracer(x,y);
		}

		public System.Drawing.Point InternalTracer(int x, int y,bool StartingPoint)
		{
			if(StartingPoint == true)
			{
				bool topPixel = ImageGrid[x,y + 1];
				bool bottomPixel = ImageGrid[x,y - 1];		

				if(!topPixel &&
					!bottomPixel &&
					!ImageGrid[x + 1,y]	  &&
					!ImageGrid[x - 1,y]	  &&
					!ImageGrid[x + 1,y + 1]  &&
					!ImageGrid[x - 1,y - 1]  &&
					!ImageGrid[x - 1,y + 1]  &&
					!ImageGrid[x + 1,y - 1])
				{
					LabledGrid[x,y + 1] = -1;
					LabledGrid[x,y - 1] = -1;
					LabledGrid[x + 1,y] = -1;
					LabledGrid[x - 1,y] = -1;
					LabledGrid[x + 1,y + 1] = -1;
					LabledGrid[x - 1,y - 1] = -1;
					LabledGrid[x - 1,y + 1] = -1;
					LabledGrid[x + 1,y - 1] = -1;
					return new System.Drawing.Point(-1,-1);
				}

				// Internal contours begin searching at the lower-left neighbor, where external
				// ones use the upper-right (7).
				PositionOfPreviousContourPoint = 3;
			}
			else
			{
				PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8;
			}

			return Tracer(x,y);
		}

		/// <summary>
		/// Checks neighbors from PositionOfPreviousContourPoint onward, one direction at a time
		/// modulo 8, marking each background cell -1, until it finds a dark cell; the field then
		/// holds that direction. Because the start is never isolated and later calls arrive from a
		/// dark neighbor, the loop ends within eight checks.
		/// </summary>
		private System.Drawing.Point Tracer(int x, int y)
		{			
			bool foundNext=false;
			System.Drawing.Point returnPoint = new System.Drawing.Point(-1, -1);
            
			while(foundNext != true)
			{
				if(PositionOfPreviousContourPoint == 0)
				{
					returnPoint = new System.Drawing.Point(x + 1, y);
				}				
                
				if(PositionOfPreviousContourPoint == 1)
				{
					returnPoint = new System.Drawing.Point(x + 1,y + 1);
				}				

				if(PositionOfPreviousContourPoint == 2)
				{
					returnPoint = new System.Drawing.Point(x , y + 1);
				}
				else if(PositionOfPreviousContourPoint == 3)
				{
					returnPoint = new System.Drawing.Point(x - 1 , y + 1);
				} 
				else if (PositionOfPreviousContourPoint == 4)
				{
					returnPoint = new System.Drawing.Point(x - 1 , y );
				}
				else if (PositionOfPreviousContourPoint == 5)
				{
					returnPoint = new System.Drawing.Point(x - 1 , y - 1);
				}
				else if (PositionOfPreviousContourPoint == 6)
				{
					returnPoint = new System.Drawing.Point(x , y - 1);
				}
				else if (PositionOfPreviousContourPoint == 7)
				{
					returnPoint = new System.Drawing.Point(x + 1 , y - 1);
				} 

				if(this.ImageGrid[returnPoint.X,returnPoint.Y])
				{
					foundNext = true;
				}
				else
				{
					LabledGrid[returnPoint.X,returnPoint.Y] = -1;
					PositionOfPreviousContourPoint++;
					PositionOfPreviousContourPoint %= 8;
				}
			}
			return returnPoint;
		}

		/// <summary>
		/// Writes CurrentContour on every point of the outer boundary through (x,y); an isolated
		/// pixel only receives the label itself.
		/// </summary>
		public void TraceExternalContour(int x, int y, int CurrentContour)
		{
			System.Drawing.Point Next = this.ExternalTracer(x,y, true);
			if(Next.X < 0 || Next.Y < 0)
			{
				this.LabledGrid[x,y] = CurrentContour;
				return;
			}
			// Start is the first successor of (x,y). The loop ends only when it passes through
			// (x,y) and the very next point is Start again, so revisiting (x,y) on a
			// one-pixel-wide part does not end the trace.
			System.Drawing.Point Start = new System.Drawing.Point(Next.X,Next.Y);
			this.LabledGrid[Start.X,Start.Y] = CurrentContour;
			bool StartFlag = false;
			bool Done = false;
			while(Done != true)
			{
				Next = this.ExternalTracer(Next.X,Next.Y,false);
				this.LabledGrid[Next.X,Next.Y] = CurrentContour;
				if (StartFlag == true)
				{
					if (Next == Start)
					{
						Done = true;
						return;
					}
					else
					{
						StartFlag = false;
					}
				}
					
				if(Next.X == x)
				{
					if(Next.Y == y)
					{
						StartFlag = true;
					}
				}
			}
		}

		/// <summary>
		/// Same loop as TraceExternalContour, but driven by InternalTracer, so the hole boundary is
		/// searched from the lower-left direction.
		/// </summary>
		public void TraceInternalContour(int x, int y, int CurrentContour)
		{
			System.Drawing.Point Next = this.InternalTracer(x,y,true);
			if(Next.X < 0 || Next.Y < 0)
			{
				this.LabledGrid[x,y] = CurrentContour;
				return;
			}
			System.Drawing.Point Start = new System.Drawing.Point(Next.X,Next.Y);
			this.LabledGrid[Start.X,Start.Y] = CurrentContour;
			bool StartFlag = false;
			bool Done = false;
			while(Done != true)
			{
				Next = this.InternalTracer(Next.X,Next.Y,false);
				this.LabledGrid[Next.X,Next.Y] = CurrentContour;

                if (StartFlag == true)
				{
					if (Next == Start)
					{
						Done = true;
						return;
					}
					else
					{
						StartFlag = false;
					}
				}
					
				if(Next.X == x)
				{
					if(Next.Y == y)
					{
						StartFlag = true;
					}
				}
			}
		}

        /// <summary>
        /// Returns a bitmap of the original size with each labeled object in one random color and
        /// the rest white; both grids are rebuilt on every call.
        /// </summary>
        public System.Drawing.Bitmap LabelObjects(System.Drawing.Bitmap Original, int pixelRadius)
        {
            this.Width = Original.Width;
            this.Height = Original.Height;
            Bitmap2Grid(Original);
            MakeGrid(this.Width + 2, this.Height + 2);
            int NumberOfObjects = 1;
            // The row-major scan means a pixel's left and upper neighbors are already settled when
            // it is reached.
            for (int j = 1; j < this.Height + 1; j++)
            {
                for (int i = 1; i < this.Width + 1; i++)
                {
                    if (ImageGrid[i, j])
                    {
                        bool hasAlreadyBeenLabeled = false;
                        //External Contour
                        if ((this.LabledGrid[i, j] == 0) && !this.ImageGrid[i, j - 1])
                        {
                            // First pixel met of a new object: it takes the next label and its
                            // outer contour is traced at once.
                            this.LabledGrid[i, j] = NumberOfObjects;
                            this.TraceExternalContour(i, j, NumberOfObjects);
                            NumberOfObjects++;
                            hasAlreadyBeenLabeled = true;
                        }
                        //Internal Contour
                        if (!this.ImageGrid[i, j + 1] && (this.LabledGrid[i, j + 1] == 0))
                        {
                            // If the pixel has no label of its own, it takes the label of its left
                            // neighbor before the hole is traced with that label.
                            if (this.LabledGrid[i, j] <= 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i - 1, j];
                            }
                            this.TraceInternalContour(i, j, this.LabledGrid[i, j]);
                            hasAlreadyBeenLabeled = true;
                        }
                        //Coontinous Contour
                        if (!hasAlreadyBeenLabeled)
                        {
                            // Inner pixels copy the left neighbor's label, or the upper one when
                            // the left cell is still 0; a left cell marked -1 leaves the pixel as
                            // it is.
                            if (this.LabledGrid[i - 1, j] > 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i - 1, j];
                            }
                            else if (this.LabledGrid[i - 1, j] == 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i, j - 1];
                            }
                        }
                    }
                }
            }
            //------hmm just to make color look better 
            System.Drawing.Color[] ColorKey = new System.Drawing.Color[NumberOfObjects];
            // ColorKey also holds index 0, which no object uses: two objects leave NumberOfObjects
            // at 3 and produce three colors.
            for (int i = 0; i < NumberOfObjects; i++)
            {
                System.Drawing.Color TempColor;
                TempColor = GetRandomColor();
                ColorKey[i] = TempColor;
            }
            System.Drawing.Bitmap _bitmap = new System.Drawing.Bitmap(this.Width, this.Height);

            for (int j = 0; j < this.Height; j++)
            {
                for (int i = 0; i < this.Width; i++)
                {
                    int LabelIndex = this.LabledGrid[i + 1, j + 1];
                    if (LabelIndex > 0)
                    {
                        _bitmap.SetPixel(i, j, ColorKey[LabelIndex]);
                    }
                    else
                    {
                        _bitmap.SetPixel(i, j, System.Drawing.Color.White);
                    }
                }
            }
            return _bitmap;
        }


        /// <summary>
        /// Same as LabelObjects, except an internal contour starts only where the background cell
        /// below was already marked -1, not where it is still unvisited.
        /// </summary>
        public System.Drawing.Bitmap LabelObjectsx(System.Drawing.Bitmap Original, int pixelRadius)
        {
            this.Width = Original.Width;
            this.Height = Original.Height;
            Bitmap2Grid(Original);
            MakeGrid(this.Width + 2, this.Height + 2);
            int NumberOfObjects = 1;
            for (int j = 1; j < this.Height + 1; j++)
            {
                for (int i = 1; i < this.Width + 1; i++)
                {
                    if (ImageGrid[i, j])
                    {
                        bool hasAlreadyBeenLabeled = false;
                        //External Contour
                        if ((this.LabledGrid[i, j] == 0) && !this.ImageGrid[i, j - 1])
                        {
                            this.LabledGrid[i, j] = NumberOfObjects;
                            this.TraceExternalContour(i, j, NumberOfObjects);
                            NumberOfObjects++;
                            hasAlreadyBeenLabeled = true;
                        }
                        //Internal Contour
                        if (!this.ImageGrid[i, j + 1] && (this.LabledGrid[i, j + 1] < 0))
                        {
                            if (this.LabledGrid[i, j] <= 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i - 1, j];
                            }
                            this.TraceInternalContour(i, j, this.LabledGrid[i, j]);
                            hasAlreadyBeenLabeled = true;
                        }
                        //Coontinous Contour
                        if (!hasAlreadyBeenLabeled)
                        {
                            if (this.LabledGrid[i - 1, j] > 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i - 1, j];
                            }
                            else if (this.LabledGrid[i - 1, j] == 0)
                            {
                                this.LabledGrid[i, j] = this.LabledGrid[i, j - 1];
                            }
                        }
                    }
                }
            }
            //------hmm just to make color look better 
            System.Drawing.Color[] ColorKey = new System.Drawing.Color[NumberOfObjects];
            for (int i = 0; i < NumberOfObjects; i++)
            {
                System.Drawing.Color TempColor;
                TempColor = GetRandomColor();
                ColorKey[i] = TempColor;
            }

            System.Drawing.Bitmap _bitmap = new System.Drawing.Bitmap(this.Width, this.Height);

            for (int j = 0; j < this.Height; j++)
            {
                for (int i = 0; i < this.Width; i++)
                {
                    int LabelIndex = this.LabledGrid[i + 1, j + 1];
                    if (LabelIndex > 0)
                    {
                        _bitmap.SetPixel(i, j, ColorKey[LabelIndex]);
                    }
                    else
                    {
                        _bitmap.SetPixel(i, j, System.Drawing.Color.White);
                    }
                }
            }
            return _bitmap;
        }
  
     			
		/// <summary>
		/// Each channel falls in 0 to 255, because Random.Next excludes its upper bound.
		/// </summary>
		public static System.Drawing.Color GetRandomColor()
		{			
			return System.Drawing.Color.FromArgb(_Random.Next(0,256),_Random.Next(0,256),_Random.Next(0,256));
		}
		private static System.Random _Random = new System.Random();		
	}

	

}
