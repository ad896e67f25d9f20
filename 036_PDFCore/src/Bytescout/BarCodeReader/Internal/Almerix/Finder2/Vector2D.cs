/*
 * Provides simple 2D vector arithmetic on float x and y components. Vectors are built from two
 * Pointf points or one, and every operation returns a new Vector2D rather than changing its
 * operands. The binary helpers read only their arguments and never this, so any instance can call
 * them. The length and dot product feed GetAngleBetweenVectors.
 */
using System;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class Vector2D
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Gives the direction from start to end; for example, start (1,2) and end (4,6) give
        /// (3,4).
        /// </summary>
        public Vector2D(Pointf start, Pointf end)
        {
            this.x = end.x - start.x;
            this.y = end.y - start.y;
        }

        public Vector2D(Pointf A)
        {
            this.x = A.x;
            this.y = A.y;
        }

        public Vector2D()
        {
        }

		//*********************************************************************************
		// Returns a copy of Vector2D parameter.
		//*********************************************************************************
        public Vector2D Clone()
        {
            // Copies z as well, whereas the arithmetic methods leave z at its default of 0 in
            // their results.
            Vector2D copy = new Vector2D();
            copy.x = this.x;
            copy.y = this.y;
            copy.z = this.z;
            return copy;
        }
            
		//*********************************************************************************
        // Returns resulting vector from summonds of two vectors (A + B).
		//*********************************************************************************
        public Vector2D APlusB(Vector2D A, Vector2D B)
        {
            // Works on A and B only, so the instance it is called on does not affect the result.
            Vector2D sum = new Vector2D();
            sum.x = A.x + B.x;
            sum.y = A.y + B.y;
            return sum;
        }

		//*********************************************************************************
        // Returns resulting vector from substraction of two vectors (A - B).
        //*********************************************************************************
        public Vector2D AMinusB(Vector2D A, Vector2D B)
        {
            Vector2D sum = new Vector2D();
            sum.x = A.x - B.x;
            sum.y = A.y - B.y;
            return sum;
        }

		//*********************************************************************************
        // Returns vector scaled by scalar (vector * scalar).
		//*********************************************************************************
        public Vector2D TimesScalar(float scalar)
        {
            Vector2D translated = new Vector2D();
            translated.x = this.x * scalar;
            translated.y = this.y * scalar;
            return translated;
        }

		//*********************************************************************************
		// Returns normalized vector.
		//*********************************************************************************
        public Vector2D GetNormalizedVector()
        {
            Vector2D normal = new Vector2D();
            // For (3,4) the length is 5, which gives (0.6,0.8). A zero vector divides 0 by 0 in
            // float and yields NaN components.
            float length = GetLength();
            normal.x = x / length;
            normal.y = y / length;
            return normal;
        }

		//*********************************************************************************
		// Returns dot product of two vectors.
		//*********************************************************************************
        public float DotProduct(Vector2D A, Vector2D B)
        {
			// For (1,2) and (3,4) this gives 1*3 + 2*4 = 11.
			float DotProduct = A.x * B.x + A.y * B.y;
        return (float)DotProduct;
        }

		//*********************************************************************************
		// Returns length vector.
		//*********************************************************************************
        public float GetLength()
        {
            // Only x and y count, so z never changes the length.
            return (float)Math.Sqrt(Convert.ToDouble(this.x * this.x + this.y * this.y));
        }

		//*********************************************************************************
		// Returns angle between two vectors.
		//*********************************************************************************
        public double GetAngleBetweenVectors(Vector2D A, Vector2D B)
        {
            // If either vector has zero length the product is 0, and the method returns π/2
            // instead of dividing.
            double product = A.GetLength() * B.GetLength();
            double angle = 0.0;
            if (product != 0.0)
            {
                // The angle comes back in radians in the range 0 to π. For example, (1,0) and
                // (0,1) have a dot product of 0, so the result is π/2.
                angle = Math.Acos(DotProduct(A, B) / product);
                return angle;
            }
            else
            {
                return Math.PI / 2;
            }
        }
    }
}
