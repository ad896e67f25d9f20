/*
 * Holds a float array plus a separate offset, clamping negative inputs to zero and comparing
 * instances by value. Equals and GetHashCode agree with each other, so instances can serve as
 * dictionary or set keys.
 */
using System;


internal class FloatVector
{
    private float[] values;
    private float offset;

    public float Offset { set { offset = value; } get { return offset; } }

    // instance constructors
    public FloatVector()
    {
        values = new float[0];
        offset = 0f;
    }

    /// <summary>
    /// A null array throws ArgumentNullException, and the values are copied, so later changes to
    /// the caller's array do not reach this instance.
    /// </summary>
    public FloatVector(float[] afArrayPara, float fLocPara)
    {
        if (afArrayPara == null) throw new ArgumentNullException();

        values = new float[afArrayPara.Length];

        for (var iLoop = 0; iLoop < values.Length; iLoop++)
        {
            // Negatives and NaN both become 0, since NaN >= 0 is false: for example {-2, NaN, 3}
            // is stored as {0, 0, 3}.
            if (afArrayPara[iLoop] >= 0f) values[iLoop] = afArrayPara[iLoop];
            else values[iLoop] = 0f;
        }

        offset = fLocPara;
    }

    public FloatVector(float[] afColor) : this(afColor, 0f)
    {
    }

    public float[] ToArray()
    {
        // Returns a copy, so callers cannot change the stored values.
        return (float[])values.Clone();
    }

    public override bool Equals(object obj)
    {
        if (obj is FloatVector)
        {
            FloatVector other = obj as FloatVector;

            if (offset != other.offset) return false;
            if (values.Length != other.values.Length) return false;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != other.values[i])
                    return false;
            }

            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Zero is hashed as 0 so that -0 and 0, which compare equal, share a hash code.
            int hash = offset == 0 ? 0 : offset.GetHashCode();
            foreach (float value in values)
                hash = hash * 31 + (value == 0 ? 0 : value.GetHashCode());
            return hash;
        }
    }
}
