/*
 * Represents an integer column/row position that also serves PointBase's double X/Y view. Double
 * input is turned into integers by rounding up, and both property setters route through the
 * integer SetLocation. Equality and hashing use both fields together.
 */
using System;

internal class Point : PointBase
{
    public int Column;
    public int Row;

    public Point(): this(0, 0) 
    {

    }

    public Point(Point point): this(point.Column, point.Row) {}

    public Point(int column, int row)
    {
        this.Column = column;
        this.Row = row;
    }

    public override double X
    {
        get
        {
            return (double)this.Column;
        }
    }

    public override double Y
    {
        get
        {
            return (double)this.Row;
        }
    }

    public override void SetLocation(double x, double y)
    {
        // Rounds each coordinate up toward positive infinity; for example, (2.1, -1.5) becomes
        // column 3, row -1.
        this.SetLocation((int)Math.Ceiling(x), (int)Math.Ceiling(y));
    }

    public Point Location
    {
        get
        {
            // Returns a new Point, so changing the result leaves this one untouched.
            return new Point(this.Column, this.Row);
        }
        set
        {
            this.SetLocation(value.Column, value.Row);
        }
    }

    public void SetLocation(int column, int row)
    {
        this.Column = column;
        this.Row = row;
    }

    public override bool Equals(object obj)
    {
        // Only a Point, or a subclass of it, can compare equal.
        if (obj is Point)
        {
            Point point = (Point)obj;
            if (this.Column == point.Column)
            {
                return this.Row == point.Row;
            }
            return false;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // This is Cantor pairing. For (2, 3), num is 5, 5*6/2 gives 15, and adding Column gives
        // 17. Distinct non-negative pairs get distinct codes while the sum stays small.
        int num = this.Column + this.Row;
        return num * (num + 1) / 2 + this.Column;
    }

    public override string ToString()
    {
        return base.GetType().Name + StringTable3.GetString("誵㘷纼୉", 62093) + this.Column.ToString() + StringTable3.GetString("誧㘰纼୉", 63709) + this.Row.ToString() + StringTable3.GetString("誥", 62599);
    }
}
