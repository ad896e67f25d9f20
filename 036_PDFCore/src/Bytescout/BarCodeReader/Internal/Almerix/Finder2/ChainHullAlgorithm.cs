namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class ChainHullAlgorithm
    {

         public ChainHullAlgorithm() {}

         public float isLeft(Pointf P0, Pointf P1, Pointf P2)
         {
            return ((P1.x - P0.x) * (P2.y - P0.y) - (P2.x - P0.x) * (P1.y - P0.y));
         }

        //===================================================================
        // chainHull_2D(): Andrew's monotone chain 2D convex hull algorithm
        //     Input: P[] = an array of 2D points
        //                   sorted by increasing x-coordinates
        //     Output: H[] = an array of the convex hull vertices (max is n)
        //     Return: the number of points in H[]
        //===================================================================
         public int chainHull_2D( Pointf [] P, int n, Pointf [] H )
         {
             int bot = 0, top = -1;          // indices for bottom and top of the stack
             int i;
             int minmin = 0, minmax;
             int maxmin, maxmax;

             // Get the indices of points with min x-coord and min|max y-coord
             float xmin = P[0].x;
             for (i=1; i<n; i++)
                 if (P[i].x != xmin) break;
             minmax = i-1;

             if (minmax == n-1) {             // all x-coords the same!
                 H[ ++top ] = P[ minmin ];
                 if (P[ minmax ].y != P[ minmin ].y) // a nontrivial segment
                     H[ ++top ] = P[ minmax ];
                 H[ ++top ] = P[ minmin ];      // add polygon endpoint
                 return top+1;
             }
  
             // Get the indices of points with max x-coord and min|max y-coord
             maxmax = n-1; float xmax = P[n-1].x;
             for (i=n-2; i>=0; i--)
                 if (P[i].x != xmax) break;
             maxmin = i+1;

             // Compute the lower hull on the stack H:
             H[ ++top ] = P[minmin];      // push minmin point onto stack
             i = minmax; while (++i <= maxmin)
             {
                 // The lower line joins P[minmin] with P[maxmin]:
                 if (isLeft( P[minmin], P[maxmin], P[i] ) >= 0.0f &&
                     i < maxmin)
                         continue;     // "ignore it", go to the next
                 while (top > 0 &&
                        isLeft( H[top-1], H[top], P[i]) <= 0)
                        top--;            // pop top point off stack 
                 H[++top] = P[i];        // push P[i] onto stack
             }    
  
             // Next, add the maximum point in P/maxmax...
             if (maxmax != maxmin )      // if distinct from maxmin
                 H[ ++top ] = P[ maxmax ];    // push maxmax point onto stack
  
             // Compute the upper hull on the stack H above the
             // bottom hull
             bot = top; // the bottom point of the upper hull stack
             i = maxmin; while (--i >= minmax)
             {
                 // The upper line joins P[maxmax] with P[minmax]:
                 if (isLeft( P[ maxmax ], P[ minmax ], P[i] ) >= 0.0f && i > minmax)
                         continue;           // "ignore it", go to the next

                 while (top > bot && isLeft( H[top-1], H[top], P[i]) <= 0.0f)
                        top--;            // pop top point off stack 
                 H[++top] = P[i];        // push point P[i] onto stack
             }
  
             if (minmax != minmin)       // if distinct from bottom-hull
                 H[ ++top ] = P[ minmin ];
  
             return top + 1;     // number of vertices
         }
    };

};
