using System;

namespace ConvexHullAlgorithm
{
    /// <summary>
    /// Summary description for Convexhull.
    /// </summary>
    public class Convexhull
    {
		public static Point [] convexhull(Point [] pts)
		{
			int n=pts.Length;

			/*
			 * Sort the points in lex order, so that the first
			 * and the last point are both on the hull.
			 */

			Point [] qpts=pts;
			// qpts is the same array as pts, so a and b come from the order Quicksort leaves in
			// pts.
			Polysort.Quicksort(qpts);

			Point a=pts[0],b=pts[n-1];

			/*
			 * We're going to run two sweeps while separating.
			 * One of the sweeps will go left, and one will go
			 * right. For this, we need two lists, so we seed
			 * them with the only lead we know.
			 */

			CDLL right=new CDLL(a),left=new CDLL(a);

			/*
			 * Now we begin. We need to sweep over the points, putting
			 * them either in the left or the right collection (or possibly
			 * none at all).
			 */

			for(int i=0;i<n;i++)
			{
				// Positive Area2 goes to left and negative to right; points on line a–b, including
				// a and b, go to neither.
				double Area2=Point.Area2(a,b,pts[i]);

				if(Area2>0)
				{
					left=left.Append(new CDLL(pts[i]));
				}
				else if(Area2 <0)
				{
					right=right.Prepend(new CDLL(pts[i]));
				}
			}

			// Both chains now contain a and b.
			right=right.Prepend(new CDLL(b));
			left=left.Append(new CDLL(b)).Next;

			amas(right);
			amas(left);

			// Drop the endpoints that both chains share.
			if(right.Prev.val.Equals(left.val)) right.Prev.Delete();
			// Removes the endpoint both chains share so that results lists it once.
			if(left.Prev.val.Equals(right.val)) left.Prev.Delete();

			// Now we can collect the points.

			Point[] results=new Point[right.Size()+left.Size()];
			right.CopyInto(results,0);
			left.CopyInto(results,right.Size());
			return results;
		}

		/// <summary>
		/// Walks the circular list, deleting the middle of any triple with Area2 ≥ 0 and stepping
		/// back to recheck it; zero counts, so collinear points are removed.
		/// </summary>
		private static void amas(CDLL a)
		{
			CDLL current=a;
			CDLL last=a.Prev;
			bool reachedEnd=false;

			while(true)
			{
				// Stops once the node before the start has been passed.
				if(current.Next==a && reachedEnd) return;

				if(current.Next==last) reachedEnd=true;

				// Keep the middle point only where the chain turns the expected way,
				// otherwise drop it and step back.
				if(Point.Area2(current.val,current.Next.val,current.Next.Next.val)<0)
				{
					current=current.Next;
				}
				else
				{
					current.Next.Delete();
					current=current.Prev;
				}
			}
		}
    }
}
